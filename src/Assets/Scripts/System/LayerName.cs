/// <summary>
/// レイヤー名（LayerMask.NameToLayer に渡す）
/// </summary>
public static class LayerName
{
	/// <summary>
	/// Names only; LayerMask.NameToLayer turns each into its layer index, which depends on the
	/// project's layer settings.
	/// </summary>
	public const string Player = "Player";
	public const string Friend = "Friend";
	public const string PlayerAction = "PlayerAction";
	public const string MonsterAction = "MonsterAction";
	public const string StageObject = "StageObject";
	public const string StageAction = "StageAction";
}
