/*
 * Runs a stationary boss with a core weak point and two arm monsters attached under its Arm_R_pos
 * and Arm_L_pos bones. Start finds the core and arm data in one of two ways: among placed stage
 * enemies, or as stage enemy params at fixed offsets, in which case it spawns the arms itself.
 * Update then keeps looking for placed arms, clears dead ones, and sets the AI's isLostWeapon flag
 * once both are gone. Incoming hits are queued by DamageProcess, and Update applies one every six
 * frames, preferring a core hit. Core hits use defence values from the core monster's table entry,
 * and SetCoreInvincible makes the core immune until the next action ends.
 */
using System.Linq;

/// <summary>
/// ViNX[^2004R-02
/// </summary>
public class Monster_2004 : BossMonster, IHitListenerObserver
{

	/// <summary>
	/// EÝX^[
	/// </summary>
	protected class DamageInfo
	{
		/// <summary>
		/// Holds the arguments of one DamageProcess call so Update can replay it later through the
		/// base class; hitObj's name is compared with WeakPoint_Core to prefer core hits.
		/// </summary>
		public UnityEngine.GameObject hitObj;
		/// <summary>U®¤</summary>
		public StageObject attacker;
		/// <summary>U»èîñ</summary>
		public AttackTable.HitData hit;
		/// <summary>ÔîñÌXV</summary>
		public StatusData status;
		/// <summary>f[^</summary>
		public DamageData damage;

		public DamageInfo(UnityEngine.GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
		{
			this.hitObj = hitObj;
			this.attacker = attacker;
			this.hit = hit;
			this.status = status;
			this.damage = damage;
		}
	}

	/// <summary>
	/// IuWFNgÌÛ¶pNX
	/// </summary>
	private class HitObjectCache
	{
		/// <summary>
		/// Pairs each attack collision seen on a non-core part with the hit data it carried at that
		/// moment, in two parallel lists kept in step by Add. Update clears both every frame, so a
		/// restore only works within the frame of the hit.
		/// </summary>
		private const int CACHE_DEFAULT_SIZE = 20;
		private System.Collections.Generic.List<AttackTable.HitData> hitList = new System.Collections.Generic.List<AttackTable.HitData>(CACHE_DEFAULT_SIZE);
		private System.Collections.Generic.List<AttackCollision> acList = new System.Collections.Generic.List<AttackCollision>(CACHE_DEFAULT_SIZE);

		public void Clear()
		{
			hitList.Clear();
			acList.Clear();
		}

		public void Restore(AttackCollision ac)
		{
			// An index in acList is also the index of the matching hit in hitList; if the same
			// collision was added twice, the first stored hit is the one put back.
			int index = acList.FindIndex(a => a == ac);
			// Collisions not recorded this frame are left untouched.
			if(index < 0) return;
			ac.hit = hitList[index];
		}

		public void Add(AttackCollision ac)
		{
			// Keeps the hit reference the collision holds now, so Restore can put it back even if
			// ac.hit is later set to null.
			hitList.Add(ac.hit);
			acList.Add(ac);
		}
	}

	/// <summary>
	/// The arms currently attached; each is set to null when it dies, which feeds the isLostWeapon
	/// check in Update.
	/// </summary>
	Monster_2005 rMonster;
	Monster_2006 lMonster;

    #region Member
    /// <summary>
    /// Hits queued by DamageProcess since the last flush in Update.
    /// </summary>
    protected System.Collections.Generic.List<DamageInfo> damageInfos = new System.Collections.Generic.List<DamageInfo>();
    private HitObjectCache hitObjectCache = new HitObjectCache();

    /// <summary>
    /// Frame counter for the flush: it has to exceed 5 before a queued hit is applied, and then it
    /// restarts at 0.
    /// </summary>
    protected int damageProcessCount;
    /// <summary>
    /// Holds only the core entry built in Awake; stays null when the model has no WeakPoint_Core
    /// with a SphereCollider.
    /// </summary>
    private System.Collections.Generic.List<ExtWeakPointInfo> m_WeakPoints;

    /// <summary>
    /// Core params used in the param-based setup, when no placed core enemy exists;
    /// CreateDamageData reads its monsterId.
    /// </summary>
    QuestGenerateModel.Stage.EnemyParam coreEnemyParam;

