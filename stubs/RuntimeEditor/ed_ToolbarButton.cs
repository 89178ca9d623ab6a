// Stand-in for the runtime level editor's base: a toolbar button, its tooltip and its Selectable's interactable state.
using UnityEngine;
using UnityEngine.UI;

namespace RuntimeEditor
{
	public class ed_ToolbarButton : MonoBehaviour
	{
		Selectable selectable;
		bool m_Interactable = true;

		protected virtual void Start()
		{
			selectable = GetComponent<Selectable>();
			if (selectable != null)
				selectable.interactable = m_Interactable;
		}

		public virtual string tooltip
		{
			get { return ""; }
		}

		// Kept until Start finds the Selectable, then passed on to it.
		public bool interactable
		{
			get { return selectable != null ? selectable.interactable : m_Interactable; }
			set
			{
				m_Interactable = value;
				if (selectable != null)
					selectable.interactable = value;
			}
		}
	}
}
