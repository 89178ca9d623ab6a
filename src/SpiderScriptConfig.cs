/*
 * Spider settings asset that adds a climb speed to the base enemy config.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SpiderScript", menuName = "EnemyScript/Spider", order = 1)]
public class SpiderScriptConfig : EnemyScriptConfig
{
	public float climbSpeed = 2f;
}
