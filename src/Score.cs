/*
 * Holds a public score and caches the PlayerControl of the object tagged Player; Awake throws if
 * no such object exists.
 */
using UnityEngine;

public class Score : MonoBehaviour
{
    public int score;

    private PlayerControl playerControl;

    private int previousScore;

    // Use this for initialization
    void Awake()
    {
        playerControl = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
