/*
 * Drives the second Behigon-type twin: horn and breast body regions, an extra capsule hit volume,
 * three AI flags, and a scripted death. Start builds the capsule and its HitListener as a child
 * and links the regions and weak defence. Update retries AI binding, and a successful binding sets
 * ActiveHorn, IsShockAttack and IsTwinRoar. Death sets isLastSkill and drops items on every
 * instance. On an IsOriginal or IsStandalone monster it also sends body-region death, starts the
 * Death skill and stops AI thinking. While isLastSkill is set, damage, status changes and every
 * skill except Death are refused. base.Death runs only when OnActionEnd sees the Death skill
 * finish.
 */
using UnityEngine;
using AISystem;

/// <summary>
/// モンスター_2039
/// 危険度１０
/// Behigon_Sky_DoubleSecond(vs:2038)
/// クエスト表記：ビゴン☆ツイン☆レクス
/// </summary>
public class Monster_2039 : Monster_Behigon
{
    private enum eSkillNoType
    {
        Appeal                 = 0, /// アピール
        Death                  = 1, /// 死亡
        Break                  = 2, /// 踏み付け攻撃.最大HPの1/3程度
        ClawAttack             = 3, /// 爪攻撃 
        BackStep               = 4, /// 後方ステップ
        JumpAndMeteorAndStamp  = 5, /// 跳躍踏みつけ
        Shock                  = 6, /// 衝撃波
        ElectricalParade       = 7, /// エレクトリカルパレード
        TwinRoar               = 8  /// ツインロアー
    };

    /// <summary>
    /// Non-null once binding has succeeded; after that, SetAiController returns at once.
    /// </summary>
    private AIRuntimeController aiRuntimeController = null;
    /// <summary>
    /// Tracks whether the horn region still exists. It is set at binding and after each horn break.
    /// </summary>
    private AISystem.BoolParameter activeHornParameter = null;
    /// <summary>
    /// Set to false at binding, and set to true when a hit passes the damage-rate check with 0.2.
    /// </summary>
    private AISystem.BoolParameter isShockAttackParameter = null;
    /// <summary>
    /// Set to true at binding, and set to true again when a hit passes the damage-rate check with
    /// 0.3.
    /// </summary>
    private AISystem.BoolParameter isTwinRoarParameter = null;
    /// <summary>
    /// Once Death sets this flag, nothing in this class clears it. It blocks Status, Damage and
    /// every skill except Death.
    /// </summary>
    private bool isLastSkill = false;                   // 最期のスキルを発動したかどうか
    private GameObject mainHitGo = null;                // 本体の当たり判定用オブジェクト

    /// <summary>
    /// Kept so that SetHitMode can move the capsule's layer together with the main object's layer.
    /// </summary>
    private HitListener mainHitListener = null;

    public Monster_2039()
    {

    }

    protected override void Awake()
    {
        base.Awake();

        MotionId = MotionControllNo.Type09;
    }

    protected override void Start()
    {
        base.Start();

        // 本体からの当たり判定用オブジェクト生成
        mainHitGo = new GameObject( "MainHitCollition" );

        // 本体建の設定
        Transform tra       = mainHitGo.transform;

        // Same capsule as the first twin: raised 1.5 units, lying level after a 90-degree turn
        // about X, and scaled like the monster.
        tra.parent          = myTransform;
        tra.localPosition   = Vector3.up * 1.5f;
        tra.localRotation   = Quaternion.Euler( Vector3.right * 90f );
        tra.localScale      = myTransform.localScale;

        // 本体への判定設定
        CapsuleCollider col = mainHitGo.AddComponent< CapsuleCollider >();
        col.radius          = 2f;
        col.height          = 5f;

        // 本体のイベント通知オブジェクトの作成
        mainHitListener = mainHitGo.gameObject.AddComponent< HitListener >();
        // Hits on the capsule are forwarded to this monster.
        mainHitListener.SetSendCharacter( this );

        // ﾎｰﾝ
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

        //部位
        Monster_Behigon.BodyRegion bodyBreast = GetBodyRegion( eClusterIdType.D_Breast );
        if( bodyBreast != null )
        {
            bodyBreast.SetParentMonster( this );
        }
        else
        {
            SetActiveBodyRegion( eClusterIdType.D_Breast, false );
        }

        SetBodyRegionCallback();

        SetWeakDefence();

        // First binding attempt. If the AI is not ready yet, Update retries every frame.
        SetAiController();
    }

