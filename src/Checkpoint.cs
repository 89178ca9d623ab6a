/*
 * Looks up and stores the scene's SceneController when it starts.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
	SceneController sceneController;
	
	void Start()
	{	
		sceneController = FindObjectOfType<SceneController>();
	}

	void OnTriggerEnter2D(Collider2D other)
	{

	}
}
