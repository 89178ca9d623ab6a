/*
 * Places a constellation in the background camera where its position, taken relative to the
 * current world system, falls in the main camera's view. It scales the constellation to match and
 * fades it in with camera distance. It also saves and restores each world system's star count and
 * whether it was detected.
 */
using UnityEngine;
using System.Collections.Generic;


public class Constellation : MonoBehaviour, IGameSerializable
{
    public bool					detected;
    public Vector2				position;
	
	public WorldSystem[] 		worldSystems;

	Camera bgCamera;

	public float scaleFactor = 1.0f;

	void Start()
	{
		bgCamera = GameManager.Instance.backgroundCamera;
	}
	
	void LateUpdate()
	{
		Vector2 playerPosition = UniverseManager.Instance.GetCurrentWorldSystemPosition();

		// Scales the position into the same space as the current system position.
		Vector2 point = (position * scaleFactor - playerPosition);
		
		Vector3 viewport = Camera.main.WorldToViewportPoint(point);
		// The same viewport point is placed at depth 200 in the background camera.
		viewport.z = 200f;
		
		Vector3 worldPosition = bgCamera.ViewportToWorldPoint(viewport);
		transform.position = worldPosition;
		
		viewport = Camera.main.WorldToViewportPoint(point + 1000 * Vector2.right);
		viewport.z = 200f;

		// How large 1000 main-camera units appear in the background camera, times 0.001, gives a
		// per-unit scale.
		float scale = 0.001f*(bgCamera.ViewportToWorldPoint(viewport) - worldPosition).magnitude;
		transform.localScale = scaleFactor * scale * Vector3.one;

		// Alpha grows with camera distance: Z -5000 gives 0.5, and 10000 or more gives full
		// opacity because Lerp clamps.
		Color color = new Color(1f,1f,1f,Mathf.Lerp(0f,1f,Mathf.Abs(Camera.main.transform.position.z/10000f)));
		
		SpriteRenderer[] renderer = GetComponentsInChildren<SpriteRenderer>();
		
		foreach(SpriteRenderer spriteRenderer in renderer){
			spriteRenderer.color = color;
		}

		MeshRenderer lineRenderer = GetComponentInChildren<MeshRenderer>();

		if( lineRenderer != null)
		{
			lineRenderer.sharedMaterial.color = color;
		}
	}
	
	///
	/// Serialize/Deserialize
	///
	
	[System.Serializable]
	class SerializeStorage
	{
		public int[] stars;
		public bool detected;
	}
	
	public void Serialize(ref List<byte[]> data)
	{
		SerializeStorage ser = new SerializeStorage();

		ser.stars = new int[worldSystems.Length];
		for (int i = 0; i < worldSystems.Length; i++)
		{
			ser.stars[i] = worldSystems[i].stars;
		}

		if (UniverseManager.Instance.GetCurrentConstellation() == this) {
			// The constellation the player is in is always saved as detected.
			detected = true;
        } // force saving current constellation detection
		ser.detected = detected;
		
		SaveManager.Instance.SerializeIntoArray<SerializeStorage>(ser, ref data);
	}
	
	public void Deserialize(ref List<byte[]> data, ref int index) 
	{
		SerializeStorage ser = SaveManager.Instance.DeserializeFromArray<SerializeStorage>(ref data, ref index);

		bool load = false;
		
		if(ser != null)
		{	
			if(ser.stars != null){
				// Only entries present in both the save and worldSystems are restored; the rest
				// are ignored.
				int length = Mathf.Min(ser.stars.Length, worldSystems.Length); // prevent shizen
				
				for (int i = 0; i < length; i++)
				{
					worldSystems[i].stars = ser.stars[i];
				}

				load = true;
			}

			detected = ser.detected;
		}



		// Without stored star data, every world system is reset to 0 stars.
		if(!load) {
				for (int i = 0; i < worldSystems.Length; i++)
				{
					worldSystems[i].stars = 0;
				}
		}
		
	}
}
