// Stand-in for the Unity engine: RectTransform (anchors, pivot, size and the rect it gives within its parent).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		Rect ParentRect
		{
			get
			{
				var p = m_Parent as RectTransform;
				return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
			}
		}

		Vector2 AnchorReference
		{
			get
			{
				var pr = ParentRect;
				var a = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
				return pr.min + Vector2.Scale(pr.size, a);
			}
		}

		public Vector2 anchoredPosition
		{
			get { return (Vector2)m_LocalPosition - AnchorReference; }
			set
			{
				var p = value + AnchorReference;
				m_LocalPosition = new Vector3(p.x, p.y, m_LocalPosition.z);
			}
		}

		public Rect rect
		{
			get
			{
				var size = m_SizeDelta + Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin);
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}
	}
}
