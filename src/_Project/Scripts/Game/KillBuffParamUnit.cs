/*
 * Represents one passive skill's stackable bonus. Each public "Unit" value is the bonus for a
 * single stack, and the matching read-only value is that amount multiplied by the current stack
 * count. StackBuff counts calls as steps and adds a stack every BuffStepMax steps until
 * BuffCountMax is reached. An optional HP condition, set with SetParameterUpCheckInfo and given a
 * threshold by SetupInvokeValue, decides through IsEffective whether the owner should stack the
 * unit. Init resets everything, including the limits, so the limits and per-stack values must be
 * set after Init.
 */
using static Refer;
using System;
using UnityEngine;

/// <summary>
/// 撃破引継ぎデータ
/// PassiveSkillとは別物（あっちもってこれないので）
/// 一つが一つのパッシブスキル
/// </summary>
public class KillBuffParamUnit
{
	// 増幅値
	// 攻撃関連
	public float			addAtkValue				{ get; private set; }		//!< 攻撃力基礎値
	public float			addDefValue				{ get; private set; }		//!< 守備力基礎値
	public float			addHitValue				{ get; private set; }		//!< 命中力基礎値
	public float			addAtkRate				{ get; private set; }		//!< 攻撃力増幅
	public float			addDefRate				{ get; private set; }		//!< 守備力増幅
	public float			addHitRate				{ get; private set; }		//!< 命中力増幅
	public float			addAtkSpeedRate			{ get; private set; }		//!< 攻撃速度増幅(正負は攻撃Time増減)

	public float			addMoveSpeedRate		{ get; private set; }		//!< 移動速度増幅(正負は移動Time増減)

	public float			addDamageCutRate		{ get; private set; }		//!< ダメージ率カット(負の場合増幅
	public float			addActionSkillDamageRate	{ get; private set; }	//!< アクションスキルダメージ率増幅
	public float			addHealUpRate			{ get; private set; }		//!< ヒール増幅
	public float			addSpOffRate			{ get; private set; }		//!< SP消費カット(負の場合増幅)

	public float[]			addElementNormalUpRateArray = new float[ System.Enum.GetNames(typeof(ElementType)).Length ]; //!< 属性攻撃力増幅
	public float[]			addElementActionSkillUpRateArray = new float[ System.Enum.GetNames(typeof(ElementType)).Length ]; //!< 属性アクションスキルダメージアップ
	public float[]			addElementDamageCutRateArray = new float[ System.Enum.GetNames(typeof(ElementType)).Length ]; //!< 属性ダメージカット

	public float			addActionSkillRate		{ get; private set; }		//!< アクションスキルダメージ増幅

	public float			addNormalDamageUpRate	{ get; private set; }		//!< 通常ダメージアップ

	public float			addCriticalDamageUpRate	{ get; private set; }		//!< クリティカルアップ

	/// <summary>
	/// Per-stack amounts, set by the caller; UpdateParam multiplies each by m_BuffCount to produce
	/// the property above it.
	/// </summary>
	public float addAtkValueUnit		{ get; set; }
	public float addDefValueUnit		{ get; set; }
	public float addHitValueUnit		{ get; set; }
	public float addAtkRateUnit			{ get; set; }
	public float addDefRateUnit			{ get; set; }
	public float addHitRateUnit			{ get; set; }
	public float addAtkSpeedRateUnit	{ get; set; }
	public float addMoveSpeedRateUnit	{ get; set; }
	public float addDamageCutRateUnit	{ get; set; }
	public float addActionSkillDamageRateUnit	{ get; set; }
	public float addHealUpRateUnit		{ get; set; }
	public float addSpOffRateUnit		{ get; set; }

	public float[] addElementNormalUpRateUnitArray	= new float[ System.Enum.GetNames(typeof(ElementType)).Length ]; //!< 属性攻撃力増幅
	public float[] addElementActionSkillUpRateUnitArray	= new float[ System.Enum.GetNames(typeof(ElementType)).Length ]; //!< 属性アクションスキルダメージアップ
	public float[] addElementDamageCutRateUnitArray = new float[ System.Enum.GetNames(typeof(ElementType)).Length ]; //!< 属性ダメージカット

	public float addActionSkillRateUnit		{ get; set; }
	public float addNormalDamageUpRateUnit	{ get; set; }

	public float addCriticalDamageUpRateUnit { get; set; }

	// 時間経過で強くなっていく系
	private int		m_BuffStep = 0;
	/// <summary>
	/// Step count at which the last stack was gained; the difference from m_BuffStep measures
	/// progress toward the next stack.
	/// </summary>
	private int		m_BuffStepBefore = 0;
	private int		m_BuffCount = 0;
	/// <summary>
	/// With the value 0 StackBuff never adds a stack.
	/// </summary>
	public int		BuffCountMax = 0;			// バフ最大数
	/// <summary>
	/// 0 or 1 means every StackBuff call adds a stack while the cap allows.
	/// </summary>
	public int		BuffStepMax = 0;			// バフをスタックするのに必要なステップ

	// HPによる発動条件
	private bool	isCheckHpCond = false;
	/// <summary>
	/// True means the effect applies at or below the HP threshold; false means at or above it.
	/// </summary>
	public bool		isPinch = false;
	/// <summary>
	/// Fraction of HP used as the threshold, for example 0.3 for 30.
	/// </summary>
	public float	conditionRate { get; set; }
	/// <summary>
	/// HP threshold compared against player.Hp in IsEffective; it stays 0 until SetupInvokeValue
	/// runs.
	/// </summary>
	public int		invokeValue { get; set; }


