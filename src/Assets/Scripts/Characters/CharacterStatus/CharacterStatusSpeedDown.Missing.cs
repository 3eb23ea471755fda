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

	/// <summary>思考の遅れ（秒）. 弱体化デバフと同じく hit.statVal2 / 100</summary>
	public float ThinkDelayTime
	{
		get { return (hit != null) ? hit.statVal2 / 100f : 0f; }
	}

	/// <summary>速度ダウンを無効にする（効果時間は残る）</summary>
	public void DisableSpeedDown()
	{
		ResetBaseSpeed();
	}
}
