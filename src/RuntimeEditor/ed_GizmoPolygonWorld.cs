/*
 * Gizmo for PolygonWorld objects that shows the built-in camera icon and overrides
 * OnComponentModified with an empty body.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace RuntimeEditor
{
    [ed_Gizmo(typeof(PolygonWorld))]
    public class ed_GizmoPolygonWorld : ed_Gizmo
    {
        private void Start()
        {
            icon = ed_BuiltinResource.GetMaterial("Gizmos/Camera");
        }

        public override void OnComponentModified()
        {
        }
    }
}
