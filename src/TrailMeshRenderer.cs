using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Ribbon mesh through this object's recent world positions; each point lasts time seconds.
/// </summary>
public class TrailMeshRenderer : MonoBehaviour {
	public Material material;
	public float time = 2f;
	public float width = 1f;
	// A new point is added once the object is this far from the last one.
	public float minVertexDistance = 0.5f;

	// Oldest first. Filled from the first LateUpdate, so the trail starts empty.
	List<Vector3> points = new List<Vector3>();
	List<float> pointTimes = new List<float>();
	Mesh mesh;

	void Awake() {
		mesh = new Mesh();
	}

	void OnEnable() {
		Messenger.AddListener<Vector3>(gameObject, "UniverseOffset", OnUniverseOffset);
	}

	void OnDisable() {
		Messenger.RemoveListener<Vector3>(gameObject, "UniverseOffset", OnUniverseOffset);
	}

	void LateUpdate() {
		while(pointTimes.Count > 0 && Time.time - pointTimes[0] > time) {
			points.RemoveAt(0);
			pointTimes.RemoveAt(0);
		}

		Vector3 position = transform.position;
		if(points.Count == 0 || (position - points[points.Count - 1]).sqrMagnitude >= minVertexDistance * minVertexDistance) {
			points.Add(position);
			pointTimes.Add(Time.time);
		}

		UpdateMesh();
		Graphics.DrawMesh(mesh, Matrix4x4.identity, material, gameObject.layer);
	}

	/// <summary>
	/// True when point is within radius of the ribbon, measured in the XY plane.
	/// </summary>
	public bool TrailIntersect(Vector3 point, float radius) {
		float distance = radius + 0.5f * width;
		for(int i = 0; i < points.Count - 1; i++) {
			float ratio;
			Vector2 nearest = MathHelper.Vector2ProjectOnSegmentAndGetRatio(point, points[i], points[i + 1], out ratio);
			if(((Vector2)point - nearest).sqrMagnitude <= distance * distance) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Two vertices per point, offset across the trail in the XY plane; each segment is a quad of
	/// two triangles as in LineMeshRenderer.
	/// </summary>
	void UpdateMesh() {
		mesh.Clear();
		int count = points.Count;
		if(count < 2) {
			return;
		}

		Vector3[] vertices = new Vector3[count * 2];
		int[] triangles = new int[(count - 1) * 6];
		for(int i = 0; i < count; i++) {
			Vector3 direction = points[Mathf.Min(i + 1, count - 1)] - points[Mathf.Max(i - 1, 0)];
			Vector3 normal = Vector3.Cross(direction, Vector3.forward).normalized * 0.5f * width;
			vertices[2 * i] = points[i] + normal;
			vertices[2 * i + 1] = points[i] - normal;
		}
		for(int i = 0; i < count - 1; i++) {
			int v = 2 * i;
			int t = 6 * i;
			triangles[t + 0] = v;
			triangles[t + 1] = v + 1;
			triangles[t + 2] = v + 2;
			triangles[t + 3] = v + 1;
			triangles[t + 4] = v + 3;
			triangles[t + 5] = v + 2;
		}

		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.RecalculateBounds();
	}

	void OnUniverseOffset(Vector3 offset) {
		for(int i = 0; i < points.Count; i++) {
			points[i] += offset;
		}
	}
}
