/*
 * Curved bullet aimed once during setup at the shooter's target weak point, or 5 units straight
 * ahead of the shooter if it has no target.
 */
using UnityEngine;

public class HomingBulletController : CurveBulletController
{
    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        base.Setup(weaponData, startTransform);

        //敵の座標を取得
        Vector3 endPos = transform.position;
        if (null != shooter)
        {
            if (null != shooter.targetObject)
            {
                endPos = shooter.targetObject.GetWeakPointPosition( shooter );
            }
            else
            {
                Vector3 forwardDir = shooter.transform.forward;
                forwardDir.y = 0;
                endPos = shooter.transform.position + (forwardDir.normalized * 5f);
            }
        }

        transform.rotation = startTransform.rotation;
        // The rotation is reset to the launch transform before the curve path is set up.
        SetupEndPosition(endPos, iTween.EaseType.easeInSine, 1.0f, 1.0f);
    }

    protected override void Update()
    {
        // This only records the position; base Update is not called.
        oldPosition = transform.position;
    }
}
