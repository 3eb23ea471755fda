/*
 * Runs a ranged combo stand that fires timed volleys. CreateAtkData builds one AttackData per
 * combo step from the attack table. LongAttack queues the current step's bullet wait times,
 * broadcasts the attack in synchronized co-op and plays that step's clip. UpdateLongAttack counts
 * the waits down and fires each bullet as its wait passes. It also caps the tracked bullets and
 * advances nowCombo once the queue has drained. IsStandAttack matches a hit against the step just
 * fired while any tracked bullet is non-null.
 */
using UnityEngine;

public class ShadowCloneLongAtkStand : ShadowCloneStand
{
    public override void Setup(int id, Character owner, int effectId, int finishEffectId, AttackTable.HitData hit)
	{
        base.Setup(id, owner, effectId, finishEffectId, hit);

        // 射撃コンボスタンドに設定
        standType = (int)StandType.StandTypeLong;
	}

	// 攻撃情報作成
	protected override void CreateAtkData(AttackTable.HitData hit)
	{
        SetupCombo(hit);

		int id						= hit.attackId;
		AttackTable.Data atkTable	= AttackTable.Datas[id];	//攻撃表のデータ
		
		int maxNum = 0;

		// The step count is the sum of lstMaxComboNum; counts of 2 and 3 give 5 AttackData
		// entries.
		for (int i = 0; i < lstMaxComboNum.Count; i++)
		{
			maxNum += lstMaxComboNum[i];
		}

		// 攻撃力用データ格納
		attackData = new AttackData[maxNum];

		AttackTable.HitData atkTableLevel = null;

		for (int i = 0; i < maxNum; i++)
		{
			// Step i reads hit row i + 1, so row 0 is skipped and the table needs at least maxNum
			// + 1 rows; 5 steps use rows 1 to 5.
			atkTableLevel = atkTable.hitDatas[i + 1];
			attackData[i] = new AttackData();
			// num0 and num1 are projectile weapon ids; a value of zero or less leaves that weapon
			// null.
			if (atkTableLevel.num0 > 0)
			{
                //攻撃用データ作成
                attackData[i].projectileWeaponOne = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(atkTableLevel.num0);
			}
			if (atkTableLevel.num1 > 0)
			{
                attackData[i].projectileWeaponTwo = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(atkTableLevel.num1);
			}

			// 攻撃情報1
            if (attackData[i].projectileWeaponOne != null)
			{
				// When weapon one has bursts, the hit data is the row named by the first burst's
				// OrderId; when it has none, the step's own row is used.
				attackData[i].hitOne = (attackData[i].projectileWeaponOne.Bursts.Count <= 0) ? atkTableLevel : atkTable.hitDatas[attackData[i].projectileWeaponOne.Bursts[0].OrderId];
            }
		}
	}

	// 攻撃
	protected override void LongAttack()
	{
		// Steps wrap, so reaching maxComboNum restarts the combo at 0.
		if (nowCombo >= maxComboNum)
		{
			nowCombo = 0;
		}
		
		float ratio = owner.AttackSpeedRate;
		
		BulletBurst();

        // バーストを作るためだけに、マズルがいたので、射撃はバーストに設定せずに単発設定に変更
        if (attackData[nowCombo].projectileWeaponOne != null && attackData[nowCombo].projectileWeaponTwo != null && attackData[nowCombo].projectileWeaponOne.Bullets.Count > 0)
        {
            for (int i = 0; i < attackData[nowCombo].projectileWeaponOne.Bullets.Count; i++)
            {
                var bulletData = attackData[nowCombo].projectileWeaponOne.Bullets[i];
                if (bulletData != null)
                {
                    this.bulletWaitOneList.Add(bulletData.WaitTime);
                    if (this.bulletIntervalTime < bulletData.Interval)
                    {
                        this.bulletIntervalTime = bulletData.Interval;
                    }
                }
            }
        }

        if (CoopManager.IsSynchronize && this.owner.IsOriginal)
        {
            var sendData = new Coop_Model_ShadowCloneStandCrush();
            sendData.bodyId = this.id;
            sendData.type = Coop_Model_ShadowCloneStandCrush.Type.Attack;
            sendData.comboNum = this.nowCombo;
            sendData.specialAttackId = 0;
            sendData.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this.owner);
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(sendData, true);
        }

