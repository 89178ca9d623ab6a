/*
 * Builds line segments into a single mesh as flat quads of width lineSize in the XY plane, and
 * draws that mesh every frame at this object's transform with the current material. Each add call
 * turns its points into groups of four vertices through MakeQuad and then appends them by copying
 * the mesh's vertex and triangle arrays into larger ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class LineMeshRenderer : MonoBehaviour {
	public Shader shader;
	Material lmat;
	Vector3 s;
	Mesh ml = new Mesh();
	float lineSize = 0.1f;
	void Start () {
		// Without an assigned shader the material stays unset until SetMaterial supplies one.
		if(shader != null){
			lmat = new Material(shader);
			lmat.color = new Color(0f, 0f, 0f, 0.3f);
		}
	}
	
	// Update is called once per frame
	void Update () {
		Draw ();
	}

	void Draw(){
		Graphics.DrawMesh(ml, this.transform.localToWorldMatrix, lmat, 0);
	}

	public void SetMaterial(Material m){
		lmat = m;
	}

	public void AddLine(Vector3 s, Vector3 e){
		AddLine(ml, MakeQuad(s, e, lineSize), false);
	}

	public void AddLine(Vector2[] points){
		// An array of n points gives n-1 quads; fewer than two points adds nothing.
		List<Vector3> mquad = new List<Vector3>(points.Length*2);
		for(int i=0; i < points.Length-1; i++){
			mquad.AddRange(MakeQuad(points[i], points[i+1], lineSize));
		}
		AddLine(ml, mquad, false);
	}
	public void AddLine(Vector3[] points){
		List<Vector3> mquad = new List<Vector3>(points.Length*2);
		for(int i=0; i < points.Length-1; i++){
			mquad.AddRange(MakeQuad(points[i], points[i+1], lineSize));
		}
		AddLine(ml, mquad, false);
	}


	public void AddPolyLine(List<Vector2> points){
		List<Vector3> mquad = new List<Vector3>((points.Count+1)*2);
		
		for(int i=0; i < points.Count - 1; i++){
			mquad.AddRange(MakeQuad(points[i], points[i+1], lineSize));
		}
		// Closes the loop from the last point back to the first. The list needs at least one
		// point; a single point gives a zero-width quad.
		mquad.AddRange(MakeQuad(points[points.Count-1], points[0], lineSize));
		AddLine(ml, mquad, false);
	}

	public void ClearLine(){
		// Destroys the old mesh rather than clearing it, then starts again from an empty one.
		Destroy(ml);
		ml = new Mesh();
	}
	private List<Vector3> MakeQuad(Vector3 s, Vector3 e, float w){
		w = w/2;
		List<Vector3> quad = new List<Vector3>(4);
		// Crossing the segment with the forward axis gives its perpendicular in the XY plane; if s
		// equals e it is zero and all four corners collapse onto s.
		Vector3 normal = Vector3.Cross(e-s,Vector3.forward);
		normal.Normalize ();
		// Corner order is start+, start-, end+, end-, which the triangle indices in AddLine rely
		// on.
		quad.Add (s + normal * w);
		quad.Add (s + normal * -w);
		quad.Add (e + normal * w);
		quad.Add (e + normal * -w);
		return quad;
	}

	void AddLine(Mesh m, List<Vector3> quad, bool tmp) {
		// The quad list must hold a multiple of four vertices; new ones are written after the
		// existing vertCount entries.
		int vCount = m.vertices.Length;
		var vs = m.vertices;
		vs = resizeVertices (vs, quad.Count);

		for (int i=0; i < quad.Count; i += 4) {
			vs[vCount + i] = quad[i];
			vs[vCount + i + 1] = quad[i + 1];
			vs[vCount + i + 2] = quad[i + 2];
			vs[vCount + i + 3] = quad[i + 3];
		}

		int tCount = m.triangles.Length;
		var tris = m.triangles;
		// Each four vertices need six indices, so 8 vertices add 3*8/2 = 12 indices.
		tris = resizeTraingles(tris, 3*quad.Count/2);
		for (int i=0; i < quad.Count; i += 4) {
			// Two triangles per quad, (0,1,2) and (1,3,2), offset by the vertex count the mesh had
			// before this call.
			tris[tCount + 0] = vCount + i;
			tris[tCount + 1] = vCount + i + 1;
			tris[tCount + 2] = vCount + i + 2;
			
			tris[tCount + 3] = vCount + i + 1;
			tris[tCount + 4] = vCount + i + 3;
			tris[tCount + 5] = vCount + i + 2;
			tCount += 6;
		}

		m.vertices = vs;
		m.triangles = tris;
		m.RecalculateBounds();
		
	}

	Vector3[] resizeVertices(Vector3[] ovs, int ns)
	{
		// Copies the old entries into an array ns longer; the new tail is filled in by the caller.
		var nvs = new Vector3[ovs.Length + ns];
		for (int i=0; i < ovs.Length; i++) {
			nvs [i] = ovs [i];
		}
		return nvs;
	}

	int[] resizeTraingles(int[] ovs, int ns)
	{
		var nts = new int[ovs.Length + ns];
		for (int i=0; i < ovs.Length; i++) {
			nts [i] = ovs [i];
		}
		return nts;
	}
}
