/*
 * Keeps reusable MonoBehaviour instances on a stack. The constructor fills it through the creation
 * delegate. Get pops an instance, or creates one when the stack is empty and creation is allowed,
 * then runs the activation delegate on it. Store pushes an instance back. SerializablePool holds
 * the prefab and initial size that a subclass uses to build its pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool<T> where T : MonoBehaviour
{
	public delegate T CreateObjectDelegate();
	public delegate void ActivateObjectDelegate(T obj);

	private Stack<T> objectStack = null;
	public CreateObjectDelegate creationMethod = null;
	public ActivateObjectDelegate activateMethod = null;

	public ObjectPool(int initialSize, CreateObjectDelegate creationMethod, ActivateObjectDelegate activateMethod)
	{
		objectStack = new Stack<T>(initialSize);
		this.creationMethod = creationMethod;
		this.activateMethod = activateMethod;

		for (var i = 0; i < initialSize; i++)
		{
			var t = creationMethod();
			Store(t);
		}
	}

	public T Get(bool create)
	{
		T t = null;

		// With an empty stack and create false, nothing is activated and null is returned.
		if (objectStack.Count == 0)
		{
			if (create)
			{
				t = creationMethod();
			}
		}
		else
		{
			t = objectStack.Pop();
		}

		if (t != null && activateMethod != null)
		{
			activateMethod(t);
		}

		return t;
	}

	public void Store(T t)
	{
		objectStack.Push(t);
	}
}

[System.Serializable]
public class SerializablePool<T> where T : MonoBehaviour
{
	public T prefab = null;
	public int initialSize = 0;

	[HideInInspector]
	public ObjectPool<T> objectPool = null;
}
