/// <summary>
/// 再戦の要求と応答. 招待コードで同じ部屋に集まる.
/// </summary>
public class Coop_Model_Rematch : Coop_Model_Base
{
	/// <summary>
	/// Rematch request or acknowledgement. The SendType is sent as the int st (Request 0, Ack 1)
	/// with the invite code ic, which starts as an empty string, not null.
	/// </summary>
	public enum SendType
	{
		Request,
		Ack,
	}

	public int st;
	public string ic = string.Empty;

	public Coop_Model_Rematch()
	{
		packet_type = PACKET_TYPE.REMACTH;
	}

	public Coop_Model_Rematch(SendType type, string inviteCode) : this()
	{
		st = (int)type;
		ic = inviteCode;
	}

	public SendType Type
	{
		set { st = (int)value; }
		get { return (SendType)st; }
	}

	public string InviteCode
	{
		set { ic = value; }
		get { return ic; }
	}
}
