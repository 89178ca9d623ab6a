using UnityEngine;

/// <summary>
/// Lookup tables for MarchingSquare, indexed by pattern: bit 1 bottom-left, 2 bottom-right,
/// 4 top-right, 8 top-left corner inside. Points lie in [-1,1]; z is the edge a point slides on
/// (0 top, 1 right, 2 bottom, 3 left) or 4 for a corner. Each pattern's points run clockwise
/// around the filled area and are fanned from the first point.
/// </summary>
public static class MarchingSquareDefs {
	static readonly Vector3 BL = new Vector3(-1, -1, 4);
	static readonly Vector3 BR = new Vector3( 1, -1, 4);
	static readonly Vector3 TR = new Vector3( 1,  1, 4);
	static readonly Vector3 TL = new Vector3(-1,  1, 4);
	static readonly Vector3 T = new Vector3( 0,  1, 0);
	static readonly Vector3 R = new Vector3( 1,  0, 1);
	static readonly Vector3 B = new Vector3( 0, -1, 2);
	static readonly Vector3 L = new Vector3(-1,  0, 3);

	public static Vector3[][] pointLookupTable = new Vector3[][] {
		new Vector3[] { },
		new Vector3[] { B, BL, L },
		new Vector3[] { R, BR, B },
		new Vector3[] { R, BR, BL, L },
		new Vector3[] { T, TR, R },
		new Vector3[] { T, TR, R, B, BL, L },
		new Vector3[] { T, TR, BR, B },
		new Vector3[] { T, TR, BR, BL, L },
		new Vector3[] { TL, T, L },
		new Vector3[] { TL, T, B, BL },
		new Vector3[] { TL, T, R, BR, B, L },
		new Vector3[] { TL, T, R, BR, BL },
		new Vector3[] { TL, TR, R, L },
		new Vector3[] { TL, TR, R, B, BL },
		new Vector3[] { TL, TR, BR, B, L },
		// Pattern 15 is not smoothed, so its corners keep z = 0 to stay flat.
		new Vector3[] { new Vector3(-1, 1, 0), new Vector3(1, 1, 0), new Vector3(1, -1, 0), new Vector3(-1, -1, 0) },
	};

	public static int[][] triangleLookupTable = new int[][] {
		new int[] { },
		new int[] { 0, 1, 2 },
		new int[] { 0, 1, 2 },
		new int[] { 0, 1, 2, 0, 2, 3 },
		new int[] { 0, 1, 2 },
		new int[] { 0, 1, 2, 0, 2, 3, 0, 3, 4, 0, 4, 5 },
		new int[] { 0, 1, 2, 0, 2, 3 },
		new int[] { 0, 1, 2, 0, 2, 3, 0, 3, 4 },
		new int[] { 0, 1, 2 },
		new int[] { 0, 1, 2, 0, 2, 3 },
		new int[] { 0, 1, 2, 0, 2, 3, 0, 3, 4, 0, 4, 5 },
		new int[] { 0, 1, 2, 0, 2, 3, 0, 3, 4 },
		new int[] { 0, 1, 2, 0, 2, 3 },
		new int[] { 0, 1, 2, 0, 2, 3, 0, 3, 4 },
		new int[] { 0, 1, 2, 0, 2, 3, 0, 3, 4 },
		new int[] { 0, 1, 2, 0, 2, 3 },
	};
}
