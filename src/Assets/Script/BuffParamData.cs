/*
 * Accumulates buff modifiers for one character into a single total that is read through addParam.
 * Sources are Param objects held either in an unkeyed list or under an integer key. Register,
 * update and remove calls only mark the total dirty. When it is dirty, LateUpdate clears the
 * total, adds every keyed entry and then every listed entry. Init sets the owner; after a rebuild,
 * an owner whose controller is a UserController has that controller refreshed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuffParamData
{
	/// <summary>
	/// Modifier set in which numbers combine by addition and flags by logical OR, so a total is
	/// built from several sources by calling Reset and then Add once per source.
	/// </summary>
	public class Param
	{
		public float atkUpRate;
		public float defUpRate;
		public float hitUpRate;
		public float spdUpRate;
		public float atkSpdUpRate;
		public float spDownRate;
		public float actionSkillDamageUpRate;
		public float actionSkillUpRate;
		public float normalAttackDamageUpRate;
		public float specialAttackDamageUpRate;
		public float criticalDamageUpRate;
		public float criticalOccurrenceUpRate;
		public int attackSprUp;
		public int attackSprDown;
		/// <summary>
		/// Sized to the count of names in Refer.ElementType, so an element's enum value serves as
		/// its index; Add indexes the source's array with the same index, relying on equal lengths.
		/// </summary>
		public float[] elementAttackDamageUpRate = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];
		public float[] elementDamageCutRate = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];
		public bool invalidBadStatus;
		public bool invalidActionSkill1;
		public bool invalidActionSkill2;
		public bool flying;

		/// <summary>
		/// True only when every number is zero, every flag is false and both element arrays hold
		/// only zeros.
		/// </summary>
		public bool IsEmpty()
		{
			if(atkUpRate != 0) return false;
			if(defUpRate != 0) return false;
			if(hitUpRate != 0) return false;
			if(spdUpRate != 0) return false;
			if(atkSpdUpRate != 0) return false;
			if(spDownRate != 0) return false;
			if(actionSkillDamageUpRate != 0) return false;
			if(actionSkillUpRate != 0) return false;
			if(normalAttackDamageUpRate != 0) return false;
			if(specialAttackDamageUpRate != 0) return false;
			if(criticalDamageUpRate != 0) return false;
			if(criticalOccurrenceUpRate != 0) return false;
			if(attackSprUp != 0) return false;
			if(attackSprDown != 0) return false;
			if(invalidBadStatus) return false;
			if(invalidActionSkill1) return false;
			if(invalidActionSkill2) return false;
			if(flying) return false;

			for(int i = 0; i < elementAttackDamageUpRate.Length; i++)
			{
				if(elementAttackDamageUpRate[i] != 0) return false;
			}
			
			for(int i = 0; i < elementDamageCutRate.Length; i++)
			{
				if(elementDamageCutRate[i] != 0) return false;
			}
			
			return true;
		}
		public void Reset()
		{
			atkUpRate = 0;
			defUpRate = 0;
			hitUpRate = 0;
			spdUpRate = 0;
			atkSpdUpRate = 0;
			spDownRate = 0;
			actionSkillDamageUpRate = 0;
			actionSkillUpRate = 0;
			normalAttackDamageUpRate = 0;
			specialAttackDamageUpRate = 0;
			criticalDamageUpRate = 0;
			criticalOccurrenceUpRate = 0;
			attackSprUp = 0;
			attackSprDown = 0;
			invalidBadStatus = false;
			invalidActionSkill1 = false;
			invalidActionSkill2 = false;
			flying = false;

			for(int i = 0; i < elementAttackDamageUpRate.Length; i++)
			{
				elementAttackDamageUpRate[i] = 0;
			}
			
			for(int i = 0; i < elementDamageCutRate.Length; i++)
			{
				elementDamageCutRate[i] = 0;
			}
		}
		/// <summary>
		/// Example: a total with atkUpRate 0.1 plus a source with 0.2 gives 0.3, while
		/// invalidBadStatus stays true once any added source has set it.
		/// </summary>
		public void Add(Param data)
		{
			atkUpRate += data.atkUpRate;
			defUpRate += data.defUpRate;
			hitUpRate += data.hitUpRate;
			spdUpRate += data.spdUpRate;
			atkSpdUpRate += data.atkSpdUpRate;
			spDownRate += data.spDownRate;
			actionSkillDamageUpRate += data.actionSkillDamageUpRate;
			actionSkillUpRate += data.actionSkillUpRate;
			normalAttackDamageUpRate += data.normalAttackDamageUpRate;
			specialAttackDamageUpRate += data.specialAttackDamageUpRate;
			criticalDamageUpRate += data.criticalDamageUpRate;
			criticalOccurrenceUpRate += data.criticalOccurrenceUpRate;
			attackSprUp += data.attackSprUp;
			attackSprDown += data.attackSprDown;
			invalidBadStatus |= data.invalidBadStatus;
			invalidActionSkill1 |= data.invalidActionSkill1;
			invalidActionSkill2 |= data.invalidActionSkill2;
			flying |= data.flying;

			for(int i = 0; i < elementAttackDamageUpRate.Length; i++)
			{
				elementAttackDamageUpRate[i] += data.elementAttackDamageUpRate[i];
			}
			
			for(int i = 0; i < elementDamageCutRate.Length; i++)
			{
				elementDamageCutRate[i] += data.elementDamageCutRate[i];
			}
		}
	}

	private Character						owner;
	/// <summary>
	/// Dirty flag, cleared by Reset, so LateUpdate rebuilds once after any number of changes.
	/// </summary>
	private bool 							updateFlag;
	private Param							buffParam = new Param();
	public Param addParam { get { return buffParam; } private set { buffParam = value; } }

	/// <summary>
	/// Both collections hold references, so a registered Param edited in place changes nothing
	/// until UpdateParam or another call marks the total dirty.
	/// </summary>
	private readonly List<Param>		datas		= new List<Param>();
	private readonly Dictionary<int, Param>		dataFromId	= new Dictionary<int, Param>();
	
	public BuffParamData()
	{
	}
	
	public void LateUpdate()
    {
		// No rebuild happens unless something changed since the last one.
		if( updateFlag == false ) return;
        
        Reset();

        foreach(Param data in dataFromId.Values)
        {
            Add(data);
        }
        
        foreach(Param data in datas)
        {
            Add(data);
        }

        // Without an owner the sum is still rebuilt; only the controller refresh is skipped.
        if (owner == null)
        {
            return;
        }

        // The as-cast gives null for other controller types, so only a UserController gets
        // UpdatePunicon.
        UserController playerController = (owner.controller as UserController);

        if (null != playerController)
        {
            playerController.UpdatePunicon(!playerController.IsCharge());
        }
    }
		
	public void Init(Character chara)
	{
		owner = chara;
		Reset();
	}
	/// <summary>
	/// リストに登録します
	/// </summary>
	public void RegisterParam(Param data)
	{
        // A Param already in the list is not added again; the call still marks the total dirty.
        if (!datas.Contains(data))
        {
            datas.Add(data);
        }

		updateFlag = true;
	}

	/// <summary>
	/// パラメータを更新します
	/// </summary>
	public void UpdateParam()
	{
		updateFlag = true;
	}

	/// <summary>
	/// リストから削除します
	/// </summary>
	public void RemoveParam(Param data)
	{
		datas.Remove(data);
		updateFlag = true;
	}

	/// <summary>
	/// リストに登録します（idx指定版）
	/// </summary>
	public void RegisterParam(int idx, Param data)
	{
		// An existing key keeps its old entry and the flag is not set; UpdateParam(idx, data) is
		// the way to replace an entry.
		if( dataFromId.ContainsKey(idx) == false )
		{
			dataFromId.Add(idx, data);
			updateFlag = true;
		}
	}

	/// <summary>
	/// パラメータを更新します（idx指定版）
	/// </summary>
	/// <param name="data">データ.</param>
	public void UpdateParam(int idx, Param data)
	{
		// Unknown keys are ignored, so this never adds an entry.
		if( dataFromId.ContainsKey(idx) )
		{
			dataFromId[idx] = data;
			updateFlag = true;
		}
	}

	/// <summary>
	/// リストから削除します（idx指定版）
	/// </summary>
	public void RemoveParam(int idx)
	{
		if( dataFromId.ContainsKey(idx) )
		{
			dataFromId.Remove(idx);
			updateFlag = true;
		}
	}
	/// <summary>
	/// リストをリセットします
	/// </summary>
	public void Reset()
	{
		// Clears the total in place, so addParam keeps referring to the same object.
		addParam.Reset();
		
		updateFlag = false;
	}
    /// <summary>
    /// 特定の値を加算します
    /// </summary>
    public void Add(Param data)
	{
		addParam.Add(data);
	}
}
