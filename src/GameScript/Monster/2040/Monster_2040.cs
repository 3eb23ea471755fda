/*
 * Runs one boss monster's thunder-driven knock-down counter, its anger modes and a warp routine
 * across a rectangular arena set up around its spawn point. Start reads two AI parameters and a
 * packed stage value, then moves the arena's corner and midpoint offsets to world space. Damage
 * counts thunder hits until a threshold raises the playKnockDown AI flag, which KnockDown lowers
 * again, and Update runs a timer that pauses counting after each trigger. The warp methods choose
 * a point into stageTargetPos, the owning instance broadcasts it in coop play, other peers store
 * it in HandleCoopEvent, and OmegaWarpOnJump moves the monster there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ネストラム
/// </summary>
public class Monster_2040 : Monster_2000
{
    /// <summary>
    /// Cooldown after a knock-down triggers, counted down in Update by TimeManager's DeltaTime3D;
    /// while it is above zero, Damage counts no thunder hits.
    /// </summary>
    private const float WAIT_KNOCK_DOWN_TIME = 20;
    /// <summary>
    /// オメガネストラムで戦う時のステージの頂点
    /// </summary>
    private Vector3[] OmegaStageCornerList =
    {
        new Vector3( 4, 0, -7),     // right top
        new Vector3( -4, 0, -7),   // left top
        new Vector3(4, 0, 7),    // right under
        new Vector3( -4, 0, 7),  // left under
    };
    /// <summary>
    /// オメガネストラムで戦う時のステージの中腹
    /// </summary>
    private Vector3[] OmegaStageMidpointList =
    {
        new Vector3( 4, 0, 0),
        new Vector3(-4, 0, 0),
        new Vector3(0, 0, 7),
        new Vector3( 0, 0, -7),
    };

    /// <summary>
    /// ワープ先の位置
    /// </summary>
    private Vector3 stageTargetPos = default(Vector3);

    private static float STAGE_WIDTH = 8;     // 横幅
    private static float STAGE_LENGTH = 14;  // 縦幅
    private static float STAGE_WIDTH_HALF = STAGE_WIDTH / 2;
    private static float STAGE_LENGTH_HALF = STAGE_LENGTH / 2;
    /// <summary>
    /// 挟み攻撃のスキルID
    /// </summary>
    /// <value>The get scissor attack skill id.</value>
    protected override int GetScissorAttackSkillId 
    { 
        get { return GetEnemySkillId(3); } 
    }
    protected override string GetAngrySkillName
    {
        // Builds the angry action name from the same enemy skill index 11 that ModeChange hands to
        // the mode-change state.
        get { return "act_" + GetEnemySkillId(11).ToString(); }
    }

    private int GetAppearSkillId 
    {
        get { return GetEnemySkillId(10); }
    }

    enum ModeType
    {
        eWait,
        eAppear,
        eNormal,
        eAngry,
        eSuparAngry,
    }
    /// <summary>
    /// Set by StartAppeal, StopAppeal, OnStartAngry and OnCoolDownAngry; StopAppeal reads it to
    /// decide whether to return to idle.
    /// </summary>
    ModeType modeState;

    /// <summary>
    /// 怯み回数
    /// </summary>
    int knockDownActuateCount;

    /// <summary>
    /// 怯み発生数
    /// </summary>
    int knockDownCount;

    /// <summary>
    /// 怯みを再度行える経過時間
    /// </summary>
    float waitKnockDownTimer;

    /// <summary>
    /// Passed to SetForceAttackMode when anger starts below 35% HP; Start sets it from the
    /// thousands digit of val2.
    /// </summary>
    private bool isDangerous = true;

    /// <summary>
    /// 怒り状態のエフェクトID（オメガ判定利用あり）
    /// </summary>
    /// <value>The angry effect identifier.</value>
    public override int AngryEffectId
    {
        get 
        { 
            // Chooses between two effect IDs depending on whether HP is below 35%.
            return IsRunaway() ? 5657 : 5644;
        } 
    }

    /// <summary>
    /// Stays null if the controller is not an EnemyAIController; both AI parameters are then never
    /// found, and every write to them is guarded by a null check.
    /// </summary>
    private AIRuntimeController aiRuntimeController;

    /// <summary>
    /// プレイヤーを発見した時に立ち上がるパラメータ
    /// </summary>
    AISystem.BoolParameter IsAppealParam;

    /// <summary>
    /// 怯むアニメーションを再生するフラグ
    /// </summary>
    AISystem.BoolParameter PlayKnockDown;

    protected override void Awake()
    {
        base.Awake();
    }
	
    /// <summary>
    /// The AI parameters are looked up here rather than in Awake, after base.Start has run; both
    /// flags start in a known state: appear raised, knock-down lowered.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        // プレイヤー発見パラメータの検索
        EnemyAIController ai = controller as EnemyAIController;
        if (null != ai)
        {
            aiRuntimeController = ai.aiRuntimeController;
            if (null != aiRuntimeController)
            {
                IsAppealParam = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("isAppear");
                if (null != IsAppealParam) 
                { 
                    IsAppealParam.Value = true; 
                }

                PlayKnockDown = (AISystem.BoolParameter)aiRuntimeController.controller.GetParameter("playKnockDown");
                if (null != PlayKnockDown)
                {
                    PlayKnockDown.Value = false;
                }
            }
        }

        defence.IsInvalidCritical = true; // クリティカル無効

        // val2 packs three settings in decimal digits; for 1234, the threshold is 34 * 10 = 340,
        // the hundreds digit 2 is not 1 so criticals stay allowed, and the thousands digit 1 makes
        // isDangerous false.
        if (stageEnemyData.data.val2 > 0)
        {
            knockDownActuateCount = (stageEnemyData.data.val2 % 100) * 10;
            // This overwrites the unconditional true set just above, so a stage that supplies val2
            // also controls critical immunity.
            defence.IsInvalidCritical = ((stageEnemyData.data.val2 / 100) % 10 == 1);
            isDangerous = ((stageEnemyData.data.val2 / 1000) % 10 == 0);
        }
        
        // オメガネストラムで戦うステージの設置
        Vector3 ofs = myTransform.position;
        // Only x and z are shifted, so the arena points stay at height 0 and do not pick up the
        // spawn height.
        ofs.y = 0;
        // Both arrays have four entries, so one loop shifts them together; after this they hold
        // world positions, not offsets.
        for ( int i = 0 ; i < OmegaStageCornerList.Length ; ++i )
        {
            OmegaStageCornerList[i] += ofs;
            OmegaStageMidpointList[i] += ofs;
        }
    }
	
    protected override void Update()
    {
        if ( waitKnockDownTimer > 0 )
        {
            // Decrements before base.Update so the timer is current for any damage handled later
            // in the frame.
            waitKnockDownTimer -= Singleton<TimeManager>.I.DeltaTime3D;
        }
        base.Update();   
    }

    /// <summary>
    /// Below 35% HP anger becomes the super-angry mode and forced attack mode follows isDangerous;
    /// in every case attack speed rises to 1.5 and the mode-change state is entered with mode 0.
    /// </summary>
    protected override void OnStartAngry()
    {
        if (IsRunaway())
        { 
            SetForceAttackMode(isDangerous);
            modeState = ModeType.eSuparAngry; 
        }
        else 
        { 
            modeState = ModeType.eAngry; 
        }
        SetupAttackSpeedRate(1.5f);
        ModeChange(0);
    }

    /// <summary>
    /// 怒り状態に遷移してるタイミングで呼ばれる
    /// </summary>
    public void ModeChange(int mode)
    {
        // Setting the state with true switches StateContext to the mode-change state, which runs
        // enemy skill 11.
        MonsterStateModeChange state = new MonsterStateModeChange(this);
        state.Setup( mode, GetEnemySkillId(11), 0f );
        StateContext.SetState(state, true);
    }

    /// <summary>
    /// モードタイプが変わったタイミングで実行
    /// </summary>
    public override void OnModeChange(int id)
    {
        // Plays the angry effect only if none is active, so repeated mode changes do not stack
        // effects; a new effect is centred at unit scale and does not follow the monster's
        // rotation.
        if (this.behaviourAngry != null)
        {
            EffectController newEffectController = this.behaviourAngry.AngryEffect;
            if (newEffectController == null)
            {
                newEffectController = this.behaviourAngry.PlayEffect();
                if(newEffectController != null)
                {
                    newEffectController.LocalPosition = Vector3.zero;
                    newEffectController.LocalScale = Vector3.one;
                    newEffectController.isDependRotation = false;
                }
            }
        }
    }

    /// <summary>
    /// Undoes what OnStartAngry set: attack speed rate, forced attack mode and the mode.
    /// </summary>
    public override void OnCoolDownAngry()
    {
        base.OnCoolDownAngry();
        ResetAttackSpeedRate();
        SetForceAttackMode(false);
        modeState = ModeType.eNormal;
    }
    /// <summary>
    /// The value lasts only until the current action ends, because OnActionEnd puts RotateSpeed
    /// back to 1.
    /// </summary>
    public void SetRotateSpeed(float spd)
    {
        RotateSpeed = spd;
    }
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);
        RotateSpeed = 1;
    }

    /// <summary>
    /// 怯み専用アニメーション再生
    /// </summary>
    public override void PlayKnockDownAnim()
    {
        // Movement is zeroed and the current animation stopped before the clip plays, so the
        // knock-down animation is not blended with a running move.
        MoveSpeed = 0;
        animation.Stop();
        animation.Play("anm_12040201");
    }

    /// <summary>
    /// ダメージ（サンダーによる怯み回数換算を実装）
    /// </summary>
    public override int Damage(DamageData damage)
    {
        // Only the original or standalone instance counts knock-down hits; a coop copy passes
        // damage straight through, so the counter lives on one machine.
        if (!IsOriginal && !IsStandalone)
        {
            return base.Damage(damage);
        }

        // A threshold of zero, as when val2 is 0 or absent, turns thunder knock-downs off.
        if (knockDownActuateCount != 0 && waitKnockDownTimer <= 0f)
        {
            // Only thunder hits that deal element damage count, one per hit, whatever the amount.
            if (damage.Element == Refer.ElementType.Thunder && damage.ElementDamageValue > 0)
            {
                ++knockDownCount;
                // With a threshold of 340, the 340th qualifying hit triggers; the counter then
                // resets and the next threshold becomes (int)(340 * 1.2) = 408.
                if (knockDownActuateCount <= knockDownCount)
                {
                    knockDownCount = 0;
                    knockDownActuateCount = (int)(knockDownActuateCount * 1.2f);
                    // The flag is raised for the AI controller to act on, and is lowered again in
                    // KnockDown.
                    waitKnockDownTimer = WAIT_KNOCK_DOWN_TIME;

                    // 怯みフラグを建てる
                    if ( null != PlayKnockDown )
                    {
                        PlayKnockDown.Value = true;
                    }
                }
            }
        }

        // Damage is always applied as well, whether or not a knock-down was triggered.
        return base.Damage(damage);
    }

    /// <summary>
    /// 逃走状態（残り体力35%未満）
    /// </summary>
    private bool IsRunaway() { return HpRate < 0.35f; }

    /// <summary>
    /// Marks the appear mode so that StopAppeal knows an appear skill may still be running.
    /// </summary>
    public override void StartAppeal()
    {
        modeState = ModeType.eAppear;
        Skill(GetAppearSkillId);
    }

    public override void StopAppeal()
    {
        // Returns to idle only if the appear mode is still active, so a mode such as anger set in
        // the meantime is not interrupted by an idle call.
        if (modeState == ModeType.eAppear)
        {
            Idle(false);
        }
        modeState = ModeType.eNormal;
    }
    /// <summary>
    /// ダウン
    /// </summary>
    public override void KnockDown()
    {
        if ( null != PlayKnockDown )
        {
            PlayKnockDown.Value = false;
        }
        base.KnockDown();
    }

    #region オメガ関連

    /// <summary>
    /// オメガネストラムのワープ位置と回転の指定用関数
    /// </summary>
    /// <param name="oppositeSide">true = ワープ先に一番近い端の対面の端へワープ</param>
    public void OmegaSetJumpCornerTarget(bool oppositeSide)
    {
        // The nearest corner or midpoint to the target; when oppositeSide is false the monster
        // warps there.
        stageTargetPos = OmegaTargetClosestStageCorner();
        if (oppositeSide)
        {
            // 中心を挟んだ反対側の点（端: 0<->3, 1<->2 / 中腹: 0<->1, 2<->3）
            int cornerIndex = Array.IndexOf(OmegaStageCornerList, stageTargetPos);
            // IndexOf matches exactly, and this works because stageTargetPos was copied from one
            // of the arrays; if it is not a corner it must be a midpoint, e.g. corner 0 gives 0 ^
            // 3 = 3.
            stageTargetPos = cornerIndex >= 0 ? OmegaStageCornerList[cornerIndex ^ 3] : OmegaStageMidpointList[Array.IndexOf(OmegaStageMidpointList, stageTargetPos) ^ 1];
        }
        // The owner broadcasts the choice so that peers warp to the same point; the move itself
        // happens later in OmegaWarpOnJump.
        SendWarpPosition();
    }

    /// <summary>
    /// ランダムで端に飛ぶ時
    /// </summary>
    public void OmegaSetRandomJumpCornerTarget(bool forceCorner)
    {
        // The corners go in first, then the midpoints unless forceCorner is set, so the pick is
        // uniform over 4 or 8 points; Random.Range with ints excludes the upper bound.
        List<Vector3> randomList = new List<Vector3>();
        foreach (Vector3 corner in OmegaStageCornerList) randomList.Add(corner);
        if (!forceCorner) foreach (Vector3 mid in OmegaStageMidpointList) randomList.Add(mid);
        stageTargetPos = randomList[UnityEngine.Random.Range(0, randomList.Count)];

        SendWarpPosition();
    }

    /// <summary>
    /// プレイヤーの位置に飛ぶ時
    /// </summary>
    public void OmegaSetJumpPlayerTarget(bool forceCorner)
    {
        // Warps onto the target's current position instead of an arena point.
        stageTargetPos = GetTargetPosition();
        SendWarpPosition();
    }

    /// <summary>
    /// Moves only x and z to the stored destination and keeps the current height; call it after a
    /// destination has been set or received, otherwise stageTargetPos is still its default of zero.
    /// </summary>
    public void OmegaWarpOnJump()
    {
        myTransform.position = new Vector3(stageTargetPos.x, myTransform.position.y, stageTargetPos.z);
    }

    void SendWarpPosition()
    {
        // Only the original in a coop session sends; standalone play and non-original copies send
        // nothing and rely on stageTargetPos being set locally or by HandleCoopEvent.
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// The facing angle is sent as well, but HandleCoopEvent stores only the position.
		if (isCoop && IsOriginal)
		{
            Coop_Model_MonsterWarpPostion model = new Coop_Model_MonsterWarpPostion();
            model.position = this.stageTargetPos;
            model.direction = myTransform.rotation.eulerAngles.y;
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast( model, false, null );
        }
    }

    /// <summary>
    /// プレイヤーに一番近いステージの端または中腹の位置を返す
    /// </summary>
    private Vector3 OmegaTargetClosestStageCorner()
    {
        // Distances are full 3D, so the target's height adds to every distance the same way as the
        // arena points sit at y 0.
        Vector3 targetPos = GetTargetPosition();

        // ステージ端とそうじゃない点は同じ扱いでとりあえず近い点を判定しちゃう

        // プレイヤーに最も近い点
        Vector3 returnVal = new Vector3();
        float minDistance = float.MaxValue;
        // Corners are checked before midpoints with a strict less-than, so a midpoint wins only
        // when it is strictly closer than every corner.
        foreach (Vector3 corner in OmegaStageCornerList)
        {
            float distance = Vector3.Distance(corner, targetPos);
            if (distance < minDistance)
            {
                returnVal = corner;
                minDistance = distance;
            }
        }
        foreach (Vector3 mid in OmegaStageMidpointList)
        {
            float distance = Vector3.Distance(mid, targetPos);
            if (distance < minDistance)
            {
                returnVal = mid;
                minDistance = distance;
            }
        }
        return returnVal;
    }

    /// <summary>
    /// ターゲットの方向に最も近い端の方を向く
    /// </summary>
    /// <param name="forceCorner">true = 中腹を候補に含めない</param>
    public void FaceTargetCorner(bool forceCorner)
    {
        // Without a target nothing is turned and TargetRotate keeps its old value.
        if (null == TargetObject) { return; }

        Vector3 targetPos = GetTargetPosition();

        // ネストラムからプレイヤーへの方向とのずれが最も小さい点を選ぶ
        Vector3 selectPos = new Vector3();
        float minAngle = float.MaxValue;
        // The CornerTargetable filter applies only if at least one candidate passes it; if none
        // pass, every candidate is considered so that some point is always picked.
        bool anyTargetable = Array.Exists(OmegaStageCornerList, CornerTargetable) || (!forceCorner && Array.Exists(OmegaStageMidpointList, CornerTargetable));
        foreach (Vector3 corner in OmegaStageCornerList)
        {
            if (anyTargetable && !CornerTargetable(corner)) continue;
            Vector3 forwardL = corner - myTransform.position, forwardR = targetPos - myTransform.position;
            // The score is the angle between the direction to the candidate and the direction to
            // the target, so the point most in line with the target wins, not the one nearest to
            // it.
            float angle = Vector3.Angle(forwardL, forwardR);
            if (angle < minAngle) { selectPos = corner; minAngle = angle; }
        }
        if (!forceCorner)
        {
            foreach (Vector3 mid in OmegaStageMidpointList)
            {
                if (anyTargetable && !CornerTargetable(mid)) continue;
                Vector3 forwardL = mid - myTransform.position, forwardR = targetPos - myTransform.position;
                float angle = Vector3.Angle(forwardL, forwardR);
                if (angle < minAngle) { selectPos = mid; minAngle = angle; }
            }
        }

        // The height is dropped so the turn is only around the vertical axis.
        Vector3 targetDir = selectPos - myTransform.position;
        targetDir.y = 0;
        TargetRotate = Util.LookRotation(targetDir);
    }

    /// <summary>
    /// Decides which arena points FaceTargetCorner may aim at, using the last warp destination in
    /// stageTargetPos.
    /// </summary>
    private bool CornerTargetable(Vector3 corner)
    {
        // With no destination yet, the default zero vector, every point is allowed.
        if (Vector3.zero.Equals(stageTargetPos)) { return true; }
        if (stageTargetPos.x == corner.x && stageTargetPos.z == corner.z) { return false; }     // 現在の目的地
        // Otherwise a point is allowed only if it shares a non-zero x or z with the destination; a
        // point matching neither is excluded.
        if (stageTargetPos.x == corner.x && corner.x != 0) { return true; }     // 左右
        if (stageTargetPos.z == corner.z && corner.z != 0) { return true; }     // 上下
        return false;
    }

    /// <summary>
    /// ターゲット付近に弾を撃つ
    /// </summary>
    public override BulletController OmegaShootBulletAtTarget(object[] args)
    {
        // The arguments must come in this order and with these exact types; an unboxing cast
        // throws if one differs.
        int wait = (int)args[0];
        int skillID = (int)args[1];
        float damageScale = (float)args[2];
        float applyScale = (float)args[3];
        string tag = (string)args[4];
        Vector3 finalshotOffset = (Vector3)args[5];

        // Without a current attack no bullet is fired and null is returned.
        if (currentAttack == null)
        {
            return null;
        }

        // Only a curve bullet gets a landing point; any other bullet is returned as Shoot made it.
        BulletController bullet = Shoot(wait, skillID, damageScale, applyScale, tag, finalshotOffset, true, 0.0f, 10.0f, false, false);
        CurveBulletController curve = bullet as CurveBulletController;
        if (curve != null)
        {
            // ターゲット付近のランダムな位置に着弾させる
            Vector3 targetPosition = GetTargetPosition();
            // The landing point first moves up to 1 unit at random in x and z around the target.
            targetPosition += new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
            Vector3 differencePosition = myTransform.position - GetTargetPosition();
            float differenceDistance = differencePosition.magnitude;
            differencePosition = differencePosition.normalized;
            // It then moves along the line from the target toward the monster by a random amount
            // from -0.5 to min(distance, 5.5); at 8 units away that is from 0.5 past the target to
            // 5.5 short of it.
            targetPosition += (differencePosition * UnityEngine.Random.Range(-0.5f, Mathf.Min(differenceDistance, 5.5f)));
            curve.SetupEndPosition(targetPosition, iTween.EaseType.easeInSine, 1.0f, 1.0f);
        }

        return bullet;
    }

    /// <summary>
    /// コープイベント
    /// </summary>
    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        // Returns true when the packet is handled here and false when a warp packet reaches the
        // original; other packet types go to the base class.
        switch (model.packet_type)
        {
            // Only copies accept a warp position; the original chooses its own and sends it, so a
            // warp packet reaching it is refused.
            case PACKET_TYPE.MONSTER_WARP_POSITION:
            {
                // オリジナルなのは不正だぜ
                if (IsOriginal)
                {
                    return false;
                }
                
                // The position is only stored; the move happens when OmegaWarpOnJump is called on
                // this copy.
                Coop_Model_MonsterWarpPostion recv = (Coop_Model_MonsterWarpPostion) model;
                // 位置を保存しておくだけ
                this.stageTargetPos = recv.position;
            }
            break;
            
            default:
                return base.HandleCoopEvent(model);
        }
        
        return true;
    }

    #endregion
}
