// Stand-in for the Unity engine: Renderer, MeshRenderer, SpriteRenderer, SkinnedMeshRenderer, LineRenderer, ParticleSystemRenderer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		Material[] m_Materials = new Material[0];
		[NonSerialized] Material[] m_Owned = new Material[0];

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		public Material material
		{
			get { return m_Materials.Length > 0 ? Instance(0) : null; }
			set { sharedMaterial = value; Own(0, value); }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[m_Materials.Length];
				for (int i = 0; i < result.Length; i++)
					result[i] = Instance(i);
				return result;
			}
			set
			{
				sharedMaterials = value;
				for (int i = 0; i < m_Materials.Length; i++)
					Own(i, m_Materials[i]);
			}
		}

		public Bounds bounds
		{
			get
			{
				Bounds local;
				if (!GetLocalBounds(out local))
					return new Bounds(transform.position, Vector3.zero);
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 min = local.min, max = local.max;
				Bounds result = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
					result.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
				return result;
			}
		}

		internal virtual bool GetLocalBounds(out Bounds local)
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			Mesh mesh = filter != null ? filter.sharedMesh : null;
			local = mesh != null ? mesh.bounds : default(Bounds);
			return mesh != null;
		}

		void Own(int index, Material m)
		{
			if (m_Owned.Length < m_Materials.Length)
				Array.Resize(ref m_Owned, m_Materials.Length);
			m_Owned[index] = m;
		}

		Material Instance(int index)
		{
			Material m = m_Materials[index];
			if (ReferenceEquals(m, null) || (index < m_Owned.Length && ReferenceEquals(m_Owned[index], m)))
				return m;
			Material copy = new Material(m);
			copy.name = m.name + " (Instance)";
			m_Materials[index] = copy;
			Own(index, copy);
			return copy;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class ParticleSystemRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		internal override bool GetLocalBounds(out Bounds local)
		{
			local = sprite != null ? sprite.bounds : default(Bounds);
			return sprite != null;
		}
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
		List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 1f) };

		public int positionCount
		{
			get { return m_Positions.Count; }
			set
			{
				while (m_Positions.Count > value && m_Positions.Count > 0)
					m_Positions.RemoveAt(m_Positions.Count - 1);
				while (m_Positions.Count < value)
					m_Positions.Add(Vector3.zero);
			}
		}

		public void SetVertexCount(int count) { positionCount = count; }
		public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= m_Positions.Count)
			{
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
				return;
			}
			m_Positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return index >= 0 && index < m_Positions.Count ? m_Positions[index] : Vector3.zero;
		}

		public void SetPositions(Vector3[] positions)
		{
			for (int i = 0; i < positions.Length && i < m_Positions.Count; i++)
				m_Positions[i] = positions[i];
		}
	}
}
