/*
 * Toolbar button whose action calls Clear on the ed_Scene singleton instance.
 */
using UnityEngine;

namespace RuntimeEditor
{
	public class ed_NewSceneButton : ed_ToolbarButton
	{
		public override string tooltip
		{
			get { return "Discard changes and open new scene"; }
		}

		public void OpenNewScene()
		{
			ed_MonoBehaviourSingleton<ed_Scene>.instance.Clear();
		}
	}
}
