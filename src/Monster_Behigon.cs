/*
 * Drives a multi-part boss whose breakable parts are separate BodyRegion characters, looked up by
 * cluster id offsets from the boss's own stage enemy entry and cached once found. Stage data is
 * resolved lazily and per-cluster enemy lists are memoized, so region lookups cost little after
 * the first call. Region deaths flow back through callbacks that drop the region from the cache
 * and hide its model part, and that absence then gates conditional actions and switches damage to
 * a separately built weak defence. The boss can also spawn extra enemies from stage data, but only
 * on the coop room owner or in solo play.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

#region Monster
public partial class Monster_Behigon : BossMonster
{
    #region DefineMembers
    /// <summary>
    /// Lazily resolved by MyStageData; stays null while no stage lists this boss's stageEnemyData,
    /// so the search repeats on each access until one does.
    /// </summary>
    protected InGameManager.Stage stageData;
    /// <summary>
    /// Built once by SetWeakDefence and used by CreateDamageData once the D_Breast region is gone;
    /// UpdateParameter keeps its DefenseValue in step with the main defence.
    /// </summary>
    private StageObject.Defence weakDefence;
    #endregion

    #region Properties
    /// <summary>
    /// Base index for the motion table; the PlayMotion overrides add fixed offsets 0 to 4 to it.
    /// </summary>
    protected int MotionId { get; set; }
    public EnemyAIController AiController { get { return controller as EnemyAIController; } }
    /// <summary>
    /// Scans all stages for the first one whose enemy list contains this boss's own stageEnemyData
    /// and caches it.
    /// </summary>
    protected InGameManager.Stage MyStageData
    {
        get
        {
            if (null == this.stageData)
            {
                foreach (KeyValuePair<int, InGameManager.Stage> item in Singleton<InGameManager>.I.stages)
                {
                    if (false == item.Value.enemies.Contains(stageEnemyData))
                    {
                        continue;
                    }
                    this.stageData = item.Value;
                    break;
                }
            }

            return this.stageData;
        }
    }
    #endregion

    #region ClassMethods
    protected override void Awake()
    {
        base.Awake();
        // The boss body ignores critical hits; the weak defence built later copies this setting.
        this.defence.IsInvalidCritical = true;
    }

    protected override void Start()
    {
        base.Start();
        SetupDefaultShader();
    }

    /// <summary>
    /// Memo keyed by absolute cluster id, filled by GetEnemyData; a null result is cached as well,
    /// so a cluster with no stage data is never searched again.
    /// </summary>
    protected Dictionary<int, InGameManager.Enemy[]> enemiesData = new Dictionary<int, InGameManager.Enemy[]>();
    /// <summary>
    /// Returns every stage enemy entry in this boss's group with the given absolute cluster id, or
    /// null when the stage is unknown.
    /// </summary>
    protected InGameManager.Enemy[] GetEnemyData(int clusterId)
    {
        InGameManager.Enemy[] datas = null;
        if (false == enemiesData.ContainsKey(clusterId))
        {
            if (null != MyStageData)
            {
                datas =
                    MyStageData.enemies.FindAll(
                        (InGameManager.Enemy o) => {
                            return
                                o.data.group == stageEnemyData.data.group &&
                                o.data.clusterId == clusterId;
                                }).ToArray();
            }
            // Add runs only on a cache miss, so the key cannot already be present here.
            enemiesData.Add(clusterId, datas);
        }
        else
        {
            datas = enemiesData[clusterId];
        }
        return datas;
    }

    /// <summary>
    /// Values are offsets added to the boss's own cluster id; the BlockWeak entries share the same
    /// offset scheme.
    /// </summary>
    public enum eClusterIdType
    {
        MainBody            = 0,
        D_Head              = 1,
        D_Breast            = 2,
        B_Horn              = 3,
        MainBodyBlockWeak   = 4,
        D_BreastBlockWeak   = 5,
        B_HornBlockWeak     = 6,
        None                = 7,
    }

    private Dictionary<eClusterIdType, BodyRegion> regions = new Dictionary<eClusterIdType, BodyRegion>();
    /// <summary>
    /// Finds the live character for a region by matching its stage enemy entry against characters
    /// in this boss's group, using the first entry of that cluster.
    /// </summary>
    public BodyRegion GetBodyRegion(eClusterIdType type)
    {
        if (regions.ContainsKey(type))
        {
            return regions[type];
        }

        int clusterId = GetClusterId(type);
        InGameManager.Enemy[] datas = GetEnemyData(clusterId);
        if (null == datas || 0 >= datas.Count())
        {
            return null;
        }

        InGameManager.Enemy enemyData = datas[0];
        if (null == enemyData)
        {
            return null;
        }

        BodyRegion region =
            Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(
            (Character o)=> {
                return o.stageEnemyData == enemyData;
            })
            as BodyRegion;
        // A found region is cached only when its own myType matches the requested type; otherwise
        // it is still returned but looked up again next time.
        if (null != region)
        {
            if (region.myType == type)
            {
                regions.Add(type, region);
            }
        }

        return region;
    }

    /// <summary>
    /// Maps a region type to the name of the boss transform it attaches to; types without a case
    /// yield an empty string.
    /// </summary>
    public string GetBodyRegionAttachTransformName(eClusterIdType type)
    {
        string attachName = string.Empty;
        switch (type)
        {
            case eClusterIdType.D_Head:
            attachName = "Joe_D";
            break;

            case eClusterIdType.D_Breast:
            attachName = "Collision_pos";
            break;

            case eClusterIdType.B_Horn:
            attachName = "Status_pos";
            break;
        }

        return attachName;
    }

    /// <summary>
    /// Returns null for types with no attach name or when SearchTransform finds nothing.
    /// </summary>
    public Transform GetBodyRegionAttachTransform(eClusterIdType type)
    {
        string attachName = GetBodyRegionAttachTransformName(type);
        Transform attachPoint = null;
        if (false == string.IsNullOrEmpty(attachName))
        {
            attachPoint = SearchTransform(attachName);
        }

        return attachPoint;
    }

    /// <summary>
    /// Hooks only regions already in the cache, so GetBodyRegion must have been called for each
    /// type beforehand or that region's death and hit flash never reach the boss.
    /// </summary>
    protected void SetBodyRegionCallback()
    {
        foreach (KeyValuePair<eClusterIdType, BodyRegion> item in regions)
        {
            BodyRegion br = item.Value;
            br.CallbackDeath = BodyRegionCallbackDeath;
            br.CallbackHitFlash = this.SetHitFlash;
        }
    }

    /// <summary>
    /// Shows or hides the boss's own model part for a breakable region; only D_Breast and B_Horn
    /// have parts, every other type returns without change.
    /// </summary>
    protected void SetActiveBodyRegion(eClusterIdType type, bool enable)
    {
        string name = string.Empty;
        switch (type)
        {
            case eClusterIdType.D_Breast:
            name = "body2";
            break;

            case eClusterIdType.B_Horn:
            name = "body1";
            break;

            default:
            return;
        }

        Transform t = this.SearchTransform(name);

        if (null == t)
        {
            return;
        }
        t.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Invoked by a region's Death before its base death runs; routes to the per-type break
    /// handler, which subclasses may override.
    /// </summary>
    protected void BodyRegionCallbackDeath(BodyRegion br)
    {
        switch (br.myType)
        {
            case eClusterIdType.D_Head:
            BreakD_Head(br);
            break;

            case eClusterIdType.D_Breast:
            BreakD_Breast(br);
            break;

            case eClusterIdType.B_Horn:
            BreakB_Horn(br);
            break;
        }
    }

    protected virtual void BreakD_Head(BodyRegion br) { }
    protected virtual void BreakD_Breast(BodyRegion br)
    {
        RemoveRegion(br);
    }
    protected virtual void BreakB_Horn(BodyRegion br)
    {
        RemoveRegion(br);
    }

    /// <summary>
    /// Drops the region from the cache and hides its model part, so later lookups and conditional
    /// actions treat it as broken.
    /// </summary>
    protected void RemoveRegion(BodyRegion br)
    {
        if (null == br)
        {
            return;
        }
        if (null == this.regions)
        {
            return;
        }
        if (false == this.regions.ContainsKey(br.myType))
        {
            return;
        }
        this.regions.Remove(br.myType);
        SetActiveBodyRegion(br.myType, false);
    }

    /// <summary>
    /// args[0] is a relative cluster offset (zero or less is ignored) and args[1] is passed
    /// straight to the region's SetHitMode.
    /// </summary>
    protected void SetHitModeBodyRegion(object[] args)
    {
        int clusterId = (int)args[0];
        if (0 >= clusterId)
        {
            return;
        }
        BodyRegion br = GetBodyRegion((eClusterIdType)clusterId);
        if (null == br)
        {
            return;
        }

        bool isBlock = (bool)args[1];
        br.SetHitMode(isBlock);
    }

    /// <summary>
    /// args[4] holds the relative cluster id and optional args[5] inverts the test; an id of zero
    /// or less always passes, otherwise the region must still exist.
    /// </summary>
    protected override bool PlayEffectActionOfConditionJudg(object[] args)
    {
        int clusterId = (int)args[4];
        // Length is checked first so a missing flag counts as false instead of reading past the
        // array.
        bool isExclusion = 5 < args.Length && (bool)args[5];
        bool issue =
            0 >= clusterId ||
            (null != GetBodyRegion((eClusterIdType)clusterId));

        return (isExclusion ? !issue : issue);
    }

    /// <summary>
    /// Same test as the effect condition, with the cluster id at args[5] and the optional inversion
    /// flag at args[6].
    /// </summary>
    protected override bool CreateAttackActionOfConditionJudg(object[] args)
    {
        int clusterId = (int)args[5];
        bool isExclusion = 6 < args.Length && (bool)args[6];
        bool issue =
            0 >= clusterId ||
            (null != GetBodyRegion((eClusterIdType)clusterId));

        return (isExclusion ? !issue : issue);
    }

    /// <summary>
    /// Same test again, with the cluster id at args[1] and the optional inversion flag at args[2].
    /// </summary>
    protected override bool PlaySeActionOfconditionJudg(object[] args)
    {
        int clusterId = (int)args[1];
        bool isExclusion = 2 < args.Length && (bool)args[2];
        bool issue =
            0 >= clusterId ||
            (null != GetBodyRegion((eClusterIdType)clusterId));

        return (isExclusion ? !issue : issue);
    }

    /// <summary>
    /// Reports whether damage crossed a lost-HP step of size rate; for example, with maxHp 1000 and
    /// rate 0.25, going from 760 to 740 HP makes the step index go from 0 (0.24/0.25) to 1
    /// (0.26/0.25), so it returns true.
    /// </summary>
    protected bool DamageRateCheck(int prevHp, int hp, int maxHp, float rate)
    {
        float prevHpRate = (float)prevHp / (float)maxHp;
        float currentHpRate = (float)hp / (float)maxHp;

        int prevPer = (int)((1.0f - prevHpRate) / rate);
        int currentPer = (int)((1.0f - currentHpRate) / rate);
        if (prevPer < currentPer)
        {
            return true;
        }
        return false;
    }

    public override void Death()
    {
        if (this.StateContext.CurrentState is CharacterStateDead)
        {
            return; // 既に死亡している場合は実行しない
        }

        // Regions are told first so they stop taking hits and targeting before the boss enters its
        // dead state.
        SendDeathBodyRegion();

        base.Death();
    }

    /// <summary>
    /// Regions that are null or inactive in the hierarchy are skipped, so hidden broken parts are
    /// not notified.
    /// </summary>
    protected void SendDeathBodyRegion()
    {
        foreach (var item in regions)
        {
            if (null == item.Value)
            {
                continue;
            }

            if (false == item.Value.gameObject.activeInHierarchy)
            {
                continue;
            }

            item.Value.ParentDeath();
        }
    }

    /// <summary>
    /// Only a B_Horn region of type Monster_2043 is affected; any other result of the lookup is
    /// ignored.
    /// </summary>
    protected void SetB_HornWeakDefence(bool enable)
    {
        Monster_2043 b_Horn = GetBodyRegion(eClusterIdType.B_Horn) as Monster_2043;
        if (null == b_Horn)
        {
            return;
        }
        b_Horn.SetWeakDefence(enable);
    }

    /// <summary>
    /// After each action the boss and all remaining regions become hittable again and the horn's
    /// weak defence is switched off.
    /// </summary>
    public override void OnActionEnd(ActionSkillTable.Data skill)
    {
        base.OnActionEnd(skill);
        SetHitMode(true);

        Monster_Behigon.BodyRegion breakableD_Head = GetBodyRegion(eClusterIdType.D_Head);
        if (null != breakableD_Head)
        {
            breakableD_Head.SetHitMode(true);
        }
        Monster_Behigon.BodyRegion breakableD_Breast = GetBodyRegion(eClusterIdType.D_Breast);
        if (null != breakableD_Breast)
        {
            breakableD_Breast.SetHitMode(true);
        }
        Monster_2043 breakableB_Horn = GetBodyRegion(eClusterIdType.B_Horn) as Monster_2043;
        if (null != breakableB_Horn)
        {
            breakableB_Horn.SetHitMode(true);
            breakableB_Horn.SetWeakDefence(false);
        }
    }

    public override void PlayMotionIdle()
    {
        currentAnimationName = GetMotionName(MotionId + 0);
        Motion.CrossFade(animation, currentAnimationName);
    }

    public override void PlayMotionWalk()
    {
        currentAnimationName = GetMotionName(MotionId + 1);
        Motion.CrossFade(animation, currentAnimationName);
    }
    /// <summary>
    /// Running reuses the walk motion, since no separate run offset exists.
    /// </summary>
    public override void PlayMotionRun()
    {
        PlayMotionWalk();
    }
    /// <summary>
    /// Unlike the other motions, this one cross-fades on the animation directly rather than through
    /// Motion.
    /// </summary>
    public override void PlayMotionDamage()
    {
        currentAnimationName = GetMotionName(MotionId + 2);
        animation.CrossFade(currentAnimationName);
    }
    public override void PlayMotionIdleStun()
    {
        currentAnimationName = GetMotionName(MotionId + 3);
        Motion.CrossFade(animation, currentAnimationName);
    }
    public override void PlayMotionDie()
    {
        currentAnimationName = GetMotionName(MotionId + 4);
        Motion.CrossFade(animation, currentAnimationName);
    }

    public override void StopAppeal()
    {
        Idle();
    }

    /// <summary>
    /// Converts a relative offset into an absolute cluster id; for example, a boss at cluster 10
    /// asking for B_Horn (3) gets 13.
    /// </summary>
    protected int GetClusterId(eClusterIdType type)
    {
        return GetClusterId((int)type);
    }

    protected int GetClusterId(int id)
    {
        return stageEnemyData.data.clusterId + id;
    }

    public override Shader GetDefaultShader()
    {
        if (false == Singleton<CharacterManager>.IsValid())
        {
            return null;
        }
        return Singleton<CharacterManager>.I.outlineShaderZTest;
    }

    /// <summary>
    /// Builds the weak defence once, from the MonsterTable row of the stage entry in this group at
    /// the MainBodyBlockWeak cluster whose appear value is 6; any missing piece leaves weakDefence
    /// null so a later call can retry.
    /// </summary>
    protected void SetWeakDefence()
    {
        if (null != weakDefence)
        {
            return;
        }
        if (null == stageEnemyData)
        {
            return;
        }
        if (null == MyStageData)
        {
            return;
        }

        InGameManager.Enemy claw =
        MyStageData.enemies.Find((InGameManager.Enemy o) => {
            return (o.data.group == stageEnemyData.data.group) &&
                   (o.data.clusterId == GetClusterId(eClusterIdType.MainBodyBlockWeak)) &&
                   (o.data.appear == 6);});
        if (null == claw)
        {
            return;
        }
        MonsterTable.Data table = MonsterTable.Datas[(int)claw.param.monsterId];
        if (null == table)
        {
            return;
        }
        // Block and debuff resistances come from the table row, while defencer, defence value,
        // critical immunity, element invalidation and ailment blocks come from the boss's own
        // defence.
        weakDefence = new StageObject.Defence();
        weakDefence.defencer = this.defence.defencer;
        weakDefence.IsInvalidCritical = true;
        weakDefence.DefenseValue = this.defence.DefenseValue;
        weakDefence.WeaponAttributeBlock.SlashBlock = table.slashBlock;
        weakDefence.WeaponAttributeBlock.BeatBlock = table.beatBlock;
        weakDefence.WeaponAttributeBlock.StabBlock = table.stabBlock;
        weakDefence.WeaponAttributeBlock.MagicBlock = table.magicBlock;
        weakDefence.WeaponAttributeBlock.MonsterBlock = table.monsterBlock;
        weakDefence.AttributeBlock.FireBlock = table.fireBlock;
        weakDefence.AttributeBlock.WaterBlock = table.waterBlock;
        weakDefence.AttributeBlock.ThunderBlock = table.thunderBlock;
        weakDefence.AttributeBlock.DarkBlock = table.darkBlock;
        weakDefence.AttributeBlock.LightBlock = table.lightBlock;
        weakDefence.ElementInvalid.IsFireInvalid = this.defence.ElementInvalid.IsFireInvalid;
        weakDefence.ElementInvalid.IsWaterInvalid = this.defence.ElementInvalid.IsWaterInvalid;
        weakDefence.ElementInvalid.IsThunderInvalid = this.defence.ElementInvalid.IsThunderInvalid;
        weakDefence.StatusAilmentsBlock.Copy(this.defence.StatusAilmentsBlock);
        weakDefence.StatusDebuffBlock.atkDown = table.atkDown;
        weakDefence.StatusDebuffBlock.defDown = table.defDown;
        weakDefence.StatusDebuffBlock.allElementDown = table.elementDown;
        weakDefence.StatusDebuffBlock.sprDown = table.sprDown;
        weakDefence.StatusDebuffBlock.allStatusDown = table.statusDown;
        weakDefence.StatusDebuffBlock.paramDown = table.paramDown;
        weakDefence.StatusDebuffBlock.weakBlockDown = table.weakDown;

    }

    protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
    {
        DamageData data = null;

        // While the D_Breast region can still be found the normal defence applies; once it is gone
        // the weak defence takes over if one has been built.
        if ((null == GetBodyRegion(eClusterIdType.D_Breast)) &&
            (null != weakDefence))
        {
            data = ac.CreateDamageData(weakDefence, isBackAttack);
            data.HitObjName = hitObj.name;
        }
        else
        {
            data = base.CreateDamageData(hitObj, ac, isBackAttack);
        }

        return data;
    }

    /// <summary>
    /// Builds a shuffled list of enemies to spawn, capped at this boss's val2; each candidate adds
    /// min(val1 minus its live count, its val2) copies, so val1 3, one alive and val2 4 add two
    /// entries.
    /// </summary>
    private InGameManager.Enemy[] GetPopEnemiesData(int clusterId)
    {
        var popCount = stageEnemyData.data.val2;
        if (popCount <= 0)
        {
            return null;
        }

        var datas = this.GetEnemyData(clusterId);
        if (null == datas || 0 >= datas.Count())
        {
            return null;
        }

        List<InGameManager.Enemy> popMonsterList = new List<InGameManager.Enemy>();
        foreach (var popMonsterData in datas)
        {
            EnemySpawnPoint spawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(popMonsterData.data.spawnId);
            if (spawnPoint == null)
            {
                continue;
            }

            var spawnSqrDistance = (spawnPoint.myTransform.position - this.myTransform.position).sqrMagnitude;
            // Spawn points inside the boss's controller radius are skipped so new enemies do not
            // appear inside the boss.
            if (spawnSqrDistance < this.characterController.radius * this.characterController.radius)
            {
                continue;
            }

            var maxCount = popMonsterData.data.val1;
            var characters =
                Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).FindAll(
                    (Character o)=> {
                        return o.stageEnemyData.data.id == popMonsterData.data.id;
                });
            var presentCount = characters.Count();

            int emptySlotsCount = Mathf.Min(maxCount - presentCount, popMonsterData.data.val2);
            if (0 >= emptySlotsCount)
            {
                continue;
            }

            for (int i = 0; i < emptySlotsCount; ++i)
            {
                popMonsterList.Add(popMonsterData);
            }
        }

        if (0 < popMonsterList.Count)
        {
            return
                popMonsterList.OrderBy (
                (InGameManager.Enemy i)=> {
                    return System.Guid.NewGuid();
                }).Take(popCount).ToArray();
        }

        return null;
    }

    /// <summary>
    /// Takes a relative cluster offset; in coop only the room owner spawns, so the enemies are not
    /// created on every client.
    /// </summary>
    protected void PopEnemy(int clusterId)
    {
        var isCoopActive = Singleton<CoopManager>.IsValid() == true && Singleton<CoopManager>.I.IsCoop == true;
        var isMyCoopTurn = isCoopActive == true && Singleton<CoopManager>.I.IsRoomOwner() == true;

        if (isCoopActive == true && isMyCoopTurn == false) { return; }

        InGameManager.Enemy[] popMonsterDataList = GetPopEnemiesData( GetClusterId(clusterId) );
        if (null == popMonsterDataList || 0 >= popMonsterDataList.Count())
        {
            return;
        }

        Dictionary<int, List<InGameManager.Enemy>> spawnData = new Dictionary<int, List<InGameManager.Enemy>>();
        foreach (InGameManager.Enemy popMonsterData in popMonsterDataList)
        {
            if (false == spawnData.ContainsKey(popMonsterData.data.spawnId))
            {
                spawnData.Add(popMonsterData.data.spawnId, new List<InGameManager.Enemy>());
            }

            // Each spawn gets its own copy of the stage entry with isItemDroped set, leaving the
            // shared stage data unchanged.
            InGameManager.Enemy data = new InGameManager.Enemy(popMonsterData);
            data.isItemDroped = true;
            spawnData[data.data.spawnId].Add(data);
        }

        // Enemies are spawned in batches grouped by spawn point, and each spawned one gains hate
        // toward the boss's current target when there is one.
        foreach (var item in spawnData)
        {
            var ids = Singleton<StageManager>.I.SpawnEnemies(item, false, false);
            if (null == ids)
            {
                continue;
            }

            var zipped = ids.Select((v, i) => new { v, i });
            foreach (var value in zipped)
            {
                Character popEnemy = Singleton<StageManager>.I.GetStageObject(value.v) as Character;
                if (null == popEnemy)
                {
                    continue;
                }

                if (null == TargetObject)
                {
                    continue;
                }

                popEnemy.AddHate(TargetObject, 0.0f, 1.0f);
            }
        }
    }

    /// <summary>
    /// A negative force speed pulls the character toward forceMoveTransform on the horizontal
    /// plane; zero or positive speeds use the base behaviour.
    /// </summary>
    protected override void UpdateForceMoveWithPlayer_impl(Character c)
    {
        if (null == c.characterController)
        {
            return;
        }

        if (0.0f <= forceMoveSpeed)
        {
            base.UpdateForceMoveWithPlayer_impl(c);
            return;
        }

        var dir = c.myTransform.position - forceMoveTransform.position;
        dir.y = 0;

        // With speed -2, a character 5 units away moves at 2 toward the transform, while one
        // within 2 units gets -dir and closes the whole gap.
        var moveForce = forceMoveSpeed * forceMoveSpeed < dir.sqrMagnitude ? dir.normalized * forceMoveSpeed : -dir;
        c.characterController.SimpleMove(moveForce);
    }

    protected override void UpdateParameter()
    {
        base.UpdateParameter();
        if (null != weakDefence)
        {
            weakDefence.DefenseValue = this.defence.DefenseValue;
        }
    }

    #endregion
}
#endregion
