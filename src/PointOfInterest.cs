using UnityEngine;

/// <summary>
/// Radar target: a position on the universe map and the marker placed there.
/// </summary>
public class PointOfInterest : MonoBehaviour
{
	public Vector2 universePosition;
	public Transform universeTransform;
}
