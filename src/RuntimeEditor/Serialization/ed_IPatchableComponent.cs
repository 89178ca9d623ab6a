/*
 * Lets a component apply a patch to itself through one method taking no arguments.
 */
namespace RuntimeEditor.Serialization
{
	public interface ed_IPatchableComponent
	{
		void ApplyPatch();
	}
}
