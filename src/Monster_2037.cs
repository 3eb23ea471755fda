/*
 * Drives a Behigon-type monster that has a head and a breast body region, a head-down phase with a
 * timed recovery, and a catch (predation) mechanic. Start links both regions back to this monster,
 * and it switches the breast region off when that region is not a Monster_2042. Each Update then
 * does three things in order: it tries to bind the AI runtime controller and its IsEating flag, it
 * tests nearby friendly characters against the catch radius, and it counts down the head recovery
 * timer. Breaking the head forces the AI idle and starts the DownStart skill; when the timer from
 * SetHeadDownTime runs out, HeadRecovery runs and the DownEnd skill starts. StartCatch turns
 * catching on by setting catcherRadius, and EndCatch turns it off when an action is released or
 * every captive is freed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using AISystem;

/// <summary>
/// モンスター_2037
/// 危険度４
/// Behigon_Sky
/// クエスト表記：ビゴン：単体
/// </summary>
public class Monster_2037 : Monster_Behigon
{
    /// <summary>
    /// Taken from AiController on the first frame it is available. Once it is non-null, binding is
    /// finished and SetAiController returns at once.
    /// </summary>
    private AIRuntimeController aiRuntimeController = null;
    /// <summary>
    /// AI flag named IsEating. CheckCatchChara sets it to true while at least one character is
    /// held.
    /// </summary>
    private AISystem.BoolParameter isEatingParameter = null;
    /// <summary>
    /// A value of zero or less turns catching off in UpdateCatchChara. StartCatch sets it to the
    /// enemy scale times the requested radius, and EndCatch sets it back to zero.
    /// </summary>
    private float catcherRadius = 0f;                                   // 捕まえる大きさ
    /// <summary>
    /// Seconds left before the head is raised again. It only counts down while positive, so zero
    /// means no recovery is pending.
    /// </summary>
    private float headRecoveryTime = 0f;

    /// <summary>
    /// Bullets that carry a SprinklingLiquidController, gathered from bullets by
    /// SprinkingBulletCollect. They are destroyed when the current action ends.
    /// </summary>
    private List<GameObject> sprinkingBulletList = new List<GameObject>();
    /// <summary>
    /// Each value is the int handed to GetEnemySkillId, so changing a value changes which skill ID
    /// is looked up.
    /// </summary>
    private enum eSkillNoType
    {
        Appeal              = 0,                                        /// アピール
        DownStart           = 1,                                        /// 頭攻撃開始
        DownEnd             = 2,                                        /// 頭攻撃その場戻る
        BreakBreast         = 3,                                        /// 常設攻撃
        FrontAttack         = 4,                                        /// 前方攻撃
        FBFive              = 5,                                        /// 對ド吶科劍ι戰詰
        Eationg             = 6,                                        /// 捕食
        Roar                = 7,                                        /// 萃穢鯑
    };


    public Monster_2037()
    {

    }

    protected override void Awake()
    {
        base.Awake();

        // Set after base.Awake, so this value is the one that stays.
        MotionId = MotionControllNo.None;
    }

    protected override void Start()
    {
        base.Start();

        //部位
        Monster_Behigon.BodyRegion bodyHead = (Monster_Behigon.BodyRegion)GetBodyRegion(eClusterIdType.D_Head);

        // The head only needs its parent link. The cast is to the base BodyRegion type, so any
        // region type is accepted here.
        if( bodyHead != null )
        {
            bodyHead.SetParentMonster( this );
        }

        // The breast is used only when it is a Monster_2042. Any other type fails the as-cast, as
        // does a missing region, and in both cases the breast region is switched off instead.
        Monster_2042 bodyBreast = GetBodyRegion(eClusterIdType.D_Breast) as Monster_2042;
        if( bodyBreast != null )
        {
            bodyBreast.SetParentMonster( this );
            bodyBreast.SetupWeakDefence();
        }
        else
        {
            SetActiveBodyRegion( eClusterIdType.D_Breast, false );
        }

        SetBodyRegionCallback();

        SetWeakDefence();

        // reset is false here, so binding at start-up neither releases captives nor forces Idle.
        // Update passes true.
        SetAiController( false );
    }

    protected override void SetupShadow()
    {
        // Shadow targets are searched only while the list is empty, so later calls reuse the
        // filled list.
        if( shadows.Count == 0 )
        {
            // 子供のオブジェクトを含めた影をつけるからもういらないかも
            string[] searchNames = new string[] { "Hand_D_L", "Hand_D_R", "Joe_D" };
            SearchShadows( searchNames, myTransform, ref shadows );
        }

        base.SetupShadow( 1.5f, false, false );
    }

    /// <summary>
    /// Binds the AI controller once. Each early return leaves aiRuntimeController null, so the next
    /// Update tries again. When binding succeeds with reset true, any caught characters are
    /// released and the monster goes idle.
    /// </summary>
    private void SetAiController( bool reset )
    {
        if( aiRuntimeController != null )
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

        // A null result stays null after the cast. A parameter that is not a BoolParameter throws
        // InvalidCastException here.
        isEatingParameter = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("IsEating");

        if (reset == true)
        {
            ReleaseChara();
            Idle(false);
        }
    }


    protected override void Update()
    {
        base.Update();

        // Passing true means the first successful binding during Update also clears any catch
        // state. After that, the call returns immediately.
        SetAiController( true );

        UpdateCatchChara();
        UpdateRecoveryTime();
    }

    /// <summary>
    /// 唾液バレットの取得
    /// </summary>
    private void SprinkingBulletCollect()
    {
        // The list is rebuilt from scratch, so bullets from an earlier collection are not kept.
        sprinkingBulletList.Clear();

        foreach (GameObject bullet in bullets)
        {
            if (bullet.GetComponent<SprinklingLiquidController>() != null)
            {
                sprinkingBulletList.Add(bullet);
            }
        }
    }

    /// <summary>
    /// 行動終了
    /// </summary>
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);

        // Destroys the collected liquid bullets when any action ends. Unity's overloaded == makes
        // an already destroyed object compare equal to null, so those entries are skipped.
        if (0 < sprinkingBulletList.Count)
        {
            foreach (GameObject bullet in sprinkingBulletList)
            {
                if (bullet == null)
                {
                    continue;
                }
                if(bullet.gameObject == null)
                {
                    continue;
                }

                Destroy(bullet.gameObject);
            }

            sprinkingBulletList.Clear();
        }
    }

    protected override void OnActionEndRelease(ActionSkillTable.Data skill)
    {
        base.OnActionEndRelease(skill);

        // Stops new catches when the action is released. Characters already held are not freed
        // here.
        EndCatch();
    }

    /// <summary>
    /// 回復を受ける
    /// </summary>
    /// <param name="healData">ヒール情報</param>
    public override void Heal(HealData healData)
    {
        base.Heal(healData);

        // Healing is passed on to the breast region as well, so its HP is restored alongside the
        // main body.
        Monster_Behigon.BodyRegion bodyRegion = GetBodyRegion(eClusterIdType.D_Breast);
        if (bodyRegion != null)
        {
            bodyRegion.Heal(healData);
        }
    }

    /// <summary>
    /// 頭部位部分の破壊
    /// </summary>
    /// <param name="br">破壊対象頭部位</param>
    protected override void BreakD_Head(Monster_Behigon.BodyRegion br)
    {
        base.BreakD_Head( br );

        // AIコントローラの動きを一旦、停止させる
        if( AiController != null )
        {
            AiController.OnForceCharacterToIdle();
        }
        // 頭下げモーションのスキル起動
        Skill( GetEnemySkillId( (int)eSkillNoType.DownStart ) );

        // The breast is told the head went down only when it is a Monster_2042.
        Monster_2042 bodyBreast = GetBodyRegion(eClusterIdType.D_Breast) as Monster_2042;

        if (bodyBreast != null)
        {
            bodyBreast.DragonHeadDown();
        }
    }

    /// <summary>
    /// 頭戻り時間の設定
    /// </summary>
    private void SetHeadDownTime( float time )
    {
        //リカバリータイム設定
        headRecoveryTime = time;
    }

    /// <summary>
    /// 頭戻り時間の更新
    /// </summary>
    private void UpdateRecoveryTime()
    {
        // Returns while no recovery is pending, so the DownEnd skill fires only on the frame the
        // timer crosses zero. Example: 0.05 left and a DeltaTime3D of 0.1 give -0.05, so
        // HeadRecovery runs once and sets the timer back to 0.
        if (headRecoveryTime <= 0f)
        {
            return;
        }

        headRecoveryTime -= Singleton<TimeManager>.I.DeltaTime3D;

        if (headRecoveryTime <= 0f)
        {
            HeadRecovery();

            // 頭戻りモーションのスキル起動
            Skill( GetEnemySkillId( (int)eSkillNoType.DownEnd ) );
        }
    }

    /// <summary>
    /// 頭部回復
    /// </summary>
    private void HeadRecovery()
    {
        // リカバリーを停止さえる
        headRecoveryTime = 0f;

        // 浮かしのHPを戻す
        Monster_2041 bodyHead = GetBodyRegion(eClusterIdType.D_Head) as Monster_2041;

        // The head's HP is refreshed only when the head is a Monster_2041, and the breast raises
        // the head only when it is a Monster_2042. The timer is zeroed first so that
        // UpdateRecoveryTime cannot fire DownEnd again.
        if (bodyHead != null)
        {
            bodyHead.HpRefresh();
        }

        // 頭を戻す
        Monster_2042 bodyBreast = GetBodyRegion(eClusterIdType.D_Breast) as Monster_2042;

        if (bodyBreast != null)
        {
            bodyBreast.DragonHeadRecovery();
        }
    }

    /// <summary>
    /// 胸部位の破壊
    /// </summary>
    /// <param name="br">破壊対象胸部位</param>
    protected override void BreakD_Breast( Monster_Behigon.BodyRegion breast )
    {
        // HeadRecovery runs right after the base break. It clears any pending head timer and
        // raises the head before the BreakBreast skill starts.
        base.BreakD_Breast( breast );

        // スキル中断
        HeadRecovery();

        // AIコントローラの動きを一旦、停止させる
        if( AiController != null )
        {
            AiController.OnForceCharacterToIdle();
        }

        // 突進攻撃のスキル起動
        Skill( GetEnemySkillId( (int)eSkillNoType.BreakBreast ) );
    }

    /// <summary>
    /// 捕食キャラクターの更新
    /// </summary>
    private void UpdateCatchChara()
    {
        // Does nothing until StartCatch has set both a positive radius and a catch transform.
        if (catcherRadius <= 0f || CatchTransform == null )
        {
            return;
        }

        // Every valid friend is checked each frame. Characters for which IsPredation already
        // reports true are skipped, so each one is caught only once.
        List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();

        for( int i = 0; i < friends.Count; i++ )
        {
            Character target = friends[ i ];

            if( target == null )
            {
                continue;
            }

            // Characters that are neither IsOriginal nor IsStandalone are left alone. The same
            // test guards CheckCatchChara and ReleaseCatchCharacter.
            if ((!target.IsOriginal) && (!target.IsStandalone))
            {
                continue;
            }

            if( target.IsPredation() )
            {
                continue;
            }

            // Squared distances avoid a square root. Example: a radius of 2 gives a threshold of
            // 4, so a target 1.9 away (3.61) is caught and one exactly 2 away is not.
            float sqrRange = ( target.GetCenterPosition() - CatchTransform.position ).sqrMagnitude;

            if( sqrRange < ( catcherRadius * catcherRadius ) )
            {
                CatchCharacter( target );
            }
        }
    }

    public override bool IsValidCatchCharacter( Character target )
    {
        return isValidCatchCharacterBase( target );
    }

    protected override void OnCatchCharacter( Character target )
    {
        // Scale is zeroed after the base handling, so the caught target is shrunk out of view
        // while held.
        base.OnCatchCharacter( target );

        // @Caution [ NDCC対策でスケールを０にする ]
        target.myTransform.localScale = Vector3.zero;
    }

    /// <summary>
    /// 捕食開始
    /// </summary>
    private void StartCatch( object[] args )
    {
        // args must hold a string bone name at index 0 and a boxed float radius at index 1. Any
        // other boxed type throws on the cast.
        string boneName   = (string)args[ 0 ];
        float radius      = (float)args[ 1 ];
        // Characters already held are released before the new bone is looked up.
        ReleaseAllCatchCharacter(false);

        Transform tagetTransform = SearchTransform( boneName, false );
        // If the bone is not found, the method stops after the release and catcherRadius keeps its
        // previous value.
        if( null == tagetTransform )
        {
            return;
        }
        SetCatchTransform( tagetTransform );
        // Example: an enemy scale of 1.5 and a radius of 2 give a catch radius of 3.
        catcherRadius = stageEnemyData.param.scale * radius;
    }

    /// <summary>
    /// 捕食状態をやめる
    /// </summary>
    private void EndCatch()
    {
        catcherRadius = 0f;
    }

    /// <summary>
    /// 捕食中キャラクターのチェック
    /// </summary>
    private void CheckCatchChara()
    {
        // Runs only on an IsOriginal or IsStandalone monster. With nobody caught, it releases and
        // idles; otherwise it raises IsEating for the AI.
        if ((!IsOriginal) && (!IsStandalone))
        {
            return;
        }

        Character[] catchCharas = GetCatchCharacters();

        if (catchCharas == null || catchCharas.Length <= 0)
        {
            ReleaseChara();
            Idle(false);
        }
        else if (isEatingParameter != null)
        {
            isEatingParameter.Value = true;
        }
    }

    /// <summary>
    /// キャラクターを解放
    /// </summary>
    private void ReleaseChara()
    {
        // Catching is turned off before the release, so later UpdateCatchChara calls do not catch
        // the freed characters again.
        EndCatch();
        ReleaseAllCatchCharacter( true );
    }

    /// <summary>
    /// 捕食中キャラクターにダメージを与える
    /// </summary>
    private void CatchDamage(int attackId)
    {
        // Builds one attack box from currentAttack and attackId and applies it to each held
        // character at that character's weak-point transform for this monster.
        Character[] characters = GetCatchCharacters();

        // A null array returns before any attack collision is created.
        if ( characters == null )
        {
            return;
        }

        AttackCollision attack = AttackCollision.CreateAttackBoxCollision(this, gameObject, this.currentAttack, attackId, Vector3.zero, Vector3.one, string.Empty, 0.1f);

        foreach( Character target in characters )
        {
            target.BeHurt( target.GetWeakPointTransform( this ).gameObject, attack );
        }
    }

    /// <summary>
    /// 捕食解放
    /// </summary>
    /// <param name="target">キャラクター</param>
    /// <param name="isLast">最後の味方かどうか</param>
    protected override void ReleaseCatchCharacter( Character target, bool isLast )
    {
        // Characters no longer in predation go through OnReleaseCatchCharacter only. Those still
        // held are set idle, and the last one is also knocked back.
        if (null == target)
        {
            return;
        }

        if ((!target.IsOriginal) && (!target.IsStandalone))
        {
            return;
        }

        if (!target.IsPredation())
        {
            OnReleaseCatchCharacter(target);
            return;
        }

        target.Idle( false );

        if( isLast )
        {
            // The push points away from the catch point along the ground: y is zeroed before
            // normalising, and the result is scaled by 4. Example: an offset of (3, 5, 4) becomes
            // (3, 0, 4), normalises to (0.6, 0, 0.8), and gives a blast of (2.4, 0, 3.2). A target
            // directly above the point gets a zero vector.
            Vector3 direction = target.myTransform.position - CatchTransform.position;
            direction.y = 0f;
            direction.Normalize();

            target.DamageBlast( direction * 4f );
        }
    }

    /// <summary>
    /// アピール開始
    /// </summary>
    public override void StartAppeal()
    {
        Skill( GetEnemySkillId( (int)eSkillNoType.Appeal ) );
    }

    /// <summary>
    /// ランモーション再生
    /// </summary>
    public override void PlayMotionWalk()
    {
        // 何もしない
    }

    /// <summary>
    /// ダッシュモーション再生
    /// </summary>
    public override void PlayMotionRun()
    {
        // 何もしない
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
