/*
 * Carries a burst gauge heal as a packet. The constructors copy a BurstGaugeHealData and turn its
 * Attacker object into a stage object id through StageManager.I. ConvertToBurstGaugeHealData turns
 * that id back into a StageObject.
 */
using static Refer;

public class Coop_Model_BurstGaugeHeal : Coop_Model_Base
{
	public int hv; //!< HealValue
	public int tt; //!< TargetType
	public bool hr; //!< HealReserves
	public int aid;

	public Coop_Model_BurstGaugeHeal()
	{
		this.packet_type = PACKET_TYPE.BURST_HEAL;
	}

	public Coop_Model_BurstGaugeHeal(BurstGaugeHealData heal)
		: this()
	{
		this.HealValue = heal.HealValue;
		this.TargetType = heal.TargetType;
		this.AttackerId = StageManager.I.GetStageObjectId(heal.Attacker);
	}

	public Coop_Model_BurstGaugeHeal(BurstGaugeHealData heal, bool healReserves)
		: this(heal)
	{
		this.HealReserves = healReserves;
	}

	public int HealValue
	{
		get { return hv; }
		set { hv = value; }
	}

	public AttackTarget TargetType
	{
		// The value is stored as an int in tt, so any int read into tt casts back, even one with
		// no named AttackTarget member.
		get { return (AttackTarget)tt; }
		set { tt = (int)value; }
	}

	public bool HealReserves
	{
		get { return hr; }
		set { hr = value; }
	}

	public int AttackerId
	{
		set { this.aid = value; }
		get { return this.aid; }
	}

	public BurstGaugeHealData ConvertToBurstGaugeHealData()
	{
		StageObject stageObject = StageManager.I.GetStageObject(AttackerId);

		// HealReserves is not part of the result, so code that needs the flag must read it from
		// this packet.
		BurstGaugeHealData data = new BurstGaugeHealData(HealValue, TargetType, stageObject);

		return data;
	}
}
