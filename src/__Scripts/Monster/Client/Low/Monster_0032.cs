/*
 * Drives this monster's counter behaviour through three AI parameters that it caches and resets
 * once the AI runtime is available. While the "ready to counter" flag is on, action-skill hits are
 * nullified and an AI message allows the beam attack. While the "countering" flag is on, every hit
 * is made perfect and knockback is blocked. The countering flag is cleared when enemy skill 1
 * ends. EvaluateDamageData records where the attacker stood; Escape moves up to 8 units away from
 * the target, or from that point when there is no target.
 */
using UnityEngine;
using AISystem;

public class Monster_0032 : LowMonster
{
	/// <summary>
	/// Written into the AI's counter-distance parameter whenever the parameters are fetched.
	/// </summary>
	private const float DefaultDistanceDamageGuard = 5f; // カウンター判定用のデフォルト距離
	private const string AIParamKeyIsStateReadyCounter = "IsStateReadyCounter"; // AIパラメータの定義キー: カウンター発動準備中
	private const string AIParamKeyIsStateCounter = "IsStateCounter"; // AIパラメータの定義キー: カウンター中
	private const string AIParamKeyDistCanCounter = "DistCanCounter"; // AIパラメータの定義キー: カウンターの有効距離
	/// <summary>
	/// Message sent to the AI when a skill hit is absorbed during counter preparation.
	/// </summary>
	private const string AIMessageEnableShotBeam = "EnableShotBeamTrig"; // AIメッセージの定義キー: カウンター時のビーム攻撃

	// カウンターに関連するステータス: begin
	private Vector3 m_LastDamagePosition = Vector3.zero;
	// カウンターに関連するステータス: end

