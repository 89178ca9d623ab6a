/*
 * Root save container holding a version number and the list of saved entries; OnBeforeSerialize
 * stamps version 1 before writing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
public class SaveData
{
	public	int							version;
	public	List<SaveEntry>				saveEntries = new List<SaveEntry>();

	public void OnAfterDeserialize()
	{

	}

	public void OnBeforeSerialize()
	{
		version = 1;
	}
}
