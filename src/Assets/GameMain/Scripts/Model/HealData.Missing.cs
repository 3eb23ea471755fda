/// <summary>
/// HP回復情報（呼び出し側が使うが無かったメンバー）
/// </summary>
public partial class HealData
{
	/// <summary>
	/// 回復量上昇（リーダースキル等）を受けない回復か. 固定量の計算方法（Fix 系）の回復は上昇させない.
	/// </summary>
	public static bool IsIgnoreEnhance( AttackTable.HitData hit )
	{
		// A null hit counts as enhanceable.
		if( hit == null )
		{
			return false;
		}
		// Only the three Fix value types return true; every other type falls through to false.
		switch( ( Refer.ValueType )hit.type )
		{
			case Refer.ValueType.Fix:
			case Refer.ValueType.MaxHpRateFix:
			case Refer.ValueType.NowHpRateFix:
				return true;
		}
		return false;
	}
}
