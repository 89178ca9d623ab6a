using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Water surface built from numPoints spring points, drawn as a three-vertices-per-point mesh and
/// acting as a trigger that splashes and floats rigidbodies.
/// </summary>
public class Wave : MonoBehaviour
{
	private class WavePoint
	{
		public Vector2 origin;
		public Vector2 up;

		/// <summary>
		/// Displacement along up, measured from origin; rest value is yOffset, which the baseline
		/// spring pulls back toward.
		/// </summary>
		public float position;
		public float velocity;
		public float mass;
	}

	// points this wave has
	private WavePoint[] wavePoints;

	// the height, the wave rahges
	public float yOffset;

	// the amplitudes and streches for the sine functions
	private float[] sineAmplitudes;
	private float[] sineStretches;
	private float[] offsetStretches;

	// the variable for the offset for the sine production
	public float offset;

	// the spring force for the different point
	public float springStiffness = 0.005f;
	public float springStiffnessBaseline = 0.005f;
	public float xOffset = 1f;
	public float damping = 0.98f;
	public int iterations = 5;
	public float extrude = 0;
	
	public int numPoints = 50;
	public float density = 1f;
	public int numBackgroundWaves = 7;
	public float backgroundWaveMaxHeight = 5f;
	public float backgroundWaveCompression = 0.2f;
	public bool fillOrigin = false;

	public Color color = Color.blue;

	/// <summary>
	/// True when the spline's first and last node are the same object; then index wrapping in
	/// nearest-point search is allowed and the collider gets no base points.
	/// </summary>
	bool loopWave = false;

	private Mesh mesh;
	private PolygonCollider2D polygonCollider;

	/// <summary>
	/// Only every fourth point becomes a collider corner, and the nearest-point search first scans
	/// that coarse set.
	/// </summary>
	int colliderAliasing = 4;

