// Stand-in for the CoroutineScheduler library: coroutines stepped by hand from UpdateAllCoroutines,
// on the frame number and time the caller passes in.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineScheduler
{
	private CoroutineNode first = null;
	private CoroutineNode last = null;
	private readonly List<CoroutineNode> pass = new List<CoroutineNode>();

	// The fiber is not stepped here: its first step is at the next UpdateAllCoroutines.
	public CoroutineNode StartCoroutine(IEnumerator fiber)
	{
		if (fiber == null)
			return null;

		CoroutineNode node = new CoroutineNode(fiber);
		AddCoroutine(node);
		return node;
	}

	// Yields understood: null (next update), int n (n frames on), float t (t of the passed time
	// on), CoroutineNode (until it finished), IEnumerator (runs it as a new coroutine and waits).
	// Coroutines started during this pass are first stepped in the next one. An exception from a
	// fiber ends that coroutine and goes on to the caller.
	public void UpdateAllCoroutines(int frame, float time)
	{
		pass.Clear();
		for (CoroutineNode node = first; node != null; node = node.listNext)
			pass.Add(node);

		try
		{
			for (int i = 0; i < pass.Count; i++)
			{
				CoroutineNode node = pass[i];
				if (node.finished)
					continue;

				if (node.stopped)
				{
					Finish(node);
					continue;
				}

				if (node.waitForCoroutine != null)
				{
					if (!node.waitForCoroutine.finished)
						continue;
					node.waitForCoroutine = null;
				}
				else if (node.waitForFrame >= 0)
				{
					if (frame < node.waitForFrame)
						continue;
					node.waitForFrame = -1;
				}
				else if (node.waitForTime >= 0)
				{
					if (time < node.waitForTime)
						continue;
					node.waitForTime = -1;
				}

				Step(node, frame, time);
			}
		}
		finally
		{
			pass.Clear();
		}
	}

	public static IEnumerator WaitForRealSeconds(float time)
	{
		float end = Time.realtimeSinceStartup + time;
		while (Time.realtimeSinceStartup < end)
			yield return null;
	}

	private void Step(CoroutineNode node, int frame, float time)
	{
		bool running;
		try
		{
			running = node.fiber.MoveNext();
		}
		catch (Exception)
		{
			Finish(node);
			throw;
		}

		if (!running || node.stopped)
		{
			Finish(node);
			return;
		}

		object command = node.fiber.Current;
		if (command is int)
		{
			node.waitForFrame = frame + (int)command;
		}
		else if (command is float)
		{
			node.waitForTime = time + (float)command;
		}
		else if (command is CoroutineNode)
		{
			node.waitForCoroutine = (CoroutineNode)command;
		}
		else if (command is IEnumerator)
		{
			node.waitForCoroutine = StartCoroutine((IEnumerator)command);
		}
	}

	private void AddCoroutine(CoroutineNode node)
	{
		node.listPrevious = last;
		node.listNext = null;
		if (last != null)
			last.listNext = node;
		else
			first = node;
		last = node;
	}

	private void Finish(CoroutineNode node)
	{
		node.finished = true;
		node.waitForCoroutine = null;
		node.waitForFrame = -1;
		node.waitForTime = -1;

		if (node.listPrevious != null)
			node.listPrevious.listNext = node.listNext;
		else if (first == node)
			first = node.listNext;
		if (node.listNext != null)
			node.listNext.listPrevious = node.listPrevious;
		else if (last == node)
			last = node.listPrevious;
		node.listPrevious = null;
		node.listNext = null;
	}
}
