/*
 * A component holding only a public bomb count, zero by default.
 */
using UnityEngine;

public class LayBombs : MonoBehaviour {
	public int bombCount = 0;
}