	void OnEnable()
	{
		wavePoints = new WavePoint[numPoints];
		Spline spline = GetComponentInChildren<Spline>();
		if (spline != null)
		{
			// Compares node references, so two separate nodes at the same position do not count as
			// a loop.
			if (spline.nodes[0] == spline.nodes[spline.nodes.Count - 1])
			{
				loopWave = true;
			}
			for (int i = 0; i < numPoints; i++)
			{
				// Spreads t evenly over 0..1 inclusive; numPoints must be at least 2 or this
				// divides by zero.
				float t = 1.0f * i / (numPoints - 1);
				Vector3 pos;
				Vector3 tan;
				spline.GetSplinePositionAndTangent(t, out pos, out tan);
				pos = spline.transform.InverseTransformPoint(pos);
				tan = spline.transform.InverseTransformVector(tan);
				wavePoints[i] = new WavePoint();
				wavePoints[i].origin = pos;
				// The left perpendicular of the tangent is the outward direction the wave rises
				// along.
				wavePoints[i].up = MathHelper.Vector2GetLeftPerp(tan);
				wavePoints[i].position = yOffset;
				wavePoints[i].velocity = 0;
				wavePoints[i].mass = 1;
			}
		}
		else
		{
			for (int i = 0; i < numPoints; i++)
			{
				wavePoints[i] = new WavePoint();
				wavePoints[i].origin = new Vector2(xOffset * i, 0);
				wavePoints[i].up = Vector2.up;
				wavePoints[i].position = yOffset;
				wavePoints[i].velocity = 0;
				wavePoints[i].mass = 1;
			}
		}

		// randomize all the necessary wave numbers
		sineAmplitudes = new float[numBackgroundWaves];
		sineStretches = new float[numBackgroundWaves];
		offsetStretches = new float[numBackgroundWaves];
		for (int i = 0; i < numBackgroundWaves; i++)
		{
			sineAmplitudes[i] = UnityEngine.Random.Range(0.0f, backgroundWaveMaxHeight);
			sineStretches[i] = UnityEngine.Random.Range(0.0f, backgroundWaveCompression);
			offsetStretches[i] = UnityEngine.Random.Range(0.0f, backgroundWaveCompression);
		}

		mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();

		// fillOrigin adds one extra vertex at the local origin so the surface can be fanned down
		// to it.
		int numFillVertices = fillOrigin ? 1 : 0;

		// 3 vertices per point and one for the fill point
		Vector3[] verts = new Vector3[numPoints * 3 + numFillVertices];
		Color[] colors = new Color[numPoints * 3 + numFillVertices];
		Vector2[] uvs = new Vector2[numPoints * 3 + numFillVertices];

		// add all vertices for the tri strip
		for (int i = 0; i < numPoints; i++)
		{
			// origin of the wave point aka babove ontop of the curve
			verts[3 * i] = wavePoints[i].origin;
			// the top of the wave
			verts[3 * i + 1] = wavePoints[i].origin + wavePoints[i].up * yOffset;
			// the top of the wave shifted by extrude for parallax
			verts[3 * i + 2] = verts[3 * i + 1] + Vector3.forward * extrude;

			// set the colors
			colors[3 * i] = Color.Lerp(color, Color.black, 0.5f);
			colors[3 * i + 1] = color;
			colors[3 * i + 2] = color;

			// set the uvs
			uvs[3 * i] = new Vector2(i % 2, 0);
			uvs[3 * i + 1] = new Vector2(i % 2, 1);
			uvs[3 * i + 2] = new Vector2(i % 2, 1);
		}

		// add fill points to the mesh if necessary
		if (fillOrigin)
		{
			verts[numPoints * 3] = Vector3.zero;
			colors[numPoints * 3] = Color.Lerp(color, Color.black, 0.5f);
			uvs[numPoints * 3] = Vector2.zero;
		}

		// calculate the triangles + 12 indices for the 4 triangles per segment
		int fillStride = fillOrigin ? (numPoints - 1) * 3 : 0;
		int tris = (numPoints - 1) * 12;
		int[] triangles = new int[tris + fillStride];
		// Each segment i joins vertices 3i..3i+5 with four triangles: base to top, then top to
		// extruded top.
		for (int i = 0; i < tris / 12; i++)
		{
			triangles[i * 12] = i * 3;
			triangles[i * 12 + 1] = i * 3 + 3;
			triangles[i * 12 + 2] = i * 3 + 1;

			triangles[i * 12 + 3] = i * 3 + 1;
			triangles[i * 12 + 4] = i * 3 + 3;
			triangles[i * 12 + 5] = i * 3 + 4;

			triangles[i * 12 + 6] = i * 3 + 1;
			triangles[i * 12 + 7] = i * 3 + 4;
			triangles[i * 12 + 8] = i * 3 + 2;

			triangles[i * 12 + 9] = i * 3 + 2;
			triangles[i * 12 + 10] = i * 3 + 4;
			triangles[i * 12 + 11] = i * 3 + 5;
		}

		if (fillOrigin)
		{
			for (int i = 0; i < fillStride / 3; i++)
			{
				// tris for close filling
				triangles[tris + i * 3] = verts.Length - 1;
				triangles[tris + i * 3 + 1] = i * 3;
				triangles[tris + i * 3 + 2] = i * 3 + 3;
			}
		}

		mesh.vertices = verts;
		mesh.triangles = triangles;
		mesh.colors = colors;
		mesh.uv = uvs;
		mesh.RecalculateBounds();

		polygonCollider = GetComponent<PolygonCollider2D>();
		if (polygonCollider != null)
		{
			// create a 2D collision structure
			List<Vector2> colliderVertices = new List<Vector2>(numPoints/colliderAliasing + 2);
			// the visible corner points
			for (int i = 0; i < numPoints/colliderAliasing; i++)
			{
				// Uses the rest height only; the collider outline never follows the live ripples.
				colliderVertices.Insert(0, wavePoints[colliderAliasing * i].origin + wavePoints[colliderAliasing * i].up * yOffset);
			}
			if (!loopWave)
			{
				// and the the two base points
				colliderVertices.Add(wavePoints[0].origin);
				colliderVertices.Add(wavePoints[numPoints - 1].origin);
			}
			polygonCollider.points = colliderVertices.ToArray();
		}
	}

