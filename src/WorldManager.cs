using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Registry of the priority-0 gravity zones (one per world). Its transform is the origin the
/// lander camera stays near.
/// </summary>
public class WorldManager : MonoBehaviour {

	List<LocalGravity> localGravityWorlds = new List<LocalGravity>();

	#region SINGLETON CONSTRUCTOR
	private static WorldManager s_Instance = null;
	public static WorldManager Instance
	{
		get {
			if(s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(WorldManager)) as WorldManager;
			}
			return s_Instance;
		}
	}
	#endregion

	void Awake() {
		if(s_Instance == null) { s_Instance = this; }
		else if(s_Instance != this) {
			Debug.LogWarning("More than one WorldManager component found in the scene!");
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

	public void AddLocalGravityWorld(LocalGravity localGravity) {
		localGravityWorlds.Add(localGravity);
	}

	public void RemoveLocalGravityWorld(LocalGravity localGravity) {
		localGravityWorlds.Remove(localGravity);
	}

	/// <summary>
	/// Fills result with up to result.Length zones whose centre is within maxDist of position,
	/// nearest first, and returns how many were written.
	/// </summary>
	public int GetNearestLocalGravityWorlds(Vector3 position, float maxDist, ref LocalGravity[] result) {
		int count = 0;
		float[] distances = new float[result.Length];
		float maxDist2 = maxDist * maxDist;

		foreach(LocalGravity localGravity in localGravityWorlds) {
			float dist2 = ((Vector2)(localGravity.transform.position - position)).sqrMagnitude;
			if(dist2 > maxDist2) {
				continue;
			}

			// Insertion into the sorted result; a zone farther than all kept ones is dropped
			// once result is full.
			int i = count;
			while(i > 0 && distances[i - 1] > dist2) {
				if(i < result.Length) {
					result[i] = result[i - 1];
					distances[i] = distances[i - 1];
				}
				i--;
			}
			if(i < result.Length) {
				result[i] = localGravity;
				distances[i] = dist2;
				count = Mathf.Min(count + 1, result.Length);
			}
		}
		return count;
	}
}
