using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the events of the loaded AudioEventBanks by name. Banks are Resources assets; a bank
/// loaded twice stays loaded until it is unloaded twice.
/// </summary>
public class AudioManager : MonoBehaviour {

	private List<AudioEventBank> banks = new List<AudioEventBank>();

	#region SINGLETON CONSTRUCTOR
	private static AudioManager s_Instance = null;
	public static AudioManager Instance
	{
		get {
			if(s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(AudioManager)) as AudioManager;
			}
			return s_Instance;
		}
	}
	#endregion

	void Awake() {
		if(s_Instance == null) { s_Instance = this; }
		else if(s_Instance != this) {
			Debug.LogWarning("More than one AudioManager component found in the scene!");
			DestroyImmediate(this.gameObject);
			return;
		}
		DontDestroyOnLoad(this.gameObject);
	}

	void OnDestroy() {
		if(s_Instance == this) {
			s_Instance = null;
		}
	}

	/// <summary>
	/// Event names of two parts, e.g. MakeEvent("STAR", "COLLECT") gives "STAR_COLLECT".
	/// </summary>
	public static string MakeEvent(string prefix, string suffix) {
		return prefix + "_" + suffix;
	}

	public void LoadEventBank(string bankName) {
		AudioEventBank bank = Resources.Load<AudioEventBank>(bankName);
		if(bank != null) {
			banks.Add(bank);
		}
		else {
			Debug.LogWarning("Audio bank not found: " + bankName);
		}
	}

	public void UnloadEventBank(string bankName) {
		int index = banks.FindIndex(x => x.name == bankName);
		if(index >= 0) {
			banks.RemoveAt(index);
		}
	}

	/// <summary>
	/// Plays the event at the source's position (or the manager's when source is null) and returns
	/// its handle, or null when no loaded bank has the event.
	/// </summary>
	public AudioEmitter Play(string evt, GameObject source) {
		AudioEvent audioEvent = null;
		foreach(AudioEventBank bank in banks) {
			audioEvent = bank.AudioEvents.Find(x => x.name == evt);
			if(audioEvent != null) {
				break;
			}
		}
		if(audioEvent == null || audioEvent.clips.Length == 0) {
			return null;
		}

		GameObject go = new GameObject(evt);
		go.transform.parent = transform;
		go.transform.position = (source != null) ? source.transform.position : transform.position;

		AudioEmitter emitter = go.AddComponent<AudioEmitter>();
		emitter.audioSource = go.AddComponent<AudioSource>();
		emitter.audioSource.clip = audioEvent.clips[Random.Range(0, audioEvent.clips.Length)];
		emitter.audioSource.volume = audioEvent.volume;
		emitter.audioSource.loop = audioEvent.loop;
		emitter.audioSource.Play();
		return emitter;
	}

	public void Stop(AudioEmitter emitter) {
		if(emitter != null) {
			Destroy(emitter.gameObject);
		}
	}
}
