/*
 * Runs a ballista that one player at a time rides: entering its trigger mounts the player, and for
 * a standalone or original player it takes over the main camera. Mounting also puts the player
 * into a CharacterStateMountableBallista state. Each Update first drops a rider whose state is no
 * longer OnMountableBallista, then follows the rider's character sub state to drive its own Idle
 * and Pull animation. StartOperationAction fires a bullet, or plays a failure effect and sound,
 * and sets Shoot so the next Update plays the shot animation. UpdateMountedPlayer keeps the rider
 * over the base with its yaw clamped around the base's starting rotation. Defaults are overridden
 * in SetupQuestData by "key:value" pairs split by '|' from the generate data's talkEventName.
 */
using UnityEngine;
using System.Collections.Generic;

public class MountableBallista : PlacementObject
{
	public const int EffectBullet = 4622;
	public const int EffectNoInvallidShoot = 4805;

	/// <summary>
	/// Set only when the generate data's atkId exists in AttackTable. While it is null, a
	/// cost-approved StartOperationAction fires no bullet but still enters the Shoot sub state.
	/// </summary>
	private AttackTable.Data attackData = null;

	/// <summary>
	/// Idle and Pull follow the rider's character sub state. Shoot lasts one Update, which starts
	/// the animation, and ShootWait lasts one more before the ballista returns to Idle.
	/// </summary>
	private enum SubStateID
	{
		Idle,
		Pull,
		Shoot,
		ShootWait,
		Max,
	};
	//----------------------------------------------------------------------
	// Variable (Settings)
	private	float RotLimit = 20f;
	/// <summary>
	/// Distance, vertical angle and look-offset height that mountCamera applies to the field camera
	/// while a rider holds it. CamV can be overridden by the "CamV" key.
	/// </summary>
	private	float CamD	= 5f;
	private float CamV	= 90f;
	private float CamPosOfsY	= 0.35f;
	/// <summary>
	/// ShootType comes from the "type" key and ShootSpd from "spd". ShootAtkValGen goes through
	/// GetAttackValueFromGenerateData and ShootHit is passed to Shoot unchanged.
	/// </summary>
	int		ShootType	= 425;
	int		ShootAtkValGen = 100;
	int		ShootHit	= 0;
	float	ShootSpd	= 20f;
	/// <summary>
	/// Gun pitch in degrees, applied as negative local X in Start; set by the "rX" key.
	/// </summary>
	float	ShooterRot	= 0;
	/// <summary>
	/// A nonzero ShootCostRate, which is a fraction of max SP, takes precedence over the flat
	/// ShootCost in GetActionCost.
	/// </summary>
	int		ShootCost	= 10;
	float	ShootCostRate	= 0;

    /// <summary>
    /// Recomputed on every successful shot from whether the shooter is a locally controlled,
    /// non-mirror, non-puppet player.
    /// </summary>
    private bool isAttackableToMonster = true;

    //----------------------------------------------------------------------
    // Variable (Sub State)
    private SubStateID sub_state = SubStateID.Idle;

	public Animator animator;
	//----------------------------------------------------------------------
	// Variable
	private Player mountedPlayer = null;
	/// <summary>
	/// Stage object id of the rider, or 0 when no one is mounted.
	/// </summary>
	private int mountedPlayerId = 0;
    public int MountedPlayerId
    {
        get => mountedPlayerId;
        set => mountedPlayerId = value;
    }
    /// <summary>
    /// Player last seen by UpdateMountedPlayer in the ballista state. It is also set on mount and
    /// cleared on unmount.
    /// </summary>
    private Player lastUpdatePlayer = null;
    public Player LastUpdatePlayer
    {
        get => lastUpdatePlayer;
    }

    /// <summary>
    /// Base world rotation captured in Start. It is the centre of the yaw clamp, sets the camera
    /// heading, and is restored on unmount.
    /// </summary>
    private Quaternion orgQuaternion;
	private Transform baseTransform = null;
	private Transform gunTransform = null;
	private Transform shotTransform = null;
	private FieldCamera fieldCamera = null;

