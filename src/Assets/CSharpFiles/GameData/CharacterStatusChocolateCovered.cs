/*
 * Makes nearby enemies target and fixate on the owner while the status lasts. Setup reads the
 * attract range, duration and effect id from the hit data, using one field layout for NRW hits and
 * another for the others. The private Setup then calls base setup, sets the CHOCO status id,
 * optionally tints the owner and starts the timer. On each slip tick, Attract hands the owner to
 * enemies in range that have no target, and gives enemies that do have a target an infinite hate
 * entry for the owner. m_isChocoEffectFlag picks a ground effect with a colour tint, or the base
 * effect with no tint.
 */
using UnityEngine;

public class CharacterStatusChocolateCovered : CharacterStatusSpaceTimeEffectBase
{
	//変数
	private float effectTime;

	//引き寄せる距離
	private float attractRange = 20f;

	//引き寄せ対象に上書き注目度
	private float hateAccumulation = float.PositiveInfinity;

	//エフェクトID
	private int m_effectId = 4156;

	//ID非表示フラグ
	private bool m_isChocoEffectFlag = true;

	//チョココーティングエフェクトの色
	private readonly Color statusColor = new Color( 0.627f, 0.392f, 0.235f );


	//メソッド
	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		// The default time is set first, so any hit field at zero or below keeps it. For example,
		// an NRW hit with statVal1 = 15 and statVal2 = 0 gives a range of 15 and the default time.
		effectTime = GetDefaultTime();

		//ナノワイヤの場合
		if(hit.stat == (int)Refer.Status.NRW)
		{
			//引き寄せる距離
			if(hit.statVal1 > 0)
			{
				attractRange = hit.statVal1;
			}

			//効果時間
			if(hit.statVal2 > 0)
			{
				effectTime = hit.statVal2;
			}
		}
		//通常のチョコの場合
		else
		{
			//引き寄せる距離
			if(hit.Num0 > 0)
			{
				attractRange = hit.Num0;
			}

			//効果時間
			//挙動確認が重たいのでデフォルト値を入れておく
			if(hit.Num1 > 0)
			{
				effectTime = (float)hit.Num1;
			}

			//ID非表示
			if(hit.Num2 > 0)
			{
				// A positive Num2 swaps in its own effect id and clears the flag, so PlayEffect
				// uses the base effect and no status colour is set or removed.
				m_isChocoEffectFlag = false;
				//エフェクトID
				m_effectId = (int)hit.Num2;
			}
		}
		Setup( owner );
	}


	//拡張セットアップ
	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		effectTime = GetDefaultTime();

		//効果時間
		if(weaponParamStatVal2 > 0)
		{
			// Neither hit nor weaponParamStatVal1 is read here, so the range and effect id keep
			// their current values.
			effectTime = weaponParamStatVal2;
		}

		Setup(owner);
	}

	private void Setup( Character owner )
	{
		//親クラスのセットアップを呼ぶ
		base.Setup( owner, hit, m_effectId );

		//ステータスタイプの設定
		statusId = (int)Refer.Status.CHOCO;

		//キャラクターにステータスの色を設定する
		if(m_isChocoEffectFlag)
		{
			owner.SetStatusColor( this, statusColor );
		}

		//タイマーの設定
		timer = effectTime;
	}

	//接触対象を自分に引き付ける処理
	private void Attract()
	{
		// Both checks share the same range test against attractRange.
		foreach( Character enemy in CharacterManager.I.GetEnemies( false ) ) {

			//ターゲットが無い場合はこっちにターゲットを設定する
			bool distanceFlag = Vector3.Distance( enemy.transform.position, owner.transform.position ) < attractRange;
			bool noTareget = enemy.targetObject == null;
			if( noTareget && distanceFlag )
			{
				enemy.SetTargetObject( owner );
			}

			//引き寄せる対象が自分をFocusしてない場合注目度を設定する
			if( distanceFlag && enemy.targetObject != null && (enemy.ContainsHateMap(owner) == false) )
			{
				// The ContainsHateMap guard keeps repeated slip ticks from adding a second entry
				// for the owner to the same enemy.
				enemy.HateMap.Add( new Character.HateWrapper(owner, new Hate { Accumulation = hateAccumulation, Volatilization = 0f }) );
			}
		}
	}


	//エフェクト再生
	protected override void PlayEffect( int id )
	{
		if(m_isChocoEffectFlag)
		{
			PlayEffectGround(id);
		}
		else
		{
			base.PlayEffect( id );
		}
	}

	//効果時間の取得
	protected override float GetEffectTime()
	{
		// Zero or a negative time falls back to GetDefaultTime.
		return (effectTime > 0) ? effectTime : GetDefaultTime();
	}

	//スリップ中に続けて行う処理
	protected override void OnSlipAction()
	{
		Attract();
	}

	//破棄した時に行う処理
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// The colour is removed only under the same flag that set it in Setup.
		if(m_isChocoEffectFlag)
		{
			//キャラクターのステータスカラーをリセットする
			owner.RemoveStatusColor( this );
		}
	}
}
