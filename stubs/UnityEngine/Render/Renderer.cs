// Stand-in for the Unity engine: Renderer, MeshRenderer, SpriteRenderer, SkinnedMeshRenderer, LineRenderer (positions are
// only checked), ParticleSystemRenderer.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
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
	}

	public class LineRenderer : Renderer
	{
		public bool useWorldSpace { get; set; } = true;
		public int positionCount { get; set; } = 2;

		/// <summary>
		/// Only the index is checked and the point is not stored, whereas Unity keeps each position
		/// for drawing and for GetPosition.
		/// </summary>
		public void SetPosition(int index, Vector3 position)
		{
			if (index < 0 || index >= positionCount)
				Debug.LogError("LineRenderer.SetPosition index out of bounds!");
		}
	}
}
