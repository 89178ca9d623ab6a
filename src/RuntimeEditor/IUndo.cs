using System.Collections;

namespace RuntimeEditor
{
	/**
	 *	\brief Records and restores object state for undo/redo.
	 */
	public interface IUndo
	{
		/**
		 *	Should populate and return a hashtable of object state.
		 */
		Hashtable RecordState();
		
		/**
		 *	Should set all properties based on key names in values.
		 */
		void ApplyState(Hashtable values);
	
		/**
		 *	Called when an undo begins, indicating the editor is about to go out of scope for a period.
		 */
		void OnExitScope();
	}
}
