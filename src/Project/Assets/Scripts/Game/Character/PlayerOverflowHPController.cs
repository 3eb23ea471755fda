/*
 * Tracks HP a player holds above its maximum as one amount, val, capped by limits registered per
 * source type, and plays the start, barrier and end effects for it. RegisterOverFlowHPInfo records
 * limits. EvaluateOverflow decides whether a heal may overflow, then either hands a status hit to
 * the owner or calls Setup directly for the passive path. Setup raises val and plays effects, and
 * OnDamage drains val and calls End once it runs out. OnRemoveBuff and OnResetPassive each drop
 * one source and clamp val to the other's limit. SetOwner must be called before any method that
 * reads the owner.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerOverflowHPController
{
	// オーバーフロー生成用のEffectID
	/// <summary>スタート時のEffectID</summary>
	private int m_startEffectId = START_EFFECT_ID;
	/// <summary>
	/// The working IDs start from these constants, and Setup overwrites them whenever a hit
	/// supplies a positive ID, so later calls keep the last supplied ID. GetEffectIds reports only
	/// the constants.
	/// </summary>
	private const int START_EFFECT_ID = 13523;
	/// <summary>常時再生のEffectID</summary>
	private int m_barrierEffectId = BARRIER_EFFECT_ID;
	private const int BARRIER_EFFECT_ID = 13524;
	/// <summary>終了時のEffectID</summary>
	private int m_endEffectId = END_EFFECT_ID;
	private const int END_EFFECT_ID = 13525;


	private Player m_owner;

	/// <summary>バリアが作られている場合はnull以外が入る</summary>
	private EffectController m_barrierEffect = null;

	/// <summary>
	/// One registered limit for a source type. Entries with a limit of 0 or less are invisible to
	/// FindOverflowInfoIndex, so registering that type again appends a second entry instead of
	/// merging.
	/// </summary>
	public class OverFlowInfo
	{
		public Type type;
		public int maxOverflowVal;	// オーバーフロー上限値

		public OverFlowInfo( Type _type , int _maxOverflowVal )
		{
			type = _type;
			maxOverflowVal = _maxOverflowVal;
		}
	}

	private List<OverFlowInfo> m_overflowInfoList = new List<OverFlowInfo>();


	/// <summary>オーバーフロー量</summary>
	public XorInt val;

	/// <summary>
	/// Set by OnResetPassive and cleared by Setup; while set, OnRemoveBuff ends the overflow even
	/// if a passive entry remains.
	/// </summary>
	private bool m_isPassiveReset;

	public PlayerOverflowHPController()
	{
	}

	public void SetOwner( Player owner )
	{
		m_owner = owner;
	}

	private int FindOverflowInfoIndex( Type type )
	{
		// Returns the index of the entry of this type with the highest limit, or -1. The running
		// maximum starts at 0, so entries with a limit of 0 or less never match. Example: limits
		// 50 and 80 give the index of the 80 entry.
		int index = -1;

		// 上限値の高い物を探す
		int maxOverflowVal = 0;
		for( int i = 0; i < Util.Size( m_overflowInfoList ); i++ )
		{
			if( m_overflowInfoList[i].type == type &&
				m_overflowInfoList[i].maxOverflowVal > maxOverflowVal )
			{
				index = i;
				maxOverflowVal = m_overflowInfoList[i].maxOverflowVal;
			}
		}

		return index;
	}

	//=========================================================================
	// オーバーフロー上乗せ寸前に呼ばれる セルフ上乗せ、変身系パッシヴ切れ
	// AttackTable.HitData.Param
	//  num0:上乗せ量
	//  statVal1:startEffectId
	//  num2 :barrierEffectId(ボヨヨンバリア)
	//  num3
	//  statGain:最大オーバーフロー値
	//  statVal2:endEffectId
	//=========================================================================
	public void Setup( AttackTable.HitData hit , Type type )
	{
		m_isPassiveReset = false;

		// With no usable entry for the type, the first registered entry's limit is used.
		int index = FindOverflowInfoIndex( type );
		if( !Util.Within( m_overflowInfoList , index ) )
		{
			// 情報がないなら0番目を使う
			index = 0;
		}

		// 上乗せ情報から今回上乗せするHP量
		int addVal = GetInitOverFlowHp( hit , m_owner.MaxHp );


		// 通常のセルフ上乗せの時上乗せ量初期化
		if( val < addVal )
		{
			// val only rises here, and the amount is capped by the entry's limit. Example: limit
			// 300, addVal 500 and val 100 give val 300; with val 400 and addVal 350 it stays 400.
			val = Mathf.Min( m_overflowInfoList[index].maxOverflowVal , addVal );
		}

		// エフェクト再生
		if( m_owner.gameObject.activeInHierarchy )
		{
			// A positive ID in the hit replaces the stored one for this and later calls; zero or
			// less keeps the previous ID.
			if( hit.statVal1 > 0 )
			{
				m_startEffectId = hit.statVal1;
			}

			// スタート時のエフェクト再生
			Singleton<EffectManager>.I.Create( m_startEffectId , m_owner.statusTransform );

			if( hit.num2 > 0 )
			{
				// The old barrier is destroyed before the ID changes, because PlayBarrierEffect
				// only creates a barrier when none is alive.
				Singleton<EffectManager>.I.Destroy( m_barrierEffect , true );
				m_barrierEffectId = hit.num2;
			}

			// バリアエフェクトの再生
			PlayBarrierEffect();
		}

		// Taken even when the owner is inactive, so a later End uses it.
		if( hit.statVal2 > 0 )
		{
			m_endEffectId = hit.statVal2;
		}
	}

	/// <summary>
	/// このクラスに関わるオーバーフローエフェクトのリスト取得
	/// </summary>
	static public int[] GetEffectIds()
	{
		// Gives the default constants, not IDs a hit may have substituted.
		return new int[] { START_EFFECT_ID, BARRIER_EFFECT_ID, END_EFFECT_ID };
	}


	/// <summary>
	/// オーバーフロー値が入っているか
	/// </summary>
	public bool IsHpOverflow()
	{
		return val > 0;
	}

	/// <summary>
	/// 通常回復でオーバーフロー可能か
	/// </summary>
	public bool CanHpOverflowByNormalHeal()
	{
		return HasPassiveOverflow();
	}

	/// <summary>
	/// パッシブ持ちか
	/// </summary>
	public bool HasPassiveOverflow()
	{
		int index = FindOverflowInfoIndex( Type.Passive_HPOverFlow );
		if( !Util.Within( m_overflowInfoList , index ) )
		{
			return false;
		}
		return m_overflowInfoList[index].maxOverflowVal > 0;
	}

	/// <summary>
	/// 最大オーバーフロー量の取得
	/// </summary>
	public int GetMaxOverflowVal( Type type )
	{
		// Always reads the passive entry's limit, returning 0 when none is registered.
		int index = FindOverflowInfoIndex( Type.Passive_HPOverFlow );
		if( !Util.Within( m_overflowInfoList , index ) )
		{
			return 0;
		}
		return m_overflowInfoList[index].maxOverflowVal;
	}

	/// <summary>
	/// オーバーフロー上限値登録
	/// </summary>
	public void RegisterOverFlowHPInfo( Type type , int maxOverflowVal )
	{
		UpdateOverflowInfo( type , maxOverflowVal );
	}

	/// <summary>
	/// オーバーフロー上限値登録
	/// </summary>
	//=========================================================================
	// AttackTable.HitData.Param
	//  num0         : 最大オーバーフロー値の上限
	//  status.value : max % * 100
	//  statGain     : 最大オーバーフロー値
	//=========================================================================
	public void RegisterOverFlowHPInfo( Type type , AttackTable.HitData hit )
	{
		// ヒットの最大オーバーフロー値取得
		int maxOverflowVal = hit.num0;
		// statGain can only lower num0. Example: num0 500 and statGain 300 register 300, while
		// statGain 0 keeps 500.
		if( hit.statGain > 0 )
		{
			maxOverflowVal = Mathf.Min( maxOverflowVal , hit.statGain );
		}

		UpdateOverflowInfo( type , maxOverflowVal );
	}

	/// <summary>
	/// オーバーフロー情報の更新
	/// </summary>
	private void UpdateOverflowInfo( Type type , int maxOverflowVal )
	{
		int index = FindOverflowInfoIndex( type );

		// 無かったら追加
		if( !Util.Within( m_overflowInfoList , index ) )
		{
			m_overflowInfoList.Add( new OverFlowInfo( type , maxOverflowVal ) );
			// A new type is appended; an existing one keeps the larger of its old and new limits,
			// so a lower registration never shrinks it.
			return;
		}

		// あったら大きい方を採用
		m_overflowInfoList[index].maxOverflowVal = Mathf.Max( m_overflowInfoList[index].maxOverflowVal , maxOverflowVal );
	}


	// バリアエフェクトを再生する
	public void PlayBarrierEffect()
	{
		// No barrier is shown for an inactive owner or an empty overflow.
		if( !m_owner.gameObject.activeInHierarchy )
		{
			return;
		}

		if( val <= 0 )
		{
			return;
		}

		// エフェクト再生
		if( m_barrierEffect == null || m_barrierEffect.IsDestroyed == true )
		{
			// Created only when none exists or the previous one has been destroyed, so repeated
			// calls don't stack barriers.
			Transform parent = m_owner.statusTransform;
			// バリアエフェクト
			m_barrierEffect = Singleton<EffectManager>.I.Create( m_barrierEffectId, parent );
			if( m_barrierEffect != null )
			{
				// Attached to the status transform at zero offset and unit scale.
				m_barrierEffect.Parent = parent;
				m_barrierEffect.LocalPosition = Vector3.zero;
				m_barrierEffect.LocalScale = Vector3.one;
				m_barrierEffect.isDependRotation = false;
			}
		}
	}

	// オーバーフローの評価処理
	public void EvaluateOverflow( AttackTable.HitData hit , int overflowValue , Type overflowType )
	{
		// オーバーフロー量が足りてないか、上乗せ方法を持っていない場合は実行不可能
		if( overflowValue <= 0 ||
			( !Singleton<CharacterManager>.I.IsEnableOverFlowHeal( m_owner ) &&
			  !HasPassiveOverflow() ) ||
			Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.Clear ||
			overflowValue < val )
		{
			// Leaves when there is nothing to add, no source allows overflow, the stage is
			// cleared, or the offered amount is below the current val, so a smaller heal never
			// lowers an existing overflow.
			return;
		}

		// ステータス上乗せ
		if( overflowType == Type.Status_HealOverFlow && m_owner.gameObject.activeInHierarchy )
		{
			// Writes the amount into the caller's hit object before passing it to the owner.
			hit.num0 = overflowValue;
			m_owner.SetupHpOverFlowStatus( hit );
		}
		// パッシブ、文字化けステータス上乗せ
		else if( overflowType == Type.Passive_HPOverFlow || !m_owner.gameObject.activeInHierarchy )
		{
			// An inactive owner always takes this path, even for a status overflow. The temporary
			// hit is capped by the passive limit, and Setup then skips its effects because the
			// owner is inactive.
			AttackTable.HitData hitTemp = new AttackTable.HitData();
			hitTemp.num0 = overflowValue;
			hitTemp.statGain = GetMaxOverflowVal( Type.Passive_HPOverFlow );
			Setup( hitTemp , Type.Passive_HPOverFlow );
		}

		// ゲージ表示
		Singleton<InGameManager>.I.InGameUI.SetHpOverflowGauge( true );
	}

	//=========================================================================
	// ダメージ時
	//=========================================================================
	public int OnDamage( int damageValue )
	{
		// Damage is taken from the overflow first. Example: val 100 and damage 150 leave val at
		// -50, so 50 is returned and End removes the barrier; damage of 100 or less returns 0.
		int remain = 0;

		// オーバーフロー量を減らす
		val -= damageValue;

		// 減らして足りなかったらオーバーフロー分を返す
		if( val < 0 )
		{
			remain = -val;
			val = 0;

			End();
		}

		return remain;
	}

	//=========================================================================
	// バフ解除時
	//=========================================================================
	public void OnRemoveBuff( bool playEndEffect )
	{
		// ステータスを上乗せした分を削る
		m_overflowInfoList.RemoveAll( ( OverFlowInfo o ) =>
			{
				// Removes every status entry so the lookup below sees only passive entries.
				return o.type == Type.Status_HealOverFlow;
			}
		);

		// パッシヴの残量確認
		int index = FindOverflowInfoIndex( Type.Passive_HPOverFlow );
		// Example: with no passive entry, or after OnResetPassive, val goes to 0 and the barrier
		// is removed.
		if( !Util.Within( m_overflowInfoList , index ) || m_isPassiveReset )
		{
			// ステータスの残りがなくパッシヴがなかったり、リセットされたら終了
			val = 0;
			End( playEndEffect );
			return;
		}

		// ステータスがなくなったのでパッシヴの上限値に補正する
		OverFlowInfo info = m_overflowInfoList[index];
		// Example: passive limit 200 and val 350 leave val at 200; a val under the limit is kept.
		if( info.maxOverflowVal < val )
		{
			val = info.maxOverflowVal;
		}
	}

	//=========================================================================
	// パッシヴのリセット時
	//=========================================================================
	public void OnResetPassive()
	{
		// The passive entry stays in the list; this flag is what later makes OnRemoveBuff end the
		// overflow instead of falling back to it.
		m_isPassiveReset = true;

		// ステータスの残量確認
		int index = FindOverflowInfoIndex( Type.Status_HealOverFlow );
		if( !Util.Within( m_overflowInfoList , index ) )
		{
			// ステータスの残りがなければ終了
			val = 0;
			// Ends without the end effect.
			End( false );
			return;
		}

		// パッシヴがなくなったのでステータスの上限値に補正する
		OverFlowInfo info = m_overflowInfoList[index];
		if( info.maxOverflowVal < val )
		{
			val = info.maxOverflowVal;
		}
	}

	// オーバーフロー終了処理
	public void End( bool playEndEffect = true )
	{
		// val is cleared even when no barrier exists. The end effect plays only if a barrier was
		// alive, the effect manager is valid and the owner is active.
		val = 0;

		if( Singleton<EffectManager>.IsValid() && m_barrierEffect != null )
		{
			// 終了エフェクト再生
			if( playEndEffect && m_endEffectId > 0 && m_owner.gameObject.activeInHierarchy )
			{
				Singleton<EffectManager>.I.Create( m_endEffectId , m_owner.statusTransform );
			}

			// エフェクト削除
			Singleton<EffectManager>.I.Destroy( m_barrierEffect, true );
			m_barrierEffect = null;
		}
	}

	/// <summary>
	/// 開始時のオーバーフロー値取得
	/// </summary>
	public static int GetInitOverFlowHp( AttackTable.HitData hit, int ownerMaxHp )
	{
		// Clamps num0 by statGain when that is positive, then by max HP. Example: num0 800,
		// statGain 500 and max HP 400 give 400.
		int val = hit.num0;
		if( hit.statGain > 0 &&
			val > hit.statGain )
		{
			val = hit.statGain;
		}
		if( val > ownerMaxHp )
		{
			val = ownerMaxHp;
		}
		return val;
	}

	//=========================================================================
	// 定義
	//=========================================================================
	public enum Type
	{
		None,					// オーバーフロー可能ではない場合
		Status_HealOverFlow,	// ステータス
		Passive_HPOverFlow,		// HP上昇時、オーバーフロー
	}
}
