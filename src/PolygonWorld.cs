/*
 * Builds a 2D terrain shape from a list of polygons combined in order with boolean operations. The
 * result becomes a filled mesh that can be extruded, a textured rim, a 2D collider and a list of
 * rim points for the World component. UpdatePolygon folds the polygons into pResult.
 * UpdatePolygonMesh triangulates pResult into the shared verts, tris, colors, norms and uvs lists,
 * and UpdateEdgeMesh appends rim geometry to those same lists and splits them into two submeshes.
 * The rim builders also fill edges, which UpdateWorld hands to World after the collider is
 * refreshed. The steps must run in that order, since each reads what the one before left in the
 * shared fields.
 */
using System.Collections.Generic;
using UnityEngine;
using PolyBool;
using Poly2Tri;
using PrettyPoly;
using RuntimeEditor.Serialization;

public class PolygonWorld : MonoBehaviour, ed_IPatchableComponent
{
	/// <summary>
	/// Shapes applied in list order: index 0 is the base and each later entry is combined with the
	/// running result by its own booleanOperation, so the base's operation is never read.
	/// </summary>
	public List<PolygonData> polygonDatas;

	/// <summary>
	/// Serves three roles: the minimum spacing of the Poisson samples, the switch (above 0.1) for
	/// interior Steiner points and for capping rim pieces, and the longest piece a rim segment is
	/// cut into.
	/// </summary>
	public float subdivide = 3f;
	/// <summary>
	/// Height factor for the fill: points half the bounds width or more from the polygon's nearest
	/// point reach z = -extrude, and values within 0.01 of zero leave the fill flat.
	/// </summary>
	public float extrude;
	public float noiseRange;
	public Vector3 noiseOffset;

	/// <summary>
	/// Running result of the boolean fold, rebuilt by UpdatePolygon and read by every later step.
	/// </summary>
	private PolyBool.Polygon pResult;
	private PolyBool.Polygon pTemp;

	/// <summary>
	/// One entry per region of pResult: -1 for an outer boundary, otherwise the index of the region
	/// it is a hole of.
	/// </summary>
	private List<int> holeIndices;
	/// <summary>
	/// Poisson disc pattern for one samplerWidth by samplerHeight tile, repeated across each
	/// polygon by SubdividePolygon.
	/// </summary>
	private List<Vector2> samplerPoints;
	private BoolOperation polyBoolOperation = new BoolOperation();
	private float samplerWidth = 10f;
	private float samplerHeight = 10f;
	/// <summary>
	/// Tilt in degrees applied to rim normals away from -Z; zero keeps them pointing along -Z.
	/// </summary>
	private float normalOffset = 60f;

	private Mesh mesh;

	private PolygonCollider2D polygonCollider;
	private MeshRenderer meshRenderer;

	/// <summary>
	/// Buffers shared by fill and rim: UpdatePolygonMesh refills them, then UpdateEdgeMesh appends,
	/// so rim vertex indices start at the fill's vertex count.
	/// </summary>
	private List<Vector3> verts = new List<Vector3>();
	private List<int> tris = new List<int>();
	private List<Vector3> norms = new List<Vector3>();
	private List<Vector2> uvs = new List<Vector2>();
	private List<Color> colors = new List<Color>();

	/// <summary>
	/// Rim points handed to World, each with a position, a direction and the range of vertices it
	/// owns.
	/// </summary>
	private List<PrettyPolyEdgePoint> edges = new List<PrettyPolyEdgePoint>();

	private World world;

	void Awake()
	{
		meshRenderer = GetComponent<MeshRenderer>();

		MeshFilter meshFilter = GetComponent<MeshFilter>();

		if (meshFilter != null)
		{
			// A fixed seed makes the sample pattern, and so the fill triangulation, repeat on
			// every load.
			Random.seed = 12345;
			PoissonDiscSampler discSampler = new PoissonDiscSampler(samplerWidth, samplerHeight, subdivide);
			samplerPoints = discSampler.Samples();
			mesh = meshFilter.mesh;
			mesh.Clear();
			UpdatePolygon();
			UpdatePolygonMesh();
		}

		// UpdateCollider reads pResult, so it has to follow UpdatePolygon.
		polygonCollider = GetComponent<PolygonCollider2D>();
		if (polygonCollider != null)
			UpdateCollider();

		world = GetComponent<World>();
	}

