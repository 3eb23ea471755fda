/*
 * Keeps a shadow-clone body alive next to its owner character and removes it when it is struck.
 * Setup starts a protection window that Update counts down with the 3D delta time, and while that
 * window lasts OnTriggerEnter ignores every contact. Once the window ends, touching the stage
 * layer, a non-friendly stage object or an attack from a non-friendly attacker calls Vanish, which
 * plays the death effect and destroys the object. OnDestroy releases the attached effect. For an
 * original owner in a synchronized co-op session, it also broadcasts a crush packet.
 */
using UnityEngine;
using System;

/// <summary>
/// 各スキル生成
/// </summary>

public class ShadowClone : MonoBehaviour
{
    public Transform shootTransform = null;

    public Character owner = null;              // 親キャラ
    public EffectController effectController = null;
    public int id;

    /// <summary>
    /// Seconds of protection still left, never below zero. For example, Setup(1.5f) shields the
    /// clone for 1.5 s of 3D time.
    /// </summary>
    private float m_GuaranteeTimeRemain; //保障時間 （この時間内にはダメージを受けない）
    private float m_GuaranteeTime;


    /// <summary>
    /// Start
    /// </summary>
    void Start()
    {
        shootTransform = transform.FindChild("ShootPos");
    }

    /// <summary>
    /// Update
    /// </summary>
    void Update()
    {
        UpdateGuaranteeTime();

        // This runs after the countdown on every frame, so a dead owner takes its clone with it,
        // and OnDestroy still sends the crush packet in that case.
        if(owner.IsDead() == true)
        {
            Destroy(gameObject);
            return;
        }
    }

    // とりあえずプレイヤーに当たるorやられたら消えるようにしている
    void OnTriggerEnter(Collider collider)
    {
        if (IsInGuaranteeTime())
        {
            return;
        }

        // Contacts outside the stage's playing state never destroy the clone. After this check, a
        // puppet owner in co-op makes the clone ignore contacts entirely.
        if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return;
        }

        // 関係ないオブジェクト or 壁に衝突したら消失
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && owner.IsPuppet)
        {
            // 幻影
            return;
        }
        if (collider.gameObject.layer == LayerMask.NameToLayer("StageEvent")) return;
        if (collider.gameObject.layer == LayerMask.NameToLayer("Stage"))
        {
            Vanish();
            return;
        }

        StageObject hit_sobj = collider.GetComponent<StageObject>();
        if (hit_sobj != null)
        {
            // Placement objects that do not opt in through IsHitShadowClone are passed through.
            // Any other non-friendly stage object destroys the clone.
            PlacementObject hit_pobj = hit_sobj as PlacementObject;
            if (null != hit_pobj && !hit_pobj.IsHitShadowClone)
            {
                return;
            }

            if (!owner.IsMatchedRerationShip(hit_sobj, Relationship.Type.Friend))
            {
                Vanish();
                return;
            }
        }

        AttackCollision hit_ac = collider.GetComponent<AttackCollision>();
        if (hit_ac != null)
        {
            // An attack owned by a placement object destroys the clone only when
            // DoesKillShadowClone is set. Other attacks destroy it whenever the attacker is not a
            // friend of the owner.
            if (hit_ac.Attacker != null && hit_ac.Attacker is PlacementObject)
            {
                PlacementObject placement = hit_ac.Attacker as PlacementObject;
                if (placement != null && !placement.DoesKillShadowClone)
                {
                    return;
                }
            }

            if (!owner.IsMatchedRerationShip(hit_ac.Attacker, Relationship.Type.Friend))
            {
                Vanish();
                return;
            }
        }
    }

    /// <summary>
    /// 影分身消滅
    /// </summary>
    private void Vanish()
    {
        Singleton<EffectManager>.I.Create(EffectManager.Effect.Death, transform);
        Destroy(gameObject);
    }

    // エフェクト破棄
    void OnDestroy()
    {
        if (null != effectController)
        {
            if (Singleton<EffectManager>.IsValid())
            {
                Singleton<EffectManager>.I.Destroy(effectController);
            }
            else
            {
                UnityEngine.Object.Destroy(effectController.gameObject);
            }
            effectController = null;
        }

        // 影分身(コピー)破壊
        if(CoopManager.IsSynchronize && owner.IsOriginal)
        {
            // The packet carries this clone's id and the owner's stage object id so receivers can
            // match the copy. It is sent on every destruction of an original's clone, including
            // the owner-death case.
            Coop_Model_ShadowCloneCrush crushPacket = new Coop_Model_ShadowCloneCrush();
            crushPacket.bodyId = id;
            crushPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ShadowCloneCrush>(crushPacket);
        }
    }

    #region 保障時間

    public void Setup(float guaranteeTime)
    {
        m_GuaranteeTime = guaranteeTime;

        InitGuaranteeTime();
    }

    private void InitGuaranteeTime()
    {
        // Negative durations are clamped to zero, which means no protection at all.
        m_GuaranteeTimeRemain = Mathf.Max(0, m_GuaranteeTime);
    }

    private void UpdateGuaranteeTime()
    {
        if (Singleton<TimeManager>.IsValid())
        {
            m_GuaranteeTimeRemain -= Singleton<TimeManager>.I.DeltaTime3D;
        }
        else
        {
            // Without a TimeManager the window is cleared at once instead of staying frozen.
            m_GuaranteeTimeRemain = 0f;
        }

        if (m_GuaranteeTimeRemain < 0f)
        {
            m_GuaranteeTimeRemain = 0f;
        }
    }

    public bool IsInGuaranteeTime()
    {
        return m_GuaranteeTimeRemain > 0f ? true : false;
    }

    #endregion
}
