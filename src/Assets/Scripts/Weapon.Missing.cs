/// <summary>
/// 武器（呼び出し側にあってどのピースにも無かったメンバー）
/// </summary>
public partial class Weapon
{
	/// <summary> 武器のサブタイプ（Player.CurrentWeaponSubType の値、Refer.ChangerSubType と同じ番号） </summary>
	public enum SubType
	{
		WEAPON_TYPE_SWORD_TO_FIST = (int)Refer.ChangerSubType.Magic + 1,	// バーサーカーの剣から拳へ  値は src/ から不明（既知のサブタイプの後に続けた）
	}
}
