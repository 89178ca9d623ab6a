/*
 * LineMeshRenderer subclass tagged as an editor component and with ed_JsonIgnore.
 */
using RuntimeEditor.Serialization;

namespace RuntimeEditor
{
	[ed_EditorComponent, ed_JsonIgnore]
	public class ed_LineMeshRenderer :LineMeshRenderer {

    }
}
