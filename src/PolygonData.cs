using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// One outline of a PolygonWorld and how it is combined with the shapes before it.
/// </summary>
[Serializable]
public class PolygonData
{
	public enum BooleanOperation
	{
		Union,
		Intersect,
		Difference,
		DifferenceRev,
		Xor
	}

	public List<Vector2> points;
	public BooleanOperation booleanOperation;
}
