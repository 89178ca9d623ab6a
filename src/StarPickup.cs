/*
 * Collects a star when the player or lander touches it. It marks the star collected and spins its
 * orbit, then counts it in the current world system and saves if asked. The star then flies on
 * screen to its matching UI star slot and is hidden. The collected flag is saved and restored, so
 * a star already taken stays hidden after loading.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StarPickup : MonoBehaviour, IGameSerializable
{
    public bool saveOnPickup = false;

    bool            collected = false;
    OrbitControl    orbitControl = null;
    public float    moveToUISpeed = 20.0f;

    void Awake()
    {
        orbitControl = transform.GetComponentInChildren<OrbitControl>();
    }

	void OnTriggerEnter2D( Collider2D other )
	{
        // Stops a second trigger contact from starting the pickup coroutine again while the star
        // is still flying.
        if ( collected ) return;

		if (other.CompareTag("Player") || other.CompareTag("LunarLander"))
		{
            collected = true;

            StartCoroutine( OnPickup() );

            AudioManager.Instance.Play( AudioManager.MakeEvent( "STAR", "COLLECT" ), gameObject );

            if ( orbitControl != null )
            {
                orbitControl.localAngularSpeed.y = 1400.0f;
            }

		}
	}

    public IEnumerator OnPickup()
    {
        int starId = -1;
        WorldSystem ws = UniverseManager.Instance.GetCurrentWorldSystem();
        if ( ws != null )
        {
            // The current count is this star's zero-based UI slot: with two stars already held,
            // this one uses slot 2 and the count becomes 3.
            starId = ws.stars;
            ws.stars++;

            if ( saveOnPickup )
            {
                GameManager.Instance.SaveGame( false );
            }
        }

        yield return new WaitForSeconds( 0.6f );

        // star fly
        if ( starId >= 0 && starId < UIManager.Instance.stars.Length )
        {
            bool atDestination = false;
            while ( !atDestination )
            {
                RectTransform uiStarTransform = UIManager.Instance.stars[ starId ];
                // The target is read again each frame, so the star follows the UI slot if it
                // moves; the screen point is placed 60 units from the camera to get a world point.
                Vector2 uiScreenStarPosition = RectTransformUtility.WorldToScreenPoint( null, uiStarTransform.position );
                Vector3 uiWorldStarPosition = uiScreenStarPosition;
                uiWorldStarPosition.z = 60.0f;
                uiWorldStarPosition = Camera.main.ScreenToWorldPoint( uiWorldStarPosition );

                // Arrival means within about 0.32 units (0.1 squared distance); this check runs
                // before the move, so one last step is still taken.
                if ( ( uiWorldStarPosition - transform.position ).sqrMagnitude < 0.1f )
                {
                    atDestination = true;
                }

                uiWorldStarPosition = Vector3.MoveTowards( transform.position, uiWorldStarPosition, moveToUISpeed * Time.deltaTime );
                transform.position = uiWorldStarPosition;

                yield return null;
            }

            UIManager.Instance.OnStarCollected();
        }

        gameObject.SetActive( false );
    }
	
    #region Serialization

    [System.Serializable]
    class SerializeStorage
    {
        public bool collected;
    }

    public void Serialize( ref List<byte[]> data )
    {
        SerializeStorage storage = new SerializeStorage();
        storage.collected = collected;

        SaveManager.Instance.SerializeIntoArray( storage, ref data );
    }

    public void Deserialize( ref List<byte[]> data, ref int index )
    {
        SerializeStorage storage;
        if ( ( storage = SaveManager.Instance.DeserializeFromArray<SerializeStorage>( ref data, ref index ) ) != null )
        {
            collected = storage.collected;
            if ( collected )
            {
                // A restored collected star is hidden at once, the same end state as after its
                // flight.
                gameObject.SetActive( false );
            }
        }
    }

    #endregion
}
