/*
 * Saves a GameObject's state as an ordered list of byte arrays under the guid of its
 * ObjectUniqueID. An optional transform and active-state block comes first, then each
 * IGameSerializable component's data in GetComponents order. RestoreGameObject reads the same list
 * in that order through one shared index. Components and flags must therefore match those at store
 * time, or each reader gets another's block.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

[Serializable]
public class SaveEntry 
{
	[Serializable]
	private class SerializeStorage
	{
		public bool				active;
		public SerializableVector3 		position;
		public SerializableVector3		localScale;
		public SerializableQuaternion	rotation;
	}

	public	string			guid;
	public List<byte[]>		scriptData = new List<byte[]>();
	
	public  SaveEntry(GameObject obj)
	{
		StoreGameobject(obj);
	}

	public void	StoreGameobject(GameObject obj)
	{
		// Clearing makes a repeated store replace the data rather than append to it.
		scriptData.Clear();

		ObjectUniqueID	IDScript = obj.GetComponent<ObjectUniqueID>();
		if(IDScript != null)
		{
			guid = IDScript.guid.ToString();
			if(IDScript.serializableFlags != ObjectUniqueID.SerializableFlags.None)
			{
				// All four values are written whenever any flag is set; restore applies only the
				// parts whose flags are set.
				SerializeStorage	storage 	= 	new SerializeStorage();
				storage.position				=	obj.transform.position;
				storage.localScale				=	obj.transform.localScale;
				storage.rotation				=	obj.transform.rotation;
				storage.active					=	obj.activeSelf;
				SaveManager.Instance.SerializeIntoArray(storage,ref scriptData);
			}
		}

		IGameSerializable[] scripts = obj.GetComponents<IGameSerializable>();
		if(scripts != null)
		{
			foreach(IGameSerializable script in scripts)
			{
				script.Serialize(ref scriptData);
			}
		}
	}

	public void RestoreGameObject(GameObject obj)
	{
		// Shared index advanced by every read, so each component continues where the previous one
		// stopped.
		int index = 0;

		ObjectUniqueID	IDScript = obj.GetComponent<ObjectUniqueID>();
		// Reads the block only under the same condition that wrote it, keeping the index aligned.
		if(IDScript != null && IDScript.serializableFlags != ObjectUniqueID.SerializableFlags.None)
		{
			SerializeStorage	storage;
			if((storage = SaveManager.Instance.DeserializeFromArray<SerializeStorage>(ref scriptData,ref index)) != null)
			{
				if((IDScript.serializableFlags & ObjectUniqueID.SerializableFlags.Transform)  ==
				   ObjectUniqueID.SerializableFlags.Transform)
				{
					obj.transform.position 			= 	storage.position;
					obj.transform.localScale		= 	storage.localScale;
					obj.transform.rotation			= 	storage.rotation;
				}
				if((IDScript.serializableFlags & ObjectUniqueID.SerializableFlags.ActiveSelf) ==
				   ObjectUniqueID.SerializableFlags.ActiveSelf)
				{
					obj.SetActive(storage.active);
				}

			}
		}

		IGameSerializable[] scripts = obj.GetComponents<IGameSerializable>();
		if(scripts != null)
		{
			foreach(IGameSerializable script in scripts)
			{
				script.Deserialize(ref scriptData,ref index);
			}
		}
	}
}
