/*
 * Drives a Behigon-type monster that has horn and breast body regions and an extra capsule hit
 * volume on its main body. Start creates the capsule as a child object with a HitListener that
 * reports to this monster. It then links the horn, but only when the horn is a Monster_2043, links
 * the breast, and registers region callbacks. Update retries AI binding until it succeeds. The
 * ActiveHorn AI flag tracks whether the horn still exists, and the Shock skill is refused once the
 * horn is gone. IsShockAttack is raised when a single hit passes a damage-rate check, and breaking
 * either region forces the AI idle and starts the BreakHorn skill.
 */
using UnityEngine;
using AISystem;

/// <summary>
/// モンスター_2038
/// 危険度８
/// Behigon_Sky_DoubleFirst(vs:2039)
/// クエスト表記：ビゴン☆ツイン
/// </summary>
public class Monster_2038 : Monster_Behigon
{
    private enum eSkillNoType
    {
        Appeal      = 0, /// アピール
        BreakHorn   = 1, /// 角折り攻撃
        ClawAttack  = 2, /// 爪攻撃
        BackStep    = 3, /// 後方ステップ
        JumpAndStamp= 4, /// 跳躍踏みつけ
        Shock       = 5, /// 衝撃波
    };

    /// <summary>
    /// Non-null once binding has succeeded; after that, SetAiController returns at once.
    /// </summary>
    private AIRuntimeController aiRuntimeController = null;
    /// <summary>
    /// AI flag that tells whether the horn region still exists. It is set at binding and again
    /// after each horn break.
    /// </summary>
    private AISystem.BoolParameter activeHornParameter = null;
    /// <summary>
    /// Set to false at binding, and set to true by DecreaseHpAndShowHpBar when the damage-rate
    /// check with 0.2 passes.
    /// </summary>
    private AISystem.BoolParameter isShockAttackParameter = null;
    private GameObject mainHitGo = null;                            // 本体の当たり判定用オブジェクト

    /// <summary>
    /// Kept so that SetHitMode can move the capsule's layer together with the main object's layer.
    /// </summary>
    private HitListener mainHitListener = null;

    public Monster_2038()
    {

    }

    protected override void Awake()
    {
        base.Awake();

        MotionId = MotionControllNo.Type08;
    }

    protected override void Start()
    {
        base.Start();

        // 本体からの当たり判定用オブジェクト生成
        mainHitGo = new GameObject( "MainHitCollition" );

        // 本体建の設定
        Transform tra = mainHitGo.transform;

        // The capsule is parented to this monster, raised 1.5 units, turned 90 degrees about X so
        // its axis lies level with the ground, and given the monster's own local scale.
        tra.parent          = myTransform;
        tra.localPosition   = Vector3.up * 1.5f;
        tra.localRotation   = Quaternion.Euler( Vector3.right * 90f );
        tra.localScale      = myTransform.localScale;

        // 本体への判定設定
        CapsuleCollider col = mainHitGo.AddComponent< CapsuleCollider >();
        // Radius 2 and height 5 are measured in the child's local space, so they grow with the
        // scale set above.
        col.radius          = 2f;
        col.height          = 5f;

        // 本体のイベント通知オブジェクトの作成
        mainHitListener = mainHitGo.gameObject.AddComponent< HitListener >();
        // Hits on the capsule are forwarded to this monster through the listener.
        mainHitListener.SetSendCharacter( this );

        // 角部位
        Monster_2043 bodyHorn = GetBodyRegion(eClusterIdType.B_Horn) as Monster_2043;
        // A horn that is not a Monster_2043 fails the cast and is switched off, the same as a
        // missing horn.
        if (bodyHorn != null)
        {
            bodyHorn.SetParentMonster(this);
            bodyHorn.SetupWeakDefence();
        }
        else
        {
            SetActiveBodyRegion(eClusterIdType.B_Horn, false);
        }

        //　胸部位
        Monster_Behigon.BodyRegion bodyBreast = GetBodyRegion(eClusterIdType.D_Breast);
        if (bodyBreast != null)
        {
            bodyBreast.SetParentMonster(this);
        }
        else
        {
            SetActiveBodyRegion(eClusterIdType.D_Breast, false);
        }

        SetBodyRegionCallback();

        // First binding attempt. If the AI is not ready yet, Update retries every frame.
        SetAiController();
    }

    
    protected override void SetupShadow()
    {
        // Shadow targets are searched only while the list is empty.
        if( shadows.Count == 0 )
        {
            // 子供のオブジェクトを含めた影をつけるからもういらないかも
            string[] searchNames = new string[] { "Root", "Hand_D_L", "Hand_D_R", "Collision_pos", "Joe_D", "Hand_B_L", "Hand_B_R", "Joe_B", "Fur" };
            SearchShadows( searchNames, myTransform, ref shadows );
        }

        base.SetupShadow( 1.5f, false, false );
    }

    protected override void Update()
    {
        base.Update();

        SetAiController();
    }

