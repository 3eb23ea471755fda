/// <summary>
/// ヒット演出のエフェクトID
/// </summary>
public class GlobalDataHitEffect
{
	public enum Id
	{
		NONE = -1,	// 演出なし
	}
}
