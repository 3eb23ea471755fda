/*
 * Zone heal bullet that rises in level when it absorbs another bullet of the same type.
 * DeleteBullet takes the absorbed bullet's level plus one, capped at the burst count, and takes
 * over its etp. Start then shows the matching "levelN" child, and GetBursts fires only that
 * level's burst. The chase flag passed to Shoot decides whether the bullet survives stage changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/** ゾーンヒール弾ルートコントローラ */
public class GrowUpZoneHealController : ZoneHealBulletController2
{
    
    /**
     * 自律追尾か
     */
    public bool m_chaseFlag = false;

    /// <summary>
    /// レベル
    /// </summary>
    private int m_level = 1;
    /// <summary>
    /// レベル
    /// </summary>
    public int Level { get { return m_level; } }

    /// <summary>
    /// ステージ遷移できるか
    /// </summary>
    public override bool DoesKeepOnStageChange { get { return m_chaseFlag; } }

    /**
     * ショットする
     */
    public override BulletController Shoot(int hitId, int type, float pSpeed, float rotateY, string pName, Vector3 offset, bool chaseFlag = false, float distanceDamageRate = 0, float pChoiceRadius = 10f, bool insideFlag = false, bool normalAttackFlag = false)
    {
        // The flag is stored so DoesKeepOnStageChange can report it.
        m_chaseFlag = chaseFlag;
        return base.Shoot(hitId, type, pSpeed, rotateY, pName, offset, chaseFlag, distanceDamageRate, pChoiceRadius, insideFlag, normalAttackFlag);
    }

    /**
     *  削除
     */
    protected override void DeleteBullet(PumpkinBomb bomb)
    {
        GrowUpZoneHealController b = bomb as GrowUpZoneHealController;
        if (b == null)
        {
            // Bullets of other types go to the base removal unchanged.
            base.DeleteBullet(bomb);
            return;
        }

        //自律追尾OFF
        if (!m_chaseFlag)
        {
            //終了地点から配置
            Transform endPos = transform.FindChild("end");
            // A non-chasing zone moves its "end" child to the absorbed bullet's position and shows
            // it.
            if (endPos)
            {
                endPos.transform.position = b.gameObject.transform.position;
                endPos.gameObject.SetActive(true);
            }
        }

        //レベル
        m_level = b.Level + 1;
        // With three bursts, absorbing a level 1 bullet gives level 2, while absorbing a level 3
        // bullet stays at level 3.
        m_level = Mathf.Clamp(m_level, 1, weaponData.Bursts.Count);

        etp = b.etp;
        // The absorbed bullet is dropped from the shooter's list and destroyed here, without going
        // through the base removal.
        shooter.bullets.Remove(b.gameObject);
        Destroy(b.gameObject);
    }

    /// <summary>
    /// 開始
    /// </summary>
    protected override void Start()
    {
        base.Start();
        for (int i = 0; i < weaponData.Bursts.Count; i++)
        {
            int level = i + 1;
            Transform obj = transform.FindChild("level" + level);
            if (obj)
            {
                // Only the child for the current level is active, and missing children are
                // skipped.
                obj.gameObject.SetActive(level == this.Level);
            }
        }
    }

    /// <summary>
    /// 現在のレベルのバースト
    /// </summary>
    protected override IEnumerable<BurstIndex> GetBursts()
    {
        // Level 2 maps to burst index 1, and the clamp keeps the index inside the list.
        int index = Mathf.Clamp(this.Level, 1, weaponData.Bursts.Count) - 1;
        GlobalDataManager.ProjectileWeapon.Burst v = weaponData.Bursts[index];
        return (new List<BurstIndex>() {
            new BurstIndex() {
                v = v,
                i = index,
            },
        });
    }
}