	void Update()
	{
		Vector3[] verts = mesh.vertices;

		// shuffle the points
		for (int i = 0; i < wavePoints.Length; i++)
		{
			// Only the top and extruded vertices move; base vertices keep the values set in
			// OnEnable.
			Vector2 origin = wavePoints[i].origin + wavePoints[i].position * wavePoints[i].up;
			float offset = OverlapSines(i * xOffset);
			// the origine in the wavePoint in the set up direction
			// add mid point
			verts[i * 3 + 1] = origin + offset * wavePoints[i].up;
			// add bottom half point
			verts[i * 3 + 2] = origin + 0.7f * offset * wavePoints[i].up;
			// shift it in the depth direction for parallax
			verts[i * 3 + 2] += Vector3.forward * extrude;
		}
		// set the new wave
		mesh.vertices = verts;
	}

	void FixedUpdate()
	{
		// increase the offset for the sine function
		offset += Time.deltaTime * Mathf.PI * 2;

		if (Input.GetKeyDown(KeyCode.W))
		{
			// Debug splash: W pushes a random point down by 4 and its neighbours by 3, wrapping at
			// both ends.
			int i = UnityEngine.Random.Range(0, numPoints);

			wavePoints[i].position -= 4;
			wavePoints[(i+1) % numPoints].position -= 3;
			wavePoints[(i+numPoints-1) % numPoints].position -= 3;
		}

		// go through each spring point
		UpdateWavePoints(wavePoints, Time.deltaTime);
	}

	float OverlapSines(float x)
	{
		float val = 0;

		for (int i = 0; i < numBackgroundWaves; i++)
		{
			// With numBackgroundWaves 0 this returns 0 and the surface is flat apart from the
			// springs.
			val += sineAmplitudes[i] * Mathf.Sin(x * sineStretches[i] + offset * offsetStretches[i]);
		}

		return val;
	}

