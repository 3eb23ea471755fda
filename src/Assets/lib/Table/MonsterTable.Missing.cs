public static partial class MonsterTable
{
	/// <summary>
	/// モンスターのスクリプトNo（Monster.GetScriptNo の値）.
	/// </summary>
	public static class No
	{
		public const int VEHICLE_SUMMONTABLY_SPRITE = 0;	// 値は src/ から不明
		public const int VEHICLE_SUMMONTABLY_SPRITE_MURASAME = 1;	// 値は src/ から不明
		public const int VEHICLE_SUMMONTABLY_MOCO_FIRECAT = 2;	// 値は src/ から不明
		public const int VEHICLE_SUMMONTABLY_ENEMYVIRUSHIDE01_CLOG = 3;	// 値は src/ から不明
		public const int VEHICLE_SUMMONTABLY_FIREBALL = 4;	// 値は src/ から不明
		public const int VEHICLE_SUMMONTABLY_PANDA = 5;	// 値は src/ から不明
	}
}
