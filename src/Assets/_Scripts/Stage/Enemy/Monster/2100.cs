public partial class Monster_2100 : Monster_2035
{
	/// <summary>
	/// 速度上昇適応モーション取得処理
	/// </summary>
	public override string[] GetSpeedUpMotionNameList()
	{
		// A new array is built on every call, costing an allocation and twelve motion lookups. The
		// IDs come from Monster_2035's MotionID.
		return new string[]
		{
			// 怒り爪（走り）
			GetMotionNameWithMotionList((int)MotionID.SPECIAL1_RUN),
			// 瞑狙撃
			GetMotionNameWithMotionList((int)MotionID.ATK7),
			// ガス噴出
			GetMotionNameWithMotionList((int)MotionID.ATK8),
			// 徹甲榴弾
			GetMotionNameWithMotionList((int)MotionID.ATK9),
			// 片爪
			GetMotionNameWithMotionList((int)MotionID.ATK10),
			// 剥ぎ取り
			GetMotionNameWithMotionList((int)MotionID.ATK11),
			// 爪切り裂き 1回目
			GetMotionNameWithMotionList((int)MotionID.ATK12),
			// 爪切り裂き 2回目
			GetMotionNameWithMotionList((int)MotionID.ATK13),
			// 怒り爪 怒り突進
			GetMotionNameWithMotionList((int)MotionID.FXT_SPECIAL1_RUN),
			// 怒り爪 怒り移行
			GetMotionNameWithMotionList((int)MotionID.SPECIAL2),
			// 怒り体当たり
			GetMotionNameWithMotionList((int)MotionID.SPECIAL3),
			// 怒り爪
			GetMotionNameWithMotionList((int)MotionID.SPECIAL1),
		};
	}
}