		SetStandMotionSpeed(ratio);
        // Clips are offset by one from the combo index, so step 0 plays animationClips[1].
        PlayStandAnime(animationClips[nowCombo + 1], true);
        // nowCombo is not advanced here; UpdateLongAttack advances it when every wait has run out.
        attackFlag = true;

        // カウントアップは通常攻撃(連射)が終了したら行う
	}
	
	// 攻撃中アップデート
	protected override void UpdateLongAttack()
	{
		if (!this.isWaitBullet())
		{
			return;
		}
		
		IState state = owner.StateContext.CurrentState;
        // If the owner enters a warp state, pending bullets are cancelled instead of fired.
        if (state is CharacterStateWarp)
        {
            BulletCancel();
            return;
        }

		bool isFicint = true;
		
		int waitCount = this.bulletWaitOneList.Count;
		for (int i = 0; i < waitCount; i++)
		{
			// Entries below zero have already fired and are skipped; an entry that starts below
			// zero never fires. Waits scale with standSpeed: a 0.3 wait at standSpeed 1.5 runs out
			// after 0.2 of DeltaTime3D.
			if (this.bulletWaitOneList[i] >= 0)
			{
				isFicint = false;
				this.bulletWaitOneList[i] -= Singleton<TimeManager>.I.DeltaTime3D * standSpeed;

				// 弾生成
				if (this.bulletWaitOneList[i] < 0)
				{
					// 弾情報作成
					int burretId             = attackData[nowCombo].projectileWeaponTwo.burretId;
					int attackValue          = this.owner.GetAttackValue(this.attackData[nowCombo].hitOne);
                    var bulletData           = attackData[nowCombo].projectileWeaponOne.Bullets[i];

					// Weapon two gives the bullet id; weapon one's matching bullet gives speed,
					// rotation and an offset added to shootPos.
					BulletController bullet = owner.Shoot(this.attackData[nowCombo].hitOne, burretId, bulletData.Speed, bulletData.Rotate, null, shootPos.localPosition + bulletData.Offset, attackValue, owner.Hit);
                    if (!Singleton<GlobalDataManager>.I.m_Player.info.IsShadowCloneGainSP)
                    {
                        bullet.attackCollision.isForcedCutSpAdd = true;
                    }

					// 最大表示数以上になったら古い弾は消す
					this.bulletControllerOneList.Add(bullet);
					// Tracked bullets are capped at bulletLimitNum; with a limit of 3, the fourth
					// shot bursts the oldest and drops it from the list.
					if (this.bulletControllerOneList.Count > bulletLimitNum)
					{
						var firstObj = this.bulletControllerOneList[0];
						if (firstObj != null)
						{
							firstObj.Burst();
						}
						this.bulletControllerOneList.RemoveAt(0);
					}
				}
			}
		}
		
		// バースト生成中のスピードバースト生成に対応
		if (isFicint && this.bulletWaitOneList.Count > 0)
		{
			// When nothing is left to count down, the queue is cleared and the combo moves on.
			this.bulletWaitOneList.Clear();
		}
		
		// 待ちが終わったら次へ
        if (isFicint)
        {
            nowCombo++;
        }


		return;
	}
    
    // 攻撃情報が同じか判定(ストックされた弾同士で比較)
    public override bool IsStandAttack(int attackId, int orderId)
    {
        if (!attackFlag)
        {
            return false;
        }

        // nowCombo has already moved past the step that fired, so the previous index is
        // range-checked.
        int tmpNowCombo = nowCombo - 1;
        if (tmpNowCombo < 0 || tmpNowCombo >= maxComboNum)
        {
            return false;
        }

        var data = attackData[nowComboIndex - 1];

        foreach (var bullet in bulletControllerOneList)
        {
            if (bullet == null)
            {
                continue;
            }
            // The match tests the step's data, not the bullet itself; any non-null tracked bullet
            // is enough.
            if (data.projectileWeaponOne != null && data.hitOne.attackId == attackId && data.projectileWeaponOne.Bursts.Count > 0 && data.projectileWeaponOne.Bursts[0].OrderId == orderId)
            {
                return true;
            }
        }

        return false;
    }

    // スタンド情報削除
    protected override void RemoveStand()
    {
        owner.RemoveStatus(Refer.Status.ShadowCloneLongAtkStand);
    }
}
