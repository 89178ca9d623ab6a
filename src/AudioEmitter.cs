using UnityEngine;

/// <summary>
/// Handle to one playing sound, on its own child of the AudioManager. The object removes itself
/// when the sound ends, so a kept handle to a finished sound compares equal to null.
/// </summary>
public class AudioEmitter : MonoBehaviour
{
	public AudioSource audioSource;

	void Update() {
		if (!audioSource.isPlaying) {
			Destroy(gameObject);
		}
	}
}
