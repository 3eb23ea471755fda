/// <summary>
/// 武器のモーションタイプ（CardModel.Param.motionType に入れる値）
/// </summary>
public enum eWeaponMotionType
{
	LONG,	// 値は src/ から不明
}
