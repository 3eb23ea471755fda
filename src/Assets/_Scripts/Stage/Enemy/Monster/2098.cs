/*
 * Keeps this boss unhurt except while it is down. Outside the down state, every hit is zeroed,
 * marked ignored and kept from adding SP, body HP loss and HP-rate damage are refused, and
 * ballista hits lower a DownHp counter instead. While the stage is playing, each Update requests a
 * down through SendDown and the OnRequestDown trigger once DownHp is 0. It also counts the down
 * timer and lifts the no-damage state when its conditions hold. Shared state lives in named
 * parameters written through SetIntParam and SetBoolParam. Angry-mode helpers raise attack speed,
 * play an effect once and animate a scroll power on matching materials.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 超大型タイタン用処理
/// </summary>
public partial class Monster_2098 : BossMonster
{
	/// <summary>
	/// 速度上昇適応モーション名リスト
	/// </summary>
	protected string[] speedUpAnimationNameList;
	protected FieldCamera fieldCamera;
	/// <summary>
	/// Created once by PlayExtraLargeTitanAngryControlEffect; while it is set, later calls play
	/// nothing.
	/// </summary>
	protected EffectController angryControlEffect;
	protected List<Material> angryAnimMaterialList = new List<Material>();
	/// <summary>
	/// Float countdown of the down time; its truncated value is mirrored into the DownIntTimer
	/// parameter.
	/// </summary>
	protected float downTimer;
	protected float downSecond;
	protected int downHpMax;
	/// <summary>
	/// Keeps StartCountDownDownTime from restarting a running countdown; EndCountDownDownTime
	/// clears it.
	/// </summary>
	protected bool isStartCountDownTimer;

	// ダウン要求送信フラグキー
	protected const string SEND_DOWN_KEY_NAME = "SendDown";
	// ダウン判定フラグキー
	protected const string IS_DOWN_KEY_NAME = "IsDown";
	// 初期化済みフラグキー
	protected const string IS_INITIALIZED_KEY_NAME = "IsInitialized";
	// 怒りモードキー
	protected const string ANGRY_MODE_KEY_NAME = "AngryMode";
	// ダウン値キー
	protected const string DOWN_HP_KEY_NAME = "DownHp";
	// ダウンタイムキー
	protected const string DOWN_TIMER_KEY_NAME = "DownIntTimer";
	// 怒り攻撃速度キー
	protected const string ANGRY_ATK_SPEED_KEY_NAME = "AngryAtkSpeed";
	// 無効なダウンタイマ値
	protected const int INVALID_DOWN_TIMER = -1;
	// ダメージエフェクト高オフセット値
	protected const float DAMAGE_EFFECT_OFFSET_Y = 11f;
	// 怒りHPレート値
	protected const float ANGRY_HP_RATE = 0.6f;

	protected override void Start()
	{
		base.Start();

		// 速度上昇適応モーションリスト取得
		speedUpAnimationNameList = new string[]
		{
			// スピン突進
			GetMotionNameWithMotionList((int)MotionListID.ATK1),
			// 大砲
			GetMotionNameWithMotionList((int)MotionListID.ATK6),
			// 徹甲榴弾
			GetMotionNameWithMotionList((int)MotionListID.ATK7),
			// クラブダッシュ
			GetMotionNameWithMotionList((int)MotionListID.ATK8),
			// 擬態終わり
			GetMotionNameWithMotionList((int)MotionListID.FXT_SPECIAL2),
			// 怒り
			GetMotionNameWithMotionList((int)MotionListID.FXT_SPECIAL4),
		};

		fieldCamera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();

		InitializeParameter();

		CollectAngryMaterial();

		SetTargetable(false);
	}

	protected override void Update()
	{
		base.Update();

		// Order per frame is down request, then countdown, then the no-damage check; none of them
		// run outside the playing state.
		if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)
		{
			UpdateDownState();
			UpdateCountDownDownTime();

			// 無敵状態を終了する条件がそろえば無敵解除
			if (IsEndNoDamage())
			{
				EndNoDamage();
			}
		}
	}

	public override void SetupHpBar()
	{
		CreateHpGauge(Refer.MonsterHpGaugeType.MonthlyBoss);
	}

	/// <summary>
	/// ダメージを受けます
	/// </summary>
	protected override void ReceiveDamage(DamageData damage, int damageValue, int elementDamageValue)
	{
		if (!this.GetParameter<bool>(IS_DOWN_KEY_NAME))
		{
			// Only ballista hits lower DownHp, one per hit and never below 0. Example: DownHp 3
			// needs three ballista hits, and the next playing Update then requests a down.
			MountableBallista ballista = damage.Attacker as MountableBallista;
			if (ballista != null)
			{
				int downHpPre = this.GetParameter<int>(DOWN_HP_KEY_NAME);
				if (downHpPre > 0)
				{
					SetDownHp(Mathf.Max(downHpPre - 1, 0));
				}
			}

			// ダウン状態ではない場合は無効
			damage.DamageValue = 0;
			// Both the DamageData fields and the local values are cleared, so base.ReceiveDamage
			// gets no damage either way.
			damage.ElementDamageValue = 0;
			damage.IsIgnoreDamage = true;
			damageValue = 0;
			elementDamageValue = 0;
			// SP加算を防ぐ
			damage.IsForcedCutSpAdd = true;
		}

		base.ReceiveDamage(damage, damageValue, elementDamageValue);
	}

	/// <summary>
	/// 速度のディフォルト変化が可能なモーションかどうかを取得します
	/// </summary>
	public override bool IsSpeedUpEnableMotion(string name)
	{
		// IndexOf gives -1 for a missing name, and the null check returns false before Start
		// builds the list.
		return speedUpAnimationNameList != null && 0 <= Array.IndexOf(speedUpAnimationNameList, name);
	}

	/// <summary>
	/// Behaviourのセットアップ処理
	/// </summary>
	public override void SetupBehaviour()
	{
		base.SetupBehaviour();

		behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
	}

	/// <summary>
	/// スタン時も通常の待機モーションを再生します
	/// </summary>
	public override void PlayMotionIdleStun()
	{
		PlayMotionIdle();
	}

	protected override void OnStartAngry()
	{
	}

	/// <summary>
	/// 怒りの予告アイコンを表示します（なし）
	/// </summary>
	public override void ShowExplamationMark()
	{
	}

	/// <summary>
	/// HP加算（ダウン中以外はダメージを受けない）
	/// </summary>
	public override int AddHp(int num, bool forceHeal = false, bool isStopRecoveryLimiter = false)
	{
		// Heals with num 0 or above still apply while not down.
		if (num < 0 && !this.GetParameter<bool>(IS_DOWN_KEY_NAME))
		{
			// ダウン状態ではない場合はダメージを受けない
			return 0;
		}

		return base.AddHp(num, forceHeal);
	}

	/// <summary>
	/// ダメージレートが有効な状態かを取得します。（ダウン時のみダメージレートが有効）
	/// </summary>
	protected override bool CanHpRateDamageHit()
	{
		if (!this.GetParameter<bool>(IS_DOWN_KEY_NAME))
		{
			return false;
		}

		return base.CanHpRateDamageHit();
	}

	/// <summary>
	/// ダメージエフェクトを中心位置より上に再生します
	/// </summary>
	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		Vector3 position = GetCenterPosition();
		position.y += DAMAGE_EFFECT_OFFSET_Y;

		// The effect is placed DAMAGE_EFFECT_OFFSET_Y above the center, wherever the hit landed.
		return damage.PlayHitEffect(
			damageValue,
			elementDamageValue,
			position,
			attackerPosition,
			hitObj,
			!damage.IsRollOver,
			PopDamageEffectInfo());
	}

	/// <summary>
	/// 無敵状態の終了条件を満たしているかを判定します
	/// 
	/// 無敵状態が有効である & 待機中 & (怒りが有効 or HPが一定割合を上回る)
	/// </summary>
	protected bool IsEndNoDamage()
	{
		if (!IsNoDamage)
		{
			return false;
		}

		if (!(StateContext.CurrentState is CharacterStateIdle))
		{
			return false;
		}

		// Example when not angry: Hp 500 of 1000 gives 0.5, not above 0.6, so no-damage stays; Hp
		// 700 gives 0.7 and it ends. In angry mode the HP ratio is not checked.
		if (!this.GetParameter<bool>(ANGRY_MODE_KEY_NAME) &&
			(float)Hp / (float)MaxHp <= ANGRY_HP_RATE)
		{
			return false;
		}

		return true;
	}

	protected void InitializeParameter()
	{
		downHpMax = GetMonsterBarrierLife();

		// ダウン時間を決める
		if (stageEnemyData != null)
		{
			// Example: a clusterId of 150 gives a countdown start of 15; without stage enemy data,
			// downSecond stays 0.
			downSecond = (float)stageEnemyData.data.clusterId / 10f;
		}

		// In co-op only the room owner writes DownHp here; other clients keep whatever value
		// reaches them.
		InitializeDownHp();
	}

	/// <summary>
	/// 表示切り替え対象マテリアルを収集します
	/// </summary>
	private void CollectAngryMaterial()
	{
		// Renderer.materials returns per-renderer material instances, so the later shader changes
		// touch only this monster.
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		if (renderers == null)
		{
			return;
		}

		for (int i = 0, size = renderers.Length; i < size; ++i)
		{
			Material[] materialList = renderers[i].materials;
			if (materialList == null)
			{
				continue;
			}

			for (int j = 0; j < materialList.Length; ++j)
			{
				if (IsAngryMaterial(materialList[j]))
				{
					angryAnimMaterialList.Add(materialList[j]);
				}
			}
		}
	}

	private bool IsAngryMaterial(Material material)
	{
		if (null == material)
		{
			return false;
		}

		// Matches by substring, so instance materials whose names carry an added suffix still
		// match.
		if (material.name.Contains("mns_mat_20000980"))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	///  ダウン状態の更新処理
	/// </summary>
	protected void UpdateDownState()
	{
		if (this.GetParameter<bool>(IS_DOWN_KEY_NAME))
		{
			return;
		}

		// Runs every playing frame while DownHp is 0 and IsDown is false, so the request repeats
		// until the down state is set.
		if (this.GetParameter<int>(DOWN_HP_KEY_NAME) == 0)
		{
			SetSendDown(true);
			OnMessageTrriger("OnRequestDown");
		}
	}

	/// <summary>
	/// ダウンタイムカウントダウン処理
	/// </summary>
	protected void UpdateCountDownDownTime()
	{
		// The countdown runs only while DownIntTimer holds something other than -1.
		if (this.GetParameter<int>(DOWN_TIMER_KEY_NAME) == INVALID_DOWN_TIMER)
		{
			return;
		}

		downTimer = Mathf.Max(downTimer - Singleton<TimeManager>.I.DeltaTime3D, -1);

		// Example: downSecond 15 sets 15; after 0.4 s downTimer is 14.6 and the parameter is 14.
		// Once it drops below 0, both are set to -1, which stops the countdown.
		if (downTimer < 0)
		{
			UpdateDownTimer(INVALID_DOWN_TIMER);
		}
		else
		{
			UpdateDownTimer(downTimer, false);
		}
	}

	protected void UpdateDownTimer(float val, bool updateFloatTimer = true)
	{
		if (updateFloatTimer)
		{
			downTimer = val;
		}

		SetDownTimer((int)val);
	}

	#region 同期処理

	private void SendIntParam(string key, int value)
	{
		Coop_Model_MonsterParameterInt param = new Coop_Model_MonsterParameterInt();
		{
			param.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			param.Key = key;
			param.IntegerValue = value;
		}
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(param);
	}

	private void SendBoolParam(string key, bool value)
	{
		Coop_Model_MonsterParameterBool param = new Coop_Model_MonsterParameterBool();
		{
			param.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			param.Key = key;
			param.BoolValue = value;
		}
		Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(param);
	}

	private void SetIntParam(string key, int value)
	{
		// Solo play writes locally; in co-op only the room owner writes and broadcasts, and other
		// clients drop the write.
		if (!CoopManager.IsSynchronize)
		{
			this.SetParameter<int>(key, value);
			return;
		}

		if (Singleton<CoopManager>.I.IsRoomOwner())
		{
			this.SetParameter<int>(key, value);
			SendIntParam(key, value);
		}
	}

	private void SetBoolParam(string key, bool value)
	{
		if (!CoopManager.IsSynchronize)
		{
			this.SetParameter<bool>(key, value);
			return;
		}

		if (Singleton<CoopManager>.I.IsRoomOwner())
		{
			this.SetParameter<bool>(key, value);
			SendBoolParam(key, value);
		}
	}

	#endregion

	protected void SetSendDown(bool value)
	{
		SetBoolParam(SEND_DOWN_KEY_NAME, value);
	}

	protected void SetIsDown(bool value)
	{
		SetBoolParam(IS_DOWN_KEY_NAME, value);
	}

	protected void SetAngryMode(bool value)
	{
		SetBoolParam(ANGRY_MODE_KEY_NAME, value);
	}

	protected void SetIsInitialized(bool value)
	{
		SetBoolParam(IS_INITIALIZED_KEY_NAME, value);
	}

	protected void SetDownHp(int value)
	{
		SetIntParam(DOWN_HP_KEY_NAME, value);
	}

	protected void SetDownTimer(int value)
	{
		SetIntParam(DOWN_TIMER_KEY_NAME, value);
	}

	protected void SetAngryAtkSpeed(int value)
	{
		SetIntParam(ANGRY_ATK_SPEED_KEY_NAME, value);
	}

	// ダウンポイント初期化処理
	protected void InitializeDownHp()
	{
		SetDownHp(downHpMax);
	}

	// ダウン時間計測開始処理
	protected void StartCountDownDownTime()
	{
		// A second start during a running countdown is ignored; otherwise the float timer and the
		// parameter are both set to downSecond.
		if (isStartCountDownTimer)
		{
			// 計測中の場合は2回目を無効とする
			return;
		}
		isStartCountDownTimer = true;

		UpdateDownTimer(downSecond);
	}

	// ダウン時間計測開始終了処理
	protected void EndCountDownDownTime()
	{
		isStartCountDownTimer = false;
		// Sets both downTimer and the parameter to -1, which stops UpdateCountDownDownTime.
		UpdateDownTimer(INVALID_DOWN_TIMER);
	}

	public void StartNoDamage(float time)
	{
		SetNoDamage(time);
	}

	public void EndNoDamage()
	{
		if (!IsNoDamage)
		{
			return;
		}

		NoDamageTimer = 0f;
		IsNoDamage = false;
	}

	private void CameraShake(object[] args)
	{
		if (fieldCamera == null)
		{
			return;
		}

		// args must hold a Vector3 position and then a float power; other types make the casts
		// throw.
		Vector3 position = (Vector3)args[0];
		float powerRaito = (float)args[1];

		fieldCamera.Shake(position, powerRaito);
	}

	protected void ChangeAngryMode()
	{
		Angry(0f);
		SetAngryMode(true);

		// Example: AngryAtkSpeed 1200 gives a speed of 1.2 passed to SpeedUp.
		float speed = (float)this.GetParameter<int>(ANGRY_ATK_SPEED_KEY_NAME) / 1000f;
		behaviourAtkSpeed.SpeedUp(speed, 0f);
	}

	private void PlayExtraLargeTitanAngryControlEffect(object[] args)
	{
		if (angryControlEffect != null)
		{
			return;
		}
		// args must hold the effect node name and then a Vector3 position.
		string effectNodeName = (string)args[0];
		Vector3 position = (Vector3)args[1];
		angryControlEffect = PlayEffect(
			(int)Monster.Effect.ExtraLargeTitanAngry,
			effectNodeName,
			position);
		if (angryControlEffect != null)
		{
			angryControlEffect.LocalPosition = Vector3.zero;
			angryControlEffect.LocalScale = myTransform.localScale;
			angryControlEffect.PlayDefault();
		}
	}

	private void StartAngryMaterialAnimation(object[] args)
	{
		// args must hold the start power, end power and duration, all as floats.
		float startPow = (float)args[0];
		float endPow = (float)args[1];
		float animTime = (float)args[2];
		StartCoroutine(AngryMaterialAnimeImp(
			startPow,
			endPow,
			animTime));
	}

	private IEnumerator AngryMaterialAnimeImp(
		float startPow, float endPow, float animTime)
	{
		float currentPow = 0f;
		float time = 0f;
		while (time < animTime)
		{
			time += Singleton<TimeManager>.I.DeltaTime3D;
			// Clamping makes the last step land exactly on animTime. Example: 0 to 2 over 1 second
			// gives 0.5 at 0.25 seconds.
			time = Mathf.Min(time, animTime);
			currentPow = Mathf.Lerp(startPow, endPow, time / animTime);
			UpdateAngryShaderParams(currentPow);
			yield return null;
		}
		// Also runs when animTime is 0 or less and the loop is skipped, so the end power is
		// applied then too.
		UpdateAngryShaderParams(endPow);
	}

	private void UpdateAngryShaderParams(float power)
	{
		if (angryAnimMaterialList == null)
		{
			return;
		}

		for (int i = 0, size = angryAnimMaterialList.Count; i < size; ++i)
		{
			// Every collected material gets the same power; an empty list changes nothing.
			angryAnimMaterialList[i].SetFloat("_ScrollAddPower", power);
		}
	}

	public override Transform GetWeakPointTransform(StageObject attacker)
	{
		// While down, a child named Head becomes the weak point if found; otherwise the base weak
		// point is used.
		if (this.GetParameter<bool>(IS_DOWN_KEY_NAME))
		{
			Transform transform = SearchTransform("Head", false);
			if (transform != null)
			{
				return transform;
			}
		}

		return base.GetWeakPointTransform(attacker);
	}
}
