// A stand-in for the Lobi chat SDK bridge: this build carries no Lobi SDK, so the community view cannot open.
using UnityEngine;

/// <summary>
/// Lobi チャット（外部SDK）とのブリッジ
/// </summary>
public static class LobiChatbridge
{
	/// <summary>公式コミュニティを開く（この版には Lobi が無い）</summary>
	public static void officialCommunityHandler()
	{
		Debug.Log("LobiChatbridge.officialCommunityHandler: no Lobi SDK");
	}
}
