/*
 * Accumulates damage across ordered phases, each with a damage threshold and a rate, and turns the
 * total into a damage multiplier while the active state is on. AddDamage fills the total up to the
 * last phase's threshold and advances the phase as thresholds are passed, but only while inactive.
 * Setup turns the state on, and GetDamageRate then scales the current phase's rate by how full the
 * total is. End or Reset clears the total and returns to phase 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class RejectBurstParam
{
	private List<PhaseParam> m_params;

	private int m_currentPhase;  // 現在のフェイズ
	private float m_lastPhaseDamage; // 最終フェイズ値
	private float m_damageRate; // ダメージ倍率
	private float m_currentDamage; // ダメージ蓄積値
	private bool m_isActive; // 魔槍状態

	private RejectBurstParam()
	{
	}

	public RejectBurstParam( List<PhaseParam> PhaseParams )
	{
		// With a null or empty list every field keeps its default and AddDamage returns at once.
		if( PhaseParams == null || PhaseParams.Count == 0 )
		{
			return;
		}

		m_params = PhaseParams;
		m_currentPhase = 0;
		// The last entry's damageMax caps the accumulated damage, and the phase loop in AddDamage
		// expects thresholds that rise with each phase.
		m_lastPhaseDamage = m_params[m_params.Count - 1].damageMax;
		m_damageRate = m_params[m_currentPhase].damageRate;
		m_currentDamage = 0;
		m_isActive = false;
	}

	//=========================================================================
	// ダメージ量を追加する
	//=========================================================================
	public void AddDamage( int addDamage )
	{
		// Accumulation stops once the total is full or while active, so damage taken during the
		// active state isn't counted.
		if( m_params == null ||
			m_params.Count == 0 ||
			IsAccumulationMaxDamage() ||
			m_isActive )
		{
			return;
		}

		// 追加
		m_currentDamage = Mathf.Min( m_currentDamage + addDamage , m_lastPhaseDamage );

		// 次のフェイズに移行したか
		while( m_currentPhase + 1 < m_params.Count &&
			m_currentDamage >= ( m_params[m_currentPhase + 1] ).damageMax )
		{
			// Example: thresholds 0, 100 and 300 in phase 0, adding 350 caps the total at 300 and
			// the loop advances twice, to phase 2.
			UpdatePhase( m_currentPhase + 1 );
		}
	}

	//=========================================================================
	// 魔槍状態セット
	//=========================================================================
	public void Setup()
	{
		m_isActive = true;
	}

	//=========================================================================
	// 魔槍状態終了
	//=========================================================================
	public void End()
	{
		// Only an active state is reset; calling End while inactive keeps the accumulated damage.
		if( !m_isActive )
		{
			return;
		}

		Reset();
	}

	//=========================================================================
	// リセット
	//=========================================================================
	public void Reset()
	{
		m_isActive = false;
		m_currentDamage = 0;
		UpdatePhase( 0 );
	}

	//=========================================================================
	// ダメージ倍率を取得
	//=========================================================================
	public float GetDamageRate()
	{
		// 魔槍状態中はダメージが加算された分倍率を得る ( 0 ~ 10000 )
		if( m_isActive )
		{
			// Example: rate 2.0 with 150 of 300 accumulated gives 1.0.
			return m_damageRate * ( m_currentDamage / m_lastPhaseDamage );
		}

		return 0.0f;
	}

	//=========================================================================
	// 現在のフェイズを取得
	//=========================================================================
	public int GetCurrentPhase()
	{
		return m_currentPhase;
	}

	//=========================================================================
	// 最終フェイズ判定
	//=========================================================================
	public bool IsAccumulationMaxDamage()
	{
		// Exact float equality works because AddDamage clamps the total to this same value.
		return ( m_currentDamage == m_lastPhaseDamage );
	}

	//=========================================================================
	// フェイズを進める
	//=========================================================================
	private void UpdatePhase( int nextPhase )
	{
		m_currentPhase = nextPhase;
		m_damageRate = m_params[m_currentPhase].damageRate;
	}

	public class PhaseParam
	{
		public int damageMax;
		public float damageRate;
	}

}
