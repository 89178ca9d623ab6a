using UnityEngine;

/// <summary>
/// Grass areas keyed by grid point.
/// </summary>
[System.Serializable]
public class GrasslandMap : SerializableDictionary<MathHelper.Point, GrasslandAreaArray> {}

[System.Serializable]
public class GrasslandAreaArray
{
	// the polygons used for grass
	public PrettyPoly.PrettyPolyEdgePoint[] grasslandAreas;

	// the hight of the grass, if the grass is overgrown
	public float height;

	// its initial health is 1, once damaged grass is gradually overgrown
	public float health = 1f;

	public Timer lifeTime = new Timer();
}

[System.Serializable]
public class BubbleArea
{
	/// <summary>
	/// Key of this flower in the grassland map.
	/// </summary>
	public MathHelper.Point flowerPoint;

	// the position of a mushroom near the surface of grass to spawn a flower
	public Vector2 spawnPosition;

	// the position of the pop up bubble that marks that a flower can be harvested
	public Vector2 bubblePosition;

	[HideInInspector]
	public GameObject bubble;
}