	/// <summary>
	/// Rebuilds everything through UpdateWorld, including the rim, which Awake does not build.
	/// </summary>
	public void ApplyPatch()
	{
		UpdateWorld();
	}

	public void UpdatePolygon()
	{
		if (pResult != null)
			pResult.regions.Clear();
		else
		{
			pResult = new PolyBool.Polygon();
			pResult.regions = new List<List<Vector2>>();
		}

		if (polygonDatas.Count > 0)
		{
			pResult.regions.Add(polygonDatas[0].points);

			if (polygonDatas.Count == 1)
			{
				polyBoolOperation.Segments(pResult);
				polyBoolOperation.Regions(pResult);
			}
			else
			{
				if (pTemp == null)
				{
					pTemp = new PolyBool.Polygon();
					pTemp.regions = new List<List<Vector2>>();
				}

				// Operations apply left to right: for [A, B Union, C Difference] the result is (A
				// ∪ B) − C, so reordering the list changes the shape.
				for (int i = 1; i < polygonDatas.Count; i++)
				{
					pTemp.regions.Clear();
					pTemp.regions.Add(polygonDatas[i].points);

					// An operation value outside these cases leaves pResult unchanged for that
					// shape.
					switch (polygonDatas[i].booleanOperation)
					{
						case PolygonData.BooleanOperation.Union:
							pResult = polyBoolOperation.Union(pResult, pTemp);
							break;
						case PolygonData.BooleanOperation.Intersect:
							pResult = polyBoolOperation.Intersect(pResult, pTemp);
							break;
						case PolygonData.BooleanOperation.Difference:
							pResult = polyBoolOperation.Difference(pResult, pTemp);
							break;
						case PolygonData.BooleanOperation.DifferenceRev:
							pResult = polyBoolOperation.DifferenceRev(pResult, pTemp);
							break;
						case PolygonData.BooleanOperation.Xor:
							pResult = polyBoolOperation.Xor(pResult, pTemp);
							break;
					}
				}
			}
		}
	}

