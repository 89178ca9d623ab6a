using UnityEngine;

public class BackgroundParallax : MonoBehaviour
{
	public Transform[] backgrounds;					// parallax background
	public float parallaxScale;						// Divides background movement ?
	public float parallaxReductionFactor;			// Further divides background movement ?
	public float smoothing;							// higher = faster

	private Transform cam;							// main camera
	private Vector3 previousCamPos;					// previous camera position

	void Start()
	{
		// Get reference to main camera
		cam = Camera.main.transform;
		previousCamPos = cam.position;				// Init
	}

	void Update()
	{
		// Camera movement since last frame, reversed and scaled. Camera moving +2 on x with
		// parallaxScale 0.5 gives parallaxX = -1.
		float parallaxX = (previousCamPos.x - cam.position.x) * parallaxScale;
		float parallaxY = (previousCamPos.y - cam.position.y) * parallaxScale;

		for( int i = 0; i < backgrounds.Length; ++i )
		{
			// Compute relative position of background
			// the further the furthest, the more it seems to "lag"
			float backgroundTargetPosX = backgrounds[i].position.x + parallaxX * (i * parallaxReductionFactor + 1);
			float backgroundTargetPosY = backgrounds[i].position.y + parallaxY * (i * parallaxReductionFactor + 1);

			// Create target position
			Vector3 backgroundTargetPos = new Vector3(backgroundTargetPosX, backgroundTargetPosY, backgrounds[i].position.z);

			// fade between current position and target position.
			backgrounds[i].position = Vector3.Lerp(backgrounds[i].position, backgroundTargetPos, smoothing * Time.deltaTime);
		}

		// Stored after the loop, so next frame's delta covers only that frame's camera motion.
		previousCamPos = cam.position;
	}
}
