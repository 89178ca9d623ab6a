/*
 * Loads the listed AudioManager event banks when the object wakes and unloads them when it is
 * destroyed, tying the banks' lifetime to this object's.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioBankMounter : MonoBehaviour
{
	public List<string> BanksToMount = new List<string>();

	private void Awake() {
		// Without an AudioManager, nothing is loaded and nothing is unloaded later.
		if (AudioManager.Instance == null)
			return;

		foreach(var bankName in BanksToMount) {
			AudioManager.Instance.LoadEventBank(bankName);
		}
	}

	private void OnDestroy() {
		if (AudioManager.Instance == null)
			return;
		
		foreach(var bankName in BanksToMount) {
			if (AudioManager.Instance) {
				AudioManager.Instance.UnloadEventBank(bankName);
			}
		}
	}
}
