/*
 * One-per-object component wrapping an ed_MetaData instance; it passes asset bundle data on to it
 * and reads back its fileId.
 */
using UnityEngine;
using RuntimeEditor.Serialization;

namespace RuntimeEditor
{
    [ed_JsonIgnore]
	[DisallowMultipleComponent]
	public class ed_MetaDataComponent : MonoBehaviour {
		public ed_MetaData metadata = new ed_MetaData();
		
		public void SetAssetBundleData(string bundleName, string assetPath)
		{
			metadata.SetAssetBundleData(bundleName, assetPath);
		}

		/// <summary>
		/// Returns false without touching the metadata.
		/// </summary>
		public bool UpdateFileId()
        {
            return false;
        }

		public string GetFileId()
		{
			return metadata.fileId;
		}
	}
}
