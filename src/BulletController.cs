/*
 * Drives a fired projectile in Unity, from being set up through moving, hitting, bursting into
 * area attacks and being destroyed. The shooter calls Setup with the weapon data, then
 * SetupBulletController with its speed and damage modifiers. Every frame, Update advances the
 * timer, sets the velocity once the delay has passed, and fires time-based sub bullets. Trigger
 * contacts pass through layer and component filters before reaching OnHit. OnHit then either
 * removes the bullet once it has used up its hits, or starts a burst. A burst is either a single
 * enlarged box collider (BurstOne) or a timed sequence of separate burst collisions run as a
 * coroutine (BurstMulti). The damage modifiers copied at setup are passed on to every burst
 * collision.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 弾丸制御クラス
/// </summary>
public partial class BulletController : MonoBehaviour
{
    public const int SameBulletMax = 3;

    public List<int> burstIndexs; // どのバーストNoが発砲済みかを記憶するので

    /// <summary>
    /// BasisDataで設定されている弾速のコピー
    /// </summary>
	protected float initSpeed;

    /// <summary>
    /// 現在の弾速で弾丸受発射時に設定される、必要に応じて減速加速可能にしている。
    /// </summary>
	protected float speed;

    /// <summary>
    /// 弾丸の撃ち主
    /// </summary>
	protected StageObject shooter;
    public Transform myTransform;

    /// <summary>
    /// ヒットオーダーの値
    /// </summary>
    protected int offsetOrderId;
    public virtual bool DoesKeepOnStageChange => false;

    /// <summary>
    /// 当たり判定コンポーネント
    /// </summary>
    [HideInInspector]
    public AttackCollision attackCollision;

    // 弾丸ステータスデータ
    [HideInInspector]
    public GlobalDataManager.ProjectileWeapon weaponData;

    /// <summary>
    /// 弾を発祥元スキル
    /// </summary>
    public int SkillId;

    /// <summary>
    /// 弾を発射したときの攻撃モーションid
    /// </summary>
    public int AttackId;

    /// <summary>
    /// 最終攻撃アクション終盤時ステータスアップ効果値
    /// </summary>
    public float ActionUpRateToTheEnd;

    /// <summary>
    /// スキルで使用したスキルポイント
    /// </summary>
    public int usedSpBySkill;

    /// <summary>
    /// スキルの火力上昇効果値
    /// </summary>
	public float skillDamageUpRate;

    /// <summary>
    /// ソウルブースト火力上昇効果値
    /// </summary>
    public float soulBoostDamageUpRate;

    /// <summary>
    /// 拒絶復讐火力上昇効果値
    /// </summary>
    public float rejectBurstDamageUpRate;

    /// <summary>
    /// 射線上の敵ダメージ増加効果値
    /// </summary>
    private float distanceDamageRate;
    public float Speed {
        get
        {
            return speed;
        }
        set
        {
            speed = value;
        }
    }
    public StageObject Shooter
    {
        get
        {
            return shooter;
        }
        set
        {
            shooter = value;
        }
    }
    public int OffsetOrderId {
        get
        {
            return offsetOrderId;
        }
        set
        {
            offsetOrderId = value;
        }
    }

    public bool IsMoving { get; protected set; }

    public int ChainDamageNum { get; set; }

    public float timer;

    /// <summary>
    /// 弾がバーストして移動するか
    /// </summary>
    protected bool isBurstedMove;

    /// <summary>
    /// 弾がバーストしているか
    /// </summary>
    protected bool isBursted;

    /// <summary>
    /// バースト時のboxコライダー
    /// </summary>
    protected BoxCollider boxCollider;

    /// <summary>
    /// ステージ衝突判定用コライダー
    /// </summary>
    protected BoxCollider stageHitBoxCollider;

    /// <summary>
    /// 弾丸が当たった回数
    /// </summary>
    protected int hitCount;

    public bool IsBursted { get { return isBursted; } }

    protected bool IsInvokedOnBurst;

    private int attackBoostValue;
    public int AttackBoostValue
    {
        get { return attackBoostValue; }
        set { attackBoostValue = value; }
    }

    public virtual bool IsValidAttackCollision { get { return true; } }

    public Transform burstTransformParent;
	private const float DISTANCE_DAMAGE_MAX_RATE = 3.0f; // 距離ダメージの最大補正値

	public int bulletId = -1;
	public int ChargeMode = -1;

	protected float choiceRadius = 10.0f; // ターゲット判定の範囲

	protected delegate void BurstDelegate(Collider collider);
	protected BurstDelegate burstDelegate;

	public float burstLimitTime = -1;
    public float burstSpeed = 1.0f;
    // 一発目が爆発したときに消えるまで時間
    protected float removeTimeOnBurstOne = 0.5f;

    public Vector3 burstTransformPosition = Vector3.zero;
    public Quaternion burstTransformRotationOffset = Quaternion.identity;
    public Vector3 acTransformPosition = Vector3.zero;
    
    /// <summary>
    /// Tracks one sub-bullet entry. For a time-based entry, waitTime counts down to its next shot
    /// and count records how many have been fired. Entries whose bullet has a BurstNo of 0 or more
    /// are instead fired from the burst code.
    /// </summary>
    protected class SubBulletInfo
	{
		public float waitTime;
		public int count;
		public GlobalDataManager.ProjectileWeapon.Bullet bullet;
    };
	
	protected List<SubBulletInfo> subBulletInfos = new List<SubBulletInfo>();
	
	/// <summary>
	/// The burst box is square on the ground plane, with burstRange on both x and z. A non-positive
	/// burstHeight keeps the collider's current height, so burstRange 6 with burstHeight 0 on a box
	/// 2 high gives (6, 2, 6).
	/// </summary>
	protected virtual Vector3 GetBurstSize()
	{
		float y = 0 < weaponData.burstHeight ? weaponData.burstHeight : boxCollider.size.y;
		return new Vector3(weaponData.burstRange, y, weaponData.burstRange);
	}

	protected System.Action onDestroyCallBack;
	public void SetDestroyCallBack(System.Action onDestroy)
	{
		onDestroyCallBack = onDestroy;
	}

	protected System.Action<BulletController, Collider> onTriggerEnterCallBack;
	public void SetTriggerEnterCallBack(System.Action<BulletController, Collider> onTriggerEnter)
	{
		onTriggerEnterCallBack = onTriggerEnter;
	}

	protected System.Action<BulletController> onBurstCallBack;
	public void SetOnBurstCallBack(System.Action<BulletController> onBurst)
	{
		onBurstCallBack = onBurst;
	}

	/// <summary>
	/// Caches the transform and seeds prevPosition so the first LateUpdate compares against the
	/// spawn point. If a child named StageColider has a BoxCollider, a listener is added to it so
	/// that stage contacts on that child arrive through OnHitStage.
	/// </summary>
	protected virtual void Awake()
	{
		myTransform = this.transform;
		prevPosition = myTransform.position;

		IsMoving = false;
		stageHitBoxCollider = null;
		Transform obj = myTransform.Find("StageColider");
		if(null != obj)
		{
			stageHitBoxCollider = obj.GetComponent<BoxCollider>();
			if(null != stageHitBoxCollider)
			{
				BulletStageHitListener listener = stageHitBoxCollider.gameObject.AddComponent<BulletStageHitListener>();
				listener.SetHitDelegete(OnHitStage);
			}
		}
    }
	
    protected virtual void Start () 
    {
    }
	
    protected virtual void OnDisable()
    {
    }

	/// <summary>
	/// Runs the destroy callback at most once because it is cleared after the call. Also removes
	/// this object from the shooter's bullet list so that RemoveBulletCounter stops counting it.
	/// Stops the looping jingle only if the jingle currently playing is this weapon's own sound.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (null != onDestroyCallBack)
		{
			onDestroyCallBack();
			onDestroyCallBack = null;
		}

		if ((null != shooter) && (shooter.bullets.Contains(gameObject)))
		{
			shooter.bullets.Remove(gameObject);
		}

		if (weaponData.IsLoopSE)
		{
			if (Singleton<SoundManager>.I.IsPlayingJingle(weaponData.se))
			{
				Singleton<SoundManager>.I.StopJingle();
			}
		}
	}
	
	/// <summary>
	/// Must run before the bullet moves. It decides how lifetime ends and builds the sub-bullet
	/// queue that both Update and the burst code use.
	/// </summary>
	public virtual void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
		this.weaponData = weaponData;

		if (null != attackCollision)
		{
			attackCollision.isDistanceAttenator = weaponData.isDistanceAttenator;
            attackCollision.bulletComponent = this;
		}

		// The test matches IsBurst. When an attack collision exists, its lifetime end triggers
		// OnBurst instead of destroying the object. Otherwise the weapon lifetime becomes
		// burstLimitTime, and CalcTime checks that value every frame.
		if ( ( 0 < weaponData.burstRange )
		||(weaponData.Bursts.Any() == true) )
		{
            if ( attackCollision != null )
            {
                attackCollision.isLifeTimeEndDestroy = false;
                attackCollision.onLifeTimeEnd = this.OnBurst;
            }
            else
            {
    			burstLimitTime = weaponData.lifeTime;
            }
		}
		foreach (GlobalDataManager.ProjectileWeapon.Bullet bullet in weaponData.Bullets)
		{
			// Skips the entry whose id is the weapon's own bullet, so the bullet does not spawn a
			// copy of itself.
			if (weaponData.burretId == bullet.BulletId) continue;
			SubBulletInfo bulletInfo = new SubBulletInfo();
			bulletInfo.count = 0;
			bulletInfo.bullet = bullet;
			// A burst-linked entry starts with waitTime 0, because any delay for it is measured
			// against the burst's own WaitTime in BurstMultiImpl.
			if (0 <= bullet.BurstNo)
			{
				bulletInfo.waitTime = 0.0f;
			}
			else
			{
				bulletInfo.waitTime = bullet.WaitTime;
			}
			subBulletInfos.Add(bulletInfo);
		}
	}

	/// <summary>
	/// Tints every material on child renderers, but only in co-op mode and only when the shooter is
	/// a puppet. In Unity, reading Renderer.materials gives per-renderer material instances, so
	/// other objects that share the material are not recolored.
	/// </summary>
	public void SetupPuppetColor(string colorPropertyName, Color blendColor)
	{
	    if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
	    {
		    if (shooter.IsPuppet)
		    {
			    Renderer[] renderers = GetComponentsInChildren<Renderer>();

			    foreach (Renderer renderer in renderers)
			    {
			        foreach (Material material in renderer.materials)
			        {
			            material.SetColor(colorPropertyName, blendColor);
			        }
			    }
	        }
	    }
	}
	
    private float currentTimeUp = 0.0f;
    public float delay = 0.0f;
    /// <summary>
    /// Movement waits until currentTimeUp reaches delay. With delay 0.3, velocity is first applied
    /// on the frame where the accumulated time is at least 0.3. Sub bullets and the burst timer run
    /// from the first frame either way.
    /// </summary>
    protected virtual void Update()
	{
		CalcTime();
		if (currentTimeUp >= delay) {
			SetUpdateVelocity();
		}
		SubBulletUpdate();
        currentTimeUp += Singleton<TimeManager>.I.DeltaTime3D;
	}

    protected virtual void FixedUpdate()
    {
    }

    /// <summary>
    /// A burstLimitTime of zero or less turns this check off. Once timer passes the limit, OnBurst
    /// is called every frame, and its IsInvokedOnBurst guard keeps the burst itself from repeating.
    /// </summary>
    protected virtual void CalcTime()
	{
        timer += Singleton<TimeManager>.I.DeltaTime3D;
		if (0 < burstLimitTime)
		{
			if (burstLimitTime < timer)
			{
                OnBurst();
            }
		}
    }

    protected virtual void SetUpdateVelocity()
    {
        // Velocity is reapplied every frame from the current forward direction and speed, so
        // turning the transform or changing Speed takes effect at once. Kinematic bodies and speed
        // 0, such as after BurstOne, are left alone.
        if (rigidbody.isKinematic == false && speed > 0.0f) {
            rigidbody.velocity = myTransform.forward * speed;
        }
    }

    /// <summary>
    /// 移動方向等確認
    /// </summary>
    protected Vector3 prevPosition;
    /// <summary>
    /// Runs after movement, so IsMoving reports whether the position changed since the previous
    /// frame.
    /// </summary>
    protected virtual void LateUpdate()
    {
        if (null != myTransform)
        {
			IsMoving = (prevPosition != myTransform.position);
			prevPosition = myTransform.position;
        }
    }
	
	/// <summary>
	/// Handles only time-based entries. Each one counts down and fires when its waitTime reaches
	/// zero or below, then waits Interval before the next shot.
	/// </summary>
	protected virtual void SubBulletUpdate()
	{
		foreach (SubBulletInfo bulletInfo in subBulletInfos)
		{
			if (0 <= bulletInfo.bullet.BurstNo) continue;
			
			if (bulletInfo.count >= bulletInfo.bullet.Count) continue;
			
			bulletInfo.waitTime -= Singleton<TimeManager>.I.DeltaTime3D;
			
			if (0.0f >= bulletInfo.waitTime)
			{
				ShootSubBullet(bulletInfo);
			}
		}
		
		// Finished entries are pruned after the loop, because removing them inside the foreach
		// would break the enumeration. This also drops burst-linked entries once ShootSubBullet
		// has set their count to Count.
		subBulletInfos.RemoveAll(o => o.bullet.Count <= o.count);
	}
	
	/// <summary>
	/// Time-based entries spawn one sub bullet per call and rearm with Interval. Burst-linked
	/// entries spawn their whole set at once and are marked finished by setting count to Count.
	/// </summary>
	protected virtual void ShootSubBullet(SubBulletInfo bulletInfo)
	{
		if (null == bulletInfo)
		{
			return;
		}

		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}

		if (0 > bulletInfo.bullet.BurstNo)
		{
            Singleton<InGameManager>.I.ShootSubBulletInstant(Shooter, this, bulletInfo.bullet);
			++bulletInfo.count;
			bulletInfo.waitTime = bulletInfo.bullet.Interval;
		}
		else
		{
            Singleton<InGameManager>.I.ShootSubBulletAll(Shooter, this, bulletInfo.bullet);
			bulletInfo.count = bulletInfo.bullet.Count;
		}
	}
	
	/// <summary>
	/// Marks the attack as flying and loads its attacker, hit data, lifetime, value and hit count.
	/// Without an attack collision it does nothing.
	/// </summary>
	public virtual void SetupShootAttackCollision(StageObject attacker, float acLifeTime, AttackTable.HitData hitData, int attackValue, int hit)
	{
		if (null == attackCollision) return;
		
		attackCollision.attack.IsFlying = true;
		
		attackCollision.SetupAttacker(attacker);
		attackCollision.hit = hitData;
		attackCollision.SetCollisionData(acLifeTime, attackValue, hit);
	}
	
	/// <summary>
	/// Resets every modifier first, so a bullet that is reused keeps nothing from its previous
	/// shot. Only a Player shooter then fills them in. For other shooters the distanceDamageRate
	/// argument is ignored and the distance bonus stays 0.
	/// </summary>
	public virtual void SetupBulletController(StageObject shooter, float speed, int nowAttackValue, AttackTable.HitData hitData, float distanceDamageRate = 0.0f, float choiceRadius = 10.0f)
	{
			this.shooter = shooter;
			this.speed = speed;
			this.initSpeed = speed;
ActionUpRateToTheEnd = 0.0f;
ChargeMode = -1;
usedSpBySkill = 0;
skillDamageUpRate = 0.0f;
soulBoostDamageUpRate = 0.0f;
rejectBurstDamageUpRate = 0.0f;
ChainDamageNum = 0;
attackBoostValue = 0;
this.distanceDamageRate = 0.0f;
this.choiceRadius = choiceRadius;

            Player player = this.shooter as Player;
            if ( player != null )
			{
				ActionUpRateToTheEnd = player.ActionUpRateToTheEnd;
				ChargeMode = player.ActionChargeMode;
				usedSpBySkill = player.UsedSpBySkill;

				// The chain count is copied only when the hit data carries this particular effect
				// code.
				if (hitData != null && hitData.effect == 168)
				{
					ChainDamageNum = player.ChainCount;
				}

				if ( hitData != null )
				{
					skillDamageUpRate = player.GetSkillAtkUpTimesRate(hitData);
					soulBoostDamageUpRate = player.GetSoulBoostDamageRate(hitData);
				}

				if( player.GetSkillAtkChainDamageUp != null )
				{
					skillDamageUpRate += player.GetSkillAtkChainDamageUp.GetNormalDamageUpRate();
				}

				rejectBurstDamageUpRate = player.GetRejectBurstDamageRate();
	            this.distanceDamageRate = distanceDamageRate;

	            // Keeps only a gain over the player's base attack. For example, nowAttackValue 120
	            // against AttackValue 100 stores 20, and a lower value stores 0.
	            if (player.AttackValue > 0 && nowAttackValue > 0)
	            {
					attackBoostValue = nowAttackValue - player.AttackValue;
					attackBoostValue = Math.Max(0, attackBoostValue);  //下降しなくていいです
	            }
			}
	}

	/// <summary>
	/// When the child stage collider exists, contacts with Stage and StageObject on the main
	/// trigger are dropped. Those contacts then reach OnHit only through OnHitStage on the child.
	/// </summary>
	protected virtual bool IsInvalidStageCollision(Collider collider)
	{
		if (null == stageHitBoxCollider)
		{
			return false;
		}

		if (collider.gameObject.layer == LayerMask.NameToLayer("Stage"))
		{
			return true;
		}

		if (collider.gameObject.layer == LayerMask.NameToLayer("StageObject"))
		{
			return true;
		}
		
		return false;
	}

	protected virtual bool IsStageCollision(Collider collider)
	{
		// ステージ以外には当たらない
		if (collider.gameObject.layer == LayerMask.NameToLayer("Stage"))
		{
			return true;
		}
		return false;
	}

	protected Type[] InvalidPlayerActionCollisionStageObjects = new Type[]
	{
		typeof(BearTrap),
		typeof(Pitfall),
		typeof(RuleFloorObject),
		typeof(BeltConveyor),
		typeof(AttractPlayerObjectBase),
		typeof(Fountain),
		typeof(PlacementObjectNoHitShadowClone),
		typeof(MoveFloor),
		typeof(PlaceEffectObject),
		typeof(SlipDamageSpot),
		typeof(AffectingObject),
		typeof(TakeOffPoint),
	};

	protected Type[] InvalidMonsterActionCollisionStageObjects = new Type[]
	{
		typeof(RuleFloorObject),
		typeof(AttractPlayerObjectBase),
		typeof(Fountain),
		typeof(MoveFloor),
		typeof(PlaceEffectObject),
		typeof(SlipDamageSpot),
		typeof(AffectingObject),
		typeof(TakeOffPoint),
	};

	/// <summary>
	/// Returns true only for a StageObject-layer collider that has a component of one of the listed
	/// types. Player bullets pass through those objects.
	/// </summary>
	protected virtual bool IsInvalidPlayerActionCollisionStageObjects(Collider collider)
	{
		if (collider.gameObject.layer != LayerMask.NameToLayer("StageObject"))
		{
			return false;
		}

		var gameObject = collider.gameObject;
		foreach (var type in InvalidPlayerActionCollisionStageObjects)
		{
			Component component = gameObject.GetComponent(type);
			if (null != component)
			{
				return true;
			}
		}

		return false;
	}

	protected virtual bool IsInvalidMonsterActionCollisionStageObjects(Collider collider)
	{
		if (collider.gameObject.layer != LayerMask.NameToLayer("StageObject"))
		{
			return false;
		}

		var gameObject = collider.gameObject;
		foreach (var type in InvalidMonsterActionCollisionStageObjects)
		{
			Component component = gameObject.GetComponent(type);
			if (null != component)
			{
				return true;
			}
		}

		return false;
	}

	//目的:弾丸の当たり判定レイヤーを判定
	protected virtual bool IsValidCollision(Collider collider)
	{
		if (IsStageCollision(collider))
		{
			return true;
		}

		int layerID = collider.gameObject.layer;

		if (gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
		{
			if (IsHitLayerMonsterBullet(layerID))
			{
				if (IsInvalidMonsterActionCollisionStageObjects(collider))
				{
					return false;
				}
				return true;
			}
		}
		else if (gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
		{
			if ( ( layerID == LayerMask.NameToLayer("Monster") ) || ( layerID == LayerMask.NameToLayer("StageObject") ) || ( layerID == LayerMask.NameToLayer("BreakableStageObject") ) )
			{
				if (IsInvalidPlayerActionCollisionStageObjects(collider))
				{
					return false;
				}
				return true;
			}
		}
		else if (gameObject.layer == LayerMask.NameToLayer("StageAction"))
		{
			var placementObject = shooter as PlacementObject;
			if (placementObject != null)
			{
				if (placementObject.IsAttackableToMonster() && layerID == LayerMask.NameToLayer("Monster"))
				{
					return true;
				}
			}

			if (IsHitLayerStageObjectBullet(layerID)
			&& (shooter.gameObject != collider.gameObject))
			{// 設置物からのダメージがあります
				return true;
			}
		}

		return false;
    }

	protected virtual bool IsHitLayerStageObjectBullet(int layerId)
	{
		return layerId == LayerMask.NameToLayer("Player") || layerId == LayerMask.NameToLayer("StageObject") || layerId == LayerMask.NameToLayer("BreakableStageObject") || layerId == LayerMask.NameToLayer("Friend");
	}

	protected virtual bool IsHitLayerMonsterBullet(int layerId)
	{
	    return layerId == LayerMask.NameToLayer("Player") || layerId == LayerMask.NameToLayer("StageObject") || layerId == LayerMask.NameToLayer("Friend");
	}

	//目的:偏差射撃スキル追尾対象をモンスターにするため
	public bool IsHitPursuitTarget()
	{
		if (gameObject != null)
		{
			if (gameObject.layer != LayerMask.NameToLayer("PlayerAction"))
			{
				return false;
			}
		}

		if (beforeHitCollider == null)
		{
			return false;
		}

		int layerID = beforeHitCollider.gameObject.layer;
		bool placementObject = beforeHitCollider.gameObject.GetComponent<PlacementObject>() != null;
		if ((layerID == LayerMask.NameToLayer("Monster")) && !placementObject)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// The trigger callback runs before any filtering, so it sees every contact, including ones
	/// that are then ignored.
	/// </summary>
	protected virtual void OnTriggerEnter(Collider col)
	{
		if (null != onTriggerEnterCallBack)
		{
			onTriggerEnterCallBack(this,col);
		}

		// 除外判定
		if (IsInvalidStageCollision(col))
		{
			return;
		}

		// 有効な衝突判定かを確認
		if (IsValidCollision(col))
		{
			OnHit(col);
		}
	}

	public virtual bool IsIgnorableFieldBullet()
	{
		return false;
	}

	/// <summary>
	/// Returns true only when a bullet not on the PlayerAction layer overlaps an enemy-team attack
	/// whose hit data is the common-delete effect aimed at enemy bullets.
	/// </summary>
	protected bool IsDeleteCollider(Collider col)
	{
		if (gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
		{
			return false;
		}

		AttackCollision attack = col.gameObject.GetComponent<AttackCollision>();
		if (attack == null)
		{
			return false;
		}

		if (attack.Attacker == null)
		{
			return false;
		}

		if (attackCollision != null && attackCollision.Attacker != null)
		{
			if (attackCollision.Attacker.TeamID == attack.Attacker.TeamID)
			{
				return false;
			}
		}

		AttackTable.HitData hitData = attack.hit;
		if (hitData == null)
		{
			return false;
		}

		if (hitData.effect != (int)SkillInfo.SkillEffectData.SKILL_EFFECT_CODE.COMMON_DELETE_ATTACK)
		{
			return false;
		}

		if (hitData.statVal1 != (int)SkillInfo.SkillEffectData.COMMON_DELETE_CODE.BROKEN_ENEMY_BULLET)
		{
			return false;
		}

		return true;
	}

	protected virtual void OnTriggerStay(Collider collider)
	{
	}

    Collider beforeHitCollider;
	protected virtual void OnHitStage(Collider collider)
	{
		if (IsValidCollision(collider))
		{
			OnHit(collider);
		}
	}
    
    protected virtual void OnHit(Collider colliHitOther)
    {
        OnHitImpl(colliHitOther);
    }
    
    /// <summary>
    /// Every contact counts toward hitCount, even for burst weapons. A non-burst bullet with
    /// weaponData.hitCount 3 is removed on its third valid contact. A burst weapon bursts on the
    /// first contact, and Burst ignores later calls.
    /// </summary>
    public void OnHitImpl(Collider colliHitOther)
    {
        ++hitCount;

        if (IsBurst() == false)
        {
            if (IsHitEnd())
            {
                RemoveBullet();
            }
        }
        else
        {
            Burst(colliHitOther);
        }
    }
    
    protected virtual void OnTriggerExit(Collider collider)
	{
		OnTriggerExitImpl(collider);
	}
    
	protected virtual void OnTriggerExitImpl(Collider collider)
	{
	}

    /// <summary>
    /// The isBursted guard makes only the first call take effect. The multi path sets isBursted
    /// before its coroutine starts, so contacts that arrive during the staged bursts are ignored.
    /// The burst delegate runs after either path begins.
    /// </summary>
    public void Burst(Collider colliHitOther = null)
    {
        if (isBursted)
        {
            return;
        }
        beforeHitCollider = colliHitOther;

        if (weaponData.Bursts.Any())
        {
            isBursted = true;
            StartCoroutine("BurstMulti");
		}
		else
		{
            BurstOne(colliHitOther);
        }

        if (burstDelegate != null)
        {
            burstDelegate(colliHitOther);
        }
    }
    
	/// <summary>
	/// Stops the bullet unless it is a moving-burst bullet, then grows the attack collider into the
	/// burst area. The object is destroyed removeTimeOnBurstOne seconds later, which leaves the
	/// enlarged collider active for that window.
	/// </summary>
	void BurstOne(Collider colliHitOther)
	{
        isBursted = true;
        if( false == isBurstedMove )
        {
            speed = 0f;
        }
        rigidbody.velocity = Vector3.zero;

		if (weaponData.burstEffectId != -1)
        {
            // Low memorymodeだったら出さない
			if (false == Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode &&false == Singleton<InGameManager>.I.IsLowMultiMode(shooter))
			{
	            CreateEffect();
	        }

		}


		// バースト判定を作る
		AttackCollision collision = GetComponent<AttackCollision>();
		boxCollider = collision.GetComponent<BoxCollider>();	
		// The body is put to sleep while the collider is resized and rotated, then woken so the
		// physics engine uses the new shape.
		boxCollider.rigidbody.Sleep();
		boxCollider.size = GetBurstSize();
        if (weaponData.isBurstOnGround == true)
        {
            // Lifts the box so that its bottom sits at the parent's origin height. For example, a
            // height of 4 with localPosition.y 1.5 gives a center of 2 - 1.5 = 0.5.
            boxCollider.center = new Vector3(0f, boxCollider.size.y / 2 - myTransform.localPosition.y, 0f);
        }
        if (weaponData.isHorizontalOnBurst) {
            boxCollider.transform.rotation = Quaternion.identity;
        }
        boxCollider.rigidbody.WakeUp();

        // The skill rate overwrites the attack's value only when it is positive. The distance
        // bonus is always added on top.
        if (0.0f < skillDamageUpRate)
        {
            collision.attack.SkillDamageUpRate = skillDamageUpRate;
        }
        collision.attack.SkillDamageUpRate += CalcDistanceDamageRate();
        collision.attack.SoulBoostDamageUpRate = soulBoostDamageUpRate;
        collision.attack.RejectBurstDamageUpRate = rejectBurstDamageUpRate;
		
		// In this path only the sub bullet tied to burst number 0 is fired.
		SubBulletInfo bulletInfo = subBulletInfos.Find(o => o.bullet.BurstNo == 0);
		if (bulletInfo != null)
		{
			ShootSubBullet(bulletInfo);
		}

		OnBursted();

		RemoveBullet(removeTimeOnBurstOne);
	}

	protected virtual void CreateEffect()
	{
		Singleton<EffectManager>.I.Create(weaponData.burstEffectId, this.transform.position, UnityEngine.Quaternion.identity);
    }
	
	/// <summary>
	/// Waits for every staged burst to finish, then destroys the bullet right away.
	/// </summary>
	protected virtual IEnumerator BurstMulti()
	{
		yield return StartCoroutine(BurstMultiImpl());
		RemoveBullet();
	}
	
	/// <summary>
	/// Walks through the bursts with their index. An entry with BurstNo of 0 or more only fires sub
	/// bullets. First it fires the entry whose BurstNo equals the index, then each entry matching
	/// the burst's BurstNo, after waiting any amount by which the entry's waitTime exceeds the
	/// burst's WaitTime. Other entries create an attack burst, either at once or after WaitTime.
	/// The attack data is fetched only once, and if it is missing, those bursts are skipped.
	/// </summary>
	protected IEnumerator BurstMultiImpl()
	{
		AttackTable.Data atkData = null;
		var ie = weaponData.Bursts.Select((v, i) => new { v, i });
		foreach (var elem in ie)
		{
			var burst = elem.v;
			var i = elem.i;
			if (0 <= burst.BurstNo)
			{
				var bulletInfo = subBulletInfos.Find(o => o.bullet.BurstNo == i);
				if (bulletInfo != null)
				{
					ShootSubBullet(bulletInfo);
				}

				var burstBullets = subBulletInfos.FindAll(o => o.bullet.BurstNo == burst.BurstNo);
				foreach (var burstBullet in burstBullets)
				{
					var wait = burstBullet.waitTime > burst.WaitTime ? burstBullet.waitTime - burst.WaitTime : 0f;
					while (wait > 0f)
					{
						yield return null;
						wait -= Singleton<TimeManager>.I.DeltaTime3D;
					}
					ShootSubBullet(burstBullet);
				}
				continue;
			}

			if (null == atkData)
			{
				atkData = Singleton<AttackTableManager>.I.GetAttackData(AttackId);
				if (null == atkData) continue;
			}

			if (burst.WaitTime == 0)
			{
				CreateBurst(atkData, burst, boxCollider, transform.rotation);
			}
			else 
			{
				yield return new WaitForSeconds(burst.WaitTime);

				// After the wait, Unity's overloaded null check shows whether the bullet was
				// destroyed in the meantime, and the coroutine stops if it was.
				if (null == this)
				{ // 強制削除された時に止まるので
					yield break;
				}
				
				CreateBurst(atkData, burst, boxCollider, transform.rotation);
				yield return null;
			}
		}
	}

    /// <summary>
    /// Uses the hit data at offsetOrderId + burst.OrderId. For example, 2 + 1 = 3 with only 3 hit
    /// data entries returns false, and that burst then produces no collision, effect, sound or
    /// OnBursted. A negative offset or a negative Range skips only the collision, not the effect
    /// and sound.
    /// </summary>
    protected virtual bool CreateBurst(AttackTable.Data atkData, GlobalDataManager.ProjectileWeapon.Burst burst, BoxCollider boxCollider, Quaternion rotation)
    {
		int offset = offsetOrderId + burst.OrderId;
		if (atkData.hitDatas.Count <= offset)
		{
			return false;
		}

        ///////////////// AttackCollisionの生成処理
		AttackCollision burstAttack = null;
		if (0 <= offset && 0 <= burst.Range)
		{
			AttackTable.HitData hitData = atkData.hitDatas[offset];
			burstAttack = AttackCollision.CreateAttackBoxCollision(shooter, gameObject, atkData,
			offset, Vector3.zero, Vector3.one, string.Empty, burst.LifeTime);
            // Burst damage is the shooter's current attack plus the boost stored at setup.
            var atk = shooter.AttackValue + attackBoostValue;
            var boxSize = GetBurstMultiSize(burst);
			Vector3 center = GetBoxColliderCenter(boxCollider);
            if (true == weaponData.isBurstOnGround)
            {
                center = new Vector3(center.x, boxSize.y / 2 - myTransform.localPosition.y, center.z);
            }
			// The hit count comes from the shooter under the new hit setting, and from the table's
			// hit data otherwise.
			if (Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification)
			{
				burstAttack.SetCollisionData(burst.LifeTime, center, boxSize, atk, shooter.Hit);
			}
			else
			{
            	burstAttack.SetCollisionData(burst.LifeTime, center, boxSize, atk, hitData.value);
			}
            burstAttack.skillId = SkillId;
            if ( null != burstAttack.attack )
            {
                burstAttack.attack.IsFlying = true;
                burstAttack.attack.ActionUpRateToTheEnd = ActionUpRateToTheEnd;
                burstAttack.attack.ChainDamageNum = ChainDamageNum;
                burstAttack.attack.ChargeModeValue = ChargeMode;
                burstAttack.attack.UsedSpBySkill = usedSpBySkill;
                if ( 0.0f < skillDamageUpRate )
                {
                    burstAttack.attack.SkillDamageUpRate = skillDamageUpRate;
                }
                burstAttack.attack.SkillDamageUpRate += CalcDistanceDamageRate();
                burstAttack.attack.SoulBoostDamageUpRate = soulBoostDamageUpRate;
                burstAttack.attack.RejectBurstDamageUpRate = rejectBurstDamageUpRate;
            }
            if (null != burstAttack)
            {
                burstAttack.isDistanceAttenator = weaponData.isDistanceAttenator;
            }
            // 爆風の判定が出ているレイヤーも敵/プレイヤー発射のものを適切に引き継ぎます。
			if (gameObject.layer == LayerMask.NameToLayer("MonsterAction"))
            {
				burstAttack.gameObject.layer = LayerMask.NameToLayer("MonsterAction");
            }
            else if (gameObject.layer == LayerMask.NameToLayer("PlayerAction"))
            {
				burstAttack.gameObject.layer = LayerMask.NameToLayer("PlayerAction");
			}
        }
        // An effect is created when it is allowed by the memory and multi-play settings, or always
        // when burstTransformParent is set. In that second case, an EffectId of -1 is still passed
        // to EffectManager.
        if ((burst.EffectId != -1 && false == Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode && false == Singleton<InGameManager>.I.IsLowMultiMode(shooter)) //LowMemoryModeだったらエフェクトを出さない
            || burstTransformParent != null)
		{
			// バーストのエフェクト
			EffectController effect = Singleton<EffectManager>.I.Create(burst.EffectId, this.transform.position, rotation);
			if(false == (burstTransformParent == null))
			{
				// burstTransformParentが指定されている時はburstTransformParentにEffectが追随
				effect.Parent = burstTransformParent;
				effect.LocalPosition = burstTransformPosition;
				effect.LocalRotation = Quaternion.identity * burstTransformRotationOffset;
				effect.LocalScale = Vector3.one;
				// The attack is attached to the same parent and shifted by acTransformPosition,
				// rotated by the effect's rotation, so the hit area moves with the effect.
				if (burstAttack != null)
				{
					var offsetPosition = effect.myTransform.rotation * acTransformPosition;
					burstAttack.transform.parent = burstTransformParent;
					burstAttack.transform.position = effect.myTransform.position + offsetPosition;
					burstAttack.transform.rotation = burstTransformParent.rotation;
				}
			}
			effect.SetPlaySpeed(burstSpeed);
			SetBurstEffect(effect);
		}

		if (!string.IsNullOrEmpty(burst.SE))
		{
			Singleton<SoundManager>.I.PlaySplitSE(burst.SE);
		}

		OnBursted();
		return true;
	}

	protected virtual void SetBurstEffect(EffectController ef)
	{
	}

	protected virtual Vector3 GetBoxColliderCenter(BoxCollider box)
	{
		return box.center;
	}

	/// <summary>
	/// Same sizing rule as GetBurstSize, but it uses the burst entry's Range and Height.
	/// </summary>
	protected virtual Vector3 GetBurstMultiSize(GlobalDataManager.ProjectileWeapon.Burst burst)
	{
		float y = 0 < burst.Height ? burst.Height : boxCollider.size.y;
		return new Vector3(burst.Range, y, burst.Range);
	}
	
	protected virtual void OnBursted()
	{
		if( weaponData.isHorizontalOnBurst ) {
			transform.rotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Range and the Bursts list are the only inputs. Setup and OnBurst use the same test to decide
	/// whether lifetime end means bursting or plain removal.
	/// </summary>
	public bool IsBurst()
	{
		// 爆発するか確認
		if ( ( 0 < weaponData.burstRange )
            || (weaponData.Bursts.Any() == true) )
        {
			return true;
		}
		return false;
	}

	public virtual bool IsHitEnd()
	{
		return weaponData.hitCount <= hitCount;
	}

	public virtual void RemoveBullet(float t = 0.0f)
	{
		Destroy(this.gameObject, t);
	}

	//目的: 弾が消える(または爆発する)とき
	protected virtual void OnBurst()
	{
		if (onBurstCallBack != null)
		{
			onBurstCallBack(this);
		}

		if (IsInvokedOnBurst)
		{ // 多段ヒット対策
			return;
		}
		IsInvokedOnBurst = true;

		if (IsBurst())
		{
            if( false == isBursted )
            {
                OnHit(null);
            }
		}
		else
		{
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// The bonus grows with the distance flown, estimated as time multiplied by initSpeed. It is
	/// scaled by distanceDamageRate and capped at 3. For example, rate 0.1, timer 2 and initSpeed
	/// 20 give 40 × 0.1 = 4, which is capped to 3. A rate below 0.001 returns 0.
	/// </summary>
	protected float CalcDistanceDamageRate()
	{
		if (distanceDamageRate < 0.001f)
		{
			return 0f;
		}

		float calcDistance = 0f;
		if (attackCollision != null && initSpeed <= 0.001f)
		{
			calcDistance = attackCollision.attackingTime * initSpeed;
		}
		else
		{
			calcDistance = timer * initSpeed;
		}

		calcDistance = Mathf.Min(calcDistance * distanceDamageRate, DISTANCE_DAMAGE_MAX_RATE);

		return calcDistance;
	}

	public virtual bool IsValidJustTime()
	{
		return true;
	}

	/// <summary>
	/// Counts the shooter's live bullets that have a T component. When that number exceeds max,
	/// only the first one found is removed, so each call removes at most one bullet.
	/// </summary>
	protected void RemoveBulletCounter<T>(int max) where T : BulletController
	{
		int num = 0;
		BulletController controller = null;

		foreach(GameObject temp in shooter.bullets)
		{
			if(temp == null){continue;}
			T bullet = temp.GetComponent<T>();
			if (bullet == null) { continue; }
			if (controller == null) { controller = bullet; }
			num++;
		}
		if (num > max)
		{
			shooter.bullets.Remove(controller.gameObject);
			controller.RemoveBullet();
		}
	}

	/// <summary>
	/// The check ignores height. The target's weak-point radius widens the range, and degree is the
	/// full cone width around forward. For example, 90 gives cos 45° ≈ 0.707, which accepts ±45°.
	/// The default of 360 gives cos 180° = -1, which accepts every direction except exactly behind.
	/// </summary>
	protected bool IsInsideRadius(StageObject obj, float radius, float degree = 360f)
	{
		if (obj == null)
		{
			return false;
		}
		
		Vector3 diffPos = obj.GetWeakPointTransform().position - myTransform.position; // 弾丸からの方向ベクトルを取得
		diffPos.y = 0f;
		float calcRadius = radius + obj.GetWeakPointRadius();
		if (diffPos.sqrMagnitude < (calcRadius * calcRadius))
		{
			float dot = Vector3.Dot(myTransform.forward, diffPos.normalized);
			// 内積を使用し、角度判定
			return dot > Mathf.Cos(Mathf.Deg2Rad * degree * 0.5f);
		}

		return false;
	}

	/// <summary>
	/// Returns living, active, targetable characters on other teams whose weak point lies within
	/// choiceRadius plus the weak-point radius, measured on the ground plane. The list is sorted
	/// nearest first by root position, and null is returned when none qualify. The angle test
	/// compares against cos 180° = -1, so only a target exactly opposite the shooter's facing fails
	/// it.
	/// </summary>
	protected virtual List<StageObject> ChoiceTargets()
	{
		if(false == Singleton<CharacterManager>.IsValid())
		{
			return null;
		}

		if(null == shooter)
		{
			return null;
		}

		List<StageObject> result = new List<StageObject>();
		foreach(Character chara in Singleton<CharacterManager>.I.GetValidCharas())
		{
			// モンスターが生きているかチェック
			if(null == chara){continue;}
			
			// 自キャラチェック
			if (shooter.gameObject == chara.gameObject){continue;}
			
			// 同チームチェック
			if (shooter.TeamID == chara.TeamID) { continue; }
			
			// 動作チェック
			if(!chara.gameObject.activeInHierarchy){continue;}
			
			// 死亡チェック
			if(chara.IsDead() || chara.Hp == 0) { continue; }
			
			if (chara.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore")) { continue; }
			//ターゲットできるかどうかのネタのフラグがあります
			if (!chara.IsTargetable) { continue; }
			
			// 距離チェック
			Vector3 diffPos = chara.GetWeakPointTransform().position - myTransform.position; // 弾丸からの方向ベクトルを取得
			diffPos.y = 0f;
			float radius = choiceRadius + chara.GetWeakPointRadius();
			if(diffPos.sqrMagnitude < (radius * radius))
			{
				// ターゲティング判定範囲内
				float dot = Vector3.Dot(shooter.myTransform.forward, diffPos.normalized);
				if(dot > Mathf.Cos(Mathf.Deg2Rad * (180.0f)))
				{
					// ターゲットする
					result.Add(chara);
				}
			}
		}

		if(0 == result.Count)
		{
			return null;
		}
		
		if(1 == result.Count)
		{
			return result;
		}
		
		result.Sort(
		(StageObject a,StageObject b) =>
		{
			Vector3 diffPosA = a.myTransform.position - myTransform.position; // 弾丸からの方向ベクトルを取得
			diffPosA.y = 0f;
			Vector3 diffPosB = b.myTransform.position - myTransform.position; // 弾丸からの方向ベクトルを取得
			diffPosB.y = 0f;

			float magnitudeA = diffPosA.magnitude;
			float magnitudeB = diffPosB.magnitude;
			
			if(magnitudeA < magnitudeB){return -1;}
			if(magnitudeA > magnitudeB){return 1;}
				
			return 0;
		});
		
		return result;
	}
	
	protected virtual StageObject ChoiceTarget()
	{
		List<StageObject> result = ChoiceTargets();
		if(null == result){return null;}
		if(0 >= result.Count){return null;}
		return result[0];
	}

	public virtual bool IsLevelup()
	{
		return false;
	}

	public virtual void AddLevelupParameter(StageObject other, DamageData damage)
	{
	}

	public virtual int GetLevelupParameter()
	{
		return 0;
	}

	public virtual void SetLevelupParameter(int n)
	{
	}

	public virtual void SetLevel(int lv)
	{
	}

	/// <summary>
	/// Fires through the shooting character, then moves the new bullet to this bullet's position
	/// plus offset and turns it rotateY degrees from this bullet's heading. With chaseFlag set, the
	/// matching follow listener on the character is pointed at this bullet's transform. A shooter
	/// that is not a Character returns null.
	/// </summary>
	public virtual BulletController Shoot(int hitId, int type, float speed, float rotateY, string name, Vector3 offset, bool chaseFlag = false, float distanceDamageRate = 0.0f, float choiceRadius = 10.0f, bool insideFlag = false, bool normalAttackFlag = false)
	{
		Character chara = shooter as Character;
		if (null == chara)
		{
			return null;
		}
		
		BulletController bullet = chara.Shoot(hitId, type, speed, rotateY, name, offset, chaseFlag, distanceDamageRate, choiceRadius, insideFlag, normalAttackFlag);
		if (null != bullet)
		{
			bullet.myTransform.position = myTransform.position + offset;
			bullet.myTransform.rotation = myTransform.rotation * Quaternion.Euler(0f, rotateY, 0f);

			if (chaseFlag)
			{

				var followList = chara.gameObject.GetComponents<FollowBulletListener>();
				if(followList != null)
				{
					for(int n=0;n<followList.Length;++n)
					{
						var followBullet = followList[n];
						if(followBullet.bullet == bullet)
						{
							followBullet.Setup(myTransform, bullet, true);
						}
					}
				}
				
			}

		}
		
		return bullet;
	}
	
	/// <summary>
	/// A valid enemy is active, alive, has an enabled character controller and is currently in hit
	/// mode.
	/// </summary>
	protected virtual bool IsValidEnemy(Character enemy)
	{
		if (null == enemy)
		{
			return false;
		}

		if(!enemy.gameObject.activeInHierarchy)
		{
			return false;
		}
		
		if (enemy.IsDead())
		{
			return false;
		}
		
		if (null == enemy.characterController)
		{
			return false;
		}
		
		if (!enemy.characterController.enabled)
		{
			return false;
		}

		if (!enemy.IsHitMode())
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Moves the timer up to the limit so that the next CalcTime goes past it and bursts. This has
	/// no effect when burstLimitTime is zero or below, because CalcTime ignores the limit then.
	/// </summary>
	public void ForceBurst()
	{
		if (timer < burstLimitTime)
		{
			timer = burstLimitTime;
		}
	}
}
