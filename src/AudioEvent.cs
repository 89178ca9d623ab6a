using UnityEngine;

/// <summary>
/// One named sound of an AudioEventBank; Play picks one of its clips at random.
/// </summary>
[System.Serializable]
public class AudioEvent
{
	public string name;
	public AudioClip[] clips;
	public float volume = 1f;
	public bool loop;
}
