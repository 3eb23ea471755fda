/*
 * After base setup, a bullet whose shooter has no target object is turned 30 degrees about its own
 * right axis.
 */
using UnityEngine;

public class VSlopeBulletController : BulletController
{
    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        base.Setup(weaponData, startTransform);
        if (shooter != null && shooter.targetObject == null)
            transform.rotation = Quaternion.LookRotation(Quaternion.AngleAxis(30f, transform.right) * transform.forward);
    }
}
