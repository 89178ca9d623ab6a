// Stand-in for the GConsole asset: the command table and the evaluator behind the in-game console.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class GConsole : MonoBehaviour
{
	public static GConsole Instance;

	public GConsoleuGUI uGUI;

	// Static so that commands can be added (from any Start) before a console exists.
	private static readonly Dictionary<string, GConsoleCommand> commands = new Dictionary<string, GConsoleCommand>();

	void Awake()
	{
		Instance = this;
		if (uGUI != null)
			uGUI.LinkInputs();
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	// Adding a command again replaces it.
	public static void AddCommand(string cmd, string description, Func<string, string> method, string helpText = null)
	{
		if (string.IsNullOrEmpty(cmd) || method == null)
			return;
		commands[cmd.ToLowerInvariant()] = new GConsoleCommand(description, method, helpText);
	}

	// The first word names the command, the rest (trimmed, "" when none) is its parameter.
	// Returns the command's reply, which may be null.
	public static string Eval(string line)
	{
		if (line == null)
			return null;
		line = line.Trim();
		if (line.Length == 0)
			return null;

		string cmd = line;
		string param = "";
		int space = line.IndexOfAny(new char[] { ' ', '\t' });
		if (space >= 0)
		{
			cmd = line.Substring(0, space);
			param = line.Substring(space + 1).Trim();
		}
		cmd = cmd.ToLowerInvariant();

		GConsoleCommand command;
		if (commands.TryGetValue(cmd, out command))
		{
			try
			{
				return command.method(param);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return "Command " + cmd + " failed: " + e.Message;
			}
		}

		if (cmd == "help")
			return Help(param);

		return "Unknown command '" + cmd + "'. Type help for a list of commands.";
	}

	// Commands starting with text (its first word), sorted by name.
	public static List<GConsoleItem> GetSuggestionItems(string text)
	{
		List<GConsoleItem> items = new List<GConsoleItem>();
		if (string.IsNullOrEmpty(text))
			return items;

		string prefix = text.TrimStart();
		int space = prefix.IndexOfAny(new char[] { ' ', '\t' });
		if (space >= 0)
			prefix = prefix.Substring(0, space);
		prefix = prefix.ToLowerInvariant();
		if (prefix.Length == 0)
			return items;

		foreach (string name in SortedNames())
		{
			if (!name.StartsWith(prefix, StringComparison.Ordinal))
				continue;
			string colored = "<color=yellow>" + name.Substring(0, prefix.Length) + "</color>" + name.Substring(prefix.Length);
			items.Add(new GConsoleItem(name, colored, commands[name].description));
		}
		if ("help".StartsWith(prefix, StringComparison.Ordinal) && !commands.ContainsKey("help"))
			items.Add(new GConsoleItem("help", "<color=yellow>" + prefix + "</color>" + "help".Substring(prefix.Length), "Lists the commands, or shows how to use one"));
		return items;
	}

	private static string Help(string param)
	{
		if (param.Length > 0)
		{
			GConsoleCommand command;
			if (commands.TryGetValue(param.ToLowerInvariant(), out command))
				return param + ": " + (command.helpText ?? command.description);
			return "Unknown command '" + param + "'.";
		}

		StringBuilder text = new StringBuilder("Commands:");
		foreach (string name in SortedNames())
			text.Append("\n").Append(name).Append(" - ").Append(commands[name].description);
		return text.ToString();
	}

	private static List<string> SortedNames()
	{
		List<string> names = new List<string>(commands.Keys);
		names.Sort(StringComparer.Ordinal);
		return names;
	}
}
