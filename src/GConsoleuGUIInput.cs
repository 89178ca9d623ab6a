/*
 * Links a uGUI InputField to its GConsoleuGUI owner: finishing an edit calls OnInput, and each
 * Update compares the text with last frame's to call OnChange on any change.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Scripts/Gconsole-uGUI/GConsoleuGUIInput")]
public class GConsoleuGUIInput : MonoBehaviour {
    [HideInInspector]
	public GConsoleuGUI 	uGUI;
	
	private	string			oldvalue;
	private	InputField		input;

	// Use this for initialization
	void Start () {
		input = GetComponent<InputField>();
        input.onEndEdit.AddListener(onEndEdit);
	}
	
	private void onEndEdit(string line)
	{
		uGUI.OnInput();
	}
	
	// Update is called once per frame
	void Update () {
	
		if(input.text != oldvalue)	{
			uGUI.OnChange();
		}
		
		oldvalue = input.text;
	
	}
}