	// 初期化
	public void Init()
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
		for (int i = 0; i < 6; ++i)
		{
			addElementNormalUpRateArray[i] = 0;
			addElementActionSkillUpRateArray[i] = 0;
			addElementDamageCutRateArray[i] = 0;
		}
		addActionSkillRate = 0;
		addNormalDamageUpRate = 0;

		addCriticalDamageUpRate = 0;

		addAtkValueUnit = 0;
		addDefValueUnit = 0;
		addHitValueUnit = 0;
		addAtkRateUnit = 0;
		addDefRateUnit = 0;
		addHitRateUnit = 0;
		addAtkSpeedRateUnit = 0;
		addMoveSpeedRateUnit = 0;
		addDamageCutRateUnit = 0;
		addHealUpRateUnit = 0;
		addActionSkillDamageRateUnit = 0;
		addSpOffRateUnit = 0;
		for (int i = 0; i < 6; ++i)
		{
			addElementNormalUpRateUnitArray[i] = 0;
			addElementActionSkillUpRateUnitArray[i] = 0;
			addElementDamageCutRateUnitArray[i] = 0;
		}
		addActionSkillRateUnit = 0;
		addNormalDamageUpRateUnit = 0;

		addCriticalDamageUpRateUnit = 0;

		m_BuffStep = 0;
		m_BuffStepBefore = 0;
		m_BuffCount = 0;
		// The limits are zeroed too, so a unit left in this state never stacks until the limits
		// are assigned.
		BuffCountMax = 0;
		BuffStepMax = 0;

		
		isCheckHpCond = false;
		isPinch = false;
		conditionRate = 0;
		invokeValue = 0;
	}

	// バフデータのStackを増やす
	public bool StackBuff( )
	{
		bool isUp = false;
		// Once the cap is reached, steps stop counting as well.
		if( m_BuffCount < BuffCountMax )
		{
			m_BuffStep++;
			// With BuffStepMax 3 and BuffCountMax 2, the 3rd call gives count 1 and the 6th gives
			// count 2; later calls change nothing and return false.
			if( ( m_BuffStep - m_BuffStepBefore ) >= BuffStepMax )
			{
				m_BuffCount++;
				m_BuffStepBefore = m_BuffStep;
				isUp = true;
				UpdateParam( );
			}
		}
		return isUp;
	}

	// バフをクリア
	public void ClearStack()
	{
		m_BuffCount = 0;
		// The step counters reset as well, so after a clear a full BuffStepMax steps are needed
		// again.
		m_BuffStep = m_BuffStepBefore = 0;
		UpdateParam();
	}

	// ステータス増幅値を更新する
	private void UpdateParam()
	{
		// Values are recomputed from the count each time rather than added to, so count 2 with an
		// addAtkRateUnit of 0.05 gives 0.1.
		addAtkValue = m_BuffCount * addAtkValueUnit;
		addDefValue = m_BuffCount * addDefValueUnit;
		addHitValue = m_BuffCount * addHitValueUnit;
		addAtkRate = m_BuffCount * addAtkRateUnit;
		addDefRate = m_BuffCount * addDefRateUnit;
		addHitRate = m_BuffCount * addHitRateUnit;
		addAtkSpeedRate = m_BuffCount * addAtkSpeedRateUnit;
		addMoveSpeedRate = m_BuffCount * addMoveSpeedRateUnit;
		addDamageCutRate = m_BuffCount * addDamageCutRateUnit;
		addHealUpRate = m_BuffCount * addHealUpRateUnit;
		addActionSkillDamageRate = m_BuffCount * addActionSkillDamageRateUnit;
		addSpOffRate = m_BuffCount * addSpOffRateUnit;
		for (int i = 0; i < 6; ++i)
		{
			addElementNormalUpRateArray[i] = m_BuffCount * addElementNormalUpRateUnitArray[i];
			addElementActionSkillUpRateArray[i] = m_BuffCount * addElementActionSkillUpRateUnitArray[i];
			addElementDamageCutRateArray[i] = m_BuffCount * addElementDamageCutRateUnitArray[i];
		}
		addActionSkillRate = m_BuffCount * addActionSkillRateUnit;
		addNormalDamageUpRate = m_BuffCount * addNormalDamageUpRateUnit;
		addCriticalDamageUpRate = m_BuffCount * addCriticalDamageUpRateUnit;
	}

	// HP条件による発動
	public void SetParameterUpCheckInfo( int checkInfo )
	{
		// The last decimal digit selects the mode and the rest is a percentage: 301 gives a pinch
		// condition at 30%, and 500 gives an at-or-above condition at 50%.
		isPinch = ( ( checkInfo % 10 ) == 1 );
		conditionRate = ( checkInfo / 10 ) * 0.01f;
		isCheckHpCond = true;
	}

	// 条件値の更新とか
	public void SetupInvokeValue( Player player )
	{
		// The threshold is fixed at the Hp seen now; with Hp 1000 and rate 0.3 it is about 300,
		// converted by Util.Ftoi. Call it again to follow later Hp changes.
		invokeValue = Util.Ftoi( player.Hp * conditionRate );
	}

	// 効果を発揮していいか確認
	public bool IsEffective( Player player )
	{
		// Units without an HP condition apply at every HP.
		if( isCheckHpCond == false ) return true;

		// HPが条件以下で発動したるのか、条件以上で発動するのか
		if( isPinch ) return ( player.Hp <= invokeValue );

		// Equal HP satisfies both modes.
		return ( invokeValue <= player.Hp );
	}
}
