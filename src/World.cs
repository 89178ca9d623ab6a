/*
 * Keeps a grid of flower cells built from the edge points of the attached shape: AddFlowers starts
 * cells, EatFlowers drains and stops them, and areaCount tracks how many are running. A staggered
 * Update fades each running cell's mesh vertex alpha in as its height grows, while timed invokes
 * started in Awake release pooled bubble pickups beside grown cells and check whether areaCount
 * has reached grasslandCount. Once it has, a coroutine reveals plants and items in a circle
 * widening from the player while the camera frames them all. The Compute methods fill
 * grasslandMap, bubbleAreas and the gravity-area collider and mesh, which the runtime methods then
 * read. Serialize stores the running cells and Deserialize replays them through AddFlowers with
 * the growth animation skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Poly2Tri;
using System;
using UnityEngine.Events;

public class World : MonoBehaviour, IGameSerializable
{
    [HideInInspector]
    public bool showGrid = false;
    [HideInInspector]
    public bool showBubble = false;
    /// <summary>
    /// When false, Awake starts no timers, AddFlowers, SpawnWorldGrassland and SpawnWorldPlants do
    /// nothing, and no cells are written to or read from save data.
    /// </summary>
    public bool grassland = true;
    /// <summary>
    /// Count of cells whose lifeTime is running; AddFlowers raises it and EatFlowers lowers it, and
    /// Serialize sizes its array by it, so it must match the number of running cells.
    /// </summary>
    public int areaCount = 0;
    public MeshFilter grasslandMesh;
    /// <summary>
    /// Offset added to each edge point's indexBegin..indexEnd range to find its vertices in
    /// grasslandMesh's color array.
    /// </summary>
    public int grasslandIndex;
    /// <summary>
    /// Sets how many spawn chains Awake creates; ComputeBubbles(edgePoints) overwrites it with the
    /// number of areas it built.
    /// </summary>
    public int bubbleCount = 3;
    /// <summary>
    /// Edge length of one grid cell in scaled local units; with gridSize 2 a point at x = 5.3 falls
    /// in cell 2 and one at x = -0.5 in cell -1, because Mathf.FloorToInt rounds down.
    /// </summary>
    public float gridSize = 2f;
    public Spline bubbleSpline;
    public AnimationCurve bubbleAnimationCurve;
    public List<BubbleArea> bubbleAreas;
    public LocalGravity localGravityArea;
    /// <summary>
    /// Distance passed, negated, to GetOffsetPath when pushing the convex hull outline out to the
    /// gravity-area shape.
    /// </summary>
    public float gravityAreaOffset = 15f;
    private MarchingSquare marchingSquare = new MarchingSquare();
    /// <summary>
    /// Maps a grid cell to its state: lifeTime (running while flowers are up), health, height for
    /// the fade-in, and the edge points it covers.
    /// </summary>
    public GrasslandMap grasslandMap;
    /// <summary>
    /// Threshold for CheckWorldAchievement; it is compared with areaCount separately from
    /// grasslandMap.Count, which drives onGrasslandFilled.
    /// </summary>
    public int grasslandCount;
    public AnimateSpawn[] plants;
    public AnimateSpawn[] items;
    /// <summary>
    /// Raised by AddFlowers when an activation brings areaCount up to the number of cells in
    /// grasslandMap.
    /// </summary>
    public GrasslandFilledEvent onGrasslandFilled;
    [HideInInspector]
    public bool worldAchievement;

    [System.Serializable]
    public class GrasslandFilledEvent : UnityEvent
    {
    }

    [System.Serializable]
    private class SerializeStorage
    {
        /// <summary>
        /// Keys of the cells that were running when saved; left null when grassland is off.
        /// </summary>
        public MathHelper.Point[] grasslandAreas;
    }

    /// <summary>
    /// Share of cells that are running, e.g. 15 running out of 60 gives 0.25; an empty map returns
    /// 0 rather than dividing by zero.
    /// </summary>
    public float grasslandFactor
    {
        get
        {
            if (grasslandMap.Count > 0)
                return areaCount / (grasslandMap.Count * 1f);
            return 0f;
        }
    }

    /// <summary>
    /// One index into bubbleAreas per spawn chain, each marking where that chain last released a
    /// bubble.
    /// </summary>
    int[] bubbleLastSpawnIds;

    /// <summary>
    /// Only grassland worlds with bubbles start the once-per-second timers, beginning two seconds
    /// after load.
    /// </summary>
    void Awake()
    {
        if (grassland && bubbleCount > 0)
        {
            // determine number of bubble spawns and the start spawn
            int spawnCount = Mathf.Clamp(Mathf.RoundToInt(bubbleCount / 20f), 1, 3);
            // One chain per 20 bubbles, kept between 1 and 3: with bubbleCount 45, 45/20 = 2.25
            // gives 2 chains starting at (44) % 45 = 44 and (44 + 22) % 45 = 21, so they begin
            // about half the ring apart; with bubbleCount 3 the rounding gives 0, clamped to 1
            // chain starting at 2.
            bubbleLastSpawnIds = new int[spawnCount];
            for (int i = 0; i < spawnCount; i++)
            {
                bubbleLastSpawnIds[i] = (bubbleCount - 1 + i * (bubbleCount / spawnCount)) % bubbleCount;
            }
            // InvokeRepeating finds these methods by name, so renaming them stops the timers
            // without a compile error.
            InvokeRepeating("SpawnBubble", 2f, 1f);
            InvokeRepeating("CheckWorldAchievement", 2f, 1f);
        }
    }

    void Update()
    {
        // Runs the mesh update on one frame in five, with the phase taken from the instance ID so
        // several worlds spread the work across frames; the cast to uint stops a negative ID from
        // giving a negative remainder.
        if ((uint)transform.GetInstanceID() % 5u == (uint)Time.frameCount % 5u)
        {
            UpdateGrassland();
        }
    }

    /// <summary>
    /// Only running cells older than half a second are written, and their alpha is taken from
    /// height before this call's increment, so the mesh lags the height by one update.
    /// </summary>
    void UpdateGrassland()
    {
        if (grasslandMesh != null)
        {
            // update vertex and color
            var verts = grasslandMesh.mesh.vertices;
            var colors = grasslandMesh.mesh.colors32;
            foreach (var kvp in grasslandMap)
            {
                if (kvp.Value.lifeTime.running && kvp.Value.lifeTime.elapsed > 0.5f)
                {
                    var gl = kvp.Value.grasslandAreas;
                    for (int g = 0; g < gl.Length; g++)
                    {
                        for (int i = gl[g].indexBegin; i < gl[g].indexEnd; i++)
                        {
                            // Each edge point owns a half-open index range in the mesh, shifted by
                            // grasslandIndex.
                            int index = grasslandIndex + i;
                            // Part editing rebuilds the fill alone, so the rim vertices may be gone.
                            if (index < colors.Length)
                                colors[index].a = (byte)Mathf.Min(kvp.Value.height * 255f, 255f);
                        }
                    }
                    // synchronize grassland height to eased flower; this runs on one frame in five
                    if (kvp.Value.height < 1f)
                        kvp.Value.height += 5f * 2f * Time.deltaTime;
                }
            }
            // The whole arrays are copied back to the mesh, because editing the arrays returned by
            // the mesh has no effect on it.
            grasslandMesh.mesh.colors32 = colors;
            grasslandMesh.mesh.vertices = verts;
        }
    }

    /// <summary>
    /// Walks bubbleAreas from a random start and places bubbles at rest across many grown cells at
    /// once; only Deserialize calls it, with 6.
    /// </summary>
    void SpawnBubbles(int spawnCount)
    {
        int spawnedCount = 0;
        // Random.Range with ints excludes the upper bound, and i is advanced before use, so the
        // first area looked at lies between index 1 and spawnCount.
        int bubbleLastSpawnId = UnityEngine.Random.Range(0, spawnCount);
        int i = bubbleLastSpawnId;
        // Can place up to spawnCount + 1 bubbles, because the test allows spawnedCount to equal
        // spawnCount before the last one is added.
        for (int j = 0; j < bubbleAreas.Count && spawnedCount <= spawnCount; j++)
        {
            i = (i + 1) % bubbleAreas.Count;
            BubbleArea area = bubbleAreas[i];
            if (area.bubble != null)
            {
                // A bubble that has gone inactive frees its area, but the area only gets a new
                // bubble on a later pass.
                if (!area.bubble.activeSelf)
                {
                    area.bubble = null;
                }
            }
            else
            {
                GrasslandAreaArray gla;
                if (grasslandMap.TryGetValue(area.flowerPoint, out gla))
                {
                    // only trigger the flower field when it has reach the full height
                    // to avoid cutting it abruptly
                    if (gla.height >= 1f)
                    {
                        var bubblePickup = ObjectPoolManager.Instance.bubblePickupPool.objectPool.Get(true);
                        area.bubble = bubblePickup.gameObject;
                        area.bubble.transform.parent = transform;
                        // bubble spawn from the flower field
                        Vector2 bubbleDir = (area.bubblePosition - area.spawnPosition).normalized;
                        // The first bubble (spawnedCount 0) gets lerpRatio 1: it sits 5 units out,
                        // does not move and explodes after half its delay. With spawnCount 6 the
                        // third gets 0.667: 3.33 units out, speed 0.5, delay × 0.833. The last, at
                        // spawnedCount 6, gets 0: at the spawn point, speed 1.5, delay × 1.5.
                        float lerpRatio = 1f - spawnedCount / (spawnCount * 1f);
                        Vector3 bubblePos = area.spawnPosition + bubbleDir * (5f * lerpRatio);
                        area.bubble.transform.localPosition = bubblePos;
                        // The direction is in local space, so TransformDirection turns it into
                        // world space for the Rigidbody2D velocity.
                        area.bubble.GetComponent<Rigidbody2D>().velocity = transform.TransformDirection(bubbleDir) * 1.5f * (1f - lerpRatio);
                        // shorter explode delay
                        bubblePickup.ExplodeOnSpawn(bubblePickup.explodeDelay * (1.5f - lerpRatio));
                        bubbleLastSpawnId = i;
                        spawnedCount++;
                    }
                }
            }
        }
    }

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Converts the world position to a cell the same way the grid was built, starts that cell,
    /// then probes 0.2 units along each axis so a hit near a cell border also starts the neighbor.
    /// </summary>
    public void AddFlowers(Vector3 position, Quaternion orientation)
    {
        if (!grassland)
        {
            return;
        }

        Vector3 posLocal = transform.InverseTransformPoint(position);
        // Multiplying by localScale brings the point into the scaled local units used for grid
        // keys.
        posLocal = Matrix4x4.Scale(transform.localScale) * posLocal;

        var center = new MathHelper.Point(Mathf.FloorToInt(posLocal.x / gridSize), Mathf.FloorToInt(posLocal.y / gridSize));

        AddFlowers(center);

        // With gridSize 2 and x = 3.9 the center is cell 1, while x + 0.2 = 4.1 lands in cell 2,
        // which is then started too; probes inside the center cell are skipped.
        var left = new MathHelper.Point(Mathf.FloorToInt((posLocal.x + 0.2f) / gridSize), Mathf.FloorToInt(posLocal.y / gridSize));
        var right = new MathHelper.Point(Mathf.FloorToInt((posLocal.x - 0.2f) / gridSize), Mathf.FloorToInt(posLocal.y / gridSize));
        var up = new MathHelper.Point(Mathf.FloorToInt(posLocal.x / gridSize), Mathf.FloorToInt((posLocal.y + 0.2f) / gridSize));
        var down = new MathHelper.Point(Mathf.FloorToInt(posLocal.x / gridSize), Mathf.FloorToInt((posLocal.y - 0.2f) / gridSize));
        if (left != center)
        {
            AddFlowers(left);
        }
        if (right != center)
        {
            AddFlowers(right);
        }
        if (up != center)
        {
            AddFlowers(up);
        }
        if (down != center)
        {
            AddFlowers(down);
        }
    }

    /// <summary>
    /// Starts a cell only if it exists and is stopped, resetting its timer and health; it returns
    /// that cell, or null when the cell is missing or already running.
    /// </summary>
    GrasslandAreaArray AddFlowers(MathHelper.Point point)
    {
        GrasslandAreaArray gla;
        if (grasslandMap.TryGetValue(point, out gla) && !gla.lifeTime.running)
        {
            gla.lifeTime.Reset();
            gla.health = 1f;
            // Fires at the moment areaCount would reach the map size, e.g. 39 → 40 in a 40-cell
            // map; it is invoked before the increment, so listeners still read the old areaCount.
            if (areaCount < grasslandMap.Count && areaCount + 1 >= grasslandMap.Count)
            {
                onGrasslandFilled.Invoke();
            }
            areaCount++;
            return gla;
        }
        return null;
    }

    /// <summary>
    /// Removes amount from a running cell's health and returns what remains; it returns 0 when no
    /// running cell lies under the position, and a negative value on the bite that stops the cell.
    /// </summary>
    public float EatFlowers(Vector3 position, float amount)
    {
        float value = 0f;
        Vector3 posLocal = transform.InverseTransformPoint(position);
        posLocal = Matrix4x4.Scale(transform.localScale) * posLocal;
        var center = new MathHelper.Point(Mathf.FloorToInt(posLocal.x / gridSize), Mathf.FloorToInt(posLocal.y / gridSize));
        GrasslandAreaArray gla;
        if (grasslandMap.TryGetValue(center, out gla))
        {
            if (gla.lifeTime.running)
            {
                gla.health -= amount;
                value = gla.health;
                // Only a strictly negative health stops the cell: from 1 with amount 0.4 the
                // results are 0.6, 0.2, then -0.2, which stops it and lowers areaCount; AddFlowers
                // can start it again.
                if (gla.health < 0f)
                {
                    gla.lifeTime.Stop();
                    areaCount--;
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Advances one spawn chain: scans every area once, starting just after bubbleLastSpawnId, and
    /// releases at most one bubble, moving the chain to it.
    /// </summary>
    void SpawnBubbleWithId(Vector2 playerLocalPosition, ref int bubbleLastSpawnId)
    {
        for (int i = 1; i <= bubbleAreas.Count; i++)
        {
            int idx = (bubbleLastSpawnId + i) % bubbleAreas.Count;
            BubbleArea area = bubbleAreas[idx];
            if (area.bubble != null)
            {
                if (!area.bubble.activeSelf)
                {
                    area.bubble = null;
                }
            }
            else
            {
                GrasslandAreaArray gla;
                if (grasslandMap.TryGetValue(area.flowerPoint, out gla))
                {
                    // only trigger the flower field when it has reach the full height
                    // to avoid cutting it abruptly
                    if (gla.lifeTime.elapsed > 5f)
                    {
                        // A squared distance of 2 means the player is within about 1.41 units of
                        // the spawn point; that area gets no bubble this time and the scan goes on
                        // to the next one.
                        if ((playerLocalPosition - area.spawnPosition).sqrMagnitude < 2)
                        {
                            // trick to make grassland grow faster on appropriate position
                            gla.lifeTime.elapsed = 2f;
                        }
                        else
                        {
                            var bubblePickup = ObjectPoolManager.Instance.bubblePickupPool.objectPool.Get(true);
                            area.bubble = bubblePickup.gameObject;
                            area.bubble.transform.parent = transform;
                            // bubble spawn from the flower field
                            Vector2 bubbleDir = (area.bubblePosition - area.spawnPosition).normalized;
                            // ensure increase bubble velocity to ensure it reach the player
                            bubbleDir *= 1.5f;
                            Vector3 bubblePos = area.spawnPosition;
                            area.bubble.transform.localPosition = bubblePos;
                            // The direction was scaled by 1.5 above, so bubbles leave the spawn
                            // point at 1.5 units per second toward bubblePosition.
                            area.bubble.GetComponent<Rigidbody2D>().velocity = transform.TransformDirection(bubbleDir);
                            bubbleLastSpawnId = idx;
                            // Stopping at the first release keeps each chain to one bubble per
                            // second.
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called once a second from Awake; every chain gets a turn with the same player position.
    /// </summary>
    void SpawnBubble()
    {
        Transform playerTransform = GameManager.Instance.player.transform;
        // transform.up has unit length, so this point lies one unit from the player against its
        // own up axis.
        Vector2 playerPos = playerTransform.position - playerTransform.up;
        // convert the world position into local space
        playerPos = transform.InverseTransformPoint(playerPos);
        for (int i = 0; i < bubbleLastSpawnIds.Length; i++)
        {
            SpawnBubbleWithId(playerPos, ref bubbleLastSpawnIds[i]);
        }
    }

    /// <summary>
    /// Builds bubbleCount areas spaced evenly by spline ratio, snapped to the nearest point on the
    /// collider, e.g. 4 bubbles use ratios 0, 0.25, 0.5 and 0.75.
    /// </summary>
    public void ComputeBubbles()
    {
        bubbleAreas = new List<BubbleArea>(bubbleCount);
        for (int i = 0; i < bubbleCount; i++)
        {
            Vector3 position, tangent;
            float ratio = i * 1f / bubbleCount;
            bubbleSpline.GetSplinePositionAndTangent(ratio, out position, out tangent);
            if (bubbleAnimationCurve != null)
            {
                // The curve pushes each sample sideways from the spline along the tangent's left
                // perpendicular, by the curve's value at that ratio.
                tangent = MathHelper.Vector2GetLeftPerp(tangent);
                position += tangent * bubbleAnimationCurve.Evaluate(MathHelper.Modulo(ratio, 1f));
            }
            // handle non-convex collider
            var col = GetComponent<Collider2D>();
            var borderPos = PhysicsHelper.GetNearestColliderPoint(col, position);

            borderPos = transform.InverseTransformPoint(borderPos);
            // The grid key uses the scaled local point, while spawnPosition keeps the unscaled
            // local point.
            Vector3 borderPosLocal = Matrix4x4.Scale(transform.localScale) * borderPos;
            var grasslandPosition = new MathHelper.Point(Mathf.FloorToInt(borderPosLocal.x / gridSize), Mathf.FloorToInt(borderPosLocal.y / gridSize));

            var area = new BubbleArea();
            area.flowerPoint = grasslandPosition;
            area.spawnPosition = borderPos;
            // bubblePosition is the spline sample in local space, and the bubble travels from the
            // border toward it.
            area.bubblePosition = transform.InverseTransformPoint(position);
            bubbleAreas.Add(area);
        }
    }

    /// <summary>
    /// Places a bubble area about every 5 units of outline length and makes bubbleCount equal the
    /// number of areas placed.
    /// </summary>
    public void ComputeBubbles(PrettyPoly.PrettyPolyEdgePoint[] edgePoints)
    {
        bubbleAreas.Clear();
        if (edgePoints.Length > 0)
        {
            // compute edge length
            float grasslandLength = 0f;
            var previousPoint = edgePoints[0];
            for (int i = 1; i < edgePoints.Length; i++)
            {
                var point = edgePoints[i];
                var edgeLength = point.position - previousPoint.position;
                grasslandLength += edgeLength.magnitude;
                // The running length resets to zero rather than carrying the overshoot, e.g.
                // points 2 apart add up to 2, 4, 6, so an area lands on every third point.
                if (grasslandLength > 5f)
                {
                    grasslandLength = 0f;
                    var grasslandPosition = new MathHelper.Point(Mathf.FloorToInt(point.position.x / gridSize), Mathf.FloorToInt(point.position.y / gridSize));
                    // bubble quickly removed, so filtering are needed
                    if (bubbleAreas.Count == 0 || bubbleAreas[bubbleAreas.Count - 1].flowerPoint != grasslandPosition)
                    {
                        var area = new BubbleArea();
                        area.flowerPoint = grasslandPosition;
                        area.spawnPosition = point.position;
                        // The bubble heads out along the edge point's normal.
                        area.bubblePosition = point.position + point.normal;
                        bubbleAreas.Add(area);
                    }
                }
                previousPoint = point;
            }
        }
        bubbleCount = bubbleAreas.Count;
    }

    /// <summary>
    /// Rebuilds the grid from scratch: each cell that holds at least one edge point becomes one
    /// entry, holding copies of its points in edge order.
    /// </summary>
    public void ComputeGrassland(PrettyPoly.PrettyPolyEdgePoint[] edgePoints)
    {
        // Clearing the map also stops every cell, so areaCount goes back to zero with it.
        grasslandMap.Clear();
        areaCount = 0;
        // prepare intermediate checker
        var tempMap = new Dictionary<MathHelper.Point, List<PrettyPoly.PrettyPolyEdgePoint>>();
        for (int i = 0; i < edgePoints.Length; i++)
        {
            var point = edgePoints[i];
            var grasslandPosition = new MathHelper.Point(Mathf.FloorToInt(point.position.x / gridSize), Mathf.FloorToInt(point.position.y / gridSize));
            List<PrettyPoly.PrettyPolyEdgePoint> points;
            if (tempMap.TryGetValue(grasslandPosition, out points))
            {
                points.Add(new PrettyPoly.PrettyPolyEdgePoint(point));
            }
            else
            {
                points = new List<PrettyPoly.PrettyPolyEdgePoint>();
                points.Add(new PrettyPoly.PrettyPolyEdgePoint(point));
                tempMap.Add(grasslandPosition, points);
            }
        }
        // add to grassland positions
        foreach (var kvp in tempMap)
        {
            // A fresh entry has no running lifeTime, so no cell counts toward areaCount until
            // AddFlowers starts it.
            var gla = new GrasslandAreaArray();
            gla.grasslandAreas = kvp.Value.ToArray();
            grasslandMap.Add(kvp.Key, gla);
        }
    }

    /// <summary>
    /// Pushes the convex hull of all collider paths out by gravityAreaOffset, writes that outline
    /// to the gravity collider, and triangulates a mesh with a transparent rim and faint inner
    /// vertices.
    /// </summary>
    public void ComputeGravityArea()
    {
        if (localGravityArea != null)
        {
            MeshFilter mf = localGravityArea.GetComponent<MeshFilter>();
            PolygonCollider2D pc2d = localGravityArea.GetComponent<PolygonCollider2D>();
            PolygonCollider2D worldCollider = GetComponent<PolygonCollider2D>();
            var path = new List<Vector2>();
            for (int i = 0; i < worldCollider.pathCount; i++)
            {
                path.AddRange(worldCollider.GetPath(i));
            }
            // GetOffsetPath reads path[1] and path[count - 1], so the hull needs at least two
            // points.
            path = new List<Vector2>(MathHelper.ComputeConvexHull(path, true));
            var points = new List<PolygonPoint>();
            var bgColor = Color.white;
            bgColor.a = 0f;
            // The offset is applied with a negated sign, and its direction comes from the hull's
            // winding and the left perpendicular used in GetOffsetPath.
            var offsetPath = GetOffsetPath(path, -gravityAreaOffset);
            if (pc2d != null)
                pc2d.SetPath(0, offsetPath.ToArray());
            if (mf != null)
            {
                foreach (var pos in offsetPath)
                {
                    points.Add(new PolygonPoint(pos.x, pos.y, bgColor));
                }

                Polygon poly = new Polygon(points);
                var fgColor = Color.white;
                // add small center inwards for gradient effect
                fgColor.a = 0.066f;
                for (int i = 0; i < path.Count; i++)
                {
                    var pos = path[i];
                    // The hull points become interior Steiner points, so triangles span from the
                    // faint inner ring (alpha 0.066) to the clear outer ring (alpha 0).
                    poly.AddSteinerPoint(new TriangulationPoint(pos.x, pos.y, fgColor));
                }

                if (mf.mesh == null)
                    mf.mesh = new Mesh();
                P2T.Triangulate(poly);

                var vertices = new List<Vector3>();
                var indices = new List<int>();
                var colors = new List<Color>();
                var uvs = new List<Vector2>();
                int idx = 0;
                // Every triangle gets its own three vertices with no sharing, so the mesh holds
                // three vertices per triangle and idx simply counts up.
                foreach (var tri in poly.Triangles)
                {
                    var zero = tri.Points[0];
                    var first = tri.PointCWFrom(zero);
                    var second = tri.PointCWFrom(first);
                    Vector3 a0 = new Vector2(zero.Xf, zero.Yf);
                    Vector3 b0 = new Vector2(first.Xf, first.Yf);
                    Vector3 c0 = new Vector2(second.Xf, second.Yf);
                    vertices.Add(a0);
                    vertices.Add(b0);
                    vertices.Add(c0);
                    indices.Add(idx++);
                    indices.Add(idx++);
                    indices.Add(idx++);
                    colors.Add(zero.color);
                    colors.Add(first.color);
                    colors.Add(second.color);
                    // UV (1,1) marks outer-ring vertices, those with alpha 0, and UV (0,0) marks
                    // inner ones.
                    uvs.Add(zero.color.a == 0f ? new Vector2(1f, 1f) : Vector2.zero);
                    uvs.Add(first.color.a == 0f ? new Vector2(1f, 1f) : Vector2.zero);
                    uvs.Add(second.color.a == 0f ? new Vector2(1f, 1f) : Vector2.zero);
                }
                // Clear comes first so that the new vertex count fits the new triangle indices.
                mf.mesh.Clear();
                mf.mesh.SetVertices(vertices);
                mf.mesh.SetColors(colors);
                mf.mesh.SetUVs(0, uvs);
                mf.mesh.SetTriangles(indices, 0);
            }
        }
    }

    /// <summary>
    /// Replaces every cell 4-connected to pt that holds pt's starting value with value; pt must lie
    /// inside the array, and value must differ from the start value, or filled cells keep matching
    /// and being pushed again.
    /// </summary>
    private void FloodFill(float[,] area, MathHelper.Point pt, float value)
    {
        var stack = new Stack<MathHelper.Point>(); //use stack or your program may crash.
        stack.Push(pt);
        float s = area[pt.x, pt.y];
        while (stack.Count > 0)
        {
            MathHelper.Point pos = stack.Pop();
            // Out-of-range points are pushed and only dropped when popped, so the bounds check has
            // to come before the array read.
            if (pos.x < area.GetLength(0) && pos.x >= 0 && pos.y < area.GetLength(1) && pos.y >= 0 && area[pos.x, pos.y] == s)
            {
                area[pos.x, pos.y] = value;
                stack.Push(new MathHelper.Point(pos.x - 1, pos.y));
                stack.Push(new MathHelper.Point(pos.x + 1, pos.y));
                stack.Push(new MathHelper.Point(pos.x, pos.y - 1));
                stack.Push(new MathHelper.Point(pos.x, pos.y + 1));
            }
        }
    }

    /// <summary>
    /// Two-pass chamfer distance: orthogonal steps cost 1 and diagonal steps √2, so a cell beside a
    /// 0 gets 1 and a cell diagonal to it about 1.414. Source cells must start at 0 and the rest at
    /// a large value.
    /// </summary>
    private void ChamferDistance(float[,] area)
    {
        float v = 1f;
        float sqrt2 = Mathf.Sqrt(2);
        // The forward pass takes values from the row above and from x + 1, ignoring negative
        // neighbors.
        for (int y = 0; y < area.GetLength(1); y++)
        {
            for (int x = 0; x < area.GetLength(0); x++)
            {
                float val = area[x, y];
                float newVal = 0;
                //top-right
                if (TryGetAreaValue(area, x - 1, y - 1, out newVal) && newVal >= 0 && newVal + sqrt2 < val)
                {
                    val = newVal + sqrt2;
                }
                //top
                if (TryGetAreaValue(area, x, y - 1, out newVal) && newVal >= 0 && newVal + v < val)
                {
                    val = newVal + v;
                }
                //top-left
                if (TryGetAreaValue(area, x + 1, y - 1, out newVal) && newVal >= 0 && newVal + sqrt2 < val)
                {
                    val = newVal + sqrt2;
                }
                //right
                if (TryGetAreaValue(area, x + 1, y, out newVal) && newVal >= 0 && newVal + v < val)
                {
                    val = newVal + v;
                }
                area[x, y] = val;
            }
        }

        // The backward pass runs bottom-right to top-left and takes values from x - 1 and from the
        // row below.
        for (int y = area.GetLength(1) - 1; y >= 0; y--)
        {
            for (int x = area.GetLength(0) - 1; x >= 0; x--)
            {
                var val = area[x, y];
                float newVal = 0;
                //bottom
                if (TryGetAreaValue(area, x - 1, y, out newVal) && newVal + v < val)
                {
                    val = newVal + v;
                }
                //bottom-right
                if (TryGetAreaValue(area, x - 1, y + 1, out newVal) && newVal + sqrt2 < val)
                {
                    val = newVal + sqrt2;
                }
                //bottom
                if (TryGetAreaValue(area, x, y + 1, out newVal) && newVal + v < val)
                {
                    val = newVal + v;
                }
                //bottom-left
                if (TryGetAreaValue(area, x + 1, y + 1, out newVal) && newVal + sqrt2 < val)
                {
                    val = newVal + sqrt2;
                }
                area[x, y] = val;
            }
        }
    }

    /// <summary>
    /// Bounds-checked read; value stays 0 and the method returns false when (i, j) lies outside the
    /// array.
    /// </summary>
    private bool TryGetAreaValue(float[,] area, int i, int j, out float value)
    {
        value = 0;
        if (i >= 0 && i < area.GetLength(0) && j >= 0 && j < area.GetLength(1))
        {
            value = area[i, j];
            return true;
        }
        return false;
    }

    /// <summary>
    /// Zeroes each cell with a distance in (0, value] that has a 4-neighbor past value or off the
    /// grid, e.g. with value 3 a cell of 2.5 beside a 4 becomes 0.
    /// </summary>
    private void ContourDistance(float[,] area, float value)
    {
        for (int y = 0; y < area.GetLength(1); y++)
        {
            for (int x = 0; x < area.GetLength(0); x++)
            {
                float val = area[x, y];
                if (val > 0f && val <= value)
                {
                    bool contour = false;
                    float newVal = 0f;
                    //bottom
                    if (!TryGetAreaValue(area, x - 1, y, out newVal) || newVal > value)
                    {
                        contour = true;
                    }
                    else if (!TryGetAreaValue(area, x + 1, y, out newVal) || newVal > value)
                    {
                        contour = true;
                    }
                    else if (!TryGetAreaValue(area, x, y + 1, out newVal) || newVal > value)
                    {
                        contour = true;
                    }
                    else if (!TryGetAreaValue(area, x, y - 1, out newVal) || newVal > value)
                    {
                        contour = true;
                    }
                    if (contour)
                    {
                        // Cells are zeroed in place, but 0 is never greater than a non-negative
                        // value, so a zeroed cell does not mark its neighbors as contour.
                        area[x, y] = 0f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a 4-bit marching-squares case with one bit per corner at or below value, e.g. corners
    /// 0.5, 2, 0.5, 2 against 1 give 1 | 4 = 5.
    /// </summary>
    private int IndexFunction(float b0, float b1, float b2, float b3, float value)
    {
        int patternIndex = 0;
        if (b0 <= value)
        {
            patternIndex |= 1;
        }
        if (b1 <= value)
        {
            patternIndex |= 2;
        }
        if (b2 <= value)
        {
            patternIndex |= 4;
        }
        if (b3 <= value)
        {
            patternIndex |= 8;
        }
        return patternIndex;
    }

    /// <summary>
    /// Changes each cell equal to testValue to newValue when one of its 4-neighbors equals
    /// offsetValue; the scan is in place, column by column.
    /// </summary>
    private void OffsetFill(float[,] area, float testValue, float offsetValue, float newValue)
    {
        var bpt = MathHelper.Point.Zero;
        var tpt = MathHelper.Point.Zero;
        var lpt = MathHelper.Point.Zero;
        var rpt = MathHelper.Point.Zero;
        //search all the contour of the area until inside found
        for (int x = 0; x < area.GetLength(0); x++)
        {
            for (int y = 0; y < area.GetLength(1); y++)
            {
                if (area[x, y] == testValue)
                {
                    //find the value which isn't zero
                    if (y + 1 < area.GetLength(1) && area[x, y + 1] == offsetValue)
                    {
                        area[x, y] = newValue;
                    }
                    else if (y - 1 > 0 && area[x, y - 1] == offsetValue)
                    {
                        area[x, y] = newValue;
                    }
                    else if (x + 1 < area.GetLength(0) && area[x + 1, y] == offsetValue)
                    {
                        area[x, y] = newValue;
                    }
                    else if (x - 1 > 0 && area[x - 1, y] == offsetValue)
                    {
                        area[x, y] = newValue;
                    }
                }
            }
        }
    }

    /// <summary>
    /// For each vertex B of the closed path, with incoming edge A→B and outgoing edge B→C, appends
    /// a rounded corner at offset distance, going from the incoming edge's normal to the outgoing
    /// one's.
    /// </summary>
    private List<Vector2> GetOffsetPath(List<Vector2> path, float offset)
    {
        int count = path.Count;
        var result = new List<Vector2>();
        Vector2 A = path[count - 1];
        Vector2 B = path[0];
        Vector2 C = path[1];
        Vector2 BA = (B - A).normalized;
        Vector2 CB = (C - B).normalized;
        Vector2 nBA = MathHelper.Vector2GetLeftPerp(BA);
        Vector2 nCB = MathHelper.Vector2GetLeftPerp(CB);
        // The loop runs count times; each pass shifts A, B and C forward and wraps C with a
        // modulo, so the last pass handles path[count - 1] with C = path[0].
        for (int i = 1; i < count + 1; i++)
        {
            // Vector2.Angle is unsigned (0 to 180), so the join size depends only on how sharply
            // the path turns.
            float angle = Vector2.Angle(nBA, nCB);
            AddSolidEdgeRoundedJoin(result, B, nCB, nBA, angle, offset);
            // move through the path
            A = B;
            B = C;
            C = path[(i + 1) % count];
            BA = CB;
            CB = (C - B).normalized;
            nBA = nCB;
            nCB = MathHelper.Vector2GetLeftPerp(CB);
        }
        return result;
    }

    /// <summary>
    /// Adds a corner arc around pos: ceil(rotation / 20) steps, where intermediate points turn
    /// prevOut 20° further each step and the last point uses outward. A 90° turn gives 5 steps,
    /// four points at 20° to 80° and then the outward one; a straight vertex (0°) adds nothing.
    /// </summary>
    public void AddSolidEdgeRoundedJoin(List<Vector2> path, Vector2 pos, Vector2 outward, Vector2 prevOut, float rotation, float size)
    {
        int numSteps = Mathf.CeilToInt(Mathf.Abs(rotation / 20f));
        if (numSteps == 0)
            return;
        Quaternion dAngle = Quaternion.AngleAxis(rotation / numSteps, -Vector3.forward);
        for (int stepNum = 1; stepNum < numSteps; ++stepNum)
        {
            prevOut = MathHelper.Vector2Rotate(prevOut, Mathf.Deg2Rad * 20f);
            path.Add(pos + prevOut * size);
        }
        path.Add(pos + outward * size);
    }

    /// <summary>
    /// Invoked each second until the number of running cells reaches grasslandCount; it skips
    /// checks while loading or while the game is paused with timeScale 0.
    /// </summary>
    public void CheckWorldAchievement()
    {
        if (GameManager.Instance.IsLoadingInProgress())
            return;
        if (Time.timeScale == 0f)
            return;
        if (areaCount >= grasslandCount)
        {
            if (!worldAchievement)
            {
                // With no plants or items the flag is still set, but no reveal runs.
                if (plants.Length > 0 || items.Length > 0)
                {
                    StartCoroutine(SpawnPlants());
                }
                // prevent coroutine starts too frequently
                worldAchievement = true;
            }
            // Canceling here means cells eaten later never trigger another check.
            CancelInvoke("CheckWorldAchievement");
        }
    }

    /// <summary>
    /// Starts every cell through AddFlowers, skipping ones already running, which can fire
    /// onGrasslandFilled. Setting the flag keeps CheckWorldAchievement from starting the plant
    /// reveal.
    /// </summary>
    public void SpawnWorldGrassland()
    {
        if (grassland)
        {
            foreach (var kvp in grasslandMap)
            {
                AddFlowers(kvp.Key);
            }
            worldAchievement = true;
        }
    }

    /// <summary>
    /// One step of a radial reveal around spawnOrigin, with spawnSqrDist as a squared distance. It
    /// returns true only if every plant and item was already active before this call; ones spawned
    /// now are not counted. Non-grassland worlds return true.
    /// </summary>
    public bool SpawnWorldPlants(Vector3 spawnOrigin, float spawnSqrDist)
    {
        if (grassland)
        {
            int spawnCount = 0;
            foreach (var plant in plants)
            {
                if (plant.gameObject.activeSelf)
                {
                    spawnCount++;
                }
                else if ((plant.transform.position - spawnOrigin).sqrMagnitude <= spawnSqrDist)
                {
                    plant.Spawn();
                }
            }
            foreach (var item in items)
            {
                if (item.gameObject.activeSelf)
                {
                    spawnCount++;
                }
                else if ((item.transform.position - spawnOrigin).sqrMagnitude <= spawnSqrDist)
                {
                    item.Spawn();
                }
            }
            return spawnCount == plants.Length + items.Length;
        }
        return true;
    }

    /// <summary>
    /// Frames the camera on the world, waits half a second, then each frame widens a circle around
    /// the player and spawns any inactive plant or item inside it, until all are active.
    /// </summary>
    IEnumerator SpawnPlants()
    {
        float sqrRadius = 0f;
        // The camera radius uses the farthest plant or item from the world center in the XY plane,
        // e.g. 8 units away gives a radius of 1.5 × 8 = 12.
        foreach (var plant in plants)
        {
            var plantDir = ((Vector2) (plant.transform.position - transform.position));
            if (plantDir.sqrMagnitude > sqrRadius)
            {
                sqrRadius = plantDir.sqrMagnitude;
            }
        }
        foreach (var item in items)
        {
            var itemDir = ((Vector2)(item.transform.position - transform.position));
            if (itemDir.sqrMagnitude > sqrRadius)
            {
                sqrRadius = itemDir.sqrMagnitude;
            }
        }

        Messenger.Broadcast("AddCameraTarget", transform, 1.5f * Mathf.Sqrt(sqrRadius));
        // add delay to assist player preparation since the camera just move away to world achievement 
        yield return StartCoroutine(CoroutineScheduler.WaitForRealSeconds(0.5f));

        int spawnCount = 0;
        // maximum of plant spawn speed: 20 units per second
        float plantSpawnRadius = 0f;
        // The loop only ends once every plant and item reports active, so it depends on Spawn
        // activating its object.
        while (spawnCount < plants.Length + items.Length)
        {
            spawnCount = 0;
            // Unscaled time keeps the circle growing at 20 units per second whatever timeScale is,
            // so after 0.5 s it covers 10 units.
            plantSpawnRadius += 20f * Time.unscaledDeltaTime;
            float spawnSqrDist = plantSpawnRadius * plantSpawnRadius;
            var playerPosition = GameManager.Instance.player.transform.position;
            foreach (var plant in plants)
            {
                if (plant.gameObject.activeSelf)
                {
                    spawnCount++;
                }
                else if ((plant.transform.position - playerPosition).sqrMagnitude <= spawnSqrDist)
                {
                    plant.Spawn();
                }
            }
            foreach (var item in items)
            {
                if (item.gameObject.activeSelf)
                {
                    spawnCount++;
                }
                else if ((item.transform.position - playerPosition).sqrMagnitude <= spawnSqrDist)
                {
                    item.Spawn();
                }
            }
            yield return null;
        }

        // add extra delay to check for flower appearance
        yield return StartCoroutine(CoroutineScheduler.WaitForRealSeconds(1.0f));

        Messenger.Broadcast("RemoveCameraTarget", transform);
    }

    public void Serialize(ref List<byte[]> data)
    {
        var ss = new SerializeStorage();
        if (grassland)
        {
            // Entries fill in grid order only for running cells, so the array length relies on
            // areaCount equaling the running count.
            ss.grasslandAreas = new MathHelper.Point[areaCount];
            int j = 0;
            foreach (MathHelper.Point key in grasslandMap.Keys)
            {
                if (grasslandMap[key].lifeTime.running)
                {
                    ss.grasslandAreas[j] = key;
                    j++;
                }
            }
        }
        SaveManager.Instance.SerializeIntoArray(ss, ref data);
    }

    /// <summary>
    /// Replays saved cells through AddFlowers, so areaCount and onGrasslandFilled update as in
    /// play; saved cells missing from the map come back null and are skipped.
    /// </summary>
    public void Deserialize(ref List<byte[]> data, ref int index)
    {
        var ss = SaveManager.Instance.DeserializeFromArray<SerializeStorage>(ref data, ref index);
        if (ss != null)
        {
            if (grassland && ss.grasslandAreas != null)
            {
                for (int i = 0; i < ss.grasslandAreas.Length; i++)
                {
                    var gla = AddFlowers(ss.grasslandAreas[i]);
                    if (gla != null)
                    {
                        // prevent animation playing for loaded world
                        gla.height = 1f;
                        // An elapsed time of 1 passes UpdateGrassland's 0.5 s gate at once, so the
                        // call below paints full alpha now instead of waiting for the staggered
                        // Update.
                        gla.lifeTime.elapsed = 1f;
                    }
                }
                UpdateGrassland();
                if (!GameManager.Instance.isLoadedLevelAdditive)
                {
                    // Height is already 1, so SpawnBubbles' full-height test passes and bubbles
                    // appear right away; additively loaded levels get none.
                    SpawnBubbles(6);
                }
                // world achievement
                if (areaCount >= grasslandCount)
                {
                    // Activating plants and items directly skips the reveal coroutine, and the
                    // flag keeps CheckWorldAchievement from starting it.
                    worldAchievement = true;
                    foreach (var plant in plants)
                    {
                        plant.gameObject.SetActive(true);
                    }
                    foreach (var item in items)
                    {
                        item.gameObject.SetActive(true);
                    }
                }
            }
        }
    }
}