    AISystem.BoolParameter isLostWeaponParameter;

	/// <summary>
	/// While true, the core rejects damage and is not offered as a weak point; OnActionEnd clears
	/// it.
	/// </summary>
	bool isCoreInvincible;

    /// <summary>
    /// Placed stage enemies found in Start by their val1 offset from this boss: core +1, right arm
    /// +2, left arm +3, spawnable types +4 and +5.
    /// </summary>
    InGameManager.Enemy			coreEnemyData;    //RA¶¬²ÌûRA«
    InGameManager.Enemy			rMonsterData;     //EA¶¬²ÌûRA«
    InGameManager.Enemy			lMonsterData;     //¶A¶¬²ÌûRA«
    InGameManager.Enemy			s1MonsterData;    //¶¬8Â²ÌûRA«
    InGameManager.Enemy			s2MonsterData;    //¶¬8Â²ÌûRA«

    /// <summary>
    /// Cap on spawned enemies passed to each arm; a positive val2 on this boss's stage data
    /// replaces the default of 10.
    /// </summary>
    private int                 popEnemyMaxCount = 10;  //¶¬æð
    
	/// <summary>
	/// True once that side needs no more searching, because its arm was spawned, found, or has no
	/// placed data to look for.
	/// </summary>
	private bool isAttachMonsterR = false;
	private bool isAttachMonsterL = false;
    #endregion

    #region Method
    /// <summary>
    /// Called when a collider enters the core's HitListener. An attack collision whose hit is null
    /// gets back the hit data recorded for it this frame on a non-core part, so it carries hit data
    /// again at the core.
    /// </summary>
    void IHitListenerObserver.OnHitListenerTriggerEnter(UnityEngine.Collider collider)
    {
        // LAªÅ«Èµ36
        if(m_WeakPoints == null || m_WeakPoints.Count == 0)
        {
            return;
        }
        ExtWeakPointInfo rxtWeakPointInfo = m_WeakPoints[0];
        if(rxtWeakPointInfo.transform == null)
        {
            return;
        }

        var ac = collider.gameObject.GetComponent<AttackCollision>();
        // Collisions still holding a hit need nothing, and an invincible core blocks the restore
        // because IsDamageableState rejects the WeakPoint_Core object.
        if(ac == null || ac.hit != null || false == IsDamageableState(m_WeakPoints[0].transform.gameObject, ac))
            return;

        hitObjectCache.Restore(ac);
    }
    /// <summary>
    /// Turning speed starts at 0.4 until BaseAngry raises it. The WeakPoint_Core child is wired so
    /// its trigger events reach OnHitListenerTriggerEnter, and it becomes a weak point only if it
    /// has a SphereCollider, whose radius is reused.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        RotateSpeed = 0.4f;


        // V[XR[VGAð
        var poscore = SearchTransform("WeakPoint_Core", false);

        if (null != poscore)
        {
            HitListener csHitListenerCore = poscore.gameObject.AddComponent<HitListener>();
            csHitListenerCore.SetSendCharacter(this);
            UnityEngine.SphereCollider csSphereColliderCore = poscore.GetComponent<UnityEngine.SphereCollider>();
            if (null != csSphereColliderCore)
            {
                m_WeakPoints = new System.Collections.Generic.List<ExtWeakPointInfo>();
                m_WeakPoints.Add(new ExtWeakPointInfo() { transform = poscore, radius = csSphereColliderCore.radius });
            }
        }
    }

