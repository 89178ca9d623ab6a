using UnityEngine;

public class Pauser : MonoBehaviour {
	
	bool paused;

	void Update () 
	{
		// Toggles on key release; timeScale is set every frame, so other scripts changing it are
		// overridden.
		if (Input.GetKeyUp(KeyCode.P))
		{
			paused=!paused;
		}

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