	public bool UpdatePolygonMesh()
	{
		bool success = true;

		// pResult is only created in UpdatePolygon, so that must run first.
		if (pResult.regions.Count > 0)
		{
			if (holeIndices == null) {
				holeIndices = new List<int>(pResult.regions.Count);
			}
			holeIndices.Clear();

			for (int i = 0; i < pResult.regions.Count; i++)
			{
				List<Vector2> region = pResult.regions[i];
				if (polyBoolOperation.Winding(region) < 0)
					// Force polygon to counter-clockwise
					region.Reverse();

				// Each region starts as an outer boundary; the first other region j for which
				// IsHoleRegion(i, j) holds becomes its parent, and setting j to the count ends the
				// scan.
				holeIndices.Add(-1);
				for (int j = 0; j < pResult.regions.Count; j++)
				{
					if (j == i)
						continue;

					if (polyBoolOperation.IsHoleRegion(pResult.regions[i], pResult.regions[j]))
					{
						holeIndices[i] = j;
						j = pResult.regions.Count;
					}
				}
			}

			try
			{
				verts.Clear();
				tris.Clear();
				colors.Clear();
				norms.Clear();
				uvs.Clear();
				int vertCount = 0;
				Color color = Color.white;

				for (int i = 0; i < pResult.regions.Count; i++)
				{
					List<Vector2> region = pResult.regions[i];

					// Only outer regions are triangulated; their holes are found by scanning for
					// regions whose parent index is i.
					if (holeIndices[i] != -1)
						continue;

					List<PolygonPoint> points = new List<PolygonPoint>();
					foreach (Vector2 v in region)
					{
						points.Add(new PolygonPoint(v.x, v.y));
					}

					Poly2Tri.Polygon polygon = new Poly2Tri.Polygon(points);

					List<Poly2Tri.Polygon> holePolys = new List<Poly2Tri.Polygon>();
					for (int j = 0; j < pResult.regions.Count; j++)
					{
						if (holeIndices[j] == i)
						{
							List<Vector2> hole = pResult.regions[j];
							points.Clear();
							foreach (Vector2 v in hole)
							{
								points.Add(new PolygonPoint(v.x, v.y));
							}

							holePolys.Add(new Poly2Tri.Polygon(points));
						}
					}

					for (int j = 0; j < holePolys.Count; j++)
					{
						polygon.AddHole(holePolys[j]);
					}

					// Steiner points have to be added before Triangulate so the fill gets interior
					// vertices for the extrusion to raise.
					SubdividePolygon(polygon);

					P2T.Triangulate(polygon);

					// Each triangle gets three vertices of its own, so none are shared; the order
					// is the first point, then the next two clockwise from it.
					foreach (DelaunayTriangle t in polygon.Triangles)
					{
						TriangulationPoint p1 = t.Points[0];
						TriangulationPoint p2 = t.PointCWFrom(p1);
						TriangulationPoint p3 = t.PointCWFrom(p2);

						Vector3 v1 = (Vector3)new Vector2(p1.Xf, p1.Yf);
						Vector3 v2 = (Vector3)new Vector2(p2.Xf, p2.Yf);
						Vector3 v3 = (Vector3)new Vector2(p3.Xf, p3.Yf);

						v1 = ExtrudePolygonPoint(polygon, v1);
						v2 = ExtrudePolygonPoint(polygon, v2);
						v3 = ExtrudePolygonPoint(polygon, v3);

						verts.Add(v1);
						verts.Add(v2);
						verts.Add(v3);

						tris.Add(vertCount++);
						tris.Add(vertCount++);
						tris.Add(vertCount++);

						colors.Add(color);
						colors.Add(color);
						colors.Add(color);

						norms.Add(-Vector3.forward);
						norms.Add(-Vector3.forward);
						norms.Add(-Vector3.forward);

						uvs.Add(Vector2.zero);
						uvs.Add(Vector2.zero);
						uvs.Add(Vector2.zero);
					}
				}

				mesh.Clear();
				mesh.SetVertices(verts);
				mesh.SetColors(colors);
				mesh.SetNormals(norms);
				mesh.SetTriangles(tris, 0);
				mesh.SetUVs(0, uvs);
				// Replaces the -Z normals set above with ones derived from the extruded positions;
				// UpdateEdgeMesh later copies these back into norms.
				mesh.RecalculateNormals();
			}
			catch (PointOnEdgeException)
			{
				// The exception skips the rest of the try, so the mesh is not rewritten and the
				// buffers keep a partial fill.
				success = false;
			}
		}
		else
		{
			// No regions left: nothing is drawn and no edge points remain.
			mesh.Clear();
			edges.Clear();
			success = false;
		}

		return success;
	}

	public bool UpdateEdgeMesh()
	{
		bool success = true;

		if (pResult.regions.Count > 0)
		{
			edges.Clear();
			norms.Clear();
			// Reloaded from the mesh so norms holds the recalculated fill normals, which
			// mesh.Clear below would otherwise discard.
			norms.AddRange(mesh.normals);
			// Triangles before this index are the fill and become submesh 0; those the rims add
			// become submesh 1.
			int previousTriCount = tris.Count;

			for (int i = 0; i < pResult.regions.Count; i++)
			{
				// Holes pass flipUVs true, and the offset is the current vertex count, so rim
				// indices follow the fill vertices.
				AddSolidEdge(pResult.regions[i], holeIndices[i] != -1, verts.Count);
			}

			mesh.Clear();
			mesh.SetVertices(verts);
			mesh.SetColors(colors);
			mesh.SetNormals(norms);
			mesh.SetUVs(0, uvs);
			mesh.subMeshCount = 2;
			mesh.SetTriangles(tris.GetRange(0, previousTriCount), 0);
			mesh.SetTriangles(tris.GetRange(previousTriCount, tris.Count - previousTriCount), 1);
		}

		return success;
	}