	/// <summary>
	/// Runs the spring pass `iterations` times per step with dt unused, so wave speed depends on
	/// the iteration count and the fixed step rate rather than on time.
	/// </summary>
	void UpdateWavePoints(WavePoint[] points, float dt)
	{
		// what the fuck, they only iterate a few times
		for (int iteration = 0; iteration < iterations; iteration++)
		{
			// go through all wavePoints
			for (int i = 0; i < points.Length; i++)
			{
				// simplyfy the point
				WavePoint point = points[i];

				float leftVel = 0;
				float rightVel = 0;
				float baselineVel = 0;

				// if this point is the first in the row
				if (i == 0)
				{
					// the velocity is made up of the left neigbhour being the last point when the wave loops; an open wave's first point has none
					float leftHeightDiff = loopWave ? points[points.Length - 1].position - point.position : 0f;
					leftVel = springStiffness * leftHeightDiff;
				}
				else
				{
					// the height difference is just to left neighbours height minus your own
					float leftHeightDiff = points[i - 1].position - point.position;
					leftVel = springStiffness * leftHeightDiff;
				}

				// if this point is the last in the row
				if (i == points.Length - 1)
				{
					// the velocity is made up of the right neigbhour being the first point when the wave loops; an open wave's last point has none
					float rightHeightDiff = loopWave ? points[0].position - point.position : 0f;
					rightVel = springStiffness * rightHeightDiff;
				}
				else
				{
					// the height difference is just to left neighbours height minus your own
					float rightHeightDiff = points[i + 1].position - point.position;
					rightVel = springStiffness * rightHeightDiff;
				}

				// A third spring toward yOffset keeps the surface from drifting off its rest
				// height.
				float baseHeightDiff = yOffset - point.position;
				baselineVel = springStiffnessBaseline * baseHeightDiff;

				// the overall velocity is the sum of the left and right velocity
				float newVel = leftVel + rightVel + baselineVel;
				// the acceleration through force is defined vor velocity by mass so
				float deltaVel = newVel / point.mass;

				// adjust the velocity for the amout of time passed
				point.velocity = damping * point.velocity + deltaVel;

				// add velocity to height to get the new height
				point.position += point.velocity;
			}
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.isTrigger)
			return;

		// check for bullets and players and ignore them
		if (other is CircleCollider2D)
		{
			if (other.CompareTag("Player"))
				return;

			if (other.CompareTag("Bullet"))
				return;
		}

		// find the closest wavePoint
		int nearestPoint = getNearestWavePointId(other.transform.position);

		// getNearestWavePointId can return -1 or an out-of-range index, so only valid ids splash.
		if (nearestPoint >= 0 && nearestPoint < numPoints)
		{
			Rigidbody2D rb2d = other.GetComponent<Rigidbody2D>();
			if (rb2d != null)
			{
				// Splash depth scales with vertical speed; a fall at -10 moves the hit point by
				// -0.9 and its neighbours by -0.6.
				wavePoints[nearestPoint].position += rb2d.velocity.y*0.09f;
				// An open wave's end point has one neighbour only.
				if (loopWave || nearestPoint + 1 < numPoints)
					wavePoints[(nearestPoint+1) % numPoints].position += rb2d.velocity.y * 0.06f;
				if (loopWave || nearestPoint > 0)
					wavePoints[(nearestPoint+numPoints-1) % numPoints].position += rb2d.velocity.y * 0.06f;
			}
		}
	}

