using System;
using System.IO;
using Host;
using UnityEngine;

namespace Game.Tests
{
	// Starts the game as the host does, with a save folder of its own.
	public static class Start
	{
		public static string Boot(string saves = null, Action<string> log = null, int width = 1280, int height = 720)
		{
			saves = saves ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			HostGame.Boot(saves, width, height, log ?? (_ => { }));
			return saves;
		}

		// Puts the player on the planet's ground at an angle, at rest, as if it had walked there.
		public static void Place(float degrees)
		{
			Transform player = GameManager.Instance.player.transform;
			player.parent = null;
			player.position = Scenes.Surface(degrees, 0.2f);
			player.rotation = Quaternion.Euler(0f, 0f, degrees - 90f);
			player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}

		public static void Run(params string[] lines)
		{
			foreach (string line in lines)
			{
				string error = HostGame.Apply(line);
				if (error != null) throw new InvalidOperationException(line + ": " + error);
			}
		}
	}
}
