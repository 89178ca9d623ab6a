// Stand-in for the runtime level editor's base: an object's metadata (its id, its changed members).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RuntimeEditor
{
	[Serializable]
	public class ed_MetaData
	{
		public string fileId;
		public ed_ComponentDiff componentDiff = new ed_ComponentDiff();

		// Where the object came from is not kept: nothing reads it.
		public void SetAssetBundleData(string bundleName, string assetPath)
		{
		}
	}

	// The members changed in the editor, per component, kept with the object's metadata for saving.
	[Serializable]
	public class ed_ComponentDiff
	{
		public Dictionary<Component, Dictionary<string, object>> modifiedValues = new Dictionary<Component, Dictionary<string, object>>();

		public static void AddDiff(Component component, string member, object value)
		{
			ed_MetaDataComponent meta = component.GetComponent<ed_MetaDataComponent>();
			if (meta == null)
				meta = component.gameObject.AddComponent<ed_MetaDataComponent>();
			meta.metadata.componentDiff.Add(component, member, value);

			foreach (ed_Gizmo gizmo in component.GetComponents<ed_Gizmo>())
				gizmo.OnComponentModified();
		}

		public void Add(Component component, string member, object value)
		{
			Dictionary<string, object> values;
			if (!modifiedValues.TryGetValue(component, out values))
				modifiedValues.Add(component, values = new Dictionary<string, object>());
			values[member] = value;
		}
	}
}
