/// <summary>
/// 武器のモデル枠（Weapon.model / Weapon.model2）
/// </summary>
public enum WeaponObject
{
	MAIN,	// 主武器（model）
	SUB,	// 副武器（model2）

	MAX
}
