using UnityEngine;

public class Pauser : MonoBehaviour {
	
	bool paused;

	void Update () 
	{
		// Toggles on key release; timeScale is set only when it toggles, so pauses set by other
		// scripts (panels, cutscenes) hold.
		if (Input.GetKeyUp(KeyCode.P))
		{
			paused=!paused;

			if (paused)
			{
				Time.timeScale=0f;
			}
			else
			{
				Time.timeScale=1f;
			}
		}
	}
}
