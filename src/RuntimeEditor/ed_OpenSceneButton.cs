/*
 * Toolbar button that loads the level named in its scene field, which the tooltip also shows.
 */
using UnityEngine;

namespace RuntimeEditor
{
	public class ed_OpenSceneButton : ed_ToolbarButton
	{
		public override string tooltip
		{
			get { return "Open " + scene; }
		}

		public string scene;

		public void OpenScene()
		{
			Application.LoadLevel(scene);
		}
	}
}
