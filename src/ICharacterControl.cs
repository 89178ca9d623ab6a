using UnityEngine;

/// <summary>
/// Common queries on the player, enemies and the buddy (guns, lander and player attacks).
/// </summary>
public interface ICharacterControl
{
	float GetHealth();
	bool IsFacingRight();
	LocalGravity GetLocalGravity();
	MonoBehaviour GetMonoBehaviour();
}
