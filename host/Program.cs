/*
 * Reads the save folder and screen size from environment variables, lets paired command-line flags
 * override them, and boots HostGame with them. It then sends each non-blank, non-# line of
 * standard input to Apply and echoes it, printing the returned error or else the new status. This
 * stops at end of input or once HostGame.Quit is set.
 */
using System;
using System.IO;

namespace Host
{
	// The game's start: boots scene 0, then applies one input line per action and prints the status.
	public static class Program
	{
		public static int Main(string[] args)
		{
			string save = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
			string screen = Environment.GetEnvironmentVariable("GAME_SCREEN");
			// Arguments are read in pairs. A trailing unpaired argument is ignored, and any
			// unknown flag exits with code 2.
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--save") save = args[i + 1];
				else if (args[i] == "--screen") screen = args[i + 1];
				else { Console.Error.WriteLine("usage: Host [--save DIR] [--screen WxH] < input"); return 2; }
			}
			if (string.IsNullOrEmpty(save))
				save = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-saves");
			int width = 1280, height = 720;
			if (!string.IsNullOrEmpty(screen))
			{
				// For example, 800x600 gives width 800 and height 600. A value without an x, or
				// with a non-numeric part, makes this throw.
				string[] wh = screen.Split('x');
				width = int.Parse(wh[0]);
				height = int.Parse(wh[1]);
			}

			HostGame.Boot(save, width, height, Console.WriteLine);
			Console.WriteLine(HostGame.Status());
			string line;
			while (!HostGame.Quit && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				Console.WriteLine("> " + line);
				string error = HostGame.Apply(line);
				Console.WriteLine(error ?? HostGame.Status());
			}
			return 0;
		}
	}
}
