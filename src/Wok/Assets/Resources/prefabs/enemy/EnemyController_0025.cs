/*
 * Raises and breaks a barrier effect and picks a side-step direction, sharing both with the AI
 * graph through the IsLeftStep, IsEnabledBarrier and IsCancelBarrier parameters that Init looks
 * up. Status changes, status removal and co-op events each run CheckStatus, which forbids and
 * destroys the barrier while any listed abnormal status is active. While the barrier exists,
 * Damage zeroes ordinary hits, and a critical hit under the new hit specification breaks it. A
 * broken barrier sets IsCancelBarrier, which keeps OnBarrier from raising it again while that
 * value stays true.
 */
using UnityEngine;
using AISystem;

/// <summary>
/// Monster.
/// 低レベルボス専用
/// </summary>
public class Monster_0025 : LowMonster {
	/// <summary>
	/// Reassigned by Init on every call.
	/// </summary>
	private EnemyAIController m_enemyAiController = null;
	private AISystem.BoolParameter m_isLeftStepParameter = null;
	private EffectController m_barrierEffect = null;
	private AISystem.BoolParameter m_enableBarrierParameter = null;
	private AISystem.BoolParameter m_isCancelBarrierParameter = null;

	enum EAttack {
		Init = -1,
		Normal = 0,
		StepRight,
		StepLeft,
		StepBack,
		ChargeTackle,
		BigJump,
		Max,
	};

	/// <summary>
	/// バリア展開中に受け付けないステータス.
	/// </summary>
	private static readonly Refer.Status[] AbnormalStatusTable =
	{
		Refer.Status.Freeze,
		Refer.Status.DevilFreeze,
		Refer.Status.Shock,
		Refer.Status.DontMove,
		Refer.Status.Sleep,
		Refer.Status.Stun,
		Refer.Status.SpeedDown,
		Refer.Status.Poison,
		Refer.Status.Darkness,
		Refer.Status.Burning,
		Refer.Status.Infect,
		Refer.Status.TimeStop,
		Refer.Status.Stickiness,
		Refer.Status.SuperiorSleep,
		Refer.Status.SuperiorBurning,
	};

	/// <summary>
	/// ステップの長さ.
	/// </summary>
	private static readonly float StepLength = 3.0f;

