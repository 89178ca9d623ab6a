/*
 * Declares an empty PropertyAttribute for marking fields, and an empty MonoBehaviour listed in the
 * component menu.
 */
using UnityEngine;

namespace UnityExtensions
{
	public class SortingLayerAttribute : PropertyAttribute
	{
	}
	[AddComponentMenu("UnityToolbag/SortingLayerExposed")]
	public class SortingLayerExposed : MonoBehaviour
	{
	}
}
