using UnityEngine;

/// <summary>
/// A system on the universe map: the scene it loads, its map position in its constellation and the
/// stars collected there.
/// </summary>
public class WorldSystem : MonoBehaviour
{
	public enum StarState
	{
		Visitable,
		Hidden,
	}

	public string scene;
	public Vector2 position;
	public int stars;

	// Map star markers; the first 'stars' of them show while the map is open.
	public GameObject[] starSprites;

	public void DisplayStars(StarState state) {
		for (int i = 0; i < starSprites.Length; i++) {
			starSprites[i].SetActive(state == StarState.Visitable && i < stars);
		}
	}
}
