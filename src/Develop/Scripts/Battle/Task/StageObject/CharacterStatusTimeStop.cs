/*
 * Freezes a character for a set time. Setup stops the BGM at TimeStop priority, plays the effect,
 * clears the lock-on target, zeroes the animation speeds and stops enemy AI thinking. While the
 * state is Valid, OnDamageProcess marks incoming damage as roll-over. AddRollOverDamage adds
 * normal and elemental totals under the player damage caps. When the timer runs out, or the
 * component is destroyed while Valid, EndTimeStop restores the BGM and animation, applies the
 * stored totals through the owner in a single call and removes the effect. After expiry the status
 * stays in CoolDown for hit.num2 more seconds before base time-up handling.
 */
using System.Collections.Generic;
using UnityEngine;

// enemyBuff のtimeStopBuff:203 の状態異常
public class CharacterStatusTimeStop : CharacterStatus
{
    private const int DefaultEffectId = 11327; // デフォルトエフェクトID

    /// <summary>
    /// Both totals are held as XorInt and cast to int for arithmetic and checks.
    /// </summary>
    private XorInt _rollOverDamage = 0; // 累計ダメージ
    private XorInt _rollOverElementDamage = 0; // 累計ダメージ
    private StageObject _attacker; // 攻撃者

    private Refer.ElementType _element;
    private DamageData _myDamage;

    /// <summary>
    /// Keyed by animation state name; it holds each state's speed from just before the freeze.
    /// </summary>
    private Dictionary<string, float> _prevAnimationTimeDic = new Dictionary<string, float>(); // アニメーションタイム保存用

    /// <summary>
    /// Added to the timer when the freeze expires, which sets the CoolDown length.
    /// </summary>
    private float _coolDownTime;

    /// <summary>
    /// The handle returned by ChangeBGM, which must be passed back to ResetBGM.
    /// </summary>
    private StageManager.BgmObject m_bgm;

    #region 記録

    public void AddRollOverDamage(int damageValue, int elementDamageValue,DamageData damageData)
    {

        // These caps apply only when GlobalDataManager is not valid.
        var limit = 999999999;
        var limitElement = 9999999;

        // ダメージ処理
        if( Singleton<GlobalDataManager>.IsValid() )
        {
            limit = (int)Singleton<GlobalDataManager>.I.m_Player.info.damageLimitNormalToEnemy;
            limitElement = (int)Singleton<GlobalDataManager>.I.m_Player.info.damageLimitElementalToEnemy;
        }

        // Each total is clamped to its cap; with a cap of 999999999, a stored 999999990 plus 20
        // becomes 999999999.
        _rollOverDamage = Mathf.Min((int)_rollOverDamage + damageValue, limit);
        _rollOverElementDamage = Mathf.Min((int)_rollOverElementDamage + elementDamageValue, limitElement);


        // Only a damage record whose attacker shows damage numbers is kept, and a later qualifying
        // hit replaces an earlier one.
        if (damageData.Attacker != null && Singleton<InGameManager>.I.IsShowDamage(damageData.Attacker))
        {
            _myDamage = damageData;
        }


        // Only these five elements overwrite _element; any other element keeps the previous value,
        // so the last elemental hit decides.
        switch (damageData.Element)
        {
            case Refer.ElementType.Fire:
            case Refer.ElementType.Water:
            case Refer.ElementType.Thunder:
            case Refer.ElementType.Dark:
            case Refer.ElementType.Light:
                _element = damageData.Element;
                break;
        }
    }

    #endregion

    /// <summary>
    /// 初期化
    /// </summary>
    public void Setup(Character owner, AttackTable.HitData hit, StageObject attacker)
    {
        _coolDownTime = hit.num2;

        // アクティブ化
        CurrentStatusState = StatusState.Valid;

        // BGMを停止する
        if (Singleton<StageManager>.IsValid())
        {
            m_bgm = Singleton<StageManager>.I.ChangeBGM("None", StageManager.BgmObject.Priority.TimeStop, true);
        }

        // エフェクト再生
        base.Setup(owner, hit, GetEffectId(hit.num0));

        // ステータス取得
        this.statusId = (int)Refer.Status.TimeStop;

        // ロックオン解除
        owner.SetTargetObject(null);

        // 行動を停止させる
        StopBehaviour(true);

        // 攻撃者を保持しておく
        _attacker = attacker;

        // オーナー設定
        StatusAdder = attacker;
    }

