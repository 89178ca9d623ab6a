/*
 * Gizmo for objects carrying ed_SubObjectDummy that copies that component's icon and scale when it
 * is present, and otherwise uses the built-in dummy material.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace RuntimeEditor
{
    [ed_Gizmo(typeof(ed_SubObjectDummy))]
    public class ed_GizmoDummy : ed_Gizmo
    {
        private void Start()
        {
            ed_SubObjectDummy dummy = GetComponent<ed_SubObjectDummy>();
            if (dummy != null)
            {
                icon = dummy.icon;
                scale = dummy.scale;
            }
            else
                icon = ed_BuiltinResource.GetMaterial("Gizmos/Dummy");
        }
    }
}
