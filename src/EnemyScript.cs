/*
 * Base component for enemy scripts. It holds the config asset and the EnemyControl that subclasses
 * read for facing and state.
 */
using UnityEngine;

public class EnemyScript : MonoBehaviour
{
	public EnemyScriptConfig scriptConfig;
	public EnemyControl enemyControl;
}
