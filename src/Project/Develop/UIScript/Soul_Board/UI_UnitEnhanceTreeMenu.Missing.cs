public partial class UI_UnitEnhanceTreeMenu
{
	/// <summary>
	/// スキルツリーの種別 (SkillTreeListModel.Skill.type の値)
	/// 0:None,1:黄色い種。2:白い甲殻的なアイテム。3:六角形のアイテム。4:六角形のアイテム2 5:六角形のアイテム赤 6:六角形のアイテム黄色
	/// </summary>
	public static class SkillTreeType
	{
		public const int None		= 0;
		public const int Parameter	= 1;	// パラメータ
		public const int Effect		= 2;	// 状態異常耐性
		public const int Combo		= 3;	// コンボ
		public const int Skill		= 4;	// スキル
		public const int Learn		= 5;	// スキル習得
		public const int Evolve		= 6;	// 進化
	}
}
