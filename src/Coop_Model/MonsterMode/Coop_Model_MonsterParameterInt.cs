/// <summary>
/// モンスターのパラメータ(int)の同期. SetParameter<int>(Key, IntegerValue) で使う.
/// </summary>
public class Coop_Model_MonsterParameterInt : Coop_Model_Base
{
	/// <summary>
	/// k holds the parameter key and itv its value; k starts as an empty string. Key and
	/// IntegerValue only read and write these fields.
	/// </summary>
	public string	k = string.Empty;	// パラメータのキー
	public int		itv;				// 値

	public Coop_Model_MonsterParameterInt()
	{
		packet_type = PACKET_TYPE.MONSTER_PARAMETER_INT;
	}

	public string Key
	{
		set { k = value; }
		get { return k; }
	}

	public int IntegerValue
	{
		set { itv = value; }
		get { return itv; }
	}
}
