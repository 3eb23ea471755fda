/*
 * Makes a circling funnel into a shield that swaps between an open and a broken state. Start saves
 * the shield's own data and opens the shield; SetParentMonster saves the parent's data. Damage and
 * Death go to the current state: death while the parent lives only breaks the shield, and a broken
 * shield passes damage to the parent. Update calls the state's Loop, so the broken state counts up
 * to the repair time and opens the shield again. Each change calls Exit on the old state before
 * Entry on the new one.
 */
using UnityEngine;

/// <summary>
/// シールドを張るモンスターの基底
/// </summary>
public abstract class ShieldMonster : RotateFunnel
{
    /// <summary>
    /// These four fields hold the two data sets the states swap between; the shield's are saved in
    /// Start and the main body's in SetParentMonster.
    /// </summary>
    protected MonsterTable.Data shieldMonsterData;
    protected InGameManager.Enemy shieldEnemyData;
    protected MonsterTable.Data mainBodyMonsterData;
    protected InGameManager.Enemy mainBodyEnemyData;

    // シールドになっている状態のステート
    ShieldStateBase currentShieldState;

    protected abstract float GetShieldRepairTime { get; }
    protected abstract int GetShieldEffectId { get; }
    protected abstract int GetShieldBreakEffectId { get; }
    protected abstract float GetShieldBreakEffectLifeTime { get; }

    #region ShieldState
    /// <summary>
    /// シールドの状態のベースクラス
    /// </summary>
    protected abstract class ShieldStateBase
    {
        protected ShieldMonster owner;
        public ShieldStateBase(ShieldMonster owner) { this.owner = owner; }
        public abstract int Damage(DamageData damage);
        public abstract void Entry();
        public abstract void Loop();
        public abstract void Exit();
    }

    /// <summary>
    /// シールドが張ってある時
    /// </summary>
    protected class OpenShieldState : ShieldStateBase
    {
        EffectController shieldEffect;
        public OpenShieldState(ShieldMonster owner) : base(owner) { }
        /// <summary>
        /// Returning -1 tells ShieldMonster.Damage to apply the hit to the shield itself.
        /// </summary>
        public override int Damage(DamageData damage) { return -1; }
        public override void Entry()
        {
            owner.ChangeShieldMonsterData();
            shieldEffect = Singleton<EffectManager>.I.Create(owner.GetShieldEffectId, owner.myTransform);
            shieldEffect.Parent = owner.myTransform;
            shieldEffect.LocalRotation = Quaternion.identity;
            shieldEffect.LocalScale = Vector3.one;

            // Each opening, including the first one from Start, refills HP to the current max.
            owner.Hp = owner.MaxHp;
        }
        public override void Loop() { }
        public override void Exit()
        {
            DestroyShieldEffect();
        }
        public void DestroyShieldEffect()
        {
            if (shieldEffect)
            {
                Singleton<EffectManager>.I.Destroy(shieldEffect, true);
            }
        }
    }

    /// <summary>
    /// シールドが壊れた時
    /// </summary>
    protected class BreakShieldState : ShieldStateBase
    {
        float currentShieldRepairTimer;

        public BreakShieldState(ShieldMonster owner) : base(owner) { }

        /// <summary>
        /// While broken, the hit goes to the parent and the parent's result is returned.
        /// </summary>
        public override int Damage(DamageData damage) { return owner.parentMonster.Damage(damage); }
        public override void Entry()
        {
            // Switches to the parent's data, so while broken the funnel uses the main body's
            // parameters.
            owner.ChangeMainBodyMonsterData();
            var effect = Singleton<EffectManager>.I.Create(owner.GetShieldBreakEffectId, owner.myTransform);
            // The break effect does not follow the funnel's position or rotation, and it ends
            // after the set lifetime.
            effect.isDependPosition = false;
            effect.isDependRotation = false;
            effect.SetLifeTime(owner.GetShieldBreakEffectLifeTime);

            owner.HideHpBar();
            // Sets HP to 1 with the HP bar hidden.
            owner.Hp = 1;
            currentShieldRepairTimer = 0.0f;
        }
        public override void Loop()
        {
            // Once the parent is dead the timer stops, so the shield is not repaired.
            if (owner.parentMonster.IsDead())
            {
                return;
            }
            currentShieldRepairTimer += Singleton<TimeManager>.I.DeltaTime3D;
            if (currentShieldRepairTimer >= owner.GetShieldRepairTime)
            {
                // When the timer reaches GetShieldRepairTime this state switches to an open
                // shield, which runs this state's Exit first.
                owner.ChangeShieldState(new OpenShieldState(owner));
            }
        }
        public override void Exit()
        {
            // Shield data comes back before the open state's Entry sets it again.
            owner.ChangeShieldMonsterData();
        }
    }
    #endregion

