/*
 * Drives a hand enemy that is attached to a parent monster. When the parent is a Monster_2120, it
 * reads the parent's speed-up choice and stores it as a bool parameter; in co-op only the room
 * owner writes and broadcasts that parameter. For a sped-up hand it also raises attack speed and
 * adds a move-speed behaviour. Start caches the idle, damage and stun motion names and builds the
 * list of motions that may be sped up. Each Update reapplies the attack speed rate unless a
 * time-scale or time-stop status is active. Damage is accepted only in hit mode, or from
 * time-scale and time-stop attacks.
 */
using UnityEngine;

public partial class Monster_2122 : Monster_2068 {
    /// <summary>
    /// Positions of this hand's own idle, damage and stun motions in its motion list. They are cast
    /// to int for GetMotionNameWithMotionList, just like the inherited MotionIndex values used with
    /// them in Start.
    /// </summary>
    private enum HandMotionIndex {
        IDLE = 0,
        DAMAGE = 1,
        IDLE_STUN = 2,
    }

    /// <summary>
    /// Null until Start runs, and IsSpeedUpEnableMotion treats null as "no motion may be sped up".
    /// </summary>
    protected string[] speedUpAnimationNameList = null;

    private const float SHADOW_RADIUS = 1.5f;

    /// <summary>
    /// Key of the bool parameter that SetParentMonster writes through SetBoolParam; the same key is
    /// carried in the broadcast packet.
    /// </summary>
    const string PARAM_KEY_IS_SPEED_UP = "ParameterKey_IsSpeedUp";

    protected string m_idleMotionName = string.Empty;
    protected string m_damageMotionName = string.Empty;
    protected string m_idleStunMotionName = string.Empty;

    /// <summary>
    /// Starts true, is changed only through SetSpeedUpActionEffect and is reported by
    /// IsSpeedUpActionEffect.
    /// </summary>
    protected bool m_isSpeedUpActionEffect = true;

    #region Mono

    protected override void Start()
    {
        base.Start();
        // なんかの拍子に消えてしまうのでリストより引いていく.

        m_idleMotionName = GetMotionNameWithMotionList((int)HandMotionIndex.IDLE);
        // The three hand motions are looked up again below for the speed-up list, which also holds
        // the six HAND_* attack motions, nine names in all.
        m_damageMotionName = GetMotionNameWithMotionList((int)HandMotionIndex.DAMAGE);
        m_idleStunMotionName = GetMotionNameWithMotionList((int)HandMotionIndex.IDLE_STUN);

        // 倍速リストの作成.
        speedUpAnimationNameList = new string[] {
            GetMotionNameWithMotionList((int)HandMotionIndex.IDLE),
            GetMotionNameWithMotionList((int)HandMotionIndex.DAMAGE),
            GetMotionNameWithMotionList((int)HandMotionIndex.IDLE_STUN),
            GetMotionNameWithMotionList((int)MotionIndex.HAND_BIG),
            GetMotionNameWithMotionList((int)MotionIndex.HAND_BIG2),
            GetMotionNameWithMotionList((int)MotionIndex.HAND_LIGHT),
            GetMotionNameWithMotionList((int)MotionIndex.HAND_LIGHT2),
            GetMotionNameWithMotionList((int)MotionIndex.HAND_TWIN),
            GetMotionNameWithMotionList((int)MotionIndex.HAND_TWIN2)
        };
    }

    protected override void Update()
    {
        base.Update();
        // IsApplySpeed is false while a TimeScale or TimeStop status exists, so AttackSpeedRate is
        // not reapplied to the motions during those statuses.
        if (IsApplySpeed()) {
            SetupMotionSpeed(AttackSpeedRate);
        }
    }

    #endregion

    /// <summary>
    /// 引き寄せ.
    /// </summary>
    /// <param name="args"></param>
    protected void Attracted(object[] args)
    {
        // Expected layout: args[0] is a bool that starts or stops the pull, args[1] and args[2]
        // are floats passed straight to StartForceMoveWithPlayer, and args[3] is an optional
        // transform name. Each element is unboxed by a direct cast, so a wrong type throws
        // InvalidCastException. When args[0] is false the rest is ignored and the forced move
        // stops.
        if ((bool)args[0]) {
            Transform target = null;
            string targetName = (string)args[3];
            // A null or empty name leaves target null, and null is passed on as is.
            if (!string.IsNullOrEmpty(targetName)) {
                target = SearchTransform(targetName);
            }

            StartForceMoveWithPlayer((float)args[1], (float)args[2], target);
        } else {
            StopForceMoveWithPlayer();
        }
    }

    /// <summary>
    /// Idle状態再生.
    /// </summary>
    public override void PlayMotionIdle()
    {
        currentAnimationName = m_idleMotionName;
        // Idle and stun go through Motion.CrossFade with -1.0f, while damage uses the Animation's
        // own CrossFade with its default fade time.
        Motion.CrossFade(animation, currentAnimationName, -1.0f);
    }

    /// <summary>
    /// Damage状態再生.
    /// </summary>
    public override void PlayMotionDamage()
    {
        currentAnimationName = m_damageMotionName;
        animation.CrossFade(currentAnimationName);
    }

    /// <summary>
    /// IdleStun状態再生.
    /// </summary>
    public override void PlayMotionIdleStun()
    {
        currentAnimationName = m_idleStunMotionName;
        Motion.CrossFade(animation, currentAnimationName, -1.0f);
    }

