// Stand-in for the PolyBool library: a polygon as a list of regions (outlines and holes, even-odd).
using System.Collections.Generic;
using UnityEngine;

namespace PolyBool
{
	public class Polygon
	{
		public List<List<Vector2>> regions = new List<List<Vector2>>();
	}
}
