/*
 * Tells child spawners about their parent monster: its object id, the name of the transform to
 * attach to and a pop effect id. The three properties only wrap pid, ptn and eid, which default to
 * -1, an empty string and 0.
 */
using System;

/// <summary>
/// 子供スポナーの親がMonsterComponentになったので、子供のスポナーに親の情報を渡す
/// </summary>
public class Coop_Model_SetParentMonster : Coop_Model_Base
{
	/// <summary>親モンスターのオブジェクトID</summary>
	public int pid = -1;
	/// <summary>親モンスターの付け先Transformの名前</summary>
	public string ptn = string.Empty;
	/// <summary>出現エフェクトID</summary>
	public int eid;

	public Coop_Model_SetParentMonster()
	{
		packet_type = PACKET_TYPE.SET_PARENT_MONSTER;
	}

	public int ParentMonsterObjectId
	{
		get { return pid; }
		set { pid = value; }
	}

	public string ParentMonsterTransformName
	{
		get { return ptn; }
		set { ptn = value; }
	}

	public int PopEffectId
	{
		get { return eid; }
		set { eid = value; }
	}
}
