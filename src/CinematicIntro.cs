/*
 * Plays a one-time intro cinematic. Play starts it, marks it played and saves. PendingCinematic
 * hands the kitten to external control, moves it and the listed objects into the animated world,
 * and pauses the game. PlayCinematicIntro drives a camera modifier from two curves for three timer
 * seconds; PlayCinematicAsteroid then follows the Animator nearly to its end, removes the
 * modifier, toggles the finish objects and unpauses. Deserialize applies the finished state
 * directly when the save says the intro already played.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CinematicIntro : MonoBehaviour, IGameSerializable
{
	public CameraModifierValue cameraModifier;
	public AnimationCurve cameraFovAnim;
	public AnimationCurve cameraDistanceAnim;

	public Transform kitten;
	public Transform worldGame;
	public Transform worldAnim;
	public Transform[] worldAnimChilds;
	public Transform[] extraAnims;

	public Transform[] activateOnFinish;
	public Transform[] deactivateOnFinish;
	public Transform[] spawnPoints;

	bool cinematicPlayed = false;
	UnscaledTimer cinematicTimer = new UnscaledTimer();

	public void Play()
	{
		if(!cinematicPlayed)
		{
			StartCoroutine(PendingCinematic());
			// The flag is set before saving, so that save records the intro as played.
			cinematicPlayed = true;
			GameManager.Instance.SaveGame(false);
		}
	}

	public void ResetLanderPosition()
	{
		// spawnPoints[1] is the lander position; Deserialize uses spawnPoints[0] for the player.
		GameManager.Instance.lander.transform.position = spawnPoints[1].position;
	}

	IEnumerator PendingCinematic()
	{
		if(GameManager.Instance.IsLoadingInProgress())
				yield return null;

		if(Time.timeScale == 0)
			yield return null;

		Messenger.Send(kitten.gameObject, "ExternalControl", gameObject, true);
		kitten.parent = worldAnim;

		worldGame.gameObject.SetActive(false);
		worldAnim.gameObject.SetActive(true);
		
		foreach(Transform t in worldAnimChilds)
			t.parent = worldAnim;
			
		foreach(Transform t in extraAnims)
			t.gameObject.SetActive(true);



		StartCoroutine(PlayCinematicIntro());
		
		GameManager.Instance.PauseGame(true);
	}

	IEnumerator PlayCinematicIntro()
	{
		cinematicTimer.Reset();
		Messenger.Broadcast("AddCameraModifier", cameraModifier);
		
		// The curves are sampled every frame for three timer seconds before the Animator is
		// enabled.
		while(cinematicTimer.elapsed < 3f)
		{
			UpdateCameraModifier();
			yield return null;
		}

		AudioManager.Instance.Play("CAT", kitten.gameObject);
		GetComponent<Animator>().enabled = true;
		StartCoroutine(PlayCinematicAsteroid());
	}

	IEnumerator PlayCinematicAsteroid()
	{
		// wait for animation
		Animator anim = GetComponent<Animator>();
		float time = anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
		
		// play afraid sound
		while(time < 0.95f)
		{
			// Plays only on the frame normalizedTime crosses 0.65: the previous sample was at or
			// below it and the current one is above.
			if(time <= 0.65f && anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.65f)
			{
				AudioManager.Instance.Play(AudioManager.MakeEvent("AFRAID","CAT"),kitten.gameObject);
			}

			time = anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
			UpdateCameraModifier();
			yield return null;
		}


		// Removes the same modifier that PlayCinematicIntro added.
		Messenger.Broadcast("RemoveCameraModifier", cameraModifier);
		foreach(Transform t in activateOnFinish)
			t.gameObject.SetActive(true);

		foreach(Transform t in deactivateOnFinish)
			t.gameObject.SetActive(false);

		GameManager.Instance.PauseGame(false);
	}

	void UpdateCameraModifier()
	{
		// Both curves are evaluated at seconds since Reset, still counting through the asteroid
		// phase.
		cameraModifier.fieldOfView = cameraFovAnim.Evaluate(cinematicTimer.elapsed);
		cameraModifier.distance = cameraDistanceAnim.Evaluate(cinematicTimer.elapsed);
	}



	///
	/// Serialize/Deserialize
	///
	
	[System.Serializable]
	class SerializeStorage
	{
	
		public bool cinematicPlayed;
	}
	
	public void Serialize(ref List<byte[]> data)
	{
		SerializeStorage ser = new SerializeStorage();
		
		ser.cinematicPlayed = cinematicPlayed;
		
		SaveManager.Instance.SerializeIntoArray<SerializeStorage>(ser, ref data);
	}
	
	public void Deserialize(ref List<byte[]> data, ref int index) 
	{
		SerializeStorage ser = SaveManager.Instance.DeserializeFromArray<SerializeStorage>(ref data, ref index);
		
		if(ser != null)
		{
			// Restores the end state without replaying: kitten and both worlds hidden, finish
			// lists applied, and the scene's first spawn points moved to spawnPoints 0 and 1.
			cinematicPlayed = ser.cinematicPlayed;

			if(cinematicPlayed)
			{			
				kitten.gameObject.SetActive(false);
				worldGame.gameObject.SetActive(false);
				worldAnim.gameObject.SetActive(false);

				foreach(Transform t in activateOnFinish)
					t.gameObject.SetActive(true);
				
				foreach(Transform t in deactivateOnFinish)
					t.gameObject.SetActive(false);

				// Needs a SceneController on this object or a parent.
				SceneController sceneController = GetComponentInParent<SceneController>();
				sceneController.playerSpawnPoints[0].position = spawnPoints[0].position;
				sceneController.landerSpawnPoints[0].position = spawnPoints[1].position;
			}
		}
	}

}