	private void SubdividePolygon(Poly2Tri.Polygon poly)
	{
		if (subdivide > 0.1f)
		{
			// Tiles the pattern from the bounds' minimum corner: a bounds 25 wide gets columns at
			// offsets 0, 10 and 20, and IsPointInside drops the samples past the edge.
			for (float x1 = poly.Bounds.min.x; x1 < poly.Bounds.max.x; x1 += samplerWidth) {
				for (float y1 = poly.Bounds.min.y; y1 < poly.Bounds.max.y; y1 += samplerHeight) {
					foreach (Vector2 sampleV2 in samplerPoints) {
						TriangulationPoint p = new TriangulationPoint(sampleV2.x + x1, sampleV2.y + y1);
						if (poly.IsPointInside(p)) {
							poly.AddSteinerPoint(p);
						}
					}
				}
			}
		}
	}

	private Vector3 ExtrudePolygonPoint(Poly2Tri.Polygon poly, Vector3 v)
	{
		Vector3 vOut = v;

		if (Mathf.Abs(extrude) > 0.01f)
		{
			Vector2 vIn = (Vector2)v;
			// r is the distance to the polygon's nearest point over half the bounds width, capped
			// at 1; cos(acos x)·tan(acos x) equals sin(acos x), so theta becomes sqrt(1 − (1 −
			// r)²): r = 0 gives 0, 0.5 about 0.87, and 1 gives 1.
			float theta = Mathf.Acos(1f - Mathf.Min((poly.GetNearestPoint(vIn) - vIn).magnitude / (0.5f * poly.Bounds.size.x), 1f));
			theta = Mathf.Cos(theta) * Mathf.Tan(theta);
			if (Mathf.Abs(theta) > 0.01f)
			{
				// Perlin noise is sampled at the position normalized to the bounds and scaled by
				// noiseRange, shifted to roughly −0.5..0.5, then weighted by noiseOffset.z.
				float noise = -0.5f + Mathf.PerlinNoise(noiseRange * (vIn.x - poly.Bounds.min.x) / poly.Bounds.size.x, noiseRange * (vIn.y - poly.Bounds.min.y) / poly.Bounds.size.y);
				theta += noiseOffset.z * noise;
				vOut.z = -theta * extrude;
			}
		}

		return vOut;
	}

	private void UpdateCollider()
	{
		// Every region becomes one collider path in pResult's order, holes included.
		polygonCollider.pathCount = pResult.regions.Count;
		for (int i = 0; i < pResult.regions.Count; i++)
		{
			List<Vector2> r = pResult.regions[i];
			polygonCollider.SetPath(i, r.ToArray());
		}
	}

	public void UpdateWorld()
	{
		UpdatePolygon();
		// A failed fill leaves its lists half rebuilt, so the rims are not added to them.
		if (UpdatePolygonMesh())
			UpdateEdgeMesh();
		UpdateCollider();
		// If the fill failed, edges still holds what the last rim pass left, unless the no-region
		// branch cleared it.
		PrettyPolyEdgePoint[] edgesArray = edges.ToArray();
		world.ComputeGrassland(edgesArray);
		world.ComputeBubbles(edgesArray);
		world.ComputeGravityArea();
	}

