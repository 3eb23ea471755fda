/// <summary>
/// ガードスタンド状態（呼び出し側にあってどのピースにも無かったメンバー）
/// </summary>
public partial class CharacterStatusGuardInStand
{
	/// <summary> ガードの種類（Guard に渡すスタンドの再生アニメーション番号） </summary>
	public static class Type
	{
		public const int Plot = (int)ShadowCloneGuardStand.eGuardAnimType.ChargeAttack;	// チャージ攻撃時の防護
		public const int Keep = (int)ShadowCloneGuardStand.eGuardAnimType.Charge;		// アクション攻撃時の継続防護
	}
}
