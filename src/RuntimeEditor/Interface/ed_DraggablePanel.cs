using UnityEngine;
using UnityEngine.EventSystems;

namespace RuntimeEditor.Interface
{
/// <summary>
/// Moves the parent window around following the user's drag input,
/// as long as the pointer stays within the screen.
/// </summary>
	public class ed_DraggablePanel : MonoBehaviour, IBeginDragHandler, IDragHandler
	{
		public RectTransform windowParent;
		private Rect screenRect = new Rect(0f, 0f, 0f, 0f);

		public void OnBeginDrag(PointerEventData eventData)
		{
			// The screen size is captured once per drag, so a resize during a drag is not seen.
			screenRect.width = (float)Screen.width;
			screenRect.height = (float)Screen.height;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if(windowParent == null)
			{
				Debug.LogWarning("Window parent is null, cannot drag a null window.");
				return;
			}

			// Dragging Window
			if(screenRect.Contains(eventData.position))
			{
				windowParent.position += (Vector3)eventData.delta;
			}
		}
	}
}
