/*
 * Keeps a 3x3 grid of copies of a background template around a camera so that the backdrop seems
 * endless. Start measures which tile the camera is over and builds the grid around it. Each Update
 * measures the tile again; when it changes, the grid's columns or rows are rotated and all nine
 * copies are moved to surround the new tile. A "UniverseOffset" message shifts every copy and
 * resets the reference point that tile coordinates are measured from. Update also scrolls the
 * template's shared material with unscaled time.
 */
using UnityEngine;

public class BackgroundTile : MonoBehaviour 
{
	// Background
	public GameObject backgroundTemplate = null;
	public Camera backgroundCamera = null;
	public Vector3 backgroundOffset = Vector3.one;

	private MathHelper.Point cameraRefCoord;
	/// <summary>
	/// Indexed [column, row], where index 1 in each direction is the tile the camera is over.
	/// </summary>
	private GameObject[,] backgroundInstances = new GameObject[3, 3];
	private Vector3 backgroundRefPos = Vector3.zero;
	private Material backgroundMaterial = null;

	void OnEnable()
	{
		Messenger.AddListener<Vector3>(gameObject, "UniverseOffset", OnUniverseOffset);
	}

	void OnDisable()
	{
		Messenger.RemoveListener<Vector3>(gameObject, "UniverseOffset", OnUniverseOffset);
	}

	void Start () 
	{
		// Init camera coordinate
		MathHelper.Point cameraCoord = GetCameraCoord();
		cameraRefCoord = cameraCoord;

		// Init background instances
		Vector3 backgroundCenter = backgroundOffset.z * Vector3.forward;
		// The grid's corner tile sits one tile left of and below the camera's tile, and is offset
		// by half a tile. For example, with backgroundOffset.x 10 and cameraCoord.x 2,
		// backgroundCenter.x is 15 and the columns sit at 15, 25 and 35. A camera between 20 and
		// 30 then lies over the middle column.
		backgroundCenter.x = (cameraCoord.x - 1) * backgroundOffset.x + 0.5f * backgroundOffset.x;
		backgroundCenter.y = (cameraCoord.y - 1) * backgroundOffset.y + 0.5f * backgroundOffset.y;

		for(int x=0; x<3; ++x)
		{
			for(int y=0; y<3; ++y)
			{
				Vector3 offset = x * backgroundOffset.x * Vector2.right + y * backgroundOffset.y * Vector2.up;
				backgroundInstances[x, y] = Instantiate(backgroundTemplate, backgroundCenter + offset, transform.rotation) as GameObject;
				backgroundInstances[x, y].transform.parent = transform;
				backgroundInstances[x, y].gameObject.layer = gameObject.layer;
			}
		}

		// Init background material
		backgroundMaterial = backgroundTemplate.GetComponent<Renderer>().sharedMaterial;
	}
	
	void Update () 
	{
		// Update background material
		if(backgroundMaterial != null)
		{
			// Unscaled time keeps the texture scrolling at 0.4 units per second even when
			// Time.timeScale is 0. The material is the shared one, so every renderer using it
			// scrolls too.
			float elapsedTime = Time.unscaledTime * 0.4f;
			backgroundMaterial.SetTextureOffset("_MainTex", new Vector2(elapsedTime, 0.0f));
		}

		// Use camera coordinate to update background position
		MathHelper.Point cameraCoord = GetCameraCoord();

		if(cameraCoord != cameraRefCoord)
		{
			Debug.Log(cameraCoord.ToString());

			// Check boundaries
			if(Mathf.Abs(cameraCoord.x - cameraRefCoord.x) <= 1 && Mathf.Abs(cameraCoord.y - cameraRefCoord.y) <= 1)
			{
				// When the camera moves right, the leftmost column wraps around to become the
				// rightmost, so the copies are reused rather than created again.
				if(cameraCoord.x - cameraRefCoord.x > 0)
				{
					for(int y=0; y<3; ++y)
					{
						GameObject tmp = backgroundInstances[0, y];
						backgroundInstances[0, y] = backgroundInstances[1, y];
						backgroundInstances[1, y] = backgroundInstances[2, y];
						backgroundInstances[2, y] = tmp;
					}
				}else if(cameraCoord.x - cameraRefCoord.x < 0)
				{
					for(int y=0; y<3; ++y)
					{
						GameObject tmp = backgroundInstances[2, y];
						backgroundInstances[2, y] = backgroundInstances[1, y];
						backgroundInstances[1, y] = backgroundInstances[0, y];
						backgroundInstances[0, y] = tmp;
					}
				}

				if(cameraCoord.y - cameraRefCoord.y > 0)
				{
					for(int x=0; x<3; ++x)
					{
						GameObject tmp = backgroundInstances[x, 0];
						backgroundInstances[x, 0] = backgroundInstances[x, 1];
						backgroundInstances[x, 1] = backgroundInstances[x, 2];
						backgroundInstances[x, 2] = tmp;
					}
				}else if(cameraCoord.y - cameraRefCoord.y < 0)
				{
					for(int x=0; x<3; ++x)
					{
						GameObject tmp = backgroundInstances[x, 2];
						backgroundInstances[x, 2] = backgroundInstances[x, 1];
						backgroundInstances[x, 1] = backgroundInstances[x, 0];
						backgroundInstances[x, 0] = tmp;
					}
				}
			}

			// Update position
			Vector3 center = (transform.position.z + backgroundOffset.z) * Vector3.forward;
			// Uses the same corner formula as Start, with backgroundRefPos added so that the tiles
			// follow the shifted reference point.
			center.x = (cameraCoord.x - 1) * backgroundOffset.x + 0.5f * backgroundOffset.x;
			center.y = (cameraCoord.y - 1) * backgroundOffset.y + 0.5f * backgroundOffset.y;
			center += backgroundRefPos;

			for(int x=0; x<3; ++x)
			{
				for(int y=0; y<3; ++y)
				{
					Vector3 offset = x * backgroundOffset.x * Vector2.right + y * backgroundOffset.y * Vector2.up;
					backgroundInstances[x, y].transform.position = center + offset;
				}
			}
				
			// Once stored, Update does nothing more until the camera crosses into another tile.
			cameraRefCoord = cameraCoord;
		}
	}

	/// <summary>
	/// Floors the camera's distance from backgroundRefPos divided by the tile size. For example, x
	/// -3 with size 10 gives -1. Both backgroundOffset.x and backgroundOffset.y must be non-zero.
	/// </summary>
	MathHelper.Point GetCameraCoord()
	{
		Vector3 diff = backgroundCamera.transform.position - backgroundRefPos;
		int x = Mathf.FloorToInt(diff.x / backgroundOffset.x);
		int y = Mathf.FloorToInt(diff.y / backgroundOffset.y);
		return new MathHelper.Point(x, y);
	}

	void OnUniverseOffset(Vector3 offset)
	{
		// Update reference position
		Vector2 systemPos = UniverseManager.Instance.GetCurrentWorldSystemPosition();
		// The negated modulo of the system position lines the tile boundaries up with that
		// system's position. Adding the offset to each copy moves the copies along with the rest
		// of the shifted universe.
		backgroundRefPos.x = -MathHelper.Modulo(systemPos.x, backgroundOffset.x);
		backgroundRefPos.y = -MathHelper.Modulo(systemPos.y, backgroundOffset.y);

		// Offset
		for(int x=0; x<3; ++x)
		{
			for(int y=0; y<3; ++y)
			{
				backgroundInstances[x, y].transform.position += offset;
			}
		}
	}
}
