/// <summary>
/// ステージ敵データ（enemies の data）の定数
/// </summary>
public static class StageEnemyTable
{
	/// <summary> 出現条件（data.appear） </summary>
	public static class Appear
	{
		/// <summary> 本体のクラスターに続いて出現（clusterId が本体の次） </summary>
		public const int Clusterd = 6;
	}
}