	/// <summary>
	/// エフェクトのスケール値.
	/// </summary>
	protected virtual float EffectScale {
		// At 1.0 both barrier effects keep their own scale; an override returning any other value
		// rescales them and their particle start size.
		get {
			return 1.0f;
		}
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	void Init()
	{
		// EnemyAIController
		m_enemyAiController = controller as EnemyAIController;
		// Each missing link returns early and leaves the parameters as they were; Update calls
		// Init every frame, so the lookups repeat both before and after every link exists.
		if (m_enemyAiController == null) {
			return;
		}

		// AIRuntimeController.
		if (m_enemyAiController.aiRuntimeController == null) {
			return;
		}
		
		// AIController.
		AIController aiController = m_enemyAiController.aiRuntimeController.controller;
		if (aiController == null) {
			return;
		}

		// 左回避するか.
		this.m_isLeftStepParameter = (AISystem.BoolParameter)aiController.GetParameter("IsLeftStep");

		// バリアが展開できるか.
		this.m_enableBarrierParameter = (AISystem.BoolParameter)aiController.GetParameter("IsEnabledBarrier");

		// バリアが壊されたか.
		this.m_isCancelBarrierParameter = (AISystem.BoolParameter)aiController.GetParameter("IsCancelBarrier");

	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start() {
		base.Start ();

		Init ();
		
		// 初期モーション.
		this.Idle();
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	protected override void OnDestroy()
	{
		this.StopEffect(m_barrierEffect);

		base.OnDestroy();
	}

	/// <summary>
	/// Update this  instance.
	/// </summary>
	protected override void Update()
	{
		// Parameters are refreshed before base.Update runs.
		Init();
		base.Update();
	}

	/// <summary>
	/// Late this  Update.
	/// </summary>
	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (m_barrierEffect != null) {
			// Reset after base.LateUpdate every frame, so the barrier keeps a fixed world
			// orientation however the monster turns.
			m_barrierEffect.myTransform.rotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Plaies the motion run.
	/// </summary>
	public override void PlayMotionRun() {
		this.PlayMotionWalk();
	}

	//============================================================================================


	/// <summary>
	/// 回避する方向を選ぶ.
	/// 左ならtrue、右ならfalse.
	/// </summary>
	void OnSelectSideStep()
	{
		// 死亡時は、このパターン開始しない.
		if (this.IsDead()) {
			// Each early return leaves IsLeftStep at its previous value.
			return;
		}
		
		// ターゲットがいない時は、このパターン開始しない.
		if (this.TargetObject == null) {
			return;
		}
		
		// 左回避か右回避の判定をする.
		if (m_isLeftStepParameter == null) {
			return;
		}

		// モンスターからターゲットへのベクトル計算
		Vector3 monsterToTargetVec = this.TargetObject.myTransform.localPosition - this.myTransform.localPosition;
		float monsterToTargetDist = monsterToTargetVec.magnitude;
		// The distance is taken before normalizing; it is the radius of the test points and the
		// divisor of the probe ratio.
		monsterToTargetVec = monsterToTargetVec.normalized;

		// 正面とターゲット方向の内積
		float angle = Vector3.Dot(this.myTransform.forward, monsterToTargetVec);

		Vector3 axis = Vector3.up;	// 回転計算の為に軸を用意しておく.
		// 内積が±1に近くなければ、外積で軸を求める.
		if(-0.98f < angle && angle < 0.98f) {
			// The sign of the cross product's y tells the target's side. Example: forward (0,0,1)
			// and direction (1,0,0) give (0,1,0), so leftSide is true; a target nearly straight
			// ahead or behind keeps axis up and also gives true.
			axis = Vector3.Cross(this.myTransform.forward, monsterToTargetVec);
		}
		bool leftSide = (axis.y >= 0.0f);

		// 回避先が塞がれている時は、反対側へ回避する.
		Vector3 disU		= -monsterToTargetVec;
		// Example: StepLength 3 at distance 6 gives 0.5, so each probe covers half the way to its
		// test point.
		float disValue		= StepLength / monsterToTargetDist;		// 距離の比率
		// The +90° rotation about axis is the default side. If its capsule probe is blocked and
		// the -90° one is clear, the side flips; if both are blocked, half-length ray probes
		// decide the same way, and otherwise the default stays.
		if (CheckStageCharaHit(ref axis, ref disU, monsterToTargetDist, 90.0f, disValue, true)) {
			// 反対側が塞がれていなければ、反対側へ回避する.
			if (!CheckStageCharaHit(ref axis, ref disU, monsterToTargetDist, -90.0f, disValue, true)) {
				leftSide = !leftSide;
			}
			// その場での回避バグ防止設定.
			else if(CheckStageCharaHit(ref axis, ref disU, monsterToTargetDist, 90.0f, disValue * 0.5f, false)) {
				if (!CheckStageCharaHit(ref axis, ref disU, monsterToTargetDist, -90.0f, disValue * 0.5f, false)) {
					leftSide = !leftSide;
				}
			}
		}

		// 左回避させるフラグを立たせる.
		this.m_isLeftStepParameter.Value = leftSide;
	}

	/// <summary>
	/// ものにぶつかるか
	/// </summary>
	/// <returns>壁発見ならtrue、異常なければfalse.</returns>
	private bool CheckStageCharaHit(ref Vector3 axis, ref Vector3 targetToOwner, float distance, float angle, float rayRate, bool isCapsele) {
		// 自分の持っている半径を取得.
		float radius = GetRadius();
		// 自分の位置計算
		Vector3 top = this.myTransform.localPosition;
		top.y += radius;
		// 左右どちらかを回避するために、回転させた方向を計算
		Vector3 wall = Quaternion.AngleAxis(angle, axis) * targetToOwner;
		// ターゲットから指定角度方向へdistanceを加算
		Vector3 topTarget = this.TargetObject.myTransform.localPosition;
		topTarget.y += radius;
		// The test point lies at distance from the target in the rotated direction, on the circle
		// around the target through the monster, turned by angle.
		topTarget += wall * distance;
		// 自分位置から目標点へのベクトルをrayRate倍した位置を求める.
		wall = (topTarget - top);
		// This is the monster-to-point segment scaled by rayRate. Example: distance 6 and angle 90
		// give a segment of about 8.49, so a rate of 0.5 probes about 4.24.
		topTarget = top + wall.normalized * wall.magnitude * rayRate;
		// 岩石判定.
		LayerMask mask = 1 << LayerMask.NameToLayer("StageCharaHit")
					   | 1 << LayerMask.NameToLayer("BreakableStageObject")
					   | 1 << LayerMask.NameToLayer("StageObject");

		// Capsule probes sweep the monster's radius; ray probes test only a line, starting at the
		// raised point with direction and length measured from the unraised position.
		if (isCapsele) {
			// 壁判定（カプセル判定,ステージチェック）
			return Physics.CheckCapsule(top, topTarget, radius, mask.value);
		}
		else {
			// 壁判定（線分判定）
			wall = topTarget - this.myTransform.localPosition;
			return Physics.Raycast(top, wall.normalized, wall.magnitude, mask.value);
		}
	}

	//////////////////////////////////状態異常///////////////////////////////////

	public override void Status(StatusData status) {
		// A dead monster takes no new statuses; otherwise the barrier check runs after the status
		// is applied.
		if (this.IsDead()) {
			return;
		}
		//  状態異常.
		base.Status (status);
		
		// バリア展開可能チェック.
		CheckStatus ();
	}

	/// <summary>
	/// Removes the status.
	/// </summary>
	/// <param name="status">Status.</param>
	public override void RemoveStatus(CharacterStatus status)
	{
		if (this.IsDead()) {
			return;
		}
		base.RemoveStatus(status);

		// バリア展開可能チェック.
		CheckStatus ();
	}

	/// <summary>
	/// Handles the coop event.
	/// </summary>
	/// <returns>The coop event.</returns>
	public override bool HandleCoopEvent(Coop_Model_Base model) {
		// A dead monster reports the packet as handled without passing it on.
		if (this.IsDead()) {
			return true;
		}
		bool result = base.HandleCoopEvent (model);

		// バリア展開可能チェック.
		CheckStatus ();

		return result;
	}

	/// <summary>
	/// Checks the status.
	/// </summary>
	private void CheckStatus()
	{
		// バリア展開できるか.
		bool enableBarrier = true;
		// Any single status in the table is enough to forbid the barrier.
		foreach (var status in AbnormalStatusTable) {
			if (IsStatusActive(status)) {
				enableBarrier = false;
				break;
			}
		}

		if (enableBarrier) {
			if (m_enableBarrierParameter != null) {
				this.m_enableBarrierParameter.Value = true;
			}

			// ターゲットいなくて展開できるなら待機モーションする.
			if (TargetObject == null) {
				Idle ();
			}
		} 
		else {
			// Only when the barrier had been allowed and a bind status is now active does the
			// monster become targetable and IsCancelBarrier get set; every disallowed case still
			// destroys the barrier and clears IsEnabledBarrier.
			if (m_enableBarrierParameter != null && m_enableBarrierParameter.Value && IsBindStatus()) {
				OnTargetable (true);	// ターゲット可能にする

				// バリアが壊されたとさせておく.
				if (m_isCancelBarrierParameter != null) {
					m_isCancelBarrierParameter.Value = true;
				}
			}

			// バリアを破棄.
			OnDestroyBarrierEffect ();

			// バリア展開はできないと設定しておく.
			if (this.m_enableBarrierParameter != null) {
				 this.m_enableBarrierParameter.Value = false;
			}
		}
	}

	/// <summary>
	/// Damage the specified damage.
	/// </summary>
	/// <param name="damage">Damage.</param>
	public override int Damage(DamageData damage) {
		if (this.IsDead()) {
			return 0;
		}
		// バリアしてない場合は、防御しない処理.
		if (m_barrierEffect == null) {
			return base.Damage (damage);
		}

		// クリティカル時は、バリアを解除.
		if (damage.IsCritical && Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification) {
			// A critical hit under the new hit specification breaks the barrier and then lands in
			// full, while any other hit plays the guard sound and is zeroed. Example: a 500-damage
			// critical stays 500, and a 500-damage normal hit becomes 0.
			OnDestroyBarrierEffect ();
		}

		// 防御した判定.
		else {
			// SE.
			Singleton<SoundManager>.I.Play(SoundManager.SE.guard, false);
			
			// 通常攻撃軽減.
			damage.IsGuard = true;
			damage.DamageValue = 0;
			damage.ElementDamageValue = 0;
		}

		return base.Damage (damage);
	}

	/// <summary>
	/// バリア展開処理.
	/// </summary>
	private void OnBarrier()
	{
		// まだ登場処理してなくてパラメータ持ってなかったら、この処理はパスする.
		if (this.m_enableBarrierParameter == null || this.m_isCancelBarrierParameter == null) {
			// Skipped until Init has found both parameters.
			return;
		}

		// バリア展開中、展開不可、破棄済みの時は、処理なし.
		if (this.m_barrierEffect != null || !this.m_enableBarrierParameter.Value || this.m_isCancelBarrierParameter.Value) {
			// One barrier at a time, and none while it is disallowed or once it has been broken.
			return;
		}

		// バリア
		OnPlayBarrierEffect ();
	}
	
	/// <summary>
	/// バリア発生
	/// </summary>
	protected virtual void OnPlayBarrierEffect()
	{
		PlayBarrierEffect ();
	}

	/// <summary>
	/// バリア削除.
	/// </summary>
	protected virtual void OnDestroyBarrierEffect()
	{
		DestroyBarrier ();
	}

	/// <summary>
	/// バリア実体ハンドル.
	/// </summary>
	protected void PlayBarrierEffect()
	{
		// バリア
		StopBarrierEffect ();
		m_barrierEffect = PlayEffect (5190, "Root", Vector3.zero);
		if (m_barrierEffect != null && EffectScale != 1.0f) {
			m_barrierEffect.LocalScale = new Vector3 (EffectScale, EffectScale, EffectScale);
			m_barrierEffect.SetParticleStartSize (EffectScale);
		}
	}

	/// <summary>
	/// バリアStop.
	/// </summary>
	protected void StopBarrierEffect()
	{
		if (m_barrierEffect != null) {
			StopEffect(m_barrierEffect);
			// A null field is what Damage, OnBarrier, LateUpdate and DestroyBarrier read as no
			// barrier.
			m_barrierEffect = null;		// NULL入れて、ちゃんと止める.
		}
	}

	/// <summary>
	/// バリアを壊す.
	/// </summary>
	protected void DestroyBarrier()
	{
		// バリアが展開中は、バリアを解除する.
		if (this.m_barrierEffect != null) {
			// まずは、バリアをStop.
			StopBarrierEffect();
			
			// BrokenBarrier.
			EffectController effect = PlayEffect(5191, "Root", Vector3.zero);
			// The broken-barrier effect and IsCancelBarrier only follow when a barrier was up;
			// with none, DestroyBarrier does nothing.
			if (effect != null && EffectScale != 1.0f) {
				effect.LocalScale = new Vector3 (EffectScale, EffectScale, EffectScale);
				effect.SetParticleStartSize (EffectScale);
			}
			
			// バリアが壊されたとさせておく.
			if (m_isCancelBarrierParameter != null) {
				m_isCancelBarrierParameter.Value = true;
			}
		}
	}

	/// <summary>
	/// ターゲッティングされるか否か.
	/// </summary>
	private void OnTargetable(bool isEnabled) {
		IsTargetable = isEnabled;						// ターゲット
	}

	/// <summary>
	/// 技終了後
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd (skill);
		// Hits are turned on again after every skill ends.
		this.SetHitMode(true);
	}

	//============================================================================================

	/// <summary>
	/// Monsterを移動指定する.
	/// </summary>
	/// <param name="time">enables you to indicate the skill operating time..</param>
	public void MoveToTargetOnAction(float time) 
	{
		this.SetMoveToTargetTimeAction (time); 
	}
}
