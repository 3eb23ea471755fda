/*
 * A shadow-clone field fires projectiles from a fixed offset at a regular interval. Its Builder
 * copies the bullet and effect ids onto the component when it adds it, which must happen before
 * Setup, because Setup looks up the projectile weapon by that id. Setup reads the interval, speed
 * and offset from one hit entry and uses the next entry as the bullet's hit. Update fires on the
 * first frame and then after each interval, and Shoot refuses outside the Playing and Clear states
 * or when the owner cannot shoot.
 */
using UnityEngine;

public class ShadowCloneShootBulletField : ShadowCloneAttackInsideField
{
    public class Builder : Builder<ShadowCloneShootBulletField>
    {
        private int shootBulletId;

        private int shootEffectId = -1;

        public Builder SetShootBulletId(int id)
        {
            shootBulletId = id;
            return this;
        }

        public Builder SetShootEffectId(int id)
        {
            shootEffectId = id;
            return this;
        }

        /// <summary>
        /// Hides the base AddComponentTo so that the shoot ids are copied onto the new component.
        /// </summary>
        public new ShadowCloneShootBulletField AddComponentTo(GameObject go)
        {
            ShadowCloneShootBulletField shadowCloneShootBulletField = base.AddComponentTo(go);
            shadowCloneShootBulletField.shootBulletId = shootBulletId;
            shadowCloneShootBulletField.shootEffectId = shootEffectId;
            return shadowCloneShootBulletField;
        }
    }

    private GlobalDataManager.ProjectileWeapon projectileWeapon;

    protected int effectPoint;

    private BulletController bulletController;

    private int shootBulletId;

    private float bulletSpeed;

    private Vector3 shootPosition;

    private Vector3 offset;

    private int shootEffectId = -1;

    public override void Setup(int atkId, int paramHitId)
    {
        IsSendPacket = true;
        InitTransform();
        AttackTable.Data data = AttackTable.Datas[atkId];
        AttackTable.HitData hitData = data.hitDatas[paramHitId];
        projectileWeapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(shootBulletId);
        // value is in milliseconds: 500 fires every 0.5 seconds.
        intervalTime = (float)hitData.value / 1000f;
        bulletSpeed = hitData.num0;
        // The offset's x, y and z come from the entry's knockBack, knockBackSpeed and faint fields
        // and are added to the effect's local position once.
        offset = new Vector3((float)hitData.knockBack, hitData.knockBackSpeed, hitData.faint);
        shootPosition = effectController.transform.localPosition + offset;
        // The bullet uses the entry right after the parameter entry.
        int orderId = paramHitId + 1;
        hit = data.hitDatas[orderId];
    }

    protected override void Update()
    {
        // timer == 0 makes the first frame fire; after that, a shot fires once more than
        // intervalTime has passed since the last one.
        if (timer - beforeAttackTime > intervalTime || timer == 0f)
        {
            beforeAttackTime = timer;
            OnBurst();
        }
        timer += Singleton<TimeManager>.I.DeltaTime3D;
    }

    protected override void OnBurst()
    {
        IsHitCheck();
        Shoot();
    }

    public BulletController Shoot()
    {
        if (Singleton<StageManager>.I.GetStageStateId() != StageManager.StateID.Playing && Singleton<StageManager>.I.GetStageStateId() != StageManager.StateID.Clear)
        {
            return null;
        }
        if (projectileWeapon == null)
        {
            return null;
        }
        // Skipped when the owner's current state forbids shooting or the owner is predating; an
        // owner in a non-CharacterState state is not blocked here.
        CharacterState characterState = owner.StateContext.CurrentState as CharacterState;
        if (characterState != null && !characterState.IsEnableShootBullet())
        {
            return null;
        }
        if (owner.IsPredation())
        {
            return null;
        }
        if (effectController == null)
        {
            return null;
        }
        int attackValue = owner.GetAttackValue(hit);
        // Spawns at the shootPosition computed once in Setup, with the projectile weapon's bullet
        // id and the owner's attack value for this hit.
        bulletController = owner.Shoot(hit, projectileWeapon.burretId, bulletSpeed, 0f, null, shootPosition, attackValue, owner.Hit);
        if (bulletController == null)
        {
            return null;
        }
        bulletController.SkillId = skillId;
        // With the default shootEffectId of -1, EffectManager receives -1.
        Singleton<EffectManager>.I.Create(shootEffectId, owner.transform);
        return bulletController;
    }
}
