/// <summary>
/// 所持武器のクラス（CardModel.Param.weaponClass に入れる値）
/// </summary>
public enum eOwnWeaponClass
{
	LONG,	// 値は src/ から不明
}
