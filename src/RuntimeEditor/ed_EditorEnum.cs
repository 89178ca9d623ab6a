/*
 * Declares the editor's enumerations for transform tools, element selection, edit levels, camera
 * navigation, culling, asset sources, path kinds and handle movement.
 */
using System;

namespace RuntimeEditor
{
	public enum Tool
	{
		None,
		Position,
		Rotate,
		Scale,
		View,
	}

	public enum ElementMode
	{
		Vertex,
		Edge,
		Face
	}

	public enum EditLevel
	{
		Object,
		Element,
		View
	}

	public enum ViewTool
	{
		None,
		Orbit,
		Pan,
		Dolly,
		Look
	}

	public enum Culling
	{
		Back 	= 1,
		Front 	= 2,
		FrontBack = 4
	}
	
	public enum AssetType
	{
		Resource,
		Bundle,
		Instance
	}

	public enum PathType
	{
		Null,
		File,
		Directory
	}

	/// <summary>
	/// Marked as flags so axes combine bitwise, for example X | Z gives 5, while None (zero) means
	/// no axis.
	/// </summary>
	[Flags]
	internal enum Axis
	{
		None 	= 0,
		X 		= 1,
		Y 		= 2,
		Z 		= 4
	}

	internal enum HandleMovement
	{
		Up,
		Right,
		Forward,
		Plane
	}
}
