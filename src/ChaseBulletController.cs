/*
 * A bullet that, from burst time on, yaws toward a living enemy's weak point each frame and
 * chooses the nearest valid enemy again whenever its target is lost. The first target comes from
 * the shooter's current target and later ones from ChoiceTarget, both filtered through
 * CheckStealthTarget. Hitting stage geometry stops the bullet and counts as a hit.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// ターゲットの動きを追跡するBullet
/// </summary>
public class ChaseBulletController : BulletController
{
    protected StageObject target = null;

    private float rotateSpeed = 1.0f;

    // バーストした瞬間について
    protected virtual void Start()
    {
        // ショット時にターゲットを捕らえる
        if(null != shooter)
        {
            target = shooter.TargetObject;

            // プレイヤー角度を追う時は、targetableではないもの狙わない
            if (null != target)
            {
                PlacementObject placeObj = target as PlacementObject;
                if (null != placeObj)
                {
                    // Placed objects that are untargetable, defence targets or below y = 0 are not
                    // chased.
                    if (!placeObj.IsTargetable || placeObj.IsDefenceTarget || 0 > placeObj.myTransform.position.y)
                    {
                        target = null;
                    }
                }
            }

        }

        // Burst時以降から誘導開始
        isBurstedMove = true;
    }

    protected override void Update()
    {
        base.Update();

        UpdateTarget();

        if (null == target)
        {
            return;
        }

        float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;

        // ターゲットの方を向く
        Vector3 targetPosition = target.GetWeakPointTransform().position;
        targetPosition.y = myTransform.position.y;
        Vector3 toTargetVec = targetPosition - myTransform.position;
        toTargetVec.y = 0.0f;
        Quaternion destQ = Util.LookRotation(toTargetVec);

        float angle = Mathf.Abs(Vector3.Angle(myTransform.forward, toTargetVec));
        // Below 25° the Lerp factor is deltaTime (0.016 for a 0.016 s frame); at 25° or more it is
        // 30 times that (0.48), so large corrections happen within a few frames.
        if (25 > angle)
        {
            // 角度が小さければ、ターゲットを向く早さは弱く
            rotateSpeed = 1.0f;
        }
        else
        {
            rotateSpeed = 30.0f;
        }

        myTransform.rotation = Quaternion.Lerp(myTransform.rotation, destQ, rotateSpeed * deltaTime);
    }

    //当たり判定
    protected override void OnHitStage(Collider collider) {
        //かべが挟まった場合消す
        if (IsValidCollision(collider))
        {
            // Speed and burst movement are zeroed before OnHit so the bullet stops where it met
            // the wall.
            isBurstedMove = false;
            speed = 0;
            this.rigidbody.velocity = Vector3.zero;
            OnHit(collider);
        }
    }

    protected virtual void UpdateTarget()
    {
        if (null != target)
        {
            if (target.IsDead() || !target.gameObject.activeInHierarchy || CheckStealthTarget(target))
            {
                target = null;
            }
        }

        // Runs every frame while no target is held, so a new enemy is picked up as soon as one
        // qualifies.
        if (null == target)
        {
            target = ChoiceTarget();
        }
    }

    protected virtual StageObject ChoiceTarget()
    {
        if (!Singleton<CharacterManager>.IsValid())
        {
            return null;
        }
        if (null == shooter)
        {
            return null;
        }

        List<StageObject> enegmyList = new List<StageObject>();

        // Candidates must be active, alive, non-stealthed, targetable characters on another team.
        foreach (Character c in Singleton<CharacterManager>.I.GetValidCharas())
        {
            if (null == c)
            {
                continue;
            }
            if (shooter.gameObject == c.gameObject)
            {
                continue;
            }
            if (shooter.TeamID == c.TeamID)
            {
                continue;
            }
            if (!c.gameObject.activeInHierarchy)
            {
                continue;
            }
            if (c.IsDead())
            {
                continue;
            }

            if (CheckStealthTarget(c))
            {
                continue;
            }

            if (!c.IsTargetable)
            {
                continue;
            }

            Vector3 diff = c.GetWeakPointTransform().position - base.transform.position;
            diff.y = 0;

            // Range is measured on the XZ plane to the weak point: choiceRadius 10 and weak-point
            // radius 1 accept squared distances below 121.
            float hitRange = choiceRadius + c.GetWeakPointRadius();
            if (diff.sqrMagnitude >= (hitRange * hitRange))
            {
                continue;
            }

            float dot = Vector3.Dot(shooter.myTransform.forward, diff.normalized);
            // Cos(π) is -1, so this accepts every direction except one exactly opposite the
            // shooter's forward.
            if (dot > Mathf.Cos(Mathf.PI))
            {
                enegmyList.Add(c);
            }
        }

        if (0 == enegmyList.Count)
        {
            return null;
        }
        if (1 == enegmyList.Count)
        {
            return enegmyList[0];
        }

        // ターゲットが複数いる場合は自分から最も近い敵を選ぶ
        enegmyList.Sort(
            (a, b) =>
            {
                // Sorting uses XZ distance between root positions, not weak points, so the nearest
                // such character comes first.
                Vector3 toA = a.myTransform.position - myTransform.position;
                toA.y = 0;

                Vector3 toB = b.myTransform.position - myTransform.position;
                toB.y = 0;

                float magA = toA.magnitude;
                float magB = toB.magnitude;

                if (magA < magB)
                {
                    return -1;
                }

                if (magA > magB)
                {
                    return 1;
                }

                return 0;
            }
        );

        return enegmyList[0];
    }

    // ステルスターゲットのチェック
    protected bool CheckStealthTarget(StageObject target)
    {
        Character chara = target as Character;
        if (null == chara)
            return false;

        // Characters marked invalid for chase bullets are always skipped; stealth hides only
        // user-team characters, and only from shooters outside the user team.
        if (chara.IsInvalidChaseBullet())
        {
            return true;
        }
        else if (!InGameDefines.IsUserTeam(this.shooter.TeamID)// プレイヤー視点で敵の場合
            && InGameDefines.IsUserTeam(chara.TeamID)
            && chara.GetStatus(Refer.Status.Stealth) != null)
        {
            return true;
        }

        return false;
    }
}
