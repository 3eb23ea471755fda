/*
 * Variant of the bouncing bullet that recolors its trail on each bounce and can spawn a burst
 * effect at each bounce point. Awake finds the ball_trail particle system and sets the color for
 * bounce count 0. Setup resets the collision's bounce number and reads the next row's num1 as the
 * bounce-burst flag. Bound repeats the base reflection, but after counting a bounce it calls
 * BoundBurst at the ray hit point and ChangeColor with the new count, both before the limit check.
 */
using UnityEngine;

public class BoundColorBulletController : BoundBulletController
{
    /// <summary> The m_bound color count max. </summary>
    public static int m_boundColorCountMax = 3;

    /// <summary>
    /// Trail colors chosen by bounce count modulo m_boundColorCountMax. With 3, bounce 0 is red, 1
    /// blue, 2 green and 3 red again.
    /// </summary>
    protected Color[] DEFAULT_COLORS = new Color[]
    {
        Color.red,
        Color.blue,
        Color.green,
    };

    protected ParticleSystem m_particleSystem;

    /// <summary>
    /// When false, BoundBurst returns without creating an effect.
    /// </summary>
    protected bool isBoundBurst = false;

    #region Unityイベント

    /// <summary>
    /// 起動時処理
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        // The loop does not stop at the first match, so with several children named ball_trail the
        // last one checked wins.
        foreach (Transform child in myTransform)
        {
            if (child.name == "ball_trail")
            {
                m_particleSystem = child.GetComponent<ParticleSystem>();
            }
        }
        // base.Awake has just set m_TotalBoundCount to 0, so the trail starts with the first
        // color.
        ChangeColor(m_TotalBoundCount);
    }
    #endregion

    #region BulletControllerのオーバーライド
    /// <summary>
    /// 弾設定
    /// </summary>
    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        base.Setup(weaponData, startTransform);
        if (attackCollision != null)
        {
            attackCollision.BoundNum = 0;
        }

        isBoundBurst = false;
        //攻撃データ取得
        int orderId = attackCollision.hit.orderId + 1;
        if (AttackTable.Datas[AttackId].hitDatas.Count > orderId)
        {
            AttackTable.HitData nextHitData = AttackTable.Datas[AttackId].hitDatas[orderId];
            isBoundBurst = (nextHitData.num1 == 1);
        }
    }
    #endregion

    #region BoundBulletController独自実装処理
    /// <summary>
    /// バウンドさせる
    /// </summary>
    protected override bool Bound(Collider collider)
    {
        Vector3 normalBoundVec = myTransform.forward;
        if (m_IsBoundEnemy && collider.gameObject.layer == LayerMask.NameToLayer("Monster"))
        {
            normalBoundVec = collider.gameObject.transform.position - myTransform.position;
        }
        normalBoundVec.y = 0;

        Vector3 origine = (myTransform.position - normalBoundVec.normalized);
        origine.y = collider.bounds.center.y;

        var ray = new Ray(origine, normalBoundVec);
        RaycastHit gross;

        if (collider.Raycast(ray, out gross, m_RayRange))
        {
            Vector3 currentBoundVec = new Vector3(myTransform.forward.x, 0f, myTransform.forward.z).normalized;
            Vector3 normalVec = new Vector3(gross.normal.x, 0f, gross.normal.z).normalized;

            float dotTemp = -1f * Vector3.Dot(currentBoundVec, normalVec);
            Vector3 reflectVec = currentBoundVec + 2f * dotTemp * normalVec;

            myTransform.forward = reflectVec;
            m_TotalBoundCount++;
            attackCollision.BoundNum = m_TotalBoundCount;
            // Both run before the limit check, so the final bounce also gets an effect and a color
            // change.
            BoundBurst(gross.point);
            ChangeColor(m_TotalBoundCount);
            if (m_TotalBoundCount >= m_BoundCountMax)
            {
                // 爆発を実行
                if (IsBurst())
                {
                    Burst(collider);
                }
                else
                {
                    RemoveBullet(0f);
                }
            }

            return true;
        }

        return false;
    }

    protected virtual void BoundBurst(Vector3 burstPos)
    {
        if (!isBoundBurst)
        {
            return;
        }
        // The effect is skipped when the burst effect id is −1, in low-memory mode, or when
        // InGameManager reports low multi mode for the shooter.
        if (weaponData.burstEffectId != -1 && !Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode && !Singleton<InGameManager>.I.IsLowMultiMode(shooter))
        {
            // The effect spawns at the ray hit point but at the bullet's own height.
            burstPos.y = myTransform.position.y;
            Singleton<EffectManager>.I.Create(weaponData.burstEffectId, burstPos, Quaternion.identity);
        }
    }

    /// <summary>
    /// カラーを変更する
    /// </summary>
    protected virtual void ChangeColor(int totalBoundCount)
    {
        if (m_particleSystem == null)
        {
            return;
        }

        // This guards the index. When there are more colors than the max, the extra colors go
        // unused; when there are fewer, no color is set.
        if (DEFAULT_COLORS.Length < m_boundColorCountMax)
        {
            return;
        }

        m_particleSystem.startColor = DEFAULT_COLORS[totalBoundCount % m_boundColorCountMax];
    }
    #endregion

}