	private void AddSolidEdge(List<Vector2> points, bool flipUVs, int offset)
	{
		// Add geometry at each edge
		int ind = offset;
		// With outerLength = Count + 1 the loop runs Count times, once per edge b→c including the
		// closing one, and a starts at the last point.
		int outerLength = points.Count + 1;
		float totalLength = 0;
		float uvFrac = 0;

		Vector3 a = points[outerLength - 2];
		Vector3 b = points[0];
		Vector3 c = points[1];
		Vector3 d = points[2 % points.Count];

		Vector3 ab = (b - a).normalized;
		Vector3 bc = (c - b).normalized;
		Vector3 cd = (d - c).normalized;

		// Each out vector is the unit perpendicular to the left of its edge's direction: an edge
		// along +X gives +Y.
		Vector3 out0 = Vector3.Cross(ab, -Vector3.forward);
		Vector3 out1 = Vector3.Cross(bc, -Vector3.forward);
		Vector3 out2 = Vector3.Cross(cd, -Vector3.forward);

		// conv is positive where the path turns left at the shared point and negative where it
		// turns right; right turns get a rounded fan, and left turns or straight runs get a bevel.
		float conv0 = Vector3.Cross(out0, out1).z;
		float conv1 = Vector3.Cross(out1, out2).z;
		bool bevel = false;

		Color color = new Color(1, 1, 1, 0);
		float w = 2f;

		for (int i = 1; i < outerLength; i++)
		{
			Vector3 p1 = b;
			Vector3 p2 = c;

			Vector2 point;
			// ob is where the line through out0 along ab meets the line through out1 along bc, the
			// unit-width offset corner at b; oc is the same at c.
			MathHelper.Vector2GetLineIntersectionPoint(out0, out0 + ab, out1, out1 + bc, out point);
			Vector3 ob = point;
			MathHelper.Vector2GetLineIntersectionPoint(out1, out1 + bc, out2, out2 + cd, out point);
			Vector3 oc = point;

			if (conv0 < 0)
			{
				Vector3 leftJoin = b;
				if (bevel && !flipUVs)
				{
					p1 = b - (ob - out1) * w;
					leftJoin = b - ob * w;
				}

				float rotation = Vector3.Angle(out0, out1);
				AddSolidEdgeRoundedJoin(b, leftJoin, out1, out0, rotation, w, color, flipUVs, ref ind, ref uvFrac);
			}
			else
			{
				Vector3 leftJoin = b;
				if (bevel && !flipUVs)
				{}
				else
				{
					// ob − out1 runs along bc, so this moves the segment start along the edge by
					// the corner offset times the width.
					p1 = b + (ob - out1) * w;
					leftJoin = b + ob * w;
				}
						
				AddSolidEdgeBevelJoin(b, leftJoin, -out1, -out0, -ob, w, color, !flipUVs, ref ind, ref uvFrac);
			}

			if (bevel && !flipUVs)
			{
				if (conv1 < 0)
				{
					p2 = c - (oc - out1) * w;
				}
			}
			else if (conv1 > 0)
			{
				// The segment end is moved the same way when the next corner turns left.
				p2 = c + (oc - out1) * w;
			}
				
			if (bevel && !flipUVs)
				AddSolidEdgeSegment(p1, p2, -out1, w, color, !flipUVs, ref ind, ref uvFrac);
			else
				AddSolidEdgeSegment(p1, p2, out1, w, color, flipUVs, ref ind, ref uvFrac);

			totalLength += Vector3.Distance(b, c);

			// Slide the window one point; d wraps by modulo, so the last edges reuse the first
			// points.
			a = b;
			b = c;
			c = d;
			d = points[(i + 2) % points.Count];
				
			ab = bc;
			bc = cd;
			cd = (d - c).normalized;

			out0 = out1;
			out1 = out2;
			out2 = Vector3.Cross(cd, -Vector3.forward);

			conv0 = conv1;
			conv1 = Vector3.Cross(out1, out2).z;
		}
	}

