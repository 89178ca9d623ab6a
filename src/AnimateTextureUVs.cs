/*
 * Scrolls a renderer's material offset over time and passes plane scale and rotation to the
 * shader.
 */
using UnityEngine;

public class AnimateTextureUVs : MonoBehaviour {
	public float scale = 1.0f;
	public Vector2 scroll = new Vector2( 0.5f, 0.5f );
	public Vector2 offset = new Vector2( 0, 0 );
	[SerializeField]private float angle;
	private Renderer rend;

	public float Angle {
		get {return angle;}
		set {
		    // Changes are applied only when the value differs and Awake has found the renderer;
		    // the shader receives radians.
		    if( angle != value && rend != null) {
		    	angle = value;
		        rend.material.SetFloat( "_Theta", angle * Mathf.Deg2Rad );
		    }
		}
	}
	
	void Awake () {
		rend = GetComponent<Renderer>();
		// This local shadows the public scale field, and it takes x and z from the transform, the
		// footprint of a plane lying in XZ.
		Vector2 scale = Vector2.one;
		scale.x *= transform.localScale.x;
		scale.y *= transform.localScale.z;
		rend.material.SetVector( "_PlaneScale", scale );
		rend.material.SetFloat( "_Theta", angle * Mathf.Deg2Rad );
	}
	
	void Update() {
	    // Offset grows by scroll per second, so 0.5 moves half a texture unit each second.
	    offset += scroll * Time.deltaTime;
	    rend.material.SetVector( "_Offset", offset );
	}
}
