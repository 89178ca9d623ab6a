/*
 * Shows one suggestion row: a non-null item activates the object, stores the item and writes its
 * string form into the child Text; null hides it.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Scripts/Gconsole-uGUI/GConsoleuGUISuggestion")]
public class GConsoleuGUISuggestion : MonoBehaviour {

    public GConsoleItem consoleItem;
	
	public void ShowSuggestion(GConsoleItem? item) {
		if (item != null)
        {
			gameObject.SetActive(true);
			
            consoleItem = item.Value;
			
            GetComponentInChildren<Text>().text = (item == null)? null : item.Value;

		} else {
            gameObject.SetActive(false);
		}
	}	
}
