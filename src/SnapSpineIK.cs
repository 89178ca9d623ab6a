/*
 * Serializable data pairing a collider and transform with an offset and a spine index, for editing
 * in the inspector.
 */
using UnityEngine;
using System;

[Serializable]
public class SnapSpineIK
{
    public Vector3 offset;
    public Collider2D collider;
    public Transform transform;
    public int spineIndex;
}
