/*
 * Holds an ordered set of node transforms, walks them lazily as an enumerator that can start at
 * the node nearest a position, and draws the path as editor gizmos. When looping, Line paths
 * ping-pong at their ends while Bezier and Polygon paths wrap around; without looping, the walk
 * stops after the last node in the current direction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PathDefinition : MonoBehaviour
{
	public enum ePathType {Line, Bezier, Polygon}

	public ePathType pathType;
	public Transform[] nodes;
	public float bezierCPOffset=0.5f;

	public IEnumerator<Transform> GetPathEnumerator(Vector3? position, bool loopPath, int direction = 1)
	{
		if (nodes==null || nodes.Length<1)
		{
			yield break;
		}

		// Without a position, the walk starts at the first node going forward or at the last node
		// going backward.
		int index = direction>0 ? 0 : nodes.Length-1;

		if (position.HasValue)
		{
			// On determine la node la plus proche
			float nearestNodeDist=float.MaxValue;
			for (int i=0; i<nodes.Length; i++)
			{
				float nodeDist=Vector3.SqrMagnitude( position.Value - nodes[i].position);
				if(nodeDist<nearestNodeDist)
				{
					nearestNodeDist=nodeDist;
					index=i;
				}
			}	
		}

		while (index>=0 && index<nodes.Length)
		{
			yield return nodes[index];

			// With a single node, index never changes, so that node is yielded endlessly.
			if (nodes.Length==1)
			{
				continue;
			}

			if (loopPath)
			{
				switch (pathType)
				{
					case ePathType.Line:

						// The direction flips at either end; with four nodes the order is 0, 1, 2,
						// 3, 2, 1, 0, 1 and so on.
						if (index<=0)
						{
							direction=1;
						}
						else if (index>=nodes.Length-1)
						{
							direction = -1;
						}

						break;

						case ePathType.Bezier:
						case ePathType.Polygon:

						if (direction>0 && index>=nodes.Length-1)
						{
							// Set one before the start so the step below lands on 0; with four
							// nodes going forward, index 3 becomes -1 and then 0.
							index=-1;
						}
						else if (direction<0 && index<=0)
						{
							index = nodes.Length;
						}

						break;
				}
			}
			
			index+=direction;
		}
	
	}

	public void OnDrawGizmos()
	{
		if (nodes==null || nodes.Length<2)
		{
			return;
		}

		switch (pathType)
		{
			case ePathType.Line:

				for (int i=1; i<nodes.Length; i++)
				{
					Gizmos.DrawLine(nodes[i-1].position,nodes[i].position);
				}

				break;

			case ePathType.Bezier:

				List<Vector3> pointList=new List<Vector3>();

				for (int i=0; i<nodes.Length-1; i++)
				{
					// Control points sit along each node's up axis, offset by bezierCPOffset times
					// the segment length clamped to between 0.1 and 15.
					float tangentlength=Mathf.Clamp(Vector3.Distance(nodes[i].position,nodes[i+1].position),0.1f,15f);

					pointList.Add(nodes[i].position);
					pointList.Add(nodes[i].position+nodes[i].up *bezierCPOffset*tangentlength);
					pointList.Add(nodes[i+1].position-nodes[i+1].up *bezierCPOffset*tangentlength);
				}
				pointList.Add(nodes[nodes.Length-1].position);

				List<Vector3> curvePointList;
				if(MathHelper.Bezier(pointList,out curvePointList,10))
				{
					for(int i=0; i<curvePointList.Count-1; i++)
					{
						Gizmos.DrawLine(curvePointList[i],curvePointList[i+1]);
					}
				}


				break;

			case ePathType.Polygon:

				for (int i=1; i<nodes.Length; i++)
				{
					Gizmos.DrawLine(nodes[i-1].position,nodes[i].position);
				}

				Gizmos.DrawLine(nodes[nodes.Length-1].position,nodes[0].position);

				break;
		}
	}
}
