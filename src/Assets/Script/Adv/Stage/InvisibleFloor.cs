#region

using UnityEngine;

#endregion

/// <summary>
/// 透明床
/// </summary>
public class InvisibleFloor : UVScrollObject
{
	/// <summary>
	/// ミニマップへの表示を行うか。透明のギミックは非表示に出来る必要がある為falseを返す。
	/// </summary>
	public override bool IsDispInMiniMap()
	{
		// Constant result: no state makes this floor show on the minimap.
		return false;
	}
}
