/*
 * Packs SP heal data for sending and rebuilds it on receipt with ConvertToSpHealData. The attacker
 * travels as a stage object id, and the hit data travels as an attack id plus an order number that
 * index into AttackTable.
 */
using System.Linq;
using Message;

public class Coop_Model_SpHeal : Coop_Model_Base {
	public Coop_Model_SpHeal()
	{
		packet_type = PACKET_TYPE.SP_HEAL;
	}

	public Coop_Model_SpHeal(SpHealData heal) : this()
	{
		HealValue = heal.HealValue;
		IsDrawFont = heal.IsDrawFont;
		TargetType = heal.TargetType;
		AttackerId = Singleton<StageManager>.I.GetStageObjectId(heal.Attacker);
		ForceHeal = heal.IsForceHeal;
		iSRL = heal.isStopRecoveryLimiter;
		// Without hit data both ids are -1, which the receiver's AttackId > 0 and OrderNo >= 0
		// checks reject, so HitData is left unset.
		if(heal.HitData != null)
		{
			at = heal.HitData.attackId;
			ono = heal.HitData.orderId;
		}
		else
		{
			at = -1;
			ono = -1;
		}
	}
	public Coop_Model_SpHeal(SpHealData heal, bool healReserves) : this(heal)
	{
		HealReserves = healReserves;
	}

	// それぞれプロパティ化
	public int hv;
	public int HealValue { get {return hv;} set{hv = value;}}
	public bool idf;
	public bool IsDrawFont { get {return idf;} set{idf = value;}}
	public int tt;
	public Refer.AttackTarget TargetType { get {return (Refer.AttackTarget)tt;} set{tt = (int)value;}}
	public bool hr;
	public bool HealReserves { get {return hr;} set{hr = value;}}
	public int aid;
	public int AttackerId { get {return aid;} set{aid = value;}}
	public bool fh;
	public bool ForceHeal { get {return fh;} set{fh = value;}}
	public int at;
	public int AttackId { get {return at;} set{at = value;}}
	public int ono;
	public int OrderNo { get {return ono;} set{ono = value;}}

	/// <summary>
	/// Sent from isStopRecoveryLimiter and copied back into it unchanged.
	/// </summary>
	public bool iSRL;

	public SpHealData ConvertToSpHealData()
	{
		StageObject attacker = Singleton<StageManager>.I.GetStageObject(AttackerId);

		SpHealData data = new SpHealData(HealValue, IsDrawFont, TargetType, attacker, ForceHeal);
		data.isStopRecoveryLimiter = iSRL;
		// Each index is range-checked before use: with AttackId 3 and OrderNo 1, hit data is taken
		// only if the table has more than 3 entries and entry 3 has at least 2 hit datas.
		// Otherwise HitData stays as the constructor left it.
		if(AttackId > 0 && OrderNo >= 0 && AttackTable.Datas != null && AttackId < AttackTable.Datas.Count())
		{
			AttackTable.Data attackTableData = AttackTable.Datas[AttackId];
			if(attackTableData != null &&
				attackTableData.hitDatas.Count > OrderNo)
			{
				data.HitData = attackTableData.hitDatas[OrderNo];
			}
		}

		return data;
	}
}
