/*
 * Carries a heal as a packet. Short fields store the values, named properties wrap them, and the
 * HealData constructor fills them in. The healer travels as a stage object id, and the hit data as
 * an attack id plus an order number. ConvertToHealData looks both up again, and falls back to no
 * healer or no hit data when the lookup can't be made.
 */
using UnityEngine;

public class Coop_Model_Heal : Coop_Model_Base
{
	public int 		hv;
	public bool 	idf;
	public int		tt;
	public bool		hr;
	public bool		fh;
	public bool		of;

	public int		aid;
	public int		ono;
	public int		hObjId;

	public bool		iSRL;


	public Coop_Model_Heal()
	{
		packet_type = PACKET_TYPE.HEAL;
		// -1 means no healer. ConvertToHealData only looks up ids above -1.
		HealerObjectId = -1;
	}

	public Coop_Model_Heal( HealData heal ) : this()
	{
		HealValue 	= heal.HealValue;
		IsDrawFont 	= heal.IsDrawFont;
		TargetType 	= heal.TargetType;
		ForceHeal 	= heal.IsForceHeal;
		OverFlow 	= heal.IsOverFlowHeal;
		iSRL 		= heal.isStopRecoveryLimiter;

		if( heal.HitData != null )
		{
			aid = heal.HitData.attackId;
			ono = heal.HitData.orderId;
		}
		else
		{
			// -1 for both means no hit data. ConvertToHealData needs AttackId > 0 and OrderNo >=
			// 0, so it skips this case.
			aid = -1;
			ono = -1;
		}
		// The id stays -1 when StageManager is not valid or there is no healer.
		if( Singleton< StageManager > .IsValid() && heal.Healer != null )
		{
			HealerObjectId = Singleton<StageManager>.I.GetStageObjectId(heal.Healer);
		}
	}


	/// <summary>
	/// Same as the HealData constructor, and also sets HealReserves. The one-argument path leaves
	/// it false.
	/// </summary>
	public Coop_Model_Heal( HealData heal, bool healReserves) : this(heal)
	{
		HealReserves = healReserves;
	}


	public int HealValue
	{
		set { hv = value; }
		get { return hv; }
	}


	public bool IsDrawFont
	{
		set { idf = value; }
		get { return idf; }
	}


	public Refer.AttackTarget TargetType
	{
		set { tt = (int)value; }
		get { return (Refer.AttackTarget)tt; }
	}


	public bool HealReserves
	{
		set { hr = value; }
		get { return hr; }
	}


	public bool ForceHeal
	{
		set { fh = value; }
		get { return fh; }
	}


	public bool OverFlow
	{
		set { of = value; }
		get { return of; }
	}


	public int AttackId
	{
		set { aid = value; }
		get { return aid; }
	}


	public int OrderNo
	{
		set { ono = value; }
		get { return ono; }
	}


	public int HealerObjectId
	{
		set { hObjId = value; }
		get { return hObjId; }
	}


	public HealData ConvertToHealData()
	{
		StageObject healer = null;

		if( Singleton< StageManager > .IsValid() && HealerObjectId > -1 )
		{
			healer = Singleton<StageManager>.I.GetStageObject( HealerObjectId );
		}
		var hd = new HealData(HealValue, IsDrawFont, healer, TargetType, ForceHeal, OverFlow, true);
		hd.isStopRecoveryLimiter = iSRL;

		if( (AttackId > 0 && OrderNo >= 0 ) )
		{
			var data = AttackTable.Datas[AttackId];
			// Hit data is attached only when the attack entry exists and OrderNo lies inside its
			// hitDatas list. For example, OrderNo 2 needs at least 3 entries.
			if( data != null && data.hitDatas.Count > OrderNo )
			{
				hd.HitData = data.hitDatas[OrderNo];
			}
		}
		return hd;
	}
}
