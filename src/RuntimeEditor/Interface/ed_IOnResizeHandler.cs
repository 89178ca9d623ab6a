/*
 * Implemented by objects that need a parameterless callback when a resize occurs.
 */
namespace RuntimeEditor.Interface
{
	public interface ed_IOnResizeHandler
	{
		void OnResize();
	}
}
