// Stand-in for the runtime level editor's base: a transform's values (world position, local rotation and scale).
using UnityEngine;

namespace RuntimeEditor
{
	public class ed_Transform
	{
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 scale;

		public ed_Transform(Transform t)
		{
			position = t.position;
			rotation = t.localRotation;
			scale = t.localScale;
		}
	}
}
