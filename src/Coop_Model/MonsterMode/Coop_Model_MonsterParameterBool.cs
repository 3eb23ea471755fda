/// <summary>
/// モンスターのパラメータ(bool)の同期. SetParameter<bool>(Key, BoolValue) で使う.
/// </summary>
public class Coop_Model_MonsterParameterBool : Coop_Model_Base
{
	/// <summary>
	/// k holds the parameter key and bv its value; k starts as an empty string. Key and BoolValue
	/// only read and write these fields.
	/// </summary>
	public string	k = string.Empty;	// パラメータのキー
	public bool		bv;					// 値

	public Coop_Model_MonsterParameterBool()
	{
		packet_type = PACKET_TYPE.MONSTER_PARAMETER_BOOL;
	}

	public string Key
	{
		set { k = value; }
		get { return k; }
	}

	public bool BoolValue
	{
		set { bv = value; }
		get { return bv; }
	}
}
