/*
 * When started, including in edit mode, sets the attached UI Text's font texture to point
 * filtering so pixel fonts render unblurred.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FontFilterModePoint : MonoBehaviour
{
	void Start()
	{
		GetComponent<Text>().font.material.mainTexture.filterMode = FilterMode.Point;
	}

}