    #region MonoBehaviour
    protected override void Start()
    {
        base.Start();

        // モンスターデータをバックアップしておく
        shieldMonsterData = GetMonsterData();
        shieldEnemyData = stageEnemyData;
        ChangeShieldState(new OpenShieldState(this));
    }
    protected override void Update()
    {
        base.Update();
        if (currentShieldState != null)
        {
            currentShieldState.Loop();
        }
    }
    #endregion

    #region パラメータや死亡処理等のモンスター行動系処理
    /// <summary>
    /// シールドを使用する場合
    /// </summary>
    public override int Damage(DamageData damage)
    {
        // The state decides where damage goes; a negative result means the shield takes the hit.
        var gotDamage = currentShieldState.Damage(damage);
        if (gotDamage < 0)
        {
            return base.Damage(damage);
        }
        return gotDamage;
    }

    /// <summary>
    /// 消滅処理であり、実際の死亡処理ではないので、親モンスターの状態で変更する
    /// </summary>
    public override void Death()
    {
        // 既に親モンスターが死んでいたら消える
        if (parentMonster.IsDead())
        {
            // Exit runs first, so an open shield's effect is removed (or a broken shield's data
            // restored) before the object is destroyed.
            currentShieldState.Exit();
            base.Death();
            Destroy(gameObject);
        }
        // シールドが破壊されてしまったらシールドが壊れた状態にしておく
        else if (!(currentShieldState is BreakShieldState))
        {
            ChangeShieldState(new BreakShieldState(this));
        }
    }

    protected override void SetUpParam()
    {
        // Replaces the base setup. Unlike RotateFunnel, only gravity is turned off here, so the
        // shield can still be hit and targeted.
        IsGravity = false;
    }
    protected override CharacterController SetupCharacterController() { return null; }
    public override bool IsDisplayMinimap() { return false; }

    public override bool HasAI() { return false; }

    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac) { return true; }
    public override StageObject GetHandlingTargetObject()
    {
        return TargetObject;
    }
    public override bool SetParentMonster(Monster parent, Transform parentTransform)
    {
        // データ差し替えに使うため、親のデータをバックアップしておく
        base.SetParentMonster(parent, parentTransform);

        // The parent is saved here because BreakShieldState swaps these values in.
        mainBodyMonsterData = parent.GetMonsterData();
        mainBodyEnemyData = parent.stageEnemyData;
        return enabled;
    }
    protected override bool BackAttack(Player p, AttackTable.HitData hit) { return false; }

    public override bool IsEnableMultiLockOn(Character owner)
    {
        return true;
    }
    #endregion

    #region ShieldFlow
    /// <summary>
    /// シールド側のモンスターデータに切り替える
    /// </summary>
    void ChangeShieldMonsterData()
    {
        // Sets monsterData directly and then rebuilds parameters from the stage enemy data of the
        // same side.
        monsterData = shieldMonsterData;
        SetupParameterFromEnemyData(shieldEnemyData);
    }

    /// <summary>
    /// 本体側のモンスターデータに切り替える
    /// </summary>
    void ChangeMainBodyMonsterData()
    {
        monsterData = mainBodyMonsterData;
        SetupParameterFromEnemyData(mainBodyEnemyData);
    }

    /// <summary>
    /// シールドの状態の変更
    /// </summary>
    protected void ChangeShieldState(ShieldStateBase shieldState)
    {
        // When either state is null, that step is skipped, so passing null only exits the current
        // state.
        if (currentShieldState != null)
        {
            currentShieldState.Exit();
        }
        currentShieldState = shieldState;
        if (currentShieldState != null)
        {
            currentShieldState.Entry();
        }
    }
    #endregion
}
