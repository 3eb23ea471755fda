/*
 * Sums the stat bonuses of every registered KillBuffParamUnit into one set of cached totals.
 * StackBuff advances each unit whose HP condition currently holds and recalculates the totals only
 * when a unit gained a stack. ClearStack resets every unit and recalculates. Init must run before
 * AddBuffParam or StackBuff, because it creates the unit list. Calling Init again zeroes the
 * totals but keeps the units that are already registered.
 */
using static Refer;
using System;
using System.Collections.Generic;
using UnityEngine;

public class KillBuffParam
{

	/// <summary>
	/// Created on the first Init and never cleared here, so units accumulate across AddBuffParam
	/// calls.
	/// </summary>
	private List<KillBuffParamUnit> m_BuffParams;

	// パラメータ関係
	public float addAtkValue { get; private set; }
	public float addDefValue { get; private set; }
	public float addHitValue { get; private set; }
	public float addAtkRate { get; private set; }
	public float addDefRate { get; private set; }
	public float addHitRate { get; private set; }
	public float addAtkSpeedRate { get; private set; }
	public float addMoveSpeedRate { get; private set; }
	public float addDamageCutRate { get; private set; }
	public float addActionSkillDamageRate { get; private set; }
	public float addHealUpRate { get; private set; }	//!<回復量
	public float addSpOffRate { get; private set; }		//!<SP消費率
	
	// 属性素材
	public float[] addElementNormalUpRateArray = new float[System.Enum.GetNames(typeof(ElementType)).Length];
	public float[] addElementActionSkillUpRateArray = new float[System.Enum.GetNames(typeof(ElementType)).Length];
	public float[] addElementDamageCutRateArray = new float[System.Enum.GetNames(typeof(ElementType)).Length];

	// ダメージ量関係
	public float addActionSkillRate { get; private set; }
	public float addNormalDamageUpRate { get; private set; }

	// クリティカルダメージ（撃破したらきえる
	public float addCriticalDamageUpRate { get; private set; }

	// 初期化
	public void Init()
	{
		InitCachedParam();

		if( m_BuffParams == null ) m_BuffParams = new List<KillBuffParamUnit>();
	}

	private void InitCachedParam()
	{
		addAtkValue = 0;
		addDefValue = 0;
		addHitValue = 0;
		addAtkRate = 0;
		addDefRate = 0;
		addHitRate = 0;
		addAtkSpeedRate = 0;
		addMoveSpeedRate = 0;
		addDamageCutRate = 0;
		addHealUpRate = 0;
		addActionSkillDamageRate = 0;
		addSpOffRate = 0;
		// Covers element indices 0 to 5 of each array.
		for (int i = 0; i < 6; ++i)
		{
			addElementNormalUpRateArray[i] = 0;
			addElementActionSkillUpRateArray[i] = 0;
			addElementDamageCutRateArray[i] = 0;
		}
		addActionSkillRate = 0;
		addNormalDamageUpRate = 0;

		addCriticalDamageUpRate = 0;
	}

	// バフデータのStackを増やす
	public bool StackBuff( Player player )
	{
		bool isUp = false;
		foreach( var b in m_BuffParams )
		{
			// Units whose HP condition fails do not advance their step counter on this call.
			if( b.IsEffective( player ) == false ) continue;

			isUp |= b.StackBuff();
		}

		// Totals are rebuilt only when some unit's stack count rose, so calls that only advance
		// step counters leave the cached values as they are.
		if( isUp ) UpdateParam( );

		return isUp;
	}

	// バフをクリア
	public void ClearStack()
	{
		foreach( var b in m_BuffParams )
		{
			b.ClearStack();
		}
		// Every unit's count is now 0, so each unit's bonus values are 0 and the totals become 0.
		UpdateParam();
	}

	// バフをキャラクター側に登録する
	public void AddBuffParam( KillBuffParamUnit param )
	{
		// The unit is summed as given, and Init should already have run on it with its per-stack
		// values set.
		m_BuffParams.Add( param );
	}

	// ステータス増幅値を更新する
	private void UpdateParam()
	{
		InitCachedParam();
		// Sums every unit's current values whether or not its HP condition holds; the condition
		// only controls stacking in StackBuff.
		foreach( KillBuffParamUnit p in m_BuffParams )
		{
			addAtkValue += p.addAtkValue;
			addDefValue += p.addDefValue;
			addHitValue += p.addHitValue;
			addAtkRate += p.addAtkRate;
			addDefRate += p.addDefRate;
			addHitRate += p.addHitRate;
			addAtkSpeedRate += p.addAtkSpeedRate;
			addMoveSpeedRate += p.addMoveSpeedRate;
			addDamageCutRate += p.addDamageCutRate;
			addHealUpRate += p.addHealUpRate;
			addActionSkillDamageRate += p.addActionSkillDamageRate;
			addSpOffRate += p.addSpOffRate;
			for (int i = 0; i < 6; ++i)
			{
				addElementNormalUpRateArray[i] += p.addElementNormalUpRateArray[i];
				addElementActionSkillUpRateArray[i] += p.addElementActionSkillUpRateArray[i];
				addElementDamageCutRateArray[i] += p.addElementDamageCutRateArray[i];
			}
			addActionSkillRate += p.addActionSkillRate;
			addNormalDamageUpRate += p.addNormalDamageUpRate;

			addCriticalDamageUpRate += p.addCriticalDamageUpRate;
		}
	}

	// InvokeValueの更新（HP条件とか
	public void SetupInvokeValue( Player player = null )
	{
		// Each unit reads player.Hp, so a player must be passed whenever any unit is registered.
		foreach( var unit in m_BuffParams )
		{
			unit.SetupInvokeValue( player );
		}
	}
}
