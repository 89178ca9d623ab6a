/*
 * Plays a spawn effect: it activates the object, plays the SPAWN sound and scales the target along
 * a curve in unscaled game time, then raises onSpawnFinished. The object's rest scale, captured in
 * Awake, is the value the curve multiplies and the scale restored at the end. Spawning is skipped
 * entirely while an object is being restored from a save.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.Events;
using System;

public class AnimateSpawn : MonoBehaviour {
	[Serializable]
	public class SpawnFinishedEvent : UnityEvent {}
	
	public AnimationCurve spawnAnimation;
	public Transform animateChild;
	public SpawnFinishedEvent onSpawnFinished;

	private Vector3 localScale;

	void Awake () {
		localScale = animateChild ? animateChild.localScale : transform.localScale;
	}
	
	public void Spawn() {
		// While loading from a save, the object is not activated and onSpawnFinished is not
		// raised.
		if (! SaveManager.Instance.isLoadingObjectFromSave) {
			gameObject.SetActive(true);
			StartCoroutine(SpawnCoroutine());
		}
	}

	private IEnumerator SpawnCoroutine() {
		float spawnTime = GameManager.Instance.unscaledGameTime;
		// The animation lasts until the time of the curve's last key; with a last key at 0.5,
		// scaling runs for half a second of unscaled game time.
		float animationTime = spawnTime;
		// An empty curve gives zero duration, so the loop is skipped and the rest scale is applied
		// immediately.
		if (spawnAnimation.length > 0) {
			animationTime += spawnAnimation.keys[spawnAnimation.length - 1].time;
		}
		
		AudioManager.Instance.Play("SPAWN", gameObject);

		Transform animateTransform = animateChild ? animateChild : transform;
		while (GameManager.Instance.unscaledGameTime < animationTime)
		{
			animateTransform.localScale = spawnAnimation.Evaluate(GameManager.Instance.unscaledGameTime - spawnTime) * localScale;
			yield return null;
		}
		// Restores the exact rest scale, since the last frame of the loop may stop short of the
		// curve's end value.
		animateTransform.localScale = localScale;
		
		onSpawnFinished.Invoke();
	}
}