	/// <summary>
	/// Camera values saved by mountCamera so unmountCamera can put them back.
	/// </summary>
	private	float		postCamD = 0;
	private	float		postCamV = 0;
	private	float		postCamH = 0;
	private Vector3		postCamOfs = new Vector3();

	/// <summary>
	/// The two constant effects are always listed first. Then every "BltEfct:&lt;int&gt;" pair in
	/// talkEventName is added, skipping duplicates. Example: "BltEfct:7|cost:5" yields the two
	/// constants plus 7, and the cost pair is ignored. Pieces without exactly one ':' or with a
	/// non-integer value are skipped.
	/// </summary>
	public static List<int> GetPreLoadEffectIds(InGameManager.PlacementObject placementObject)
	{
		List<int> list = new List<int>();
		int bltEffId = MountableBallista.EffectBullet;
		if (!list.Contains(bltEffId))
		{
			list.Add(bltEffId);
		}
		int noInvallidShootEffId = MountableBallista.EffectNoInvallidShoot;
		if (!list.Contains(noInvallidShootEffId))
		{
			list.Add(noInvallidShootEffId);
		}
		if (placementObject != null)
		{
			string talkEventName = placementObject.generateData.talkEventName;
			if (string.IsNullOrEmpty(talkEventName) == false)
			{
				string[] talkEventNameArray = talkEventName.Split('|');
				foreach (string param in talkEventNameArray)
				{
					string[] paramArray = param.Split(':');
					if (2 == paramArray.Length)
					{
						int val = 0;
						if (int.TryParse(paramArray[1], out val) == true)
						{
							if ("BltEfct" == paramArray[0])
							{
								int effId = val;
								if (!list.Contains(effId))
								{
									list.Add(effId);
								}
							}
						}
					}
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Every "type:&lt;int&gt;" pair appends that projectile weapon's bullet prefab ids, so several
	/// type pairs each contribute their ids.
	/// </summary>
	public static List<int> GetBulletPrefabIds(InGameManager.PlacementObject placementObject)
	{
		List<int> list = new List<int>();
		bool isEntrySearch = false;
		if (placementObject != null)
		{
			string talkEventName = placementObject.generateData.talkEventName;
			if (string.IsNullOrEmpty(talkEventName) == false)
			{
				string[] talkEventNameArray = talkEventName.Split('|');
				foreach (string param in talkEventNameArray)
				{
					string[] paramArray = param.Split(':');
					if (2 == paramArray.Length)
					{
						int val = 0;
						if (int.TryParse(paramArray[1], out val) == true)
						{
							if ("type" == paramArray[0])
							{
								GlobalDataManager.ProjectileWeapon projectileWeapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(val);
								projectileWeapon.GetBulletPrefabIds(list);
								isEntrySearch = true;
							}
						}
					}
				}
			}
		}
		if (isEntrySearch == false)
		{
			// With no type pair, weapon 425 is used, the same value as the ShootType default, so
			// the default bullet is still covered.
			GlobalDataManager.ProjectileWeapon projectileWeapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon(425);
			projectileWeapon.GetBulletPrefabIds(list);
		}
		return list;
	}

	protected override void Start()
	{
		base.Start();
		// 標的にしない
		IsTargetable = false;
		// ターゲット中心位置
		Height = 1.5f;

		baseTransform		= SearchTransform("base_rotate", false);
		// Captured before any rider turns the base, so this is the unrotated reference.
		orgQuaternion		= baseTransform.rotation;

		gunTransform		= SearchTransform("gun_rotate", false);
		// Only local X changes. Example: ShooterRot 10 gives an X angle of -10 and keeps Y and Z.
		gunTransform.localRotation	= Quaternion.Euler(new Vector3( -ShooterRot, gunTransform.localEulerAngles.y, gunTransform.localEulerAngles.z));

		shotTransform = SearchTransform("shoot01", false);
		animator = GetComponent<Animator>();
		animator.SetBool("isPull", false);
		animator.SetBool("isShoot", false);
		sub_state = SubStateID.Idle;
	}

	/// <summary>
	/// Returns early without attackData when the generate data is missing or atkId is not in
	/// AttackTable, and in those cases none of the talkEventName keys are applied. Recognised keys
	/// are cost, costRate, rY, rX, CamV, type and spd. Their values must parse as integers, and
	/// unknown keys are ignored.
	/// </summary>
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);
		InGameManager.PlacementObject ipo = base.baseData as InGameManager.PlacementObject;
		if (ipo == null) { return; }
		if (ipo.generateData == null) { return; }
		int atkId = ipo.generateData.atkId;

		if (!AttackTable.Datas.ContainsKey(atkId))
		{
			return;
		}

		attackData = AttackTable.Datas[atkId];

		string talkEventName = ipo.generateData.talkEventName;
		if (string.IsNullOrEmpty(talkEventName)) { return; }
		string[] talkEventNameArray = talkEventName.Split('|');
		foreach (string param in talkEventNameArray)
		{
			string[] paramArray = param.Split(':');
			if (2 == paramArray.Length)
			{
				int val = 0;
				if (int.TryParse(paramArray[1], out val) == true)
				{
					switch (paramArray[0])
					{
						case "cost":
							ShootCost = val;
							break;
						case "costRate":
							// The value is a percent. Example: "costRate:25" gives 0.25.
							ShootCostRate = (float)val * 0.01f;
							break;
						case "rY":
						{
							RotLimit = (float)(val);
							break;
						}
						case "rX":
						{
							ShooterRot = (float)(val);
							break;
						}
						case "CamV":
							CamV = (float)(val);
							break;
						case "type":
							ShootType = val;
							break;
						case "spd":
							ShootSpd = (float)(val);
							break;
					}
				}
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

    public override bool IsAttackableToMonster()
    {
        return this.isAttackableToMonster;
    }

    public override bool IsDisableFriendlyFire()
    {
        return true;
    }

    protected override void Update()
	{
		base.Update();

		// When the stage is not in its playing state, the else branch forces the rider off and
		// resets the animation on every frame.
		bool is_error = false;
		// 一応念のため
		if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			is_error = true;
		}
		if (!is_error)
		{
			// Mountしているプレイヤの状態よりStageObjectを設定
			updateMountedPlayer();

			// Stays null when there is no rider or the rider's state is not the ballista state.
			// Idle and Pull then keep their current sub state.
			CharacterStateMountableBallista stCharState = null;
			if (null != mountedPlayer)
			{
				if (null != mountedPlayer.StateContext)
				{
					if (null != mountedPlayer.StateContext.CurrentState)
					{
						// 状態取得
						stCharState = mountedPlayer.StateContext.CurrentState as CharacterStateMountableBallista;
					}
				}
			}

			switch (sub_state)
			{
				case SubStateID.Idle:
					animator.SetBool("isPull", false);
					animator.SetBool("isShoot", false);

					if (null != stCharState)
					{
						switch(stCharState.SubState)
						{
							case CharacterStateMountableBallista.SubStateID.PullStart:
							case CharacterStateMountableBallista.SubStateID.PullStartWait:
							case CharacterStateMountableBallista.SubStateID.PullWait:
								sub_state = SubStateID.Pull;
								break;
						}
					}
					break;
				case SubStateID.Pull:
					animator.SetBool("isPull", true);
					animator.SetBool("isShoot", false);

					if (null != stCharState)
					{
						switch(stCharState.SubState)
						{
							case CharacterStateMountableBallista.SubStateID.NormalStart:
							case CharacterStateMountableBallista.SubStateID.NormalWait:
								sub_state = SubStateID.Idle;
								break;
						}
					}
					break;
				// Entered only through StartOperationAction. The animation plays only while
				// someone is mounted, but the sub state always advances.
				case SubStateID.Shoot:
					if (null != mountedPlayer)
					{
						animator.SetBool("isPull", false);
						animator.SetBool("isShoot", false);
						animator.Play("Shoot");
					}
					sub_state = SubStateID.ShootWait;
					break;
				case SubStateID.ShootWait:
					// ShootWait holds for one frame so the Shoot state is not re-entered
					// immediately.
					sub_state = SubStateID.Idle;
					break;
			}
		}
		else
		{
			unmountPlayer(mountedPlayer);
			sub_state = SubStateID.Idle;
			animator.SetBool("isPull", false);
			animator.SetBool("isShoot", false);
		}
	}

	private void mountCamera()
	{
		// Acts only when no camera is held, so a repeat call cannot overwrite the saved values
		// with the ballista's own.
		if (fieldCamera == null)
		{
			if (true == Singleton<StageManager>.IsValid())
			{
				fieldCamera = Singleton<StageManager>.I.mainCamera;
				if (fieldCamera != null)
				{
					fieldCamera.isOnMountablePlacementObjFixCameraDesableForced = true;
					postCamD = fieldCamera.endPolar.d;
					postCamV = fieldCamera.endPolar.v;
					postCamH = fieldCamera.endPolar.h;
					postCamOfs = fieldCamera.lookOffset;

					fieldCamera.endPolar.d = CamD;
					fieldCamera.endPolar.v = CamV;
					// The heading follows the base's starting yaw. Example: a base yaw of 30 gives
					// h = -120.
					fieldCamera.endPolar.h = -(orgQuaternion.eulerAngles.y + 90);

					fieldCamera.lookOffset = new Vector3(0, CamPosOfsY, 0);
				}
			}
		}
	}

	private void unmountCamera()
	{
		if (fieldCamera != null)
		{
			fieldCamera.endPolar.d = postCamD;
			fieldCamera.endPolar.v = postCamV;
			fieldCamera.endPolar.h = postCamH;
			fieldCamera.lookOffset = postCamOfs;
			fieldCamera.isOnMountablePlacementObjFixCameraDesableForced = false;
		}

		// Clearing the reference lets the next mountCamera save fresh values.
		fieldCamera = null;
	}

	/// <summary>
	/// A rider whose state is gone, or whose state is not OnMountableBallista, is unmounted.
	/// unmountPlayer still ignores a player whose controller is disabled.
	/// </summary>
	private void updateMountedPlayer()
	{
		// 乗車状態でなくなったプレイヤーを降ろす
        if (mountedPlayer != null)
        {
			if (mountedPlayer.StateContext != null &&
				mountedPlayer.StateContext.CurrentState != null)
			{
				Character.StateID stateID = (Character.StateID)mountedPlayer.StateContext.CurrentState.GetID();
				if (Character.StateID.OnMountableBallista != stateID)
				{
					unmountPlayer(mountedPlayer);
				}
			}
			else
			{
                unmountPlayer(mountedPlayer);
			}
		}
	}

	/// <summary>
	/// Acts only on a player in the OnMountableBallista state and does not check that it is the
	/// mounted player. Both the current and target yaw are clamped to within RotLimit of
	/// orgQuaternion, and then the base copies the player's rotation.
	/// </summary>
	public void UpdateMountedPlayer(Player player)
	{
        if (player != null)
        {
            if (player.StateContext != null &&
				player.StateContext.CurrentState != null)
			{
                Character.StateID stateID = (Character.StateID)player.StateContext.CurrentState.GetID();
				if (Character.StateID.OnMountableBallista == stateID)
				{
					// y軸反映
					float yDiff;
					// Pins the player's X and Z to the base and keeps its height.
					player.transform.position = new Vector3(baseTransform.position.x, player.transform.position.y, baseTransform.position.z);
					// DeltaAngle gives a signed difference in [-180, 180]. Example: base yaw 90,
					// player yaw 125 and RotLimit 20 give a difference of 35, so the yaw becomes
					// 110.
					yDiff = Mathf.DeltaAngle(orgQuaternion.eulerAngles.y, player.transform.eulerAngles.y);
					if (yDiff > RotLimit)
					{
						player.transform.rotation = Quaternion.Euler(player.transform.eulerAngles.x,orgQuaternion.eulerAngles.y + RotLimit, player.transform.eulerAngles.z);
					}
					if (yDiff < -RotLimit)
					{
						player.transform.rotation = Quaternion.Euler(player.transform.eulerAngles.x,orgQuaternion.eulerAngles.y - RotLimit, player.transform.eulerAngles.z);
					}
					yDiff = Mathf.DeltaAngle(orgQuaternion.eulerAngles.y, player.TargetRotate.eulerAngles.y);
					if (yDiff > RotLimit)
					{
						player.TargetRotate = Quaternion.Euler(player.TargetRotate.eulerAngles.x,orgQuaternion.eulerAngles.y + RotLimit, player.TargetRotate.eulerAngles.z);
					}
					if (yDiff < -RotLimit)
					{
						player.TargetRotate = Quaternion.Euler(player.TargetRotate.eulerAngles.x,orgQuaternion.eulerAngles.y - RotLimit, player.TargetRotate.eulerAngles.z);
					}
					baseTransform.rotation	= player.transform.rotation;
					lastUpdatePlayer = player;
				}
			}
		}
	}

	/// <summary>
	/// Example: with costRate 25 and SPMax 200, the cost is Ftoi(200 × 0.25) = 50. With the rate at
	/// 0 the cost is ShootCost, which defaults to 10.
	/// </summary>
	public int GetActionCost(int SPMax)
	{
		if(ShootCostRate != 0)
		{
			return Util.Ftoi((float)SPMax * ShootCostRate);
		}
		else
		{
			return ShootCost;
		}
	}

	public bool IsVallidOperationAction(Player player)
	{
		if(null == player)
		{
			return false;
		}
		if (!IsVallidOperationActionWithCost(player))
		{
			return false;
		}
		return true;
	}

	public bool IsVallidOperationActionWithCost(Player player) 
	{
		if (null == player)
		{
			return false;
		}
		// Compares the cost with SP truncated to int, so a cost equal to the current SP still
		// passes.
		if (GetActionCost((int)player.MaxSp) > (int)player.Sp)
		{
			return false;
		}
		return true;
	}
    
	/// <summary>
	/// Returns true for any non-null player and sets Shoot whether or not a bullet was fired. This
	/// method does not change the player's SP.
	/// </summary>
	public bool StartOperationAction(Player player, bool isActCostOK)
	{
        if (null == player)
        {
            return false;
        }
        if (isActCostOK)
        {
            if (attackData != null)
            {
                // Taking the shooter's team makes Damage ignore hits from that team.
                TeamID = player.TeamID;
                // Fires from shoot01 using the first hit data of the attack table entry.
                BulletController bulletController = Shoot(attackData.hitDatas[0], ShootType, ShootSpd, shotTransform.position, shotTransform.rotation,
                    GetAttackValueFromGenerateData(ShootAtkValGen), ShootHit, shotTransform, false,
                    0, 10, false, false);
                if (bulletController.attackCollision != null)
                {
                    bulletController.attackCollision.attack.TeamId = player.TeamID;
                    bulletController.attackCollision.isForcedCutSpAdd = true;
                }
                // Puts the bullet on the player action layer rather than the ballista's own layer.
                bulletController.gameObject.layer = LayerMask.NameToLayer("PlayerAction");

                if (player.controller != null && player.controller.enabled && !player.IsMirror && !player.IsPuppet)
                {
                    this.isAttackableToMonster = true;
                }
                else
                {
                    this.isAttackableToMonster = false;
                }
            }
        }
        else
        {
            // Cost not approved: plays the failure effect at the muzzle and a sound instead of
            // firing.
            Singleton<EffectManager>.I.Create(EffectNoInvallidShoot, shotTransform);
            
            Singleton<SoundManager>.I.Play(SoundManager.SE.ist_m08_pof, false);
        }

        sub_state = SubStateID.Shoot;

        return true;
	}

	/// <summary>
	/// Ignored while someone is already mounted, for a null player, for a player with a disabled
	/// controller, or when isUserPossibleMount refuses. With isSetState false, the player's state
	/// is left unchanged.
	/// </summary>
	public void mountPlayer(Player player, bool isSetState = true)
	{
		// 既に乗っている場合は何もしない
		if (null != mountedPlayer) { return; }

		if (null == player) { return; }

		// 動作しているインスタンスのみ
		if (player != null && player.controller != null && !player.controller.enabled) { return; }

		// 乗車できない状態ならはじく
		if (false == isUserPossibleMount(player))
		{
			return;
		}

		mountedPlayer		= player;
		mountedPlayerId		= Singleton<StageManager>.I.GetStageObjectId(player);

		lastUpdatePlayer	= player;

		// Only a standalone or original player takes over the camera.
		if(player.IsStandalone || player.IsOriginal)
		{
			mountCamera();
		}

		if (isSetState)
		{
			CharacterStateMountableBallista	state= new CharacterStateMountableBallista(
					mountedPlayer,
					this,
					mountedPlayer.transform.rotation,
					CharacterStateMountableBallista.SubStateID.NormalStart
				);
			mountedPlayer.StateContext.SetState(state);
		}
	}

	// 乗車可能か？
	public bool isUserPossibleMount(Player player)
	{
		// 死んでいるか？
		if (player.IsDead())
		{
			return false;
		}

		// 状態チェック
		Character.StateID stateID = (Character.StateID)player.StateContext.CurrentState.GetID();
		if (Character.StateID.DamageBlast == stateID ||
			Character.StateID.DamageUpper == stateID ||
			Character.StateID.Action == stateID ||
			Character.StateID.Predation == stateID ||
			Character.StateID.OnMountableBallista == stateID)
		{
			//ダメージ状態NG
			//「アクション中」
			//「捕食中」
			//「バリスタ乗車中」各種はＮＧ
			return false;
		}
		// 拘束状態か
		if (player.IsBindStatus())
		{
			return false;
		}
		return true;
	}

	public void unmountPlayer(Player player)
	{
		if (null == player) { return; }
		
		// 動作しているインスタンスのみ
		if (player != null && player.controller != null && !player.controller.enabled) { return; }

		// Only the current rider is released. Any other player is ignored.
		if (player == mountedPlayer)
		{
			mountedPlayer		= null;
			mountedPlayerId		= 0;
			lastUpdatePlayer	= null;

			unmountCamera();

			// Returns the base to the rotation captured in Start.
			baseTransform.rotation	= orgQuaternion;
		}
	}
	
	override protected void OnTriggerEnter(Collider collider)
	{
		// 一応念のため
		if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) { return; }
		if (LayerMask.NameToLayer("Player") == collider.gameObject.layer)
		{
			StageObject so = collider.gameObject.GetComponent<StageObject>();
			if (null == so) { return; }

			Player p = so as Player;
			if (null == p) { return; }
			// Mirror and puppet players never mount through the trigger.
			if (p.IsMirror || p.IsPuppet) return;

			// 乗車/降車チェック
			if (p.IsChangingChanger())
			{
				return;
			}

			mountPlayer(p, true);
		}
	}
	/// <summary>
	/// Leaving the trigger unmounts the player. Unlike OnTriggerEnter, this does not check the
	/// stage state.
	/// </summary>
	void OnTriggerExit(Collider collider)
	{
		if (LayerMask.NameToLayer("Player") == collider.gameObject.layer)
		{
			StageObject so = collider.gameObject.GetComponent<StageObject>();
			if (null == so) { return; }

			Player p = so as Player;
			if (null == p) { return; }
			if (p.IsMirror || p.IsPuppet) return;

			unmountPlayer(p);
		}
	}

	// ヒット反応
	protected override void HitReaction( Collider collider )
	{
		// 反応なし
	}

    // ダメージ
    public override int Damage(DamageData damage)
    {
		// Damage from the team of the last shooter is ignored, and so is any damage once the
		// ballista is dead.
		if(IsDead() || damage.Attacker.TeamID == TeamID)
		{
			return 0;
		}
        return base.Damage(damage);
    }

    // 死亡時
    public override void Death()
    {
		// バリスタから落ちる
        unmountPlayer(mountedPlayer);

		// The rider is released before the base death handling runs.
		base.Death();
	}

	protected override int GetDefaultHP()
	{
		return 1000000;
	}
}
