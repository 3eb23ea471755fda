/// <summary>
/// 「ゲーム中断」のためのパケット
/// </summary>
public class Coop_Model_Suspend : Coop_Model_Base
{
	/// <summary>
	/// データはなし
	/// </summary>
	public Coop_Model_Suspend() : base()
	{
		// No fields are sent; the packet type alone signals the suspend.
		packet_type = PACKET_TYPE.SUSPEND;
	}
}
