/*
 * Pairs a touch action id with optional sprites that a UITouchArea shows when switched to that
 * action.
 */
using UnityEngine;

[System.Serializable]
public class UITouchAction
{
	public enum TouchActionId
	{
		None = 0,
		Interact = 1,
		EnterPipe = 2,
		EnterLander = 3,
		ExitLander = 4,
		Jump = 5,
		ThrowBubble = 6,
		TakeOff = 7,
		Land = 8,
		Satellite = 9
	}

	public TouchActionId actionId;
	public Sprite defaultSprite;
	public Sprite pressedSprite;

}
