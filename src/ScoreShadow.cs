/*
 * Draws a drop shadow for a GUIText. It places itself once slightly below guiCopy and one unit
 * nearer on z, then copies guiCopy's text every frame.
 */
using UnityEngine;

public class ScoreShadow : MonoBehaviour
{
    public GameObject guiCopy;

    // Use this for initialization
    void Awake()
    {
        Vector3 position = transform.position;
        position = new Vector3(guiCopy.transform.position.x, guiCopy.transform.position.y - 0.005F, guiCopy.transform.position.z - 1);
        transform.position = position;
    }

    // Update is called once per frame
    void Update()
    {
        GetComponent<GUIText>().text = guiCopy.GetComponent<GUIText>().text;
    }
}
