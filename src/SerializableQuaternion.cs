/*
 * Plain float struct mirroring Quaternion's x, y, z and w so rotations can be serialized. Implicit
 * conversions copy the four components both ways without normalizing, and ToString prints them in
 * brackets.
 */
using System;
using UnityEngine;

[Serializable]
public struct SerializableQuaternion
{
	public float x;
	public float y;
	public float z;
	public float w;
	
	public SerializableQuaternion(float rX, float rY, float rZ, float rW)
	{
		x = rX;
		y = rY;
		z = rZ;
		w = rW;
	}
	
	public override string ToString()
	{
		return String.Format("[{0}, {1}, {2}, {3}]", x, y, z, w);
	}
	
	public static implicit operator Quaternion(SerializableQuaternion rValue)
	{
		return new Quaternion(rValue.x, rValue.y, rValue.z, rValue.w);
	}
	
	public static implicit operator SerializableQuaternion(Quaternion rValue)
	{
		return new SerializableQuaternion(rValue.x, rValue.y, rValue.z, rValue.w);
	}
}
