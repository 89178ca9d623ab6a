/*
 * Trigger zone that destroys anything entering it and leaves a splash. For the player it also
 * stops camera control, hides the health bar and reloads the current scene after 2 seconds.
 */
using UnityEngine;
using System.Collections;

public class Remover : MonoBehaviour {
	
	public	GameObject splash;

	void OnTriggerEnter2D (Collider2D col) {
		if(col.gameObject.CompareTag("Player"))
		{
			GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraControl>().enabled = false;
			if(GameObject.FindGameObjectWithTag("HealthBar").activeSelf) GameObject.FindGameObjectWithTag("HealthBar").SetActive(false);
			Instantiate(splash, col.transform.position, transform.rotation);
			Destroy(col.gameObject);
			// The coroutine runs on this Remover, which stays alive because only the entering
			// object is destroyed.
			StartCoroutine(ReloadGame());
		} else
		{
			Instantiate(splash, col.transform.position, transform.rotation);
			Destroy(col.gameObject);
		}
	}

	IEnumerator ReloadGame ()
	{
		yield return new WaitForSeconds(2);
		Application.LoadLevel(Application.loadedLevel);
	}
}
