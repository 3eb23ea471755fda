/// <summary>
/// ガードスタンド（呼び出し側にあってどのピースにも無かったメンバー）
/// </summary>
public partial class ShadowCloneGuardStand
{
	/// <summary> ガードの種類（PlayGuard に渡す再生アニメーション番号） </summary>
	public enum Guard
	{
		Perfect = (int)eGuardAnimType.Skill_01,		// 完全ガード
		Unperfect = (int)eGuardAnimType.Skill_02,	// 不完全ガード
	}
}
