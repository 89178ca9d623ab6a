/*
 * Moves a spider up and down its thread while it climbs. A looping list of timed phases drives the
 * DistanceJoint2D length between its maximum, the starting distance, and a minimum found in Awake.
 * Update keeps the drawn line's end on the spider. GetClimbSubStep reports whether it is currently
 * moving up or down.
 */
using UnityEngine;

public class SpiderScript : EnemyScript
{
	//anchor move
	public enum AnchorMoveState{IdleDown,MoveUp,IdleUp,MoveDown};
	[System.Serializable]
	public struct AnchorSynchro
	{
		public float synchroTime;
		public AnchorMoveState anchorMoveState;
	}
	public Transform anchor;
	//lerp from up to down
	public float anchorMoveDistance;
	/// <summary>
	/// Phases run in order and wrap; each one's synchroTime is its length in seconds.
	/// </summary>
	public AnchorSynchro[] anchorSynchros;
	float anchorMinDistance =1f;
	float anchorDistance;
	float anchorMaxDistance;
	float synchroTime;

	LineRenderer lineRenderer;
	DistanceJoint2D distanceJoint2D;
	int anchorSynchroId = 0;

	void Awake()
	{
		if(anchor!=null)
		{
			lineRenderer = anchor.GetComponent<LineRenderer>();
			distanceJoint2D = anchor.GetComponent<DistanceJoint2D>();
			anchorMaxDistance = Vector3.Distance(anchor.position,transform.position); 
			// The shortest rope is anchorMoveDistance less than the starting length, but never
			// under 1.5.
			anchorMinDistance  = Mathf.Max(anchorMaxDistance - anchorMoveDistance , 1.5f);
			if(distanceJoint2D != null)
			{
				distanceJoint2D.distance = anchorMaxDistance;
				anchorDistance = anchorMaxDistance;
			}
		}
	}


	void Update()
	{
		if(lineRenderer!=null)
		{
			Vector3 position = lineRenderer.transform.InverseTransformPoint(transform.position);
			lineRenderer.SetPosition(1,position);
		}
	}
	void FixedUpdate()
	{
		if(distanceJoint2D==null)return;
		if(enemyControl.state != EnemyControl.State.Climb)return;
		
		if(synchroTime>=0 && anchorSynchros.Length>0)
		{
			// When the current phase overruns, the excess carries into the next phase. For phases
			// of 2 and 1 seconds, a time of 2.1 moves to phase 1 with 0.1 left. Only one phase
			// advances per step.
			if(synchroTime>anchorSynchros[anchorSynchroId].synchroTime)
			{
				synchroTime -= anchorSynchros[anchorSynchroId].synchroTime;
				anchorSynchroId = (anchorSynchroId+1) % anchorSynchros.Length;
			}
			switch(anchorSynchros[anchorSynchroId].anchorMoveState)
			{
			case AnchorMoveState.IdleDown:
				anchorDistance = anchorMaxDistance;
				
				break;
			case AnchorMoveState.MoveUp:
				// Linear shortening across the phase. For a max of 5 and a move distance of 2,
				// halfway gives 4.
				anchorDistance =  anchorMaxDistance- (synchroTime/anchorSynchros[anchorSynchroId].synchroTime) *anchorMoveDistance;
				
				break;
			case AnchorMoveState.IdleUp:
				anchorDistance = anchorMinDistance;
				
				break;
			case AnchorMoveState.MoveDown:
				anchorDistance = anchorMaxDistance - (1f - synchroTime/anchorSynchros[anchorSynchroId].synchroTime) * anchorMoveDistance;
				
				break;
			}
			
			// The clamp matters because the minimum may have been raised to 1.5, above max minus
			// move distance.
			distanceJoint2D.distance = Mathf.Clamp(anchorDistance,anchorMinDistance,anchorMaxDistance);
		}

		synchroTime += Time.deltaTime;
	}
	/// <summary>
	/// Returns 1 while moving up and 2 while moving down, as long as the rope is still longer than
	/// its minimum. Otherwise it returns 0.
	/// </summary>
	public int GetClimbSubStep()
	{
		int subStep = 0;
		if(synchroTime>=0)
		{
			switch(anchorSynchros[anchorSynchroId].anchorMoveState)
			{
			case AnchorMoveState.MoveUp:
				if(anchorDistance>anchorMinDistance)
					subStep = 1;
				break;
	
			case AnchorMoveState.MoveDown:
				if(anchorDistance>anchorMinDistance)
					subStep = 2;
				break;

			}
		}
		return subStep;

	}
	public void DestroyAnchor()
	{
		if(anchor!=null)
		{
			DestroyObject(anchor.gameObject);
		}
	}}
