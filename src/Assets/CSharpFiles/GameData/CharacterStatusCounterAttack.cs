/*
 * While active, each qualifying melee hit on the owner triggers a counter attack on the attacker.
 * The counter uses the next hit entry (orderId + 1) of this status's attack and is attributed to
 * the buffer passed to SetBuffer, together with the skill id and action-up rates captured there.
 * The gap between counters comes from hit.num0 milliseconds, and a positive statVal2 caps the
 * number of counters before the status ends.
 */
using UnityEngine;

public class CharacterStatusCounterAttack : CharacterStatusGoodStatus
{
//変数
	//発動のインターバル時間
	private float m_interval;

	//何回発動したか
	private int m_count;

	//カウンターを行う対象
	private StageObject m_buffer;

	//奥義ゲージ増加率(突いた対象に設定)
	private float m_actionUpRateToTheEnd;

	//奥義獲得量
	private float m_actionUpRate;


	//使用中のスキルID
	private int m_skillId = -1;

	//待機時間タイマー
	private float m_waitingTime = -1f;


//メソッド
	//セットアップ
	public override void Setup( Character c, AttackTable.HitData h )
	{
		//受け取り
		m_interval = h.num0 * 0.001f;
		// num0 is in milliseconds; for example, 500 becomes a 0.5 second interval.
		m_count = 0;

		// h.num2 is passed as the effect id.
		base.Setup( c, h, h.num2 );

		//親クラスのステータス設定
		statusId = GetStatusId();
	}

	protected override int GetStatusId()
	{
		return (int)Refer.Status.RPG;
	}


	//エフェクト時間取得
	protected override float GetEffectTime()
	{
		float effectTime = GetEffectTime( true );
		return owner.GetBuffTime( effectTime );
	}



	public void SetBuffer( StageObject buffer )
	{
		m_buffer = buffer;
		// SetBuffer must run before the first counter, because OnCounter builds the collision from
		// m_buffer.
		m_skillId = buffer.GetCurrentSkillId();

		// 奥義ゲージ増加量を保持しておく
		Player player = m_buffer as Player;
		if( player != null ) {
			m_actionUpRate = player.ActionUpRate;
			m_actionUpRateToTheEnd = player.ActionUpRateToTheEnd;
		}
	}


	//タイマー更新処理
	protected override void UpdateTimer()
	{
		base.UpdateTimer();

		// The wait counts down only while it is at or above zero, and a counter is allowed once it
		// goes negative. An interval of 0.5 blocks counters for about half a second.
		if(m_waitingTime >= 0f)
		{
			m_waitingTime -= owner.DeltaTime3D;
		}
	}


	//カウンターしたときに行う処理
	public override void OnCounter( DamageData damageData )
	{
		if(m_waitingTime >= 0f)
		{
			return;
		}

		Character attacker = damageData.Attacker as Character;
		if( attacker == null )
		{
			return;
		}

		if( damageData.IsProjectileWeapon )
		{
			return;
		}


		//射撃、長距離攻撃では発動しない
		if(damageData.IsLongRange)
		{
			return;
		}

		//自己ヒット排除
		if( owner == damageData.Attacker )
		{
			return;
		}

		//砕け散り
		if( damageData.IsDestruct )
		{
			return;
		}

		//スリップ
		if( damageData.IsSlipDamage )
		{
			return;
		}

		if(damageData.IsParry || damageData.IsJustGurd)
		{
			return;
		}

		// Without a positive attackId there is no hit table to build the counter from.
		if(hit.attackId <= 0)
		{
			return;
		}


		//攻撃発生
		m_waitingTime = m_interval;

		AttackTable.Data attackData = AttackTable.Datas[(int)hit.attackId];
		// The counter uses the hit row right after this status's row in the same attack table
		// entry.
		int orderId = hit.orderId + 1;
		AttackCollision ac = AttackCollision.CreateAttackBoxCollision( m_buffer, m_buffer.gameObject, attackData, orderId, Vector3.zero, Vector3.zero, string.Empty, 1 );
		ac.isForcedCutSpAdd = true;
		ac.skillId = m_skillId;
		ac.attack.ActionUpRate = m_actionUpRate;
		ac.attack.ActionUpRateToTheEnd = m_actionUpRateToTheEnd;

		// The attacker is hurt by a collision whose owner is the buffer, not the status holder.
		attacker.BeHurt( attacker.gameObject, ac );

		//エフェクト 出現予定。なしの場合に-1
		if( 0 < hit.statVal1 ) {
			EffectController effectcon = EffectManager.I.Create( hit.statVal1, owner.transform );
			if( effectcon != null ) {
				effectcon.Parent = owner.transform;
				effectcon.LocalPosition = Vector3.zero;
				effectcon.LocalScale = Vector3.one;
				effectcon.isDependRotation = false;
			}
		}

		if( 0 < hit.statGain ) {
			SoundManager.I.PlaySplitSE( GetSeName(hit.statGain) );
		}


		m_count++;
		//効果回数指定がある場合、回数分迎撃が完了したら終了する
		if( 0 < hit.statVal2)
		{
			// For example, statVal2 = 3 ends the status on the third counter; zero means no limit.
			if(hit.statVal2 <= m_count)
			{
				OnTimeupStatus();
			}
		}
	}
}
