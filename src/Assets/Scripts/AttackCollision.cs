/*
 * Builds and drives the hit volume of one attack. The static CreateAttackBoxCollision and
 * CreateAttackCapsuleCollision overloads resolve an AttackTable hit entry, borrow a prefab through
 * CachedObjectManager and pick its physics layer from the attacker's layer and the hit's target.
 * They then call SetupAttacker before the SetCollisionData variants, because InitUpRate reads the
 * attacker and hit to copy a Player's current rates into the nested Attack snapshot. Update counts
 * attackingTime up and, once past lifeTime, runs onLifeTimeEnd and Release. CreateDamageData,
 * CreateStatusData and the heal and SP builders combine that snapshot, the hit data and the
 * attacker into result objects for a defender or target.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AttackCollision : CachedObject
{
    /// <summary>
    /// The values are distinct powers of two, and Release puts the field back to None.
    /// </summary>
    public enum Flag
    {
        None = 0,
        Blast = 1,
        Stun = 1 << 1,
        Poison = 1 << 2,
    }

    /// <summary>
    /// Result of GetEnemyAttackType; CreateDamageData marks a knock-down attack only for
    /// ForceDamageKnockDown.
    /// </summary>
    public enum EnemyAttackType
    {
        None = 0,
        ForceDamage,
        ForceDamageKnockDown,
    }

	/// <summary>
	/// Numbers captured from the attacker when collision data is set; CreateDamageData and
	/// CreateStatusData pass this object to DamageData.Setup and StatusData.Setup.
	/// </summary>
	public class Attack
	{
		public int AttackValue { get; set; }
		public int HitValue { get; set; }
		public int DefaultHitValue { get; set; }
		public int TeamId { get; set; }
		public int ChainDamageNum { get; set; }
		public int ChargeModeValue { get; set; }
		public bool IsChargeParamUpdateDone { get; set; }
		public float DamageUpRate { get; set; }
		public float SkillDamageUpRate { get; set; }
		public float ActionUpRate { get; set; }
		public float ActionUpRateToTheEnd { get; set; }
		public float SoulBoostDamageUpRate { get; set; }
		public float RejectBurstDamageUpRate { get; set; }
		public bool IsSurehit { get; set; }
		public bool IsHitRolling { get; set; }
		public bool IsFlying { get; set; }
		public bool IsIgnoreDamage { get; set; }
		public bool IsStatusOnly { get; set; }
		public bool IsBreakNoDamage { get; set; }  //!< 壊す物にダメージを与えないか
		public int UsedSpBySkill { get; set; }
		/// <summary>
		/// Both counts start at 1, and Init, every data setter and Release put them back to 1. Only
		/// SetSimultaneousAtkNumber and SetDivergenceNumber raise them, and CreateDamageData
		/// applies them only when they are above 1.
		/// </summary>
		public int SimultaneousAtkNum = 1;
		public int DivergenceNum = 1;

		public float GetActionUpRate()
		{
			// The status, heal and SP builders use this sum as their single action rate; for
			// example 0.2 plus 0.1 gives 0.3.
			return ActionUpRate + ActionUpRateToTheEnd;
		}

		public bool IsEnableChargeParamUp()
		{
			// Init sets ChargeModeValue to -1, which this test reads as off. The result is true
			// only when a value of 0 or more was copied in and the update flag is still false.
			return (ChargeModeValue > -1 && !IsChargeParamUpdateDone);
		}
	}

	/// <summary>
	/// A gate tested against a Character: an optional minimum advanced job level, then one
	/// comparison of an up-rate with conditionValue.
	/// </summary>
	public class ConditionParam
	{
		public enum CompareType
		{
			Equal = 0,
			GreaterEqual = 1,
			LessEqual = 2,
		}

		public enum ConditionType
		{
			None = 0,
			AtkUpRate = 1,
			DefUpRate = 2,
			HitUpRate = 3,
		};

		/// <summary>
		/// These are held as ints and cast to the enums; a number outside the enums falls through
		/// both switches, so the condition fails.
		/// </summary>
		public int conditionType;
		public float conditionValue;
		public int compareType;
		public int advancedLv;

		/// <summary>
		/// Returns false for a null character or a job level that is too low, and ConditionType
		/// None passes with no comparison. For example, conditionType 1, compareType 1 and
		/// conditionValue 0.5 pass when GetAttackUpRate() is 0.5 or more.
		/// </summary>
		public bool IsEnableCondition(Character chara)
		{
			if (chara == null) { return false; }
			// An advancedLv of 0 or less turns the level gate off; advancedLv 2 against job level
			// 1 fails.
			if (0 < advancedLv && chara.GetAdvancedJobLv() < advancedLv) { return false; }

			bool bIsFill = false;
			switch ((ConditionType)conditionType)
			{
				case ConditionType.AtkUpRate:
					bIsFill = CompareValue(chara.GetAttackUpRate());
					break;
				case ConditionType.DefUpRate:
					bIsFill = CompareValue(chara.GetDefenceUpRate());
					break;
				case ConditionType.HitUpRate:
					bIsFill = CompareValue(chara.GetHitUpRate());
					break;
				case ConditionType.None:
					bIsFill = true;
					break;
			}

			return bIsFill;
		}

		private bool CompareValue(float value)
		{
			bool bIsFill = false;

			switch ((CompareType)compareType)
			{
				case CompareType.Equal:
					// Equal compares the two floats exactly.
					bIsFill = (value == conditionValue);
					break;
				case CompareType.GreaterEqual:
					bIsFill = (value >= conditionValue);
					break;
				case CompareType.LessEqual:
					bIsFill = (value <= conditionValue);
					break;
			}

			return bIsFill;
		}

		/// <summary>
		/// Truncates conditionValue toward zero before comparing: 2.9 becomes 2, so a value of 2
		/// passes Equal and 3 passes GreaterEqual.
		/// </summary>
		private bool CompareValue(int value)
		{
			bool bIsFill = false;

			switch ((CompareType)compareType)
			{
				case CompareType.Equal:
					bIsFill = (value == (int)conditionValue);
					break;
				case CompareType.GreaterEqual:
					bIsFill = (value >= (int)conditionValue);
					break;
				case CompareType.LessEqual:
					bIsFill = (value <= (int)conditionValue);
					break;
			}

			return bIsFill;
		}
	}

    public Flag flag;
	public Attack attack = new Attack();
    /// <summary>
    /// Update expires the collision only while this is above -1. The index-based box creators
    /// default their time argument to -1, so such collisions never expire by time.
    /// </summary>
    public float lifeTime;
    /// <summary>
    /// When false, only the callback runs. Because attackingTime stays past lifeTime, the callback
    /// then runs again on every later Update.
    /// </summary>
    public bool isLifeTimeEndDestroy = true;
    /// <summary>
    /// Stays -1 when unset. It is the key for ActionSkillTable lookups and is passed into the
    /// damage, status and heal data.
    /// </summary>
    public int skillId = -1;

    /// <summary>
    /// Init looks these up on the same object, and each setter skips any collider the prefab lacks.
    /// </summary>
    BoxCollider boxCollider;
    CapsuleCollider capsuleCollider;
    public SphereCollider sphereCollider;

	/// <summary>
	/// Seconds accumulated from TimeManager.DeltaTime3D; Release sets it back to 0.
	/// </summary>
	public float attackingTime { get; set; }
	public StageObject Attacker { get { return attacker; } }  //!< 攻撃者
    protected StageObject attacker;
    public System.Action onLifeTimeEnd;

    /// <summary>
    /// When true and an attacker is set, GetAttackerPosition uses the attacker's center instead of
    /// the collider's position.
    /// </summary>
    public bool isBurstCenterAttacker = true;  //!< 爆発誘引の中心が攻撃者かどうか
    //! 距離減衰を適用させるかどうか
    public bool isDistanceAttenator = true;
    public bool isStatusKnockBack = true;  //!< 状態異常の吹き飛ばしがあるかどうか
	public bool FromIgnorableFieldBullet = false;//!< フィールド上に発生するバレットによるダメージかどうか

    public int BoundNum = -1;  //!< 跳弾回数

    /// <summary>
    /// CreateHitObject sets this and Release clears it. InitUpRate, the count setters,
    /// CreateStatusData and the heal builders read it.
    /// </summary>
    public AttackTable.HitData hit;

    public bool isForcedCutSpAdd;
    public BulletController bulletComponent;
    public ConditionParam conditionParam;
    public bool isDrawGizmo;
    public int HitEffectId = -1;

    /// <summary>
    /// Counts the DamageData built so far. Each one is stamped with the count before it is raised,
    /// so the first gets 0.
    /// </summary>
    public int HitNum { get; set; }

    /// <summary>
    /// Resets the Attack snapshot fields, zeroes HitNum and fetches the colliders.
    /// </summary>
    public override void Init()
    {
        base.Init();

        attack.IsFlying = false;
        attack.TeamId = -1;
        attack.IsSurehit = false;
        attack.ChainDamageNum = 0;
        attack.ChargeModeValue = -1;
        attack.DamageUpRate = 0.0f;
		attack.SkillDamageUpRate = 0.0f;
        attack.ActionUpRate = 0.0f;
        attack.ActionUpRateToTheEnd = 0.0f;
        attack.SoulBoostDamageUpRate = 0.0f;
        attack.RejectBurstDamageUpRate = 0.0f;
        attack.DefaultHitValue = 0;
        attack.IsIgnoreDamage = false;
        attack.IsStatusOnly = false;
        attack.UsedSpBySkill = 0;
        attack.IsHitRolling = false;
        FromIgnorableFieldBullet = false;

        // Each collider is fetched only while its field is still null, so an object initialised
        // again keeps its first lookup.
        if (boxCollider == null)
        {
            boxCollider = (BoxCollider)gameObject.GetComponent(typeof(BoxCollider));
        }
        if (capsuleCollider == null)
        {
            capsuleCollider = (CapsuleCollider)gameObject.GetComponent(typeof(CapsuleCollider));
        }
        if (sphereCollider == null)
        {
            sphereCollider = (SphereCollider)gameObject.GetComponent(typeof(SphereCollider));
        }

        HitNum = 0;
        isForcedCutSpAdd = false;

        attack.DivergenceNum = 1;
        attack.SimultaneousAtkNum = 1;
    }

    /// <summary>
    /// TeamId follows the attacker; with a null attacker it keeps its earlier value, which is -1
    /// after Init.
    /// </summary>
    public void SetupAttacker(StageObject attacker)
    {
        this.attacker = attacker;

        if (attacker != null)
        {
            attack.TeamId = attacker.TeamID;
        }
    }

    private void Update()
    {
        // The test runs before time is added, so expiry lags one frame. With lifeTime 0.5 and 0.2
        // s frames, the test sees 0, 0.2 and 0.4, then fires on the fourth Update at 0.6; lifeTime
        // 0 fires on the second Update.
        if (-1 < lifeTime && lifeTime < attackingTime)
        {
            OnLifeTimeEnd();
        }

        attackingTime += Singleton<TimeManager>.I.DeltaTime3D;
    }

    private void OnLifeTimeEnd()
    {
        // Runs before Release because Release clears onLifeTimeEnd and attacker.
        if (null != onLifeTimeEnd)
        {
            onLifeTimeEnd();
        }

        if (isLifeTimeEndDestroy)
        {
            Release();
        }
    }

    /// <summary>
    /// Attack values and counts are set first, then InitUpRate, which needs attacker and hit
    /// already assigned.
    /// </summary>
    public void SetCollisionData(float lifeTime, Vector3 center, Vector3 size, int attackValue, int hitValue)
    {
        this.lifeTime = lifeTime;

        if (boxCollider != null)
        {
            boxCollider.center = center;
            boxCollider.size = size;
        }

        attack.DivergenceNum = 1; // 分身の数(基本値は１、分身スキルからセットされる)
        attack.SimultaneousAtkNum = 1; // 同時攻撃の攻撃回数(基本値は１、同時攻撃スキルからセットされる)

        attack.AttackValue = attackValue;
        attack.HitValue = hitValue;
        InitUpRate();
    }

    public void SetCollisionData(float lifeTime, Vector3 center, float radius, int attackValue, int hitValue)
    {
        this.lifeTime = lifeTime;

        if (sphereCollider != null)
        {
            sphereCollider.center = center;
            sphereCollider.radius = radius;
        }

        // A box collider on the same object is sized to the sphere's bounding cube: radius 0.5
        // gives 1 x 1 x 1.
        if (boxCollider != null)
        {
            boxCollider.center = center;
            boxCollider.size = new Vector3(radius * 2, radius * 2, radius * 2);
        }

        attack.AttackValue = attackValue;
        attack.HitValue = hitValue;
        attack.DivergenceNum = 1; // 分身の数(基本値は１、分身スキルからセットされる)
        attack.SimultaneousAtkNum = 1; // 同時攻撃の攻撃回数(基本値は１、同時攻撃スキルからセットされる)
        InitUpRate();
    }

    public void SetCapsuleCollisionData(float lifeTime, Vector3 center, float radius, float height, int attackValue, int hitValue)
    {
        this.lifeTime = lifeTime;

        if (capsuleCollider != null)
        {
            capsuleCollider.center = center;
            capsuleCollider.radius = radius;
			capsuleCollider.height = height;
        }

        attack.AttackValue = attackValue;
        attack.HitValue = hitValue;
        attack.DivergenceNum = 1; // 分身の数(基本値は１、分身スキルからセットされる)
        attack.SimultaneousAtkNum = 1; // 同時攻撃の攻撃回数(基本値は１、同時攻撃スキルからセットされる)
        InitUpRate();
    }

	/// <summary>
	/// Leaves every collider untouched; only the lifetime, values and rates change.
	/// </summary>
	public void SetCollisionData(float lifeTime, int attackValue, int hitValue)
	{
		this.lifeTime = lifeTime;
		attack.AttackValue = attackValue;
		attack.HitValue = hitValue;
        attack.DivergenceNum = 1; // 分身の数(基本値は１、分身スキルからセットされる)
        attack.SimultaneousAtkNum = 1; // 同時攻撃の攻撃回数(基本値は１、同時攻撃スキルからセットされる)
        InitUpRate();
	}

    /// <summary>
    /// Zeroes the rate fields, then copies the player's current rates into attack, but only for a
    /// Player attacker while InGameManager is valid; other attackers keep zeros. The copies are
    /// values, so later changes on the player reach this collision only if InitUpRate runs again.
    /// </summary>
    private void InitUpRate()
    {
        attack.DamageUpRate = 0;
		attack.SkillDamageUpRate = 0.0f;
		attack.ActionUpRate = 0.0f;
        attack.ActionUpRateToTheEnd = 0.0f;
        attack.ChainDamageNum = 0;
        attack.SoulBoostDamageUpRate = 0.0f;
        attack.RejectBurstDamageUpRate = 0.0f;

        Player player = attacker as Player;
        if (player == null) { return; }

        if (Singleton<InGameManager>.IsValid())
        {
            // Called before any rate below is read.
            player.OnCreateAttackCollision(hit);

            InGameLeaderSkill leaderSkill = player.GetValidLeaderSkill();
            if (leaderSkill != null)
            {
                // GetDamageUpRate plus the AttackUp bonus from GetTargetEventTypeParamUp for this
                // player's weapon type, tribe types and event type.
                attack.DamageUpRate = leaderSkill.GetDamageUpRate(player);
                attack.DamageUpRate += leaderSkill.GetTargetEventTypeParamUp(Refer.LeaderSkillCategory.AttackUp, player.EquipWeapon.type, player.unit.Card.TribeTypes, player.unit.Card.eventType);
            }

            if (hit != null)
            {
                // With hit null, only the chain bonus below can be added, so SkillDamageUpRate may
                // stay 0.
                attack.SkillDamageUpRate = player.GetSkillAtkUpTimesRate(hit);
            }

            if (null != player.GetSkillAtkChainDamageUp)
            {
                attack.SkillDamageUpRate += player.GetSkillAtkChainDamageUp.GetNormalDamageUpRate();
            }

            attack.ActionUpRate = player.ActionUpRate;
            attack.ActionUpRateToTheEnd = player.ActionUpRateToTheEnd;
            attack.ChainDamageNum = player.ChainCount;
            attack.ChargeModeValue = player.ActionChargeMode;
            attack.IsChargeParamUpdateDone = player.IschargeParamUpByUpdate;
            attack.SoulBoostDamageUpRate = player.GetSoulBoostDamageRate(hit);
            attack.RejectBurstDamageUpRate = player.GetRejectBurstDamageRate();
            attack.UsedSpBySkill = player.UsedSpBySkill;
        }
    }

    void OnDrawGizmos()
    {
        if (isDrawGizmo)
        {
            Gizmos.color = Color.red;
            // The cube is sized by localScale, which the box creators set to the requested size.
            Gizmos.DrawWireCube(transform.position, transform.localScale);
        }
    }

    public void SetDivergenceNumber(int divNum)
    {
        // Ignores counts below 1, a missing hit and any hit effect other than Divergence; for
        // example, 3 with a Divergence hit sets the count to 3.
        if (divNum < 1) { return; }

        if (hit == null) { return; }
        if (hit.effect != (int)Refer.Status.Divergence) { return; }

        attack.DivergenceNum = divNum;
    }

    public void SetSimultaneousAtkNumber(int SimNum)
    {
        // Same guards as SetDivergenceNumber, but checking for the SimultaneousAtkDamage effect.
        if (SimNum < 1) { return; }

        if (hit == null) { return; }
        if (hit.effect != (int)Refer.Status.SimultaneousAtkDamage) { return; }

        attack.SimultaneousAtkNum = SimNum;
    }

	/// <summary>
	/// Each call makes one DamageData and raises HitNum, so one collision yields a growing hit
	/// index across defenders.
	/// </summary>
	public DamageData CreateDamageData(StageObject.Defence defence, bool isBackAttack = false)
	{
        DamageFontBase.ColorType colorType = DamageFontBase.ColorType.ToUser;
        // The colour stays ToUser unless InGameManager exists and reports the defencer as an
        // enemy.
        if (Singleton<InGameManager>.IsValid() &&
            Singleton<InGameManager>.I.IsEnemy(defence.defencer))
        {
            colorType = DamageFontBase.ColorType.ToEnemy;
        }

        DamageData damageData = new DamageData();
        damageData.Setup(attack, attacker, skillId, defence, hit, isBackAttack, false, isForcedCutSpAdd, colorType, isDistanceAttenator);
        damageData.bulletComponent = this.bulletComponent;

        damageData.HitNum = HitNum;
        ++HitNum;

        // Attackers on an advanced job never get these multipliers, even when the counts are above
        // 1.
        if (false == damageData.IsAttackerAdvancedJob())
        {
            if (1 < attack.DivergenceNum)
            {
                damageData.ApplyDivergenceDamage(attack.DivergenceNum);
            }

            if (1 < attack.SimultaneousAtkNum)
            {
                damageData.ApplySimultaneousAtkDamage(attack.SimultaneousAtkNum, hit);
            }
        }

        // Distance runs from GetAttackerPosition to the defencer's transform; with no defencer it
        // is 0 and attenuation is off.
        damageData.AttackerPosition = GetAttackerPosition();
		if (null != defence.defencer)
		{
			damageData.Distance = Vector3.Distance(damageData.AttackerPosition, defence.defencer.myTransform.position);
            damageData.IsDistanceAttenator = this.isDistanceAttenator;
		}
		else
		{
			damageData.Distance = 0f;
            damageData.IsDistanceAttenator = false;

		}
        damageData.IsForceDamageEnemyKnockDownAttack = GetEnemyAttackType() == EnemyAttackType.ForceDamageKnockDown;
        if (null != this.hit)
        {
            damageData.AttackHitType = this.hit.type;
        }

		return damageData;
	}

	public StatusData CreateStatusData(StageObject.Defence defence)
	{
		StatusData statusData = new StatusData();
		statusData.AttackerPosition = this.GetAttackerPosition();
		statusData.Attacker = attacker;
        statusData.SkillId = skillId;

        if(null != attack)
        {
            statusData.ActionUpRate = this.attack.GetActionUpRate();
            statusData.IsIgnoreDamage = this.attack.IsIgnoreDamage;
            statusData.IsStatusOnly = this.attack.IsStatusOnly;
			statusData.IsBreakNoDamage = this.attack.IsBreakNoDamage;
		}

        statusData.IsStatusKnockBack = this.isStatusKnockBack;

        AttackTable.HitData statusHit = hit;

        // A stat of 999 swaps the hit entry for the one GetWeakAbnormalStateHitData picks from the
        // defender's ailment block and character. A stat of 9999 swaps it for the one
        // GetWeakDebuffStateHitData picks from the debuff block. Any other stat uses hit as it is.
        if(999 == hit.stat)
        {
			var ailmentsBlock = defence.StatusAilmentsBlock;
			var character = defence.defencer as Character;
			statusHit = StatusAilments.GetWeakAbnormalStateHitData(hit, ailmentsBlock, character);
		}
		else if(9999 == hit.stat)
		{
			var debuffBlock = defence.StatusDebuffBlock;
			statusHit = StatusAilments.GetWeakDebuffStateHitData(hit, debuffBlock);
		}

		statusData.Setup(attack, statusHit);

		return statusData;
	}

    /// <summary>
    /// Overload chain: this one takes type, offset, size, parent and time from an ActionObject.Hit.
    /// The string overload turns the id into an index with GetHitId, and the index overload fetches
    /// the HitData.
    /// </summary>
    public static AttackCollision CreateAttackBoxCollision(StageObject attacker, AttackTable.Data attack, ActionObject.Hit hit)
    {
        return CreateAttackBoxCollision(attacker, attack, hit.type, hit.offset, hit.size, hit.parent, hit.time);
    }

    public static AttackCollision CreateAttackBoxCollision(StageObject attacker, AttackTable.Data attack, string hitId, Vector3 center, Vector3 size, string parent, float time)
    {
        return CreateAttackBoxCollision(attacker, attacker.gameObject, attack, GetHitId(attack, hitId), center, size, parent, time);
    }

    // 先頭の当たり判定で生成
    public static AttackCollision CreateAttackBoxCollision(StageObject attacker, GameObject attackerObj, AttackTable.Data attack)
    {
        // Uses index 0 with center zero and size one.
        return CreateAttackBoxCollision(attacker, attackerObj, attack, 0);
    }

    public static AttackCollision CreateAttackBoxCollision(StageObject attacker, GameObject attackerObj, AttackTable.Data attack, int hitId)
    {
        return CreateAttackBoxCollision(attacker, attackerObj, attack, hitId, Vector3.zero, Vector3.one);
    }

    public static AttackCollision CreateAttackBoxCollision(StageObject attacker, GameObject attackerObj, AttackTable.Data attack, int hitId, Vector3 center, Vector3 size, string parent = "", float time = -1f)
    {
        // A negative or too large index returns null; the -1 that GetHitId returns for an unusable
        // string also ends here.
        if(hitId < 0 || (attack != null && attack.hitDatas != null && attack.hitDatas.Count <= hitId))
        {
            return null;
        }

        AttackTable.HitData hitData = attack.hitDatas[hitId];
        if(hitData == null)
        {
            return null;
        }

        return CreateAttackBoxCollision(attacker, attackerObj, hitData, center, size, parent, time);
    }

    /// <summary>
    /// Borrows and layers the object with hit set, attaches the attacker, fills values for
    /// Character attackers, reparents, then places it. Non-Character attackers get no
    /// SetCollisionData call, so their lifeTime and values stay as they were.
    /// </summary>
    public static AttackCollision CreateAttackBoxCollision(StageObject attacker, GameObject attackerObj, AttackTable.HitData hit, Vector3 center, Vector3 size, string parent = "", float time = -1f)
    {
        if (hit == null)
        {
            return null;
        }

        AttackCollision attackCollision = CreateHitObject(attackerObj, hit);

        attackCollision.SetupAttacker(attacker);
        Character chara = attacker as Character;
        if (chara != null)
        {
            // The collider stays a unit box at the origin; the requested size goes to localScale
            // below.
            attackCollision.SetCollisionData(time, Vector3.zero, Vector3.one, chara.GetAttackValue(attackCollision.hit), chara.Hit);
        }

        if (!string.IsNullOrEmpty(parent))
        {
            // If the named transform is not found, the object stays under attackerObj, where
            // CreateHitObject put it.
            Transform attachTransform = attacker.SearchTransform(parent, false);
            if (attachTransform != null)
            {
                attackCollision.transform.parent = attachTransform;
            }
        }

        // Applied after reparenting, so center and size are local to the final parent.
        attackCollision.transform.localPosition = center;
        attackCollision.transform.localRotation = Quaternion.identity;
        attackCollision.transform.localScale = size;

        return attackCollision;
    }

    public static AttackCollision CreateAttackCapsuleCollision(StageObject attacker, AttackTable.Data attack, string hitId, Vector3 center, float radius, float height, string parent, float time)
    {
        return CreateAttackCapsuleCollision(attacker, attacker.gameObject, attack, GetHitId(attack, hitId), center, radius, height, parent, time);
    }

    public static AttackCollision CreateAttackCapsuleCollision(StageObject attacker, GameObject attackerObj, AttackTable.Data attack, int hitId, Vector3 center, float radius, float height, string parent, float time)
    {
        if(hitId < 0 || (attack != null && attack.hitDatas != null && attack.hitDatas.Count <= hitId))
        {
            return null;
        }

        AttackTable.HitData hitData = attack.hitDatas[hitId];
        if(hitData == null)
        {
            return null;
        }

        return CreateAttackCapsuleCollision(attacker, attackerObj, hitData, center, radius, height, parent, time);
    }

	public static AttackCollision CreateAttackCapsuleCollision(StageObject attacker, GameObject attackerObj, AttackTable.HitData hit, Vector3 center, float radius, float height, string parent, float time)
	{
        if (hit == null)
        {
            return null;
        }

        // Radius and height go into the capsule collider, so scale is kept at one below.
        AttackCollision attackCollision = CreateHitObject(attackerObj, hit, isCapsule: true);

        attackCollision.SetupAttacker(attacker);
        Character chara = attacker as Character;
        if (chara != null)
        {
            attackCollision.SetCapsuleCollisionData(time, Vector3.zero, radius, height, chara.GetAttackValue(attackCollision.hit), chara.Hit);
        }

        if (!string.IsNullOrEmpty(parent))
        {
            Transform attachTransform = attacker.SearchTransform(parent, false);
            if (attachTransform != null)
            {
                attackCollision.transform.parent = attachTransform;
            }
        }

        attackCollision.transform.localPosition = center;
        attackCollision.transform.localRotation = Quaternion.identity;
        attackCollision.transform.localScale = Vector3.one;

        return attackCollision;
	}

    /// <summary>
    /// Example with three hit entries: "2" gives 2, while "3", "-1" and "abc" give -1. A null
    /// attack also gives -1.
    /// </summary>
    static int GetHitId(AttackTable.Data attack, string hitId)
    {
        if (attack != null)
        {
            int id = -1;
            if (int.TryParse(hitId, out id))
            {
                if (0 <= id && id < attack.hitDatas.Count)
                {
                    return id;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Borrows the hit prefab, parents it at the attacker's origin, enables its collider, picks a
    /// layer and stores hitData on its AttackCollision.
    /// </summary>
    static AttackCollision CreateHitObject(GameObject attackerObj, AttackTable.HitData hitData, bool isCapsule = false)
    {
        GameObject hitObj;

        if (isCapsule)
        {
            hitObj = (Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Character/Prefabs/CharacterHitCapsule") as GameObject) as CachedObject).gameObject;
        }
        else
        {
            hitObj = (Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Character/Prefabs/CharacterHit") as GameObject) as CachedObject).gameObject;
        }
        hitObj.transform.parent = attackerObj.transform;
        hitObj.transform.localPosition = Vector3.zero;
        hitObj.transform.localRotation = Quaternion.identity;
        hitObj.collider.enabled = true;

        bool isCreateStage = false;
        bool isCreateMonsterAction = false;
        // Player or Friend attackers, and a non-enemy Character on CharacterIgnore, set
        // isCreateStage for Myself targets and isCreateMonsterAction otherwise. Monster attackers
        // do the reverse.
        if (attackerObj != null && hitData != null)
        {
            if (attackerObj.layer == LayerMask.NameToLayer("Player") || attackerObj.layer == LayerMask.NameToLayer("Friend"))
            {
                if (hitData.target == (int)Refer.AttackTarget.Myself)
                {
                    isCreateStage = true;
                }
                else
                {
                    isCreateMonsterAction = true;
                }
            }
            else if (attackerObj.layer == LayerMask.NameToLayer("Monster"))
            {
                if (hitData.target == (int)Refer.AttackTarget.Myself)
                {
                    isCreateMonsterAction = true;
                }
                else
                {
                    isCreateStage = true;
                }
            }
            else if (attackerObj.layer == LayerMask.NameToLayer("CharacterIgnore"))
            {
                var character = attackerObj.GetComponent<Character>();
                if (character != null && !character.IsEnemy())
                {
                    if (hitData.target == (int)Refer.AttackTarget.Myself)
                    {
                        isCreateStage = true;
                    }
                    else
                    {
                        isCreateMonsterAction = true;
                    }
                }
            }
        }

        // isCreateStage alone gives MonsterAction, isCreateMonsterAction alone gives PlayerAction,
        // and neither gives StageAction; for example, a Monster hitting others lands on
        // MonsterAction.
        if (isCreateStage && isCreateMonsterAction != false)
        {
            hitObj.layer = LayerMask.NameToLayer("StageAction");
        }
        else if(isCreateStage)
        {
            hitObj.layer = LayerMask.NameToLayer("MonsterAction");
        }
        else if(isCreateMonsterAction)
        {
            hitObj.layer = LayerMask.NameToLayer("PlayerAction");
        }
        else
        {
            hitObj.layer = LayerMask.NameToLayer("StageAction");
        }

        // The prefab must carry an AttackCollision. hit is set here so callers can read it right
        // away.
        AttackCollision attackCollision = hitObj.GetComponent<AttackCollision>();
        attackCollision.hit = hitData;

        return attackCollision;
    }

    /// <summary>
    /// Returns the collider position by default, the attacker's center when isBurstCenterAttacker
    /// is true and attacker is set, and zero when neither applies.
    /// </summary>
    public Vector3 GetAttackerPosition()
	{
		Vector3 position = Vector3.zero;
		if (null != this.collider)
		{
			position = this.collider.transform.position;
		}

		if (this.isBurstCenterAttacker && null != attacker)
		{
			position = attacker.GetCenterPosition();
		}

		return position;
	}

    /// <summary>
    /// Puts the fields back to their defaults and the transform at its local origin before
    /// base.Release.
    /// </summary>
    public override void Release()
    {
        attacker = null;
        skillId = -1;
        isLifeTimeEndDestroy = true;
        onLifeTimeEnd = null;
        flag = Flag.None;
        attack.AttackValue = 0;
        attack.HitValue = 0;
		attack.SkillDamageUpRate = 0.0f;
		attack.DamageUpRate = 0.0f;
		attack.ActionUpRate = 0.0f;
        attack.ActionUpRateToTheEnd = 0.0f;
        attack.ChainDamageNum = 0;
        attack.SoulBoostDamageUpRate = 0.0f;
        attack.RejectBurstDamageUpRate = 0.0f;
        hit = null;

        attackingTime = 0;

        attack.DivergenceNum = 1;
        attack.SimultaneousAtkNum = 1;

        isForcedCutSpAdd = false;

        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        isStatusKnockBack = true;

        bulletComponent = null;

        conditionParam = null;

		base.Release();
	}

	public HealData CreateHealData(bool isDrawFont, StageObject target)
	{
		// The action rate is applied unless the hit is a heal status with num0 3 and skillId is
		// not an action skill; in that case 0 is passed and isActionSkill is false. HealOverFlow
		// hits pass true as the last argument.
		bool isActionSkill = true;
		Refer.Status hitType = (Refer.Status)hit.effect;
		if(InGameUtility.IsHealStatus(hitType) && 3 == hit.num0)
		{
			isActionSkill = InGameUtility.IsActionSkill(skillId);
		}

		return attacker.CreateHealData(hit, !isActionSkill ? 0 : (null != attack ? attack.GetActionUpRate() : 0.0f), isDrawFont, skillId, target, isActionSkill, Refer.Status.HealOverFlow == hitType);
	}

    public SpHealData CreateSpHealData(bool isDrawFont)
    {
		// Same rule as CreateHealData, applied to SpHeal hits.
		bool isActionSkill = true;
		if((int)Refer.Status.SpHeal == hit.effect && 3 == hit.num0)
		{
			isActionSkill = InGameUtility.IsActionSkill(skillId);
		}

		return attacker.CreateSpHealData(hit, !isActionSkill ? 0 : (null != attack ? attack.GetActionUpRate() : 0.0f), isDrawFont, this.Attacker, skillId, isActionSkill);
    }

	public SpDamageData CreateSpDamageData(bool isDrawFont)
	{
		// Always uses the action rate with no skill check, and passes the attacker position.
		return attacker.CreateSpDamageData(this.hit, null != attack ? attack.GetActionUpRate() : 0.0f, isDrawFont, this.GetAttackerPosition());
	}

    public BurstGaugeHealData CreateBurstGaugeHealData()
    {
        // Same rule as CreateHealData, applied to BurstGaugeHeal hits.
        bool isActionSkill = true;
        if ((int)Refer.Status.BurstGaugeHeal == hit.effect && 3 == hit.num0)
		{
			isActionSkill = InGameUtility.IsActionSkill(skillId);
		}

        return attacker.CreateBurstGaugeHealData(hit, !isActionSkill ? 0 : (null != attack ? attack.GetActionUpRate() : 0.0f), this.Attacker, skillId, isActionSkill);
    }

    public EnemyAttackType GetEnemyAttackType()
    {
        // Non-Monster attackers return None. A skillId missing from ActionSkillTable counts as
        // NearAttack.
        bool isForceMode = false;
        Refer.ActionSkillCategory category = Refer.ActionSkillCategory.NearAttack;

        Monster monster = this.Attacker as Monster;
        if (null != monster)
        {
            if (monster.IsForceAttackMode)
            {
                isForceMode = true;
            }
        }
        else
        {
            return EnemyAttackType.None;
        }

		if (ActionSkillTable.Datas.ContainsKey(skillId))
		{
			ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
			if (skillData != null)
			{
				category = skillData.category;
			}
		}

		// The checks run in order. AlwaysHitAttack and AlwaysHitKnockDownAttack win in any mode.
		// In force mode, AlwaysHitKnockDownAttackOnMode gives knock-down and any other category
		// gives ForceDamage.
		if(Refer.ActionSkillCategory.AlwaysHitAttack == category)
		{
			return EnemyAttackType.ForceDamage;
		}
		else if(Refer.ActionSkillCategory.AlwaysHitKnockDownAttack == category)
		{
			return EnemyAttackType.ForceDamageKnockDown;
		}
		else if(isForceMode && category == Refer.ActionSkillCategory.AlwaysHitKnockDownAttackOnMode)
		{
			return EnemyAttackType.ForceDamageKnockDown;
		}
		else if(isForceMode)
		{
			return EnemyAttackType.ForceDamage;
		}

		return EnemyAttackType.None;
	}

    public bool IsHitRolling()
    {
        ActionSkillTable.Data skillData;
        // Returns false for a skillId missing from the table or one whose data is null.
        if (ActionSkillTable.Datas.TryGetValue(this.skillId, out skillData))
        {
            if (null != skillData)
            {
                return skillData.isHitRolling;
            }
        }

        return false;
    }

    //! ギミックの攻撃で、ギミックの攻撃バフを無効化するかどうか
    public bool IsIgnoreInvincibleActionGimmick()
    {
        PlacementObject gimmick = this.Attacker as PlacementObject;
        if (null != gimmick && gimmick.IsIgnoreInvincibleAction)
        {
            return true;
        }
        return false;
    }

    public bool IsPlayerSkill()
    {
        // True only for a Player attacker whose IsActionSkill accepts skillId.
        Player skillUser = this.Attacker as Player;
        if (skillUser != null && skillUser.IsActionSkill(skillId))
        {
            return true;
        }
        return false;
    }
}
