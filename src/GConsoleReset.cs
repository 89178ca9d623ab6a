/*
 * On Start, adds a reset console command calling GameManager.Instance.ResetGame and replying null.
 */
using UnityEngine;

public class GConsoleReset : MonoBehaviour {

	// Use this for initialization
	void Start () {

        GConsole.AddCommand("reset", "Reset game progression", ResetGame);
	}

    string ResetGame(string param)
    {
        GameManager.Instance.ResetGame();

        return null;
    }
}
