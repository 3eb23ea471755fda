/*
 * Bullet that spirals outward from its spawn point in the horizontal plane by setting its
 * rigidbody position each step, and is destroyed outright on burst. Start limits how many copies
 * each shooter holds by name, and the bullet removes itself if it lacks a non-kinematic rigidbody.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 螺旋散弾の弾.
/// </summary>
public class HelixBulletController : PenetrateBulletController
{
    Rigidbody rb;

    // 開始時間.
    float m_startTime = 0.0f;
	// 初期の半径.
	float m_initRadius = 0;
	// 気分で半径を徐々に大きくしたり小さくして弾道が歪にするための補佐.
	float m_radiusScaleAcceleration;
    Vector3 m_offsetPos = Vector3.zero;

    /// <summary>
    /// 一人当たりの最大所持数 /Phoenix向け二百個所持不具合.
    /// </summary>
    public int BulletCountMax { get { return 3; } }
    
    protected override void Start()
    {
        base.Start();

        // すでに自分と同名のバレットすでに存在している場合は削除
        // Phoenix向け二百個所持不具合.
        List<GameObject> sameNameBullets = GetSameNameBullets();
        // With more than BulletCountMax (3) same-name bullets, only the first one in the shooter's
        // list is removed on each Start.
        if (sameNameBullets.Count > BulletCountMax)
        {
            DeleteBullet(sameNameBullets[0]);
        }

        rb = this.gameObject.GetComponent<Rigidbody>();

        // このスクリプトを直接使用用に作ったものではないため削除しておく.
        if ( null == rb || rb.isKinematic)
        {
            // Without a rigidbody, or with a kinematic one, the bullet removes itself.
            Destroy(gameObject);
        }
    }

	public override void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0, float choiceRadius = 10f)
	{
		base.SetupBulletController(shooter, speed, nowAttackValue, hitData, distanceDamageRate, choiceRadius);
		this.m_startTime = Time.time;
        this.m_offsetPos = this.myTransform.position;
		// num0 and num1 are given in tenths, with -1 meaning unset. For example, num0 20 gives
		// radius 2, and num1 -1 gives factor 1.
		this.m_initRadius = hitData.num0 != -1 ? hitData.num0 / 10f : 0.0f;
		this.m_radiusScaleAcceleration = hitData.num1 != -1 ? hitData.num1 / 10f : 1.0f;
	}

	protected override void SetUpdateVelocity()
	{
		var nowTime = Time.time - m_startTime;
        // The radius grows linearly: r = (t + initRadius) * factor, x = r sin(t*Speed), z = r
        // cos(t*Speed), and y stays fixed. For example, radius 2, factor 1, Speed π/2 and t = 1
        // give r = 3 and offset (3, 0, about 0).
        rb.MovePosition(this.m_offsetPos + new Vector3( ( nowTime + m_initRadius ) * m_radiusScaleAcceleration * Mathf.Sin( nowTime * this.Speed ), 0f, ( nowTime + m_initRadius ) * m_radiusScaleAcceleration * Mathf.Cos( nowTime * this.Speed )));
	}

    protected override void OnBurst()
    {
        // This flag stops the callback and the destroy from running twice.
        if (IsInvokedOnBurst)
        {
            return;
        }
        IsInvokedOnBurst = true;

        if (onBurstCallBack != null)
        {
            onBurstCallBack(this);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// 同名のバレットを返す
    /// </summary>
    protected virtual List<GameObject> GetSameNameBullets()
    {
        return Shooter.bullets.FindAll(b => b.name == gameObject.name);
    }

    /// <summary>
    /// バレットを削除
    /// </summary>
    protected virtual void DeleteBullet(GameObject deleteBullet)
    {
        Shooter.bullets.Remove(deleteBullet);
        Destroy(deleteBullet);
    }
}
