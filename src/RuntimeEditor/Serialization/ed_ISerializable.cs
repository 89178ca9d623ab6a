using UnityEngine;
using System;
using System.Collections.Generic;

namespace RuntimeEditor.Serialization
{
	/// <summary>
	/// ApplyProperties receives an untyped object, so implementations cast it to their component
	/// type.
	/// </summary>
	public interface ed_ISerializable
	{
		/**< The type of the component to serialize */
		Type type {get; set;}

		/**< Populate your component's best effort to default values so the editor has something to show. */
		Dictionary<string, object> PopulateSerializableDictionary();
		
		/**< Apply the deserialized properties onto your component. */
		void ApplyProperties(object obj);
	}
}