    protected override void Start()
    {
        base.Start();
        // Finds the stage whose enemy list contains this boss; the core and arm lookups below
        // search that same stage.
        var stage = Singleton<InGameManager>.I.stages.FirstOrDefault(o => o.Value.enemies.Contains(stageEnemyData)).Value;

        // A zero or negative val2 keeps the default cap.
        if (0 < stageEnemyData.data.val2)
        {
            popEnemyMaxCount = stageEnemyData.data.val2;
        }

        // A placed core enemy selects the first setup. With this boss at val1 10, the core is val1
        // 11 in the same group, the right arm 12, the left arm 13, and the spawnable types 14 and
        // 15.
        coreEnemyData = stage.enemies.Find(o=> o.data.group == stageEnemyData.data.group && o.data.val1 == stageEnemyData.data.val1 +1);
        if (coreEnemyData != null)
        {
            var enemies = stage.enemies.FindAll(o => o.data.group == stageEnemyData.data.group);

            rMonsterData = enemies.Find(o => o.data.val1 == stageEnemyData.data.val1 + 2);
            lMonsterData = enemies.Find(o => o.data.val1 == stageEnemyData.data.val1 + 3);
            s1MonsterData = enemies.Find(o => o.data.val1 == stageEnemyData.data.val1 + 4);
            s2MonsterData = enemies.Find(o => o.data.val1 == stageEnemyData.data.val1 + 5);

            // A side with no placed arm is marked attached so Update never searches for it; since
            // its reference stays null, it already counts as lost.
            if (rMonsterData == null)
            {
                isAttachMonsterR = true;
            }
            if (lMonsterData == null)
            {
                isAttachMonsterL = true;
            }
        }
        else
        {
            // Without a placed core, the same offsets are applied to smonId in the stage's enemy
            // params, and this boss spawns the arms itself.
            coreEnemyParam = stage.data.stageEnemyParams.Find(o=> o.smonId == stageEnemyData.param.smonId+1);

            var rMonsterParam = stage.data.stageEnemyParams.Find(o => o.smonId == stageEnemyData.param.smonId + 2);
            var lMonsterParam = stage.data.stageEnemyParams.Find(o => o.smonId == stageEnemyData.param.smonId + 3);
            var s1MonsterParam = stage.data.stageEnemyParams.Find(o => o.smonId == stageEnemyData.param.smonId + 4);
            var s2MonsterParam = stage.data.stageEnemyParams.Find(o => o.smonId == stageEnemyData.param.smonId + 5);

            // Integer division drops the last digit, so any monsterId from 20000050 to 20000059
            // qualifies as a right arm; any other param leaves isAttachMonsterR false.
            if (null != rMonsterParam && 2000005 == (rMonsterParam.monsterId / 10))
            {
                // The cast expects the spawned character to be a Monster_2005. The arm then gets
                // the cap and both spawnable types, and the left arm below gets the same.
                rMonster = (Monster_2005)PopEnemy(rMonsterParam, StageObject.FindTransformInChildren(myTransform, "Arm_R_pos"));
				isAttachMonsterR = true;
                rMonster.SetPopEnemyMaxCount(popEnemyMaxCount);
                if (s1MonsterParam != null)
                {
                    rMonster.AddSpawnEnemyParam(s1MonsterParam);
                }
                if (s2MonsterParam != null)
                {
                    rMonster.AddSpawnEnemyParam(s2MonsterParam);
                }
            }
            if (null != lMonsterParam && 2000006 == (lMonsterParam.monsterId / 10))
            {
                lMonster = (Monster_2006)PopEnemy(lMonsterParam, StageObject.FindTransformInChildren(myTransform, "Arm_L_pos"));
				isAttachMonsterL = true;
                lMonster.SetPopEnemyMaxCount(popEnemyMaxCount);
                if (s1MonsterParam != null)
                {
                    lMonster.AddSpawnEnemyParam(s1MonsterParam);
                }
                if (s2MonsterParam != null)
                {
                    lMonster.AddSpawnEnemyParam(s2MonsterParam);
                }
            }
        }

        // isLostWeapon
        var csEnemyAIController = controller as EnemyAIController;
        if (null != csEnemyAIController && null != csEnemyAIController.aiRuntimeController)
        {
            // This can still be null if the AI runtime is not ready; the block in Update looks the
            // parameter up again.
            isLostWeaponParameter = csEnemyAIController.aiRuntimeController.controller.GetParameter("isLostWeapon") as AISystem.BoolParameter;
        }
    }

