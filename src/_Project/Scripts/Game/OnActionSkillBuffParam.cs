/*
 * Sums the bonuses of every registered ActionSkillBuffParamUnit into cached totals. StackBuff
 * advances every unit without checking conditions, while UpdateParam, when given a player, adds
 * only the units whose IsEffective holds for that player. Each unit recalculates its own values
 * before it is added. Init must run before AddBuffParam, StackBuff or ClearStack, because it
 * creates the list. UpdateParam is public so callers can refresh the totals when a player's state
 * changes.
 */
using static Refer;
using System;
using System.Collections.Generic;
using UnityEngine;

public class OnActionSkillBuffParam
{

	/// <summary>
	/// Created on the first Init and kept across later Init calls.
	/// </summary>
	private List<ActionSkillBuffParamUnit> m_BuffParams;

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
	public float[] addElementUpRateArray = new float[System.Enum.GetNames(typeof(ElementType)).Length];

	// ダメージ量関係
	public float addActionSkillRate { get; private set; }
	public float addAtkNormDamage { get; private set; }

	// センサー半径
	public float addSensorRadiusUp { get; private set; }

	// 再使用可能時間短縮
	public float addReduceChargeTimeRate { get; private set; }

	// クリティカルダメージ（撃破したらきえる
	public float addCriticalDamageUpRate { get; private set; }

	// 初期化
	public void Init()
	{
		InitCachedParam();
		// Only the cached totals are zeroed; the units already registered remain.
		if( m_BuffParams == null ) m_BuffParams = new List<ActionSkillBuffParamUnit>();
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
		// Covers element indices 0 to 5 of the normal and action-skill arrays.
		for (int i = 0; i < 6; ++i)
		{
			addElementNormalUpRateArray[i] = 0;
			addElementActionSkillUpRateArray[i] = 0;
		}
		addActionSkillRate = 0;
		for (int i = 0; i < 6; ++i)
		{
			addElementUpRateArray[i] = 0;
		}
		addAtkNormDamage = 0;
		addSensorRadiusUp = 0;
		addReduceChargeTimeRate = 0;

		addCriticalDamageUpRate = 0;
	}

	// バフデータのStackを増やす
	public bool StackBuff(Player player = null)
	{
		bool isUp = false;
		// Unlike the kill-buff version, every unit is stacked whatever its condition; conditions
		// only filter the summing step.
		foreach( var b in m_BuffParams )
		{
			isUp |= b.StackBuff();
		}

		// The player is passed on so the rebuilt totals follow that player's conditions, or
		// include every unit when it is null.
		if( isUp ) UpdateParam( player );

		return isUp;
	}

	// バフをクリア
	public void ClearStack(Player player = null)
	{
		foreach( var b in m_BuffParams )
		{
			b.ClearStack();
		}
		// Recalculates even if no unit changed, so the totals match the cleared state.
		UpdateParam( player );
	}

	// バフをキャラクター側に登録する
	public void AddBuffParam( ActionSkillBuffParamUnit param )
	{
		m_BuffParams.Add( param );
	}

	// ステータス増幅値を更新する
	public void UpdateParam( Player player = null )
	{
		InitCachedParam();
		foreach( ActionSkillBuffParamUnit p in m_BuffParams )
		{
			// A null player skips the condition check, so every unit is summed.
			if( player != null && p.IsEffective( player ) == false ) continue; // 条件の合致確認
			// Each unit recalculates its own values before they are read, so the totals never use
			// a unit's old values.
			p.UpdateParam();
			AddParam( p );
		}
	}

	// InvokeValueの更新（HP条件とか
	public void SetupInvokeValue( Player player = null )
	{
		// Refreshes each unit's HP-based threshold; UpdateParam uses the result the next time it
		// checks a unit's condition.
		foreach( var unit in m_BuffParams )
		{
			unit.SetupInvokeValue( player );
		}
	}

	/// <summary>
	/// Adds one unit's current values to the totals; the caller must have zeroed them first through
	/// InitCachedParam.
	/// </summary>
	private void AddParam( ActionSkillBuffParamUnit p )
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
		}
		addActionSkillRate += p.addActionSkillRate;
		for (int i = 0; i < 6; ++i)
		{
			addElementUpRateArray[i] += p.addElementUpRateArray[i];
		}
		addAtkNormDamage += p.addAtkNormDamage;
		addSensorRadiusUp += p.addSensorRadiusUp;
		addReduceChargeTimeRate += p.addReduceChargeTimeRate;

		addCriticalDamageUpRate += p.addCriticalDamageUpRate;
	}
}
