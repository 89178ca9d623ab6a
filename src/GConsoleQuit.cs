/*
 * On Start, adds a quit console command whose handler calls Application.Quit.
 */
using UnityEngine;

public class GConsoleQuit : MonoBehaviour {
    void Start () {
        GConsole.AddCommand("quit", "Quits the application.", QuitApplication);
    }
    
    string QuitApplication (string param) {
        // Quit has no effect in these builds, so the handler replies with a message instead.
        if (Application.isWebPlayer || Application.isEditor) {
            return "You can't quit in a webplayer build, just close this window!";
        } else {
            Application.Quit();
            return null;
        }
    }
}
