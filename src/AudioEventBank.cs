using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ScriptableObject asset that groups AudioEvent entries into one bank.
/// </summary>
public class AudioEventBank : ScriptableObject
{
	/// <summary>
	/// List of audio events stored in this bank
	/// </summary>
	public List<AudioEvent> AudioEvents;
}
