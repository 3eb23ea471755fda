/*
 * Turns burning into a spreading burn. SetupSuperiorBurning decodes packed hit values, runs the
 * burning setup, registers a debuff that halves the owner's attack and defense, and counts the
 * flame on the owner. While the stage is playing, every three seconds of 3D time the owner sets
 * fire to each other living enemy that is not already burning and is within range. The range comes
 * from the thousands part of statVal1, and the fire uses a collision built from the stored attack
 * id and the next order id. OnDestroy removes the debuff.
 */
using UnityEngine;

public class CharacterStatusSuperiorBurning : CharacterStatusBurning
{
    public static readonly int EFFECT_ID_EX = 12521;
    protected static readonly float ScatterIntervalTimne = 3.0f;
    protected static readonly float debufParamRate = -0.5f;
    protected static readonly BuffParamData.Param debufParam = new BuffParamData.Param()
                                                                {
                                                                    atkUpRate = debufParamRate, defUpRate = debufParamRate,
                                                                };

    protected float scatterSqrtDistance = 0;
    protected float scatterTimer = 0;
    protected StageObject burnAttacker;
    protected int attackId;
    protected int orderId;

    public CharacterStatusSuperiorBurning() : this(EFFECT_ID_EX, (int)Refer.Status.SuperiorBurning) { }
    public CharacterStatusSuperiorBurning(int effectId, int statusId)
    {
        this.burningEffectId = effectId;
        this.burningStatusId = statusId;
    }

    /// <summary>
    /// Returns the thousands part of statVal2; for example, 12005 gives 12. A null hit gives 0.
    /// </summary>
    public static int CalcSuperiorBurningLimit(AttackTable.HitData hit)
    {
        if (hit == null)
        {
            return 0;
        }
        
        return (hit.statVal2 / 1000);
    }

    /// <summary>
    /// Keeps only the last three digits of each value; for example, statVal1 = 8040 sets Num0 to
    /// 40.
    /// </summary>
    private static void ConvertSuperiotBurningData(ref AttackTable.HitData hit)
    {
        if (hit == null)
        {
            return;
        }

        hit.Num0 = hit.statVal1 - (hit.statVal1 / 1000) * 1000;
        hit.Num1 = hit.statVal2 - (hit.statVal2 / 1000) * 1000;
    }

    public void SetupSuperiorBurning(Character chr, AttackTable.HitData hit, StageObject attacker)
    {
        ConvertSuperiotBurningData(ref hit);

		this.CreateBurningData(hit);

        this.Setup(chr, hit, attacker);
        this.RegisterDebuffParamDown();

        owner.superiorFlameCount++;
        // Integer division: statVal1 = 8040 gives a range of 8, which is stored squared as 64 so
        // it can be compared with squared distances without a square root.
        var dist = hit.statVal1 / 1000;
        scatterSqrtDistance = dist * dist;
        scatterTimer = 0;
        burnAttacker = attacker;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        this.RemoveDebuffParamDown();
    }

    protected override void Update()
    {
        // Outside the playing state neither the scatter timer nor the base burn update runs.
        if (Singleton<StageManager>.IsValid() &&
            null != Singleton<StageManager>.I.StateContext &&
            !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return;
        }

        if (!Singleton<TimeManager>.IsValid())
        {
            return;
        }

        scatterTimer += Singleton<TimeManager>.I.DeltaTime3D;
        if (scatterTimer >= ScatterIntervalTimne)
        {
            this.OnOverScatterTime();
        }

        base.Update();
    }

    private void CreateBurningData(AttackTable.HitData hit)
    {
        attackId = hit.attackId;
        // The scatter attack uses the hit entry that follows the one that applied this burn.
        orderId = hit.orderId + 1;
    }

    private AttackCollision CreateBurningAttackCollision()
    {
        var attackCollision = AttackCollision.CreateAttackBoxCollision(
			burnAttacker,
			burnAttacker.gameObject,
			AttackTable.Datas[this.attackId],
			orderId,
			Vector3.zero, Vector3.zero,
			string.Empty, 1.0f);
        attackCollision.attack.IsStatusOnly = true;
        return attackCollision;
    }
    
    private void OnOverScatterTime()
    {
        scatterTimer = 0;

        if (Singleton<CharacterManager>.IsValid() == false)
        {
            return;
        }

        var enemyList = Singleton<CharacterManager>.I.GetEnemies(false);
        if (null == enemyList)
        {
            return;
        }

        // Only x and z are compared, so height differences are ignored.
        Vector2 sqrDist = Vector2.zero;
        for (int i = 0; i < enemyList.Count; ++i)
        {
            // 自分の場合、続行
            if (object.ReferenceEquals(this.owner, enemyList[i]))
            {
                continue;
            }

            if (!enemyList[i].IsAlive())
            {
                continue;
            }

            // すでに燃えている場合、続行
            if (enemyList[i].GetStatus(Refer.Status.Burning) != null ||
                enemyList[i].GetStatus(Refer.Status.SuperiorBurning) != null)
            {
                continue;
            }

            // 距離が範囲外の場合、続行
            sqrDist.x = this.owner.myTransform.position.x - enemyList[i].myTransform.position.x;
            sqrDist.y = this.owner.myTransform.position.z - enemyList[i].myTransform.position.z;
            if (sqrDist.sqrMagnitude > scatterSqrtDistance)
            {
                continue;
            }

            // Each target gets a fresh status-only collision from the burning attacker.
            var attackCollision = this.CreateBurningAttackCollision();
            enemyList[i].BeHurt(burnAttacker.gameObject, attackCollision);
        }
    }

    private void RegisterDebuffParamDown()
    {
        if (this.owner == null)
        {
            return;
        }
        // Registered and removed under burningStatusId; every instance shares the static debuff of
        // -0.5 for attack and defense.
        this.owner.BuffParams.RegisterParam(this.burningStatusId, debufParam);
    }

    private void RemoveDebuffParamDown()
    {
        if (this.owner == null)
        {
            return;
        }
        this.owner.BuffParams.RemoveParam(this.burningStatusId);
    }
}
