/*
 * Bullets level up by merging instead of by hits. When two of its bullets touch, the higher-index
 * one is removed and its level, plus one, is added to the lower one, capped below maxBulletLevel.
 * A bullet that bursts drops a level, or disappears at level 0. Trigger, burst and destroy
 * callbacks attached in CreateBullet fill levelupMap and leveldownList, and LevelupProcedure
 * empties both on each update. Level i uses weapon projectileWeaponId + i. Hiding saves each
 * bullet's elapsed time and showing restores it, and UpdateTimer ends the status once no slot
 * holds a positive level-up parameter.
 */
using UnityEngine;
using System.Collections.Generic;
public class CharacterStatusShootBulletUnionLevelUp : CharacterStatusShootBulletLevelUp
{
    /// <summary>
    /// Elapsed time per slot, saved when a bullet is hidden or when its destroy callback fires. -1
    /// means no saved time, and UpdateTimer only advances entries that are not negative.
    /// </summary>
    [SerializeField]
    private List<float> currentBulletTimers;

    /// <summary>
    /// Set when hit.statGain is positive. It keeps a co-op client from hiding the renderers of
    /// bullets belonging to another character.
    /// </summary>
    [SerializeField]
    private bool displayOtherCharaBullet;

    /// <summary>
    /// Merges queued by trigger contact. The key is the slot to be removed and the value is the
    /// slot that absorbs it.
    /// </summary>
    [SerializeField]
    private Dictionary<int, int> levelupMap = new Dictionary<int, int>();
    /// <summary>
    /// Slots that burst and should drop one level in the next LevelupProcedure.
    /// </summary>
    [SerializeField]
    private List<int> leveldownList = new List<int>();

    public override void Setup(Character owner, AttackTable.HitData hit, int effectId, int skillId)
    {
        // Read before base.Setup, because base.Setup calls SetupBullet, whose CreateBullet checks
        // this flag.
        if( 0 < hit.statGain )
        {
            displayOtherCharaBullet = true;
        }

        base.Setup(owner, hit, effectId, skillId);

        // Sized after base.Setup, once bulletNum has its final value.
        if(null == currentBulletTimers)
        {
            currentBulletTimers = new List<float>(bulletNum);
            for(int i=0;i<bulletNum;++i)
            {
                currentBulletTimers.Add(-1.0f);
            }
        }
    }

    //武器エディットで判定に使う武器IDを取得する
    public static int[] GetProjectileWeaponIds(QuestGenerateModel.Attack.HitInfo hitInfo, List<QuestGenerateModel.Attack.HitInfo> hits)
    {
        // Returns one id per level, starting at num0; for example, num0 100 with statVal1 1204
        // gives 100, 101, 102, 103. Returns null when num0 or the max level is not positive.
        int id = hitInfo.num0;

        if (id <= 0) { return null; }

        int max = CharacterStatusShootBulletLevelUp.GetMaxLevelFromSettingData(hitInfo.statVal1);
        if( max <= 0 ) { return null; }

        List<int> ids = new List<int>();
        for (int i = 0; i < max; ++i)
        {
            ids.Add(id + i);
        }

        return ids.ToArray();

    }

    protected override int GetStatusId()
    {
        return (int)Refer.Status.ShootBulletUnionLevelup;
    }

    /// <summary>
    /// Requires a projectile weapon for every level, from projectileWeaponId up to
    /// projectileWeaponId + maxBulletLevel - 1.
    /// </summary>
    protected override bool CheckValidProjectileWeapon()
    {
        // 武器がない場合はFalse
        for (int i = 0; i < maxBulletLevel; ++i)
        {
            GlobalDataManager.ProjectileWeapon pw =ProjectileWeaponManager.I.GetProjectileWeapon(projectileWeaponId + i);
            if (pw == null) { return false; }
        }
        return true;
    }

    private float skillDamageUpRate = 0.0f;		// 追加攻撃スキルが座標攻撃力アップをしていた場合の（１弾目だけが所有）保存用変数

