/*
 * Swaps a Toggle's shown and pressed sprites to match its value, instead of using the built-in
 * graphic transition. Start turns that transition off and listens for value changes. Entry 0 of
 * toggleSprites is used when the toggle is on and entry 1 when it is off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIToggle : MonoBehaviour {

	public Toggle targetToggle;
	public UIToggleGraphic[] toggleSprites;

	void Start () {
		targetToggle.toggleTransition = Toggle.ToggleTransition.None;
		targetToggle.onValueChanged.AddListener(OnTargetToggleValueChanged);
	}

	void OnTargetToggleValueChanged(bool newValue) {
		Image targetImage = targetToggle.targetGraphic as Image;
		SpriteState spriteState = targetToggle.spriteState;
		// Nothing changes unless there are exactly two entries and the target graphic is an Image.
		// Sprites update only on a change, so the authored sprite is what shows at start.
		if (targetImage != null && toggleSprites.Length == 2) {
			if (newValue) {
				targetImage.sprite = toggleSprites[0].defaultSprite;
				spriteState.pressedSprite = toggleSprites[0].pressedSprite;
			}
			else {
				targetImage.sprite = toggleSprites[1].defaultSprite;
				spriteState.pressedSprite = toggleSprites[1].pressedSprite;
			}
			// SpriteState is a struct, so the edited copy must be assigned back for the pressed
			// sprite to take effect.
			targetToggle.spriteState = spriteState;
		}
	}

	[System.Serializable]
	public class UIToggleGraphic {
		public Sprite defaultSprite;
		public Sprite pressedSprite;
	}
}
