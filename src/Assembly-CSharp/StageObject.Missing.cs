/*
 * Parameterless shortcut that passes null as the attacker to the weak-point lookup.
 */
using UnityEngine;

public partial class StageObject
{
	//==================
	/// <summary>攻撃者を特定しない弱点</summary>
	public Transform GetWeakPointTransform()
	{
		return GetWeakPointTransform(null);
	}
}
