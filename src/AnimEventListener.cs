/*
 * Relays Animator events and root motion to delegates that other components assign, tagging each
 * animation event with the current state's hash.
 */
using UnityEngine;

using UnityEngine.Events;

public class AnimEventListener : MonoBehaviour {

	public delegate void AnimEventDelegate(int stateHash, string val);
	public AnimEventDelegate animEventMethod;

	public delegate void AnimMoveDelegate(Vector3 deltaPosition, Quaternion deltaRotation);
	public AnimMoveDelegate animMoveMethod;

	private Animator animator;

	void Start () {
		animator = GetComponent<Animator>();
	}
	
	int GetHash() {
		// Uses layer 0 only, so events from other layers report the base layer's current state.
		return animator.GetCurrentAnimatorStateInfo(0).fullPathHash;
	}
	
	/// <summary>
	/// Public with a single string parameter, so animation events can call it by name.
	/// </summary>
	public void OnAnimEvent(string val) {
		if(animEventMethod != null) {
			animEventMethod(GetHash(), val);
		}
	}

	/// <summary>
	/// Defining OnAnimatorMove means Unity leaves root motion to this script, which only hands the
	/// deltas on to the delegate.
	/// </summary>
	void OnAnimatorMove() {
		if(animMoveMethod != null) {
			animMoveMethod(animator.deltaPosition, animator.deltaRotation);
		}
	}
}
