/*
 * Defines the boss's breakable parts as DummyMonster subclasses that attach to a named transform
 * on the parent boss and carry no motions, exclamation marks, boss-name display or minimap icon.
 * Death and hit flash are forwarded to the boss through callbacks, and once the parent dies a part
 * stops taking damage and hit detection.
 */
using System;
using UnityEngine;

#region Monster
public partial class Monster_Behigon : BossMonster
{
    #region Class
    public class BodyRegion : DummyMonster
    {
        #region DefineMembers
        protected Monster_Behigon parentMonster;
        #endregion

        #region Properties
        public override bool IsMainBody { get { return false; } }
        public eClusterIdType myType { get; protected set; }
        /// <summary>
        /// Inverse of GetClusterId; a region at cluster 13 of type B_Horn (3) yields 10.
        /// </summary>
        protected int ParentClusterId { get { return stageEnemyData.data.clusterId - (int)myType; } }
        public Action<BodyRegion> CallbackDeath { protected get; set; }
        public Action CallbackHitFlash { protected get; set; }
        private bool IsParentDeath { get; set; }
        #endregion

        #region ClassMethods
        protected override void Awake()
        {
            base.Awake();
            sizeType = SizeType.Large;
            // Stays None unless set through the protected setter, and None has no attach
            // transform, so the part would then not be reparented.
            myType = eClusterIdType.None;
            IsParentDeath = false;
        }

        /// <summary>
        /// A missing parent deactivates the part only when it is the original or standalone
        /// instance; otherwise the part snaps onto the attach point with zero offset and the
        /// parent's scale.
        /// </summary>
        public virtual void SetParentMonster(Monster_Behigon parent)
        {
            if (null == parent || null == parent.gameObject)
            {
                if (IsOriginal || IsStandalone)
                {
                    this.gameObject.SetActive(false);
                }
                return;
            }
            parentMonster = parent;
            Transform attachPoint = parentMonster.GetBodyRegionAttachTransform(myType);
            if (null == attachPoint)
            {
                return;
            }
            myTransform.parent = attachPoint;
            myTransform.localScale = parentMonster.myTransform.localScale;
            myTransform.localPosition = Vector3.zero;
            myTransform.localRotation = Quaternion.identity;
        }

        public override void Death()
        {
            if (null != CallbackDeath)
            {
                // Runs before base.Death so the boss can drop this region from its cache and hide
                // its model part.
                CallbackDeath(this);
            }

            base.Death();
        }

        protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
        {
            // The isBackAttack argument is discarded, so hits on a part never count as back
            // attacks.
            return base.CreateDamageData(hitObj, ac, false);
        }

        /// <summary>
        /// parentMonsterがいたら、落下しない
        /// </summary>
        protected override void OnFallDown()
        {
            if (null != parentMonster)
            {
                return;
            }
            base.OnFallDown();
        }

        protected override void SetHitFlash()
        {
            if (null != CallbackHitFlash)
            {
                CallbackHitFlash();
            }
        }

        public override void SetHitMode(bool bHit)
        {
            base.SetHitMode(bHit);
            // Targetability follows hit mode, so disabled parts cannot be locked on.
            IsTargetable = bHit;
        }

        public override int Damage(DamageData damage)
        {
            // Once ParentDeath has run, hits deal 0 damage.
            if (IsParentDeath)
            {
                return 0;
            }
            return base.Damage(damage);
        }

        public virtual void ParentDeath()
        {
            SetHitMode(false);
            IsParentDeath = true;
        }

        public override void ShowExplamationMark() { }
        public override bool IsShowNameBossAppear()
        {
            return false;
        }
        public override bool IsDisplayMinimap()
        {
            return false;
        }

        public override void PlayMotionIdle() { }
        public override void PlayMotionWalk() { }
        public override void PlayMotionRun() { }
        public override void PlayMotionDamage() { }
        public override void PlayMotionIdleStun() { }
        public override void PlayMotionDie() { }
        #endregion
    }
    #endregion
}
#endregion
