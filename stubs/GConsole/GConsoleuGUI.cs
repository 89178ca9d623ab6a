// Stand-in for the GConsole asset's uGUI front end: an InputField, an output Text and suggestion slots.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Scripts/Gconsole-uGUI/GConsoleuGUI")]
public class GConsoleuGUI : MonoBehaviour
{
	private const int maxOutputLines = 20;

	public InputField input;
	public Text output;
	public GConsoleuGUISuggestion[] suggestions;

	void Awake()
	{
		LinkInputs();
	}

	// An opened console takes the keyboard: its field gets the focus.
	void OnEnable()
	{
		if (input != null)
			input.ActivateInputField();
	}

	// GConsoleuGUIInput.uGUI is hidden in the inspector: point it here before its first Update.
	internal void LinkInputs()
	{
		foreach (GConsoleuGUIInput i in GetComponentsInChildren<GConsoleuGUIInput>(true))
			i.uGUI = this;
		if (input != null)
		{
			GConsoleuGUIInput i = input.GetComponent<GConsoleuGUIInput>();
			if (i != null)
				i.uGUI = this;
		}
	}

	// Runs the typed line, shows and logs the reply, and clears the field.
	public void OnInput()
	{
		if (input == null)
			return;
		string line = input.text;
		if (string.IsNullOrWhiteSpace(line))
			return;

		string reply = GConsole.Eval(line);
		Print("> " + line.Trim());
		if (!string.IsNullOrEmpty(reply))
		{
			Print(reply);
			Debug.Log(reply);
		}
		input.text = "";
		OnChange();
	}

	// Fills the suggestion slots with the commands starting with the typed text; the rest are hidden.
	public void OnChange()
	{
		if (suggestions == null)
			return;
		string text = input != null ? input.text : null;
		List<GConsoleItem> items = GConsole.GetSuggestionItems(text);
		for (int i = 0; i < suggestions.Length; i++)
		{
			if (suggestions[i] == null)
				continue;
			suggestions[i].ShowSuggestion(i < items.Count ? items[i] : null);
		}
	}

	private void Print(string text)
	{
		if (output == null)
			return;
		string all = string.IsNullOrEmpty(output.text) ? text : output.text + "\n" + text;
		string[] lines = all.Split('\n');
		if (lines.Length > maxOutputLines)
			all = string.Join("\n", lines, lines.Length - maxOutputLines, maxOutputLines);
		output.text = all;
	}
}
