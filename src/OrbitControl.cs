/*
 * Spins the object about its own axes and, when an origin is set, orbits it around that origin in
 * a circle about the z axis, tilted by the fixed rotation angles. Awake records the starting
 * offset and radius, and each Update advances both the spin and the orbit by deltaTime.
 */
using UnityEngine;

public class OrbitControl : MonoBehaviour {

	public Transform origin;
	public Vector3 rotation;
	public float originAngularSpeed;
	public Vector3 localAngularSpeed;

	float distance;
	Vector3 localPosition;
	Quaternion localRotation;

	void Awake()
	{
		localRotation=transform.rotation;
		if (origin!=null) 
		{
			localPosition=transform.position-origin.position;
			distance=localPosition.magnitude;
		}
	}

	void Update () 
	{
		Vector3 newPos=Vector3.zero;

		localRotation=localRotation*Quaternion.Euler(localAngularSpeed.x*Time.deltaTime,localAngularSpeed.y*Time.deltaTime,localAngularSpeed.z*Time.deltaTime);
		transform.rotation=localRotation;

		if(origin!=null)
		{
			Quaternion originRotation=Quaternion.Euler(0f,0f,originAngularSpeed*Time.deltaTime);
			localPosition=originRotation*localPosition;
			// Rescaling to the radius captured in Awake keeps repeated rotations from letting the
			// orbit size drift; with no origin at Awake, the radius stays 0.
			localPosition=localPosition.normalized*distance;

			newPos=Quaternion.AngleAxis(rotation.x,Vector3.right)*localPosition;
			newPos=Quaternion.AngleAxis(rotation.y,Vector3.up)*newPos;
			newPos=Quaternion.AngleAxis(rotation.z,Vector3.forward)*newPos;

			transform.position=origin.position+newPos;
		}
	}

}
