/// <summary>
/// ゲージスキルの種類（DefaultSettingOther.GaugeSkillType の値）
/// </summary>
public enum eGaugeSkillType
{
	AssaultDrive = 1,	// バーストゲージで撃つスキル（UserController は 1 で判定）
}