	void OnTriggerStay2D(Collider2D other)
	{
		// all objects still need mass
		Rigidbody2D rb2d = other.GetComponent<Rigidbody2D>();

		// Important if the player is still falling, we need to correct the force he gets some dampening
		float depthDampening = 1.0f;
		Vector2 gravityDir = Vector2.zero;

		if (rb2d == null)
			return;

		if (other.isTrigger)
		{
			return;
		}

		// compute intersection of the fluid with the object and compute
		// a buoyancy force and a drag force for each
		Vector2[] coords = new Vector2[4];
		float colliderArea = 0.0f;
		 
		switch (other.tag)
		{
			case "Player":
				if (other is CircleCollider2D)
					return;

				PlayerControl pc = other.GetComponent<PlayerControl>();
				gravityDir = pc.gravityDir;

				// Important to avoid messing with the jump ability
				if (pc.jumpTimer.running && pc.jumpTimer.elapsed < 0.2f)
					return;
				break;
			case "LunarLander":
				depthDampening = 0.2f;
				break;
			case "Enemy":
				EnemyControl ec = other.GetComponent<EnemyControl>();
				if (ec.archetype == EnemyControl.Archetype.Fish || ec.archetype == EnemyControl.Archetype.JellyFish)
					return;
				break;
			case "Bullet":
				return;
		}

		// OK THIS IS NOT PERFECT
		// this isn't absolutely correct but it is close enough that it looks OK
		// I do an intersection of the polygonCollider2D, the holds a rectangular
		// object and the lower hull of the wave
		if (other is CircleCollider2D)
		{
			// A circle is approximated by its bounding square of side 2·radius, oriented with the
			// body.
			CircleCollider2D c2d = (CircleCollider2D)other;
			Vector2 upDir = c2d.transform.up;
			Vector2 sideDir = c2d.transform.right;

			coords[0] = -sideDir - upDir;
			coords[1] = sideDir - upDir;
			coords[2] = sideDir + upDir;
			coords[3] = -sideDir + upDir;

			Vector2 center = transform.InverseTransformPoint(c2d.transform.TransformPoint(c2d.offset));
			float radius = c2d.transform.lossyScale.x * c2d.radius;

			coords[0] = coords[0] * radius + center;
			coords[1] = coords[1] * radius + center;
			coords[2] = coords[2] * radius + center;
			coords[3] = coords[3] * radius + center;

			// the area of that square
			colliderArea = 4f * radius * radius;
		}
		
		if (other is BoxCollider2D)
		{
			BoxCollider2D b2d = (BoxCollider2D)other;

			Vector2 boxCenter = (Vector2)transform.InverseTransformPoint(b2d.transform.TransformPoint(b2d.offset));
			Vector2 up = (Vector2)transform.InverseTransformVector(b2d.transform.TransformDirection(Vector2.up) * b2d.size.y);
			Vector2 right = (Vector2)transform.InverseTransformVector(b2d.transform.TransformDirection(Vector2.right) * b2d.size.x);

			// The vectors are already transformed, so this applies the body's scale a second time.
			up *= Mathf.Abs(b2d.transform.lossyScale.y);
			right *= Mathf.Abs(b2d.transform.lossyScale.x);

			coords[0] = boxCenter + 0.5f * (-right - up);
			coords[1] = boxCenter + 0.5f * (right - up);
			coords[2] = boxCenter + 0.5f * (right + up);
			coords[3] = boxCenter + 0.5f * (-right + up);

			// just or the length of the diagonal
			colliderArea = up.magnitude * right.magnitude;
		}

		// Get the wave area
		Vector2[] waveArea;
		if (polygonCollider != null)
		{
			waveArea = polygonCollider.points; // get the introduced polygon
		}
		else 
		{
			// compute an approx. wave area based on the two outermost relevant wavePoints
			
			// first get the rough x start and end
			float leftmost = numPoints*xOffset;
			float rightmost = 0f;

			for (int i = 0; i < coords.Length; i++)
			{
				leftmost = Mathf.Min(coords[i].x, leftmost);
				rightmost = Mathf.Max(coords[i].x, rightmost);
			}

			// add padding
			leftmost = Mathf.Max(leftmost - 1f, 0f);
			rightmost = Mathf.Min(rightmost + 1f, xOffset*numPoints);

			// get the neighbours
			int leftIdx = Mathf.Max(Mathf.FloorToInt(leftmost / xOffset), 0);
			// Clamped so the index stays inside the point array even when the body is past either
			// end.
			int rightIdx = Mathf.Min(Mathf.FloorToInt(rightmost / xOffset), numPoints - 1);

			// get the actual wave heights
			float leftHeight = wavePoints[leftIdx].position + OverlapSines(leftIdx * xOffset);
			float rightHeight = wavePoints[rightIdx].position + OverlapSines(rightIdx* xOffset);

			// 4 points, 2 on th bottom, 2 on the top
			waveArea = new Vector2[4];
			waveArea[0] = new Vector2(leftmost, 0);
			waveArea[1] = new Vector2(rightmost, 0);
			waveArea[2] = new Vector2(rightmost, rightHeight);
			waveArea[3] = new Vector2(leftmost, leftHeight);
		} // area available

		Vector2[] clippedPoly;
		if (MathHelper.ComputeIntersection(coords, waveArea, out clippedPoly))
		{
			// show the clipped polygon
			for (int i = 0; i < clippedPoly.Length; i++)
				Debug.DrawLine(transform.TransformPoint(clippedPoly[i]), transform.TransformPoint(clippedPoly[(i+1) % clippedPoly.Length]), Color.red);

			// first calculate the centroid of the clipped polygon
			float clippedArea = 0;
			Vector2 centroid = MathHelper.ComputeCentroid(clippedPoly, out clippedArea);
			centroid = transform.TransformPoint(centroid);

			// then find the local "up-direction in water as the normal of the closest wavePoint
			Vector2 waterNormal = Vector2.up;
			// A player's own gravity direction wins over the local wave normal.
			if(gravityDir != Vector2.zero)
			{
				waterNormal = -gravityDir;
			}
			else
			{
				int closestWavePointId = getNearestWavePointId(centroid);
				if (closestWavePointId != -1)
				{
					waterNormal = transform.TransformDirection(wavePoints[closestWavePointId].up);
				}
			}

			float objectDensity = density * colliderArea;
			float displacedArea = density * clippedArea;
			waterNormal *= 85 * rb2d.mass * depthDampening;
			// Force is the submerged fraction of colliderArea times 85 · mass · depthDampening,
			// along the water normal; density cancels out.
			Vector2 buoyancyForce = displacedArea / objectDensity * waterNormal;

			// im shocked, only now I understand Archimedes principle
			rb2d.AddForceAtPosition(buoyancyForce, centroid);

			// get the velocity of the centroid
			Vector2 velocity = rb2d.GetPointVelocity(centroid);
			float speed = MathHelper.Vector2GetMagnitudeAndNormalize(ref velocity); // normalize

			// add drag proportional to density times speed squared times some constant
			float dragCoefficient = 1f; //arbitrarily chosen
			// Drag grows with speed squared but is capped at 600, e.g. speed 30 with density 1
			// gives 600.
			float drag = Mathf.Min(density * speed * speed, 600); // don't allow the drag to exceed a certain limit
			Vector2 dragForce = dragCoefficient * drag * -velocity;

			rb2d.AddForceAtPosition(dragForce, centroid);

			// next figure out the torque
			float torque = clippedArea * -rb2d.angularVelocity;
			// limit torque
			torque = Mathf.Clamp(torque, -60, 60);
			rb2d.AddTorque(torque);
		}
	}

