/*
 * Runs a boss that fights behind a shield gauge, which counts the other living enemies of its
 * group. Start sets up the body hit collider, turns damage off, forces the camera look-at and
 * subscribes OnParameterChanged_this. After that, parameter keys drive the behaviour. The speed
 * keys set attack and move rates. The gauge value key updates the gauge UI and the barrier damage
 * rate. The empty-gauge key ends the barrier, swaps the shield gauge for the HP gauge and plays
 * the block effect. The gauge UI calls back through OnGaugeEmpty, and dying summoned enemies
 * recount the gauge through OnDeadPopedEnemy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AISystem;

//-------------------------------------------
// 2105:ボス：剣盾男
//-------------------------------------------
public class Monster_2105 : BossMonster, IShieldGaugeEventListner
{
	private const string PARAM_KEY_ATK_SPEED = "ParameterKey_AtkSpeed";
	private const string PARAM_KEY_MOVE_SPEED = "ParameterKey_MoveSpeed";
	private const string PARAM_KEY_GAUGE_VALUE = "ParameterKey_GaugeValue";
	private const string PARAM_KEY_IS_EMPTY_GAUGE = "ParameterKey_IsEmptyGauge";
	private const string PARAM_KEY_IS_POPED_FIRST = "ParameterKey_IsPopedFirst";
	public const string PARAM_KEY_HIT_CLUSTER_ID = "ParameterKey_HitClusterId";

	/// <summary>
	/// Percent damage cut for each shield gauge value, filled by SetBarrierDamageCutRate and
	/// indexed by the current gauge in UpdateBarrierDamageRate. While it is null, the barrier rate
	/// is never changed.
	/// </summary>
	int[] m_barrierDamageCutRate = null;
	//
	UI_InGameShieldGauge m_shieldGauge = null;
	
	//自分が発生したスポーンポイント
	EnemySpawnPoint mySpawnPoint = null;

	// 本体の当たり判定
	Transform mainHitTrans = null;
	/// <summary>
	/// Added to the EffectCore_pos object by SetupHitCollision and set to send its hits to this
	/// monster.
	/// </summary>
	HitListener mainHitListener = null;

	//AIパラメータ
	protected AIRuntimeController aiRuntimeController = null;
	/// <summary>
	/// Looked up from the AI controller by FetchAIParam and reset to zero there. CheckCenterAngle
	/// reads CenterPos and writes CenterAngle.
	/// </summary>
	protected Vector3Parameter aiParamCenterPos = null;
	protected FloatParameter aiParamCenterAngle = null;

	//===========================================================================================================
	//===========================================================================================================
	// パラメータからイベント実行アクションオブジェクト生成リスト作成
	private string[] execActionObjectName = 
	{
		"SetTargetable",
		"SetHitMode",
		"SetNoDamage",
		"SetupHitCollision",
		"Visible",
		"SetupShieldGauge",
		"ResetGauge",
		"SetBarrierDamageCutRate",
		"SetupAttackSpeedUpByOwnerHp",
		"PlayBlockTypeEffectParticles",
		"StopBlockTypeEffectParticles",
	};
	/// <summary>
	/// Returns the action names listed above, which include private methods of this class such as
	/// SetupShieldGauge, ResetGauge and SetBarrierDamageCutRate.
	/// </summary>
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	public override string[] GetSpeedUpMotionNameList()
	{
		// Returns six motions, ids 0x08 through 0x0D of the motion list, as the speed-up motion
		// list.
		return new string[]
		{
			GetMotionNameWithMotionList(0x08),
			GetMotionNameWithMotionList(0x09),
			GetMotionNameWithMotionList(0x0A),
			GetMotionNameWithMotionList(0x0B),
			GetMotionNameWithMotionList(0x0C),
			GetMotionNameWithMotionList(0x0D),
		};
	}

	//---
	protected override void Start()
	{
		base.Start();

		FetchAIParam();

		if (stageEnemyData != null)
		{
			// The spawn point is resolved only when stage data exists; CheckCenterAngle measures
			// from its position.
			mySpawnPoint = Singleton<StageManager>.I.GetEnemySpawnPoint(stageEnemyData.spawnPointId);
		}

		// 本体の当たり判定設定
		SetupHitCollision();

		// ダメージ受けない
		SetHitMode(false);

		// ターゲットオブジェクト 強制制御
		EnableForceLookTargetOjbect_this(FieldCamera.defaultRotateHLerpTime);
		// スキル発動中カメラ無効化
		EnableForceCameraInvalidSkillProduction(true);
	
		//パラメータ変化をキャッチするリスナー
		OnParameterChanged += OnParameterChanged_this;
	}

	protected override void OnDestroy()
	{
		// Unhooks the handler added in Start before base teardown, so parameter changes no longer
		// reach this object once it is destroyed.
		OnParameterChanged -= OnParameterChanged_this;
		base.OnDestroy();
	}

	//---
	public override void SetupBehaviour()
	{
		base.SetupBehaviour();
		// Adds attack-speed and move-speed behaviours on top of the base set. The as-cast yields
		// null if CreateBehaviour returns another type.
		this.behaviourAtkSpeed = this.CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
		this.behaviourMoveSpeed = this.CreateBehaviour(MonsterBehaviour.BehaviourType.MoveSpeed) as MonsterBehaviourMoveSpeed;
	}

	//---
	// ボスHPゲージ表示Visible
	void SetEnableBossHpGauge(bool enable)
	{
		if (this.m_hpGaugeUI != null)
		{
			this.m_hpGaugeUI.gameObject.SetActive(enable);
		}
	}
	// シールドゲージ表示Visible
	void SetEnableShieldGauge(bool enable)
	{
		if (this.m_shieldGauge != null)
		{
			this.m_shieldGauge.gameObject.SetActive(enable);
		}
	}

	// ゲージセットアップ：倒す必要があるArm数指定
	void SetupShieldGauge(float max)
	{
		// The HP gauge and the shield gauge are shown one at a time: the HP gauge is hidden here
		// and shown again only when the gauge empties.
		SetEnableBossHpGauge(false);

		if (this.m_shieldGauge == null)
		{
			// なければ新規生成
			CreateShieldGauge();
		}
		else
		{
			// あれば表示ON
			SetEnableShieldGauge(true);
		}
		SetGaugeMaxValue(max);
		// Seeds the gauge value key with max truncated to int, so 3.7 becomes 3.
		// OnParameterChanged_this handles that key to set the UI value and the barrier rate.
		this.SetParameter(PARAM_KEY_GAUGE_VALUE, (int)max);
	}

	// ゲージセットアップ
	void SetupShieldGauge()
	{
		// Uses the current count of living group enemies as the maximum, so the gauge starts full.
		SetupShieldGauge(CountArmEnemies());
	}

	// シールドゲージ生成
	void CreateShieldGauge()
	{
		// Removes any existing gauge first, so only one instance stays attached to this boss.
		DestroyShieldGauge();

		UnityEngine.Object uiPrefab = UnityEngine.Resources.Load("UI/Prefabs/UI_InGameShieldGauge");
		GameObject uiObj = UnityEngine.Object.Instantiate(uiPrefab) as GameObject;
		// When the instance is not a GameObject, the method stops without creating a gauge.
		if (uiObj == null)
		{
			return;
		}

		UI_InGameShieldGauge ui = uiObj.GetComponent<UI_InGameShieldGauge>();
		if (ui != null)
		{
			this.m_shieldGauge = ui;
			// Parents the gauge under the in-game UI with zero local offset and unit scale, then
			// passes this boss to Setup as the listener that receives OnGaugeEmpty.
			this.m_shieldGauge.gameObject.transform.parent = Singleton<InGameManager>.I.InGameUI.transform;
			this.m_shieldGauge.gameObject.transform.localPosition = Vector3.zero;
			this.m_shieldGauge.gameObject.transform.localScale = Vector3.one;
			this.m_shieldGauge.Setup(this);
			this.m_shieldGauge.ResetGauge();

			// Sends the configured friend-icon side as a handedness event, but only when the
			// observer singleton exists.
			if (Singleton<InGameEventObserver>.IsValid())
			{
				Singleton<InGameEventObserver>.I.NotifyEvent(new InGameEventChangeHandednessType(Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft));
			}
		}
	}
	
	// シールドゲージ破棄
	void DestroyShieldGauge()
	{
		if (this.m_shieldGauge != null)
		{
			UnityEngine.Object.Destroy(this.m_shieldGauge.gameObject);
			this.m_shieldGauge = null;
		}
	}

	// シールドゲージリセット
	void ResetGauge()
	{
		if (this.m_shieldGauge != null)
		{
			this.m_shieldGauge.ResetGauge();
		}
	}

	// シールドゲージセット
	void SetGaugeValue(float value)
	{
		if (this.m_shieldGauge != null)
		{
			this.m_shieldGauge.SetGaugeValue(value);
		}
	}
	// シールドゲージ最大値セット
	void SetGaugeMaxValue(float value)
	{
		if (this.m_shieldGauge != null)
		{
			this.m_shieldGauge.SetGaugeMaxValue(value);
		}
	}
	// ゲージが空になった
	public void OnGaugeEmpty()
	{
		// Records the empty state in the key that OnParameterChanged_this handles, then fires the
		// OnGaugeEmpty message trigger.
		this.SetParameterBool(PARAM_KEY_IS_EMPTY_GAUGE, true);
		OnMessageTrriger("OnGaugeEmpty");
	}

	/// <summary>
	/// Counts enemies that are alive and are not this boss. When GroupID is not -1, it counts only
	/// those whose stage data group equals GroupID, so enemies without stage data are skipped.
	/// Example: with GroupID 2, this boss, two living group-2 enemies, one dead one and one of
	/// group 5 give 2.
	/// </summary>
	int CountArmEnemies()
	{
		int c = 0;
		var list = Singleton<CharacterManager>.I.GetEnemies();
		for (int i = 0; i < list.Count; i++)
		{
			var o = list[i];
			if (o == (Character)this || o.IsDead())
			{
				continue;
			}
			if ((GroupID != -1) && (o.stageEnemyData == null || o.stageEnemyData.data.group != GroupID))
			{
				continue;
			}
			c++;
		}
		return c;
	}

	//
	// シールド持ち召喚起因の死亡
	//
	public override void OnDeadPopedEnemy()
	{
		// シールド表示のカウント
		this.SetParameterInt(PARAM_KEY_GAUGE_VALUE, CountArmEnemies());
	}

	/// <summary>
	/// Turns the cut percent for the current gauge value into a multiplier for both normal and
	/// skill damage on the barrier status. A cut of 30 gives (100 - 30) / 100.0 = 0.7, and a cut of
	/// 100 gives 0. It does nothing until both the gauge and the table exist, or when there is no
	/// barrier status.
	/// </summary>
	void UpdateBarrierDamageRate()
	{
		if (this.m_shieldGauge == null || this.m_barrierDamageCutRate == null)
		{
			return;
		}

		CharacterStatusDefenceChangeDamageBarrier status = this.GetStatus(Refer.Status.DefenceChangeDamageBarrier) as CharacterStatusDefenceChangeDamageBarrier;
		if (status != null)
		{
			// The gauge value, cast to int, indexes the table, so the table needs an entry for
			// every value from 0 up to the gauge maximum.
			int rate = this.m_barrierDamageCutRate[(int)this.m_shieldGauge.Gauge];
			float v = (100 - rate) / 100.0f;
			status.SetNormalDamageRate(v);
			status.SetSkillDamageRate(v);
		}
	}
	/// <summary>
	/// Parses a comma-separated list such as "0,30,60" into the table, with entry i applying at
	/// gauge value i. int.Parse throws on a non-numeric or empty entry before the field is
	/// assigned, so the previous table stays in place.
	/// </summary>
	void SetBarrierDamageCutRate(string args)
	{
		string[] words = args.Split(',');
		List<int> ns = new List<int>();
		foreach (var w in words)
		{
			ns.Add(int.Parse(w));
		}
		this.m_barrierDamageCutRate = ns.ToArray();
	}

	/// <summary>
	/// Caches the AI runtime controller and resets the CenterPos and CenterAngle AI parameters to
	/// zero. It returns early while the controller is not an EnemyAIController or has no runtime
	/// controller yet; in that case Update calls it again.
	/// </summary>
	void FetchAIParam()
	{
		EnemyAIController aiCtrl = this.controller as EnemyAIController;
		if (aiCtrl == null)
		{
			return;
		}

		this.aiRuntimeController = aiCtrl.aiRuntimeController;
		if (this.aiRuntimeController == null)
		{
			return;
		}

		// 周回ポイントの初期化
		this.aiParamCenterPos = this.aiRuntimeController.controller.GetParameter("CenterPos") as Vector3Parameter;
		if (this.aiParamCenterPos != null)
		{
			this.aiParamCenterPos.Value = Vector3.zero;
		}

		// 周回時の角度
		this.aiParamCenterAngle = this.aiRuntimeController.controller.GetParameter("CenterAngle") as FloatParameter;
		if (this.aiParamCenterAngle != null)
		{
			this.aiParamCenterAngle.Value = 0.0f;
		}
	}

	// パラメータ
	void OnParameterChanged_this(string key, object value)
	{
		// Speed values arrive as integer percents, so 150 becomes a rate of 1.5.
		switch (key)
		{
		case PARAM_KEY_ATK_SPEED:
			var speed = (int)value / 100f;
			SetupAttackSpeedUp(speed);
			break;
		case PARAM_KEY_MOVE_SPEED:
			var mveSpeed = (int)value / 100f;
			SetupMoveSpeedRate(mveSpeed);
			break;
		
		case PARAM_KEY_GAUGE_VALUE:
			{
				var v = (int)value;
				SetGaugeValue(v);
				// Runs after SetGaugeValue because it reads the table index back from the gauge's
				// Gauge property.
				UpdateBarrierDamageRate();
				break;
			}
		case PARAM_KEY_IS_EMPTY_GAUGE:
			{
				var flag = (bool)value;
				// A false value does nothing, so this key never restores the barrier.
				if (flag)
				{
					// 終了する
					var barrierStatus = this.GetStatus(Refer.Status.DefenceChangeDamageBarrier) as CharacterStatusDefenceChangeDamageBarrier;
					if (barrierStatus != null)
					{
						barrierStatus.End();
					}

					SetEnableShieldGauge(false);
					SetEnableBossHpGauge(true);

					//ダメージブロックエフェクト再生
					PlayBlockTypeEffectParticles();
				}
				break;
			}
		}
	}

	// 本体の当たり判定
	void SetupHitCollision()
	{
		// 当たり判定設定
		this.mainHitTrans = this.SearchTransform("EffectCore_pos");
		// The EffectCore_pos transform must exist here. The listener is added only when that
		// object carries a Collider.
		var col = this.mainHitTrans.gameObject.GetComponent<Collider>();
		if (col != null)
		{
			this.mainHitListener = this.mainHitTrans.gameObject.AddComponent<HitListener>();
			this.mainHitListener.SetSendCharacter(this);
		}
	}
	/// <summary>
	/// Barrier effect id; its attach point below is the same EffectCore_pos used for hits.
	/// </summary>
	public override int GetSqrtBarrierEffectId()
	{
		return 15145;
	}

	public override string GetSqrtBarrierEffectTransform()
	{
		return "EffectCore_pos";
	}

	// ダメージブロックエフェクトセットアップ
	public override void SetupBlockTypeEffect()
	{
		base.SetupBlockTypeEffect();

		//基本自分で消さないように処理して、消すタイミングも自分で管理する
		foreach (var effectController in this.blockTypeEffectList)
		{
			effectController.IsAutoDestroy = false;
		}
	}
	//---
	protected override void Update()
	{
		base.Update();

		// Retries every frame until the AI runtime controller is found; after that, FetchAIParam
		// is not called from here again.
		if (this.aiRuntimeController == null)
		{
			this.FetchAIParam();
		}
	}
	//===========================================================================================================

	public override void Death()
	{
		// A complete death skips base.Death and sets the dead state directly, passing true to
		// SetState.
		if (IsCompleteDead)
		{
			// 完全死亡時は死亡ステートへ直接遷移する
			StateContext.SetState(new CharacterStateDead(this), true);
		}
		else
		{
			base.Death();
		}
	}

	void KnockBack(float power)
	{
		// Bends the boss backward with a push opposite its facing, scaled by power.
		KnockBack(StatusAilments.KnockBackType.BendBackward, transform.forward * -power);
	}

	public override void PlayMotionDieLoop()
	{
		// Plays a fixed looping death clip instead of one from the motion list.
		currentAnimationName = "anm_12105004_l";
		Motion.CrossFade(animation, this.currentAnimationName);
	}


	public override void PlayWalkStealthily(bool isRight)
	{
		base.PlayWalkStealthily(isRight);
		// Left walks use anm_12105011 and right walks use anm_12105010. When that clip is missing,
		// the animation started by base.PlayWalkStealthily stays.
		string anmName = (isRight == false) ? "anm_12105011" : "anm_12105010";
		if (animation.GetClip(anmName) != null)
		{
			currentAnimationName = anmName;
			Motion.CrossFade(animation, this.currentAnimationName);
		}
	}

	void CheckCenterAngle()
	{
		// Sets CenterAngle to the angle between this monster's forward and the vector from the
		// spawn point to CenterPos. The angle is positive when that vector has a negative dot with
		// right (points left) and negative otherwise. CenterPos, CenterAngle and the spawn point
		// must all be set.
		var vc = this.aiParamCenterPos.Value - this.mySpawnPoint.myTransform.position;
		var d = Vector3.Dot(this.myTransform.right, vc);
		var f = d < 0.0f ? 1 : -1;
		this.aiParamCenterAngle.Value = Vector3.Angle(this.myTransform.forward, vc) * f;
	}
	
	//---
	// 弱点オブジェクト等探索
	public override Transform GetWeakPointTransform( StageObject attacker )
	{
		// Weak point, target cursor and target matching all use the body hit transform when it was
		// found, and fall back to the base behaviour otherwise.
		if (this.mainHitTrans != null)
		{
			return this.mainHitTrans;
		}
		return base.GetWeakPointTransform(attacker);
	}

	// ターゲートカーソル出現位置のオブジェクト取得
	public override Transform GetTargetCursorTransform()
	{
		if (this.mainHitTrans != null)
		{
			return this.mainHitTrans;
		}
		return base.GetTargetCursorTransform();
	}

	// gameObj は weak ポイントかチェック
	public override bool IsMatchTargetGameObject(GameObject go)
	{
		if (this.mainHitTrans != null)
		{
			return this.mainHitTrans.gameObject == go;
		}
		return base.IsMatchTargetGameObject(go);
	}
	// ダメージ受けられるか
	protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		// 無敵
		if (!IsHitMode())
		{
			// Hit mode is turned off in Start, so every hit is rejected here before the base
			// checks until hit mode is switched on.
			return false;
		}
		return base.IsDamageableState(hitObj, ac);
	}
	
	// モンスター弾[指定順] - Drop(降らせ攻撃)
	protected override void MonsterDropBulletOrdering(object[] args)
	{
		// Drop bullet ordering goes through the priority variant with the same arguments.
		MonsterDropBulletOrderingWithPriority(args);
	}
}
