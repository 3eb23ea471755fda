using UnityEngine;

/// <summary>
/// 透明移動床
/// </summary>
public class InvisibleMoveFloor : MoveFloor
{
	/// <summary>
	/// ミニマップへの表示を行うか。透明のギミックは非表示に出来る必要がある為falseを返す。
	/// </summary>
	public override bool IsDispInMiniMap()
	{
		// Constant result: no state makes this moving floor show.
		return false;
	}
}
