using System.Collections.Generic;

namespace __Core__
{
	/// <summary>
	/// Components saved by SaveEntry; each appends its blobs and reads them back at the shared index.
	/// </summary>
	public interface IGameSerializable
	{
		void Serialize(ref List<byte[]> data);
		void Deserialize(ref List<byte[]> data, ref int index);
	}
}
