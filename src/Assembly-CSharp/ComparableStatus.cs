/*
 * Lets one instance of a status stay active while other applications wait in a stock list. Setup
 * compares an incoming hit with the active one. An equal value only extends the time. A weaker one
 * is stocked, and a stronger one stocks the current hit and takes over. Stock timers hold the time
 * left beyond the end of the active status. On timeout, HandOver promotes the strongest stock, and
 * the component is destroyed only when the stock list is empty.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class ComparableStatus : CharacterStatus
{
	public class StockData
	{
		public	Character	owner;
		public	AttackTable.HitData 	hitData;
		public	int			skillId;
		public	float		timer;
	}
	
	private	List< StockData >	stockDatas
				= new List< StockData >();

	public	ComparableStatus():base() { }

	/// <summary>
	/// Default rule: the first hit wins when its num0 is at least the second's. Since Setup checks
	/// Equals first, a tie never reaches this call there.
	/// </summary>
	protected virtual bool Compare( AttackTable.HitData hit_1, AttackTable.HitData hit_2 )
	{
		// デフォルト値は今設定されているステータスより 値がより大きいかどうか.
		return hit_1.num0 >= hit_2.num0;
	}

	protected virtual bool Equals( AttackTable.HitData hit_1, AttackTable.HitData hit_2 )
	{
		// デフォルト値は値が同じかどうか
		return hit_1.num0 == hit_2.num0;
	}

	

	protected virtual void LateSetup()
	{
	}

	protected override float GetEffectTime()
	{
		float time = base.GetEffectTime();
		return owner.GetBuffTime( time );
	}

	protected virtual float GetEffectTimeFromHitData( AttackTable.HitData hit )
	{
		float time = 0.0f;
		
		// A positive Num1 is the duration, adjusted by the owner's buff time when there is an
		// owner. Otherwise the default time applies.
		if( hit.Num1 > 0.0f )
		{
			if( owner != null )
			{
				time = owner.GetBuffTime( hit.Num1 );
			}else{
				time = hit.Num1;
			}
		} else {
			// デフォルト値
			time = GetDefaultTime();
		}
		
		return time;
	}

	protected virtual void OverwriteSetUp( StockData data )
	{
		base.Setup( owner, data.hitData, esn );
		
		LateSetup();
		
		// Takes over the stocked remaining time rather than a fresh duration.
		timer = data.timer;
	}

	public override void Setup( Character owner, AttackTable.HitData hitData, int effectId )
	{
		// 初回のセットアップ時か？
		if( hit == null )
		{
			SetupImpl( owner, hitData, effectId );
			LateSetup();
		}
		else if( Equals( hit, hitData ) )
		{
			// Same value: extend only if the new duration is longer than the time left. For
			// example, 3 left and a new 10 gives 7. The stocks lose those 7 because the active
			// status now ends 7 later.
			float time = GetEffectTimeFromHitData( hitData ) - timer;
			// 付与時間が伸びる場合はステータスを上書きして、スタックのタイマーを減らす.
			if( time > 0.0f )
			{
				SetupImpl( owner, hitData, effectId );
				LateSetup();
			
				AllSubStockTimer( time );
			}
		}
		else if( Compare( hit, hitData ) )
		{
			// 値を比べて現在のデータは残す
			OverlapHitData( owner, hitData, effectId );
		}
		else
		{
			// 今の状態は一時ストックデータに中断中を移行して、新データで上書き.
			RestoreHitData( this.owner, hit, esn, timer );
			SetupImpl( owner, hitData, effectId );
			LateSetup();
		
			// ストックは全て減らす.
			AllSubStockTimer( GetEffectTime() );
		}
	}

	protected virtual void SetupImpl( Character owner, AttackTable.HitData hitData, int effectId )
	{
		base.Setup( owner, hitData, effectId );
	}
	
	// ステータスの終了
	public override bool OnTimeupStatus()
	{
		// Returns false when a stocked status takes over, so this component stays alive. Returns
		// true only after it is destroyed.
		if( !HandOver() )
		{
			PreDestroy();
			UnityEngine.Object.Destroy( this );
			return true;
		}
		return false;
	}
	
	// 今のステータスを一旦ストック
	private void RestoreHitData( Character owner, AttackTable.HitData hit, int skillId, float t )
	{
		StockData sd = new StockData(){
			owner	= owner,
			hitData	= hit,
			skillId	= skillId,
			timer	= t
		};
		
		SetStockData( sd );
	}
	
	private void OverlapHitData( Character owner, AttackTable.HitData hit, int skillId )
	{
		float time = GetEffectTimeFromHitData( hit );
		float rate = time - timer;
		if( rate > 0.0f )
		{
			StockData sd = new StockData(){
				owner	= owner,
				hitData	= hit,
				skillId	= skillId,
				timer	= rate
			};
			
			SetStockData( sd );
		}
	}
	
	// ストックのタイマー減らす
	private void AllSubStockTimer( float subTimer )
	{
		int count = stockDatas.Count;
		for( int i=0; i<count; ++i )
		{
			stockDatas[i].timer -= subTimer;
		}
		
		// Stocks that would end before the active status ends are discarded.
		stockDatas.RemoveAll( sd => sd.timer <= 0.0f );
	}
	
	// ステートのあるかのチェック
	private void SetStockData( StockData data )
	{
		int count = stockDatas.Count;
		for( int i=0; i<count; ++i )
		{
			// At most one stock per equal value. A duplicate keeps the longer timer.
			if( Equals( stockDatas[i].hitData, data.hitData ) )
			{
				stockDatas[i].timer = Mathf.Max( stockDatas[i].timer, data.timer );
				return;
			}
		}

		stockDatas.Add( data );
	}
	
	// ステータスの優先度取得
	private int GetSuccessorIdx()
	{
		int count = stockDatas.Count;
		
		if( count == 0 ){
			// 現在オン状態中ストックが無い場合、-1を返す
			return -1;
		}
		
		int sucIdx = 0;
		for( int i=1; i<count; ++i )
		{
			// With >=, ties go to the later entry. For num0 values [3, 5, 5] the result is index
			// 2.
			if( Compare( stockDatas[i].hitData, stockDatas[sucIdx].hitData ) )
			{
				sucIdx = i;
			}
		}

		return sucIdx;
	}

	private bool HandOver()
	{
		int sucStockIdx = GetSuccessorIdx();

		if( sucStockIdx != -1 )
		{
			// 後追いデータ次第で上書きするか.
			OverwriteSetUp( stockDatas[ sucStockIdx ] );
			
			// The bounds check guards against the list changing during the virtual OverwriteSetUp.
			if( stockDatas.Count > sucStockIdx )
			{
				// 削除しておく.
				stockDatas.RemoveAt( sucStockIdx );
			}

			// 次のステータスタイマーを、消費分だけ巻き戻す.
			AllSubStockTimer( timer );
			return true;
		}
		
		return false;
	}
};
