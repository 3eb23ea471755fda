/*
 * Adds an orb to a shadow-clone stand: while at least one valid target overlaps the orb's trigger,
 * it damages everything within a radius at a fixed interval. Setup reads the radius and interval
 * from the hit's stat values, given in hundredths, and takes the orb's own hit entry from the
 * attack table, just past the combo entries. SetupStand hooks the stand effect's "hit_collider"
 * child so that trigger enter and exit fill and empty hitColliderList. Update prunes that list,
 * counts down and bursts. The warp handlers tear the stand down and freeze Update through
 * isCannonWarp until the warp completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShadowCloneOrbStand : ShadowCloneStand
{
    /// <summary>
    /// Trigger forwarder added in SetupStand; warps set it to null once the stand is destroyed.
    /// </summary>
    private SendHitCollider hitCollider;

    /// <summary>
    /// Colliders currently inside the orb trigger that passed the target check; a burst happens
    /// only while this is non-empty.
    /// </summary>
    private List<Collider> hitColliderList;

    /// <summary>
    /// Seconds left before the next burst is allowed; zero means ready.
    /// </summary>
    private float hitIntervalCount;

    private float hitIntervalMax;

    private float burstRange;

    private int normalAttackSkillId;

    /// <summary>
    /// Hit entry used for orb bursts and for the target check; stays unset when the attack has no
    /// entry past the combo entries.
    /// </summary>
    private AttackTable.HitData orbHitData;

    protected bool isCannonWarp;

    public override void Setup(int id, Character owner, int effectId, int finishEffectId, AttackTable.HitData hit)
    {
        base.Setup(id, owner, effectId, finishEffectId, hit);
        // Bursts and target checks credit the owner's normal attack skill of type 0 rather than
        // the stand's own skill.
        normalAttackSkillId = owner.GetNormalAttackSkillIdFromType(0);
        int attackId = hit.attackId;
        AttackTable.Data data = AttackTable.Datas[attackId];
        // The orb entry sits right after the combo entries: with maxComboNum 3 it is index 4, so
        // the table needs at least 5 entries.
        if (data.hitDatas.Count > maxComboNum + 1)
        {
            orbHitData = data.hitDatas[maxComboNum + 1];
        }
        // Stat values are hundredths: statVal1 150 gives a 1.5-unit burst radius, and statVal2 50
        // gives 0.5 seconds between bursts.
        burstRange = hit.statVal1 * 0.01f;
        hitIntervalMax = hit.statVal2 * 0.01f;
        hitColliderList = new List<Collider>();
    }

    /// <summary>
    /// When this returns true (here, whenever attackFlag is set), Update stops before pruning or
    /// bursting, so the orb stays quiet during the stand's own attacks.
    /// </summary>
    protected virtual bool IsInValidOrbAttack()
    {
        return attackFlag;
    }

    protected override void Update()
    {
        // During a warp even base.Update is skipped, so the stand and the orb countdown both
        // freeze.
        if (isCannonWarp)
        {
            return;
        }
        base.Update();
        // The countdown clamps at zero so that the ready check below stays a simple <= 0.
        if (0f < hitIntervalCount)
        {
            hitIntervalCount -= Singleton<TimeManager>.I.DeltaTime3D;
            if (hitIntervalCount <= 0f)
            {
                hitIntervalCount = 0f;
            }
        }
        if (IsInValidOrbAttack())
        {
            return;
        }
        // Drops colliders that were destroyed, have no StageObject on themselves or a parent, are
        // inactive, or belong to a dead object, so stale overlaps never keep bursts going.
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
        // At most one burst per interval: with hitIntervalMax 0.5 and a target staying inside,
        // bursts fire every 0.5 seconds.
        if (hitIntervalCount <= 0f && hitColliderList.Count > 0)
        {
            AttackCollision arg = InGameSkillUtillty.CreateAttackColision(orbHitData, owner, normalAttackSkillId);
            OnBurst(arg);
            hitIntervalCount = hitIntervalMax;
        }
    }

    private void OnBurst(AttackCollision ac)
    {
        // Hits every character the query returns within burstRange of the orb, querying with the
        // owner's team id; a character that reports a weak point is struck there instead of at its
        // root object.
        List<Character> charactersInside = InGameSkillUtillty.GetCharactersInside(base.transform.position, owner.TeamID, burstRange);
        if (charactersInside != null)
        {
            using List<Character>.Enumerator enumerator = charactersInside.GetEnumerator();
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
        // Placement objects in range are hurt with the same collision; this query is given no team
        // id.
        List<PlacementObject> placementObjectsInside = InGameSkillUtillty.GetPlacementObjectsInside(base.transform.position, burstRange);
        if (placementObjectsInside != null)
        {
            using List<PlacementObject>.Enumerator placementEnumerator = placementObjectsInside.GetEnumerator();
            while (placementEnumerator.MoveNext())
            {
                PlacementObject placementObject = placementEnumerator.Current;
                placementObject.BeHurt(ac);
            }
        }
    }

    /// <summary>
    /// Also treats the orb's attack id and order id pair as belonging to this stand.
    /// </summary>
    public override bool IsStandAttack(int attackId, int orderId)
    {
        if (base.IsStandAttack(attackId, orderId))
        {
            return true;
        }
        if (attackId == orbHitData.attackId && orderId == orbHitData.orderId)
        {
            return true;
        }
        return false;
    }

    protected override void SetupStand()
    {
        base.SetupStand();
        // Every child named "hit_collider" gets a forwarder, but the field keeps only the last
        // one.
        Transform[] componentsInChildren = standEffectController.myTransform.GetComponentsInChildren<Transform>();
        foreach (Transform transform in componentsInChildren)
        {
            if (transform.name == "hit_collider")
            {
                hitCollider = transform.gameObject.AddComponent<SendHitCollider>();
                hitCollider.Setup(OnTriggerEnter, OnTriggerExit);
            }
        }
    }

    protected virtual void OnTriggerEnter(Collider collider)
    {
        // Ignores triggers that arrive while the stand effect is gone.
        if (standEffectController == null)
        {
            return;
        }
        // Placement objects must also pass CheckHitObject; a collider already in the list is not
        // added twice.
        if (InGameSkillUtillty.IsHitTargetObject(collider, owner, (Refer.AttackTarget)orbHitData.target, false, CheckHitObject) && !hitColliderList.Contains(collider))
        {
            hitColliderList.Add(collider);
        }
    }

    protected virtual void OnTriggerExit(Collider collider)
    {
        if (hitColliderList.Contains(collider))
        {
            hitColliderList.Remove(collider);
        }
    }

    /// <summary>
    /// Builds a fresh collision from the orb entry on each check and accepts the object only if it
    /// reports a valid attack relationship with it.
    /// </summary>
    private bool CheckHitObject(PlacementObject hitObj)
    {
        AttackCollision attackCollision = InGameSkillUtillty.CreateAttackColision(orbHitData, owner, normalAttackSkillId);
        if (attackCollision != null && attackCollision != null && hitObj.IsValidAttackRelationship(attackCollision))
        {
            return true;
        }
        return false;
    }

    public override void OnStartWarpEffect()
    {
        base.OnStartWarpEffect();
        // The stand is torn down at warp start, so the orb cannot hit anything mid-warp.
        if (IsStand())
        {
            DestroyStand();
        }
        hitCollider = null;
        isCannonWarp = true;
    }

    public override void OnCompleteWarpEffect()
    {
        base.OnCompleteWarpEffect();
        isCannonWarp = false;
    }

    public override void OnStartCannonWarp()
    {
        base.OnStartCannonWarp();
        if (IsStand())
        {
            DestroyStand();
        }
        hitCollider = null;
        isCannonWarp = true;
    }

    /// <summary>
    /// Unlike OnCompleteWarpEffect, this completion rebuilds the stand and its trigger before
    /// Update resumes.
    /// </summary>
    public override void OnCompleteCannonWarp()
    {
        base.OnCompleteCannonWarp();
        SetupStand();
        isCannonWarp = false;
    }

    /// <summary>
    /// Ends the stand by removing the owner's orb-stand status instead of calling the base removal.
    /// </summary>
    protected override void RemoveStand()
    {
        owner.RemoveStatus(Refer.Status.ShadowCloneOrbStand);
    }
}
