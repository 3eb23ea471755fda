/*
 * Homing bullet that makes every bullet of this type from one shooter follow a shared lead.
 * SetupTarget scans shooter.bullets for other live bullets carrying this component. If it finds
 * any, it targets the horizontally nearest one's GameObject. Only when none exist does it pick
 * from ChoiceTargets. Each Update first drops the target when it has a StageObject and a sibling
 * bullet exists, then runs the base update. Position, weak point and death queries use the
 * target's StageObject when present and its plain transform otherwise. Lifetime end is routed to
 * OnBurst rather than destroying the collision.
 */
using UnityEngine;
using System.Collections.Generic;

// ユニオンチェイイング
public class UnionChainChaseBulletController : ChainChaseBulletController
{
    // 追跡ターゲット
    private GameObject target;

    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
    {
        // The attackCollision check below depends on the base having set it up.
        base.Setup(weaponData, startTransform);

        if (attackCollision != null)
        {
            // The collision is kept alive at lifetime end, and OnBurst runs instead, which only
            // invokes onBurstCallBack.
            attackCollision.isLifeTimeEndDestroy = false;
            attackCollision.onLifeTimeEnd = OnBurst;
        }
        else
        {
            Debug.LogWarning("[DarkChaseBulletController.Setup] attackCollision is null");
            // Without a collision, the weapon lifetime is copied into burstLimitTime as the
            // fallback.
            burstLimitTime = weaponData.lifeTime;
        }
    }

    protected override void Update()
    {
        // Runs before base.Update so the base step already sees the cleared target in the same
        // frame.
        if (IsTargetChange())
        {
            ClearTarget();
        }
        base.Update();
    }

    /// <summary>
    /// Returns true only when all three hold: a target is set, it has a StageObject, and another
    /// bullet of this type is still listed by the shooter.
    /// </summary>
    private bool IsTargetChange()
    {
        if (!IsTargetExist())
        {
            return false;
        }

        // 「ターゲットが存在」しているが
        // ターゲットの「StageObject有無」をチェック
        if (GetTargetStageObject() == null)
        {
            return false;
        }

        // ターゲットの「StageObject有無」もあるなら
        // 同キャラの弾が生き残っているかをチェック
        if (!IsSameBulletExist())
        {
            // 同キャラ弾が発射していないか生き残っていないなら
            // ターゲット変更は不要
            return false;
        }

        return true;
    }

    private bool IsSameBulletExist()
    {
        // With no shooter there is no bullet list, so no sibling can be found.
        if (null == shooter)
        {
            return false;
        }

        foreach (var sa in shooter.bullets)
        {
            if (null == sa)
            {
                continue;
            }

            // 自分自身とインスタンスIDが等価なものはスキップ
            if (gameObject.GetInstanceID() == sa.GetInstanceID())
            {
                continue;
            }

            var uccbc = sa.GetComponent<UnionChainChaseBulletController>();
            if (uccbc == null)
            {
                continue;
            }

            return true;
        }

        return false;
    }

    private StageObject GetTargetStageObject()
    {
        // Requires target to be non-null; GetComponent on a null target would throw.
        return target.GetComponent<StageObject>();
    }

