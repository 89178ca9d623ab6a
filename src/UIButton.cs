/*
 * Extends the UI Button so that extra Image graphics follow its press state. On entering Pressed,
 * each graphic swaps to its pressed sprite and color and shifts by its offset. On any other state
 * it restores the sprite and color captured in Awake and shifts back. A per-graphic isDirty flag
 * records whether the pressed look is applied, so repeated transitions never apply or undo the
 * offset twice.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButton : Button {
	
	public UIButtonGraphic[] additionalGraphics;


	protected override void Awake() {
		base.Awake();
		foreach (UIButtonGraphic uiGraphic in additionalGraphics) {
			if (uiGraphic.targetGraphic != null) {
				// Captured once before any transition; these are the values restored when the
				// button leaves Pressed.
				uiGraphic.defaultSprite = uiGraphic.targetGraphic.sprite;
				uiGraphic.defaultColor = uiGraphic.targetGraphic.color;
			}
		}
	}

	protected override void DoStateTransition(SelectionState state, bool instant) {
		base.DoStateTransition(state, instant);

		if (additionalGraphics != null) {
			switch (state) {
				case Selectable.SelectionState.Pressed:
					foreach (UIButtonGraphic uiGraphic in additionalGraphics) {
						if (uiGraphic.targetGraphic != null && !uiGraphic.isDirty) {
							if (uiGraphic.pressedSprite != null) {
								uiGraphic.targetGraphic.sprite = uiGraphic.pressedSprite;
							}
							// Color.clear counts as unset, so fully transparent black can't be
							// used as a pressed color; the default-color check below follows the
							// same rule.
							if (uiGraphic.pressedColor != Color.clear) {				
								uiGraphic.targetGraphic.color = uiGraphic.pressedColor;
							}
							Vector2 newPosition = uiGraphic.targetGraphic.rectTransform.localPosition;
							newPosition += uiGraphic.pressedOffset;
							uiGraphic.targetGraphic.rectTransform.localPosition = newPosition;
							uiGraphic.isDirty = true;
						}		
					}
					break;
				default:
					foreach (UIButtonGraphic uiGraphic in additionalGraphics) {
						if (uiGraphic.targetGraphic != null && uiGraphic.isDirty) {
							if (uiGraphic.defaultSprite != null) {
								uiGraphic.targetGraphic.sprite = uiGraphic.defaultSprite;
							}
							if (uiGraphic.defaultColor != Color.clear) {				
								uiGraphic.targetGraphic.color = uiGraphic.defaultColor;
							}
							Vector2 newPosition = uiGraphic.targetGraphic.rectTransform.localPosition;
							// Subtracting the same offset puts the graphic back where it was, as
							// long as nothing else moved it while it was pressed.
							newPosition -= uiGraphic.pressedOffset;
							uiGraphic.targetGraphic.rectTransform.localPosition = newPosition;
							uiGraphic.isDirty = false;
						}
					}
					break;
			}
		}
	}

	[System.Serializable]
	public class UIButtonGraphic {
		public Image targetGraphic;

		[HideInInspector]
		public Sprite defaultSprite;
		[HideInInspector]
		public Color defaultColor;

		public Sprite pressedSprite;
		public Color pressedColor;
		public Vector2 pressedOffset;

		[HideInInspector]
		public bool isDirty;
	}
}
