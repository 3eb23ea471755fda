/*
 * A parabolic bullet that grows while flying and, on its single hit, picks a burst from the
 * weapon's list by how far it travelled horizontally, one burst per oneScaleUpDistance. Scale
 * rises from 1 toward progressMaxScale as progress advances. On hit, the root scale is folded into
 * the child meshes and reset to 1 before the burst is created.
 */
using UnityEngine;

/// <summary>
/// 放物線のスケールバレット
/// 最大までr1(距離)でサイズ変更したら型が変化
/// </summary>
public class BulletParabolaScale : BulletParabolaToTheTarget
{
    private float progressMaxScale;
    private int burstScaleUpCount;
    private float oneScaleUpDistance;

    private bool isHit;

    /// <summary>
    /// Without a target, the throw lands the full grow distance (oneScaleUpDistance per burst)
    /// ahead of the shooter; the distance argument is unused.
    /// </summary>
    protected override Vector3 FreeThrowTarget(StageObject shooter, float distance)
    {
        // そのまま進む
        return shooter.myTransform.position + shooter.myTransform.forward * this.oneScaleUpDistance * burstScaleUpCount;
    }

    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        // These are set before base.Setup because base.Setup may call FreeThrowTarget, which reads
        // them.
        burstScaleUpCount = Util.Size(weaponData.Bursts);
        oneScaleUpDistance = this.hitData.num1 * 0.01f;

        float maxScale = this.hitData.num2 * 0.01f;

        base.Setup(weaponData, startTransform);

        float t = oneScaleUpDistance * burstScaleUpCount;

        if( t <= 0.0f )
        {
            return;
        }

        // イージングにかかる割合
        float distance = Vector2.Distance( new Vector2( this.fromPos.x, this.fromPos.z ), new Vector2( this.targetPos.x, this.targetPos.z ) );
        // Example: num1 200 and three bursts give t = 6, and num2 200 gives maxScale 2; a 3-unit
        // throw then peaks at scale 1 and a 6-unit throw at 2.
        progressMaxScale = distance / t * maxScale;
        progressMaxScale = Mathf.Clamp(progressMaxScale, 1.0f, maxScale);
    }

    protected override void Update()
    {
        if(this.isHit)
        {
            return;
        }

        this.myTransform.localScale = Vector3.one * Mathf.Lerp( 1.0f, progressMaxScale, progress );

        // 親で処理をする
        base.Update();
    }

    private int GetBulletScaleUpType()
    {
        if(oneScaleUpDistance <= 0.0f)
        {
            return 0;
        }

        float moveLength = Vector3.Distance( Util.XZ(fromPos), Util.XZ(this.myTransform.position) );
        // Example: with steps of 2, moving 5 units gives type 2, while 7 units gives 3, which is
        // clamped to 2 when there are three bursts.
        int scaleUpType = (int)(moveLength / oneScaleUpDistance);

        scaleUpType = Mathf.Clamp(scaleUpType, 0, burstScaleUpCount - 1);

        return scaleUpType;
    }

    protected override void OnHit(Collider colliHitOther)
    {
        // ヒットしたら1度だけ
        if( this.isHit )
        {
            return;
        }

        this.isHit = true;

        // ヒットしたらちゃんと地面に当てる
        this.myTransform.position = new Vector3(this.myTransform.position.x, 0.1f, this.myTransform.position.z);

        // メッシュのスケールを戻さないとコライダー(box)が崩れてしまう
        MeshRenderer[] mrs = this.myTransform.GetComponentsInChildren<MeshRenderer>();

        // Multiplying each child mesh by the root's x scale keeps it looking the same once the
        // root goes back to 1.
        for( int i = 0; i < mrs.Length; i++ )
        {
            // 同じスケールだけ足しておく
            mrs[i].transform.localScale = mrs[i].transform.localScale * this.myTransform.localScale.x;
        }

        this.myTransform.localScale = Vector3.one; 


        // 爆発
        int scaleType = this.GetBulletScaleUpType();

        GlobalDataManager.ProjectileWeapon.Burst burst = this.weaponData.Bursts[scaleType];

        this.boxCollider = this.GetComponent<BoxCollider>();
        this.boxCollider.rigidbody.Sleep();

        AttackTable.Data atkData = AttackTable.Datas[this.AttackId];

        this.CreateBurst( atkData, burst, this.boxCollider, Quaternion.identity );

        this.OnBursted();

        this.RemoveBullet(burst.LifeTime);
    } 
}