    protected override bool IsInvalidTarget()
    {
        // No target counts as not invalid, so clearing is left to other checks.
        if (target == null)
        {
            return false;
        }

        var so = GetTargetStageObject();
        if (null != so)
        {
            // Dead or at exactly zero HP counts as invalid.
            if (so.IsDead() || so.Hp == 0)
            {
                return true;
            }

            // 「隠れているかの確認」を「CharacterIgnoreなレイヤー」で判定
            // ターゲットがCharacterIgnore状態にある
            if (so.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore"))
            {
                return true;
            }
        }

        return false;
    }

    protected override void ClearTarget()
    {
        target = null;
    }

    protected override bool IsTargetExist()
    {
        return null != target;
    }

    protected override void SetupTarget()
    {
        if (null == shooter)
        {
            return;
        }

        // 発射した弾に対して管理が存在する場合はターゲットを同じにするため走査
        List<GameObject> list = new List<GameObject>();
        // Same filtering as IsSameBulletExist, but every matching sibling is collected instead of
        // stopping at the first.
        foreach (var sa in shooter.bullets)
        {
            if (null == sa)
            {
                continue;
            }

            // 自分自身とインスタンスIDが等価なものはスキップ
            if (gameObject.GetInstanceID() == sa.GetInstanceID())
            {
                continue;
            }

            var uccbc = sa.GetComponent<UnionChainChaseBulletController>();
            if (uccbc == null)
            {
                continue;
            }

            // このユニオンチャイイングコンポーネントが存在する場合
            // ターゲットは引き継ぐ方針のリストに無条件格納
            list.Add(sa);
        }

        // 既に発射している弾があるなら
        // 最も近い弾をターゲットとする
        if (0 < list.Count)
        {
            if (2 <= list.Count)
            {
                // Ascending flat distance from this bullet; for siblings 3 and 5 units away,
                // list[0] becomes the 3-unit one. Ties keep relative order undefined, because
                // List.Sort is not stable.
                list.Sort(
                    (GameObject a, GameObject b) =>
                    {
                        var v0 = a.transform.position - myTransform.position;
                        v0.y = 0f;
                        var v1 = b.transform.position - myTransform.position;
                        v1.y = 0f;

                        var m0 = v0.magnitude;
                        var m1 = v1.magnitude;

                        if (m0 < m1)
                        {
                            return -1;
                        }
                        else if (m0 > m1)
                        {
                            return 1;
                        }

                        return 0;
                    }
                );
            }
            // The target is the sibling bullet's own GameObject, so this bullet chases that bullet
            // rather than an enemy directly.
            target = list[0];
            return;
        }

        // ターゲットを新規選択
        // こちらが最初の弾
        var target_list = ChoiceTargets();
        // First bullet of the group: it takes the first candidate, and a null or empty list leaves
        // it without a target.
        if (null != target_list && 0 < target_list.Count)
        {
            target = target_list[0].gameObject;
        }
        else
        {
            target = null;
        }
    }

    protected override bool IsTargetCollider(Collider colliHitOther)
    {
        // Only a collider on exactly the target GameObject counts; hits on other objects are not
        // target hits.
        return target != null && target == colliHitOther.gameObject;
    }

    protected override Vector3 GetTargetPosition()
    {
        var so = GetTargetStageObject();
        if (so != null)
        {
            // A StageObject target is tracked through its myTransform rather than the GameObject
            // transform.
            return so.myTransform.position;
        }
        else
        {
            return target.transform.position;
        }
    }

    protected override Vector3 GetTargetWeakPointPosition()
    {
        var so = GetTargetStageObject();
        if (so != null)
        {
            // Falls back to the plain position when there is no StageObject, so non-character
            // targets have no separate weak point.
            return so.GetWeakPointTransform().position;
        }
        else
        {
            return target.transform.position;
        }
    }

    protected override bool IsTargetDead()
    {
        var so = GetTargetStageObject();
        if (so != null)
        {
            // Without a StageObject this always reports alive; losing such a target depends on it
            // becoming null.
            return so.IsDead();
        }
        else
        {
            // 一応、敵オブジェクトを早く消す場合を考慮
            return false;
        }
    }

    public override int GetLevelupParameter()
    {
        // 1:SetLifeTime(), 2:SetWeaponData()
        return 1;        
    }

    protected override void RemoveBulletCount()
    {
        // Empty override, so the base bullet-count step is skipped for this bullet.
        return;
    }

    public override bool IsHitEnd()
    {
        // Always false, so no hit ends this bullet through this check.
        return false;
    }

    protected override void OnBurst()
    {
        // Does nothing when no callback is registered.
        if (onBurstCallBack != null)
        {
            onBurstCallBack(this);
        }
    }
}
