/*
 * Manages a summoned-monster buff. Setup finds the friend character whose SummonsOwner is the
 * owner and decodes hit.statVal1 into a special type and a damage share. The monster then appears
 * either through Summons or AppearMonster, or automatically through UpdateTimer once the owner is
 * out of action, warp and scene-warp states. The timer counts down only while IsSummon is set, and
 * the status destroys itself when the timer runs out or the monster dies. Update ends it early on
 * owner return or on the vanish conditions. OnDamage splits damage between owner and monster, and
 * OnDestroy returns the monster during play and clears the scapegoat.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusSummonsMonster : CharacterStatus
{
    /// <summary>
    /// Chosen by the last three digits of hit.statVal1 in Setup; any other value leaves both vanish
    /// flags false and sets no scapegoat.
    /// </summary>
    public enum SummonSpecialType
    {
        //主への変化
        eScapegoat = 1,
        //倒されたらモンスター化、ダメージ肩代わり
        eFallDownVanishAndDisplace = 2,
        //ゲーム内ずきょあいてむつかったらあぼんダメージ肩代わり
        eBadStatusVanishAndDisplace = 3,
        //ダメージ肩代わり
        eDisplace = 4,
        //主の変化、ダメージ肩代わり
        eDisplaceScapegoat= 5,
    }

    [SerializeField]
    protected Character usingMonster;
    /// <summary>
    /// SetMonsterActive sets this whether it shows or hides the monster, and UpdateTimer then stops
    /// trying the automatic activation.
    /// </summary>
    protected bool isMonsterActived = false;

    private bool isFallDownVanish;
    private bool isBadStatusVanish;
    /// <summary>
    /// Snapshot of the game's total bad-status count at Setup; Update ends the status once the
    /// total rises above it.
    /// </summary>
    private int startBatStatusNum;
    /// <summary>
    /// In OnDamage the owner keeps this fraction of each hit and the monster receives the rest.
    /// </summary>
    private float displaceDamageRate;

    private Player ownerPlayer;
    /// <summary>
    /// Set only by EndByResurrection so that OnDestroy skips returning the monster; OnDestroy
    /// clears it afterwards.
    /// </summary>
    private bool isDestoryResurrectionEnd;

    public Character UsingMonster
    {
        get { return usingMonster; }
    }

    public SummonsMonster UsingMonsterSummons
    {
        get { return usingMonster as SummonsMonster; }
    }

    protected bool IsUsingMonsterSummons
    {
        get { return null != UsingMonsterSummons; }
    }

    /// <summary>
    /// True while the monster is out; UpdateTimer runs the countdown only while this is set.
    /// </summary>
    public bool IsSummon
    {
        get;
        private set;
    }

    private bool OwnerPlayerRetruning
    {
        get { return null != ownerPlayer && ownerPlayer.IsReturning; }
    }

    public override void Setup(Character owner, AttackTable.HitData hit)
    {
        base.Setup(owner, hit, hit.value);
        statusId = (int)Refer.Status.SummonsMonster;
        ownerPlayer = owner as Player;

        
        //召喚獣セットするアイテム中のモンスター
        List<Character> friends = Singleton<CharacterManager>.I.GetFriends();
        // Takes the first friend owned by this owner; if none matches, usingMonster is left
        // unchanged.
        foreach (var item in friends)
        {
            if (item.SummonsOwner == owner)
            {
                usingMonster = item;
                break;
            }
        }

        isMonsterActived = false;
        isFallDownVanish = false;
        isBadStatusVanish = false;
        startBatStatusNum = 0;
        float displaceTemp = 0;

        // Example: statVal1 = 50002 gives type 2 and 50002 / 1000f = 50.002, so displaceDamageRate
        // becomes about 0.50002; the float division keeps the low digits as a small fraction.
        float typeFileTemp = hit.statVal1 / 1000f;
        int typeTemp = hit.statVal1 % 1000;

        switch (typeTemp)
        {
            case (int)SummonSpecialType.eScapegoat:
                owner.ScapegoatObject = usingMonster;
                break;
            case (int)SummonSpecialType.eFallDownVanishAndDisplace:
                isFallDownVanish = true;
                displaceTemp = typeFileTemp;
                displaceDamageRate = displaceTemp  * 0.01f;
                break;
            case (int)SummonSpecialType.eBadStatusVanishAndDisplace:
                isBadStatusVanish = true;
                displaceTemp = typeFileTemp;
                displaceDamageRate = displaceTemp * 0.01f;
                if (Singleton<InGameManager>.IsValid())
                {
                    startBatStatusNum = (int)Singleton<InGameManager>.I.result.TotalBadStatusNum;
                }
                break;
            case (int)SummonSpecialType.eDisplace:
                displaceTemp = typeFileTemp;
                displaceDamageRate = displaceTemp * 0.01f;
                break;
            case (int)SummonSpecialType.eDisplaceScapegoat:
                owner.ScapegoatObject = usingMonster;
                displaceTemp = typeFileTemp;
                displaceDamageRate = displaceTemp * 0.01f;
                break;
            default:
                break;
        }

        // statVal2 selects an aura effect only when the monster is a SummonsMonster.
        if( IsUsingMonsterSummons && hit.statVal2 > 0 )
        {
            UsingMonsterSummons.ChangeAuraEffect(hit.statVal2);
        }
    }

    public void Summons(Vector3 popPosition, Quaternion popRotation)
    {
        if (null == usingMonster)
        {
            return;
        }

        // HP is refilled from quest data and abnormal statuses are cleared before the monster is
        // placed and shown.
        usingMonster.Hp = (int)usingMonster.stageEnemyData.questData.maxHp;
        usingMonster.MaxHp = (int)usingMonster.stageEnemyData.questData.maxHp;
        usingMonster.RecoverAllAbnormalStatus();
        this.SetupTransform(usingMonster, popPosition, popRotation);
        this.AppearMonster();
    }

    public void SetupTransform( Character chara, Vector3 popPosition, Quaternion popRotation )
    {
        InGameManager.SetupSummonCharaTransform(
            owner,
            chara,
            popPosition,
            popRotation,
            true
        );
    }

    public void SetupTransform( Transform transform )
    {
        if (null == usingMonster)
        {
            return;
        }
        usingMonster.Idle();
        usingMonster.myTransform.position = transform.position;
        usingMonster.myTransform.rotation = transform.rotation;
        usingMonster.TargetRotate         = transform.rotation;
    }

    protected override float GetDefaultTime()
    {
        return hit.num1;
    }

    protected override float GetEffectTime()
    {
        return owner.GetBuffTime(GetDefaultTime());
    }

    protected override void Update()
    {
        base.Update();

        // Only the first matching branch runs, so a returning owner ends the status before either
        // vanish rule is checked.
        if( OwnerPlayerRetruning )
        {
            //出禁防止
            End();
        }
        else if (isFallDownVanish)
        {
            if (null != owner && null != owner.StateContext.CurrentState)
            {
                // A fall-down-vanish status ends as soon as the owner is in an upper or blast
                // damage state.
                if (null != owner.StateContext.CurrentState as CharacterStateDamageUpper ||
                    null != owner.StateContext.CurrentState as CharacterStateDamageBlast)
                {
                    End();
                }
            }
        }
        else if( isBadStatusVanish && 
                 Singleton<InGameManager>.IsValid() &&
                 startBatStatusNum < (int)Singleton<InGameManager>.I.result.TotalBadStatusNum )
        {
            End();
        }
    }

    protected override void UpdateTimer()
    {
        // Until the monster is out, this only retries the automatic activation; the timer does not
        // run in this phase.
        if (!IsSummon)
        {
            if (!isMonsterActived)
            {
                this.UpdateCheckSummonsMonster();
            }
            return;
        }
        timer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (timer <= 0)
        {
            Destroy(this);
        }
        else if (null != usingMonster)
        {
            // 主が死んだら終了
            if (usingMonster.IsDead() || usingMonster.Hp <= 0)
            {
                Destroy(this);
            }
        }
    }

    private void UpdateCheckSummonsMonster()
    {
        // Automatic activation is skipped when there is no monster or when it is already active in
        // the scene.
        if ((null == usingMonster) || usingMonster.gameObject.activeInHierarchy)
        {
            return;
        }

        var state = owner.StateContext.CurrentState;

        //アイテム発動アクション中のみ待ち処理
        if (state is CharacterStateAction)
        {
            return;
        }

        //だれかのワープ中
        if (state is CharacterStateWarp)
        {
            return;
        }

        //空間移動準備中
        if (state is CharacterStateStandbyWarp)
        {
            return;
        }

        //シーン移動だったら
        if (Singleton<StageManager>.IsValid() &&
            Singleton<StageManager>.I.IsDuringWarp)
        {
            return;
        }


        // All wait conditions have passed, so the monster is activated and its AI resumes.
        this.SetMonsterActiveForce(true);
    }

    private void SetMonsterActive( bool value )
    {
        isMonsterActived = true;
        this.IsSummon = value;
        var controller = usingMonster.controller as EnemyAIController;
        if (null != controller)
        {
            // AI thinking is stopped while the monster is hidden and resumed when it is shown.
            controller.isStopThinking = !value;
            controller.SetDefault();
        }
    }

    public void SetMonsterActiveForce(bool value)
    {
        if (null == usingMonster)
        {
            return;
        }
        this.SetMonsterActive(value);
        this.usingMonster.gameObject.SetActive(value);
    }

    public void AppearMonster()
    {
        if (null == usingMonster)
        {
            return;
        }

        this.SetMonsterActive(true);
        this.usingMonster.gameObject.SetActive(true);

        // A SummonsMonster plays its own appear action; any other character is idled with the
        // generic spawn effect and sound.
        if (this.IsUsingMonsterSummons)
        {
            UsingMonsterSummons.AppearAction();
        }
        else
        {
            usingMonster.Idle();
            Singleton<EffectManager>.I.Create(EffectManager.Effect.SpawnEnemy, usingMonster.myTransform);
            Singleton<SoundManager>.I.Play(SoundManager.SE.enemy_appear);
        }
    }

	public void ReturningMonster()
	{
        if (null == usingMonster) return;

        this.SetMonsterActive(false);

        // A SummonsMonster hides through its return action, while any other character is
        // deactivated directly.
        if (this.IsUsingMonsterSummons)
        {
            UsingMonsterSummons.ReturningAction();
        }
        else
        {
            this.usingMonster.gameObject.SetActive(false);
        }
    }

    public void EndByResurrection()
    {
        // The flag must be set before End so that OnDestroy does not run ReturningMonster.
        isDestoryResurrectionEnd = true;
        this.SetMonsterActive(false);
        this.End();
    }

	public override void OnStartWarpEffect ()
	{
		if (IsUsingMonsterSummons)
		{
			UsingMonsterSummons.StartWarp ();
		}
	}

    public override void OnStartCannonWarp()
    {
        if (IsUsingMonsterSummons)
        {
            UsingMonsterSummons.StartWarp();
        }
    }

    public override void OnCompleteWarpEffect ()
	{
		if (IsUsingMonsterSummons) {
			UsingMonsterSummons.CompleteWarp ();
		}
	}

    public override void OnCompleteCannonWarp()
    {
        if(IsUsingMonsterSummons) {
            UsingMonsterSummons.CompleteWarp();
        }
    }

    protected override void OnDestroy()
    {
        //if endWarp (comp warp effect)  failed  virtual target crash
        if (!isDestoryResurrectionEnd &&
            Singleton<StageManager>.IsValid() &&
            Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)
        {
            this.ReturningMonster();
        }

        owner.ScapegoatObject = null;
        base.OnDestroy();
        isDestoryResurrectionEnd = false;
    }

    public override bool IsBad()
    {
        return false;
    }

    public enum EEffect
    {
        ePlayerDamageEffect = 7283,
        eMonsterDamageEffect = 7284,
    }

    public override int OnDamage( DamageData damageData )
    {
        // Example: DamageValue 100 with rate 0.3 sends Ftoi(70) to the monster through
        // OnOwnerHitDamage, then leaves Ftoi(30) in damageData for the owner. It returns 1 when
        // damage is split and 0 otherwise, and in the second case damageData is unchanged.
        if ((null != UsingMonsterSummons) &&
            displaceDamageRate > 0 /*先にダメージ肩代わりさせる*/ )
        {
            Singleton<EffectManager>.I.Create((int)EEffect.ePlayerDamageEffect, owner.statusTransform);
            Singleton<EffectManager>.I.Create((int)EEffect.eMonsterDamageEffect, UsingMonsterSummons.statusTransform);

            float baseDamage = damageData.DamageValue;
            float elemDamage = damageData.ElementDamageValue;

            // The monster's share must be written before the OnOwnerHitDamage call, because the
            // owner's share overwrites the same fields afterwards.
            damageData.DamageValue = Util.Ftoi(baseDamage * (1.0f - displaceDamageRate));
            damageData.ElementDamageValue = Util.Ftoi(elemDamage * (1.0f - displaceDamageRate));
            UsingMonsterSummons.OnOwnerHitDamage(damageData);
            
            damageData.DamageValue = Util.Ftoi(baseDamage * displaceDamageRate);
            damageData.ElementDamageValue = Util.Ftoi(elemDamage * displaceDamageRate);
            return 1;
        }

        return 0;
    }
}
