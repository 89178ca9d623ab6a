/*
 * Lets an object open a tutorial or satellite panel through the interact touch control. Each frame
 * it reads whether that control was released with the matching action id. If RequestInteract was
 * called since the last Update, a matching release opens the panel. Without a release, it asks the
 * control to offer the action.
 */
using UnityEngine;

public class BasicInteract : MonoBehaviour 
{
	public enum InteractAction
	{
		TutorialPlayer = 0,
		Satellite,
		TutorialLander,
		TutorialSatellite,
		Count
	}

	public InteractAction interactAction = InteractAction.TutorialPlayer;

	private UITouchInteract touchInteract = null;
	private GameObject requestInteract = null;

	private void Awake() 
	{
		var uiManager = UIManager.Instance;

		if(uiManager != null)
		{
			// Stays null if UIManager is missing at Awake or the touch area is not a
			// UITouchInteract. Update then neither reads nor requests a touch.
			touchInteract = uiManager.touchArea[(int)UITouchArea.UIControl.Interact] as UITouchInteract;
		}
	}

	void Update()
	{	
		bool touchDetected = false;

		// TouchedUp is read on every frame, whether or not a request is pending.
		if(touchInteract != null && touchInteract.TouchedUp())
		{
			if(interactAction == InteractAction.Satellite)
			{
				touchDetected = touchInteract.TouchActionId == UITouchAction.TouchActionId.Satellite;
			}else
			{
				touchDetected = touchInteract.TouchActionId == UITouchAction.TouchActionId.Interact;
			}
		}

		// A request lasts for one Update only, because it is cleared at the end. Callers must keep
		// calling RequestInteract, for example from a trigger callback, for the action to stay
		// offered.
		if(requestInteract != null)
		{
			if(touchDetected)
			{
				switch(interactAction)
				{
				// Count matches no case here, so it opens nothing.
				case InteractAction.TutorialPlayer:
					UIManager.Instance.OpenPanel(UIManager.UIPanelType.Tutorial);
					break;
				case InteractAction.TutorialLander:
					UIManager.Instance.OpenPanel(UIManager.UIPanelType.LanderTutorial);
					break;
				case InteractAction.TutorialSatellite:
					UIManager.Instance.OpenPanel(UIManager.UIPanelType.SatelliteTutorial);
					break;
				case InteractAction.Satellite:
					UIManager.Instance.OpenPanel(UIManager.UIPanelType.Satellite);
					break;
				}
			}else if(touchInteract != null)
			{
				switch(interactAction)
				{
				case InteractAction.Satellite:
					touchInteract.RequestAction(UITouchAction.TouchActionId.Satellite);
					break;
				default:
					touchInteract.RequestAction(UITouchAction.TouchActionId.Interact);
					break;
				}
			}

			requestInteract = null;
		}
	}

	public void RequestInteract(Collider2D col)
	{
		requestInteract = col.gameObject;
	}
}
