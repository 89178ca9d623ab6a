using System;
using System.IO;
using Host;

namespace Game.Tests
{
	// Starts the game as the host does, with a save folder of its own.
	public static class Start
	{
		public static string Boot(string saves = null)
		{
			saves = saves ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			HostGame.Boot(saves, 1280, 720, _ => { });
			return saves;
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
