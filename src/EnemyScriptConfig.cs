/*
 * Empty base asset for enemy script settings, creatable from the asset menu; subclasses add the
 * fields.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyScript", menuName = "EnemyScript/Default", order = 1)]
public class EnemyScriptConfig : ScriptableObject
{

}
