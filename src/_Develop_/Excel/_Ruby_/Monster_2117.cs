/*
 * Part monster that becomes a camera part or a breakable part, depending on whether the parent
 * transform it attaches to is named camera. A camera part forces the look-at target, cannot be
 * targeted or hit, keeps its HP gauge hidden and disables its sphere collider. A breakable part
 * keeps the normal hit rules. On attaching, it also scales to the stage scale, shows its renderers
 * and registers itself with a Monster_2104 parent. Until the AI runtime controller is available,
 * Update keeps retrying the lookup that resets the part's local position and rotation.
 */
using UnityEngine;

//-------------------------------------------
// 2117 ボス：飛べ鹿若様専用パーツ
// 敵専用
//-------------------------------------------
public class Monster_2117 : PartsMonster
{
	public enum PartsType
	{
		NONE = 0,
		BreakParts,
		CameraParts,
	}

	/// <summary>
	/// Height returned by FallDeathLIMIT as the fall-death limit.
	/// </summary>
	private const float FALLDOWN_LIMIT = -100.0f;
	private const string CAMERA_NAME = "camera";

	PartsType m_MyType;

	AIRuntimeController m_AiRuntimeController = null;

	string m_AddTransformName = string.Empty;


	/// <summary>
	/// Returns the part type as an int: 0 NONE, 1 BreakParts, 2 CameraParts. It stays NONE until
	/// SetParentMonster runs.
	/// </summary>
	public int GetPartsType()
	{
		return (int)m_MyType;
	}

	protected override void Start()
	{
		base.Start();
		SetVisiblePartsRenderer(true);
		InitAIControllerParameter();
		this.sizeType = Monster.SizeType.Large;
	}

	protected override void Update()
	{
		base.Update();

		if (this.m_AiRuntimeController == null)
		{
			InitAIControllerParameter();
		}
	}

	void CameraPartsSetting()
	{
		this.m_MyType = PartsType.CameraParts;
		// ターゲットオブジェクト 強制制御
		EnableForceLookTargetOjbect_this(FieldCamera.defaultRotateHLerpTime);
		SetTargetable(false);
		SetHitMode(false);
	}

	void InitAIControllerParameter()
	{
		EnemyAIController aiCtrl = this.controller as EnemyAIController;
		if (aiCtrl != null)
		{
			this.m_AiRuntimeController = aiCtrl.aiRuntimeController;
		}

		if (this.m_AiRuntimeController == null)
		{
			return;
		}

		// Once the runtime controller is found, the part snaps to its parent's origin with no
		// local rotation.
		this.gameObject.transform.localPosition = Vector3.zero;
		this.gameObject.transform.localRotation = Quaternion.identity;
	}

	public override void SetupHpBar()
	{
		// The EndPoint gauge is created and immediately hidden. For a camera part,
		// SetEnableBossHpGauge ignores every later call, so it cannot be shown.
		this.CreateHpGauge(Refer.MonsterHpGaugeType.EndPoint, true);
		SetEnableBossHpGauge(false);
	}

	public void SetEnableBossHpGauge(bool isEnable)
	{
		if (this.m_MyType == PartsType.CameraParts)
		{
			return;
		}
		if (this.m_hpGaugeUI != null)
		{
			this.m_hpGaugeUI.gameObject.SetActive(isEnable);
		}
	}

	public override void Death()
	{
		SetVisiblePartsRenderer(false);
		base.Death();
	}

	public override bool SetParentMonster(Monster parent, Transform parentTransform)
	{
		// The part type is decided from the transform name, so CameraPartsSetting runs before
		// base.SetParentMonster attaches the part.
		m_AddTransformName = parentTransform.name;
		if (m_AddTransformName == CAMERA_NAME)
		{
			CameraPartsSetting();
		}
		else
		{
			this.m_MyType = PartsType.BreakParts;
		}
		base.SetParentMonster(parent, parentTransform);

		SetVisiblePartsRenderer(true);

		Collider col = this.gameObject.GetComponent<Collider>();
		SetPartsColliderSize(col);
		
		SetParentMonsterComponent();
		
		return true;
	}

	void SetParentMonsterComponent()
	{
		if (this.parentMonster == null)
		{
			return;
		}

		Monster_2104 parent = this.parentMonster as Monster_2104;
		if (parent != null)
		{
			parent.SetPartsMonsterComponent(this);
		}
	}


	void SetPartsColliderSize(Collider col)
	{
		// Only sphere colliders with stage data are handled: the part is scaled uniformly by the
		// stage scale, and for a camera part the collider is disabled. A null or non-sphere
		// collider leaves everything unchanged.
		var sp = col as SphereCollider;
		if (sp != null && this.stageEnemyData != null)
		{
			this.gameObject.transform.localScale = Vector3.one * this.stageEnemyData.param.scale;
			if (m_AddTransformName == CAMERA_NAME)
			{
				sp.enabled = false;
			}
		}
	}
	protected override float FallDeathLIMIT()
	{
		return FALLDOWN_LIMIT;
	}

	//---

	// ターゲットオブジェクト 強制制御
	public void SetForceLookTargetOjbect()
	{
		EnableForceLookTargetOjbect_this(FieldCamera.defaultRotateHLerpTime);
	}

	// ダメージ受けられるか
	public override bool IsHitMode()
	{
		// A camera part never takes hits. The damage check and the target cursor below both rely
		// on this, and the cursor returns null for such a part.
		if (this.m_MyType == PartsType.CameraParts)
		{
			return false;
		}
		return base.IsHitMode();
	}
	// ダメージ受けられるか
	protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		// 無敵
		if (!IsHitMode())
		{
			return false;
		}
		return base.IsDamageableState(hitObj, ac);
	}

	// ターゲートカーソル出現位置のオブジェクト取得
	public override Transform GetTargetCursorTransform()
	{
		if (!IsHitMode())
		{
			return null;
		}
		return base.GetTargetCursorTransform();
	}
}
