using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Saving and continuing the game: Preload.sav and the scenes' own saves across runs.
	public class SaveTests
	{
		static int Health { get { return GameManager.Instance.player.GetComponent<PlayerHealth>().health; } }

		// The saved objects of a loaded scene (SceneController.savedObjects), found also while inactive.
		static T Saved<T>(string scene) where T : Component
		{
			return GameManager.Instance.sceneInfos[scene].sceneController.savedObjects.Select(id => id.GetComponent<T>()).First(c => c != null);
		}

		// A first run collects the star, flowers cells and leaves the lander in the second system; a second run on the same
		// folder starts there with the same lives and bubbles, and the home system comes back without its star and with
		// its cells; `reset` wipes the saves and the next run starts new.
		[Fact]
		public void ASecondRunContinuesWhereTheFirstLeftAndResetStartsNew()
		{
			string saves = Start.Boot();
			GameManager.Instance.life = 2;
			StarPickup star = Saved<StarPickup>("WorldSystem1");
			// Collect the star at 130°, flowering the cells on the way, and walk back to the lander.
			Start.Run("press left", "wait 1.5s", "release left", "wait 1s", "press right");
			UITouchArea interact = UIManager.Instance.touchArea[4];
			for (int i = 0; i < 300 && !(interact.gameObject.activeInHierarchy && interact.TouchActionId == UITouchAction.TouchActionId.EnterLander); i++)
				Start.Run("wait 1");
			Start.Run("wait 10", "release right", "wait 20");
			Assert.False(star.gameObject.activeSelf);
			int flowers = Saved<World>("WorldSystem1").areaCount;
			Assert.True(flowers > 3, "flowered: " + flowers);
			// Fly to the second system (the level load saves both files), land and leave there (the spawn moves there).
			Start.Run("tap interact", "wait 20", "press jump", "wait 1s", "press right", "wait 1s", "release right", "wait 8s", "release jump",
				"press throw", "wait 8s", "release throw", "wait 3s", "tap interact", "wait 20");
			Assert.Contains("scene=WorldSystem2", HostGame.Status());
			int health = Health;

			Start.Boot(saves);
			Assert.Contains("scene=WorldSystem2", HostGame.Status());
			Assert.Same(UniverseManager.Instance.constellations[0].worldSystems[1], UniverseManager.Instance.GetSpawnWorldSystem());
			Assert.Equal(2, GameManager.Instance.life);
			Assert.Equal(health, Health);
			Start.Run("key Escape", "type load 1", "wait 2s");
			Assert.Contains("scene=WorldSystem1", HostGame.Status());
			Assert.False(Saved<StarPickup>("WorldSystem1").gameObject.activeSelf);
			Assert.True(Saved<World>("WorldSystem1").areaCount >= flowers, "flowered cells come back");

			Start.Run("type reset", "wait 1s");
			Assert.Empty(Directory.GetFiles(Path.Combine(saves, "save_games")));
			Start.Boot(saves);
			Assert.Contains("scene=WorldSystem1", HostGame.Status());
			Assert.Equal(3, GameManager.Instance.life);
			Assert.Equal(100, Health);
			Assert.True(Saved<StarPickup>("WorldSystem1").gameObject.activeSelf);
		}

		// An entry holds the transform blob only when the object's flags ask for it, then one blob per saved component in
		// component order; restoring reads them back in that order and applies what the flags name.
		[Fact]
		public void EntriesFollowFlagsAndComponentOrder()
		{
			Start.Boot();
			GameObject gm = GameManager.Instance.gameObject;
			// The GameManager object (flags None): GameManager's blob, then UniverseManager's.
			var entry = new SaveEntry(gm);
			Assert.Equal(2, entry.scriptData.Count);
			GameManager.Instance.life = 7;
			entry.RestoreGameObject(gm);
			Assert.Equal(3, GameManager.Instance.life);

			StarPickup star = Saved<StarPickup>("WorldSystem1");
			ObjectUniqueID id = star.GetComponent<ObjectUniqueID>();
			Vector3 at = star.transform.position;
			// The star (Transform | ActiveSelf): the transform blob, then StarPickup's.
			var starEntry = new SaveEntry(star.gameObject);
			Assert.Equal(2, starEntry.scriptData.Count);
			star.transform.position = Vector3.zero;
			star.gameObject.SetActive(false);
			id.serializableFlags = ObjectUniqueID.SerializableFlags.Transform;
			starEntry.RestoreGameObject(star.gameObject);
			Assert.Equal(at, star.transform.position);
			Assert.False(star.gameObject.activeSelf);
			id.serializableFlags = ObjectUniqueID.SerializableFlags.ActiveSelf;
			star.transform.position = Vector3.zero;
			starEntry.RestoreGameObject(star.gameObject);
			Assert.True(star.gameObject.activeSelf);
			Assert.Equal(Vector3.zero, star.transform.position);
		}

		// A Preload entry with fewer blobs than components (a save from before UniverseManager kept the spawn) restores what
		// it has; a scene save that can't be read is logged and the scene starts new.
		[Fact]
		public void AMissingBlobOrAnUnreadableSaveStillStarts()
		{
			string saves = Start.Boot();
			GameManager.Instance.life = 5;
			var entry = new SaveEntry(GameManager.Instance.gameObject);
			entry.scriptData.RemoveAt(1);
			var data = new SaveData();
			data.saveEntries.Add(entry);
			string folder = Path.Combine(saves, "save_games");
			Directory.CreateDirectory(folder);
			using (FileStream file = File.Create(Path.Combine(folder, "Preload.sav")))
				new BinaryFormatter().Serialize(file, data);
			File.WriteAllText(Path.Combine(folder, "WorldSystem1.sav"), "not a save");

			var log = new List<string>();
			Start.Boot(saves, log.Add);
			Assert.Equal(5, GameManager.Instance.life);
			Assert.False(SaveManager.Instance.isLoadingObjectFromSave);
			Assert.Contains("scene=WorldSystem1", HostGame.Status());
			Assert.Contains(log, l => l.StartsWith("[Error] could not load game"));
			Assert.True(Saved<StarPickup>("WorldSystem1").gameObject.activeSelf);
		}
	}
}
