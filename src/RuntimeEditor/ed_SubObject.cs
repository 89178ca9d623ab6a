/*
 * Abstract base for per-object editing helpers. CanEditType reads the ed_SubObjectAttribute on the
 * concrete class, and the virtual hooks, all empty here, let subclasses react to enabling,
 * disabling, updates, selection, deletion and undo.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using RuntimeEditor.Serialization;
using System.Reflection;

namespace RuntimeEditor
{
    [ed_EditorComponent]
    [ed_JsonIgnore]
    public abstract class ed_SubObject : MonoBehaviour
    {
        public bool CanEditType(Type t)
        {
            // GetType() is the concrete subclass, and the attribute is inherited, so a subclass
            // without its own attribute uses its base's; with no attribute at all the result is
            // false.
            var attribute = GetType().GetCustomAttributes(true).FirstOrDefault(x => x is ed_SubObjectAttribute) as ed_SubObjectAttribute;
            if (attribute != null)
                return attribute.CanEditType(t);
            return false;
        }

        public virtual void OnEnableSubObject() { }

        public virtual void OnDisableSubObject() { }

        public virtual void OnUpdateSubObject() { }

        public virtual void OnSelectSubObject( GameObject go ) { }

        public virtual void OnDeleteSubObject( IEnumerable<GameObject> deleted ) { }

        public virtual void OnUndoInstantiateApply( GameObject go, object subObjectValues ) { }

        public virtual void OnUndoDeleteApply( IEnumerable<GameObject> deleted, object subObjectValues ) { }
    }
}
