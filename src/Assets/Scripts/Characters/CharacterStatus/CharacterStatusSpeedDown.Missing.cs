/// <summary>
/// 移動速度ダウン
/// </summary>
public partial class CharacterStatusSpeedDown
{
	/// <summary>下げる割合を無くす（他の速度変化で上書きするとき）</summary>
	public void ResetBaseSpeed()
	{
		downRate = 0f;
	}

	/// <summary>速度ダウンを無効にする（効果時間は残る）</summary>
	public void DisableSpeedDown()
	{
		ResetBaseSpeed();
	}
}
