// Stand-in for the runtime level editor's base: the inspector panel of one component.
using UnityEngine;

namespace RuntimeEditor
{
	public class ed_ComponentEditor : MonoBehaviour
	{
	}
}