    /// <summary>
    /// Creates an enemy from a param combined with this boss's stage data and gives it this boss's
    /// group and item setup. It is parented to the given bone with zero local position and rotation
    /// and unit scale. Returns null when the param or the bone is missing.
    /// </summary>
    private Character PopEnemy(QuestGenerateModel.Stage.EnemyParam enemyParam, UnityEngine.Transform parentTransform)
    {
        if (enemyParam == null || null == parentTransform)
        {
            return null;
        }

        var stageParam = ((InGameManager.Enemy)baseData).data;

        InGameManager.Enemy enemy = new InGameManager.Enemy(enemyParam, stageParam);

        Character character = Singleton<CharacterManager>.I.PopEnemyMonsterCharacter(enemy, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);

        character.stageEnemyData = enemy;
        character.stageObjectType = StageObject.StageObjectType.Enemy;
        character.SetupSensorArea();
        character.SetupHpBar();
        character.GroupID = stageParam.group;
        character.SetupItems(enemyParam, stageParam);

        character.myTransform.parent = parentTransform;
        character.myTransform.localPosition = UnityEngine.Vector3.zero;
        character.myTransform.localRotation = UnityEngine.Quaternion.identity;
        character.myTransform.localScale = UnityEngine.Vector3.one;

        return character;
    }

