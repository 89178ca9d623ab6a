using System.Collections.Generic;

namespace RuntimeEditor.Serialization
{
	/// <summary>
	/// ApplyDictionaryValues reads back the keys that PopulateSerializableDictionary writes.
	/// </summary>
	public interface ed_ISerializableComponent
	{
		/**< Populate the values dictionary on 'entry'. */
		Dictionary<string, object> PopulateSerializableDictionary();

		/**< Apply the deserialized entry values to our playmode values. */
		void ApplyDictionaryValues( Dictionary<string, object> values );
	}
}
