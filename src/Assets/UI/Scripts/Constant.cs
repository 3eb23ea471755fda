/// <summary>
/// 画面まわりの定数
/// </summary>
public static class Constant
{
	/// <summary>
	/// 着せ替え（フォトスタジオ）
	/// </summary>
	public static class PhotoStudio
	{
		/// <summary>
		/// 武器サブタイプ
		/// Beast/Bird はカードの武器サブタイプ (Refer.ChangerSubType) の値、
		/// Orb は Player.ChaingeSubWeaponType に渡す番号（1: カードの武器サブタイプへ変化）
		/// </summary>
		public enum WeaponSubType
		{
			Orb = 1,
			Beast = (int)Refer.ChangerSubType.Beast,
			Bird = (int)Refer.ChangerSubType.Bird,
		}
	}
}
