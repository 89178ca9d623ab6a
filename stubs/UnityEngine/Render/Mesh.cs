// Stand-in for the Unity engine: Mesh (vertex data held in arrays) and MeshFilter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Color[] m_Colors = new Color[0];
		Vector2[] m_UV = new Vector2[0];
		List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

		public Mesh()
		{
		}

		internal Mesh Clone()
		{
			Mesh m = new Mesh();
			m.m_Vertices = m_Vertices;
			m.m_Normals = m_Normals;
			m.m_Colors = m_Colors;
			m.m_UV = m_UV;
			m.m_SubMeshes = new List<int[]>(m_SubMeshes);
			return m;
		}

		static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }

		public Color32[] colors32
		{
			get
			{
				Color32[] result = new Color32[m_Colors.Length];
				for (int i = 0; i < result.Length; i++)
					result[i] = m_Colors[i];
				return result;
			}
			set
			{
				Color[] result = new Color[value == null ? 0 : value.Length];
				for (int i = 0; i < result.Length; i++)
					result[i] = value[i];
				m_Colors = result;
			}
		}

		public int[] triangles
		{
			get
			{
				List<int> all = new List<int>();
				foreach (int[] s in m_SubMeshes)
					all.AddRange(s);
				return all.ToArray();
			}
			set { m_SubMeshes = new List<int[]> { Copy(value) }; }
		}

		public int subMeshCount
		{
			get { return m_SubMeshes.Count; }
			set
			{
				while (m_SubMeshes.Count > value && m_SubMeshes.Count > 0)
					m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1);
				while (m_SubMeshes.Count < value)
					m_SubMeshes.Add(new int[0]);
			}
		}

		public int[] GetTriangles(int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Count)
			{
				Debug.LogError("Failed getting triangles. Submesh index is out of bounds.");
				return new int[0];
			}
			return Copy(m_SubMeshes[submesh]);
		}

		/// <summary>
		/// Indices are not checked against the vertex count here, whereas Unity rejects triangles
		/// that point past the vertices.
		/// </summary>
		public void SetTriangles(List<int> triangles, int submesh)
		{
			if (submesh < 0 || submesh >= m_SubMeshes.Count)
			{
				Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
				return;
			}
			m_SubMeshes[submesh] = triangles.ToArray();
		}

		public void SetVertices(List<Vector3> inVertices) { m_Vertices = inVertices.ToArray(); }
		public void SetNormals(List<Vector3> inNormals) { m_Normals = inNormals.ToArray(); }
		public void SetColors(List<Color> inColors) { m_Colors = inColors.ToArray(); }

		/// <summary>
		/// channel is ignored and the list always replaces uv, whereas Unity writes to the channel
		/// given.
		/// </summary>
		public void SetUVs(int channel, List<Vector2> uvs) { m_UV = uvs.ToArray(); }

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_Colors = new Color[0];
			m_UV = new Vector2[0];
			m_SubMeshes = new List<int[]> { new int[0] };
		}

		/// <summary>
		/// Empty body, and this stub keeps no bounds, whereas Unity recomputes the mesh bounds from
		/// its vertices.
		/// </summary>
		public void RecalculateBounds()
		{
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			foreach (int[] tris in m_SubMeshes)
				for (int i = 0; i + 2 < tris.Length; i += 3)
				{
					int a = tris[i], b = tris[i + 1], c = tris[i + 2];
					if (a >= n.Length || b >= n.Length || c >= n.Length)
						continue;
					Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]).normalized;
					n[a] += face;
					n[b] += face;
					n[c] += face;
				}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			m_Normals = n;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		[NonSerialized] Mesh m_Owned;

		public Mesh mesh
		{
			get
			{
				Mesh shared = sharedMesh;
				if (ReferenceEquals(shared, null))
					shared = new Mesh();
				else if (!ReferenceEquals(shared, m_Owned))
				{
					Mesh copy = shared.Clone();
					copy.name = shared.name + " Instance";
					shared = copy;
				}
				sharedMesh = m_Owned = shared;
				return shared;
			}
			set { sharedMesh = m_Owned = value; }
		}
	}
}
