/*
 * Adds a component to a GameObject from a serialized description. It first checks the described
 * type is a Component, logging an error and returning null if not. It then applies the stored
 * properties to the new component.
 */
using UnityEngine;

public static class ed_ComponentExtension
{
    public static Component AddComponent(this GameObject go, RuntimeEditor.Serialization.ed_ISerializable component)
    {
        if(!typeof(Component).IsAssignableFrom(component.type))
        {
            Debug.LogError(component.type + " does not inherit UnityEngine.Component!");
            return null;
        }

        Component c = go.AddComponent(component.type);
        component.ApplyProperties(c);
        
        return c;
    }
}
