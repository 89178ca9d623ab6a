using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The in-game console: Escape toggles it, typed lines run the game's commands, suggestions follow the typing.
	public class ConsoleTests
	{
		static readonly List<string> log = new List<string>();

		// Runs the line and returns what it logged.
		static string Say(string line)
		{
			int from = log.Count;
			Start.Run(line);
			return string.Join("\n", log.Skip(from));
		}

		static bool Open { get { return GConsole.Instance.uGUI.gameObject.activeInHierarchy; } }

		[Fact]
		public void CommandsAnswerSetLoadResetAndQuit()
		{
			log.Clear();
			string saves = Start.Boot(null, log.Add);
			Assert.False(Open);
			Start.Run("key Escape", "typing ca");
			Assert.True(Open);
			Assert.Contains(" console:[camera_fov]", HostGame.Status());
			Assert.Contains("Current camera_fov: 15", Say("type mera_fov"));
			Assert.Contains("is now 50", Say("type camera_fov 50"));
			Assert.Equal(50f, Camera.main.fieldOfView);
			Assert.Contains("value between 0 and 1 after global_gravity", Say("type global_gravity 2"));
			Say("type jetpack_time -1");
			Assert.Equal(-1f, GameplaySettings.Instance.jetpackkTime);
			Assert.Contains("value between 0 and 4", Say("type load x"));
			Assert.Contains("Unknown command 'foo'", Say("type foo"));
			Start.Run("type load 2", "wait 2s");
			Assert.Equal(2, Application.loadedLevel);
			Start.Run("type load 1", "wait 2s");
			Assert.Equal(1, Application.loadedLevel);
			Assert.NotEmpty(Directory.GetFiles(saves, "*", SearchOption.AllDirectories));

			Start.Run("type reset", "wait 2s");
			Assert.Empty(Directory.GetFiles(saves, "*", SearchOption.AllDirectories));
			Assert.Equal(1, Application.loadedLevel);
			// The boot scene is built anew: one of each persistent object, and they are the ones in use.
			Assert.Single(Object.FindObjectsOfType<GameManager>());
			Assert.Single(Object.FindObjectsOfType<GConsole>());
			Assert.Single(Object.FindObjectsOfType<UIManager>());
			Assert.Single(Object.FindObjectsOfType<SaveManager>());
			Assert.Single(Object.FindObjectsOfType<PlayerControl>());
			Assert.Same(Object.FindObjectOfType<GConsole>(), GConsole.Instance);
			Assert.Same(Object.FindObjectOfType<UIManager>(), UIManager.Instance);
			Assert.Equal(15f, Camera.main.fieldOfView);
			Assert.False(Open);

			Start.Run("key Escape");
			Assert.True(Open);
			// Escape cancels a half-typed line: the console hides and nothing runs.
			Start.Run("typing camera_fov 30", "key Escape");
			Assert.False(Open);
			Assert.Equal(15f, Camera.main.fieldOfView);
			Start.Run("key Escape", "type quit");
			Assert.True(HostGame.Quit);
		}
	}
}
