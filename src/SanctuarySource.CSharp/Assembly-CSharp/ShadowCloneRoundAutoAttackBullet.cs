/*
 * Turns the owner-following round bullet into a turret that periodically fires a projectile at the
 * nearest valid opponent while the stage state id equals 3. Setup takes the projectile weapon id
 * from hit.num1 and reads a configuration entry at order hit.num2 for the bullet's hit entry,
 * speed, search radius and interval. Update accumulates a timer and shoots once a target is found.
 * Shoot launches from the hit collider, aimed along the direction that collider moved since the
 * previous frame. The character-change hooks switch shooting off and back on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShadowCloneRoundAutoAttackBullet : ShadowCloneRoundBullet
{
    private int projectileWeaponId;

    private AttackTable.HitData bulletHitData;

    private float bulletSpeed;

    /// <summary>
    /// Used unless the configuration entry gives a positive num2.
    /// </summary>
    private float searchRadius = 3f;

    /// <summary>
    /// Seconds between shots unless the configuration entry gives a positive statVal1.
    /// </summary>
    private float attackInterval = 1f;

    private float attackTimer;

    private bool enableShootBullet = true;

    /// <summary>
    /// Hit collider position from the previous frame, used to derive the shot direction.
    /// </summary>
    private Vector3 prevPosition;

    public override void Setup(int id, Character owner, EffectController effect, int burstEffectId, int finishEffect, float range, float interval, AttackTable.HitData hit, float attackWaitTime = -1f)
    {
        base.Setup(id, owner, effect, burstEffectId, finishEffect, range, interval, hit);
        attackTimer = 0f;
        projectileWeaponId = this.hit.num1;
        AttackTable.HitData hitData = GetHitData(this.hit.num2);
        if (hitData != null)
        {
            // Each configuration field overrides a default only when positive: num1 250 gives
            // speed 2.5, and statVal1 1500 gives 1.5 seconds. Without a num1, bulletSpeed stays 0.
            if (0 < hitData.num0)
            {
                // Without a positive num0, bulletHitData stays null and Shoot never fires.
                bulletHitData = GetHitData(hitData.num0);
            }
            if (0 < hitData.num1)
            {
                bulletSpeed = (float)hitData.num1 / 100f;
            }
            if (0 < hitData.num2)
            {
                searchRadius = hitData.num2;
            }
            if (0 < hitData.statVal1)
            {
                attackInterval = (float)hitData.statVal1 / 1000f;
            }
        }
        // Seeded here so that the first shot has a previous position to compare against.
        prevPosition = hitCollider.transform.position;
    }

    /// <summary>
    /// Returns null when orderId is at or past the number of entries in this attack.
    /// </summary>
    private AttackTable.HitData GetHitData(int orderId)
    {
        if (AttackTable.Datas[hit.attackId].hitDatas.Count <= orderId)
        {
            return null;
        }
        return AttackTable.Datas[hit.attackId].hitDatas[orderId];
    }

    private bool IsEnableShootBullet()
    {
        if (!Singleton<StageManager>.IsValid())
        {
            return false;
        }
        // Shooting is allowed only while the stage state id equals 3.
        if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != 3)
        {
            return false;
        }
        if (!enableShootBullet)
        {
            return false;
        }
        return true;
    }

    protected override void Update()
    {
        base.Update();
        if (IsEnableShootBullet())
        {
            attackTimer += Singleton<TimeManager>.I.DeltaTime3D;
            // The timer keeps growing while no target is found, so the first target to appear is
            // shot at once; it resets only after a shot.
            if (attackInterval <= attackTimer)
            {
                Character character = SearchTarget();
                if (character != null)
                {
                    Shoot(character);
                    attackTimer = 0f;
                }
            }
        }

        // Updated after shooting, so Shoot sees the previous frame's position.
        prevPosition = hitCollider.transform.position;
    }

    protected void LateUpdate()
    {
        // Sets the local rotation to the inverse of the owner's rotation; under a parent that
        // carries that rotation, this keeps a fixed world orientation.
        base.gameObject.transform.localRotation = Quaternion.Inverse(owner.myTransform.rotation);
    }

    private bool IsValidEnemy(Character enemy)
    {
        if (enemy == null)
        {
            return false;
        }
        if (!enemy.gameObject.activeInHierarchy)
        {
            return false;
        }
        if (enemy.IsDead())
        {
            return false;
        }
        if (enemy.characterController == null)
        {
            return false;
        }
        if (!enemy.characterController.enabled)
        {
            return false;
        }
        if (!enemy.IsHitMode())
        {
            return false;
        }
        return true;
    }

    private Character SearchTarget()
    {
        // An owner outside the user team targets user players; an owner on the user team targets
        // enemies.
        List<Character> candidates = ((owner.TeamID != InGameManager.GetUserTeamId()) ? Singleton<CharacterManager>.I.GetUserPlayers() : Singleton<CharacterManager>.I.GetEnemies());
        if (candidates == null)
        {
            return null;
        }
        candidates = candidates.FindAll(delegate(Character o)
        {
            return IsValidEnemy(o);
        });
        // A radius of zero or less disables the distance filter.
        if (0f < searchRadius)
        {
            candidates = candidates.FindAll(delegate(Character o)
            {
                return IsInsideRadius(o, searchRadius);
            });
        }
        if (candidates.Count <= 0)
        {
            return null;
        }
        if (candidates.Count <= 1)
        {
            return candidates[0];
        }
        // Nearest first by horizontal distance from the effect; equal distances compare as 0.
        candidates.Sort(delegate(Character a, Character b)
        {
            Vector3 toA = a.myTransform.position - effectController.myTransform.position;
            toA.y = 0f;
            Vector3 toB = b.myTransform.position - effectController.myTransform.position;
            toB.y = 0f;
            float distanceA = toA.magnitude;
            float distanceB = toB.magnitude;
            if (distanceA < distanceB)
            {
                return -1;
            }
            return (distanceA > distanceB) ? 1 : 0;
        });
        return candidates[0];
    }

    private bool IsInsideRadius(StageObject target, float radius)
    {
        if (target == null)
        {
            return false;
        }
        // Measured horizontally to the target's weak point, with the weak point's radius added: a
        // radius of 3 and a weak point radius of 0.5 accept targets up to 3.5 away.
        Vector3 toTarget = target.GetWeakPointTransform().position - effectController.myTransform.position;
        toTarget.y = 0f;
        float reachRadius = radius + target.GetWeakPointRadius();
        if (toTarget.sqrMagnitude < reachRadius * reachRadius)
        {
            float facingDot = Vector3.Dot(effectController.myTransform.forward, toTarget.normalized);
            // Cos 180° is -1, so this rejects only a target lying exactly behind the effect; a
            // zero offset normalizes to zero, gives a dot of 0 and passes.
            return facingDot > Mathf.Cos(Mathf.Deg2Rad * 180f);
        }
        return false;
    }

    /// <summary>
    /// Returns the entry at hit.num2, the same entry Setup reads as configuration, or null past the
    /// end.
    /// </summary>
    private AttackTable.HitData GetBulletHitData()
    {
        int orderId = hit.num2;
        if (AttackTable.Datas[hit.attackId].hitDatas.Count <= orderId)
        {
            return null;
        }
        return AttackTable.Datas[hit.attackId].hitDatas[orderId];
    }

    private BulletController Shoot(Character target)
    {
        if (bulletHitData == null)
        {
            return null;
        }
        // The spawn point is the hit collider's position expressed in the owner's local space;
        // damage is the owner's attack value for this bullet's base hit.
        BulletController bulletController = owner.Shoot(bulletHitData, projectileWeaponId, bulletSpeed, 0f, null, owner.myTransform.InverseTransformPoint(hitCollider.transform.position), owner.GetAttackValue(hit), owner.Hit);
        if (null != bulletController)
        {
            // Aims along the collider's horizontal movement since the last frame.
            Vector3 rhs = hitCollider.transform.position - prevPosition;
            rhs.y = 0f;
            bulletController.myTransform.rotation = Quaternion.LookRotation(rhs);
            if (null != bulletController.attackCollision)
            {
                bulletController.attackCollision.skillId = skillId;
            }
            // Lock-on bullets are given the chosen target to track.
            LockonBulletController lockonBulletController = bulletController as LockonBulletController;
            if (lockonBulletController != null)
            {
                lockonBulletController.LockonTarget = target.gameObject;
            }
        }
        return bulletController;
    }

    public override void OnCompleteCharaChangeApper()
    {
        base.OnCompleteCharaChangeApper();
        // Shooting resumes once the character-change appearance completes.
        enableShootBullet = true;
    }

    public override void OnCompleteCharaChangeDisapper()
    {
        base.OnCompleteCharaChangeDisapper();
        // Shooting stops when the character-change disappearance completes.
        enableShootBullet = false;
    }
}