    #region ステータス処理

    public override bool OnDamageProcess(GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
    {
        // Damage counts as roll-over only while the state is Valid, so hits during CoolDown land
        // normally; the method returns true either way.
        damage.IsRollOver = IsValidState();
        return true;
    }

    protected override void OnDestroy()
    {
        // After expiry, OnTimeupStatus has already run EndTimeStop and left the state at CoolDown,
        // so this check stops it from running twice.
        if (IsValidState())
        {
            EndTimeStop();
        }
        
        base.OnDestroy();
    }

    #endregion

    #region 制御系

    private void StopBehaviour(bool isStop)
    {
        if (owner == null)
        {
            return;
        }

        var ani = owner.GetAnimation();
        if (ani != null)
        {
            foreach (AnimationState state in ani)
            {
                if (isStop)
                {
                    // The speed is saved before it is zeroed. On release, a state that was never
                    // saved gets speed 1.
                    _prevAnimationTimeDic[state.name] = state.speed;
                    state.speed = 0;
                }
                else
                {
                    state.speed = _prevAnimationTimeDic.ContainsKey(state.name) ? _prevAnimationTimeDic[state.name] : 1;
                }
            }
        }

        // Only an EnemyAIController has its thinking toggled; other controllers are left alone.
        var enemyAI = owner.controller as EnemyAIController;
        if (enemyAI != null)
        {
            enemyAI.isStopThinking = isStop;
        }
    }


    /// <summary>
    /// 累計ダメージの適用
    /// </summary>
    private void ApplyRollOverDamage()
    {
        // With nothing stored, the call returns early and leaves _myDamage as it is.
        if ((int)_rollOverDamage == 0 && (int)_rollOverElementDamage == 0)
        {
            return;
        }

        // 自身のダメージからロールオーバーをOFF
        if (_myDamage != null)
        {
            // The roll-over flag that OnDamageProcess set is cleared before the record is handed
            // to the owner; _myDamage may still be null.
            _myDamage.IsRollOver = false;
        }

        // The damage source position is the attacker's centre when it exists and is alive,
        // otherwise Vector3.zero.
        owner.ApplyRollOverDamage(_myDamage, (int)_rollOverDamage, (int)_rollOverElementDamage, _element,
             (_attacker != null && !_attacker.IsDead()) ? _attacker.GetCenterPosition() : Vector3.zero);

        // Clearing the totals makes a repeat call apply nothing.
        _rollOverDamage = 0;
        _rollOverElementDamage = 0;
        _myDamage = null;
    }
    #endregion

    public override bool IsBad()
    {
        return false;
    }

    public override bool IsCancel()
    {
        return false;
    }

    public static void GetEffectIds(QuestGenerateModel.Attack.HitInfo hitInfo, List<int> ids)
    {
        ids.Add(GetEffectId(hitInfo.num0));
    }

    private static int GetEffectId(int requestId)
    {
        return requestId <= 0 ? DefaultEffectId : requestId;
    }

    public override bool OnTimeupStatus()
    {
        switch (CurrentStatusState)
        {
            case StatusState.Valid:
                // 効果は終了
                this.timer += _coolDownTime;
                this.CurrentStatusState = StatusState.CoolDown;

                // 時停解除
                EndTimeStop();

                if (!owner.IsDead())
                {
                    // Idle is only requested for a living owner.
                    owner.Idle(false);
                }

                return true;

            case StatusState.CoolDown:
            default:
                return base.OnTimeupStatus();
        }
    }

    /// <summary>
    /// 状態異常が終了したらタイムストップを終わらせる。
    /// </summary>
    private void EndTimeStop()
    {
        // The BGM is reset only when Setup changed it.
        if (Singleton<StageManager>.IsValid() && m_bgm != null)
        {
            Singleton<StageManager>.I.ResetBGM(m_bgm);
        }

        // Animation and AI are restored before the stored damage is applied.
        StopBehaviour(false);
        ApplyRollOverDamage();

        DestoryEffect();
    }

    public bool IsDamaged()
    {
        // True while any damage is stored and not yet applied.
        return (int)_rollOverDamage != 0 || (int)_rollOverElementDamage != 0;
    }
}
