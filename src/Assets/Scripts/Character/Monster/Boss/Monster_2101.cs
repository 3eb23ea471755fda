/*
 * Runs a boss with four breakable limb parts, a monster summoned from each limb's attach bone, and
 * a gravity-field bullet that summoned satellite monsters orbit. Setup runs from Start. It finds
 * the weak-point collider and the limb objects, then starts with hit mode, weak-point hits and
 * targeting off. Update then checks the satellite count every frame. When the gravity-field bullet
 * is shot, its position becomes the orbit centre. CreateSatellites then summons the satellites,
 * and each satellite calls SetSatelliteParam to take its angle slot. Part and field presence are
 * kept in named parameters that other code reads through GetParameter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キラーテインモンスター.
/// </summary>
public class Monster_2101 : BossMonster
{
	#region boss_2103_parts 残存パーツ

	/// <summary>
	/// The arrays below are indexed by PartsKey values, so this length must stay equal to PARTS_MAX
	/// (5).
	/// </summary>
	private const int PARTS_CLUSTER_ID_MAX = 5; // 0は処理上不要なのでもう1個多く用意する

	/// <summary>
	/// Values 1 to 4 are cluster ids, indices into the name arrays and suffixes of the per-part
	/// parameter keys; PARTS_MAX is one past the last part.
	/// </summary>
	private enum PartsKey
	{
		PARTS_LEG_LEFT = 1,
		PARTS_LEG_RIGHT,
		PARTS_ARM_LEFT,
		PARTS_ARM_RIGHT,
		PARTS_MAX,
	}
	#endregion

	#region Constants

	/// <summary>
	/// Each name array is indexed by PartsKey value, with the empty entry filling the unused slot
	/// 0; these names are the limb objects that SetupPartsGameObject looks up.
	/// </summary>
	public static readonly string[] PARTS_TRANS_NAMES = new string[]
	{
		string.Empty,
		"LegBreak_L",
		"LegBreak_R",
		"ArmBreak_L",
		"ArmBreak_R"
	};

	public static readonly string[] HITFLASH_TRANS_NAMES = new string[]
	{
		string.Empty,
		"LegBreak_L",
		"LegBreak_R",
		"ArmBreak_L",
		"ArmBreak_R"
	};

	/// <summary>
	/// Bones that SummonPartsMonster attaches each spawned part monster to, indexed by cluster id.
	/// </summary>
	public static readonly string[] ATTACH_TRANS_NAMES = new string[]
	{
		string.Empty,
		"Toe_L",
		"Toe_R",
		"Hand_L",
		"Hand_R"
	};

	/// <summary>
	/// ShootImpl compares bullets against this id, and it is passed to ForceBurstBullet to end the
	/// field.
	/// </summary>
	private const int BULLET_ID_GRAVITY_FIELD = 1580;

	// パラメータキー
	private const string ParameterKey_HasParts	 		 = "ParameterKey_HasParts";
	/// <summary>
	/// Set true when a gravity-field bullet is shot and false from that bullet's destroy callback.
	/// </summary>
	private const string ParameterKey_HasGravityField	 = "ParameterKey_HasGravityField";
	private const string ParameterKey_SatelliteCount	 = "ParameterKey_SatelliteCount";	// 重力場の周りの衛星の数

	/// <summary>
	/// Both down flags are reset to false in Setup; while IsDownMotion is true, PlayMotionIdle
	/// keeps the current motion.
	/// </summary>
	private const string ParameterKey_IsDown	 		 = "ParameterKey_IsDown";
	private const string ParameterKey_IsDownMotion		 = "ParameterKey_IsDownMotion";
	#endregion

	#region Fields

	/// <summary>
	/// When set, this replaces the base weak point, target cursor and target match.
	/// </summary>
	private Transform mainHitTrans;
	/// <summary>
	/// Its layer is the hit switch: IsHitMode reports hittable only while it sits on the Monster
	/// layer.
	/// </summary>
	private HitListener mainHitListener;
	/// <summary>
	/// Filled at indices 1 to 4 by SetupPartsGameObject; a null slot counts as a missing part.
	/// </summary>
	private GameObject[] partsGameObjects = new GameObject[PARTS_CLUSTER_ID_MAX];

	/// <summary>
	/// Zero means no satellites are tracked and makes UpdateSatellites return at once.
	/// </summary>
	private int satelliteCount;
	/// <summary>
	/// Next orbit slot handed out by SetSatelliteParam; CreateSatellites resets it to 0.
	/// </summary>
	private int satelliteIndex;
	private int satelliteClusterId;
	/// <summary>
	/// Orbit centre: set to the gravity bullet's position when it is shot, then shifted by the
	/// offset given to CreateSatellites.
	/// </summary>
	private Vector3 satellitePos;
	private float satelliteSpeed;
	private float satelliteDistance;
	#endregion

	#region Properties

	/// <summary>
	/// 呼ばれる可能性がある強制実行アクション配列.
	/// </summary>
	private string[] execActionObjectName = new string[]
	{
		"SetTargetable",
		"SetHitMode",
		"SetWeakPointHitMode",
		"SetupHitCollision",
		"SetShowRender",					// 特定のパーツの表示切り替え.
		"SetPlayerControl",
		"Visible",				// 表示切り替え.
		"SetHideAndStopMode",
		"StopForceMoveWithPlayer",
		"SummonPartsMonster",	// パーツ召喚.
		"SummonPartsMonsters",	// パーツ召喚.
		"VanishGravityField",			// 重力場消滅.
		"AimCameraAtTarget",
		"PopEnemyParamVisibleOrdering",
	};
	#endregion

	public override string GetPartsTransformName(int index)
	{
		// An index outside 0 to 4 throws IndexOutOfRangeException.
		return PARTS_TRANS_NAMES[index];
	}

	public override string GetHitFlashTransformName(int index)
	{
		return HITFLASH_TRANS_NAMES[index];
	}

	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	#region Callback
	protected override void Start()
	{
		base.Start();

		Setup();
	}

	protected override void Update()
	{
		base.Update();

		UpdateSatellites();
	}
	#endregion

	public override void SetupHpBar()
	{
		CreateHpGauge(Refer.MonsterHpGaugeType.EndPoint, false);
	}

	private void SetupHitCollision()
	{
		// メインのヒットトランスフォーム.
		mainHitTrans = SearchTransform("Weakpoint_pos", false);
		// Without a Collider no listener is added and mainHitListener stays null, so IsHitMode
		// falls back to base and the layer changes are skipped.
		Collider collider_r = mainHitTrans.gameObject.GetComponent<Collider>();
		if (collider_r != null)
		{
			mainHitListener = mainHitTrans.gameObject.AddComponent<HitListener>();
			mainHitListener.SetSendCharacter(this);
		}
	}

	/// <summary>
	/// アイドルモーション再生.
	/// </summary>
	public override void PlayMotionIdle()
	{
		// パーツ欠損モーションは攻めてくるまで流しっぱなし
		if (GetParameter<bool>(ParameterKey_IsDownMotion))
		{
			return;
		}

		base.PlayMotionIdle();
	}

	protected void Setup()
	{
		// The lookups must come before SetWeakPointHitMode, which changes the listener's layer.
		SetupHitCollision();
		SetupPartsGameObject();
		SetHitMode(false);
		SetWeakPointHitMode(false);
		SetTargetable(false);
		SetParameter<bool>(ParameterKey_IsDown, false);
		SetParameter<bool>(ParameterKey_IsDownMotion, false);
	}

	protected void SetupParts()
	{
		// Walks keys 4 down to 1; for example i = 3 writes "ParameterKey_HasParts3", which is true
		// only when the left-arm object exists and is active.
		for (int i=(int)PartsKey.PARTS_MAX-1; i>0; --i)
		{
			PartsKey key = (PartsKey)i;
			string name = ParameterKey_HasParts + i;
            SetParameter<bool>(name, IsActiveParts(key));
		}
	}

	protected void SetupPartsGameObject()
	{
		for (int i=(int)PartsKey.PARTS_MAX-1; i>0; --i)
		{
            Transform t = SearchTransform(PARTS_TRANS_NAMES[i], true);						// 脚(左)/脚(右)/腕(左)/腕(右)
			if (t != null)
			{
				partsGameObjects[i] = t.gameObject;
			}
		}
	}

	private bool IsActiveParts(PartsKey partsKey)
	{
		int index = (int)partsKey;
		// A missing object counts as inactive, so SetupParts records false.
		if (partsGameObjects[index] == null)
		{
			return false;
		}

		return partsGameObjects[index].activeSelf;
	}

	private void SummonPartsMonster(int clusterId)
	{
		// The cluster id doubles as the pop slot; id 2 uses slot 2, attaches to Toe_R and sets
		// ParameterKey_HasParts2 true.
		int clusterIndex = clusterId;

		SetupPopEnemyParam(clusterIndex, clusterId);
		SetPopEnemyParamTransform(clusterIndex, ATTACH_TRANS_NAMES[clusterId]);
		PopEnemyWithPopEnemyParam(clusterIndex);

		string partsKey = ParameterKey_HasParts + clusterId;
		SetParameterBool(partsKey, true);
	}

	private void SummonPartsMonsters()
	{
		// Summons from the right arm (4) down to the left leg (1); slot 0 is skipped.
		for (int i=(int)PartsKey.PARTS_MAX-1; i>0; --i)
		{
			PartsKey key = (PartsKey)i;
			SummonPartsMonster((int)key);
		}
	}

	private void SummonSatelliteMonster(int clusterId)
	{
		int clusterIndex = clusterId;

		SetupPopEnemyParam(clusterIndex, clusterId);
		// Satellites pop at Root; their orbit settings come afterwards through SetSatelliteParam.
		SetPopEnemyParamTransform(clusterIndex, "Root");
		PopEnemyWithPopEnemyParam(clusterIndex);
	}

	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		if (mainHitTrans != null)
		{
			return mainHitTrans;
		}
		return base.GetWeakPointTransform(attacker);
	}

	public override Transform GetTargetCursorTransform()
	{
		if (mainHitTrans != null)
		{
			return mainHitTrans;
		}
		return base.GetTargetCursorTransform();
	}

	protected void SetWeakPointHitMode(bool bHit)
	{
		if(bHit)
		{
			// Turning hits on moves the listener onto the Monster layer, which IsHitMode checks,
			// and shows the two extra hit objects.
			if ((mainHitListener != null) && (mainHitListener.gameObject != null))
			{
				mainHitListener.gameObject.layer = LayerMask.NameToLayer("Monster");
			}

			myTransform.FindChild("Hit_pos1").gameObject.SetActive(true);
			myTransform.FindChild("Hit_pos2").gameObject.SetActive(true);
		}
		else
		{
			if ((mainHitListener != null) && (mainHitListener.gameObject != null))
			{
				mainHitListener.gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
			}
			myTransform.FindChild("Hit_pos1").gameObject.SetActive(false);
			myTransform.FindChild("Hit_pos2").gameObject.SetActive(false);
		}
	}

	public override bool IsHitMode()
	{
		if(mainHitListener != null && mainHitListener.gameObject != null)
		{
			return (mainHitListener.gameObject.layer == LayerMask.NameToLayer("Monster"));
		}
		return base.IsHitMode();
	}

	protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		// 無敵判定の時はダメージを受けないのでスルー
		if(IsHitMode() == false)
		{
			return false;
		}
		return base.IsDamageableState(hitObj, ac);
	}

	public override bool IsMatchTargetGameObject(GameObject go)
	{
		if (mainHitTrans != null)
		{
			return (mainHitTrans.gameObject == go);
		}
		return base.IsMatchTargetGameObject(go);
	}

	/// <summary>
	/// 重力場発生時に衛星の中心位置を記録
	/// </summary>
	protected override BulletController ShootImpl(object[] args)
	{
		BulletController bullet = base.ShootImpl(args);
		if (bullet != null)
		{
			if (bullet.weaponData.burretId == BULLET_ID_GRAVITY_FIELD)
			{
				// This position becomes the orbit centre that CreateSatellites offsets and
				// SetSatelliteParam hands out.
				satellitePos = bullet.myTransform.position;
				SetParameterBool(ParameterKey_HasGravityField, true);
				// When the field bullet is destroyed, the satellites popped under
				// satelliteClusterId are killed and the field flag is cleared.
				bullet.SetDestroyCallBack(() => {
					PopEnemyParamDeath(satelliteClusterId);
					SetParameterBool(ParameterKey_HasGravityField, false);
				});
			}
		}

		return bullet;
	}

	private void CreateSatellites(object[] args)
	{
		// Expects count, cluster id, speed, distance and a Vector3 offset as boxed values; a wrong
		// type throws InvalidCastException. A count of zero or less reads nothing more.
		satelliteCount = (int)args[0];

		if (satelliteCount > 0)
		{
			satelliteClusterId = (int)args[1];
			satelliteSpeed = (float)args[2];
			satelliteDistance = (float)args[3];
			// The offset is added to the centre captured in ShootImpl, so the field must be shot
			// first; a second call adds the offset again.
			satellitePos += (Vector3)args[4];
			satelliteIndex = 0;

			for (int i=0; i<satelliteCount; ++i)
			{
				SummonSatelliteMonster(satelliteClusterId);
			}

			// Shared count that UpdateSatellites watches to detect when every satellite is gone.
			SetParameter<int>(ParameterKey_SatelliteCount, satelliteCount);
		}
	}

	public bool SetSatelliteParam(Monster_2110 monster)
	{
		// With no satellites created, this returns false and leaves the monster's orbit fields
		// untouched.
		if (satelliteCount <= 0)
		{
			return false;
		}

		// Spreads satellites evenly: with 4 satellites, indices 0 to 3 get 0, 90, 180 and 270
		// degrees.
		monster.SatelliteAngle = 360.0f/(float)satelliteCount * (float)satelliteIndex;
		monster.SatellitePos = satellitePos;
		monster.SatelliteSpeed = satelliteSpeed;
		monster.SatelliteDistance = satelliteDistance;

		++satelliteIndex;

		return true;
	}

	private void UpdateSatellites()
	{
		if (satelliteCount == 0)
		{
			return;
		}

		// A shared count of zero bursts the field and resets the local count, so later frames
		// return early.
		if (GetParameter<int>(ParameterKey_SatelliteCount) == 0)
		{
			ForceBurstBullet(BULLET_ID_GRAVITY_FIELD);
			satelliteCount = 0;
			return;
		}

		// In synchronized co-op only the room owner counts live satellites and writes the shared
		// count; other clients react through the zero check above.
		if (CoopManager.IsSynchronize && !Singleton<CoopManager>.I.IsRoomOwner())
		{
			return;
		}

		PopEnemyParam param = GetPopEnemyParam(satelliteClusterId);
		if (param != null)
		{
			List<Character> list = param.GetPopEnemy();

			// The count is written only when it changes, for example from 4 to 3 after one
			// satellite dies.
			if (satelliteCount != list.Count)
			{
				satelliteCount = list.Count;
				SetParameterInt(ParameterKey_SatelliteCount, satelliteCount);
			}

			// With none left the field bursts here, and the shared zero stops tracking on the next
			// frame.
			if (list.Count == 0)
			{
				VanishGravityField();
			}
		}
	}

	private void VanishGravityField()
	{
		ForceBurstBullet(BULLET_ID_GRAVITY_FIELD);
	}

	public override int GetSqrtBarrierEffectId()
	{
		return 14280;
	}

	public override void OnDestroyPartialMonster(Monster monster)
	{
		if (monster == null)
		{
			return;
		}
		// The difference between the part's cluster id and the boss's is the part index; for
		// example boss 10 and part 13 clear ParameterKey_HasParts3.
		int index = monster.stageEnemyData.data.clusterId - stageEnemyData.data.clusterId;
		string partsKey = ParameterKey_HasParts + index;
		SetParameterBool(partsKey, false);
	}

	#region State Event

	#region StateDamage
	private void KnockBack(float power)
	{
		// Pushes straight back, opposite the facing direction, scaled by power.
		KnockBack(StatusAilments.KnockBackType.BendBackward, this.transform.forward * -1 * power);

	}

	public override void OnStateDamageStart()
	{
		PlayMotionDamage();
		MoveState = MoveStateType.Stop;
		// ポーズ中も再生を続けるようにする。( 2013/11/02 )
		animation.cullingType = AnimationCullingType.AlwaysAnimate;
	}

	public override void OnStateDamageEnd()
	{
		base.OnStateDamageEnd();
		// Hits are switched off again whenever the damage state ends.
		SetHitMode(false);
	}
	#endregion

	#endregion
}
