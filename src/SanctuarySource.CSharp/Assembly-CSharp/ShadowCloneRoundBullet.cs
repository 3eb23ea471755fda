/*
 * A shadow-clone bullet stays on its owner, held at the height of the owner's "Root" transform,
 * and keeps bursting damage on characters and placement objects within range while valid targets
 * overlap its trigger. Its Setup stands apart from the base Setup: it stores the passed hit as is,
 * and it sets an optional start delay and the repeat interval. Update ticks the countdown, prunes
 * stale colliders, bursts, and moves the effect. Its OnBurstDestory does not destroy the object;
 * it plays the burst effect and restarts the countdown, so bursts repeat. The orbit is disabled
 * and packets are off.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShadowCloneRoundBullet : ShadowCloneRound
{
    /// <summary>
    /// Seconds until the next burst; zero means ready.
    /// </summary>
    protected float hitIntervalCount;

    protected float hitIntervalMax;

    protected Transform rootTransform;

    protected int finishEffectId;

    protected SendHitCollider hitCollider;

    protected List<Collider> hitColliderList;

    /// <summary>
    /// Initial delay in seconds; once positive, the countdown also pauses whenever nothing
    /// overlaps.
    /// </summary>
    private float attackWaitTime;

    /// <summary>
    /// attackWaitTime is in hundredths: 150 delays the first burst by 1.5 seconds. Any value of
    /// zero or less means no delay.
    /// </summary>
    public virtual void Setup(int id, Character owner, EffectController effect, int burstEffectId, int finishEffect, float range, float interval, AttackTable.HitData hit, float attackWaitTime = -1f)
    {
        this.id = id;
        this.owner = owner;
        effectController = effect;
        this.burstEffectId = burstEffectId;
        finishEffectId = finishEffect;
        this.range = range;
        // Bullets never send crush packets.
        IsSendPacket = false;
        this.hit = hit;
        // ApplyRorate is overridden empty, so this only parents the effect to the owner with no
        // local rotation.
        InitTransform();
        skillId = -1;
        // Without an equipped weapon, the skill id stays -1.
        if (owner.EquipWeapon != null)
        {
            skillId = owner.GetNormalAttackSkillIdFromType(0);
        }
        hitIntervalCount = 0f;
        if (attackWaitTime > 0f)
        {
            hitIntervalCount = attackWaitTime * 0.01f;
            this.attackWaitTime = hitIntervalCount;
        }
        // interval is used directly as seconds between bursts.
        hitIntervalMax = interval;
        // If the owner has no "Root" transform, Update never moves the effect.
        rootTransform = owner.SearchTransform("Root");
        Transform[] componentsInChildren = effectController.myTransform.GetComponentsInChildren<Transform>();
        foreach (Transform transform in componentsInChildren)
        {
            if (transform.name == "hit_collider")
            {
                hitCollider = transform.gameObject.AddComponent<SendHitCollider>();
                hitCollider.Setup(OnTriggerEnter, OnTriggerExit);
            }
        }
        hitColliderList = new List<Collider>();
    }

    /// <summary>
    /// Keeps the bullet alive: it plays the burst effect on the hit collider and restarts the
    /// countdown for the next burst.
    /// </summary>
    public override void OnBurstDestory()
    {
        if (hitCollider != null)
        {
            Singleton<EffectManager>.I.Create(burstEffectId, hitCollider.transform);
        }
        hitIntervalCount = hitIntervalMax;
    }

    /// <summary>
    /// Unlike the base, it does not set isForcedCutSpAdd.
    /// </summary>
    protected override AttackCollision CreateAttackColision()
    {
        AttackCollision attackCollision = InGameSkillUtillty.CreateAttackColision(hit, owner, skillId);
        return attackCollision;
    }

    protected override void Update()
    {
        // With a start delay, the countdown runs only while something overlaps; without one, it
        // always runs.
        bool isAttackReady = attackWaitTime <= 0f || 0 < hitColliderList.Count;
        if (0f < hitIntervalCount && isAttackReady)
        {
            hitIntervalCount -= Singleton<TimeManager>.I.DeltaTime3D;
            if (hitIntervalCount <= 0f)
            {
                hitIntervalCount = 0f;
            }
        }
        hitColliderList.RemoveAll(delegate(Collider c)
        {
            if (c == null)
            {
                return true;
            }
            StageObject stageObject = c.GetComponent<StageObject>();
            if (null == stageObject)
            {
                stageObject = c.GetComponentInParent<StageObject>();
            }
            return stageObject == null || !stageObject.gameObject.activeSelf || stageObject.IsDead();
        });
        // Fires when the countdown is done and a valid overlap remains; OnBurst restarts the
        // countdown, so with interval 0.5 bursts come every 0.5 seconds.
        if (hitIntervalCount <= 0f && hitColliderList.Count > 0)
        {
            AttackCollision ac = CreateAttackColision();
            OnBurst(ac);
        }
        if (rootTransform != null)
        {
            bool isReturning = false;
            // A player who is returning leaves the effect where it is.
            if (owner is Player)
            {
                Player player = owner as Player;
                isReturning = player.IsReturning;
            }
            if (!isReturning)
            {
                // Follows the owner horizontally but takes its height from the Root transform.
                effectController.myTransform.position = owner.myTransform.position;
                Vector3 position = effectController.myTransform.position;
                position.y = rootTransform.position.y;
                effectController.myTransform.position = position;
            }
        }
    }

    protected override void OnBurst(AttackCollision ac)
    {
        List<Character> charactersInside = InGameSkillUtillty.GetCharactersInside(base.transform.position, owner.TeamID, range);
        if (charactersInside != null)
        {
            using (List<Character>.Enumerator enumerator = charactersInside.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Character character = enumerator.Current;
                    GameObject hitObject = character.gameObject;
                    Transform weakPointTransform = character.GetWeakPointTransform(owner);
                    if (null != weakPointTransform)
                    {
                        hitObject = weakPointTransform.gameObject;
                    }
                    character.BeHurt(hitObject, ac);
                }
            }
        }
        List<PlacementObject> placementObjectsInside = InGameSkillUtillty.GetPlacementObjectsInside(base.transform.position, range);
        if (placementObjectsInside != null)
        {
            using (List<PlacementObject>.Enumerator enumerator2 = placementObjectsInside.GetEnumerator())
            {
                while (enumerator2.MoveNext())
                {
                    PlacementObject placementObject = enumerator2.Current;
                    placementObject.BeHurt(ac);
                }
            }
        }
        // The countdown restarts whenever either query returns a list, even an empty one.
        if (charactersInside != null || placementObjectsInside != null)
        {
            OnBurstDestory();
        }
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        if (effectController == null)
        {
            return;
        }
        // Placement objects must also pass CheckHitObject; duplicates are not added.
        if (InGameSkillUtillty.IsHitTargetObject(collider, owner, (Refer.AttackTarget)hit.target, false, CheckHitObject) && !hitColliderList.Contains(collider))
        {
            hitColliderList.Add(collider);
        }
    }

    /// <summary>
    /// Builds a fresh collision per check and accepts the object only if it reports a valid attack
    /// relationship with it.
    /// </summary>
    private bool CheckHitObject(PlacementObject hitObj)
    {
        AttackCollision attackCollision = CreateAttackColision();
        if (attackCollision != null && attackCollision != null && hitObj.IsValidAttackRelationship(attackCollision))
        {
            return true;
        }
        return false;
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        if (hitColliderList.Contains(collider))
        {
            hitColliderList.Remove(collider);
        }
    }

    /// <summary>
    /// Plays the finish effect only while the stage is in its playing state and a hit collider
    /// exists.
    /// </summary>
    public virtual void PlayDestroyEffect()
    {
        if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying && hitCollider != null)
        {
            Singleton<EffectManager>.I.Create(finishEffectId, hitCollider.transform);
        }
    }

    /// <summary>
    /// Empty, so the bullet never orbits; Update places it instead.
    /// </summary>
    protected override void ApplyRorate(float dt)
    {
    }
}
