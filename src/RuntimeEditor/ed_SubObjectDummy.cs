/*
 * Holds a dummy's icon, gizmo scale and two selection flags; Start does nothing.
 */
using UnityEngine;

namespace RuntimeEditor
{
    public class ed_SubObjectDummy : MonoBehaviour
    {
        public Material icon;
        public Vector3 scale = Vector3.one;
        public bool canSelect = true;
        public bool canDragSelect = true;

        private void Start()
        {

        }
    }
}
