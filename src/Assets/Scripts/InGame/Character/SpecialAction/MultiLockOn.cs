/*
 * Captures several targets during a charge and later hits each of them with delayed attacks and
 * effects. Setup decodes a packed integer parameter into effect ids, a starting target count and a
 * per-stage increase. While state is Judge, Update refills the captured list every frame,
 * preferring targets in front of the owner, and the charge-index callbacks raise or lower the
 * allowed count and add or remove stage effects. When a charge attack begins, the captures are
 * copied into m_FixedTargets, which ExecuteAttack hands to two coroutines, one for burst effects
 * and one for attack collisions, before clearing it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiLockOn : SpecialAction
{
    /// <summary>
    /// Pairs a captured target with the lock-on effect attached to it, so dropping a target also
    /// destroys its effect.
    /// </summary>
    protected class TargetData
    {
        public StageObject target;	// キャプチャしたターゲットのキャラクターオブジェクト
        public EffectController lockOnEffect;	// ターゲットを中心に配置したロックオンエフェクト
    }

    /// <summary>
    /// パラメータ倍率用
    /// </summary>
    public class MultiActionUpParam
    {
        /// <summary>
        /// チェーングレード
        /// </summary>
        public int mChainDamageNum;
        /// <summary>
        /// チャージゲージレベル
        /// </summary>
        public int mChargeModeValue;
        /// <summary>
        /// 終盤強化倍率
        /// </summary>
        public float mActionUpRateToTheEnd;
        /// <summary>
        /// スキルダメージ増加率
        /// </summary>
        public float mSkillDamageUpRAte;
    }

    /// <summary>
    /// Initial capacity of the reusable candidate buffer; the list grows past it if the sensor
    /// finds more objects.
    /// </summary>
    private const int TmpTargetListCapacity = 16;

    /// <summary>
    /// チャージ時にキャプチャされたターゲットのリスト。
    /// </summary>
    protected List<TargetData> m_CapturedTargetDataList;

    /// <summary>
    /// 確定したターゲットの配列。TargetData.targetの配列。
    /// </summary>
    protected StageObject[] m_FixedTargets;

    /// <summary>
    /// Candidate buffer, cleared and refilled on each search so one list is reused across frames.
    /// </summary>
    private List<StageObject> m_TmpTargetList;
    /// <summary>
    /// Defaults kept when Setup finds no parameter for this action; otherwise overwritten from the
    /// packed value.
    /// </summary>
    private int m_TargetCountMin = 2;
    private int m_TargetIncreasePerStage = 2;
    /// <summary>
    /// Effect id per EffectType index, built by GetEffectIds; CreateEffect indexes it with the
    /// effect type.
    /// </summary>
    private int[] m_EffectIds;

    /// <summary>
    /// One slot per charge stage, sized by the LockOn value of 3, so stages 0 to 2 each hold the
    /// LockLv effect of the same index.
    /// </summary>
    private EffectController[] m_ChargeEffects = new EffectController[(int)EffectType.LockOn];    // チャージ中のエフェクト。攻撃時に作成する爆発エフェクトとは別。
    /// <summary>
    /// Target count allowed at the current stage; ResetCapture sets it to m_TargetCountMin and the
    /// index callbacks recompute it.
    /// </summary>
    private int m_CurrentTargetMax;

    /// <summary>
    /// パラメータ倍率用のデータ
    /// </summary>
    protected MultiLockOn.MultiActionUpParam mMultiActionUpParam = null;

    public override int GetID() { return 24; }
    
    /// <summary>
    /// エフェクトの数。
    /// </summary>
    public static readonly int MultiLockOnEffectMax = System.Enum.GetValues(typeof(EffectType)).Length;

    /// <summary>
    /// エフェクト種別。
    /// </summary>
    public enum EffectType
    {
        /// <summary>
        /// Values double as indexes into m_EffectIds, and the first three also as charge-stage
        /// indexes.
        /// </summary>
        LockLv1 = 0,    // 段階1のロックオン
        LockLv2,     // 段階2のロックオン
        LockLv3,     // 段階3のロックオン
        LockOn,      // 通常のロックオン
        Burst,       // バスターエフェクト
    }

    /// <summary>
    /// Charge_Id_005.csvの桁区切り。
    /// ただし、100倍で持つべきではないはず。100以上の値で必要になった時点でMultiLockOnクラス完全に書き直す方が良い。
    /// </summary>
    public enum NumDigit
    {
        /// <summary>
        /// Setup uses the first two values as two-digit field widths; GetEffectIds applies its own
        /// divisor of 10000.
        /// </summary>
        TargetCountMin = 100,
        TargetIncreasePerStage = 100,
        EffectStartId = 100000,
    }

    public override void Setup(Player player)
    {
        base.Setup(player);

        // パラメータ倍率用
        mMultiActionUpParam = new MultiActionUpParam();

        var playerExtend = player.GetExtendData();

        int index = playerExtend.GetSpecialAttackIdx(GetID());
        var numList = playerExtend.attack.num;
        // An index beyond the parameter list keeps the default target counts.
        if (index < numList.Count)
        {
            int arg = numList[index];
            // Digits are decoded from the right: e.g. 12340506 gives a minimum of 6 targets, 5
            // more per stage, and effect ids 1234 to 1238 from the part above 10000.
            m_EffectIds = GetEffectIds(arg, GetEffectIdLength());
            m_TargetCountMin = arg % (int)NumDigit.TargetCountMin; arg /= (int)NumDigit.TargetCountMin;
            m_TargetIncreasePerStage = arg % (int)NumDigit.TargetIncreasePerStage; arg /= (int)NumDigit.TargetIncreasePerStage;
        }

        // 最大数は初期ターゲット数にステージまたぎを加えた値。バフ等で変動した場合は多少数が前後する。
        int targetCapacity = m_TargetCountMin + m_TargetIncreasePerStage * 2;
        // Capacity covers the minimum plus two stage increases, e.g. 2 + 2 × 2 = 6 with the
        // defaults; it is only a starting size.
        m_CapturedTargetDataList = new List<TargetData>(targetCapacity);
        m_TmpTargetList = new List<StageObject>(TmpTargetListCapacity);

        // ResetCapture walks the captured list in StopEffects, so both lists must exist before
        // this call.
        ResetCapture();
    }

    public override void ChargeStartAction(UserController uc)
    {
        // A negative charge index resets captures and effects; otherwise captures from earlier
        // stages carry over.
        if (uc.chargeAttackIndex < 0)
        {
            ResetCapture();
        }
        // Judge makes Update start searching for targets every frame.
        state = ActionState.Judge;

        isKeepMoveSpeedInCharging = true;
    }

    private void StopEffects()
    {
        // Destroys stage effects and per-target lock-on effects but leaves the captured list
        // itself intact; ResetCapture clears it afterward.
        for (int i = 0; i < m_ChargeEffects.Length; i++)
        {
            if (m_ChargeEffects[i] == null) continue;

            Singleton<EffectManager>.I.Destroy (m_ChargeEffects[i], true);
            m_ChargeEffects[i] = null;
        }

        for (int i = 0; i < m_CapturedTargetDataList.Count; ++i)
        {
            if (m_CapturedTargetDataList[i] == null)
            {
                continue;
            }
            Singleton<EffectManager>.I.Destroy (m_CapturedTargetDataList[i].lockOnEffect, true);
        }
    }

    protected override void Update()
    {
        switch (state)
        {
            case ActionState.Judge:
                UpdateCapturedTarget(m_CurrentTargetMax);
                break;
        }
    }

    private void UpdateCapturedTarget(int needTargetMax)
    {
        // ターゲットの死亡判定
        bool hasDead = false;
        // Dead, missing or no-longer-lockable targets are nulled first and removed in one
        // RemoveAll, so indexes stay valid during the loop.
        for (int i = 0; i < m_CapturedTargetDataList.Count; ++i)
        {
            var target = m_CapturedTargetDataList[i].target;
            if (target == null || target.IsDead() || target.IsEnableMultiLockOn(owner) == false)
            {
                Singleton<EffectManager>.I.Destroy(m_CapturedTargetDataList[i].lockOnEffect, true);
                m_CapturedTargetDataList[i] = null;
                hasDead = true;
            }
        }
        if (hasDead)
        {
            m_CapturedTargetDataList.RemoveAll(so => so == null);
        }

        int nowTargetNum = m_CapturedTargetDataList.Count;

        // すでにターゲットで満杯ならもう取らなくていい
        if (nowTargetNum == needTargetMax)
        {
            return;
        }

        // 新しいターゲットを探す
        m_TmpTargetList.Clear();
        // Candidates are the sensor's targetable objects plus sensor characters that allow
        // multi-lock-on by this owner.
        m_TmpTargetList.AddRange( owner.SensorArea.GetTargetableObjectsInside());
        var charList = owner.GetCharactersInsideSensorArea();
        for (int i = 0; i < charList.Count; ++i)
        {
            if (charList[i].IsEnableMultiLockOn(owner) == false)
            {
                continue;
            }
            m_TmpTargetList.Add(charList[i]);
        }

        // 既にキャプチャ済みの重複ターゲットは削る
        int sameTargetNum = 0;
        // Already captured candidates are nulled in place rather than removed; the sort moves
        // those nulls to the end, where the capture loop stops.
        int candidateNum = m_TmpTargetList.Count;
        for (int i = 0; i < candidateNum; ++i)
        {
            var tmpTar = m_TmpTargetList[i];
            for (int j = 0; j < m_CapturedTargetDataList.Count; ++j)
            {
                if (m_CapturedTargetDataList[j].target != tmpTar)
                {
                    continue;
                }
                ++sameTargetNum;
                m_TmpTargetList[i] = null;
            }
        }
        // Nothing new to capture when every candidate is already held, e.g. 3 candidates with 3
        // matches.
        if (candidateNum - sameTargetNum == 0)
        {
            return;
        }

        // ターゲット候補のソート
        // 現在のプレイヤーの方向に近いターゲットの優先度を高めにする
        myPosCache = owner.myTransform.position;
        // Owner position and facing are cached in fields because the comparison passed to Sort
        // receives only the two objects.
        myFwdCache = owner.myTransform.forward;
        m_TmpTargetList.Sort(TargetSorter);

        // Walks candidates best-first, skips untargetable ones, and adds a LockOn effect per
        // capture until the count reaches needTargetMax.
        for (int i = 0; i < m_TmpTargetList.Count; ++i)
        {
            var target = m_TmpTargetList[i];
            if (target == null)
            {
                break;
            }
            if (target.IsTargetable == false)
            {
                continue;
            }

            var lockOnEffect  = CreateEffect(target.myTransform, (int)EffectType.LockOn);
            m_CapturedTargetDataList.Add(new TargetData{target = target, lockOnEffect = lockOnEffect});
            if (m_CapturedTargetDataList.Count >= needTargetMax)
            {
                break;
            }
        }
    }

    /// <summary>
    /// 必要数のターゲットを強制的に追加キャプチャし、更新する
    /// </summary>
    /// <param name="needTargetMax">最低限必要なロックオン数</param>
    public void AddEnoughLockonTarget(int needTargetMax)
    {
        // Captures up to needTargetMax at once and copies them into m_FixedTargets; ResetCapture
        // then drops the live list and its effects, while m_FixedTargets survives as a separate
        // array.
        UpdateCapturedTarget(needTargetMax);
        CreateFixedTargetsForCapturedTarget();
        ResetCapture();
    }

    private Vector3 myPosCache;     // ターゲットのソート用に参照するのみ
    private Vector3 myFwdCache;     // ターゲットのソート用に参照するのみ

    /// <summary>
    /// Orders nulls last and otherwise by the horizontal dot product with the owner's forward,
    /// larger first. Example: facing +Z, a target straight ahead scores 1 and one at 45 degrees
    /// about 0.71, so the first sorts earlier; a target within 0.01 units horizontally scores 0,
    /// like one directly to the side.
    /// </summary>
    private int TargetSorter(StageObject lhs, StageObject rhs)
    {
        if (lhs == null)
        {
            return (rhs == null ? 0 : 1);
        }
        if (rhs == null)
        {
            return -1;
        }

        Vector3 v = lhs.myTransform.position - myPosCache;
        v.y = 0;
        float lhsDot = 0f;
        if (v.sqrMagnitude > 0.0001f)
        {
            v.Normalize();
            lhsDot = (myFwdCache.x * v.x + myFwdCache.z * v.z);
        }

        v = rhs.myTransform.position - myPosCache;
        v.y = 0;
        float rhsDot = 0f;
        if (v.sqrMagnitude > 0.0001f)
        {
            v.Normalize();
            rhsDot = (myFwdCache.x * v.x + myFwdCache.z * v.z);
        }

        // Comparison is reversed so higher dot products come first.
        return (lhsDot < rhsDot ? 1 : (rhsDot < lhsDot ? -1 : 0));
    }

    /// <summary>
    /// ChargeStartActionから始まるチャージ状態を取り消す。
    /// </summary>
    public override void ResetCharge()
    {
        ResetCapture();
    }

    private void ResetCapture()
    {
        StopEffects();

        // The live list empties but m_FixedTargets is kept, so a snapshot already taken still
        // reaches ExecuteAttack.
        m_CapturedTargetDataList.Clear();
        m_TmpTargetList.Clear();

        // Back to the base target count; the charge effects were already destroyed by StopEffects.
        m_CurrentTargetMax = m_TargetCountMin;
        state = ActionState.Idle;
        isIgnoreChargeRangeBoost = false;

        isKeepMoveSpeedInCharging = false;
    }

    public override Refer.SpecialActionType PreprocessForExecuteChargeAttack(Refer.SpecialActionType type)
    {
        // Only the five charge attack types snapshot the captures; the action type is returned
        // unchanged in every case.
        switch(type)
        {
        case Refer.SpecialActionType.ChargeAttack1:
        case Refer.SpecialActionType.ChargeAttack2:
        case Refer.SpecialActionType.ChargeAttack3:
        case Refer.SpecialActionType.ChargeAttack4:
        case Refer.SpecialActionType.ChargeAttack5:
            CreateFixedTargetsForCapturedTarget();
            break;
        }
        return type;
    }

    private void CreateFixedTargetsForCapturedTarget()
    {
        // With nothing captured, m_FixedTargets keeps its previous value, which is null once
        // ExecuteAttack has consumed it.
        if (m_CapturedTargetDataList.Count == 0)
        {
            return;
        }

        m_FixedTargets = new StageObject[m_CapturedTargetDataList.Count];
        for (int i = 0; i < m_CapturedTargetDataList.Count; ++i)
        {
            m_FixedTargets[i] = m_CapturedTargetDataList[i].target;
        }
    }

    protected virtual EffectController CreateEffect(Transform tr, int effectType)
    {
        // Returns null without an owner or a transform, or while the owner object is inactive, so
        // callers must accept a missing effect.
        if (tr == null || owner == null || !owner.gameObject.activeSelf)
        {
            return null;
        }
        var effect = Singleton<EffectManager>.I.Create(m_EffectIds[effectType], tr);
        if (effect == null)
        {
            return null;
        }
        // The effect follows the target's position and rotation but not its scale, centred with no
        // offset.
        effect.Parent = tr;
        effect.isDependPosition = true;
        effect.isDependRotation = true;
        effect.isDependScale = false;
        effect.LocalPosition = TmpLocalPosition;
        effect.LocalRotation = TmpRotation;
        effect.LocalScale = TmpLocalScale;
        return effect;
    }

    private static readonly Vector3 TmpLocalPosition = new Vector3(0f, 0f, 0f);
    private static readonly Quaternion TmpRotation = Quaternion.identity;
    private static readonly Vector3 TmpLocalScale = new Vector3(1f, 1f, 1f);

    public virtual void ExecuteAttack(string hitId, float attackDelay, float effectDelay, int hitCount, float hitInterval, int effectType, string seName = "")
    {
        // Without a snapshot from PreprocessForExecuteChargeAttack or AddEnoughLockonTarget the
        // attack does nothing.
        if (m_FixedTargets == null)
        {
            return;
        }

        CharacterStateAction state = owner.StateContext.CurrentState as CharacterStateAction;
        if (state == null)
        {
            return;
        }

        // パラメータ倍率用のパラメータを更新する
        if ((mMultiActionUpParam != null) && (owner != null))
        {
            // 終盤強化倍率
            mMultiActionUpParam.mActionUpRateToTheEnd = owner.ActionUpRateToTheEnd;
            // チェーングレード
            mMultiActionUpParam.mChainDamageNum = owner.ChainCount;
            // チャージゲージレベル
            mMultiActionUpParam.mChargeModeValue = owner.ActionChargeMode;
        }

        AttackTable.Data attack = new AttackTable.Data(owner.currentAttack);
        StartCoroutine(WaitForCreateBurstEffect(m_FixedTargets, effectDelay, effectType, seName));
        StartCoroutine(WaitForCreateAttackCollision(m_FixedTargets, attack, state.SkillId, hitId, attackDelay, hitCount, hitInterval));

        // Clearing consumes the snapshot so a repeat call needs a new capture; the running
        // coroutines keep their own reference to the array.
        m_FixedTargets = null;
    }

    private System.Collections.IEnumerator WaitForCreateBurstEffect(StageObject[] targets, float delay, int effectType, string seName = "")
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        // The owner is checked after the delay, so an owner destroyed meanwhile stops the effects.
        if (owner == null)
        {
            yield break;
        }

        // One target per frame: an effect, an optional sound, and a coop broadcast so other
        // clients show the same effect.
        for (int i = 0; i < targets.Length; i++)
        {
            StageObject so = targets[i];
            if (so == null)
            {
                continue;
            }

            CreateEffect(so.myTransform, effectType);

            if (!string.IsNullOrEmpty(seName))
            {
                Singleton<SoundManager>.I.PlaySplitSE(seName);
            }

            SendPlayEffect(so, effectType);

            yield return null;
        }
    }

    private System.Collections.IEnumerator WaitForCreateAttackCollision(StageObject[] targets, AttackTable.Data attack, int attackSkillId, string hitId, float delay, int hitCount, float hitInterval)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        if (owner == null)
        {
            yield break;
        }
        // Runs hitCount passes over all targets, with hitInterval between passes but not before
        // the first; e.g. 3 targets, 2 hits and 0.5 s give two rounds of three end-of-frame steps
        // half a second apart, and 0 hits creates nothing.
        for (int i = 0; i < hitCount; ++i)
        {
            if (i != 0 && hitInterval > 0.0f)
            {
                yield return new WaitForSeconds(hitInterval);
            }
            // Waits for the whole pass to finish before timing the next interval.
            yield return StartCoroutine(CreateAttackCollision(targets, attack, attackSkillId, hitId));
        }
    }

    private System.Collections.IEnumerator CreateAttackCollision(StageObject[] targets, AttackTable.Data attack, int attackSkillId, string hitId)
    {
        for (int i = 0; i < targets.Length; i++)
        {
            // Each target gets its collision at the end of a separate frame.
            yield return new WaitForEndOfFrame();
            StageObject so = targets[i];
            AttackCollision ac = owner.AttackToTarget(so, hitId, attack);

            if (ac == null)
            {
                continue;
            }

            ac.skillId = attackSkillId;

            // ステータスアップ割合がRefer.attackを使用していないため、DataMigration.ApplyAttackCollisionStatus後、再度ここで上書き処理する
            AddStatusUpRate( ac );

            // Only single-hit attacks on Monster_2026 or Monster_2025 additionally call BeHurt
            // directly on the target's weak point.
            if (IsTargetForceBeHurtExceptionally(so, ac))
            {
                ForceBeHurtExceptionally(so, ac);
            }
        }
    }


    private bool IsTargetForceBeHurtExceptionally(StageObject target, AttackCollision ac)
    {
        if (!InGameUtility.IsSingleHitEffect(ac.hit))
        {
            return false;
        }

        return (target is Monster_2026 || target is Monster_2025);
    }


    private void ForceBeHurtExceptionally(StageObject target, AttackCollision ac)
    {
        var monster = target as Character;
        monster.BeHurt(monster.GetWeakPointTransform(owner).gameObject, ac.collider);
    }

    /// <summary>
    /// パラメータ倍率用の処理
    /// </summary>
    protected virtual void AddStatusUpRate(AttackCollision ac)
    {
        if(mMultiActionUpParam == null)
        {
            return;
        }

        // Overwrites chain grade, charge level and end-game rate on the collision's attack with
        // the values captured in ExecuteAttack.
        if(ac.attack != null)
        {
            // チェーングレード
            ac.attack.ChainDamageNum = mMultiActionUpParam.mChainDamageNum;
            // チャージゲージレベル
            ac.attack.ChargeModeValue = mMultiActionUpParam.mChargeModeValue;
            // 終盤強化倍率
            ac.attack.ActionUpRateToTheEnd = mMultiActionUpParam.mActionUpRateToTheEnd;
        }
    }

    /// <summary>
    /// パラメータ値から、エフェクトID配列を作って返す
    /// </summary>
    /// <param name="num">パラメータ値</param>
    /// <param name="effectTypes">作成するエフェクト種別数</param>
    /// <returns></returns>
    public static int[] GetEffectIds(int num, int effectTypes)
    {
        // Drops the lower four digits and numbers the ids consecutively from the rest; an
        // effectTypes of 0 yields an empty array.
        num /= 10000;
        int[] effectIds = new int[effectTypes];
        for (int i = 0; i < effectTypes; i++)
        {
            effectIds[i] = num + i;
        }
        return effectIds;
    }

    public override void OnIncrementsChargeAttackIndex(int index)
    {
        // Example: minimum 2 and increase 2 give 4 targets at index 1 and 6 at index 2; indexes 0
        // to 2 also attach the LockLv effect of the same number to the owner.
        m_CurrentTargetMax = m_TargetCountMin + index * m_TargetIncreasePerStage;
        isIgnoreChargeRangeBoost = true;
        if (index < m_ChargeEffects.Length)
        {
            m_ChargeEffects[index] = CreateEffect(owner.myTransform, index);
        }
    }

    public override void OnDecrementsChargeAttackIndex(int index)
    {
        // Recomputes the lower stage's count and removes the newest captures beyond it. Example:
        // going from index 2 to 1 with minimum 2 and increase 2 drops the maximum from 6 to 4,
        // removes the last two captures and destroys stage effect 2.
        int previousTargetMax = m_TargetCountMin + index * m_TargetIncreasePerStage;
        if (index < 0)
        {
            // Falling below stage 0 ends the range-boost override, as ResetCapture also does.
            isIgnoreChargeRangeBoost = false;
        }
        if (index + 1 < m_ChargeEffects.Length)
        {
            Singleton<EffectManager>.I.Destroy (m_ChargeEffects[index + 1], true);
            m_ChargeEffects[index + 1] = null;
        }

        for (int i = 0; i < m_CurrentTargetMax - previousTargetMax; i++)
        {
            int targetDataIndex = m_CapturedTargetDataList.Count - 1;
            if (targetDataIndex < 0)
            {
                break;
            }

            Singleton<EffectManager>.I.Destroy (m_CapturedTargetDataList[targetDataIndex].lockOnEffect, true);
            m_CapturedTargetDataList.RemoveAt(targetDataIndex);
        }
        m_CurrentTargetMax = previousTargetMax;
    }

    private void SendPlayEffect(StageObject target, int effectType)
    {
        // Broadcasts only in coop and only from the owner's original instance, so receivers do not
        // send it again.
        if (!Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop)
        {
            return;
        }
        if (!owner.IsOriginal)
        {
            return;
        }

        Coop_Model_SpecialAction model = new Coop_Model_SpecialAction(GetID());
        model.dest_object_id = GetOwnerObjectId();
        model.Val = Singleton<StageManager>.I.GetStageObjectId(target);
        model.val2 = effectType;

        Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SpecialAction>(model);
    }

    public override void HandleCoopEvent(Coop_Model_SpecialAction model)
    {
        // Receivers create the effect on the object with the same stage object id and ignore ids
        // they cannot resolve.
        StageObject target = Singleton<StageManager>.I.GetStageObject(model.Val);
        if (target == null)
        {
            return;
        }
        CreateEffect(target.myTransform, model.val2);
    }

    public bool IsShortLockonTarget(int needTargetMax)
    {
        // True when no snapshot exists or when it holds fewer targets than needed.
        return m_FixedTargets == null || m_FixedTargets.Length < needTargetMax;
    }

    /// <summary>
    /// 攻撃発動前の特殊処理用。KotorikoのV時の移動チャージ攻撃は、移動でospActorを操作するため、chargeEffectを確保できない。
    /// なので、確定キャラ(ospActor)のターゲットロックオンエフェクトを生成させている。
    /// </summary>
    public virtual void ApplyFixedTargetForSpecialAction()
    {
    }

    /// <summary>
    /// エフェクトIDの数を返す。標準クラスでは、EffectTypeの数
    /// </summary>
    protected virtual int GetEffectIdLength()
    {
        // Setup passes this count to GetEffectIds, so it sets how many consecutive effect ids are
        // generated.
        return MultiLockOnEffectMax;
    }
}