    public override void Heal(HealData healData)
    {
        base.Heal(healData);

        // Healing is passed on to the horn region; the breast is not healed here.
        Monster_Behigon.BodyRegion bodyRegion = GetBodyRegion( eClusterIdType.B_Horn );
        if( bodyRegion != null )
        {
            bodyRegion.Heal( healData );
        }
    }
    protected override void DecreaseHpAndShowHpBar(int damageValue, float displayTime, DamageData damage = null)
    {
        // HP is saved before the base call so that the drop caused by this one hit can be passed
        // to DamageRateCheck, together with MaxHp and 0.2.
        int befoHp = Hp;

        base.DecreaseHpAndShowHpBar(damageValue, displayTime, damage);

        if (isShockAttackParameter != null)
        {
            if (DamageRateCheck(befoHp, Hp, MaxHp, 0.2f))
            {
                isShockAttackParameter.Value = true;
            }
        }
    }

    public override void Death()
    {
        // Returns when already dead, so the capsule removal and base.Death happen only once.
        if (StateContext.CurrentState is CharacterStateDead)
        {
            return;
        }

        if (null != mainHitGo)
        {
            // The capsule is destroyed and the field cleared before base.Death, so later
            // SetHitMode calls skip it.
            Destroy(mainHitGo);
            mainHitGo = null;
        }

        base.Death();
    }

    private void SetAiController()
    {
        if (aiRuntimeController != null)
        {
            return;
        }

        if (AiController == null)
        {
            return;
        }

        aiRuntimeController = AiController.aiRuntimeController;
        if (aiRuntimeController == null)
        {
            return;
        }

        // Both flags are set right after binding, so the AI starts with the current horn state and
        // no pending shock attack. A parameter that is not a BoolParameter throws on the cast.
        activeHornParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("ActiveHorn");
        if (activeHornParameter != null)
        {
            activeHornParameter.Value = ( GetBodyRegion( eClusterIdType.B_Horn ) != null );
        }

        isShockAttackParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsShockAttack");
        if (isShockAttackParameter != null)
        {
            isShockAttackParameter.Value = false;
        }
    }

    /// <summary>
    /// スキルを実行
    /// </summary>
    /// <param name="skillId"></param>
    /// <param name="attackId"></param>
    /// <returns>失敗した場合はnullを返す</returns>
    public override CharacterStateAction Skill(int skillId, int attackId)
    {
        // The Shock skill returns null once no horn region remains. Every other skill goes to
        // base.Skill unchanged.
        if (skillId == GetEnemySkillId((int)eSkillNoType.Shock))
        {
            if (GetBodyRegion( eClusterIdType.B_Horn ) == null)
            {
                return( null );
            }
        }

        return (base.Skill(skillId, attackId));
    }

    /// <summary>
    /// 角破壊
    /// </summary>
    /// <param name="br">破壊対象の部位</param>
    protected override void BreakB_Horn( Monster_Behigon.BodyRegion br )
    {
        base.BreakB_Horn( br );

        if (null != activeHornParameter)
        {
            // The horn region is read again after base.BreakB_Horn, so the flag matches whatever
            // state the base break left.
            activeHornParameter.Value = GetBodyRegion(eClusterIdType.B_Horn) != null;
        }

        if( AiController != null )
        {
            AiController.OnForceCharacterToIdle();
        }

        // 突進攻撃のスキル起動
        Skill( GetEnemySkillId( (int)eSkillNoType.BreakHorn ) );
    }

    /// <summary>
    /// 胸破壊
    /// </summary>
    /// <param name="br">破壊対象の部位</param>
    protected override void BreakD_Breast( Monster_Behigon.BodyRegion br )
    {
        base.BreakD_Breast( br );

        // AIコントローラの動きを一旦、停止させる
        // AIに動きを決められているモンスターの場合、関数を経由して
        // AIに一度動きを止めさせて、再度思考を始めさせている
        if( AiController != null )
        {
            AiController.OnForceCharacterToIdle();
        }

        // 突進攻撃のスキル起動
        Skill( GetEnemySkillId( (int)eSkillNoType.BreakHorn ) );
    }

    /// <summary>
    /// 当たり判定のオンオフ
    /// </summary>
    /// <param name="bHit">オンオフ状態</param>
    public override void SetHitMode( bool bHit )
    {
        // Moves the capsule and the main object together between the Monster and CharacterIgnore
        // layers and toggles the HitForOtherChara child. FindChild has no null check, so that
        // child must exist.
        if (bHit)
        {
            // 本体
            if (mainHitListener != null && mainHitListener.gameObject != null)
            {
                mainHitListener.gameObject.layer = LayerMask.NameToLayer("Monster");
            }
            gameObject.layer = LayerMask.NameToLayer("Monster");
            myTransform.FindChild("HitForOtherChara").gameObject.SetActive(true);
        }
        else
        {
            // 本体
            if (mainHitListener != null && mainHitListener.gameObject != null)
            {
                mainHitListener.gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
            }
            gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
            myTransform.FindChild("HitForOtherChara").gameObject.SetActive(false);
        }

        //思考切り替え関係
        IsTargetable = bHit;
    }

    /// <summary>
    /// アピール開始
    /// </summary>
    public override void StartAppeal()
    {
        Skill( GetEnemySkillId( (int)eSkillNoType.Appeal ) );
    }

    /// <summary>
    /// スタン時待機モーション再生
    /// </summary>
    public override void PlayMotionIdleStun()
    {
        // 通常の起きている状態と同じ待機処理を行うので飛ばす。
        PlayMotionIdle();
    }
}
