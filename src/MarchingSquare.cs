using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns a 2D grid of scalar samples into a filled mesh for the area at or below a threshold, using
/// marching squares. Initialize must run first: it stores each sample's position and the indices of
/// its right, upper and upper-right neighbours. UpdateMesh then classifies each cell, takes its
/// point and triangle patterns from the MarchingSquareDefs tables, slides edge points to the
/// interpolated crossing and rewrites the given mesh.
/// </summary>
public class MarchingSquare {
	GridSample[] _grid;
    float _gridSize;
	public List<Vector3> _vertices;
	public List<int> _triangles;

	private class GridSample {
		public float x;
		public float y;
		public float sample;
		/// <summary>
		/// Indices of the right, upper and upper-right neighbours; at the grid's far edges they
		/// point back to this sample.
		/// </summary>
		public int iB;
		public int iC;
		public int iD;
		
		public GridSample(float x, float y){
			this.x = x;
			this.y = y;
		}
	}

	public void Initialize(float[,] area, Vector2 origin, float xstep){
        // area : [x, y] 
        // origin : x,y corresponds to area 0,0
        // xstep : distance between samples
		int i =0;
		int j = 0;
		int xs = area.GetLength(0);
		int ys = area.GetLength(1);
        float x = origin.x;
        float y = origin.y;
		// Table points are scaled by half the step when placed around each sample.
		_gridSize = xstep*0.5f;
		_grid = new GridSample[xs*ys];
		while (i < xs) {
			j=0;
            y = origin.y;
			while (j < ys) {
				var g = new GridSample (x, y);
				g.sample = area [i,j];
				// Storage is row-major by j; e.g. with xs=3, ys=2 the sample (2,1) is index 5, and
				// since i+1 and j+1 are both out of range, all three neighbours are 5 itself.
				int cellBindex = j * xs + i;
				g.iB = (i+1)>=xs?cellBindex:(j*xs + (i+1));
				g.iC = (j+1)>=ys?cellBindex:((j+1)*xs + i);
				g.iD = (i+1)>=xs || (j+1)>=ys?cellBindex:((j+1)*xs + (i+1));
				_grid[j*xs+i]=g;
				j++;
                y += xstep;
			}
			i++;
            x += xstep;
		}
		_vertices = new List<Vector3> (xs*ys*4);
		_triangles = new List<int> (xs*ys*4);
	}

    public void UpdateMesh(Mesh _mesh, float value) {
		_vertices.Clear();
		_triangles.Clear();
		int gridSize = _grid.Length;
		for (int i=0; i<gridSize; i++) {
			var grid = _grid[i];
			float b0 = grid.sample;
			float b1 = _grid[grid.iB].sample;
			float b2 = _grid[grid.iC].sample;
			float b3 = _grid[grid.iD].sample;
			// Upper-right and upper are passed in swapped order, so bit 0x4 marks the upper-right
			// corner and 0x8 the upper one; e.g. only the bottom two at or below the threshold
			// gives 3.
			int patternIndex = IndexFunction(b0, b1, b3, b2, value);
			// Pattern 0 has no corner inside and emits nothing; 1 to 14 are cut by the contour and
			// get smoothed points.
			if (patternIndex > 0 && patternIndex < 15) {
				// building edges
				Vector3 pos = new Vector3(grid.x, grid.y, 0);
				var edges = MarchingSquareDefs.pointLookupTable[patternIndex];
				var triangles = MarchingSquareDefs.triangleLookupTable[patternIndex];
				
				int tl=0;
				int tLen = triangles.Length;
				for (tl=0; tl < tLen; tl+=3) {
					//building the triangles
					int i0=triangles[tl];
					int i1 = triangles[tl+1];
					int i2 = triangles[tl+2];
					Vector3 v0 = edges[i0];
					Vector3 v1 = edges[i1];
					Vector3 v2 = edges[i2];
					v0 = SmoothFunction(v0,b0,b1,b2,b3,value);
					v1 = SmoothFunction(v1,b0,b1,b2,b3,value);
					v2 = SmoothFunction(v2,b0,b1,b2,b3,value);
					
					int vc = _vertices.Count;
					_vertices.Add(pos + v0*_gridSize);
					_vertices.Add(pos + v1*_gridSize);
					_vertices.Add(pos + v2*_gridSize);
					_triangles.Add(vc);
					_triangles.Add(vc+1);
					_triangles.Add(vc+2);
				}
			} else if (patternIndex == 15) {
				// building pattern
				Vector3 pos = new Vector3(grid.x, grid.y, 0);
				var triangles = MarchingSquareDefs.triangleLookupTable[patternIndex];
				var edges = MarchingSquareDefs.pointLookupTable[patternIndex];
				int tl=0;
				int tLen = triangles.Length;
				for (tl=0; tl < tLen; tl+=3) {
					//building the triangles
					Vector3 v0 = edges[triangles[tl]];
					Vector3 v1 = edges[triangles[tl+1]];
					Vector3 v2 = edges[triangles[tl+2]];
					
					int vc = _vertices.Count;
					_vertices.Add(pos + v0*_gridSize);
					_vertices.Add(pos + v1*_gridSize);
					_vertices.Add(pos + v2*_gridSize);
					_triangles.Add(vc);
					_triangles.Add(vc+1);
					_triangles.Add(vc+2);
				}
			}
		}
		
		// Clearing first drops the old indices, so they never refer past a shorter new vertex
		// list.
		_mesh.Clear(false);
		_mesh.SetVertices(_vertices);
		_mesh.SetTriangles(_triangles, 0);
	}

	int IndexFunction(float b0, float b1, float b2, float b3, float value){
		int ret = 0;
		if(b0 <= value) ret = ret | 0x1;
		if(b1 <= value) ret = ret | 0x2;
		if(b2 <= value) ret = ret | 0x4;
		if(b3 <= value) ret = ret | 0x8;
		return ret;
	}
	
	Vector3 SmoothFunction(Vector3 p, float sA, float sB, float sC, float sD, float value){
		// The point's z names the edge it lies on: 0 is top (upper to upper-right), 1 right, 2
		// bottom, 3 left. The coordinate along that edge is moved to where the threshold crosses,
		// mapped to -1..1; e.g. sA=0, sB=1, value 0.5 on edge 2 gives x=0. Lerp clamps the
		// fraction.
		if(p.z == 0){
			p.x = Mathf.Lerp(-1,1,(value-sC)/(sD-sC));
		}else if(p.z == 1){
			p.y = Mathf.Lerp(-1,1,(value-sB)/(sD-sB));
		}else if(p.z == 2){
			p.x = Mathf.Lerp(-1,1,(value-sA)/(sB-sA));
		}else if(p.z == 3){
			p.y = Mathf.Lerp(-1,1,(value-sA)/(sC-sA));
		}
		// z was only an edge tag and is reset so the vertex lies in the plane.
		p.z = 0;
		return p;
	}
}
