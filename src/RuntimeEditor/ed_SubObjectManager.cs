/*
 * Attaches the matching sub-object component to scene objects. A lookup from edited component type
 * to sub-object type is built lazily on first use from the ed_SubObjectAttribute on each built-in
 * sub-object class. After Awake registers with ed_Scene, every instantiated object, and every
 * scene child on level load, has its existing sub-objects destroyed and at most one new one added,
 * for the first component in its hierarchy that has a match.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reflection;

namespace RuntimeEditor
{
    [Serializable]
    public class ed_SubObjectManager : ed_MonoBehaviourSingleton<ed_SubObjectManager>
    {
        private static readonly Type[] BuiltinSubObjects = new Type[] {
            typeof(ed_SubObjectPolygonWorld),
        };

        static Dictionary<Type, Type> subObjectLookup = null;
        static void RebuildSubObjectLookup()
        {
            subObjectLookup = new Dictionary<Type, Type>();

            // Built-In
            foreach (var subObjectType in BuiltinSubObjects)
            {
                // Add throws if two built-in classes name the same edited type, and only exact
                // types become keys, so a subclass of PolygonWorld finds no entry.
                var attribute = subObjectType.GetCustomAttributes(true).FirstOrDefault(x => (x as ed_SubObjectAttribute) != null) as ed_SubObjectAttribute;
                if (attribute != null)
                    subObjectLookup.Add(attribute.type, subObjectType);
            }
        }

        protected override void Awake()
        {
            base.Awake();

            ed_Scene.AddOnObjectInstantiatedListener(OnObjectInstantiated);
            ed_Scene.AddOnLevelLoadedListener(OnLevelLoaded);
        }

        void OnObjectInstantiated( GameObject go )
        {
            AssociateSubObjects(go);
        }

        void OnLevelLoaded()
        {
            foreach (var go in ed_Scene.Children())
                AssociateSubObjects(go);
        }

        ed_SubObject AssociateSubObjects( GameObject go )
        {
            foreach (var so in go.GetComponents<ed_SubObject>())
                Destroy(so);

            foreach (var component in go.GetComponentsInChildren<Component>())
            {
                if (component == null) continue;
                var subObjectType = FindSubObjectForType(component.GetType());
                if (subObjectType != null)
                    return go.AddComponent(subObjectType) as ed_SubObject;
            }

            return null;
        }

        public static Type FindSubObjectForType( Type type )
        {
            if (subObjectLookup == null)
                RebuildSubObjectLookup();
            Type retval = null;
            // TryGetValue leaves retval null when the type has no entry.
            subObjectLookup.TryGetValue(type, out retval);
            return retval;
        }
    }
}