	public void AddSolidEdgeRoundedJoin(Vector3 join, Vector3 pos, Vector3 outward, Vector3 prevOut, float rotation, float size, Color c, bool flipUVs, ref int index, ref float uvFrac)
	{
		// Steps are at most 20°: a 90° turn gives ceil(4.5) = 5 triangles over 7 vertices (pos,
		// the start, four between, the end), and a zero angle adds nothing.
		int count = Mathf.CeilToInt(Mathf.Abs(rotation / 20f));
		if (count == 0) {
			return;
		}

		float segW = size * GetWidthToHeightRatio(1);
		// The fan's texture span is the chord between its two outer points, in repeats of segW,
		// capped so uvEnd never passes 1.
		float uvD = Vector3.Distance(pos + prevOut * size, pos + outward * size);
		float uvEnd = Mathf.Min(uvFrac + uvD / segW, 1);
		Vector2[] spriteUVs = GetSpriteUVs(uvFrac, uvEnd);
		Vector3 oJoin = prevOut;
		if (flipUVs) {
			spriteUVs.Reverse();
			oJoin = -oJoin;
		}

		Vector3 uvNorm = -Vector3.forward;
		if (normalOffset != 0) {
			uvNorm = Quaternion.AngleAxis(normalOffset, MathHelper.Vector3GetLeftPerp(-oJoin.normalized)) * uvNorm;
		}
		// Only add two each (pos, outward) to prevent triangulation problems
		norms.AddRange(new[] { uvNorm, uvNorm });
		colors.AddRange(new[] { c, c });
		verts.AddRange(new[] { pos, pos + prevOut * size });
		uvs.AddRange(new[] { (spriteUVs [2] + spriteUVs [3]) * 0.5f, spriteUVs [0] });

		Quaternion rot = Quaternion.AngleAxis(rotation / count, -Vector3.forward);
		for (int j = 1; j < count; j++)
		{
			float frac = (float)j / (float)count;
			prevOut = rot * prevOut;
			verts.Add(pos + prevOut * size);
			uvs.Add(Vector2.Lerp(spriteUVs [0], spriteUVs [1], frac));
			colors.Add(c);
			norms.Add(uvNorm);
			// Each step fans from the center vertex at index to the last two outer vertices.
			tris.AddRange(new[] { index + j, index + j + 1, index });
		}
		verts.Add(pos + outward * size);
		uvs.Add(spriteUVs [1]);
		colors.Add(c);
		norms.Add(uvNorm);
		Vector3 oJointMult = outward;
		if (flipUVs) {
			oJointMult = -oJointMult;
		}
		tris.AddRange(new[] { index + count, index + count + 1, index });

		// The second index equals the next free index, one past the fan's last vertex.
		edges.Add(new PrettyPolyEdgePoint(join, oJointMult.normalized, index, index + count + 2));

		// Shift index to avoid shared triangles
		index += count + 2;
		uvFrac = uvEnd;
	}

	public void AddSolidEdgeBevelJoin(Vector3 join, Vector3 pos, Vector3 outward, Vector3 prevOut, Vector3 bevelOut, float size, Color c, bool flipUVs, ref int index, ref float uvFrac)
	{
		// Add 6 each to prevent triangulation artifacts
		verts.AddRange(new[] { pos + prevOut * size, pos + bevelOut * size, pos, pos + bevelOut * size, pos + outward * size, pos });

		Vector2[] spriteUVs = GetSpriteUVs(0f, 1f);

		Vector3 oPrev = prevOut;
		Vector3 oOut = outward;
		// This local array hides the field, which is written through this.tris below.
		int[] tris = new[] { index, index + 1, index + 2, index + 3, index + 4, index + 5 };
		if (flipUVs) {
			spriteUVs.Reverse();
			tris.Reverse();
			oPrev = -oPrev;
			oOut = -oOut;
		}

		Vector3 uvNorm = -Vector3.forward;
		if (normalOffset != 0) {
			uvNorm = Quaternion.AngleAxis(normalOffset, MathHelper.Vector3GetLeftPerp(-(oPrev + oOut).normalized)) * uvNorm;
		}
		uvs.AddRange(new[] { spriteUVs [0], spriteUVs [1], spriteUVs [3], spriteUVs [0], spriteUVs [1], spriteUVs [2] });
		colors.AddRange(new[] { c, c, c, c, c, c });
		norms.AddRange(new[] { uvNorm, uvNorm, uvNorm, uvNorm, uvNorm, uvNorm });
		this.tris.AddRange(tris);

		edges.Add(new PrettyPolyEdgePoint(join, (oPrev + oOut).normalized, index, index + 6));

		// Shift index to avoid shared triangles
		index += 6;
	}