	// AI制御に関連するパラメータ
	private AIRuntimeController m_AIRuntimeController	= null;
	private BoolParameter m_AIParamIsStateReadyCounter	= null;
	private BoolParameter m_AIParamIsStateCounter		= null;
	private FloatParameter m_AIParamDistCanCounter		= null;

	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void Start ()
	{
		base.Start ();
		FetchAIParam();
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update ()
	{
		base.Update ();

		// Once the runtime controller is found this stops retrying, even if some parameters were
		// missing; those stay null and their checks return false.
		if ( m_AIRuntimeController == null )
		{
			FetchAIParam();
		}
	}
	
	// ダメージ.
	public override int Damage(DamageData damage)
	{   
		// Preparation is checked first; if both flags are on, only the guard branch runs and the
		// hit is not made perfect.
		if ( IsValidAIParamIsStateReadyCounter() && m_AIParamIsStateReadyCounter.Value )
		{
			// The message goes to the AI only when the hit was an action skill and its damage was
			// zeroed.
			bool isScceed = EvaluateSkillGuardData(ref damage);
			if (isScceed)
			{ // カウンター準備中なので、ビーム攻撃へ移行できるようにメッセージ送信
				OnMessageTrriger(AIMessageEnableShotBeam);
			}
		}
		else if ( IsValidAIParamIsStateCounter() && m_AIParamIsStateCounter.Value )
		{ // カウンター中は強制的にクリティカルヒット扱い
			// The hit is marked perfect before base.Damage applies it.
			damage.SetPerfect(this);
		}

		return base.Damage(damage);
	}

	/// <summary>
	/// AIパラメータの取得.
	/// </summary>
	private void FetchAIParam()
	{
		// Each parameter it finds is reset (false, false, 5), so a new fetch also resets any
		// counter flags the AI had set.
		EnemyAIController enemyer = controller as EnemyAIController;
		if ( enemyer == null )
		{
			return;
		}

		m_AIRuntimeController = enemyer.aiRuntimeController;
		if ( m_AIRuntimeController == null )
		{
			return;
		}

		// カウンター準備AI/カウンター中AI判定用
		m_AIParamIsStateReadyCounter = m_AIRuntimeController.controller.GetParameter(AIParamKeyIsStateReadyCounter) as BoolParameter;
		if ( m_AIParamIsStateReadyCounter != null )
		{
			m_AIParamIsStateReadyCounter.Value = false;
		}

		m_AIParamIsStateCounter = m_AIRuntimeController.controller.GetParameter(AIParamKeyIsStateCounter) as BoolParameter;
		if ( m_AIParamIsStateCounter != null )
		{
			m_AIParamIsStateCounter.Value = false;
		}

		// カウンター有効距離
		m_AIParamDistCanCounter = m_AIRuntimeController.controller.GetParameter(AIParamKeyDistCanCounter) as FloatParameter;
		if ( m_AIParamDistCanCounter != null )
		{
			m_AIParamDistCanCounter.Value = DefaultDistanceDamageGuard;
		}
	}
	
	/// <summary>
	/// 逃げる処理を開始します。
	/// </summary>
	protected virtual CharacterStateMoveToTargetPaths Escape()
	{
		// Reuses an existing path-move state instead of starting a second escape.
		if ( StateContext.CurrentState is CharacterStateMoveToTargetPaths ) {
			return StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		}
		
		CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths( this );
		Vector3 escapePos = Vector3.zero;
		float magnitude = 0;

		// ターゲットがいなければ、最後に攻撃もとから距離をとる
		if ( null == TargetObject ) {
			// The escape distance is capped at 8: an attacker 12 units away gives a point 8 units
			// in the opposite direction, and one 3 units away gives 3 units.
			magnitude = Vector3.Distance( m_LastDamagePosition, myTransform.position );
			if (magnitude > 8f) {
				magnitude = 8f;
			}
			// Moves along the reversed direction to the attacker; if the two positions match, the
			// normalized vector is zero and the monster stays put.
			escapePos = myTransform.position - (m_LastDamagePosition - myTransform.position).normalized * magnitude;
		} else {
			magnitude = Vector3.Distance( TargetObject.myTransform.position, myTransform.position );
			if (magnitude > 8f) {
				magnitude = 8f;
			}

			escapePos = myTransform.position - (TargetObject.myTransform.position - myTransform.position).normalized * magnitude;
		}
		
		Vector3 vec = escapePos - myTransform.position;
		Ray r = new Ray(myTransform.position, vec);
		RaycastHit hit = new RaycastHit();
		// A collider on the way shortens the escape to the hit point, so the path doesn't go
		// through walls.
		if ( Physics.Raycast( r, out hit, vec.magnitude ) ) {
			escapePos = hit.point;
		}
		state.paths.Add(escapePos);
		

		// On arrival the monster goes back to idle.
		state.onComplete = () => { Idle( false ); };
		StateContext.SetState( state, true );
		return state;
	}

	/// <summary>
	/// ダメージデータの評価値を計算して返します.
	/// </summary>
	protected override int EvaluateDamageData(DamageData damage)
	{
		// Stores the attacker's position for Escape to use when there is no target.
		m_LastDamagePosition = damage.AttackerPosition;
		return base.EvaluateDamageData(damage);
	}
	
	//移動アニメーション（歩行）
	public override void PlayMotionRun()
	{
		// Uses the walk motion when run clip 8 is missing from the animation.
		string clipName = GetMotionName( 8 );
		if ( animation.GetClip( clipName ) == null ) {
			base.PlayMotionWalk();
		} else {
			base.PlayMotionRun();
		}
	}
	/// <summary>
	/// ダメージ(倒れ挙動)アニメーションの再生.
	/// </summary>
	public override void PlayMotionDownStart()
	{
		currentAnimationName = GetMotionName( 3 );
		Motion.CrossFade( animation, currentAnimationName, -1 );
	}

	/// <summary>
	/// ノックバックする状態であるかを判定します.
	/// NOTE: カウンター中かチェック.
	/// </summary>
	protected override bool CanKnockBack()
	{
		if ( IsDuringCounter() )
		{
			return false;
		}

		return base.CanKnockBack();
	}

	/// <summary>
	/// ガード判定を行う被ダメージデータのチェック.
	/// NOTE: カウンター準備中の場合、スキルダメージのみガードできる.
	/// </summary>
	private bool EvaluateSkillGuardData(ref DamageData damage)
	{
		// Only action-skill damage is absorbed; the guard flag is set and both damage values are
		// zeroed on the passed data.
		if ( InGameUtility.IsActionSkill( damage.SkillId ) == false )
		{ // なにもしない: スキルダメージ以外は対象外
			return false;
		}

		damage.IsGuard = true;
		damage.DamageValue = 0;
		damage.ElementDamageValue = 0;

		return true;
	}

	/// <summary>
	/// カウンター準備中のAIパラメータが有効かチェック.
	/// </summary>
	private bool IsValidAIParamIsStateReadyCounter()
	{
		return (m_AIParamIsStateReadyCounter != null);
	}

	/// <summary>
	/// カウンター中のAIパラメータが有効かチェック.
	/// </summary>
	private bool IsValidAIParamIsStateCounter()
	{
		return (m_AIParamIsStateCounter != null);
	}

	/// <summary>
	/// カウンター有効距離のAIパラメーターが有効かチェック.
	/// </summary>
	private bool IsValidAIParamDistCanCounter()
	{
		return (m_AIParamDistCanCounter != null);
	}

	/// <summary>
	/// カウンター中か.
	/// </summary>
	private bool IsDuringCounter()
	{ // NOTE: カウンター準備中はカウンター判定しない.
		// Only the countering flag counts; the preparation flag doesn't block knockback.
		return IsValidAIParamIsStateCounter() && m_AIParamIsStateCounter.Value;
	}

	public override void OnActionEnd (ActionSkillTable.Data skill)
	{
		base.OnActionEnd (skill);
		// Ending enemy skill 1 clears the countering flag, which allows knockback again and stops
		// forced perfect hits.
		if (skill != null && skill.skillId == GetEnemySkillId (1) && IsValidAIParamIsStateCounter ()) {
			m_AIParamIsStateCounter.Value = false;
		}
	}
}
