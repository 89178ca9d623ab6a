// Stand-in for the PrettyPoly library: a point along a polygon rim with its outward normal and the
// range [indexBegin, indexEnd) of mesh vertices it owns.
using System;
using UnityEngine;

namespace PrettyPoly
{
	[Serializable]
	public class PrettyPolyEdgePoint
	{
		public Vector3 position;
		public Vector3 normal;
		public int indexBegin;
		public int indexEnd;

		public PrettyPolyEdgePoint(Vector3 position, Vector3 normal, int indexBegin, int indexEnd)
		{
			this.position = position;
			this.normal = normal;
			this.indexBegin = indexBegin;
			this.indexEnd = indexEnd;
		}

		public PrettyPolyEdgePoint(PrettyPolyEdgePoint other)
		{
			position = other.position;
			normal = other.normal;
			indexBegin = other.indexBegin;
			indexEnd = other.indexEnd;
		}
	}
}
