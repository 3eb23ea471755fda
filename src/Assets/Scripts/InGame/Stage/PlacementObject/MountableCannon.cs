/*
 * Runs a cannon that is configured from a '|'-separated "key:value" string in
 * generateData.variable, parsed into Config. Trigger entry hands the player to player.Mount. The
 * class exposes the view transform, angle clamping, rotation speed scaling and Shoot. Shoot fires
 * a bullet and starts the shoot and recovery timers, which Update counts down. IsShootable and
 * IsControllable report true once those timers reach zero or below.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MountableCannon : PlacementObject
{
    private static readonly int DEFAULT_HIT_VAL = 0;
    private static readonly int DEFAULT_ATTACK_VAL = 100;

	private AttackTable.Data m_attackData = null;

	[SerializeField]
	private Config m_config = new Config();

	private float m_shootWait = 0.0f;
	private float m_recoveryWait = 0.0f;

    public override bool IsAttackableToMonster()
    {
        return true;
    }

	public bool IsControllable()
	{
		return (m_recoveryWait <= 0.0f);
	}

	public bool IsShootable()
	{
		return (m_shootWait <= 0.0f);
	}

	/// <summary>
	/// With no generate data or an empty variable string, the defaults are used with povObjectId
	/// -1. data itself must be non-null.
	/// </summary>
	private static Config ParseConfig(InGameManager.PlacementObject data)
	{
        if (null == data.generateData || string.IsNullOrEmpty(data.generateData.variable))
        {
            return new Config
            {
                povObjectId = -1,
            };
        }

        return Config.Parse(data.generateData.variable);
	}

	/// <summary>
	/// Appends to pathList without clearing it and adds nothing when bulletType is zero or
	/// negative. Sounds are added only when they match the sound manager's exclusion regex.
	/// </summary>
	public static void GetPreLoadAllPaths(InGameManager.PlacementObject data, ref List<string> pathList)
	{
        Config config = ParseConfig(data);

        if (config.bulletType <= 0)
        {
            return;
        }

        ProjectileWeaponManager wepMng = Singleton<ProjectileWeaponManager>.I;
        GlobalDataManager.ProjectileWeapon weapon = wepMng.GetProjectileWeapon(config.bulletType);

        // 弾と対応エフェクトを取得
        List<int> bulletIds = new List<int>();
        weapon.GetBulletPrefabIds(bulletIds);
        pathList.AddRange(bulletIds.Select(id => AssetModel.WeaponBullet.GetAssetPath(id)));

        // 事前ロードに含まれない武器関連エフェクトを取得
        List<int> effectIds = weapon.GetEffectIds();
        pathList.AddRange(effectIds.Select(id => AssetModel.Effect.GetAssetPath(id)));

        //事前ロードに含まれない武器関連サウンドを取得する
        List<string> seNameList = new List<string>();
        weapon.GetSeNameList(seNameList);
        pathList.AddRange(seNameList.Where(se => Singleton<SoundManager>.I.GetExclusionRegex.IsMatch(se)).Select(se => AssetModel.Sound.GetAssetPath(se)));
    }

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		// Returning here keeps the serialized m_config.
		if (null == data.generateData)
		{
			return;
		}

		int attackId = data.generateData.atkId;
		// m_attackData stays null when the id is missing, and Shoot then does nothing.
		AttackTable.Datas.TryGetValue(attackId, out m_attackData);
		m_config = ParseConfig(data);
	}

    /// <summary>
    /// A positive povObjectId selects the first placement object with that objectId. If none is
    /// found, or the id is not positive, the cannon's own transform is used.
    /// </summary>
    public Transform GetPOV()
    {
		PlacementObject povPlcObj = null;
		// 指定されている場合、そのオブジェクトのカメラ視点を返す
		if (m_config.povObjectId > 0)
		{
			povPlcObj
				= Singleton<StageManager>.I.stageObjects
				.Where(so => so is PlacementObject)
				.Select(so => so as PlacementObject)
				.FirstOrDefault(po => po.objectId == m_config.povObjectId);
		}

		//指定がない場合は自身の座標を使う
		povPlcObj = povPlcObj ?? this;

		return povPlcObj.myTransform;
    }

    /// <summary>
    /// The limits are symmetric and Z is dropped. Example: (50, -60, 5) with limits 30 and 45 gives
    /// (30, -45, 0). Angles are clamped as given, so 350 becomes 30, not -10.
    /// </summary>
    public Vector3 ClampAngles(Vector3 angles)
    {
		float clampedX = Mathf.Clamp(angles.x, -m_config.rotLimitX, m_config.rotLimitX);
		float clampedY = Mathf.Clamp(angles.y, -m_config.rotLimitY, m_config.rotLimitY);

		return new Vector3(clampedX, clampedY, 0.0f);
    }

	public void TweakDiffAngles(ref float xDiff, ref float yDiff)
	{
		xDiff = xDiff * m_config.rotSpd;
		yDiff = yDiff * m_config.rotSpd;
	}

	/// <summary>
	/// Checks neither timer, so callers rely on IsShootable. Example: with the defaults, the next
	/// shot becomes possible after 1 second and control returns after 0.5 seconds.
	/// </summary>
	public void Shoot(Player shooter, Vector3 startPos, Quaternion startDirection)
	{
		if (null == m_attackData)
		{
			return;
		}

		BulletController bulletController = Shoot(
            m_attackData.hitDatas[0],
            m_config.bulletType,
            m_config.shootSpeed,
            startPos,
            startDirection,
            GetAttackValueFromGenerateData(DEFAULT_ATTACK_VAL),
            DEFAULT_HIT_VAL,
            myTransform,
            false,
            0f,
            10f,
            false,
            false
        );

        if (bulletController.attackCollision != null)
        {
            bulletController.attackCollision.attack.TeamId = shooter.TeamID;
            bulletController.attackCollision.isForcedCutSpAdd = true;
        }

		bulletController.gameObject.layer = LayerMask.NameToLayer("PlayerAction");
		TeamID = shooter.TeamID;
		m_shootWait = m_config.shootInterval;
		m_recoveryWait = m_config.recoveryTime;
    }

    protected override void OnTriggerEnter(Collider collider)
	{
		// 一応念のため
		if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) { return; }
		
		if (LayerMask.NameToLayer("Player") != collider.gameObject.layer) { return; }

		Player player = collider.gameObject.GetComponent<Player>();
		if (null == player) { return; }

		player.Mount(this);
	}

	protected override void Update()
	{
		base.Update();

		float delta = Singleton<TimeManager>.I.DeltaTime3D;
		
		// Each timer decreases only while it is positive, so it ends at or slightly below zero.
		if (m_shootWait > 0.0f)
		{
			m_shootWait -= delta;
		}

		if (m_recoveryWait > 0.0f)
		{
			m_recoveryWait -= delta;
		}
	}

	[System.Serializable]
	private class Config
	{
		public int povObjectId = -1;
		public int bulletType = 425;
		public float shootSpeed = 20f;
		public float shootInterval = 1f;
		public float recoveryTime = 0.5f;
		public float rotLimitX = 30f;
		public float rotLimitY = 45f;
		public float rotSpd = 1f;

		/// <summary>
		/// Pieces without exactly one ':', unknown keys and values that fail to parse leave the
		/// default field values in place.
		/// </summary>
		public static Config Parse(string text)
		{
			Config renewConfig = new Config();

			string[] paramAll = text.Split('|');
			foreach (string param in paramAll)
			{
				string[] paramPair = param.Split(':');
				if (paramPair.Length != 2)
				{
					continue;
				}
				
				bool isParseSuccess = false;

				switch (paramPair[0])
				{
				case "pov":
					isParseSuccess = TryParse(paramPair[1], ref renewConfig.povObjectId);
					break;

				case "type":
					isParseSuccess = TryParse(paramPair[1], ref renewConfig.bulletType);
					break;

				case "spd":
					isParseSuccess = TryParse(paramPair[1], ref renewConfig.shootSpeed);
					break;

				case "interval":
					isParseSuccess = TryParse(paramPair[1], ref renewConfig.shootInterval);
					break;

				case "recovery":
					isParseSuccess = TryParse(paramPair[1], ref renewConfig.recoveryTime);
					break;

				case "rX":
					isParseSuccess = TryParse(paramPair[1], ref renewConfig.rotLimitX);
					break;

				case "rY":
					isParseSuccess = TryParse(paramPair[1], ref renewConfig.rotLimitY);
					break;

				case "rS":
					isParseSuccess = TryParse(paramPair[1], ref renewConfig.rotSpd);
					break;
				}
			}

			return renewConfig;
		}

		/// <summary>
		/// Overwrites val only when parsing succeeds, so a bad value keeps the default.
		/// </summary>
		private static bool TryParse(string s, ref int val)
		{
			int tmp = 0;
			if (int.TryParse(s, out tmp))
			{
				val = tmp;
				return true;
			}

			return false;
		}

		private static bool TryParse(string s, ref float val)
		{
			float tmp = 0.0f;
			if (float.TryParse(s, out tmp))
			{
				val = tmp;
				return true;
			}

			return false;
		}
	}
}
