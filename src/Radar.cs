/*
 * Spins sweepImage about z by sweepSpeed degrees per second, independent of frame rate; e.g. 10
 * makes one full turn in 36 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class Radar : MonoBehaviour 
{
	public RawImage		rawImage;
	public Image		sweepImage;
	public Transform	trackTransform;
	public	Vector2		displayOffset = Vector2.one;
	public	float		sweepSpeed = 10.0f;
	
	void Update()
	{
		Quaternion rotation = Quaternion.Euler(0,0,sweepSpeed*Time.deltaTime);
		sweepImage.transform.rotation = rotation*sweepImage.transform.rotation;
	
	}
	
}