    /// <summary>
    /// Creates only the first empty slot and keeps that bullet's skillDamageUpRate. CreateBullet
    /// copies that rate onto bullets created later. Bullets that already exist are left alone.
    /// </summary>
    protected override void SetupBullet()
    {
        for(int i=0;i<bulletControllers.Count;++i)
        {
            if(bulletControllers[i] != null) { continue; }
            // Cleared first, so the first bullet is not given a rate left over from an earlier
            // Setup.
            skillDamageUpRate = 0.0f;
            CreateBullet(i);
            skillDamageUpRate = bulletControllers[i].skillDamageUpRate;	// 生成時に一つでも弾を作らないと効果時間が取得できない
            break;
        }
    }

    /// <summary>
    /// The level picks the weapon; for example, level 2 uses projectileWeaponId + 2.
    /// </summary>
    protected override int GetProjectileWeaponId(int index)
    {
        return projectileWeaponId + currentBulletLevels[index];
    }

    protected override bool CreateBullet(int index)
    {
        if(false == base.CreateBullet(index)) { return false; }

        if( IsBulletExist(index)  )
        {
            bulletControllers[index].SetTriggerEnterCallBack( OnBulletTriggerEnter );

            bulletControllers[index].SetOnBurstCallBack(OnBurst);

            // When the bullet is destroyed, stores its elapsed attacking time, or its timer if it
            // has no attack collision, into the captured slot's entry.
            bulletControllers[index].SetDestroyCallBack(()=>{
                int bulletId = index;
                if(bulletControllers[bulletId].attackCollision!=null)
                {
                    currentBulletTimers[bulletId] = bulletControllers[bulletId].attackCollision.attackingTime;
                }
                else
                {
                    currentBulletTimers[bulletId] = bulletControllers[bulletId].timer;
                }
            });
            
            // A positive stored parameter is what makes the slot count in GetBulletNum.
            currentLevelupEffects[index] = bulletControllers[index].GetLevelupParameter();

            if( 0.0f < skillDamageUpRate )
            {
                bulletControllers[index].skillDamageUpRate = skillDamageUpRate;
                AttackCollision attackCollision = bulletControllers[index].attackCollision;
                if(attackCollision != null)
                {	
                    attackCollision.attack.SkillDamageUpRate = skillDamageUpRate;
                }
            }

            // クライアント端末では、生成された弾は自分には見えない
            if (CoopManager.IsValid() && CoopManager.I.IsCoop)
            {
                if ((owner != null) &&
                    (false == owner.IsOriginal) &&
                    (false == owner.IsStandalone) &&
                    (false == displayOtherCharaBullet))
                {
                    var renderers = bulletControllers[index].GetComponentsInChildren<Renderer>();
                    foreach (Renderer r in renderers)
                    {
                        r.enabled = false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Callbacks are detached before removal. The saved parameter and timer are then reset, so
    /// GetBulletNum and ShowBullet treat the destroyed slot as empty.
    /// </summary>
    protected override bool DestroyBullet(int index)
    {
        if(IsBulletExist(index))
        {
            bulletControllers[index].SetTriggerEnterCallBack(null);
            bulletControllers[index].SetOnBurstCallBack(null);
            bulletControllers[index].SetDestroyCallBack(null);
        }
        currentLevelupEffects[index] = 0;
        currentBulletTimers[index] = -1.0f;
        return base.DestroyBullet(index);
    }

    /// <summary>
    /// Both colliders must be this status's bullets. The pair is stored as higher index to lower
    /// index, and a higher index that is already queued is ignored. If the lower index is itself
    /// queued, its target is reused, so contacts 1-2 then 2-3 give 2 to 1 and 3 to 1.
    /// </summary>
    private void OnBulletTriggerEnter(BulletController _this, Collider col)
    {
        int index = GetBulletIndex(_this.gameObject);
        if(index < 0) { return; }

        int colIndex = GetBulletIndex(col.gameObject);
        if(colIndex < 0) { return; }

        int minIndex = System.Math.Min(index, colIndex);
        int maxIndex = System.Math.Max(colIndex, index);

        // ぶつかったやつが自分ならreturn
        if(minIndex == maxIndex) { return; }

        // 2-3のような組み合わせを作らない
        if(levelupMap.ContainsKey(maxIndex) ) { return; }

        // 2-3のとき、すでに1-2などの組み合わせがあったとき、キーを3にして上書きする
        if(levelupMap.ContainsKey(minIndex))
        {
            levelupMap[maxIndex] = levelupMap[minIndex];
            return;
        }

        levelupMap[maxIndex] = minIndex;
    }

    /// <summary>
    /// Slot of the bullet whose GameObject matches, or -1 if none matches.
    /// </summary>
    private int GetBulletIndex(GameObject bullet)
    {
        int i = 0;
        foreach(BulletController bc in bulletControllers)
        {
            if(bc != null && bc.gameObject==bullet)
            {
                return i;
            }
            ++i;
        }

        return -1;
    }

    /// <summary>
    /// Merges run before bursts. For a pair 3 to 1 with levels 1 and 0, slot 3 is destroyed and
    /// slot 1 is set to 1 + 0 + 1 = 2, capped at maxBulletLevel - 1. Both slots leave leveldownList
    /// so they are not lowered in the same pass. Each remaining burst slot then drops one level,
    /// and a slot at level 0 is destroyed.
    /// </summary>
    protected override void LevelupProcedure()
    {
        if(0 < levelupMap.Count)
        {
            foreach(KeyValuePair<int, int> pair in levelupMap)
            {
                // 下がる方
                int level = 0;
                if(null!=bulletControllers[pair.Key])
                {
                    level += currentBulletLevels[pair.Key];
                    SetBulletLevel(pair.Key, -1);
                    if( leveldownList.Contains(pair.Key) ) { leveldownList.Remove(pair.Key); }
                }

                // あがる方
                if(null!=bulletControllers[pair.Value])
                {
                    level += currentBulletLevels[pair.Value] + 1;
                    if(maxBulletLevel <= level)
                    {
                        level = maxBulletLevel-1;
                    }
                    SetBulletLevel(pair.Value, level);
                    if( leveldownList.Contains(pair.Value) ) { leveldownList.Remove(pair.Value); }
                }
            }
            levelupMap.Clear();
        }

        if(0 < leveldownList.Count)
        {
            foreach(int index in leveldownList)
            {
                SetBulletLevel(index, currentBulletLevels[index] - 1);
            }

            leveldownList.Clear();
        }
    }

    // ロジック内でバースト時に呼ばれてるので普通に呼ばない用に
    protected override bool SetBulletLevel(int index, int lv )
    {
        if(false == IsBulletExist(index) ) { return false; }

        // A negative level removes the bullet. Clients are sent the negative level, and the slot
        // level is reset to 0.
        if(lv < 0)
        {
            DestroyBullet(index);

            if (CoopManager.IsSynchronize)
            {
                if (owner.IsOriginal ||
                    owner.IsStandalone)
                {
                    var bulletLevelParam =
                        new Coop_Model_LevelupBullet(owner, GetStatusId());
                    bulletLevelParam.bulletId = GetProjectileWeaponId(index);
                    bulletLevelParam.currentLevel = lv;
                    bulletLevelParam.bulletIndex = index;
                    CoopManager.I.SendInGameEventPacketBroadcast<Coop_Model_LevelupBullet>(
                        bulletLevelParam, true);
                }
            }
            currentBulletLevels[index] = 0;

            return true;
        }

        //レベルアップしていたら、音を鳴らす
        bool isLevelup = (currentBulletLevels[index] <= lv);
        // Unlike the base, equal and lower levels are accepted. The SE plays only when the new
        // level is not below the old one, so burst drops are silent.
        if(ChangeBulletLevel(index, lv) && isLevelup)
        {
            PlayLevelupSE();
        }
        return true;
    }

    /// <summary>
    /// The parameter and time are read before base.HideBullet, because this class's DestroyBullet
    /// zeroes both. They are written back afterwards.
    /// </summary>
    protected override void HideBullet(int index)
    {
        if(false == IsBulletExist(index)) { return; }
        if(bulletControllers[index] == null) { return; }

        int levelupParam = bulletControllers[index].GetLevelupParameter();
        float timer=-1.0f;
        
        // 持続時間、および（※持続時間が0で止まる（即消える）ことがないように）
        // lifeTimerは隠しておくときに設定しておく
        if(bulletControllers[index].attackCollision!=null)
        {
            timer = bulletControllers[index].attackCollision.attackingTime;
        }
        else
        {
            timer = bulletControllers[index].timer;
        }

        base.HideBullet(index);
        currentLevelupEffects[index] = levelupParam;
        currentBulletTimers[index] = timer;
    }

    // hideのやつ
    protected override bool ShowBullet(int index)
    {
        // レベルがオフですので表示しません
        if(currentLevelupEffects[index] <= 0) { return false; }

        // The weapon for the slot's current level supplies lifeTime and the SE. Only a level-0
        // bullet whose saved time has reached lifeTime is dropped instead of shown.
        GlobalDataManager.ProjectileWeapon pw =ProjectileWeaponManager.I.GetProjectileWeapon(GetProjectileWeaponId(index));

        // 時間経過で消えてしまう場合は作成しない
        if(pw.lifeTime <= currentBulletTimers[index] &&currentBulletLevels[index] <= 0)
        {
            DestroyBullet(index);
            return false;
        }

        // レベル1-2~5-6に変わるときの音は再生しない
        string storeSeName = pw.se;
        // The blanked se is put back after the call whether or not the bullet was shown.
        pw.se = string.Empty;
        if(base.ShowBullet(index))
        {
            if(bulletControllers[index].attackCollision != null)
            {
                // Gives the new bullet its saved elapsed time so hiding does not restart its
                // lifetime, then marks the timer as unused.
                bulletControllers[index].attackCollision.attackingTime = currentBulletTimers[index];
            }
            else
            {
                bulletControllers[index].timer = currentBulletTimers[index];
            }
            currentBulletTimers[index] = -1.0f;
        }
        pw.se = storeSeName;

        return true;
    }

    public override void OnHitAttack(StageObject other, DamageData damage)
    {
        // このアビリティはレベルアップしないことが特徴なので、何もしない
    }

    /// <summary>
    /// Only queues the slot. The level drop happens later in LevelupProcedure, not inside the
    /// callback.
    /// </summary>
    private void OnBurst(BulletController _this)
    {
        int index = GetBulletIndex(_this.gameObject);
        if(index < 0) { return; }

        leveldownList.Add(index);
    }

    /// <summary>
    /// HideRequest runs first, even when this then returns false. The highest level maps 0 to 0, 1
    /// and 2 to 1, and 3 to 2; any other value gives 0.
    /// </summary>
    public override bool ChangeTapActionObject()
    {
        HideRequest();

        PlayerStateAction state = owner.StateContext.CurrentState as PlayerStateAction;
        if(state == null) { return false; }

        // 1h、2h、3h見ればいいので、レベルは0~2に変換しても良い
        int max = -1;
        for(int i=0;i<bulletNum;++i)
        {
            if(max < currentBulletLevels[i])
            {
                max = currentBulletLevels[i];
            }
        }
        if(max < 0) { return false; }

        int level = 0;
        switch(max)
        {
        case 0:
            level=0;
            break;
        case 1:
        case 2:
            level=1;
            break;
        case 3:
            level=2;
            break;
        }

        return state.ChangeTapActionObject(level);
    }

    /// <summary>
    /// Pairs with the HideRequest in ChangeTapActionObject.
    /// </summary>
    public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
    {
        base.OnActionSkillFinish(skill);
        ShowRequest();

        return true;
    }

    /// <summary>
    /// Counts slots with a positive saved level-up parameter, whether the bullet is hidden or
    /// shown.
    /// </summary>
    private int GetBulletNum()
    {
        return currentLevelupEffects.FindAll(x=>0<x).Count;
    }

    /// <summary>
    /// Advances only saved timers (non-negative) by DeltaTime3D. Calls OnTimeupStatus once no slot
    /// has a positive parameter.
    /// </summary>
    protected override void UpdateTimer()
    {
        for(int i=0;i<currentBulletTimers.Count;++i)
        {
            if(currentBulletTimers[i] < 0.0f) { continue; }
            currentBulletTimers[i] += TimeManager.I.DeltaTime3D;
        }

        if( GetBulletNum() <= 0)
        {
            OnTimeupStatus();
        }
    }
}
