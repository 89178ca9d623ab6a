/*
 * Dictionary from a string key to a list of SaveEntry, built on SerializableDictionary with no
 * added members.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]  
public class SaveEntries : SerializableDictionary<string, List<SaveEntry>>
{

}
