/*
 * Reshapes a pumpkin-bomb burst. DeformBurst sets a custom footprint, effect rotation and effect
 * start size, which GetBurstSize and CreateEffect then use. OnHit bursts only when it is called
 * with no collider.
 */
using UnityEngine;


public class DeformBurstBulletController : PumpkinBomb
{
    // Field
    private Quaternion BurstRotate = Quaternion.identity;

    protected Vector3 BurstColliderSize = Vector3.zero;

    private float BurstEffectSize = 1f;

    // Event
    /// <summary>
    /// 全てのパラメータをアタッチ前に設定しておく必要のあるBulletに対して有効
    /// 弾発射前にパラメータを外部からセットされる可能性のあるものはSetupを使うこと
    /// </summary>
    public void DeformBurst(Vector3 burstColliderSize, Quaternion burstRotate, float burstEffectSize)
    {
        BurstColliderSize = burstColliderSize;
        BurstRotate = burstRotate;
        BurstEffectSize = burstEffectSize;
    }

    // Util
    protected override Vector3 GetBurstSize()
    {
        // Height is burstHeight when positive, otherwise the box collider's height. A zero
        // BurstColliderSize falls back to a square of burstRange; for example, burstRange 3 gives
        // 3 × height × 3.
        var checkHeight = (weaponData.burstHeight > 0.0f ? weaponData.burstHeight : boxCollider.size.y);
        if (BurstColliderSize == Vector3.zero )
        {
            return new Vector3(weaponData.burstRange, checkHeight, weaponData.burstRange);
        }

        return new Vector3(BurstColliderSize.x, checkHeight, BurstColliderSize.z);
    }

    protected override void CreateEffect()
    {
        var effect = Singleton<EffectManager>.I.Create((EffectManager.Effect)(weaponData.burstEffectId), this.transform.position, this.BurstRotate);
        effect.SetParticleStartSize(BurstEffectSize);
    }

    protected override void OnHit(Collider colliHitOther)
    {
        // Contact with any collider is ignored, so the burst comes only from OnHit(null). After
        // it, CoopOnHit runs only for the synchronising original shooter.
        if( colliHitOther != null)
        {
            return;
        }

        base.OnHit(colliHitOther);

        if( CoopManager.IsSynchronize && shooter.IsOriginal )
        {
            CoopOnHit();
        }
    }
}
