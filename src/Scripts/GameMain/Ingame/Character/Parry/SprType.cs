/// <summary>
/// 攻撃回避アクションのスプ計算方式（UserInfoModel.Param.ShiftAttackInfo.sprType、0 は通常の計算）
/// </summary>
public enum SprType
{
	WEAPON_CHANGE_ATTACK_TO_NOCONSUMPTION = 1,	// 武器変換動作は無消費
}
