/*
 * Runs a boss that players cannot hurt until it is struck by an attacker on the StageObject or
 * StageAction layer. That first strike sets the down flag, fires OnMonsterDown and bursts the
 * gravity field. OnDownAction and OnDownCompleteAction are named in the forced action list; they
 * flip the down flags and targeting and run coroutines that swap the weak gauge and the HP gauge
 * with iTween scale tweens. Gravity-field bullets step a stage spawn-point counter that starts at
 * 100, while gravity balls, the sign effect and dropped bullets use the counter's current point.
 * Filling the gauge opens the Effectcore_pos weak point to hits and sets the fever flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キリテ残骸.
/// </summary>
public class Monster_2103 : BossMonster , IGaugeExtendEventListner
{
	#region Field
	/// <summary>
	/// Both are reset to false in Start; IsDown is set by the first stage hit in Damage, and
	/// IsFever is set when the gauge fills.
	/// </summary>
	private const string ParameterKey_IsDown				= "ParameterKey_IsDown";
	private const string ParameterKey_IsFever				= "ParameterKey_IsFever";

	AIRuntimeController m_aiRunTimeController = null;
	/// <summary>
	/// Gauge object passed to OnGaugeFilledAction, which the down coroutines shrink away and bring
	/// back.
	/// </summary>
	private GameObject m_GaugeObj = null;

	/// <summary>
	/// When set, this replaces the base weak point, target cursor and target match.
	/// </summary>
	private Transform m_DownHitTrans;
	HitListener m_DownHitListener;

	/// <summary>
	/// m_BossDown lets player damage through, while m_DownMode keeps the down actions from
	/// repeating and suppresses PlayCamera.
	/// </summary>
	bool m_BossDown = false;
	bool m_DownMode = false;
	#endregion

	/// <summary>
	/// 呼ばれる可能性がある強制実行アクション配列.
	/// </summary>
	private string[] execActionObjectName = new string[]
	{
		"SetHitMode",
		"SetupHitCollision",
		"SetWeakPointHitMode",
		"CreateAngleArea",
		"AttackInsideArea",
		"CreateBarrier",
		"ForceMoveAllPlayerToStartPos",
		"RemoveStatusAll",
		"OnDownAction",
		"OnDownCompleteAction",
		"ResetHitScoreAttackGauge",
		"SetGravityFieldSignEffect",
	};

	#region Callback
	//===========================================================
	protected override void Start()
	{
		// Hit collision setup must come before SetWeakPointHitMode, which only changes the layer
		// when a listener exists.
		base.Start();

		SetupHitCollision();
		SetTargetable(false);
		SetWeakPointHitMode(false);

		m_BossDown = false;
		m_DownMode = false;
		SetParameter<bool>(ParameterKey_IsDown, false);
		SetParameter<bool>(ParameterKey_IsFever, false);

		InitGravityField();
	}
	#endregion

	//===========================================================
	public override void SetupHpBar()
	{
		CreateHpGauge(Refer.MonsterHpGaugeType.EndPoint, false);

		// The HP gauge is created hidden; DownActionGauge is what shows it.
		SetEnableBossHpUI(false);
	}

	//===========================================================
	private void SetupHitCollision()
	{
		// ダウン状態について.
		m_DownHitTrans = SearchTransform("Effectcore_pos", false);
		// Without a Collider no listener is attached, so layer changes are skipped and IsHitMode
		// uses the base result.
		Collider collider_r = m_DownHitTrans.gameObject.GetComponent<Collider>();
		if (collider_r != null)
		{
			m_DownHitListener = m_DownHitTrans.gameObject.AddComponent<HitListener>();
			m_DownHitListener.SetSendCharacter(this);
		}

	}

	protected void SetWeakPointHitMode(bool bHit)
	{
		if (bHit)
		{
			if ((m_DownHitListener != null) && (m_DownHitListener.gameObject != null))
			{
				m_DownHitListener.gameObject.layer = LayerMask.NameToLayer("Monster");
			}
		}
		else
		{
			if ((m_DownHitListener != null) && (m_DownHitListener.gameObject != null))
			{
				m_DownHitListener.gameObject.layer = LayerMask.NameToLayer("CharacterIgnore");
			}
		}
	}

	//===========================================================
	public override int GetSqrtBarrierEffectId()
	{
		return 0;
	}

	//===========================================================
	protected override void OnDestroy()
	{
		m_GaugeObj = null;

		base.OnDestroy();
	}

	//===========================================================
	private void DestroyEffect(object[] args)
	{
		// args[0] must be a boxed int effect id; if no effect with that id is found, nothing
		// happens.
		int effectId = (int)(args[0]);

		EffectController controller = Singleton<EffectManager>.I.SearchEffect(effectId);
		if (controller != null)
		{
			Singleton<EffectManager>.I.Destroy(controller, true);
		}

	}

	//===========================================================
	/// <summary>
	/// 怯みモーション再生.
	/// </summary>
	public override void PlayMotionDamage()
	{
		// スタン発生中マーカーが消えるため、怯みモーション自体を無くす方針
		// 基本的にやられ中は攻撃が効く状態で進行する
		return;
	}

	/// <summary>
	/// Empty overrides keep run and walk motions from playing.
	/// </summary>
	public override void PlayMotionRun()
	{
	}

	public override void PlayMotionWalk()
	{
	}

	public override void PlayMotionIdleStun()
	{
		return;
	}

	protected override void PlayCamera()
	{
		// While down, no camera plays, including the one started by OnGaugeFilledAction.
		if( m_DownMode ) return;

		base.PlayCamera();
	}

	//===========================================================
	public override void Death()
	{
		SetEnableBossHpUI(false);
		base.Death();
	}

	//===========================================================
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	private void SetEnableBossHpUI(bool isEnable)
	{
		// Without an HP gauge, showing or hiding does nothing.
		if (m_hpGaugeUI != null)
		{
			m_hpGaugeUI.gameObject.SetActive(isEnable);
		}
	}

	public override UnityEngine.Transform GetWeakPointTransform(StageObject attacker)
	{
		if(m_DownHitTrans != null)
		{
			return m_DownHitTrans;
		}
		return base.GetWeakPointTransform(attacker);
	}

	public override UnityEngine.Transform GetTargetCursorTransform()
	{
		if(m_DownHitTrans != null)
		{
			return m_DownHitTrans;
		}
		return base.GetTargetCursorTransform();
	}

	//===========================================================
	public override int Damage( DamageData damage )
	{
		// Checks run in order: a null attacker deals 0; a StageAction or StageObject attacker
		// downs the boss but deals 0 itself; any other attacker deals 0 until the boss is down.
		if( damage.Attacker == null ) return 0;

		if ((damage.Attacker.gameObject.layer == LayerMask.NameToLayer("StageAction")) ||
			(damage.Attacker.gameObject.layer == LayerMask.NameToLayer("StageObject")))
		{
			// Only the first stage hit fires the trigger and bursts the field; later ones are
			// ignored until OnDownCompleteAction clears m_BossDown.
			if(!m_BossDown)
			{
				SetParameterBool(ParameterKey_IsDown, true);
				OnMessageTrriger("OnMonsterDown");

				//デフスト周囲の重力場破壊
				BurstGravityFieldBullet();

				m_BossDown = true;
			}
			return 0;
		}

		if(!m_BossDown)
		{
			return 0;
		}

		return base.Damage(damage);
	}

	//===========================================================
	public override bool IsHitMode()
	{
		if(m_DownHitListener != null && m_DownHitListener.gameObject != null)
		{
			return (m_DownHitListener.gameObject.layer == LayerMask.NameToLayer("Monster"));
		}
		return base.IsHitMode();
	}

	public override bool IsMatchTargetGameObject(GameObject go)
	{
		if (m_DownHitTrans != null)
		{
			return (m_DownHitTrans.gameObject == go);
		}
		return base.IsMatchTargetGameObject(go);
	}

	//===========================================================
	//GaugeEventリスナーメソッド.
	public void OnGaugeFilledAction(GameObject obj)
	{
		m_GaugeObj = obj;

		SetHitMode(true);
		SetWeakPointHitMode(true);

		PlayCamera();
		OnMessageTrriger("OnFeverGaugeEvent");
		SetParameterBool(ParameterKey_IsFever, true);
	}

	//===========================================================
	protected void CreateBarrier(int orderNo)
	{
		// Falls back to the state being exited; without an action or skill, no barrier is created.
		CharacterStateAction action = StateContext.CurrentState as CharacterStateAction;
		if (action == null)
		{
			action = StateContext.CurrentStateForOnExit as CharacterStateAction;
			if (action == null)
			{
				return;
			}
		}
		ActionSkillTable.Data skillData = action.Skill;
		if (skillData == null)
		{
			return;
		}
		AttackTable.Data attack;
		// Only the skill's first attack id is used, and TryGetValue leaves attack null when the id
		// is missing.
		AttackTable.Datas.TryGetValue(skillData.attackIds[0], out attack);
		if (attack == null)
		{
			return;
		}
		AttackCollision overlab = AttackCollision.CreateAttackBoxCollision(this, gameObject, attack, orderNo, Vector3.zero, Vector3.zero, string.Empty, 1f);
		// The created collision is applied to this boss itself through BeHurt.
		BeHurt(gameObject, overlab);
	}

	//===========================================================
	//GravityField
	private void InitGravityField()
	{
		m_GravityFieldSpawnPoint = StartGravityFieldSpawnPoint;
	}

	private void BurstGravityFieldBullet()
	{
		ForceBurstBullet(GravityFieldBulletIndex);
	}


	private const int GravityFieldBulletIndex = 1575;
	private const int GravityBallBulletIndex = 1612;
	private const int StartGravityFieldSpawnPoint = 100;
	private const int GRAVITY_FIELD_SIGN_ID = 14429;

	private int m_GravityFieldSpawnPoint;

	protected override BulletController ShootImpl(object[] args)
	{
		BulletController bullet = base.ShootImpl(args);
		if (bullet != null)
		{
			if (bullet.weaponData.burretId == GravityFieldBulletIndex)
			{
				// Each field bullet takes the next spawn point. If counter 103 finds no point, the
				// counter resets and point 100 is used, leaving the counter at 101.
				EnemySpawnPoint spawn = GetEnemySpawnPointAdd();
				if (spawn == null)
				{
					InitGravityField();
					spawn = GetEnemySpawnPointAdd();
				}

				if (spawn != null)
				{
					bullet.myTransform.position = spawn.GetCenterPosition();
				}
			}

			// A ball goes to the point at the current counter value, which after a field shot is
			// the point after the field's.
			if (bullet.weaponData.burretId == GravityBallBulletIndex)
			{
				EnemySpawnPoint spawn = GetEnemySpawnPointNow();
				if (spawn != null)
				{
					bullet.myTransform.position = spawn.GetCenterPosition();
				}
			}
		}

		return bullet;
	}

	private void SetGravityFieldSignEffect()
	{
		// If the effect cannot be created nothing happens; with no spawn point the effect keeps
		// its default position and is not set to auto-destroy.
		EffectController effect = Singleton<EffectManager>.I.Create(GRAVITY_FIELD_SIGN_ID);
		if (effect == null)
		{
			return;
		}

		EnemySpawnPoint spawn = GetEnemySpawnPointNow();
		if (spawn != null)
		{
			effect.IsAutoDestroy = true;
			// This copies the spawn point's local position, not its world position.
			effect.LocalPosition = spawn.gameObject.transform.localPosition;
		}
	}

	private EnemySpawnPoint GetEnemySpawnPointAdd()
	{
		// Post-increment: returns point N and leaves the counter at N+1.
		EnemySpawnPoint spawn = Singleton<StageManager>.I.GetEnemySpawnPoint(m_GravityFieldSpawnPoint++);
		return spawn;
	}

	private EnemySpawnPoint GetEnemySpawnPointNow()
	{
		EnemySpawnPoint spawn = Singleton<StageManager>.I.GetEnemySpawnPoint(m_GravityFieldSpawnPoint);
		// Falls back to point 100 when the current id has no spawn point; the result can still be
		// null.
		if (spawn == null)
		{
			InitGravityField();
			spawn = Singleton<StageManager>.I.GetEnemySpawnPoint(m_GravityFieldSpawnPoint);
		}
		return spawn;
	}

	//===========================================================
	protected override void MonsterDropBulletOrdering(object[] args)
	{
		int generatorId = (int)args[0];
		float lengthX = (float)args[1];
		int shootBullet = (int)args[2];
		float lengthY = (float)args[3];
		int numShootTime = (int)args[4];
		float intervalTimeSetting = (float)args[5];
		int limitBulletNum = (int)args[6];
		// Arguments past the seventh are optional; with exactly 7, skill range setup and player
		// targeting default to true and the initial direction to zero.
		bool bSetupSkillRangeForShootBullet = (args.Length <= 7) ? true : (bool)args[7];
		bool bAttackPlayer = (args.Length <= 8) ? true : (bool)args[8];
		float initialDirectionX = (args.Length <= 9) ? 0.0f : (float)args[9];
		float initialDirectionZ = (args.Length <= 10) ? 0.0f : (float)args[10];

		// Gravity balls ignore the targeting and direction arguments and always drop at the
		// current spawn point, with skill range setup on.
		if (shootBullet == GravityBallBulletIndex)
		{
			EnemySpawnPoint spawn = GetEnemySpawnPointNow();
			if (spawn != null)
			{
				MonsterDropBullet(spawn, generatorId, lengthX, shootBullet, lengthY, numShootTime, intervalTimeSetting, limitBulletNum, true, 0.0f, 0.0f, false);
			}
		}
		else
		{
			if (bAttackPlayer)
			{
				// Each friend that is an active Player and is not appearing, returning or
				// stealthed gets its own drop.
				List<Character> players = Singleton<CharacterManager>.I.GetFriends(null);
				for (int i = 0; i < players.Count; ++i)
				{
					Player p = players[i] as Player;
					if (p == null)
					{
						continue;
					}

					if (p.gameObject.activeInHierarchy == false)
					{
						continue;
					}

					if (p.IsAppearing || p.IsReturning || p.IsStealth())
					{
						continue;
					}

					MonsterDropBullet(p, generatorId, lengthX, shootBullet, lengthY, numShootTime, intervalTimeSetting, limitBulletNum, bSetupSkillRangeForShootBullet, initialDirectionX, initialDirectionZ, false);
				}
			}
			else
			{
				// Otherwise a single drop is aimed at the current target.
				MonsterDropBullet(TargetObject, generatorId, lengthX, shootBullet, lengthY, numShootTime, intervalTimeSetting, limitBulletNum, bSetupSkillRangeForShootBullet, initialDirectionX, initialDirectionZ, false);
			}
		}
	}

	private void GravityFieldDropBulletOrdering(object[] args)
	{
		int generatorId = (int)args[0];
		float lengthX = (float)args[1];
		int shootBullet = (int)args[2];
		float lengthY = (float)args[3];
		int numShootTime = (int)args[4];
		float intervalTimeSetting = (float)args[5];
		int limitBulletNum = (int)args[6];

		// Any bullet id dropped this way uses the current spawn point, like gravity balls above.
		EnemySpawnPoint spawn = GetEnemySpawnPointNow();
		if (spawn != null)
		{
			MonsterDropBullet(spawn, generatorId, lengthX, shootBullet, lengthY, numShootTime, intervalTimeSetting, limitBulletNum, true, 0.0f, 0.0f, false);
		}
	}

	//===========================================================
	private void OnDownAction()
	{
		// Repeat calls while already down are ignored.
		if (m_DownMode)
		{
			return;
		}

		StartCoroutine(DownActionGauge());

		// Targeting turns on and player damage gets through until OnDownCompleteAction.
		SetTargetable(true);
		m_BossDown = true;
		m_DownMode = true;
	}

	private IEnumerator DownActionGauge()
	{
		// ゲージUIを非表示にしています
		int itweenWait = (m_GaugeObj != null) ? 1 : 0;
		// itweenWait is 1 only when the gauge exists; the tween's completion callback decrements
		// it, so the loop below waits out the one-second shrink.
		if (m_GaugeObj != null)
		{
			iTween.ScaleTo(m_GaugeObj , iTween.Hash("x", 0 , "time" , 1.0f , "islocal" , true , "delay" , 0.0f , "oncomplete" , (System.Action<Vector3>)( v => {
					m_GaugeObj.SetActive(false);
					itweenWait--;
				})));
		}
		while (itweenWait > 0)
		{
			yield return null;
		}

		itweenWait = 1;
		// ボスHPベンチュリ（右から左に拡大）：
		if (m_hpGaugeUI != null)
		{
			// The HP gauge starts at zero width and grows to full over one second.
			Vector3 startScale = new Vector3(0f, 1f, 1f);
			m_hpGaugeUI.gameObject.SetActive(true);
			m_hpGaugeUI.transform.localScale = startScale;
			iTween.ScaleTo(m_hpGaugeUI.gameObject, iTween.Hash("x", 1, "time", 1.0f, "islocal", true, "delay", 0.0f, "oncomplete", (System.Action<Vector3>)(v => {
				m_hpGaugeUI.gameObject.SetActive(true);
				itweenWait--;
			})));
		}
	}

	//===========================================================
	private void OnDownCompleteAction()
	{
		// Does nothing unless a down is in progress; otherwise it ends the down, clears targeting
		// and blocks player damage again.
		if (!m_DownMode)
		{
			return;
		}

		m_BossDown = false;
		m_DownMode = false;
		SetTargetable(false);

		StartCoroutine(DownCompleteActionGauge());
	}

	private IEnumerator DownCompleteActionGauge()
	{
		// ボスHPベンチュリ（左から右に縮小）：
		int itweenWait = 1;
		// The HP gauge shrinks to zero and is hidden before the weak gauge grows back.
		if (m_hpGaugeUI != null)
		{
			iTween.ScaleTo(m_hpGaugeUI.gameObject, iTween.Hash("x", 0, "time", 1.0f, "islocal", true, "delay", 0.0f, "oncomplete", (System.Action<Vector3>)( v => {
					m_hpGaugeUI.gameObject.SetActive(false);
					itweenWait--;
				})));
		}

		while (itweenWait > 0)
		{
			yield return null;
		}

		itweenWait = 1;
		// Weak_Gaugeベンチュリ（左から右に拡大）：
		if (m_GaugeObj != null)
		{
			m_GaugeObj.SetActive(true);
			// The weak gauge restarts from zero width and scales to full over one second.
			m_GaugeObj.transform.localScale = new Vector3(0f, 1f, 1f);
			iTween.ScaleTo(m_GaugeObj, iTween.Hash("x", 1, "time", 1.0f, "islocal", true, "delay", 0.0f, "oncomplete", (System.Action<Vector3>)(v => {
				itweenWait--;
			})));
		}
	}

}
