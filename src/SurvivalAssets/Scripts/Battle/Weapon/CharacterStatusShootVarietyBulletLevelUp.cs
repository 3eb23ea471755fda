/*
 * Each slot fires its own projectile: slot i uses weapon projectileWeaponId + i. Each slot also
 * reads its own block of hit data, hitDataOffset * maxBulletLevel entries long.
 */
using UnityEngine;
using System.Collections.Generic;
public class CharacterStatusShootVarietyBulletLevelUp : CharacterStatusShootBulletLevelUp
{
    protected override int GetStatusId()
    {
        return 205;
    }

    /// <summary>
    /// Each slot needs its own weapon, with ids from projectileWeaponId to projectileWeaponId +
    /// bulletNum - 1.
    /// </summary>
    protected override bool CheckValidProjectileWeapon()
    {
        // 武器がない場合はFalse
        for(int i=0;i<bulletNum;++i)
        {
            GlobalDataManager.ProjectileWeapon pw =ProjectileWeaponManager.I.GetProjectileWeapon(projectileWeaponId + i);
            if (pw == null)
            {
                return false;
            }
        }
        return true;
    }

    protected override int GetProjectileWeaponId(int index)
    {
        return projectileWeaponId + index;
    }

    protected override int GetBulletHitId(int index)
    {
        // With orderId 4, hitDataOffset 1 and maxBulletLevel 3, slot 2 at level 1 reads 4 + 1 + 1
        // + 2*1*3 = 12.
        return base.GetBulletHitId(index) + index*hitDataOffset*maxBulletLevel;
    }

    // すべてのエフェクトID取得（リザルトで使う）
    public static void GetEffectIdsAll(QuestGenerateModel.Attack.HitInfo hitInfo, List<int> ids)
    {
        // 全レベル取得
        int id = hitInfo.num0;
        // Walks hitInfo.val weapons from num0 and adds the effects of each one found.
        for (int i = 0; i < hitInfo.val; ++i)
        {
            GlobalDataManager.ProjectileWeapon pw =ProjectileWeaponManager.I.GetProjectileWeapon(id + i);
            if( pw != null) { ids.AddRange( pw.GetEffectIds() ); }
        }
        
        int removeEffectId = hitInfo.num1 % 100000;
        if(0 < removeEffectId)
        {
            ids.Add(removeEffectId % 100000);
        }
    }
}