    protected override void SetupShadow()
    {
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

    private void OnTriggerEnter(Collider col)
    {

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

        // Each parameter cast throws if that parameter exists but is not a BoolParameter.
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

        isTwinRoarParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsTwinRoar");
        if (isTwinRoarParameter != null)
        {
            // 初期化によるリセットを防ぐため、Internal_BattleInitializeOnceとStartの後に設定
            isTwinRoarParameter.Value = true;
        }

    }

    /// <summary>
    /// 状態変更
    /// </summary>
    public override void Status( StatusData status )
    {
        // Deadの時に他のステートをかぶせられると困るので
        // 苦肉のバイパス
        if( isLastSkill )
        {
            return;
        }

        // 状態変更
        base.Status( status );
    }

    /// <summary>
    /// ダメージを受ける
    /// </summary>
    /// <param name="damage">ダメージ情報</param>
    public override int Damage( DamageData damage )
    {
        // Deadの時に他のステートをかぶせられると困るので
        // 苦肉のバイパス
        if( isLastSkill )
        {
            // Returns 0 without calling base.Damage while the death skill is under way.
            return 0;
        }

        return base.Damage( damage );
    }

    protected override void DecreaseHpAndShowHpBar( int damageValue, float displayTime, DamageData damage )
    {
        // HP is saved before the hit. Both checks below compare the same before-and-after values
        // against MaxHp and run independently, so one hit can raise both flags.
        int befoHp = Hp;

        base.DecreaseHpAndShowHpBar( damageValue, displayTime, damage );

        if( isShockAttackParameter != null )
        {
            if( DamageRateCheck( befoHp, Hp, MaxHp, 0.2f ) )
            {
                isShockAttackParameter.Value = true;
            }
        }

        if (isTwinRoarParameter != null)
        {
            if (DamageRateCheck(befoHp, Hp, MaxHp, 0.3f))
            {
                isTwinRoarParameter.Value = true;
            }
        }
    }

    /// <summary>
    /// 回復を受ける
    /// </summary>
    /// <param name="healData">ヒール情報</param>
    public override void Heal(HealData healData)
    {
        base.Heal(healData);

        // Healing is passed on to both the breast and the horn, alongside the main body.
        Monster_Behigon.BodyRegion bodyRegion = GetBodyRegion(eClusterIdType.D_Breast);
        if (bodyRegion != null)
        {
            bodyRegion.Heal(healData);
        }

        Monster_Behigon.BodyRegion bodyHorn = GetBodyRegion(eClusterIdType.B_Horn);
        if (bodyHorn != null)
        {
            bodyHorn.Heal(healData);
        }
    }

    public override void Death()
    {
		// isLastSkill makes repeat calls return, so items drop and the Death skill starts only
		// once.
		if( isLastSkill ) 
		{
			return;
		}
        isLastSkill = true;
        IsTargetable = false;

        // Items drop on every instance, before the IsOriginal or IsStandalone test below.
        DropItems( items.ToArray() );

        if (null != mainHitGo)
        {
            Destroy(mainHitGo);
            mainHitGo = null;
        }

        // Other instances stop here; only IsOriginal or IsStandalone monsters play the Death
        // skill.
        if ((!IsOriginal) && (!IsStandalone))
        {
            return;
        }

        // 部位を先に落とす
        SendDeathBodyRegion();

        // Deadのスキル強制発動
        Skill( GetEnemySkillId( (int)eSkillNoType.Death ) );

        // AI思考の停止
        // 死亡処理の発動は、スクリプトに移管するため、AI側で行わない
        if( AiController != null ){
            AiController.isStopThinking = true;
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
		// While isLastSkill is set, only the Death skill passes; anything else returns null, the
		// same as a failed skill. Shock is also refused once the horn is gone.
		if( isLastSkill && (skillId != GetEnemySkillId( (int)eSkillNoType.Death )) ) 
		{
			return null;
		}
		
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
    /// 行動終了
    /// </summary>
    public override void OnActionEnd( ActionSkillTable.Data skill )
    {
        base.OnActionEnd( skill );

        // Rotation speed goes back to its default after every action.
        RotateSpeed = GetDefaultRotateSpeed();

        if( (IsOriginal) || (IsStandalone) )
        {
            // base.Death is reached only here, when the Death skill itself ends. This class's own
            // Death override would return early because isLastSkill is set, so base.Death is
            // called directly.
            if( isLastSkill && (skill.skillId == GetEnemySkillId( (int)eSkillNoType.Death )) )
            {
                // 死亡処理
                base.Death();
            }
        }
    }

    /// <summary>
    /// 部位の破壊
    /// </summary>
    /// <param name="br">破壊対象の部位</param>
    protected override void BreakB_Horn(Monster_Behigon.BodyRegion br)
    {
        base.BreakB_Horn(br);

        if (null != activeHornParameter)
        {
            // The horn region is read again after the base break, so the flag matches whatever
            // state the break left.
            activeHornParameter.Value = GetBodyRegion(eClusterIdType.B_Horn) != null;
        }

        if( AiController != null )
        {
            AiController.OnForceCharacterToIdle();
        }

        // 突進攻撃のスキル起動
        Skill( GetEnemySkillId( (int)eSkillNoType.Break ) );
    }

    /// <summary>
    /// 体の破壊
    /// </summary>
    /// <param name="br">破壊対象の部位</param>
    protected override void BreakD_Breast( Monster_Behigon.BodyRegion br )
    {
        base.BreakD_Breast(br);

        if( AiController ){
            AiController.OnForceCharacterToIdle();
        }

        // 突進攻撃のスキル起動
        Skill( GetEnemySkillId( (int)eSkillNoType.Break ) );
    }

    /// <summary>
    /// アピール開始
    /// </summary>
    public override void StartAppeal()
    {
        Skill( GetEnemySkillId( (int)eSkillNoType.Appeal ) );
    }

    /// <summary>
    /// 当たり判定のオンオフ
    /// </summary>
    /// <param name="bHit">オンオフ状態</param>
    public override void SetHitMode( bool bHit )
    {
		// Moves the capsule and the main object together between the Monster and CharacterIgnore
		// layers and toggles HitForOtherChara, which must exist because FindChild has no null
		// check.
		if( bHit )
		{
			// 本体
			if( mainHitListener != null && mainHitListener.gameObject != null )
            {
                mainHitListener.gameObject.layer = LayerMask.NameToLayer( "Monster" );
            }
			gameObject.layer = LayerMask.NameToLayer( "Monster" );
			myTransform.FindChild( "HitForOtherChara" ).gameObject.SetActive( true );
		}
		else
		{
			// 本体
			if( mainHitListener != null && mainHitListener.gameObject != null )
            {
                mainHitListener.gameObject.layer = LayerMask.NameToLayer( "CharacterIgnore" );
            }
			gameObject.layer = LayerMask.NameToLayer( "CharacterIgnore" );
			myTransform.FindChild( "HitForOtherChara" ).gameObject.SetActive( false );
		}

        //思考切り替え関係
        IsTargetable = bHit;
	}
}
