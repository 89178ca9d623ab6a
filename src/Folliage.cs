/*
 * Bends a foliage mesh as something passes through its trigger and springs it back afterwards.
 * Enter records the side the collider came from. Stay bends the top vertices once the collider
 * crosses to the other side. Exit hands the last bend to the spring, and Update simulates the
 * rebound until it settles.
 */
using UnityEngine;

public class Folliage : MonoBehaviour
{
	public float bendForceOnExit = 10f;
	public float bendFactor = 1f;

	public PhysicsHelper.Spring spring;
	float colliderHalfWidth = 1f;
	float enterOffset;
	float exitOffset;
	bool isBending;
	bool isRebounding;
	MeshFilter meshFilter;

	void Awake()
	{
		meshFilter = GetComponent<MeshFilter>();
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		enterOffset = col.transform.position.x - transform.position.x;
	}
	void OnTriggerStay2D(Collider2D col)
	{
		float offset = col.transform.position.x - transform.position.x;

		// Bending only starts once the collider crosses the centre relative to where it entered.
		// After that it continues every stay callback until exit.
		if(isBending || Mathf.Sign(enterOffset)!=Mathf.Sign(offset))
		{
			isRebounding = false;
			isBending = true;
			float colliderWidth = colliderHalfWidth + col.bounds.size.x *0.5f;
			// Divides the offset by the plant's half width plus the collider's half width, then
			// maps 0.5*(1+ratio) through MathHelper.RatioToRange into -1 to 1.
			exitOffset = MathHelper.RatioToRange(0.5f*(1f+ offset/colliderWidth),-1f,1f);
			SetVertHorizontalOffset(exitOffset);
		}
	}
	void OnTriggerExit2D(Collider2D col)
	{
		if(isBending)
		{
			// Starts the rebound from the last bent offset, pushing in the same direction. If
			// nothing was bending, the spring keeps its state.
			spring.force = bendForceOnExit * Mathf.Sign(exitOffset);
			spring.pos = exitOffset;
		}
		isBending = false;
		isRebounding = true;
	}

	void Update()
	{
		if(isRebounding)
		{
			spring.Simulate(Time.deltaTime);
			SetVertHorizontalOffset(spring.pos);
			// Once the spring's speed drops below 0.001, the mesh snaps straight and rebounding
			// ends.
			if(Mathf.Abs(spring.velocity) <0.001f )
			{
				SetVertHorizontalOffset( 0f );
				isRebounding = false;
			}
		}
	}
	void SetVertHorizontalOffset(float offset)
	{
		Vector3[] vertices = meshFilter.mesh.vertices;
		// Vertices 1 and 3 get their base x of 0.5 and -0.5 plus the shifted offset. Dividing by
		// lossyScale.x keeps the shift in world units whatever the object's scale. The mesh needs
		// at least four vertices.
		vertices[1].x = 0.5f+ (offset * bendFactor)/transform.lossyScale.x;
		vertices[3].x = -0.5f + (offset * bendFactor)/transform.lossyScale.x;
		meshFilter.mesh.vertices = vertices;
	}
}