    /// <summary>
    /// 同名ターゲットの判定.
    /// </summary>
    protected override bool IsSameWrongHand(Character enemy)
    {
        // Any Monster_2122 counts as the same kind as this hand, whatever its parent.
        return enemy is Monster_2122;
    }

    /// <summary>
    /// ダメージを食らえる状態かの判定.
    /// </summary>
    protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
    {
        // アトラネ姉さん♂モードで、以下はダメージ有効にする.
        // ・全キャラ時間停止
        // ・全キャラ時間スローモーション
        if (!IsHitMode() && !IsAlwaysHitEffect(ac)) {
            // Outside hit mode, only TimeScale or TimeStop attacks go on to the base checks; every
            // other hit is refused here.
            return false;
        }

        return base.IsDamageableState(hitObj, ac);
    }

    protected bool IsAlwaysHitEffect(AttackCollision ac)
    {
        // A null collision, or one without hit data, never counts as an always-hit effect.
        if (ac as AttackCollision == null || ac.hit == null) {
            return false;
        }

        // The hit's effect value is cast to Refer.Status and compared with the two time statuses.
        Refer.Status effect = (Refer.Status) ac.hit.effect;
        if (effect == Refer.Status.TimeScale ||
            effect == Refer.Status.TimeStop) {
            return true;
        }
        return false;
    }

    protected bool IsApplySpeed()
    {
        if (GetStatus(Refer.Status.TimeScale) != null ||
            GetStatus(Refer.Status.TimeStop) != null) {
            return false;
        }

        return true;
    }

    public override bool SetParentMonster(Monster parent, Transform parentTransform)
    {
        // A null parent or any other parent type skips the speed-up setup and runs only the base
        // attach.
        if (parent != null && parent is Monster_2120) {
            Monster_2120 monster2120 = (parent as Monster_2120);

            // 倍速のHandか.
            bool isSpeedUpHand = monster2120.IsSpeedUpHand();

            // 倍速Hand用パラメータを送る.
            SetBoolParam(PARAM_KEY_IS_SPEED_UP, isSpeedUpHand);

            // 倍速Handの場合.
            if (isSpeedUpHand) {
                // 通常の攻撃を倍速に.
                SetupAttackSpeedRate(monster2120.GetHandSpeedUpAtkSpeed());

                // 移動を倍速に.
                behaviourMoveSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.MoveSpeed) as MonsterBehaviourMoveSpeed;
                // CreateBehaviour's result is cast with as, so a behaviour of another type leaves
                // behaviourMoveSpeed null and no move rate is set.
                if (behaviourMoveSpeed != null) {
                    behaviourMoveSpeed.SetSpeedRate(monster2120.GetHandSpeedUpMoveSpeed(), 0.0f);
                }
            }
        }
        // The base attach always runs last, after any speed settings, and its result is returned.
        return base.SetParentMonster(parent, parentTransform);
    }

    /// <summary>
    /// 名前のゲットでスピードアップ対象の判定を返してあげる.
    /// </summary>
    public override bool IsSpeedUpEnableMotion(string name)
    {
        // Uses an exact, case-sensitive match against the nine names built in Start, and returns
        // false before Start has run.
        return speedUpAnimationNameList != null && 0 <= System.Array.IndexOf<string>(speedUpAnimationNameList, name);
    }

    #region 影処理

    /// <summary>
    /// 影用意.
    /// </summary>
    protected override void SetupShadow()
    {
        // The search under "Root" runs only while no shadows are collected, so later calls reuse
        // the list.
        if (shadows.Count == 0) {
            string[] searchNames = { "Root" };
            SearchShadows(searchNames, myTransform, ref shadows);
        }

        base.SetupShadow(SHADOW_RADIUS, false, false);
    }

    #endregion 影処理

    public override bool IsSpeedUpActionEffect()
    {
        return m_isSpeedUpActionEffect;
    }

    /// <summary>
    /// 倍速演出の設定.
    /// 二つあるから個別設定してあげる.
    /// </summary>
    private void SetSpeedUpActionEffect(bool flag)
    {
        m_isSpeedUpActionEffect = flag;
    }

    /// <summary>
    /// ブール値同期パラメータセット.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    protected void SetBoolParam(string key, bool value)
    {
        // With synchronization on, only the room owner writes the parameter and broadcasts it, and
        // other clients leave their value untouched here. Offline, the value is set locally and
        // nothing is sent.
        if (CoopManager.IsSynchronize) {
            if (CoopManager.I.IsRoomOwner()) {
                SetParameter<bool>(key, value);
                SendBoolParam(key, value);
            }
        } else {
            SetParameter<bool>(key, value);
        }
    }

    /// <summary>
    /// ブール値ダメージデータ送る.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    protected void SendBoolParam(string key, bool value)
    {
        Coop_Model_MonsterParameterBool send_data = new Coop_Model_MonsterParameterBool();
        // The packet carries this monster's stage object id with the key and value, and is
        // broadcast to the room.
        send_data.dest_object_id = StageManager.I.GetStageObjectId(this);
        send_data.Key = key;
        send_data.BoolValue = value;

        CoopManager.I.SendInGameEventPacketBroadcast<Coop_Model_MonsterParameterBool>(send_data);
    }
}
