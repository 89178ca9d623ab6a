/*
 * Copies a runtime editor transform onto a Unity Transform, setting position in world space but
 * rotation and scale locally.
 */
using UnityEngine;

public static class ed_TransformExtension
{
    public static void SetTRS(this Transform transform, RuntimeEditor.ed_Transform edTransform)
    {
        transform.position = edTransform.position;
        transform.localRotation = edTransform.rotation;
        transform.localScale = edTransform.scale;
    }
}
