/*
 * A chasing knife that sticks to what it hits. On a qualifying hit it stores its pose in the
 * target's local space and sets m_update, which then replaces the base Update and replays that
 * pose each frame so the knife moves and turns with the target. When the target is gone, dead, or
 * a monster no longer shown on the minimap, m_update is switched to SetUpdateVelocity. While
 * m_update is null, the base chase runs.
 */
using System;
using UnityEngine;

public class KnifeChaseBulletController : ChaseBulletController
{
    private class TargetInfo
    {
        public StageObject stageObject = null;
        public Monster monster = null;
        public Vector3 bulletPosition = Vector3.zero;
        public Quaternion bulletRotation;
    }

    private Action m_update = null;
    private TargetInfo m_target = new TargetInfo();

    protected override void Update()
    {
        if (null != this.m_update)
        {
            this.m_update();
        }
        else
        {
            base.Update();
        }
    }

    protected override void OnHit(Collider colliHitOther)
    {
        base.OnHit(colliHitOther);

        // Processing continues only for colliders that are valid targets or count as invalid stage
        // collisions; any other collider returns here.
        if ((null == colliHitOther) || (!IsInvalidStageCollision(colliHitOther) && !IsValidCollision(colliHitOther)))
        {
            return;
        }

        //一時停止で3Dだと攻撃済甚黷ャくる可能性有.
        if ((null != this.m_target.stageObject) && (this.m_target.stageObject.gameObject == colliHitOther.gameObject))
        {
            return;
        }

        this.m_target.stageObject = colliHitOther.gameObject.GetComponent<StageObject>();
        this.m_target.monster = this.m_target.stageObject as Monster;
        if (null != this.m_target.stageObject)
        {
            // If the collider has no StageObject, the target stays null and UpdateBullet switches
            // to SetUpdateVelocity on its first run.
            this.m_target.bulletPosition = this.m_target.stageObject.myTransform.InverseTransformPoint(myTransform.position);
            this.m_target.bulletRotation = myTransform.rotation * Quaternion.Inverse(this.m_target.stageObject.myTransform.rotation);
        }

        // From here on, Update calls UpdateBullet instead of the base chase.
        this.m_update = this.UpdateBullet;
    }

    private void UpdateBullet()
    {
        // A missing or dead target releases the knife.
        if (null == this.m_target.stageObject || this.m_target.stageObject.IsDead())
        {
            this.m_update = this.SetUpdateVelocity;
            return;
        }

        if ((StageObject.StageObjectType.Enemy == this.m_target.stageObject.stageObjectType) && (null != this.m_target.monster))
        {   //ロックオンマーカー非表示は死んだ判定.
            // A monster hidden from the minimap is treated as dead, so the knife is released.
            if (!this.m_target.monster.IsDisplayMinimap())
            {
                this.m_update = this.SetUpdateVelocity;
                return;
            }
        }

        // The stored local offset is converted back to world space each frame, so the knife tracks
        // the target's movement and rotation.
        myTransform.position = this.m_target.stageObject.myTransform.TransformPoint(this.m_target.bulletPosition);
        myTransform.rotation = this.m_target.stageObject.myTransform.rotation * this.m_target.bulletRotation;
    }
}
