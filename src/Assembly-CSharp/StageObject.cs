/*
 * A MonoBehaviour base for stage actors. It keeps HP, max HP and team in a quest record, turns
 * incoming hits into HP loss and death, heals, drops loot, fires projectiles and relays damage
 * between co-op peers. A hit enters through Damage, which may send a damage packet, and is
 * evaluated locally only on an original or standalone copy. EvaluateDamageData then runs
 * CalculateDamage and CalculateElementDamage, the DamageData's final step and ClampDamageData, and
 * ReceiveDamage plays effects, lowers HP through DecreaseHpAndShowHpBar and updates SP. UpdateDie
 * runs after each such hit and every frame from Update, and it calls Death, which drops the items
 * queued earlier by SetupItems. Awake must run first because it sets myTransform, which position,
 * shooting and search helpers read; the HP bar helpers do nothing until SetupHpBar has borrowed a
 * bar.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[ExecuteInEditMode]
public partial class StageObject : MonoBehaviour
{
	/// <summary>
	/// Fall-death height returned by the default FallDeathLIMIT; an object whose y drops below -10
	/// while Hp is above 0 counts as fallen in IsFallDeath.
	/// </summary>
	public const float LOWER_LIMIT = -10f;

	/// <summary>
	/// Every instance starts as STANDALONE, so IsStandalone is true and Damage evaluates hits
	/// locally until CoopMode is given another mode.
	/// </summary>
	public StageObject()
	{
		coopMode=StageObject.CoopModeType.STANDALONE;
	}

	[SerializeField]
	IStateContext stateContext;

	/// <summary>
	/// Drives per-frame behavior: Update returns early while this or its CurrentState is null, so
	/// an object without a state context never runs the fall or death checks.
	/// </summary>
	public IStateContext StateContext
	{
		get 
		{
			return this.stateContext;
		}
		set
		{
			this.stateContext = value;
		}
	}

	public bool IsBreakable = false;
	[SerializeField]
	bool isTargetable;
	public StageObjectType stageObjectType = StageObjectType.None;

	protected List<Renderer> toonRenderers = new List<Renderer>();
	PacketReceiver packetReceiver;
	CoopEventDispatcher coopEventDispatcher;

	/// <summary>
	/// Default defence: the base GetDefence returns it for CreateDamageData, and
	/// TryCalcSelfDamageValue passes it directly; Awake resets its critical and ailment flags each
	/// time the object wakes.
	/// </summary>
	public Defence defence = new Defence();
	public int TotalAttackHitCount = 0;
	bool isUsing;
	Character summonsOwner = null;
	public Character FriendshipOwner = null;
	public int FriendshipBulletCount = 0;
	public bool IsHpRateDamageHit;

	StageObject scapegoatObject;

	/// <summary>
	/// Quest record behind Hp, MaxHp and TeamID. When it or its questData is null, Hp and MaxHp
	/// read as int.MaxValue, TeamID reads -1 and all three setters silently do nothing, so such an
	/// object cannot reach zero HP through these properties.
	/// </summary>
	public InGameManager.Data baseData;

	/// <summary>
	/// UI bar borrowed from the object cache in SetupHpBar and handed back in ReleaseHpBar; each
	/// bar helper checks it for null first, so they do nothing before setup or after release.
	/// </summary>
	protected UI_Life hpBar = null;
	protected GameObject hpBarParentPanel = null;
	protected UI_Name nameOverhead = null;
	public Action OnDestroyAction;

	/// <summary>
	/// Stat values kept as XorInt and cast to int when read through AttackValue, Hit and Agi.
	/// </summary>
	[SerializeField]
	private XorInt attackValue = 0;
	[SerializeField]
	private XorInt hit = 0;
	[SerializeField]
	private XorInt agi = 0;

	/// <summary>
	/// Public field behind TargetObject; writing the field directly skips the OnPostSetTargetObject
	/// call that the property setter makes.
	/// </summary>
	public StageObject targetObject = null;
	/// <summary>
	/// When true, the direction overload of Shoot takes its base rotation from the launch transform
	/// it was given instead of from myTransform; set through SetInfluencedShootNode.
	/// </summary>
	protected bool m_isInfluencedShootNode = false;

	/// <summary>
	/// Both flags must be true for IsManualDirection, which makes Shoot aim along the base
	/// transform's own facing rather than at the target.
	/// </summary>
	protected bool m_IsManualDirection = false;
	protected bool m_IsInOrderMove = false;

	public Transform myTransform;
	public Camera dispCamera;

	protected bool isUpdateOutline;

	[SerializeField]
	float defaultAttackSpeedRate = 1.0f;

	protected float outLineSize = 0.003f;

	static System.Action fxk;
	protected HealFont healFont = null;
	protected SpHealFont spHealFont = null;
	protected const float ShowHpBarTime = 3f;
	/// <summary>
	/// Size of the wrap-around counter handed out by PopDamageEffectCounter: values run from 0 to
	/// 15 and then restart at 0.
	/// </summary>
	int DAMAGE_EFFECT_COUNT_MAX = 16;
	/// <summary>
	/// Last damage and its remaining action time; Death clears both when DeadDropBullet reports
	/// true.
	/// </summary>
	protected DamageData prevDamageData = null;
	protected float prevActionUpToTheEnd = 0f;	// 前の被ダメージ処理でアクションの最後までの時間
	int damageEffectCount = 0;
	/// <summary>
	/// Single victim-info object reused for every hit effect; PopDamageEffectInfo creates it on
	/// first use and afterwards only raises its count.
	/// </summary>
	protected DamageData.VictimInfo m_cachedDamageEffectInfo;

	/// <summary>
	/// Loot queued by SetupItems; Death passes a snapshot of this list to DropItems.
	/// </summary>
	protected List<Item> items = new List<Item>();

	/// <summary>
	/// Per-quest HP record. Until written, hp and maxHp hold int.MaxValue and teamID holds -1, the
	/// same values the properties report when no record exists at all.
	/// </summary>
	[Serializable]
	public class QuestData
	{
		public XorInt hp = int.MaxValue;
		public XorInt maxHp = int.MaxValue;
		public int teamID = -1;
	}

	/// <summary>
	/// Cache entry for GetWeakPointRadius, keyed by the transform's instance ID so each weak
	/// point's radius is worked out once.
	/// </summary>
	private struct WeakPoint
	{
		public Transform trans;
		public Collider collider;
		public float radius;
		public int instanceID;
		public WeakPoint(Transform t ,Collider c, float r, int instanceId)
		{
			trans = t;
			collider = c;
			radius = r;
			instanceID = instanceId;
		}
	}
	/// <summary>
	/// Searched linearly by GetWeakpointIndex; GetWeakPointRadius adds one entry per weak-point
	/// transform it has not seen before.
	/// </summary>
	List<WeakPoint> weakpoint_cache = new List<WeakPoint>();
	/// <summary>
	/// Cached radius for GetRadius; negative infinity marks it as not yet computed, because any
	/// computed value is 0 or more and passes the greater-than -0.01 test.
	/// </summary>
	float _radius = float.NegativeInfinity;
	/// <summary>
	/// AI attack value per skill ID, filled by GetCachedSkillAttackValueForAI and emptied whenever
	/// AttackValue is set to a different number.
	/// </summary>
	protected Dictionary<int,int> _cachedSkillAttackValueDic = new Dictionary<int, int>();


	/// <summary>
	/// Bundles the defensive state read when a DamageData is built: a defense number, several block
	/// tables, and flags for criticals, ailments and normal-damage immunity.
	/// </summary>
	[Serializable]
	public class Defence
	{
		[SerializeField]
		XorInt defenseValue = 0;
		public StageObject defencer = null;
		[SerializeField]
		WeaponAttributeBlock weaponAttributeBlock = new WeaponAttributeBlock();
		[SerializeField]
		AttributeBlock attributeBlock = new AttributeBlock();
		[SerializeField]
		ElementInvalid elementInvalid = new ElementInvalid();
		[SerializeField]
		StatusAilmentsBlock statusAilmentsBlock = new StatusAilmentsBlock();
		[SerializeField]
		StatusDebuffBlock statusDebuffBlock = new StatusDebuffBlock();
		[SerializeField]
		InvalidCounter invalidCounter = new InvalidCounter();

		//==================
		public int DefenseValue
		{
			set
			{
				this.defenseValue = value;
			}
			get
			{
				return (int)this.defenseValue;
			}
		}
		//==================
		public WeaponAttributeBlock WeaponAttributeBlock
		{
			get
			{
				return this.weaponAttributeBlock;
			}
			set
			{
				this.weaponAttributeBlock = value;
			}
		}
		//==================
		public AttributeBlock AttributeBlock
		{
			get
			{
				return this.attributeBlock;
			}
			set
			{
				this.attributeBlock = value;
			}
		}
		//==================
		public ElementInvalid ElementInvalid
		{
			get
			{
				return this.elementInvalid;
			}
			set
			{
				this.elementInvalid = value;
			}
		}
		//==================
		public StatusAilmentsBlock StatusAilmentsBlock
		{
			get
			{
				return this.statusAilmentsBlock;
			}
			set
			{
				this.statusAilmentsBlock = value;
			}
		}
		//==================
		public bool IsPreventStatusAilments
		{
			get;
			set;
		}
		//==================
		public StatusDebuffBlock StatusDebuffBlock
		{
			get
			{
				return this.statusDebuffBlock;
			}
			set
			{
				this.statusDebuffBlock = value;
			}
		}
		//==================
		public InvalidCounter InvalidCounter
		{
			get
			{
				return this.invalidCounter;
			}
			set
			{
				this.invalidCounter = value;
			}
		}

		public bool IsInvalidCritical
		{
			get; set;
		}

		/// <summary>
		/// クリティカルを常に確定にする
		/// </summary>
		public bool IsDeterminedCritical { get; set; }

		/// <summary>
		/// 通常攻撃にたいして無効
		/// </summary>
		/// <value></value>
		public bool IsInvalidNormalDamage
		{
			get; set;
		}
	}

	/// <summary>
	/// The base answer is false and the protected setter discards its value; a subclass must
	/// override both for the value to change.
	/// </summary>
	public virtual bool EnableSpreadReinforcement
	{
		protected set { }
		get { return false; }
	}

	/// <summary>
	/// Default capability queries: the base class reports no high-hate target, no chocolate
	/// coating, no bad-status killer and a zero killer amplification; each is virtual so a subclass
	/// can replace it.
	/// </summary>
	public virtual bool IsHighHateTarget(Character chara)
	{
		return false;
	}

	public virtual bool IsChocolateCovered()
	{
		return false;
	}

	public virtual bool HasBadStatusKiller
	{
		get { return false; }
		set { }
	}

	public virtual float GetBadStatusKillerAmp(int statudId)
	{
		return 0f;
	}

	#region サーバーフレンド関連
	/// <summary>
	/// Role of this copy in co-op; IsOriginal, IsMirror, IsPuppet and IsStandalone each compare it
	/// with one of the four CoopModeType values, so exactly one of them is true.
	/// </summary>
	CoopModeType coopMode;

	//自分シミュレート

	/// <summary>
	/// オリジナルかどうか
	/// </summary>
	public bool IsOriginal
	{
		get{ return coopMode == CoopModeType.ORIGINAL; }
	}
	/// <summary>
	/// 自分のコピーかどうか
	/// </summary>
	public bool IsMirror
	{
		get{ return coopMode == CoopModeType.MIRROR; }
	}
	/// <summary>
	/// 他人のデータモデルかどうか
	/// </summary>
	public bool IsPuppet
	{
		get{ return coopMode == CoopModeType.PUPPET; }
	}

	/// <summary>
	/// シングルプレイかどうか
	/// </summary>
	public bool IsStandalone
	{
		get{ return coopMode == CoopModeType.STANDALONE; }
	}
	/// <summary>
	/// Changing this switches the path Damage and HandleCoopDamage take for incoming hits, and
	/// whether Update lets a fall zero the HP.
	/// </summary>
	public CoopModeType CoopMode{
		get{ return coopMode; }
		set{ coopMode = value; }
	}
	#endregion

	public List<Renderer> ToonRenderers
	{
		get
		{
			return toonRenderers;
		}
	}

	/// <summary>
	/// Penetration queries default to false for both critical and non-critical hits.
	/// </summary>
	public virtual bool IsPenetrate(bool IsCritical)
	{
		return false;
	}

	public virtual bool IsPenetrateWeaponRegist(bool IsCritical)
	{
		return false;
	}

	/// <summary>
	/// Backed by the serialized isTargetable field; SetTargetable goes through this property, so an
	/// override of the property also governs SetTargetable.
	/// </summary>
	public virtual bool IsTargetable
	{
		set{ isTargetable = value; }
		get{ return isTargetable; }
	}

	public virtual void SetTargetable(bool enable)
	{
		IsTargetable = enable;
	}

	/// <summary>
	/// Refuses multi-lock-on by owner when this object is stealthed, mimics toward owner, or shares
	/// owner's team, checked in that order with the first match returning false. Example: owner and
	/// this object both in team 0 gives false even when neither stealth nor mimicry applies.
	/// </summary>
	public virtual bool IsEnableMultiLockOn(Character owner)
	{
		if(IsStealth())
		{
			return false;
		}

		if(IsMimicry(owner))
		{
			return false;
		}

		if (TeamID == owner.TeamID)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Added on first access when Awake did not already add one for a co-op session, so callers get
	/// a component attached to this GameObject even outside co-op.
	/// </summary>
	public PacketReceiver PacketReceiver
	{
		get
		{
			if(packetReceiver == null)
			{
				packetReceiver = gameObject.AddComponent<PacketReceiver>();
			}
			return packetReceiver;
		}
	}
	/// <summary>
	/// Added lazily in the same way as PacketReceiver.
	/// </summary>
	public CoopEventDispatcher CoopEventDispatcher
	{
		get
		{
			if (coopEventDispatcher == null)
			{
				coopEventDispatcher = gameObject.AddComponent<CoopEventDispatcher>();
			}
			return coopEventDispatcher;
		}
	}

	/// <summary>
	/// Adds num to Hp and clamps the result to 0..MaxHp, but returns the requested num rather than
	/// the change actually applied. Example: Hp 80, MaxHp 100 and num 50 set Hp to 100 and return
	/// 50.
	/// </summary>
	public virtual int AddHp(int num, bool forceHeal = false, bool isHotSpringsHeal = false)
	{
		int value = Hp + num;
		Hp = Mathf.Clamp(value, 0, MaxHp);
		return num;
	}
	//==================
	// Properties
	//==================
	public virtual int Hp
	{
		// For an Enemy that has shareData, writes go to the shared quest record, so every object
		// pointing at that shareData reads the same HP; otherwise they go to baseData.questData.
		set
		{
			if(baseData == null)
			{
				return ;
			}

			if(baseData.questData == null)
			{
				return ;
			}

			QuestData data = baseData.questData;
			//必要ならshareDataから取得
			InGameManager.Enemy enemy = baseData as InGameManager.Enemy;
			if(enemy != null && enemy.shareData != null)
			{
				data = enemy.shareData.questData;
			}
			data.hp = value;
		}
		// Reads from the same record the setter picks, and reports int.MaxValue when there is no
		// quest data.
		get
		{
			if(baseData == null)
			{
				return int.MaxValue;
			}

			if(baseData.questData == null)
			{
				return int.MaxValue;
			}

			QuestData data = baseData.questData;
			//必要ならshareDataから取得
			InGameManager.Enemy enemy = baseData as InGameManager.Enemy;
			if(enemy != null && enemy.shareData != null)
			{
				data = enemy.shareData.questData;
			}
			return (int)data.hp;
		}
	}

	/// <summary>
	/// Unlike Hp, reads and writes baseData.questData even for an Enemy that has shareData.
	/// </summary>
	public virtual int MaxHp
	{
		set
		{
			if(baseData == null)
			{
				return ;
			}

			if(baseData.questData == null)
			{
				return ;
			}
			baseData.questData.maxHp = value;
		}
		get
		{
			if(baseData == null)
			{
				return int.MaxValue;
			}

			if(baseData.questData == null)
			{
				return int.MaxValue;
			}
			return (int)baseData.questData.maxHp;
		}
	}
	/// <summary>
	/// Hp over MaxHp as floats. With no quest data both are int.MaxValue and the rate is 1.
	/// Example: 250 of 1000 gives 0.25.
	/// </summary>
	public float HpRate
	{
		get
		{
			return (float)Hp / (float)MaxHp;
		}
	}

	/// <summary>
	/// Team number in the quest record, -1 when none exists; IsEnableMultiLockOn and
	/// IsMatchedRerationShip compare it, and SetHpBarColor uses it to pick the bar color.
	/// </summary>
	public virtual int TeamID
	{
		set
		{
			if(baseData == null)
			{
				return ;
			}

			if(baseData.questData == null)
			{
				return ;
			}

			baseData.questData.teamID = value;
		}
		get 
		{ 
			if(baseData == null)
			{
				return -1;
			}

			if(baseData.questData == null)
			{
				return -1;
			}
		
			return baseData.questData.teamID; 
		}
	}
	/// <summary>
	/// Damage beyond the HP that was left, set by DecreaseHpAndShowHpBar only on the hit that takes
	/// HP from above zero to zero; other hits leave the last value in place.
	/// </summary>
	public int OverflowDamage
	{
		get;
		protected set;
	}
	public bool IsUsing
	{
		set{isUsing = value;}
		get{ return isUsing;}
	}

	public Character SummonsOwner
	{
		set
		{
			summonsOwner = value;
		}
		get
		{
			return summonsOwner;
		}
	}
	/// <summary>
	/// True while a FriendshipOwner is assigned.
	/// </summary>
	public bool IsFriendshipGhost
	{
		get
		{
			return FriendshipOwner != null;
		}
	}

	public StageObject ScapegoatObject
	{
		set
		{
			scapegoatObject = value;
		}
		get
		{
			return scapegoatObject;
		}
	}

	/// <summary>
	/// Vertical size taken from the collider in Awake.
	/// </summary>
	public float Height
	{
		get;
		protected set;
	}

	/// <summary>
	/// Setting a different value empties the AI attack-value cache before storing, because the
	/// cached entries were computed from the old attack value; setting the same value keeps the
	/// cache.
	/// </summary>
	public int AttackValue
	{
		get
		{
			return (int)attackValue;
		}
		set
		{
			if((int)attackValue != value)
			{
				ClearCachedSkillAttackValueForAI();
			}
			attackValue = value;
		}
	}

	public int Hit
	{
		protected set
		{
			hit = value;
		}
		get
		{
			return (int)hit;
		}
	}


	public int Agi
	{
		protected set
		{
			agi = value;
		}
		get
		{
			return (int)agi;
		}
	}

	/// <summary>
	/// The setter stores the new target first and then calls OnPostSetTargetObject with the
	/// previous one, so the hook can see both.
	/// </summary>
	public StageObject TargetObject
	{
		get
		{
			return targetObject;
		}
		set
		{
			var old = targetObject;
			targetObject = value;
			OnPostSetTargetObject(old);
		}
	}

	protected virtual void OnPostSetTargetObject(StageObject prevTarget)
	{}

	/// <summary>
	/// The base match is identity with this GameObject; it is virtual so a subclass can accept
	/// other objects as well.
	/// </summary>
	public virtual bool IsMatchTargetGameObject(GameObject go)
	{
		return this.gameObject == go;
	}

	/// <summary>
	/// Set true by the final Shoot overload once a bullet is fully set up, and reset to false in
	/// Awake.
	/// </summary>
	public bool IsShoot
	{
		get;
		//==================
		protected set;
	}

	/// <summary>
	/// Bullets fired by this object. Shoot adds each one, RemoveAllBullets rebuilds the list, and
	/// the burst methods search it by bullet ID; entries may already be destroyed, so readers skip
	/// null ones.
	/// </summary>
	public List<GameObject> bullets = new List<GameObject>();

	/// <summary>
	/// True only when both the manual-direction flag and the in-order-move flag are set.
	/// </summary>
	public bool IsManualDirection
	{
		get
		{
			return m_IsManualDirection && m_IsInOrderMove;
		}
	}

	public virtual MonsterTable.Data GetMonsterData()
	{
		return null;
	}

	public virtual bool IsAdvantagedElement(Refer.ElementType element)
	{
		return false;
	}

	public virtual bool IsDisAdvantagedElement(Refer.ElementType element)
	{
		return false;
	}

	/// <summary>
	/// Serialized default; a subclass changes it through the protected setter.
	/// </summary>
	public float DefaultAttackSpeedRate
	{
		protected set
		{
			defaultAttackSpeedRate = value;
		}
		get
		{
			return defaultAttackSpeedRate;
		}
	}
	
	/// <summary>
	/// Applies speed only to animation states whose names Motion classifies as normal attacks and
	/// not as excluded special attacks; every other state keeps its speed. Example: 1.2 plays
	/// normal attacks 20 percent faster. Returns at once when there is no legacy Animation
	/// component.
	/// </summary>
	public virtual void SetupMotionSpeed(float speed)
	{
		if(animation == null)
		{
			return ;
		}

		foreach(AnimationState state in animation)
		{
			string key = state.name;
			if(Motion.IsNormalAttackMotion(key) && !Motion.IsExcludeSpecialAttackMotion(key))
			{
				state.speed = speed;
			}
		}
	}
	/// <summary>
	/// Runs before Start: clears the target through the property so the hook fires, adds co-op
	/// components when needed, sizes Height, caches myTransform and resets the Defence flags.
	/// </summary>
	protected virtual void Awake()
	{
		TargetObject = null;
		IsShoot = false;

		// In a co-op session both network components are added up front, so the lazy getters later
		// return these same instances.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			coopEventDispatcher = gameObject.AddComponent<CoopEventDispatcher>();
			packetReceiver = gameObject.AddComponent<PacketReceiver>();
		}

		// Height becomes the sphere's diameter, the capsule's height or the box's y size; any
		// other collider type leaves Height unchanged, and no collider gives 1. Example: a sphere
		// of radius 0.5 yields Height 1.
		if(collider != null)
		{
			System.Type type = collider.GetType();
			if(type == typeof(SphereCollider))
			{
				SphereCollider sh = collider as SphereCollider;
				Height = sh.radius * 2f;
			}
			else if(type == typeof(CapsuleCollider))
			{
				CapsuleCollider ca = collider as CapsuleCollider;
				Height = ca.height;
			}
			else if(type == typeof(BoxCollider))
			{
				BoxCollider boxC = collider as BoxCollider;
				Height = boxC.size.y;
			}
		}
		else
		{
			Height = 1f;
		}
		
		// Cached once here; GetCenterPosition, shooting, the fall check and SearchTransform all
		// read it, so none of them may run before Awake.
		myTransform = transform;

		// Each life starts with normal critical and ailment behavior.
		defence.IsPreventStatusAilments = false;
		defence.IsInvalidCritical = false;
		defence.IsDeterminedCritical = false;
	}

	/// <summary>
	/// Factory for a fresh quest record with the QuestData defaults; virtual so a subclass can
	/// supply a derived type.
	/// </summary>
	public virtual QuestData CreateQuestData()
	{
		return new QuestData();
	}

	/// <summary>
	/// Start restores colors through ResetColor, which is empty in the base class.
	/// </summary>
	protected virtual void Start()
	{
		ResetColor();
	}
	//==================
	protected virtual void Update()
	{
		// Each frame: advance the state context, then check for a fall, then check for death.
		// Nothing runs without a context and a current state.
		if (StateContext == null)
		{
			return;
		}

		if (StateContext.CurrentState == null)
		{
			return;
		}

		// The state update may leave no current state, so it is checked again before the fall and
		// death checks.
		StateContext.Update();

		if (StateContext.CurrentState == null)
		{
			return;
		}



		// Only an original or standalone copy zeroes HP on a fall; mirrors and puppets skip this,
		// so their HP is not changed here.
		if (IsFallDeath())
		{
			if (IsOriginal || IsStandalone)
			{
				OnFallDown();
			}
		}

		// Passing null means a death found here goes to Death without skill or attacker.
		UpdateDie(null);
	}
	//==================
	protected virtual float FallDeathLIMIT()
	{
		return LOWER_LIMIT;
	}
	/// <summary>
	/// True only when below the limit and still above 0 HP, so an object already at 0 HP does not
	/// trigger OnFallDown again.
	/// </summary>
	protected virtual bool IsFallDeath()
	{
		if(myTransform.position.y < FallDeathLIMIT() && Hp > 0)
		{
			return true;
		}
		return false;
	}

	protected virtual void LateUpdate()
	{

	}

	/// <summary>
	/// Zeroes HP; the UpdateDie call later in the same Update then handles the death.
	/// </summary>
	protected virtual void OnFallDown()
	{
		Hp = 0;
	}

	/// <summary>
	/// Death is allowed only while IsDead is false, so a subclass that reports death stops further
	/// Death calls.
	/// </summary>
	protected virtual bool CurrentStateCanDie()
	{
		return !IsDead();
	}

	protected virtual bool PrepareToDie()
	{
		return true;
	}

	protected virtual bool LifeTimeLimit()
	{
		return false;
	}

	/// <summary>
	/// Returns true only when it calls Death. The gates are: the current state may die, HP is at or
	/// below 0 or LifeTimeLimit reports true, and PrepareToDie agrees. Update calls it every frame
	/// with null; Damage and HandleCoopDamage call it after hits.
	/// </summary>
	protected virtual bool UpdateDie(DamageData damage = null)
	{
		if(!CurrentStateCanDie())
		{
			return false;
		}

		// Either an expired life time or non-positive HP lets death proceed. Example: Hp 5 with no
		// time limit returns false; Hp 0 continues.
		if(LifeTimeLimit() == false && 0 < Hp)
		{
			return false;
		}

		if(PrepareToDie() == false)
		{
			return false;
		}

		// Only a hit with a real skill ID (not -1) and a known attacker uses the skill-aware Death
		// overload.
		if (damage != null && damage.SkillId != -1 && damage.Attacker != null)
		{
			Death(damage.SkillId, damage.Attacker);
		}
		else
		{
			Death();
		}
		return true;
	}
	//==================
	protected virtual void OnDisable()
	{
	}
	//==================
	protected virtual void OnDestroy()
	{
		// Runs the destroy callback, then destroys every tracked bullet and returns the HP bar to
		// the cache.
		Util.SafeInvoke(OnDestroyAction);

		RemoveAllBullets();
		ReleaseHpBar();
	}

	/// <summary>
	/// With isKeep true, bullets whose controller has DoesKeepOnStageChange stay alive and listed;
	/// all others, and every bullet when isKeep is false, are destroyed, and null entries are
	/// dropped. Example: three bullets with one marked to keep leave a list of one.
	/// </summary>
	public void RemoveAllBullets(bool isKeep = false)
	{
		List<GameObject> stayBullets = new List<GameObject>(bullets.Count);

		foreach (GameObject bullet in bullets)
		{
			if (bullet != null)
			{
				BulletController bulletCtrl = bullet.GetComponent<BulletController>();
				if (isKeep && bulletCtrl != null && bulletCtrl.DoesKeepOnStageChange)
				{
					stayBullets.Add(bullet);
				}
				else
				{
					Destroy(bullet);
				}
			}
		}

		// The list is rebuilt so that it holds exactly the survivors.
		bullets.Clear();
		bullets.AddRange(stayBullets);
	}
	/// <summary>
	/// Parses a comma-separated ID list and bursts the matching bullets; pieces that are not
	/// integers are skipped. Example: "3,x,5" bursts bullets with IDs 3 and 5.
	/// </summary>
	protected void BurstBulletsOrdering(string sIds)
	{
		string[] keys = sIds.Split(',');
		List<int> Ids = new List<int>();
		for (int i = 0; i < keys.Count(); ++i)
		{
			int k;
			if (int.TryParse(keys[i], out k)) Ids.Add(k);
		}

		BurstBullets(Ids);
	}

	/// <summary>
	/// Collects each live bullet whose weapon bullet ID appears in ids, at most once per bullet,
	/// and only then calls Burst on them, so the scan over bullets is finished before any Burst
	/// runs.
	/// </summary>
	protected void BurstBullets(List<int> ids)
	{
		List<BulletController> bulletList = new List<BulletController>();
		for (int i = 0; i < bullets.Count; ++i)
		{
			GameObject bulletObj = bullets[i];
			if (bulletObj == null) continue;

			BulletController bullet = bulletObj.GetComponent<BulletController>();
			if (bullet == null) continue;

			for (int j = 0; j < ids.Count; ++j)
			{
				if (bullet.weaponData.burretId == ids[j])
				{
					bulletList.Add(bullet);
					break;
				}
			}
		}

		for (int i = 0; i < bulletList.Count; ++i)
		{
			bulletList[i].Burst();
		}
	}

	/// <summary>
	/// 設定されたバーストタイミングに関わらず発生させる
	/// </summary>
	public void ForceBurstBullet(int id)
	{
		// Wraps a single ID into a list for ForceBurstBullets.
		var ids = new List<int>();
		ids.Add(id);

		ForceBurstBullets(ids);
	}

	/// <summary>
	/// 設定されたバーストタイミングに関わらず発生させる
	/// </summary>
	protected void ForceBurstBullets(List<int> ids)
	{
		// Same matching as BurstBullets, ending in ForceBurst instead of Burst.
		List<BulletController> bulletList = new List<BulletController>();
		for (int i = 0; i < bullets.Count; ++i)
		{
			GameObject bulletObj = bullets[i];
			if (bulletObj == null) continue;

			BulletController bullet = bulletObj.GetComponent<BulletController>();
			if (bullet == null) continue;

			for (int j = 0; j < ids.Count; ++j)
			{
				if (bullet.weaponData.burretId == ids[j])
				{
					bulletList.Add(bullet);
					break;
				}
			}
		}

		for (int i = 0; i < bulletList.Count; ++i)
		{
			bulletList[i].ForceBurst();
		}
	}
	//==================
	public virtual void Death(int skillId, StageObject attacker)
	{
		// In the base class the skill and attacker are not used and the plain Death runs.
		Death();
	}
	/// <summary>
	/// Drops the queued items, empties and hides the HP bar, clears its icon, then asks
	/// DeadDropBullet; only when that returns true are the previous damage and its remaining action
	/// time cleared.
	/// </summary>
	public virtual void Death()
	{
		// ToArray hands DropItems a snapshot of the queued items.
		DropItems(items.ToArray());
		if(hpBar != null)
		{
			hpBar.fillAmount = 0;
		}
		HideHpBar();
		SetupIcon(UI_Life.IconType.None);

		var isDeadDropBullet = DeadDropBullet(null);

		if (isDeadDropBullet)
		{
			prevDamageData = null;
			prevActionUpToTheEnd = 0.0f;
		}
	}
	//==================
	public virtual void SetupHpBar()
	{
		// Requires UIManager; without it no bar is created and the bar helpers stay inert. The bar
		// is parented under the shared HP bar panel at unit scale, colored by team, and left
		// hidden until ShowHpBar.
		if(!Singleton<UIManager>.IsValid())
		{
			return ;
		}

		hpBarParentPanel = Singleton<UIManager>.I.UIHpBars.gameObject;
		// Borrowed from the object cache, so ReleaseHpBar returns it through Release rather than
		// destroying it.
		hpBar = Singleton<CachedObjectManager>.I.BorrowObject((GameObject)Resources.Load("UI/Prefabs/UI_Life")).GetComponent<UI_Life>();
		hpBar.parent = this;
		hpBar.transform.parent = hpBarParentPanel.transform;
		hpBar.transform.localScale = Vector3.one;

		SetHpBarColor();
		HideHpBar();
	}
	//==================
	protected virtual void SetHpBarColor()
	{
		// When Util.Within accepts TeamID for the TeamColors table, the bar takes the color at
		// that index; otherwise it is white.
		if (Util.Within(Singleton<GlobalDataManager>.I.TeamColors, TeamID))
		{
			hpBar.color = Singleton<GlobalDataManager>.I.TeamColors[TeamID];
		}
		else
		{
			hpBar.color = Color.white;
		}
	}
	//==================
	public virtual void ChangeHpBarParent(StageObject obj)
	{
		// Reassigns the bar's parent object to obj; nothing happens without UIManager, an existing
		// bar or a non-null obj.
		if(!Singleton<UIManager>.IsValid())
		{
			return ;
		}

		if(hpBar == null || obj == null)
		{
			return ;
		}
		hpBar.parent = obj;
	}
	//==================
	
	public virtual void SetHpBarOffset(Vector3 offset, float heightCorrection)
	{
		// Passes the offset and height correction to the bar.
		if(!Singleton<UIManager>.IsValid())
		{
			return ;
		}

		if(hpBar == null)
		{
			return ;
		}

		hpBar.Offset = offset;
		hpBar.HeightCorrection = heightCorrection;
	}
	//==================
	public virtual void UpdateHpBar()
	{
		if(!Singleton<UIManager>.IsValid())
		{
			return ;
		}

		if(hpBar == null)
		{
			return ;
		}

		// The color is set to white, then replaced by SetHpBarColor, and the fill is refreshed
		// from current HP.
		hpBar.color = Color.white;
		SetHpBarColor();
		SetHpSlider();
	}

	//==================
	protected virtual void SetHpSlider()
	{
		// Fill is 0 at or below zero HP, otherwise Hp over MaxHp, with a non-positive MaxHp giving
		// 0. Example: Hp 300 of 1200 fills 0.25.
		if(hpBar == null)
		{
			return ;
		}
		if(Hp <= 0)
		{
			hpBar.fillAmount = 0;
		}
		else
		{
			hpBar.fillAmount = MaxHp > 0 ? (float)Hp / (float)MaxHp : 0;
		}
	}

	//==================
	public void SetHpTimer(bool isVisible, int time)
	{
		// Forwards the visibility flag and time to the bar.
		if(hpBar == null)
		{
			return ;
		}
		hpBar.SetTime(isVisible, time);
	}
	//==================
	public void HideHpBar()
	{
		if(hpBar == null)
		{
			return ;
		}
		hpBar.DispOff();
	}
	/// <summary>
	/// Passes time to the bar's DispOn.
	/// </summary>
	public virtual void ShowHpBar(float time)
	{
		if(null == hpBar)
		{
			return ;
		}
		hpBar.DispOn(time);
	}
	/// <summary>
	/// False when no bar exists.
	/// </summary>
	public bool IsShowHpBar()
	{
		return hpBar != null && hpBar.IsDisplayGuage;
	}
	/// <summary>
	/// These bar getters fall back to the origin, or to unit scale, when no bar exists.
	/// </summary>
	public Vector3 GetHpBarPos()
	{
		if(hpBar != null)
		{
			return hpBar.transform.localPosition;
		}
		return Vector3.zero;
	}
	public Vector3 GetHpBarWorldPos()
	{
		if(hpBar != null)
		{
			return hpBar.GetWorldPosition();
		}
		return Vector3.zero;
	}
	public Vector3 GetHpBarScale()
	{
		if(hpBar != null)
		{
			return hpBar.transform.localScale;
		}
		return Vector3.one;
	}

	/// <summary>
	/// Applies damageValue through AddHp, records overflow, reports the HP actually lost, then
	/// shows and refreshes the bar and runs OnDamageCallback.
	/// </summary>
	protected virtual void DecreaseHpAndShowHpBar(int damageValue, float displayTime, DamageData damage = null)
	{
		int beforeHp = Hp;
		int changedHp = AddHp(-damageValue);
		int nowHp = Hp;

		// The base AddHp returns its argument, so this exits only when the damage was 0: no bar,
		// no overflow and no callback.
		if(changedHp == 0)
		{
			return ;
		}

		// Only the hit that takes HP from positive to zero records overflow. Example: 30 HP left
		// and 50 damage give Hp 0 and OverflowDamage 20.
		if(Hp == 0 && beforeHp > 0)
		{
			OverflowDamage = damageValue - beforeHp;
		}

		// Receives the HP actually lost, capped by the HP there was; in the example above that is
		// 30, not 50.
		OnCalcActualDamage(damage, beforeHp - nowHp);

		// If HP ended below zero it is set to 0 and the bar is not shown; otherwise the bar is
		// shown for displayTime.
		if(Hp < 0)
		{
			Hp = 0;
		}
		else
		{
			ShowHpBar(displayTime);
		}
		SetHpSlider();

		// Runs after the slider update, so listeners see the new HP.
		Util.SafeInvoke(OnDamageCallback);
	}
	//==================
	public void ReleaseHpBar()
	{
		// Hands the bar back through Release and forgets it, so the other bar helpers stop
		// touching it.
		if(hpBar == null)
		{
			return ;
		}
		hpBar.Release();
		hpBar = null;
	}
	//==================
	public virtual DamageData CreateDamage()
	{
		// Base objects build no outgoing damage.
		return  null;
	}

	/// <summary>
	/// Estimates the damage this object would take from one hit row: a neutral attack (team -1, not
	/// flying, not sure-hit, no up-rate) is set against its own defence and run through
	/// CalculateDamage only, so no elemental part, final step, clamp or HP change applies.
	/// </summary>
	public virtual int TryCalcSelfDamageValue(AttackTable.HitData hitData)
	{
		AttackCollision.Attack attack = new AttackCollision.Attack();
		attack.IsFlying = false;
		attack.TeamId = -1;
		attack.IsSurehit = false;
		attack.DamageUpRate = 0.0f;
		DamageData damage = new DamageData();
		damage.Setup(
			attack, this, -1,
			defence, hitData, true, false, false,
			DamageFontBase.ColorType.ToEnemy, true
		);
		return CalculateDamage(damage);
	}
	//==================
	protected virtual void OnCalcActualDamage(DamageData damage, int realVal)
	{}
	//==================
	protected virtual DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		// Builds the damage from the attack collision against this object's defence and records
		// the name of the object that was hit.
		DamageData damage = ac.CreateDamageData(GetDefence(), isBackAttack);
		damage.HitObjName = hitObj.name;
		return damage;
	}
	//==================
	protected virtual Defence GetDefence()
	{
		// default defence
		return defence;
	}

	/// <summary>
	/// Base damage is the DamageData's value unchanged; subclasses can override this step.
	/// </summary>
	protected virtual int CalculateDamage(DamageData damage)
	{
		int value = damage.DamageValue;

		return value;
	}

	//属性ダメージ計算
	protected virtual int CalculateElementDamage(DamageData damage)
	{
		int value = damage.ElementDamageValue;

		return value;
	}

	/// <summary>
	/// Previews the clamped total of physical and elemental damage without the final step and
	/// without touching HP; ClampDamageData still lowers the values stored in damage.
	/// </summary>
	public int GetDamageDataValue(DamageData damage)
	{
		int value = CalculateDamage(damage);
		int element_value = CalculateElementDamage(damage);

		ClampDamageData(damage, ref value, ref element_value);

		return value + element_value;
	}

	/// <summary>
	/// Caps both the DamageData's own values and the caller's local values. Example: 150000
	/// physical against a normal limit of 100000 becomes 100000 in both places, while elemental
	/// damage is checked against its separate limit.
	/// </summary>
	protected DamageData ClampDamageData(DamageData damage, ref int damageValue, ref int elementDamageValue)
	{
		//リミットが別途設定されていない以下のものは、  DamageTestLimitパラメータ値を取得する。
		//●敵への通常ダメージ上限値
		//●敵への属性上限値
		int normalLimitValue = 999999999;
		// Fallback limits, used only when GlobalDataManager is unavailable; otherwise the player
		// info's configured limits replace them.
		int elmentLimitValue = 9999999;

		//初期上限ダメージ
		if(Singleton<GlobalDataManager>.IsValid())
		{
			normalLimitValue = (int)Singleton<GlobalDataManager>.I.m_Player.info.damageLimitNormalToEnemy;
			elmentLimitValue = (int)Singleton<GlobalDataManager>.I.m_Player.info.damageLimitElementalToEnemy;
		}

		//個別の上限ダメージを設定
		if(damage.IsUpperLimit() && damage.LimitDamageValue > 0)
		{
			// A positive per-hit limit overrides the normal limit when the hit declares an upper
			// limit; the elemental limit is not affected by it.
			normalLimitValue = damage.LimitDamageValue;
		}

		damage.DamageValue        = Mathf.Min(damage.DamageValue, normalLimitValue);
		damage.ElementDamageValue = Mathf.Min(damage.ElementDamageValue, elmentLimitValue);

		//ダメージ表示テスト用で上限を設定している
		damageValue = Mathf.Min(damageValue, normalLimitValue);
		elementDamageValue = Mathf.Min(elementDamageValue, elmentLimitValue);

		return damage;
	}

	/// <summary>
	/// Delegates the final adjustment to the DamageData, which updates both values through the
	/// refs.
	/// </summary>
	protected DamageData CalculateFinalDamageData(DamageData damage, ref int damageValue, ref int elementDamageValue)
	{
		damage.CalculateFinalDamage(ref damageValue, ref elementDamageValue);
		
		return damage;
	}

	/// <summary>
	/// Runs the full pipeline in order: base and elemental calculation, final adjustment, clamp,
	/// then ReceiveDamage. Clamping after the final step means the capped values are the ones
	/// handed to ReceiveDamage. Returns the clamped total.
	/// </summary>
	protected virtual int EvaluateDamageData(DamageData damage)
	{
		int damageValue = CalculateDamage(damage);

		//属性ダメージ計算
		int element_damage_value = CalculateElementDamage(damage);

		CalculateFinalDamageData(damage, ref damageValue, ref element_damage_value);

		ClampDamageData(damage, ref damageValue, ref element_damage_value);

		ReceiveDamage(damage, damageValue, element_damage_value);

		return damageValue + element_damage_value;
	}
	//==================
	protected virtual void ReceiveDamage(DamageData damage, int damageValue, int elementDamageValue)
	{
		// Keeps the physical value from before rollover for UpdatePlayerSp.
		int orgDamageValue = damageValue;

		//ロールオーバー計算
		if (damage.IsRollOver)
		{
			RollOverDamageData(ref damageValue, ref elementDamageValue, damage);
		}

		// Effects use the values after rollover and play before HP changes.
		PlayDamageEffect(this, damage, damageValue, elementDamageValue, damage.AttackerPosition);

		// The summed damage passes through AdjustDamageValue, which the base leaves unchanged,
		// before HP is lowered.
		DecreaseHpAndShowHpBar(AdjustDamageValue(damageValue + elementDamageValue, damage.IsAbsoluteDamage, damage.IsFixDamageBarrier), ShowHpBarTime, damage);

		// The SP update receives the physical value from before rollover, without the elemental
		// part.
		UpdatePlayerSp(damage, orgDamageValue);

		// Lets the attacker react only after this object's HP has changed.
		if (damage.Attacker!=null)
		{
			damage.Attacker.OnHitEvaluateDamage(this, damage);
		}
	}
	protected virtual void RollOverDamageData(ref int damageValue, ref int elementDamageValue, DamageData damageData)
	{}
	//==================
	protected virtual int AdjustDamageValue(int damageValue, bool isAbsoluteDamage, bool isFixDamageBarrier)
	{
		// The base applies no absolute-damage or barrier adjustment.
		return damageValue;
	}
	//==================
	protected virtual void UpdatePlayerSp(DamageData damage, int damageValue)
	{
	}
	//==================
	public virtual int Damage(DamageData damage)
	{
		// Entry point for an incoming hit. Computes elemental absorption, sends the hit to peers
		// when synchronizing, and evaluates it only on an original or standalone copy; mirrors and
		// puppets return 0 here and evaluate hits they receive through HandleCoopDamage.
		int damageValue = 0;

		float absorpt_rate = damage.GetAbsorptRate(this);
		// ElementAbsorptValue is set only for a positive rate. Example: 200 elemental damage at
		// rate 0.5 gives 100.
		if (absorpt_rate > 0f)
		{
			damage.ElementAbsorptValue = Util.Ftoi((float)damage.ElementDamageValue * absorpt_rate);
		}

		//ops設定
		if(CoopManager.IsSynchronize)
		{
			// A puppet sends nothing from here.
			if(!IsPuppet)
			{
				// The packet names this object by its stage object ID so the receiver can find it.
				var model = new Coop_Model_Damage(damage);
				model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

				// An original or standalone copy broadcasts to all peers; a mirror sends only to
				// the host.
				if(IsOriginal || IsStandalone)
				{
					//マルチなのでブロキャスト
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model);
				}
				else if(IsMirror)
				{
					//自分がミラー
					Singleton<CoopManager>.I.SendInGameEventPacketToHost(model);
				}
			}
		}

		//マルチの時は
		//① AA->MDT : AttackデータをMDTに送信
		//   [ダメージ算出はしないが、EFFだけは出す。HP減算なし]
		//   ダメージを受けたのがPlayerだった場合はDeadも待つ
		//② CPU->MDT : エネミーからのAttack
		//   [ダメージ算出はするが、EFFは出さない。]
		//   ダメージを受けたのがPlayerだった場合はDeadも待つ
		if(IsOriginal || IsStandalone)
		{
			// Death is checked right after HP drops, and the hit reaction plays only when that
			// check actually called Death.
			damageValue = EvaluateDamageData(damage);
			if(UpdateDie(damage))
			{
				OnDamageReaction(damage);
			}
		}

		return damageValue;
	}

	/// <summary>
	/// Returns the current index and advances it, wrapping to 0 at DAMAGE_EFFECT_COUNT_MAX.
	/// Example: at 15 it returns 15 and the next call returns 0.
	/// </summary>
	protected int PopDamageEffectCounter()
	{
		int counter = damageEffectCount;

		damageEffectCount++;
		if (damageEffectCount >= DAMAGE_EFFECT_COUNT_MAX)
		{
			damageEffectCount = 0;
		}

		return counter;
	}

	/// <summary>
	/// The first call creates the info; each later call raises its count on the same object and
	/// returns it.
	/// </summary>
	public DamageData.VictimInfo PopDamageEffectInfo()
	{
		if (m_cachedDamageEffectInfo == null)
		{
			m_cachedDamageEffectInfo = DamageData.VictimInfo.Create(this);
			return m_cachedDamageEffectInfo;
		}
		m_cachedDamageEffectInfo.IncreaseCount();
		return m_cachedDamageEffectInfo;
	}

	/// <summary>
	/// Because of the Conditional attribute, calls to this method exist only in builds that define
	/// WCAT_DEVELOP.
	/// </summary>
	[System.Diagnostics.Conditional("WCAT_DEVELOP")]
	public void DEV_PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		PlayDamageEffect(hitObj, damage, damageValue, elementDamageValue, attackerPosition);
	}
	/// <summary>
	/// Plays the hit effect at this object's center with the shared victim info and returns the
	/// damage font it produced.
	/// </summary>
	protected virtual DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		var damageFont=damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition,hitObj, false, PopDamageEffectInfo());
		return damageFont;
	}
	/// <summary>
	/// The base reaction is only the hit flash.
	/// </summary>
	protected virtual void OnDamageReaction(DamageData damage)
	{
		SetHitFlash();
	}
	/// <summary>
	/// The base reports no bullet drop, so Death keeps the previous damage data.
	/// </summary>
	protected virtual bool DeadDropBullet(DamageData damage)
	{
		return false;
	}
	//==================
	public virtual bool IsDead()
	{
		// Base objects never report death, so CurrentStateCanDie and IsAlive both stay true.
		return false;
	}
	public virtual bool IsAlive()
	{
		return !IsDead();
	}
	//==================
	protected virtual void SetHitFlash()
	{}

	/// <summary>
	/// Starts as an empty action and runs at the end of each DecreaseHpAndShowHpBar call that does
	/// not exit early.
	/// </summary>
	public Action OnDamageCallback = () => {};

	public virtual void ResetColor()
	{		
	}
	//==================
	public int GetHealStageEnemyParam()
	{
		// Value of the heal hit row, or 0 when there is none.
		AttackTable.HitData hitData = GetHitDataHealStageEnemyParam();
		if (hitData != null)
		{
			return hitData.value;
		}
		return 0;
	}

	public virtual AttackTable.HitData GetHitDataHealStageEnemyParam()
	{
		return null;
	}
	//==================
	public virtual int GetStageParamHealLimit()
	{
		return 0;
	}
	//==================
	public virtual void Heal(HealData healData)
	{
		// Unpacks HealData into EvaluateHeal without a healer.
		EvaluateHeal(healData.HealValue, healData.IsDrawFont, healData.IsForceHeal, healData.IsOverFlowHeal, healData.IsTargetOfHpOverflow, healData.HitData, null, healData.isStopRecoveryLimiter );
	}

	/// <summary>
	/// Converts a heal amount by the hit row's value type: AbsoluteHpRate treats it as a percent of
	/// MaxHp, other types leave it unchanged. A null stage returns the amount unchanged.
	/// </summary>
	static public int GetHealCorrection(StageObject stage, int healValue, AttackTable.HitData hit)
	{
		if (stage == null)
		{
			return healValue;
		}
		
		// A null hit row is read as type 0.
		Refer.ValueType valueType = (Refer.ValueType)(hit != null ? hit.type : 0);
		switch (valueType)
		{
			case Refer.ValueType.AbsoluteHpRate:	// 最大HP割合回復
				// Integer math that multiplies before dividing. Example: 25 with MaxHp 800 gives
				// 200.
				healValue = healValue * stage.MaxHp / 100;
				break;

			default:
				break;
		}
		return healValue;
	}
	//==================
	protected virtual int EvaluateHeal(int healValue, bool isDrawFont, bool isForceHeal = false, bool isOverFlowHeal = false, bool isTargetOfHpOverflow = false, AttackTable.HitData hit = null, StageObject healer = null, bool isStopRecoveryLimiter = false)
	{
		// Dead objects take no healing and report 0.
		if(IsDead())
		{
			return 0;
		}

		healValue = GetHealCorrection(this, healValue, hit);

		// With the base AddHp, changedHp is the corrected request rather than the HP actually
		// gained, so at full HP the font still shows the requested amount.
		int changedHp = AddHp(healValue, isForceHeal, isStopRecoveryLimiter);

		if(isDrawFont && changedHp != 0)
		{
			DrawHealText(changedHp);
		}

		// The slider is refreshed only while the bar is displayed.
		if(IsShowHpBar() && changedHp != 0)
		{
			SetHpSlider();
		}

		return changedHp;
	}
	//==================
	protected void DrawHealText(int heal_value)
	{
		// One heal font is borrowed on first use and reused, so each heal resets that same font;
		// it is placed at the heal-font position with z fixed at -0.05.
		if(!IsAbleDrawHealText())
		{
			return ;
		}
		if(healFont == null)
		{
			healFont = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/HealFont") as GameObject).GetComponent<HealFont>();
		}
		healFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot.transform;
		Vector3 fontPos = GetHealFontPosition();
		fontPos.z = -0.05f;
		healFont.ReSetup(heal_value, fontPos, Singleton<GlobalDataManager>.I.m_Config.doAggregateDamageDigit);
	}
	//==================
	protected virtual bool IsAbleDrawHealText()
	{
		// A subclass can return false to suppress heal text.
		return true;
	}
	//==================
	protected virtual Vector3 GetHealFontPosition()
	{
		// The 2D position CameraManager gives for this object's center.
		return Singleton<CameraManager>.I.Get2DPosition(GetCenterPosition());
	}
	//==================
	public virtual void SpHeal(SpHealData healData)
	{
		// Unpacks SpHealData; the base EvaluateSpHeal does nothing.
		EvaluateSpHeal(healData.HealValue, healData.IsDrawFont, healData.IsForceHeal, healData.HitData, healData.isStopRecoveryLimiter);
	}
	//==================
	protected virtual void EvaluateSpHeal(int spHealValue, bool isDrawFont, bool fouceHeal=false, AttackTable.HitData h = null ,bool isStopRecoveryLimiter = false)
	{}

	/// <summary>
	/// These overloads funnel into the virtual five-argument form; the three-argument one passes no
	/// aggregation and attacker team -1.
	/// </summary>
	protected void EvaluateSpDamage(SpDamageData spDamage)
	{
		EvaluateSpDamage(spDamage.DamageValue, spDamage.IsDrawFont, spDamage.AttackerPosition, spDamage.AggregateInHpDamage, spDamage.AttackerTeamId);
	}
	protected void EvaluateSpDamage(int spDamageValue, bool isDrawFont, Vector3 attackerPosition)
	{
		EvaluateSpDamage(spDamageValue, isDrawFont, attackerPosition, false, -1);
	}
	protected virtual void EvaluateSpDamage(int spDamageValue, bool isDrawFont, Vector3 attackerPosition, bool aggregateInHpDamage, int attackerTeamId)
	{}
	protected virtual void EvaluateSpDistribute(int spDamageValue, bool isDrawFont)
	{}

	// 痛恨の一撃
	// 外部から直接バーストゲージを回復する
	public virtual void BurstGaugeHeal(BurstGaugeHealData healData)
	{
		// Unpacks the heal amount; the base evaluation does nothing.
		EvaluateBurstGaugeHeal(healData.HealValue);
	}

	// 痛恨の一撃
	// バーストゲージ回復
	protected virtual void EvaluateBurstGaugeHeal(int burstGaugeHealValue)
	{

	}

	//SP回復表示
	protected void DrawSpHealText(int heal_value)
	{
		// Like DrawHealText, with one reused font, but the shown number accumulates.
		if(!IsAbleDrawSpHealText())
		{
			return ;
		}
		if(spHealFont == null)
		{
			spHealFont = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/SpHealFont") as GameObject).GetComponent<SpHealFont>();
		}
		spHealFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot.transform;
		Vector3 fontPos = GetHealFontPosition();
		fontPos.z = -0.05f;
		// The new amount is added to the value the font already holds. Example: a font showing 5
		// and a heal of 3 shows 8.
		int data     = spHealFont.value + heal_value;
		spHealFont.Setup(data, fontPos, Singleton<GlobalDataManager>.I.m_Config.doAggregateDamageDigit);
	}
	//==================
	protected virtual bool IsAbleDrawSpHealText()
	{
		return true;
	}
	//SPダメージ表示
	protected void DrawSpDamageText(int damageValue, Vector3 attackerPosition, bool aggregateInHpDamage, int attackerTeamId)
	{
		// Borrows a fresh font for each SP damage. Placement starts at the heal-font position.
		CachedObject cachedObj = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/SpDamageFont") as GameObject);
		SpDamageFont spDamageFont = cachedObj.GetComponent<SpDamageFont>();
		spDamageFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot.transform;
		Vector3 fontPos = GetHealFontPosition();  //HPゲージから取得
		// When aggregating and a damage font exists for this object and the attacker's team, the
		// font moves to 68 units above it in that font's local space.
		if(aggregateInHpDamage)
		{
			AggregateDamageFont hpDamageFont = Singleton<InGameManager>.I.InGameUI.FindDamageFont(GetInstanceID(), attackerTeamId);
			if(hpDamageFont != null)
			{
				Vector3 offset = new Vector2(0, 68);
				fontPos = hpDamageFont.cachedTransform.TransformPoint(offset);
			}
		}
		fontPos.z = -0.05f;
		// The font's direction is straight down unless an attacker position is given, then it
		// points from the attacker to this center; a zero vector counts as no position.
		Vector3 outVec = Vector3.down;
		if(attackerPosition != Vector3.zero)
		{
			outVec = GetCenterPosition() - attackerPosition;
		}
		spDamageFont.Setup(damageValue, fontPos, outVec, Singleton<GlobalDataManager>.I.m_Config.doAggregateDamageDigit);
	}

	//SP分配表示
	protected void DrawSpDistributeText(int distributeValue)
	{
		// Borrows a fresh font each time and places it at the heal-font position.
		CachedObject cachedObj = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/SpDistributeFont") as GameObject);
		SpDistributeFont spDsitributeFont = cachedObj.GetComponent<SpDistributeFont>();
		spDsitributeFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot.transform;
		Vector3 fontPos = GetHealFontPosition();  //HPゲージから取得
		fontPos.z = -0.05f;
		spDsitributeFont.Setup(distributeValue, fontPos, Singleton<GlobalDataManager>.I.m_Config.doAggregateDamageDigit);
	}

	//==================
	public virtual Vector3 GetCenterPosition()
	{
		// The base center is the transform origin; targeting, effects, fonts and drops read it.
		return myTransform.position;
	}
	//==================
	public virtual Transform GetWeakPointTransform(StageObject attacker)
	{
		// The base weak point is the object itself whoever attacks; the position and look-target
		// helpers build on this.
		return myTransform;
	}
	//==================
	public virtual Vector3 GetWeakPointPosition(StageObject attacker)
	{
		return GetWeakPointTransform(attacker).position;
	}

	public virtual Transform GetLookTargetTransform()
	{
		return GetWeakPointTransform(null);
	}

	public virtual Transform GetTargetCursorTransform()
	{
		return myTransform;
	}
	/// <summary>
	/// Built lazily from myTransform on the first search.
	/// </summary>
	public TransformCache transformCache = null;
	/// <summary>
	/// Named-child lookup through the shared TransformCache; myTransform must already be set, so
	/// calls need Awake to have run.
	/// </summary>
	public Transform SearchTransform(string name, bool includeInactive = false, bool isForce = false)
	{
		if(transformCache == null)
		{
			transformCache = new TransformCache(myTransform);
		}
		return transformCache.SearchTransform(name, includeInactive, isForce);
	}
	//==================
	public float GetWeakPointRadius()
	{
		//弱点
		Transform weakPointTransform = GetWeakPointTransform(null);
		// Returns the cached radius when this weak-point transform was seen before; otherwise
		// derives it from that transform's collider and caches it.
		int index = GetWeakpointIndex(weakPointTransform.GetInstanceID());
		if(index >= 0)
		{
			return weakpoint_cache[index].radius;
		}
		//半径(半サイズ離れた位置からの攻撃も当たるようにする)
		Collider collider = weakPointTransform.collider;
		// No collider falls back to this object's own radius.
		if(collider == null)
		{
			float radius = GetRadius();
			weakpoint_cache.Add(new WeakPoint(weakPointTransform, collider, radius, weakPointTransform.GetInstanceID()));
			return radius;
		}
		else
		{
			System.Type type = collider.GetType();
			float radius;
			// A CharacterController, sphere or capsule gives its radius; a box gives half its
			// horizontal diagonal; any other type falls back to GetRadius.
			if(type == typeof(CharacterController))
			{
				CharacterController controller = collider as CharacterController; 
				radius = controller.radius;
			}
			else if(type == typeof(SphereCollider))
			{
				SphereCollider sphere = collider as SphereCollider;
				radius = sphere.radius;
			}
			else if(type == typeof(CapsuleCollider))
			{	
				CapsuleCollider capsule = collider as CapsuleCollider;
				radius = capsule.radius;
			}
			else if(type == typeof(BoxCollider))
			{
				BoxCollider boxCollider = collider as BoxCollider;
				Vector3 size = boxCollider.size;
				// Height is ignored so tall boxes do not widen the radius. Example: size (2, 5, 2)
				// gives half of about 2.83, so about 1.41.
				size.y = 0;
				radius = size.magnitude * 0.5f;
			}
			else
			{
				radius = GetRadius();
			}
			weakpoint_cache.Add(new WeakPoint(weakPointTransform, collider, radius, weakPointTransform.GetInstanceID()));
			return radius;
		} 
	}
	//指定したトランスフォームインスタンスIDからキャッシュデータ検索
	private int GetWeakpointIndex(int instanceId)
	{
		// Linear search by instance ID; -1 means not cached.
		for(int i = 0 ; i < weakpoint_cache.Count ; i++)
		{
			if(weakpoint_cache[i].instanceID == instanceId)
			{
				return i;
			}
		}
		//なければ-1
		return -1;
	}

	/// <summary>
	/// World position of the collider's center: the local center is turned by the object's
	/// rotation, then scaled per axis by the lossy scale. Example: center (0,1,0), no rotation and
	/// scale 2 give the position plus (0,2,0). Other collider types and no collider return the
	/// plain position.
	/// </summary>
	public virtual Vector3 GetCollisionCenterPosition()
	{
		if( this.collider != null )
		{
			System.Type type = collider.GetType();
			Vector3 lossyScale = myTransform.lossyScale;
			if( type == typeof( SphereCollider ) )
			{
				SphereCollider sh = collider as SphereCollider;

				var aheadVec = myTransform.rotation * sh.center;

				return myTransform.position + new Vector3( aheadVec.x * lossyScale.x, aheadVec.y * lossyScale.y, aheadVec.z * lossyScale.z );
			}
			else if( type == typeof( CapsuleCollider ) )
			{
				CapsuleCollider ca = collider as CapsuleCollider;
				var aheadVec = myTransform.rotation * ca.center;
				return myTransform.position + new Vector3( aheadVec.x * lossyScale.x, aheadVec.y * lossyScale.y, aheadVec.z * lossyScale.z );
			}
			else if(type == typeof(BoxCollider))
			{
				BoxCollider boxC = collider as BoxCollider;
				var aheadVec = myTransform.rotation * boxC.center;
				return myTransform.position + new Vector3( aheadVec.x * lossyScale.x, aheadVec.y * lossyScale.y, aheadVec.z * lossyScale.z );
			}
		}
		return myTransform.position;
	}

	/// <summary>
	/// Instantiates a shadow under myTransform, scaled so radius becomes its diameter, and returns
	/// it to the caller.
	/// </summary>
	public virtual GameObject SetupShadow(float radius, bool isLocal = false, bool isHeight = false)
	{
		GameObject shadow = (GameObject)Instantiate(Resources.Load("Common/Prefabs/Shadow"));
		
		shadow.transform.parent = myTransform;
		//控えめに
		shadow.transform.localScale = Vector3.one * radius * 2;
		return shadow;
	}

	/// <summary>
	/// Queues loot for Death: gold becomes several coin items, experience one Soul item, and
	/// itemType adds at most one further item, or more coins for Gold.
	/// </summary>
	public void SetupItems(int gold, int exp,
		Refer.ItemType itemType, int itemNum, int cardId, int cardNum,
		int weaponId, int ornamentId, int itemId, int passiveItemId, int spDropId,
		int treasureId, int randomDropGroupId) {

		Item item = null;

		if (gold > 0)
		{
			items.AddRange(CreateGoldDropItems(gold));
		}

		if (exp > 0)
		{
			item = new Item();
			item.type = Refer.ItemType.Soul;
			item.num = exp;
			items.Add(item);
		}

		item = null;
		switch (itemType)
		{
		// With no item type, a positive special drop ID still yields a treasure item.
		case Refer.ItemType.None:
			//宝箱表示
			if (spDropId > 0)			{
				item = new Item();
				item.type = Refer.ItemType.SpecialTreasure;
				item.num = 1;
				item.id = 0;
				item.spId = spDropId;
				item.treasureId = treasureId;
			}
			break;

		case Refer.ItemType.Gold:
			items.AddRange(CreateGoldDropItems(itemNum));
			break;
		case Refer.ItemType.Soul:

			item = new Item();
			item.type = Refer.ItemType.Soul;
			item.num = itemNum;
			break;
		// Other1 queues nothing.
		case Refer.ItemType.Other1:
			break;
		case Refer.ItemType.Card:
			item = new Item();
			item.type = Refer.ItemType.Card;
			item.num = cardNum;
			item.id = cardId;
			break;
		case Refer.ItemType.Weapon:
			item = new Item();
			item.type = Refer.ItemType.Weapon;
			item.num = 1;
			item.id = weaponId;
			break;
		case Refer.ItemType.TownDecoration:
			item = new Item();
			item.type = Refer.ItemType.TownDecoration;
			item.num = 1;
			item.id = ornamentId;
			break;
		case Refer.ItemType.Item:
			item = new Item();
			item.type = Refer.ItemType.Item;
			item.num = 1;
			item.id = itemId;
			break;
		case Refer.ItemType.PassiveItem:
			item = new Item();
			item.type = Refer.ItemType.PassiveItem;
			item.num = 1;
			item.id = passiveItemId;
			break;
		case Refer.ItemType.SpecialTreasure:
			item = new Item();
			item.type = Refer.ItemType.SpecialTreasure;
			item.num = 1;
			item.id = 0;
			item.spId = spDropId;
			item.treasureId = treasureId;
			break;
		case Refer.ItemType.RandomDropAccessory:
			item = new Item();
			item.type = Refer.ItemType.RandomDropAccessory;
			item.num = 1;
			item.id = randomDropGroupId;
			break;
		}

		// Only a created item is queued; the Gold case already added its coins.
		if (item != null)
		{
			items.Add(item);
		}
	}

	//お金のドロップを生成
	protected List<Item> CreateGoldDropItems(int gold)
	{
		// Splits gold into coin items of one random chunk size plus a last item with the rest;
		// zero gold yields no items.
		var results = new List<Item>();

		if(gold == 0)
		{
			return results;
		}
		//個数
		var itemCount = gold / UnityEngine.Random.Range(2, 6);

		// The chunk size is gold divided by a random 2 to 5. Example: 10 gold with divisor 3 gives
		// 3, 3, 3 and a last 1. When the size rounds to 0, as for 1 gold, only the last item is
		// made.
		if(itemCount > 0)
		{
			while(itemCount < gold)
			{
				var selfGold = itemCount;
				var item = new Item();
				item.type = Refer.ItemType.Gold;
				item.num = selfGold;
				gold -= selfGold;
				results.Add(item);
			}
		}

		// The last item holds what the loop left, which for positive gold is between 1 and the
		// chunk size. Example: 4 gold with chunk 2 gives 2 and 2.
		var tmp = new Item();
		tmp.type = Refer.ItemType.Gold;
		tmp.num = gold;
		results.Add(tmp);

		return results;
	}

	//ドロップアイテムを生成
	protected List<Item> CreateHpDropItems(int hp, int num)
	{
		// One HP orb item per num, each carrying hp.
		var results = new List<Item>();
		for (int j = 0; j < num; j++)
		{
			var item = new Item();
			item.type = Refer.ItemType.Hp;
			item.num = hp;
			results.Add(item);
		}
		return results;
	}

	//ドロップアイテムを生成
	protected List<Item> CreateSpDropItems(int sp, int num, Refer.AttackTarget attackTarget = Refer.AttackTarget.Friend)
	{
		// Like CreateHpDropItems for SP, also storing attackTarget as the item's target.
		var results = new List<Item>();
		for (int j = 0; j < num; j++)
		{
			var item = new Item();
			item.type = Refer.ItemType.Sp;
			item.num = sp;
			item.target = (int)attackTarget;
			results.Add(item);
		}
		return results;
	}

	protected virtual void DropItems(Item[] items)
	{
		// Spawns each item, then in time-attack, tower or racing modes adds this object's time
		// score when it is not zero.
		for (int i = 0; i < items.Length; i++)
		{
			var item = items[i];
			DropItem(item);
		}

		// テスト: タイムアタック経過秒数加算
		if (Singleton<InGameManager>.I.IsTimeAttack)
		{
			// The base score is 0, so base objects add no time.
			float timeAttackScore = GetTimeAttackScoreValue();
			if (timeAttackScore != 0)
			{
				DropTimeAttackScore(timeAttackScore, GetCenterPosition());
			}
		}

		// テスト: 討伐戦経過秒数加算
		if (Singleton<InGameManager>.I.IsTowerAttack || Singleton<InGameManager>.I.IsTowerTimeAttack)
		{
			float score = GetTimeAttackScoreValue();
			if (score != 0)
			{
				DropTowerAttackScore(score, GetCenterPosition());
			}
		}

		if(Singleton<InGameManager>.I.IsRacing)
		{
			float timeAttackScore = GetTimeAttackScoreValue();
			if( timeAttackScore != 0 )
			{
				DropRacingScore( timeAttackScore, GetCenterPosition() );
			}
		}
	}

	//ドロップアイテムを生成
	protected void DropItem(Item item)
	{
		// Spawns the pickup object for one item at this object's center, parents it under the
		// stage object root, attaches the item to its DropItem and registers it with StageManager.
		// Null items and types without a case spawn nothing.
		if (item == null) return;

		GameObject tmpItem = null; // ドロップするアイテム
		DropItem dropitemctrl = null;

		switch (item.type)
		{
		case Refer.ItemType.Gold:	// 金
			{
				// Coins, souls, cards and orbs come from the object cache; models made here with
				// Instantiate or new GameObject are not.
				GameObject coins = Resources.Load("Item/Prefabs/coins") as GameObject;
				tmpItem = Singleton<CachedObjectManager>.I.BorrowObject(coins).gameObject;
				tmpItem.transform.position = GetCenterPosition();
				tmpItem.transform.rotation = Quaternion.identity;
			}
			break;
		case Refer.ItemType.Soul:	// 経験値
			{
				GameObject exps = Resources.Load("Item/Prefabs/soul") as GameObject;
				tmpItem = Singleton<CachedObjectManager>.I.BorrowObject(exps).gameObject;
				tmpItem.transform.position = GetCenterPosition();
				tmpItem.transform.rotation = Quaternion.identity;
			}
			break;
		case Refer.ItemType.Card:	// カード
			{
				GameObject cards = Resources.Load("Item/Prefabs/cards") as GameObject;
				tmpItem = Singleton<CachedObjectManager>.I.BorrowObject(cards).gameObject;
				tmpItem.transform.position = GetCenterPosition();
				tmpItem.transform.rotation = Quaternion.identity;
			}
			break;
		case Refer.ItemType.Weapon:	// 武器
			{
				// An empty holder carries the DropItem, with the weapon model as a child.
				tmpItem = new GameObject("DropWeapon");
				dropitemctrl = tmpItem.AddComponent<DropItem>();
				dropitemctrl.Init();

				var model = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(WeaponModel.GetModelPath(item.id, false)), GetCenterPosition(), Quaternion.identity);
				model.transform.parent = tmpItem.transform;
				model.transform.localPosition = Vector3.zero;
				model.transform.localScale = Vector3.one;
				dropitemctrl.model = model;

				//双剣
				var typeId = item.id/ 10000;
				// The weapon type is the item ID divided by 10000. Example: 30012 gives 3. A
				// double-sword drop gets a second model and the two are turned 40 degrees each
				// way.
				if(typeId == (int)Refer.WeaponType.DoubleSword)
				{
					model.transform.localRotation = Quaternion.Euler(0,40,0);

					model = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(WeaponModel.GetModelPath(item.id, true)), GetCenterPosition(), Quaternion.identity);
					model.transform.parent = tmpItem.transform;
					model.transform.localRotation = Quaternion.Euler(0,-40,0);
					model.transform.localPosition = Vector3.zero;
					model.transform.localScale = Vector3.one;
					dropitemctrl.model2 = model;

				}

				// The light sits half a unit along the 3D camera root's forward, or world forward
				// when there is none.
				var dir = Vector3.forward;
				if(Singleton<CameraManager>.I.root3D != null)
				{
					dir = Singleton<CameraManager>.I.root3D.transform.forward;
				}

				var lighting = (GameObject)Instantiate(Resources.Load("Common/Prefabs/DropItemLightUp"), GetCenterPosition(), Quaternion.identity);
				lighting.transform.parent = tmpItem.transform;
				lighting.transform.localPosition = dir * 0.5f;
				lighting.transform.localScale = Vector3.one;
			}
			break;
		case Refer.ItemType.TownDecoration:	// 街装飾
			{
				tmpItem = new GameObject("DropDecoration");
				dropitemctrl = tmpItem.AddComponent<DropItem>();
				dropitemctrl.Init();

				var model = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(BuildingModel.BuildingInfo.GetModelPath("deco_" + item.id.ToString("0000"))), GetCenterPosition(), Quaternion.identity);
				model.transform.parent = tmpItem.transform;
				model.transform.localPosition = Vector3.zero;
				model.transform.localScale = Vector3.one;
				dropitemctrl.model = model;

				var dir = Vector3.forward;
				if(Singleton<CameraManager>.I.root3D != null)
				{
					dir = Singleton<CameraManager>.I.root3D.transform.forward;
				}

				var lighting = (GameObject)Instantiate(Resources.Load("Common/Prefabs/DropItemLightUp"), GetCenterPosition(), Quaternion.identity);
				lighting.transform.parent = tmpItem.transform;
				lighting.transform.localPosition = dir * 0.5f;
				lighting.transform.localScale = Vector3.one;
			}
			break;
		case Refer.ItemType.Item:	// アイテム
			{

				// Here the instantiated model is itself the pickup object.
				tmpItem = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(ItemModel.GetModelPath(item.id)), GetCenterPosition(), Quaternion.identity);
				dropitemctrl = tmpItem.AddComponent<DropItem>();
				dropitemctrl.Init();
				dropitemctrl.model = tmpItem;

				// キャッシュ参照パフォーマンス上げる対策
				bool extDropEffect = true;
				bool addCashExtDropEffect = true;
				// StageManager remembers per item ID whether the model's light child was found, so
				// later drops of that ID skip the Find; a cached false skips the light entirely.
				if (Singleton<StageManager>.I.CasheExtDropEffectCheck.ContainsKey(item.id))
				{
					addCashExtDropEffect = false;
					extDropEffect = Singleton<StageManager>.I.CasheExtDropEffectCheck[item.id];
				}

				if (extDropEffect)
				{
					// The light is switched on and flagged only if the model has that child.
					Transform lighting = tmpItem.transform.Find("DropItemLightUp");
					if (lighting != null)
					{
						lighting.gameObject.SetActive(true);
						dropitemctrl.extEffect = true;
					}

					// キャッシュ参照パフォーマンス上げる対策
					if (addCashExtDropEffect)
					{
						Singleton<StageManager>.I.CasheExtDropEffectCheck.Add(item.id, dropitemctrl.extEffect);
					}
				}
			}
			break;
		case Refer.ItemType.Sp:	// SP
			{
				var sphereSp = Resources.Load("Item/Prefabs/SphereSP") as GameObject;
				tmpItem = Singleton<CachedObjectManager>.I.BorrowObject(sphereSp).gameObject;
				tmpItem.transform.position = GetCenterPosition();
				tmpItem.transform.rotation = Quaternion.identity;
				// Orbs worth 10 or more are doubled in size.
				if (item.num >= 10)
				{
					// 10以上のドロップは大きくする
					tmpItem.transform.localScale *= 2f;
				}
			}
			break;
		case Refer.ItemType.Hp:	// HP
			{
				var sphereHp = Resources.Load("Item/Prefabs/SphereHP") as GameObject;
				tmpItem = Singleton<CachedObjectManager>.I.BorrowObject(sphereHp).gameObject;
				tmpItem.transform.position = GetCenterPosition();
				tmpItem.transform.rotation = Quaternion.identity;
				if (item.num >= 10)
				{
					// 10以上のドロップは大きくする
					tmpItem.transform.localScale *= 2f;
				}
			}
			break;
		case Refer.ItemType.SpecialTreasure:	// 宝箱
			{
				// The treasure model is the pickup, with the light centered on it.
				tmpItem = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(ItemModel.GetSpItemModelPath(item.spId)), GetCenterPosition(), Quaternion.identity);
				tmpItem.transform.localScale = new Vector3(1f, 1f, 1f);

				GameObject lightingObj = (GameObject)Instantiate(Resources.Load("Common/Prefabs/DropItemLightUp"), GetCenterPosition(), Quaternion.identity);
				lightingObj.transform.parent = tmpItem.transform;
				lightingObj.transform.localPosition = Vector3.zero;
				lightingObj.transform.localScale = Vector3.one;

				dropitemctrl = tmpItem.AddComponent<DropItem>();
				dropitemctrl.Init();
				dropitemctrl.model = tmpItem;
			}
			break;
		case Refer.ItemType.PassiveItem:	// パッシブアイテム
			{

				tmpItem = new GameObject("DropPassiveItem");
				dropitemctrl = tmpItem.AddComponent<DropItem>();
				dropitemctrl.Init();

				var model = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(LocationModel.PassiveItemInfo.GetModelAssetPath(item.id)), GetCenterPosition(), Quaternion.identity);
				model.transform.parent = tmpItem.transform;
				model.transform.localPosition = Vector3.zero;
				model.transform.localScale = Vector3.one;
				dropitemctrl.model = model;

				var dir = Vector3.forward;
				if(Singleton<CameraManager>.I.root3D != null)
				{
					dir = Singleton<CameraManager>.I.root3D.transform.forward;
				}

				var lighting = (GameObject)Instantiate(Resources.Load("Common/Prefabs/DropItemLightUp"), GetCenterPosition(), Quaternion.identity);
				lighting.transform.parent = tmpItem.transform;
				lighting.transform.localPosition = dir * 0.5f;
				lighting.transform.localScale = Vector3.one;
			}
			break;
		case Refer.ItemType.RandomDropAccessory:	// ランダム装飾品
			{
				tmpItem = new GameObject("RandomDropAccessory");
				dropitemctrl = tmpItem.AddComponent<DropItem>();
				dropitemctrl.Init();

				GameObject lightingObj = (GameObject)Instantiate(Resources.Load("Common/Prefabs/DropItemLightUp"), GetCenterPosition(), Quaternion.identity);
				lightingObj.transform.parent = tmpItem.transform;
				lightingObj.transform.localPosition = Vector3.zero;
				lightingObj.transform.localScale = Vector3.one;
			}
			break;
		}

		// ドロップアイテム設置
		if (tmpItem == null)
		{
			return;
		}

		// Moved back to the center after reparenting.
		tmpItem.transform.parent = Singleton<InGameManager>.I.objectRoot.transform;
		tmpItem.transform.position = GetCenterPosition();

		// The object may lack a DropItem, in which case the item is not attached.
		DropItem dropItem = tmpItem.GetComponent<DropItem>();
		if (dropItem != null)
		{
			dropItem.m_Item = item;
		}

		if (Singleton<StageManager>.IsValid())
		{
			// Registered whenever StageManager is valid.
			Singleton<StageManager>.I.dropItems.Add(dropItem);
		}
	}

	/// <summary>
	/// Score hooks default to false or 0; GetScoreDestroyValue falls back to GetScoreValue2.
	/// </summary>
	public virtual bool CheckScoreValueType1(int value_type)
	{
		return false;
	}

	public virtual int GetScoreValue1_1(int value_type)
	{
		return 0;
	}
	
	public virtual int GetScoreValue1_2(int value_type)
	{
		return 0;
	}

	public virtual int GetScoreValue2()
	{
		return 0;
	}

	public virtual int GetScoreDestroyValue(int value_type)
	{
		return GetScoreValue2();
	}

	/// <summary>
	/// Gets the time attack score value.
	/// </summary>
	/// <returns>The time attack score value.</returns>
	public virtual float GetTimeAttackScoreValue()
	{
		// Base objects give no time-attack score, so DropItems adds nothing for them.
		return 0;
	}

	/// <summary>
	/// Gets the time attack minus score value.
	/// </summary>
	/// <returns>The time attack minus score value.</returns>
	public virtual float GetTimeAttackMinusScoreValue()
	{ 
		return 0;	// マイナススコアは発生しないため、常に0
	}

	/// <summary>
	/// タイムアタックドロップスコアの表示
	/// </summary>
	/// <param name="addScore">Add score.</param>
	/// <param name="start3DPos">Start3 dpos.</param>
	public void DropTimeAttackScore(float addScore, Vector3 start3DPos)
	{
		// Adds the score to the quest's remaining time and plays the UI effect from start3DPos;
		// the tower and racing variants below do the same with their own effect.
		Singleton<InGameManager>.I.QuestGameRestTime += addScore;
		Singleton<InGameManager>.I.InGameUI.PlayTimeAttackScoreTime(addScore, start3DPos);
	}

	/// <summary>
	/// 討伐戦スコアドロップスコアの表示
	/// </summary>
	/// <param name="addScore">Add score.</param>
	/// <param name="start3DPos">Start3 dpos.</param>
	public void DropTowerAttackScore(float addScore, Vector3 start3DPos)
	{
		Singleton<InGameManager>.I.QuestGameRestTime += addScore;
		Singleton<InGameManager>.I.InGameUI.PlayTowerAttackScoreTime(addScore, start3DPos);
	}

	/// <summary>
	/// Drops the racing score.
	/// </summary>
	/// <param name="addScore">Add score.</param>
	/// <param name="start3DPos">Start3 DPO.</param>
	public void DropRacingScore(float addScore, Vector3 start3DPos, float scaleMin = -1.0f, float scaleMax = -1.0f )
	{
		Singleton<InGameManager>.I.QuestGameRestTime += addScore;
		Singleton<InGameManager>.I.InGameUI.PlayRacingScoreTime(addScore, start3DPos, scaleMin, scaleMax );
	}

	/// <summary>
	/// Radius of this object's collider, worked out once and cached in _radius: sphere or capsule
	/// radius, half the box's horizontal diagonal, the controller radius, or 0 for other types.
	/// Without a collider it returns 0 and caches nothing.
	/// </summary>
	public virtual float GetRadius()
	{
		if(collider != null)
		{
			// A computed radius is 0 or more, so this test passes once it has been set.
			if(_radius > -0.01f)
			{
				return _radius;
			}
			
			System.Type type = collider.GetType();
			if(type == typeof(SphereCollider))
			{
				SphereCollider cl = collider as SphereCollider;
				_radius = cl.radius;
			}
			else if(type == typeof(CapsuleCollider))
			{
				CapsuleCollider ca = collider as CapsuleCollider;
				_radius = ca.radius;
			}
			else if(type == typeof(BoxCollider))
			{
				BoxCollider boxC = collider as BoxCollider;
				Vector3 size = boxC.size;
				size.y = 0;
				_radius = size.magnitude * 0.5f;
			}
			else if(type == typeof(CharacterController))
			{
				CharacterController controller = collider as CharacterController;
				_radius = controller.radius;
			}
			else
			{
				_radius = 0f;
			}
			return _radius;
		}
		//補正
		return 0f;
	}

	/// <summary>
	/// Returns the first descendant named name, scanning in GetComponentsInChildren order and
	/// recursing into each child; parent itself is skipped and null means nothing matched.
	/// </summary>
	public static Transform FindTransformInChildren(Transform parent, string name)
	{
		var childTransforms = parent.GetComponentsInChildren<Transform>();
		foreach (var childTransform in childTransforms)
		{
			if (parent == childTransform) continue;

			if (childTransform.name == name)
			{
				return childTransform;
			}

			Transform result = FindTransformInChildren(childTransform, name);
			if (result != null)
			{
				return result;
			}
		}

		return null;
	}

	//==================
	public virtual DamageData.Efficacy GetDamageEfficary(Refer.WeaponAttribute weaponType)
	{
		// The base efficacy is Normal for every weapon attribute.
		return DamageData.Efficacy.Normal;
	}

	/// <summary>
	/// Attacker-side hooks; ReceiveDamage calls OnHitEvaluateDamage after the victim's HP has
	/// changed.
	/// </summary>
	public virtual void OnHitAttack(StageObject other, DamageData damage)
	{}

	public virtual void OnHitEvaluateDamage(StageObject other, DamageData damage)
	{
	}
	/// <summary>
	/// Shader hooks are empty in the base class.
	/// </summary>
	public virtual void SetupDefaultShader()
	{
	}
	public virtual void SetupTargetShader()
	{
	}
	//最高Priority
	public virtual void SetupManualTargetShader()
	{
	}
	public virtual void SetupStealthShader()
	{
	}
	/// <summary>
	/// Only DAMAGE packets are handled here; true means the packet was handled, false is returned
	/// for any other packet type.
	/// </summary>
	public virtual bool HandleCoopEvent(Coop_Model_Base model)
	{
		PACKET_TYPE type = model.packet_type;
		switch(type)
		{
			case PACKET_TYPE.DAMAGE:
				HandleCoopDamage(model);
				break;
			default:
				return false;
		}
		return true;
	}
	/// <summary>
	/// Applies a received damage packet. The original runs the full Damage path, which also
	/// rebroadcasts while synchronizing; other copies evaluate it directly, play the attacker's
	/// chain effect and check death. Drain is applied in both branches.
	/// </summary>
	DamageData HandleCoopDamage(Coop_Model_Base model)
	{
		//自分シム
		int damageValue;
		Coop_Model_Damage damageModel = model as Coop_Model_Damage;

		DamageData damage = damageModel.ConvertToDamageData(this);

		if(IsOriginal)
		{
			//クリティカルなどのセットはAttacker側で行われている
			damageValue = Damage(damage);
			// Drain uses the damage value actually dealt.
			HandleCoopUpdateDorain(damage, damageValue );
		}
		else
		{
			//ミラー
			damageValue = EvaluateDamageData(damage);
			HandleCoopUpdateDorain(damage, damageValue );

			// The chain effect plays only when the attacker is a Player.
			Player p = damage.Attacker as Player;
			if (p != null)
			{
				p.ChainEffect(damage);
			}

			//死亡判定
			UpdateDie(damage);				
		}
		return damage;
	}
	/// <summary>
	/// Finds the hit row for drain: the drain skill when set, otherwise the hit's skill, then its
	/// first attack entry and the hit index. A missing skill or attack entry, or an index past the
	/// end, skips drain.
	/// </summary>
	void HandleCoopUpdateDorain( DamageData damage, int damageValue )
	{
		// A drain skill ID of 0 or less means no drain skill.
		var skillId = (damage.DrainSkillId <= 0) ? damage.SkillId : damage.DrainSkillId;
		if(!ActionSkillTable.Datas.ContainsKey(skillId))
		{
			return ;
		}
		var skillData = ActionSkillTable.Datas[skillId];
		if(!AttackTable.Datas.ContainsKey(skillData.attackIds[0]))
		{
			return ;
		}
		var attackData = AttackTable.Datas[skillData.attackIds[0]];
		if(damage.HitId < attackData.hitDatas.Count)
		{
			UpdateDrain(damage.Attacker, attackData.hitDatas[damage.HitId], damageValue );
			UpdateDrainSp(damage.Attacker, attackData.hitDatas[damage.HitId], damageValue );
		}
	}

	/// <summary>
	/// Drain hooks are empty in the base class.
	/// </summary>
	protected virtual void UpdateDrain(StageObject attacker, AttackTable.HitData hit, int damageValue)
	{}

	protected virtual void UpdateDrainSp(StageObject attacker, AttackTable.HitData hit, int damageValue)
	{}

	/// <summary>
	/// Follow settings per bullet ID, written by SetShootFollowType and read by Shoot for chasing
	/// bullets.
	/// </summary>
	protected Dictionary<int, ShootFollowInfo> m_ShootFollowInfoMap = new Dictionary<int, ShootFollowInfo>();
	public class ShootFollowInfo
	{
		public int bulletId;
		public Refer.ShootFollowType followType;
		public bool isDestroyOwnerDead;
	}

	/// <summary>
	/// Works out the start position, then passes on to the direction overload. Without a node name
	/// the offset is a direction (w = 0) turned by this object's matrix and added to the center or
	/// the origin, as the weapon says; with a name it is a point (w = 1) in that node's space.
	/// Example: offset (0,0,1), no rotation, unit scale and origin (5,0,0) start at (5,0,1).
	/// </summary>
	public BulletController Shoot( AttackTable.HitData hitData, int type, float speed, float rotateY, string name, Vector3 offset, int attackValue, int hit, bool chaseFlag = false, float distanceDamageRate = 0, float choiceRadius = 10f, bool insideFlag = false, bool normalAttackFlag = false)
	{
		// Nothing is fired when InGameManager is not valid.
		if (!Singleton<InGameManager>.IsValid())
		{
			return null;
		}

		GlobalDataManager.ProjectileWeapon weapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(type);
		if(weapon == null)
		{
			return null;
		}

		Vector3 startPos = Vector3.zero;
		Transform startTransform = this.myTransform;

		if(string.IsNullOrEmpty(name))
		{
			//Worldになおして位置を設定
			//offsetValueを使って任意の位置に生成できるように
			//offsetValueを回転できるようにして使う
			Vector4 aheadVec = myTransform.localToWorldMatrix * new Vector4(offset.x, offset.y, offset.z, 0);

			if(weapon.isStartCenter)
			{
				//武器発射地点から射出する場合
				startPos = GetCenterPosition() + new Vector3(aheadVec.x, aheadVec.y, aheadVec.z);
			}
			else
			{
				//武器発射地点から射出する場合
				startPos = myTransform.position + new Vector3(aheadVec.x, aheadVec.y, aheadVec.z);
			}
		}
		else
		{
			// The named node also becomes the launch transform passed on.
			startTransform = SearchTransform(name);
			//上記計算は別name指定でも使う
			Vector4 aheadVec = startTransform.localToWorldMatrix * new Vector4(offset.x, offset.y, offset.z, 1);
			startPos = new Vector3(aheadVec.x, aheadVec.y, aheadVec.z);
		}

		return Shoot(hitData, type, speed, startPos, rotateY, attackValue, hit, startTransform, chaseFlag, distanceDamageRate, choiceRadius, insideFlag, normalAttackFlag);
	}

	/// <summary>
	/// Chooses the bullet's rotation: manual direction uses the base transform's facing, a living
	/// target is aimed at through its weak point, otherwise the base facing is used; rotateY
	/// degrees around the up axis are added in every case.
	/// </summary>
	public BulletController Shoot(AttackTable.HitData hitData, int type, float speed, Vector3 startPos, float rotateY , int attackValue, int hit, Transform startTransform, bool chaseFlag = false, float distanceDamageRate = 0, float choiceRadius = 10f, bool insideFlag = false, bool normalAttackFlag = false)
	{

		GlobalDataManager.ProjectileWeapon weapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(type);
		if(weapon == null)
		{
			return null;
		}

		//回転の向き計算
		Quaternion startDirection = Quaternion.identity;
		bool useTargetDirection = false;

		//ターゲットの上じゃないかどうかの判断
		if(TargetObject != null && TargetObject.IsAlive())
		{
			useTargetDirection = true;
		}

		var transform = myTransform;
		// The base transform is myTransform unless the shoot node has influence, then the launch
		// transform.
		if(m_isInfluencedShootNode == true)
		{
			transform = startTransform;
		}

		//方向オーバーライド
		if (IsManualDirection)
		{
			startDirection = transform.rotation * Quaternion.Euler(0, rotateY, 0);
		}
		else if (useTargetDirection)
		{
			Vector3 endPos = TargetObject.GetWeakPointPosition(this);
			Vector3 shootForward = endPos - startPos;
			// Horizontal weapons drop the vertical part of the aim.
			if(weapon.isHorizontal)
			{
				shootForward.y = 0;
			}

			// Weapons that do not face the target keep the base facing even when a target exists.
			var lookRotation = weapon.isTargetDirection ? Util.LookRotation(shootForward) : transform.rotation;

			startDirection =  lookRotation * Quaternion.Euler(0, rotateY, 0);
		}
		else
		{	// ターゲットの上じゃない
			startDirection = transform.rotation * Quaternion.Euler(0, rotateY, 0);
		}

		return Shoot(hitData, type, speed, startPos, startDirection, attackValue, hit, startTransform, chaseFlag, distanceDamageRate, choiceRadius, insideFlag, normalAttackFlag);
	}

	//==================
	public BulletController Shoot(AttackTable.HitData hitData, int type, float speed, Vector3 startPos, Quaternion startDirection, int attackValue, int hit, Transform startTransform, bool chaseFlag = false, float distanceDamageRate = 0, float choiceRadius = 10f, bool insideFlag = false, bool normalAttackFlag = false, float ignoreCollisionTime = 0f)
	{
		// Creates and registers the bullet, gives it a layer, controller, collision, sound and
		// trail, then sets it up and marks IsShoot. Returns null when the weapon is unknown or no
		// controller is added.
		GlobalDataManager.ProjectileWeapon weapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(type);
		if(weapon == null)
		{
			return null;
		}

		GameObject bullet = null;

		// A negative prefab ID makes a bare trigger box with a gravity-free rigidbody, its box
		// height taken from player config.
		if (weapon.prefabId < 0)
		{
			bullet = new GameObject("wep_blt_" + weapon.prefabId);
			Rigidbody rb = bullet.AddComponent<Rigidbody>();
			rb.useGravity = false;
			BoxCollider col = bullet.AddComponent<BoxCollider>();
			col.isTrigger = true;

			// 弾の当たり判定はサイズ指定する
			var colliderSize = col.size;
			colliderSize.y = Singleton<GlobalDataManager>.I.m_Player.info.bulletColliderSizeY;
			col.size = colliderSize;

		}
		else
		{
			bullet = Singleton<ProjectileWeaponManager>.I.CreateBullet( weapon.prefabId, startPos, startDirection );

			CharacterUtility.CheckShader(bullet);
		}

		// 以下共通
		bullets.Add(bullet);
		
		// Parented under the stage object root when InGameManager is valid.
		if (Singleton<InGameManager>.IsValid())
		{
			bullet.transform.parent = Singleton<InGameManager>.I.objectRoot.transform;
		}
		
		// With insideFlag, the start is pulled back out of stage geometry through
		// GetInsideBulletPos.
		if(insideFlag)
		{
			bullet.transform.position = GetInsideBulletPos(bullet, startPos);	//位置補正
		}

		// 弾LayerをMonster,Playerに従って設定する
		// どちらでもない場合はStageにする
		int Layer = gameObject.layer;
		// While in the move-outside state, the layer from before that state decides the bullet's
		// layer.
		if (Util.IsValid(StateContext) &&
			StateContext.CurrentState.GetID () == (int)CharacterState.ActionState.MOVEOUTSIDE) {

			PlayerStateMoveOutside playerState = StateContext.CurrentState as PlayerStateMoveOutside;
			Layer = playerState.PrevLayer;
		}

		// Monster bullets go to MonsterAction, player and friend bullets to PlayerAction,
		// stage-object bullets to StageAction; any other layer leaves the bullet's layer as
		// created.
		if (Layer == LayerMask.NameToLayer("Monster"))
		{
			bullet.layer = LayerMask.NameToLayer("MonsterAction");
		}
		else if (Layer == LayerMask.NameToLayer("Player") || Layer == LayerMask.NameToLayer("Friend"))
		{
			bullet.layer = LayerMask.NameToLayer("PlayerAction");
		}
		else if (Layer == LayerMask.NameToLayer("StageObject") || Layer == LayerMask.NameToLayer("BreakableStageObject"))
		{
			bullet.layer = LayerMask.NameToLayer("StageAction");
		}

		BulletController bulletCtrl = null;
		if (!string.IsNullOrEmpty(weapon.scriptName))
		{
			// The controller type is added by its name from the weapon data.
			bulletCtrl = (BulletController)bullet.AddComponent(weapon.scriptName);
			bulletCtrl.SetupBulletController(this, speed, attackValue, hitData, distanceDamageRate, choiceRadius);

			//チェイスして行って欲しい玉
			if(chaseFlag)
			{
				// A chasing bullet follows this object when it is a Player; a follow setting of
				// type Target switches to the current target, and the setting's destroy flag
				// replaces the default true. With no object to follow, no listener is attached.
				StageObject chaseStageObject = this as Player;
				bool isDestroyOwnerDead = true;
				ShootFollowInfo info;
				if (m_ShootFollowInfoMap.TryGetValue(weapon.burretId, out info))
				{
					if (info.followType == Refer.ShootFollowType.Target)
					{
						chaseStageObject = TargetObject;
					}
					isDestroyOwnerDead = info.isDestroyOwnerDead;
				}
				if (chaseStageObject != null)
				{
					FollowBulletListener listener = chaseStageObject.gameObject.AddComponent<FollowBulletListener>();
					listener.Setup(chaseStageObject, bulletCtrl, isDestroyOwnerDead);
				}
			}
		}

		// A bullet without a controller is removed from the list and destroyed.
		if (bulletCtrl == null)
		{
			bullets.Remove(bullet);
			Destroy(bullet);
			return null;
		}

		// The skill ID comes from the current action state; normal attacks force -1.
		bulletCtrl.SkillId = GetCurrentSkillId();
		if(normalAttackFlag)
		{
			bulletCtrl.SkillId = -1;
		}
		bulletCtrl.AttackId = hitData.attackId;

		// Only weapons with no burst entries get an attack collision here.
		if(!weapon.Bursts.Any())
		{
			AttackCollision attackCollision = bullet.AddComponent<AttackCollision>();
			bulletCtrl.attackCollision = attackCollision;
			bulletCtrl.SetupShootAttackCollision(this, weapon.lifeTime, hitData, attackValue, hit);
		}

		//SE
		if(!string.IsNullOrEmpty(weapon.se))
		{
			if(weapon.IsLoopSE)
			{
				Singleton<SoundManager>.I.PlaySplitSE(weapon.se, true, 0, false, true);
			}
			else
			{
				Singleton<SoundManager>.I.PlaySplitSE(weapon.se);
			}
		}

		if(weapon.isTrail)
		{
			GameObject trailObj = (GameObject)Instantiate(Resources.Load("Common/Prefabs/ArrowTrail"));
			trailObj.SetActive(true);
			Transform me = trailObj.transform;
			me.parent = bullet.transform;
			me.localPosition = Vector3.zero;
			me.localScale = Vector3.one;
		}

		bulletCtrl.Setup(weapon, startTransform);

		//発射からこの時間は当たり判定を切る
		if(0f < ignoreCollisionTime)
		{
			// Collision is suspended for this long after launch; zero or less leaves it on.
			bulletCtrl.IgnoreCollision(ignoreCollisionTime);
		}

		IsShoot = true;

		return bulletCtrl;
	}

	/// <summary>
	/// Skill ID of the current action state, or -1 when there is no context, no current state, or
	/// the state is not a CharacterStateAction.
	/// </summary>
	public int GetCurrentSkillId()
	{
		if (StateContext == null)
		{
			return -1;
		}

		if (StateContext.CurrentState == null)
		{
			return -1;
		}

		CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
		if (action == null)
		{
			return -1;
		}

		return action.SkillId;
	}

	//==================
	public bool IsMatchedRerationShip(StageObject target, Relationship.Type type)
	{
		// Uses this object's own team and in-use flag.
		return IsMatchedRerationShip(target, type, TeamID, isUsing);
	}

	/// <summary>
	/// Decides whether target stands in relation type to team teamId. For a Character: an NPC not
	/// in use gets None; the same team is Friend; otherwise, with isUsing, team -1 counts as Friend
	/// and others as Enemy, and without it as Enemy. Placement objects are Friend on the same team,
	/// else Enemy. Example: teamId 1, isUsing true and character team -1 give Friend; with isUsing
	/// false, Enemy.
	/// </summary>
	public static bool IsMatchedRerationShip(StageObject target, Relationship.Type type, int teamId, bool isUsing = false)
	{
		Character c = target as Character;
		if(c != null)
		{
			//自キャラ以外のPlayerキャラは見えすぎないように
			Relationship.Type chType = Relationship.Type.None;

			//見えすぎいるので
			if(c.IsNPC && c.isUsing == false)
			{
				//見えない
			}
			else
			{
				if(teamId == c.TeamID)
				{
					chType = Relationship.Type.Friend;
				}
				else if(isUsing)
				{
					chType = (c.TeamID == -1) ? Relationship.Type.Friend : Relationship.Type.Enemy;
				}
				else
				{
					chType = Relationship.Type.Enemy;
				}
			}
		
			// Asking for None therefore matches a Character only when it is an unused NPC.
			if (type == chType)
			{
				return true;
			}
		}

		PlacementObject po = target as PlacementObject;
		if(po != null)
		{
			Relationship.Type poType = (teamId == po.TeamID) ? Relationship.Type.Friend : Relationship.Type.Enemy;

			if(type == poType)
			{
				return true;
			}
		}

		// Targets matching neither check return false.
		return false;
	}

	/// <summary>
	/// Passes editor gizmo drawing on to the state context.
	/// </summary>
	protected virtual void OnDrawGizmos()
	{
		if ( StateContext != null )
		{
			StateContext.OnDrawGizmos();
		}
	}

	/// <summary>
	/// Shows or hides the overhead name only when one exists.
	/// </summary>
	public void SetActiveUIName(bool isVisible)
	{
		if( nameOverhead != null && nameOverhead.gameObject != null )
		{
			nameOverhead.gameObject.SetActive(isVisible);
		}
	}

	/// <summary>
	/// Which copy of a co-op object this is; read through the IsOriginal family of properties.
	/// </summary>
	public enum CoopModeType
	{
		ORIGINAL,
		MIRROR,
		PUPPET,
		STANDALONE,
	}

	public enum StageObjectType
	{
		None,
		PlacementObject,
		Player,
		Enemy,
	}

	//実際の一撃ダメージからヒール値を計算して設定する
	public virtual HealData CreateHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, int skillId, StageObject target, bool isAddActionSkillUpRate = true, bool isOverFlowHeal = false, bool isTargetOfHpOverflow = false)
	{
		// Builds heal data from this object's attack value and the hit row.
		HealData healData = new HealData(attackValue, hit, this, upRate, isDrawFont, 0, 0, false, isOverFlowHeal, isTargetOfHpOverflow, target);

		return healData;
	}

	//実際の一撃ダメージからヒール値を計算して設定する
	public virtual SpHealData CreateSpHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, StageObject attacker, int skillId, bool isAddActionSkillUpRate = true)
	{
		// SP heal, SP damage and burst-gauge data are built the same way from the attack value.
		return new SpHealData(attackValue, hit, upRate, isDrawFont, attacker, false);
	}

	//実際の範囲ダメージからSP値を計算する
	public virtual SpDamageData CreateSpDamageData(AttackTable.HitData hit, float upRate, bool isDrawFont, Vector3 attackerPosition)
	{
		return new SpDamageData(attackValue, hit, upRate, isDrawFont, attackerPosition);
	}

	// 痛恨の一撃
	public virtual BurstGaugeHealData CreateBurstGaugeHealData(AttackTable.HitData hit, float upRate, StageObject attacker, int skillId, bool isAddActionSkillUpRate = true)
	{
		return new BurstGaugeHealData(attackValue, hit, upRate, attacker);
	}

	/// <summary>
	/// Memoizes the AI attack value by skill ID alone, so the value computed with the first target
	/// is returned for later targets until the cache is cleared.
	/// </summary>
	public virtual int GetCachedSkillAttackValueForAI(ActionSkillTable.Data asData, StageObject target)
	{
		var skillId = asData.skillId;
		if (_cachedSkillAttackValueDic.ContainsKey(skillId))
		{
			return _cachedSkillAttackValueDic[skillId];
		}
		
		int total = ActionSkillTable.CalculateAttackValueForAI(attackValue, 0, asData, 0, 0, this, target);

		// Stored so the next query for this skill skips the calculation.
		_cachedSkillAttackValueDic[skillId] = total;

		return total;
	}

	//tableを変えた時に呼ぶ
	public void ClearCachedSkillAttackValueForAI()
	{
		// Also runs whenever AttackValue changes to a different value.
		_cachedSkillAttackValueDic.Clear();
	}

	/// <summary>
	/// Stealth, mimicry and the prediction check default to false.
	/// </summary>
	public virtual bool IsMimicry(Character finder)
	{
		return false;
	}

	public virtual bool IsStealth()
	{
		return false;
	}

	public virtual bool IsPredactionUnableAct()
	{
		return false;
	}

	/// <summary>
	/// Looks up the Animation component on each call.
	/// </summary>
	public Animation GetAnimation()
	{
		return GetComponent<Animation>();
	}

	/// <summary>
	/// Does nothing without a bar.
	/// </summary>
	public void SetupIcon(UI_Life.IconType icon)
	{
		if(null == hpBar)
		{
			return ;
		}
		hpBar.SetupIcon(icon);
	}

	/// <summary>
	/// The base priority is 0.
	/// </summary>
	public virtual float GetPriorityScore()
	{
		return 0f;
	}

	//download対応で追加
	public virtual AttackTable.Data getAttackTableData()
	{
		// The base returns no attack table.
		return null;
	}

	public virtual bool IsMyChara()
	{
		return false;
	}

	/// <summary>
	/// Per-element visibility flags, all visible at start; indexes past the end read as false and
	/// writes to them are ignored.
	/// </summary>
	protected bool[] elementBlockVisibleList = new bool[6] {true, true, true, true, true, true};
	public bool IsVisibleElementBlock(int elem)
	{
		if(elem >= this.elementBlockVisibleList.Length)
		{
			return false;
		}
		return this.elementBlockVisibleList[elem];
	}
	protected void SetVisibleElementBlock(int elem, bool visible)
	{
		if(elem >= this.elementBlockVisibleList.Length)
		{
			return ;
		}
		this.elementBlockVisibleList[elem] = visible;
	}

	/// <summary>
	/// The same rules for weapon attributes, with five entries.
	/// </summary>
	protected bool[] weaponAttributeBlockVisibleList = new bool[5] {true, true, true, true, true};
	public bool IsVisibleWeaponAttributeBlock(int attr)
	{
		if(attr >= this.weaponAttributeBlockVisibleList.Length)
		{
			return false;
		}
		return this.weaponAttributeBlockVisibleList[attr];
	}
	protected void SetVisibleWeaponAttributeBlock(int attr, bool visible)
	{
		if(attr >= this.weaponAttributeBlockVisibleList.Length)
		{
			return ;
		}
		this.weaponAttributeBlockVisibleList[attr] = visible;
	}	

	/// <summary>
	/// Pulls a bullet's start point out of stage geometry: a ray from this object toward pos is
	/// cast over stage layers and, on a hit, the point moves back from the hit by twice the
	/// bullet's radius plus 0.1, with y kept at 0 or above.
	/// </summary>
	protected Vector3 GetInsideBulletPos(GameObject bullet, Vector3 pos)
	{
		if(bullet == null)
		{
			return pos;
		}
		// The radius comes from a capsule, else from half a box's x size, else 0.
		float col_r = 0.0f;
		CapsuleCollider col = bullet.GetComponent<CapsuleCollider>();
		if(col != null)
		{
			col_r = col.radius;
		}
		else
		{
			BoxCollider col_b = bullet.GetComponent<BoxCollider>();
			if(col_b != null)
			{
				col_r = col_b.size.x / 2;
			}
		}

		Vector3 setPos = pos;

		//Rayを上に設定する
		int layerMask = 0;
		// The & 31 keeps each shift inside a 32-bit mask.
		layerMask |= 1 << (LayerMask.NameToLayer("Stage") & 31);
		layerMask |= 1 << (LayerMask.NameToLayer("StageAction") & 31);
		layerMask |= 1 << (LayerMask.NameToLayer("StageObject") & 31);
		layerMask |= 1 << (LayerMask.NameToLayer("BreakableStageObject") & 31);
		layerMask |= 1 << (LayerMask.NameToLayer("StageCharaHit") & 31);
		layerMask |= 1 << (LayerMask.NameToLayer("HitStageOnly") & 31);

		Vector3 targetVec = setPos - myTransform.position;
		Ray ray = new Ray(myTransform.position , targetVec);
		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(ray, out hit, targetVec.magnitude, layerMask))
		{
			//何か隠れている
			Vector3 revisePos = hit.point - targetVec.normalized * (col_r * 2 + 0.1f);
			// Example: a wall 3 units away and radius 0.25 remove 0.6, so the start lands 2.4
			// units out.
			revisePos.y = Mathf.Max(0,revisePos.y);
			setPos = revisePos;
		}

		return setPos;
	}

	/// <summary>
	/// Reports to the quest-type event controller only when one exists.
	/// </summary>
	protected void OnStageObjectEvent()
	{
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestTypeEventController != null)
		{
			Singleton<InGameManager>.I.QuestTypeEventController.OnStageObjectEvent(this);
		}
	}

	/// <summary>
	/// Compares HP with hpValue either as a raw value or as a percent of max HP. Example: 300 of
	/// 1200 HP is 25, so LessEqual 30 is true. A comparer not listed leaves the result false.
	/// </summary>
	protected bool CheckHpCondition(float hpValue, AISystem.ValueType valueType, AISystem.FloatComparer comparer)
	{
		// 自分のHP値
		float stageObjectHpValue = ((int)valueType == (int)AISystem.ValueType.Value) ? Hp : HpRate * 100.0f;		
		
		bool judge = false;
		switch(comparer)
		{
			case AISystem.FloatComparer.Greater:
			{
				judge = stageObjectHpValue > hpValue;
			}
			break;
			case AISystem.FloatComparer.Less:
			{
				judge = stageObjectHpValue < hpValue;
			}
			break;
			case AISystem.FloatComparer.GreaterEqual:
			{
				judge = stageObjectHpValue >= hpValue;
			}
			break;
			case AISystem.FloatComparer.LessEqual:
			{
				judge = stageObjectHpValue <= hpValue;
			}
			break;
		}
		
		return judge;
	}

	/// <summary>
	/// Job queries default to false.
	/// </summary>
	public virtual bool IsAdvancedJob()
	{
		return false;
	}

	public virtual bool IsStyleJob()
	{
		return false;
	}

	/// <summary>
	/// A rate of 1 leaves received damage unchanged.
	/// </summary>
	public virtual float ReceiveDamageUpRate()
	{
		return 1f;	// 上乗せ補正なし
	}

	/// <summary>
	/// Forwards the all-character no-damage request to InGameManager with this object as requester.
	/// </summary>
	protected void RequestAllCharacterNoDamage(bool isActive)
	{
		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}
		Singleton<InGameManager>.I.RequestAllNoDamage(isActive, this);
	}

	/// <summary>
	/// Only a Monster_MajinBase can absorb an element, and only its own AbsorbElement.
	/// </summary>
	public bool IsAbsorptElement(Refer.ElementType type)
	{
		var enemy = this as Monster_MajinBase;
		if (enemy == null)
		{
			return false; 
		}

		return enemy.AbsorbElement == type;
	}

	/// <summary>
	/// Expects args as the bullet ID (int), the follow type name (string) and the
	/// destroy-with-owner flag (bool); a later call for the same ID replaces the entry.
	/// </summary>
	public void SetShootFollowType(object[] args)
	{
		var bulletId = (int)args[0];
		var followTypeStr = (string)args[1];
		var isDestroyOwnerDead = (bool)args[2];

		// Enum.Parse throws for a name that is not a ShootFollowType member.
		Refer.ShootFollowType followType = (Refer.ShootFollowType)System.Enum.Parse(typeof(Refer.ShootFollowType), followTypeStr);
		
		this.m_ShootFollowInfoMap[bulletId] = new ShootFollowInfo()
		{
			followType = followType,
			isDestroyOwnerDead = isDestroyOwnerDead,
		};
	}

	public void SetInfluencedShootNode(bool flag)
	{
		this.m_isInfluencedShootNode = flag;
	}
	/// <summary>
	/// Per-object random source; null until InitRandom runs.
	/// </summary>
	System.Random m_random;
	public System.Random GetRandom()
	{
		return m_random;
	}
	/// <summary>
	/// The same seed gives the same sequence each time.
	/// </summary>
	public virtual void InitRandom(int seed)
	{
		m_random = new System.Random(seed);
	}
}