	public int getNearestWavePointId(Vector2 position)
	{
		Vector2 checkPoint = transform.InverseTransformPoint(position);

		// first, determine a visible index
		int visibleIndex = -1;
		float sqrDist = float.PositiveInfinity;
		// Coarse pass over collider corners only; finds which group of colliderAliasing points is
		// closest.
		for (int i = 0; i < wavePoints.Length/colliderAliasing; i++)
		{
			// looping... wait for it.. aliasing
			float t = (checkPoint - wavePoints[colliderAliasing*i].origin).sqrMagnitude;
			if (t < sqrDist)
			{
				visibleIndex = i;
				sqrDist = t;
			}
		}
		// aliasing correct it, to map to an even and odd aliasing agnostic value
		visibleIndex *=  colliderAliasing;

		sqrDist = float.PositiveInfinity;
		// Fine pass over colliderAliasing points on either side; out-of-range indices wrap only
		// for a looping wave.
		for (int i = visibleIndex - colliderAliasing; i < visibleIndex + colliderAliasing; i++)
		{
			int ix = i;
			if (i < 0) 
			{
				if (!loopWave)
					continue;
				ix += numPoints;
			}
			else if (i >= numPoints)
			{
				if (!loopWave)
					continue;
				ix -= numPoints;
			}
			float t = (checkPoint - wavePoints[ix].origin).sqrMagnitude;
			if (t < sqrDist)
			{
				visibleIndex = ix;
				sqrDist = t;
			}
		}

		return visibleIndex;
	}

	// I dearly hope that this isn't very slow in some way,
	// but well, thats for profiling later maybe
	public float getWaveDepth(Vector2 position)
	{
		float depth = 0f;
		int idx = getNearestWavePointId(position);
		if (idx != -1)
		{
			Vector2 checkPoint = transform.InverseTransformPoint(position);
			Vector2 wavePoint = wavePoints[idx].origin + wavePoints[idx].position * wavePoints[idx].up;
			// Distance below the rest surface along -up; points above the water give 0.
			depth = Vector2.Dot(-wavePoints[idx].up, checkPoint - wavePoint);
			depth = Mathf.Max(depth, 0f);
		}
		return depth;
	}
}
