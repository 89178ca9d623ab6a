using UnityEngine;
using System.Collections;

/// <summary>
/// Bookkeeping for one coroutine, chained to others through listPrevious and listNext; the wait
/// fields start at -1 or null.
/// </summary>
public class CoroutineNode
{
	public CoroutineNode listPrevious=null;		// all paused coroutines are linked in a list
	public CoroutineNode listNext=null;

	public IEnumerator fiber;						// IEnumerator itself
	public bool finished=false;					// true when the coroutine has finished
	public CoroutineNode waitForCoroutine=null;
	public int waitForFrame = -1;					// Wait for N frames
	public float waitForTime = -1;
	public bool stopped = false;					// true if the coroutine was stopped

	public CoroutineNode(IEnumerator _fiber) {
		fiber = _fiber;
	}
}
