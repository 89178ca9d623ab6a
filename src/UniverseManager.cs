/*
 * Tracks which world system of which constellation the player is in, using a scaled map space, and
 * streams in the nearest system's scene as the player flies. Player coordinates are local to the
 * current system. Update adds the current system's map position to the scaled player position,
 * finds the nearest system across all constellations, and on a switch loads that scene additively
 * and broadcasts "UniverseOffset" in world units. A spawn system is saved and restored through
 * IGameSerializable, and a target system chosen on the universe map is used for teleporting.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

public class UniverseManager : MonoBehaviour, IGameSerializable {

    [System.Serializable]
    private class SerializeStorage
    {
		public int constellationId;
		public int worldSystemId;
    }

	private static UniverseManager s_Instance = null;

	/// <summary>
	/// Multiplying world units by this gives map units; dividing converts back.
	/// </summary>
	public float scaleFactor = 0.1f;
	public Constellation[] constellations;
	public Transform pointOfInterest;
	public Transform pointOfInterestTuto;
	public Transform youAreHere;
	public GameObject cometPrefab;
	public float loadingDistance;

	/// <summary>
	/// These are indices into constellations and their worldSystems. Checks treat -1 as no system,
	/// but the fields start at 0, which is system 0 of constellation 0.
	/// </summary>
	int currentConstellationId;
	int currentWorldSystemId;
	int spawnConstellationId;
	int spawnWorldSystemId;
	int targetConstellationId;
	int targetWorldSystemId;
	PlayerControl player;

	public int ConstellationId { get { return currentConstellationId; } }
	public int WorldSystemId { get { return currentWorldSystemId; } }
	public int TargetConstellationId { get { return targetConstellationId; } }
	public int TargetWorldSystemId { get { return targetWorldSystemId; } }

	public static UniverseManager Instance {
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(UniverseManager)) as UniverseManager;
			}

			return s_Instance;
		}
	}

	void Awake() {
		if (s_Instance == null) {
			s_Instance = this;
		} else {
			if (s_Instance != this) {
				Debug.LogWarning("More than one UniverseManager component found in the scene!");
				// A second manager, such as one in a scene that is loaded again, is destroyed at
				// once so the first one persists.
				DestroyImmediate(gameObject);
				return;
			}
		}

		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy() {
		if (s_Instance == this) {
			s_Instance = null;
		}
	}

	void Start () {
		player = GameManager.Instance.player;
	}
	
	void Update () {
		// Skipped while a load runs, so no second switch starts during one.
		if (!GameManager.Instance.IsLoadingInProgress()) {
			Vector2 playerPosition = player.transform.position * scaleFactor;
			// This is the squared distance from the current system's centre, because player
			// coordinates are local to that system.
			float playerPositionMagntitude = playerPosition.sqrMagnitude;
			Vector2 oldPosition = Vector2.zero;

			if (currentConstellationId != -1 && currentWorldSystemId != -1) {
				Constellation oldConstellation = constellations[currentConstellationId];
				oldPosition = oldConstellation.position + oldConstellation.worldSystems[currentWorldSystemId].position;
				playerPosition += oldPosition;
			}

			int constellationId = -1;
			int worldSystemId = -1;
			// All comparisons use squared distances, so the thresholds below are squared too.
			float minMagnitude = Mathf.Infinity;

			for (int i = 0; i < constellations.Length; ++i) {
				Constellation constellation = constellations[i];
				for (int j = 0; j < constellation.worldSystems.Length; ++j) {
					Vector2 systemPosition = constellation.position + constellation.worldSystems[j].position;
					Vector2 delta = systemPosition - playerPosition;
					float magnitude = delta.sqrMagnitude;

					if (magnitude < minMagnitude) {
						constellationId = i;
						worldSystemId = j;
						minMagnitude = magnitude;
					}
				}
			}

			if (currentConstellationId != constellationId || currentWorldSystemId != worldSystemId) {
				// A switch needs one of two things. Either the nearest system is within
				// loadingDistance and the player is past sqrt(1.1) times loadingDistance from the
				// current centre, or the nearest system is less than about 0.707 times as far as
				// the current centre. With loadingDistance 10, a system 8 away (64 < 100) while
				// the player is 11 from home (121 > 110) switches.
				if ((minMagnitude < loadingDistance * loadingDistance && playerPositionMagntitude > 1.1 * loadingDistance * loadingDistance) || minMagnitude * 2 < playerPositionMagntitude) {
					currentConstellationId = constellationId;
					currentWorldSystemId = worldSystemId;
					Constellation newConstellation = constellations[currentConstellationId];
					GameManager.Instance.LoadLevelAdditive(newConstellation.worldSystems[currentWorldSystemId].scene);
					// This is the old system's map position minus the new one's, divided by
					// scaleFactor to give world units. For example, with the old system at (2,0),
					// the new one at (5,0) and scaleFactor 0.1, the broadcast is (-30,0,0).
					Vector3 universeOffset = (Vector3)(oldPosition - (newConstellation.position + newConstellation.worldSystems[currentWorldSystemId].position));
					Messenger.Broadcast<Vector3>("UniverseOffset", universeOffset / scaleFactor);

					// Each system switch has a 40% chance of spawning a comet.
					if (Random.Range(0.0f, 1.0f) < 0.4f)
						SpawnComet();
				}
			}
		}
	}

	/// <summary>
	/// Same sum as in Update: the player's absolute position in map units.
	/// </summary>
	public Vector2 GetPlayerScaledPosition() {
		Vector2 playerPosition = player.transform.position * scaleFactor;
		Vector2 oldPosition = Vector2.zero;

		if (currentConstellationId != -1 && currentWorldSystemId != -1) {
			Constellation oldConstellation = constellations[currentConstellationId];
			oldPosition = oldConstellation.position + oldConstellation.worldSystems[currentWorldSystemId].position;
			playerPosition += oldPosition;
		}

		return playerPosition;
	}

	public Vector2 GetPlayerPosition() {
		return GetPlayerScaledPosition() / scaleFactor;
	}

	public Vector2 GetCurrentWorldSystemScaledPosition() {
		if (currentConstellationId == -1) return Vector2.zero;
		if (currentWorldSystemId == -1) return Vector2.zero;

		Constellation oldConstellation = constellations[currentConstellationId];
		return oldConstellation.position + oldConstellation.worldSystems[currentWorldSystemId].position;
	}

	public Vector2 GetCurrentWorldSystemPosition() {
		return GetCurrentWorldSystemScaledPosition() / scaleFactor;
	}

	public WorldSystem GetWorldSystem(string scene) {
		for (int i = 0; i < constellations.Length; ++i) {
			Constellation constellation = constellations[i];
			for (int j = 0; j < constellation.worldSystems.Length; ++j) {
				if (constellation.worldSystems[j].scene == scene) {
					return constellation.worldSystems[j];
				}
			}
		}

		return null;
	}

	public WorldSystem GetCurrentWorldSystem() {
		if (currentConstellationId == -1) return null;
		if (currentWorldSystemId == -1) return null;

		return constellations[currentConstellationId].worldSystems[currentWorldSystemId];
	}

	public Constellation GetCurrentConstellation() {
		if (currentConstellationId == -1) return null;
		return constellations[currentConstellationId];
	}

	public void ResetSpawnWorldSystem() {
		// Saves only when the spawn system actually changes.
		bool save = spawnWorldSystemId != currentWorldSystemId || (spawnConstellationId != currentConstellationId);
		spawnWorldSystemId = currentWorldSystemId;
		spawnConstellationId = currentConstellationId;
		if (save)
			GameManager.Instance.SavePlayer();
	}

	/// <summary>
	/// Only restores the indices; no scene is loaded here.
	/// </summary>
	public void ResetCurrentWorldSystem() {
		currentWorldSystemId = spawnWorldSystemId;
		currentConstellationId = spawnConstellationId;
	}

	public WorldSystem GetSpawnWorldSystem() {
		if (spawnConstellationId == -1) return null;
		if (spawnWorldSystemId == -1) return null;
		return constellations[spawnConstellationId].worldSystems[spawnWorldSystemId];
	}

	public void DetectConstellation() {
		// Unlocks the next constellation in array order, once. It shows the new-map notice and
		// saves the game.
		if (currentConstellationId == -1) return;

		if (currentConstellationId + 1 < constellations.Length) {
			Constellation next = constellations[currentConstellationId + 1];
			if (!next.detected) {
				constellations[currentConstellationId + 1].detected = true;
				UIManager.Instance.newMap.SetActive(true);
				GameManager.Instance.SaveGame(false);

			}
		}
	}

	public void OnUniverseMap(bool active) {
		for (int i = 0; i < constellations.Length; ++i) {
			Constellation constellation = constellations[i];
			for (int j = 0; j < constellation.worldSystems.Length; ++j) {
				constellation.worldSystems[j].DisplayStars(active ? WorldSystem.StarState.Visitable : WorldSystem.StarState.Hidden);
			}
		}

		if (active) {
			// Uses the lander's position rather than the player's.
			Vector2 playerPosition = GameManager.Instance.lander.transform.position * scaleFactor;
			Vector2 oldPosition = Vector2.zero;

			if (currentConstellationId != -1 && currentWorldSystemId != -1) {
				Constellation oldConstellation = constellations[currentConstellationId];
				oldPosition = oldConstellation.position + oldConstellation.worldSystems[currentWorldSystemId].position;
				playerPosition += oldPosition;
			}

			youAreHere.localPosition = playerPosition;

			if (pointOfInterestTuto != null) {
				// The tutorial marker shows only while both the current and target systems are
				// system 0 of constellation 0, which is also the targets' starting value.
				if (currentConstellationId == 0 && currentWorldSystemId == 0 && targetConstellationId == 0 && targetWorldSystemId == 0) {
					pointOfInterestTuto.gameObject.SetActive(true);
				} else {
					pointOfInterestTuto.gameObject.SetActive(false);
				}
			}
		}
	}

	public void SetTargetWorldSystem(WorldSystem worldSystem) {
		Constellation constellation = worldSystem.GetComponentInParent<Constellation>();

		// Indices are matched by reference; if nothing matches, the previous target index stays.
		for (int i = 0; i < constellations.Length; ++i) {
			if (constellations[i] == constellation) {
				targetConstellationId = i;
				break;
			}
		}

		for (int j = 0; j < constellation.worldSystems.Length; ++j) {
			if (constellation.worldSystems[j] == worldSystem) {
				targetWorldSystemId = j;
				break;
			}
		}

		if (pointOfInterestTuto != null) {
			pointOfInterestTuto.gameObject.SetActive(false);
		}
	}

	public void TeleportToTargetWorldSystem() {
		currentConstellationId = targetConstellationId;
		currentWorldSystemId = targetWorldSystemId;

		WorldSystem newWorldSystem = constellations[currentConstellationId].worldSystems[currentWorldSystemId];
		// Loads the scene with LoadLevel, unlike the additive load in Update.
		GameManager.Instance.LoadLevel(newWorldSystem.scene);
	}

	void SpawnComet() {
		LanderControl lander = GameManager.Instance.lander;
		// Places the comet 50 units behind the lander along its up axis, 30 to 50 units to a
		// random side, at z 5.
		Vector3 spawnPosition = lander.transform.position - lander.transform.up * 50.0f;
		float side = Random.Range(30.0f, 50.0f);
		if (Random.Range(0.0f, 1.0f) < 0.5f)
			side *= -1;
		spawnPosition += lander.transform.right * side;

		spawnPosition.z = 5.0f;

		GameObject comet = Instantiate(cometPrefab);
		comet.transform.position = spawnPosition;
	}

	/// <summary>
	/// Only the spawn indices are persisted; the current and target systems are not.
	/// </summary>
	public void Serialize(ref List<byte[]> data)
    {
        SerializeStorage storage = new SerializeStorage();
		storage.constellationId = spawnConstellationId;
		storage.worldSystemId = spawnWorldSystemId;
        SaveManager.Instance.SerializeIntoArray<SerializeStorage>(storage, ref data);
    }

    public void Deserialize(ref List<byte[]> data, ref int index)
    {
        SerializeStorage storage = SaveManager.Instance.DeserializeFromArray<SerializeStorage>(ref data, ref index);
        // A null result leaves the spawn indices unchanged.
        if (storage != null)
        {
			spawnConstellationId = storage.constellationId;
			spawnWorldSystemId = storage.worldSystemId;
        }
    }
}
