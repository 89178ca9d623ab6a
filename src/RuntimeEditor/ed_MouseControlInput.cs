/*
 * Delegate types that answer whether mouse or key input is already in use.
 */
using UnityEngine;

namespace RuntimeEditor
{
	public delegate bool MouseInUse(Vector2 mousePosition);
	
	public delegate bool KeyInUse();
}