	public void AddSolidEdgeSegment(Vector3 a, Vector3 b, Vector3 outward, float size, Color c, bool flipUVs, ref int index, ref float uvFrac)
	{
		// Cuts a→b into quads whose ends fall on texture-repeat boundaries or at most subdivide
		// apart, carrying uvFrac across calls so the texture continues from the previous piece.
		Vector3 oFwd = (b - a).normalized;

		float dist = Vector3.Distance(a, b);
		float segW = size * GetWidthToHeightRatio(1);
		
		outward *= size;

		Vector3 oOut = outward;
		if (flipUVs) {
			oOut = -oOut;
		}

		Vector3 uvNorm = -Vector3.forward;
		if (normalOffset != 0) {
			uvNorm = Quaternion.AngleAxis(normalOffset, oFwd) * uvNorm;
		}

		float traveled = 0f;
		// With segW 8, uvFrac 0.5, dist 10 and subdivide 3 the pieces are 3 (uv 0.5→0.875), 1 (→1,
		// wrapping to 0), 3 (→0.375) and 3 (→0.75).
		float uvD = Mathf.Min(segW * (1f - uvFrac), dist);
		if (subdivide > 0.1f)
			uvD = Mathf.Min(uvD, subdivide);

		float uvEnd = uvFrac + uvD / segW;
		Vector3 wedgeA = a;
		Vector3 wedgeB = a + oFwd * uvD;
		while (traveled < dist)
		{
			// Corners go outer start, outer end, base end, base start, matching GetSpriteUVs so
			// the outer side gets v = 1.
			verts.AddRange(new[] { wedgeA + outward, wedgeB + outward, wedgeB, wedgeA });
			Vector2[] spriteUVs = GetSpriteUVs(uvFrac, uvEnd);
			if (flipUVs)
				spriteUVs.Reverse();

			uvs.AddRange(spriteUVs);
			colors.AddRange(new[] { c, c, c, c });
			norms.AddRange(new[] { uvNorm, uvNorm, uvNorm, uvNorm });
			tris.AddRange(new[] { index, index + 1, index + 3, index + 1, index + 2, index + 3 });

			// One edge point per quad, at the midpoint of its base.
			edges.Add(new PrettyPolyEdgePoint(((wedgeA + wedgeB) * 0.5f), oOut.normalized, index, index + 4));

			index += 4;
			traveled += uvD;
			uvFrac = uvEnd % 1f;
			uvD = Mathf.Min(segW * (1f - uvFrac), dist - traveled);
			if (subdivide > 0.1f)
				uvD = Mathf.Min(uvD, subdivide);
			
			uvEnd = uvFrac + uvD / segW;
				
			wedgeA = wedgeB;
			wedgeB = wedgeA + oFwd * uvD;
		}
	}

	private Vector2[] GetSpriteUVs(float start, float end)
	{
		// Returns (start,1), (end,1), (end,0), (start,0): 0.25 and 0.75 give (0.25,1), (0.75,1),
		// (0.75,0), (0.25,0).
		Vector2 startV2 = Vector2.right * start;
		Vector2 endV2 = -Vector2.right * (1 - end);
		return new []
		{
			Vector2.up + startV2,
			Vector2.one + endV2,
			Vector2.right + endV2,
			Vector2.zero + startV2
		};
	}

	private float GetWidthToHeightRatio(int materialIndex)
	{
		// Width over height of the material's main texture, so 512×128 gives 4; 1 when there is no
		// renderer or no material at that index. Callers pass 1, the rim submesh's material.
		if (meshRenderer != null && materialIndex < meshRenderer.sharedMaterials.Length)
		{
			Texture t = meshRenderer.sharedMaterials[materialIndex].mainTexture;

			return (float)t.width / t.height;
		}
		else
			return 1;
	}
}
