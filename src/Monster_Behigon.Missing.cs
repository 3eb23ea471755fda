/// <summary>
/// ベヒゴン（モーションの組の先頭番号。組ごとに 待機・歩き・ダメージ・スタン・死亡 の5つが並ぶ）
/// </summary>
public partial class Monster_Behigon
{
	protected static class MotionControllNo
	{
		public const int None = 0;
		/// <summary>
		/// Type08 starts at 80, so its stun motion is 83.
		/// </summary>
		public const int Type08 = 80;
		public const int Type09 = 90;
	}
}
