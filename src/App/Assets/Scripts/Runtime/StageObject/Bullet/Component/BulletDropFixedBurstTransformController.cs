/// <summary>
/// TransformBulletを生成する
/// </summary>
public class BulletDropFixedBurstTransformController : BulletDropFixedBurstController
{
    private const int ORDER_ID = 0;

    protected override void Start()
    {
        base.Start();

        // Assigned after base.Start so that BurstCallback is the delegate in place when the burst
        // happens.
        this.burstDelegate = new BurstDelegate(this.BurstCallback);
    }

    protected void BurstCallback(UnityEngine.Collider colliHitOther)
    {
        Character character = this.shooter as Character;
        // Only a Character shooter can fire the follow-up bullet; any other shooter skips it.
        if (character == null) { return; }

        int transBulletId = this.weaponData.GetTransformBulletID();
        // Fires the weapon's transform bullet from the shooter, then moves it onto this bullet's
        // position.
        BulletController bullet = character.Shoot(ORDER_ID, transBulletId, 0.0f, 0.0f, null,
                                UnityEngine.Vector3.zero, false, 0.0f, 10.0f, false, false);
        // 位置をそろえる
        bullet.myTransform.position = this.myTransform.position;
    } 
}
