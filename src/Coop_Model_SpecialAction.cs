/// <summary>
/// スペシャルアクションの同期. 種類(GetID)ごとに Val / val2 の意味を決める.
/// </summary>
public class Coop_Model_SpecialAction : Coop_Model_Base
{
	/// <summary>
	/// The sat field picks the special action. v is reached through Val, while val2 has no property
	/// and is set directly. The one-argument constructor still sets the packet type first.
	/// </summary>
	public int sat;		// スペシャルアクションの種類
	public int v;
	public int val2;

	public Coop_Model_SpecialAction()
	{
		packet_type = PACKET_TYPE.SPECIALACTION;
	}

	public Coop_Model_SpecialAction(int specialActionType) : this()
	{
		sat = specialActionType;
	}

	public int SpecialActionType
	{
		set { sat = value; }
		get { return sat; }
	}

	public int Val
	{
		set { v = value; }
		get { return v; }
	}
}
