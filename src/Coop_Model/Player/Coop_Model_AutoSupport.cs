/// <summary>
/// 自動サポートの発動の通知 (dest_object_id はサポートしたプレイヤー)
/// </summary>
public class Coop_Model_AutoSupport : Coop_Model_Base
{
	public Coop_Model_AutoSupport()
	{
		packet_type = PACKET_TYPE.PLAYER_AUTO_SUPPORT;
	}
}
