/*
 * Decides which colliders this bomb reacts to, based on the bomb's own action layer and the other
 * object's layer. Stage colliders are rejected before any layer check.
 */
using UnityEngine;

public class AttackableBombController : PumpkinBomb
{
    protected override bool IsValidCollision(Collider collider)
    {
        if (IsStageCollision(collider))
        {
            return false;
        }

        int layer = collider.gameObject.layer;
        if (gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
        {
            // プレイヤ or Attackable
            if (layer == LayerMask.NameToLayer("Player") ||
                layer == LayerMask.NameToLayer("StageObject") ||
                layer == LayerMask.NameToLayer("Friend"))
            {
                if (IsInvalidMonsterActionCollisionStageObjects(collider))
                {
                    return false;
                }
                return true;
            }
        }
        else if (gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
        {
            // A player-side bomb hits monsters directly, and it can also be set off by the
            // player's own attacks, which are filtered by skill id below.
            if (layer == LayerMask.NameToLayer("Monster"))
            {
                return true;
            }
            else if (layer == LayerMask.NameToLayer("PlayerAction"))
            {
                // The skill id comes from an AttackCollision if there is one, else from a
                // BulletController, else it stays 0. Only adventure, normal or special attacks
                // count as hits.
                int skillId = 0;
                AttackCollision collisionData = collider.gameObject.GetComponent<AttackCollision>();
                if (collisionData != null)
                {
                    skillId = collisionData.skillId;
                }
                else
                {
                    BulletController bulletData = collider.gameObject.GetComponent<BulletController>();
                    if (bulletData != null)
                    {
                        skillId = bulletData.SkillId;
                    }
                }

                if (InGameUtility.IsAdventureSkill(skillId) ||
                    InGameUtility.IsNormalAttack(skillId) ||
                    InGameUtility.IsSpecialAttack(skillId))
                {
                    return true;
                }
            }
        }
        else if (gameObject.layer == LayerMask.NameToLayer("StageAction"))
        {
            if (layer == LayerMask.NameToLayer("Player") ||
               layer == LayerMask.NameToLayer("StageObject") ||
               layer == LayerMask.NameToLayer("BreakableStageObject") ||
               layer == LayerMask.NameToLayer("Friend"))
            {
                // The shooter's own object is excluded, so a stage bomb never hits whoever fired
                // it. Any layer pair not listed here falls through to false.
                if(this.shooter.gameObject != collider.gameObject)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
