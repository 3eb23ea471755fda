/// <summary>
/// バトルに出るユニット1体分のキャッシュ（装備している武器）
/// </summary>
public class BattleUnitDataCache
{
	public ulong uwId;		// ユーザー武器ID（0:装備なし）
	/// <summary>
	/// Defaults to zero, which uwId reads as no weapon.
	/// </summary>
	public int weaponId;	// 武器マスターID
	public int weaponAtk;	// 武器の攻撃力
}