    protected override void Update()
    {
        // After the base update, the hit cache is emptied so Restore only sees collisions recorded
        // during this frame.
        base.Update();
        //--- IuWFNgÎôóensXÜTX[Aj
        hitObjectCache.Clear();
        //--- _[WðTbVAybhýl
        damageProcessCount++;
        // The counter runs 1 to 5 without effect; on the sixth frame it resets, applies one queued
        // hit and drops the rest. With one core hit and two other hits queued, only the core hit
        // is applied.
        if (5 < damageProcessCount)
        {
            damageProcessCount = 0;
            if (0 < damageInfos.Count)
            {
                DamageInfo info = null;
                foreach (var o in damageInfos)
                {
                    if ("WeakPoint_Core" == o.hitObj.name)
                    {
                        info = o;
                        break;
                    }
                }
                // Without a core hit, the earliest queued hit is used.
                if (null == info) info = damageInfos[0];
                // Calls the base implementation directly, since this class's own DamageProcess
                // only queues.
                base.DamageProcess(info.hitObj, info.attacker, info.hit, info.status, info.damage);
                damageInfos.Clear();
            }
        }

		// Œð[
		var controller = this.controller as EnemyAIController;
		// Runs while the parameter has not been found; once found, it is reset to false and the
		// boss is put into hit mode and idle. If Start already found the parameter, this block
		// never runs.
		if(null != controller && null != controller.aiRuntimeController && null == isLostWeaponParameter)
		{
			isLostWeaponParameter = controller.aiRuntimeController.controller.GetParameter("isLostWeapon") as AISystem.BoolParameter;
            if(null != isLostWeaponParameter)
            {
                isLostWeaponParameter.Value = false;
            }
			SetHitMode(true);
			Idle();
		}

		// An attached right arm is only watched for death; otherwise the group is searched every
		// frame for the placed enemy whose stage data is rMonsterData.
		if(isAttachMonsterR)
		{
			if(null != rMonster && rMonster.IsDead())
			{
				rMonster = null;
			}
		}
		else
		{
			// Once found, the arm gets the cap and spawnable types and is moved under Arm_R_pos
			// with a zeroed local transform, as PopEnemy does for spawned arms.
			rMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => o.stageEnemyData == rMonsterData) as Monster_2005;
			if(null != rMonster)
			{
				isAttachMonsterR = true;
                rMonster.SetPopEnemyMaxCount(popEnemyMaxCount);
                if (s1MonsterData != null)
                {
                    rMonster.AddSpawnEnemyData(s1MonsterData);
                }
                if (s2MonsterData != null)
                {
                    rMonster.AddSpawnEnemyData(s2MonsterData);
                }
                rMonster.myTransform.parent = StageObject.FindTransformInChildren(myTransform, "Arm_R_pos");
				rMonster.myTransform.localPosition = UnityEngine.Vector3.zero;
				rMonster.myTransform.localRotation = UnityEngine.Quaternion.identity;
				rMonster.myTransform.localScale = UnityEngine.Vector3.one;
			}
		}
		// Same handling for the left arm, using lMonsterData and the Arm_L_pos bone.
		if(isAttachMonsterL)
		{
			if(null != lMonster && lMonster.IsDead())
			{
				lMonster = null;
			}
		}
		else
		{
			lMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => o.stageEnemyData == lMonsterData) as Monster_2006;
			if(null != lMonster)
			{
				isAttachMonsterL = true;
                lMonster.SetPopEnemyMaxCount(popEnemyMaxCount);
                if (s1MonsterData != null)
                {
                    lMonster.AddSpawnEnemyData(s1MonsterData);
                }
                if (s2MonsterData != null)
                {
                    lMonster.AddSpawnEnemyData(s2MonsterData);
                }
                lMonster.myTransform.parent = StageObject.FindTransformInChildren(myTransform, "Arm_L_pos");
				lMonster.myTransform.localPosition = UnityEngine.Vector3.zero;
				lMonster.myTransform.localRotation = UnityEngine.Quaternion.identity;
				lMonster.myTransform.localScale = UnityEngine.Vector3.one;
			}
		}
		// Œð[I¹¯
		if(null != isLostWeaponParameter
		   && null == rMonster && isAttachMonsterR && null == lMonster && isAttachMonsterL && !isLostWeaponParameter.Value)
		{
			// Set once both sides are attached and both references are null, meaning each arm died
			// or never existed.
			isLostWeaponParameter.Value = true;
		}
    }
    /// <summary>
    /// Zero walk and run speed keep the boss in place.
    /// </summary>
    public override float GetWalkSpeed()
    {
        return 0.0f;
    }

    public override float GetRunSpeed()
    {
        return 0.0f;
    }

    /// <summary>
    /// Status updates that arrive while an action state runs are dropped.
    /// </summary>
    public override void Status(StatusData status)
    {
        if (StateContext.CurrentState is CharacterStateAction)
        {
            return;
        }

        base.Status(status);
    }

    /// <summary>
    /// Queues the hit instead of applying it; Update applies at most one queued hit every six
    /// frames.
    /// </summary>
    protected override void DamageProcess(UnityEngine.GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage)
    {
        damageInfos.Add(new DamageInfo(hitObj, attacker, hit, status, damage));
    }

    /// <summary>
    /// An invincible core rejects hits by object name; other parts fall through to the base check.
    /// </summary>
    protected override bool IsDamageableState(UnityEngine.GameObject hitObj, AttackCollision ac)
    {
        if(isCoreInvincible && "WeakPoint_Core" == hitObj.name)
        {
            return false;
        }
        return base.IsDamageableState(hitObj, ac);
    }

    /// <summary>
    /// No weak points are offered while the core is invincible; otherwise the core list is
    /// returned, which may be null.
    /// </summary>
    public override System.Collections.Generic.List<ExtWeakPointInfo> GetExtWeakPointsTransform(StageObject attacker)
    {
		if(isCoreInvincible)
		{
			return null;
		}
        return m_WeakPoints;
    }

    /// <summary>
    /// Builds the damage data for a hit. Core hits use a fresh defence whose resistances come from
    /// the core monster's table entry; it keeps this boss's defencer and blocks criticals. Hits on
    /// other parts use this boss's defence and record the collision in the hit cache.
    /// </summary>
    protected override DamageData CreateDamageData(UnityEngine.GameObject hitObj, AttackCollision ac, bool isBackAttack)
    {
        if (ac != null)
        {
            Player player = ac.Attacker as Player;
            if (player != null)
            {
                // The OR keeps a back attack that the caller already flagged.
                isBackAttack |= BackAttack(player, ac.hit);
            }
        }

        StageObject.Defence defence = this.defence;

        // RAÌU¯¥ÉVA¶¬ûÉÖMVOKffBubN
        if ("WeakPoint_Core" == hitObj.name)
        {
            MonsterTable.Data commonData = null;
            // Placed core data wins over core params; with neither, core hits use this boss's own
            // defence.
            if (coreEnemyData != null)
            {
                commonData = MonsterTable.Datas[(int)coreEnemyData.param.monsterId];
            }
            else if (coreEnemyParam != null)
            {
                commonData = MonsterTable.Datas[(int)coreEnemyParam.monsterId];
            }

            if (null != commonData)
            {
                defence = new StageObject.Defence();

                defence.defencer = this.defence.defencer;
                defence.IsInvalidCritical = true;

                defence.AttributeBlock.FireBlock = commonData.fireBlock;    //»°Ï«
                defence.AttributeBlock.WaterBlock = commonData.waterBlock;   //õ°Ï«
                defence.AttributeBlock.ThunderBlock = commonData.thunderBlock; //°Ï«
                defence.AttributeBlock.DarkBlock = commonData.darkBlock;    //Åª°Ä³ó«
                defence.AttributeBlock.LightBlock = commonData.lightBlock;   //õÐ©³ó«
                defence.WeaponAttributeBlock.SlashBlock = commonData.slashBlock; //aÄ³ó«
                defence.WeaponAttributeBlock.BeatBlock = commonData.beatBlock;  //Å¨Ä³ó«
                defence.WeaponAttributeBlock.StabBlock = commonData.stabBlock;  //ËðÄ³ó«
                defence.WeaponAttributeBlock.MagicBlock = commonData.magicBlock; //¹]Ä³ó«
                defence.WeaponAttributeBlock.MonsterBlock = commonData.monsterBlock;    // ObX^[[gÄ³ó«

                defence.StatusAilmentsBlock.Copy(commonData);

                defence.StatusDebuffBlock.atkDown = commonData.atkDown;
                defence.StatusDebuffBlock.defDown = commonData.defDown;
                defence.StatusDebuffBlock.allElementDown = commonData.elementDown;
                defence.StatusDebuffBlock.sprDown = commonData.sprDown;
                defence.StatusDebuffBlock.allStatusDown = commonData.statusDown;
                defence.StatusDebuffBlock.paramDown = commonData.paramDown;
                defence.StatusDebuffBlock.weakBlockDown = commonData.weakDown;
            }
        }
        else
        {
            // IuWFNgÌÛ¶
            hitObjectCache.Add(ac);
        }

        DamageData damage = ac.CreateDamageData(defence, isBackAttack);
        damage.HitObjName = hitObj.name;
        return damage;
    }
    
    protected override bool CanKnockBack()
    {
        return false;
    }

    /// <summary>
    /// Kills each surviving arm before the base death handling runs.
    /// </summary>
    public override void OnCompleteDead()
    {
        // Öè
        if (null != lMonster)
        {
            lMonster.Death();
        }
        if (null != rMonster)
        {
            rMonster.Death();
        }

        base.OnCompleteDead();
    }

    /// <summary>
    /// Plays only the angry expression state with its motion; the faster turning from BaseAngry is
    /// not applied here.
    /// </summary>
    protected override void Angry(float time)
    {
		MonsterStateAngryExpression st = new MonsterStateAngryExpression(this);
		st.Setup(time, "act_12004011");
        StateContext.SetState(st);
	}

	/// <summary>
	/// Raises turning speed from 0.4 to 1.0, then runs the base anger handling.
	/// </summary>
	protected void BaseAngry(float time)
	{
		//--- X[hãº
		RotateSpeed = 1.0f;

		//--- {¶
		base.Angry(time);
	}

    /// <summary>
    /// Uses idle motion index 6 while angry and 0 otherwise.
    /// </summary>
    public override void PlayMotionIdle()
    {
        if (IsAngry)
        {
            currentAnimationName = GetMotionName(6);
            Motion.CrossFade(animation, currentAnimationName); //Ò@
        }
        else
        {
            currentAnimationName = GetMotionName(0);
            Motion.CrossFade(animation, currentAnimationName); //Ò@
        }
    }

    /// <summary>
    /// Uses damage motion index 7 while angry and 3 otherwise.
    /// </summary>
    public override void PlayMotionDamage()
    {
        if (IsAngry)
        {
            currentAnimationName = GetMotionName(7);
            Motion.CrossFade(animation, currentAnimationName); //í¬_[W
        }
        else
        {
            currentAnimationName = GetMotionName(3);
            Motion.CrossFade(animation, currentAnimationName); //í¬_[W
        }
    }

	public void SetCoreInvincible(bool isInvincible)
	{
		isCoreInvincible = isInvincible;
	}

	/// <summary>
	/// Every action end lifts core invincibility, so SetCoreInvincible(true) lasts at most until
	/// the current action finishes.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		SetCoreInvincible(false);
	}
    #endregion
}
