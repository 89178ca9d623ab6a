/*
 * Lets the user reshape the polygons of a PolygonWorld through point dummies. Enabling creates or
 * reuses one point dummy per polygon point, adds a midpoint "add" dummy under each, and draws each
 * polygon with a line renderer. Updates copy dummy positions back into the point lists. Selecting
 * an add dummy inserts a point and deleting dummies removes points; both register undo entries,
 * and the undo hooks reinsert or remove points from stored index triples. subObjectDummies stays
 * in polygon-then-point order, matching polygonDatas, and UpdatePolygonMesh and RemovePolygonPoint
 * depend on that order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RuntimeEditor.Serialization;

namespace RuntimeEditor
{
    [ed_SubObject(typeof(PolygonWorld))]
    public class ed_SubObjectPolygonWorld : ed_SubObject
    {
        PolygonWorld polygonWorld;
        ed_LineMeshRenderer lineMeshRenderer;

        /// <summary>
        /// Links one point dummy to the polygon and point it edits; dummyAdd is the handle on the
        /// edge from this point to the next, wrapping round to the first point.
        /// </summary>
        class ed_SubObjectDummyData
        {
            public int polygonIndex;
            public int pointIndex;
            public GameObject dummy;
            public GameObject dummyAdd;
        }

        /// <summary>
        /// One entry per polygon point, ordered by polygon then point, so a flat walk over
        /// polygonDatas lines up with list positions; entries survive disable so they can be
        /// reused.
        /// </summary>
        List<ed_SubObjectDummyData> subObjectDummies;

        void Start()
        {
            polygonWorld = GetComponent<PolygonWorld>();
        }

        public override void OnEnableSubObject()
        {
            // Kept across enable cycles so point dummies that were deactivated can be reused by
            // index instead of instantiated again.
            if (subObjectDummies == null)
                subObjectDummies = new List<ed_SubObjectDummyData>();

            var subObjectWorlEditor = ed_EditorManager.GetEditor<ed_SubObjectWorldEditor>();
            GameObject dummyPrefab = subObjectWorlEditor.polygonPointDummy;
            GameObject dummyAddPrefab = subObjectWorlEditor.polygonAddPointDummy;

            lineMeshRenderer = GetComponent<ed_LineMeshRenderer>();
            if (lineMeshRenderer == null)
            {
                lineMeshRenderer = gameObject.AddComponent<ed_LineMeshRenderer>();
            }
            lineMeshRenderer.SetMaterial(ed_BuiltinResource.GetMaterial("Material/UnlitVertexColor"));

            // Flat index into subObjectDummies, advanced once per point across all polygons.
            int dummyIndex = 0;
            for (int i = 0; i < polygonWorld.polygonDatas.Count; ++i)
            {
                var polygon = polygonWorld.polygonDatas[i];
                var points = polygon.points;

                for (int j = 0; j < points.Count; ++j)
                {
                    Vector3 worldPosPoint = transform.TransformPoint(points[j]);
                    // Midpoint of the edge to the next point; the modulo closes the loop, e.g.
                    // with 4 points j=3 pairs with point 0, and a lone point pairs with itself.
                    Vector3 worldPosAdd = transform.TransformPoint(0.5f * ( points[j] + points[( j + 1 ) % points.Count] ));
                    ed_SubObjectDummyData dummyData;

                    // Reuse the entry from an earlier enable: reposition and reactivate its dummy,
                    // or instantiate a new one if that dummy was destroyed.
                    if (dummyIndex < subObjectDummies.Count)
                    {
                        dummyData = subObjectDummies[dummyIndex];
                        if (dummyData.dummy != null)
                        {
                            dummyData.dummy.transform.position = worldPosPoint;
                            dummyData.dummy.SetActive(true);
                        }
                        else
                            dummyData.dummy = ed_Scene.Instantiate(dummyPrefab, worldPosPoint, Quaternion.identity);
                    }
                    else
                    {
                        dummyData = new ed_SubObjectDummyData();
                        dummyData.dummy = ed_Scene.Instantiate(dummyPrefab, worldPosPoint, Quaternion.identity);
                        subObjectDummies.Add(dummyData);
                    }
                    dummyData.polygonIndex = i;
                    dummyData.pointIndex = j;
                    dummyData.dummy.transform.parent = transform;
                    // The add dummy is always new, because OnDisableSubObject destroys it while
                    // keeping the point dummy.
                    dummyData.dummyAdd = ed_Scene.Instantiate(dummyAddPrefab, worldPosAdd, Quaternion.identity);
                    dummyData.dummyAdd.transform.parent = dummyData.dummy.transform;
                    dummyIndex++;
                    

                }
                // One polyline per polygon, added after all its dummies are placed.
                lineMeshRenderer.AddPolyLine(points);
            }
        }

        public override void OnDisableSubObject()
        {
            // Passes the edited polygonDatas to ed_ComponentDiff.AddDiff and rebuilds the world
            // before the handles are hidden.
            ed_ComponentDiff.AddDiff(polygonWorld, "polygonDatas", polygonWorld.polygonDatas);
            polygonWorld.UpdateWorld();

            // Add dummies are destroyed, but point dummies are only deactivated so the next enable
            // can reuse them.
            foreach (var dummyData in subObjectDummies)
            {
                Destroy(dummyData.dummyAdd);
                dummyData.dummy.SetActive(false);
            }

            // The line renderer exists only while editing; OnEnableSubObject adds it again.
            Destroy(lineMeshRenderer);
            lineMeshRenderer = null;
        }

        public override void OnUpdateSubObject()
        {
            lineMeshRenderer.ClearLine();
            // Copies each point dummy's local position into its point; points are Vector2, so the
            // local z is dropped.
            for (int i = 0; i < subObjectDummies.Count; i++)
            {
                var subObjectDummy = subObjectDummies[i];
                var points = polygonWorld.polygonDatas[subObjectDummy.polygonIndex].points;

                points[subObjectDummy.pointIndex] = subObjectDummy.dummy.transform.localPosition;
            }

            UpdatePolygonMesh();
        }

        /// <summary>
        /// Clicking an add dummy inserts a point after its owner's point, e.g. the add dummy of
        /// entry i holding polygon 1, point 2 gives dummy index i+1, polygon 1, point 3; objects
        /// that are not add dummies are ignored.
        /// </summary>
        public override void OnSelectSubObject( GameObject go )
        {
            for (int i = 0; i < subObjectDummies.Count; ++i)
            {
                var dummyData = subObjectDummies[i];
                if (go == dummyData.dummyAdd)
                {
                    var subObjectWorlEditor = ed_EditorManager.GetEditor<ed_SubObjectWorldEditor>();
                    var newDummy = ed_Scene.Instantiate(subObjectWorlEditor.polygonPointDummy, go.transform.position, Quaternion.identity);
                    newDummy.transform.parent = transform;
                    int dummyIndex = i + 1;
                    int polygonIndex = dummyData.polygonIndex;
                    int pointIndex = dummyData.pointIndex + 1;
                    // Stored as [dummyIndex, polygonIndex, pointIndex], the layout
                    // OnUndoInstantiateApply reads.
                    var subObjectData = new List<int> {
                        dummyIndex, polygonIndex, pointIndex
                    };
                    // The undo entries are registered before AddPolygonPoint changes the lists.
                    Undo.RegisterStates(
                        new List<IUndo>{
                            new UndoSelection(),
                            new UndoSubObjectInstantiate(this, newDummy, subObjectData)
                        }, "Create new object");
                    AddPolygonPoint(newDummy, dummyIndex, polygonIndex, pointIndex);
                    // The new point dummy replaces the add dummy as the selection.
                    ed_Selection.SetSelection(newDummy);
                    break;
                }
            }
        }

        /// <summary>
        /// For each deleted object this records one triple of indices and removes its point at
        /// once, so later triples reflect indices already shifted by earlier removals; objects that
        /// are not point dummies get -1s, keeping one triple per object for OnUndoDeleteApply.
        /// </summary>
        public override void OnDeleteSubObject( IEnumerable<GameObject> deleted )
        {
            var subObjectData = new List<int>();
            foreach (var go in deleted)
            {
                int dummyIndex = -1;
                int polygonIndex = -1;
                int pointIndex = -1;
                for (int i = 0; i < subObjectDummies.Count; ++i)
                {
                    var dummyData = subObjectDummies[i];

                    if (go == dummyData.dummy)
                    {
                        dummyIndex = i;
                        polygonIndex = dummyData.polygonIndex;
                        pointIndex = dummyData.pointIndex;
                        RemovePolygonPoint(dummyIndex);
                        // Setting i past the end ends the scan after the first match, since the
                        // list has just shrunk.
                        i = subObjectDummies.Count;
                    }
                }
                subObjectData.Add(dummyIndex);
                subObjectData.Add(polygonIndex);
                subObjectData.Add(pointIndex);
            }

            Undo.RegisterStates(new IUndo[]{
                new UndoSubObjectDelete( this, deleted, subObjectData ),
                new UndoSelection()
                }, "Delete Selection");

            UpdatePolygonMesh();
        }

        /// <summary>
        /// Branches on whether go is active: if it is active, the point is reinserted from the
        /// stored triple; if not, the entry at dummyIndex is removed.
        /// </summary>
        public override void OnUndoInstantiateApply( GameObject go, object subObjectValues )
        {
            var subObjectData = subObjectValues as List<int>;
            int dummyIndex = subObjectData[0];
            int polygonIndex = subObjectData[1];
            int pointIndex = subObjectData[2];
            if (go.activeSelf)
                AddPolygonPoint(go, dummyIndex, polygonIndex, pointIndex);
            else
                RemovePolygonPoint(dummyIndex);
            UpdatePolygonMesh();
        }

        public override void OnUndoDeleteApply( IEnumerable<GameObject> deleted, object subObjectValues )
        {
            var subObjectData = subObjectValues as List<int>;
            var objects = new List<GameObject>(deleted);
            // The first object's active state alone decides the direction for the whole batch.
            if (objects[0].activeSelf)
            {
                // Reinserts in reverse because each triple was captured after earlier removals;
                // e.g. deleting old entries 2 and 4 records 2 then 3, and inserting at 3 and then
                // at 2 restores both in their original places.
                for (int i = objects.Count - 1; i >= 0; --i)
                {
                    int dummyIndex = subObjectData[3*i];
                    int polygonIndex = subObjectData[3*i+1];
                    int pointIndex = subObjectData[3*i+2];
                    // -1 marks objects that were not point dummies.
                    if (dummyIndex != -1)
                        AddPolygonPoint(objects[i], dummyIndex, polygonIndex, pointIndex);
                }
            }
            else
            {
                // Removals are replayed in the original order, which matches the indices as they
                // were captured.
                for (int i = 0; i < subObjectData.Count; i += 3)
                {
                    int dummyIndex = subObjectData[i];
                    int polygonIndex = subObjectData[i + 1];
                    int pointIndex = subObjectData[i + 2];
                    if (dummyIndex != -1)
                        RemovePolygonPoint(dummyIndex);
                }
            }

            UpdatePolygonMesh();
        }

        /// <summary>
        /// Inserts the point, shifts later entries of the same polygon up by one, then inserts a
        /// new entry at dummyIndex; e.g. inserting point 2 at entry 6 while entries 6 and 7 hold
        /// points 2 and 3 turns those into 3 and 4. A negative pointIndex is clamped to 0.
        /// </summary>
        private void AddPolygonPoint( GameObject go, int dummyIndex, int polygonIndex, int pointIndex )
        {
            if (pointIndex < 0)
                pointIndex = 0;

            List<Vector2> points = polygonWorld.polygonDatas[polygonIndex].points;
            // The dummy's local position converts to Vector2, so its z is dropped.
            points.Insert(pointIndex, go.transform.localPosition);

            for (int i = dummyIndex; i < subObjectDummies.Count; ++i)
            {
                if (subObjectDummies[i].polygonIndex == polygonIndex &&
                    subObjectDummies[i].pointIndex >= pointIndex)
                {
                    subObjectDummies[i].pointIndex++;
                }
            }

            var subObjectWorlEditor = ed_EditorManager.GetEditor<ed_SubObjectWorldEditor>();
            GameObject dummyAddPrefab = subObjectWorlEditor.polygonAddPointDummy;

            // Snapping the dummy to the stored point puts it on the object's local z = 0 plane.
            Vector3 worldPosPoint = transform.TransformPoint(points[pointIndex]);
            Vector3 worldPosAdd = transform.TransformPoint(0.5f * ( points[pointIndex] + points[( pointIndex + 1 ) % points.Count] ));
            ed_SubObjectDummyData dummyData = new ed_SubObjectDummyData();
            dummyData.polygonIndex = polygonIndex;
            dummyData.pointIndex = pointIndex;
            dummyData.dummy = go;
            go.transform.position = worldPosPoint;
            dummyData.dummy.transform.parent = transform;
            dummyData.dummyAdd = ed_Scene.Instantiate(dummyAddPrefab, worldPosAdd, Quaternion.identity);
            dummyData.dummyAdd.transform.parent = dummyData.dummy.transform;

            subObjectDummies.Insert(dummyIndex, dummyData);
        }

        /// <summary>
        /// Removes the entry's point and decrements pointIndex on the entries after it; the scan
        /// stops at the first entry of another polygon, which relies on the polygon-then-point
        /// order. E.g. removing point 1 of a 4-point polygon turns points 2 and 3 into 1 and 2. It
        /// then destroys the add dummy and drops the entry, but leaves the point dummy itself in
        /// place.
        /// </summary>
        private void RemovePolygonPoint( int index )
        {
            var dummyData = subObjectDummies[index];
            List<Vector2> points = polygonWorld.polygonDatas[dummyData.polygonIndex].points;
            points.RemoveAt(dummyData.pointIndex);
            for (int i = index + 1; i < subObjectDummies.Count; ++i)
            {
                if (subObjectDummies[i].polygonIndex != dummyData.polygonIndex)
                    break;
                subObjectDummies[i].pointIndex--;
            }

            Destroy(dummyData.dummyAdd);
            subObjectDummies.RemoveAt(index);
        }

        /// <summary>
        /// Redraws every polyline and moves each add dummy to its edge midpoint by walking
        /// polygonDatas with a flat index, so subObjectDummies must hold exactly one entry per
        /// point in that order; then PolygonWorld rebuilds its polygon and mesh.
        /// </summary>
        void UpdatePolygonMesh()
        {
            lineMeshRenderer.ClearLine();
            int dummyIndex = 0;
            for (int i = 0; i < polygonWorld.polygonDatas.Count; ++i)
            {
                var polygon = polygonWorld.polygonDatas[i];
                var points = polygon.points;

                for (int j = 0; j < points.Count; ++j)
                {
                    Vector3 worldPosAdd = transform.TransformPoint(0.5f * (points[j] + points[(j+1)%points.Count]));
                    ed_SubObjectDummyData dummyData = subObjectDummies[dummyIndex];
                    dummyData.dummyAdd.transform.position = worldPosAdd;
                    dummyIndex++;
                }
                lineMeshRenderer.AddPolyLine(points);
            }

            polygonWorld.UpdatePolygon();
            polygonWorld.UpdatePolygonMesh();
        }
    }
}
