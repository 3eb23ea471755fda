/*
 * Keeps at most one following bullet for this monster and reports its presence through the AI's
 * "HasFollowBullet" flag. CreateFollowBullet fires the bullet on a message from the AI, holds it
 * only if it is a notifying satellite, and removes it again when it destroys itself. Each hit that
 * isn't slip damage bursts the bullet when it reports being ready. Escape, which moves up to 8
 * units away from the target or the last attacker, works as in the monster with the same method.
 */
using System.Collections.Generic;
using UnityEngine;
using AISystem;

// 攻撃を受けるとスキル生成を促すビット処理を展開する VH
public class Monster_0037 : LowMonster
{
	private const string AIParamKeyHasFollowBullet = "HasFollowBullet"; // AIパラメータの定義キー: （子ビットを所持しているかのフラグ）

	/// <summary>
	/// Set at runtime by CreateFollowBullet; any new bullet first removes the one held here.
	/// </summary>
	[SerializeField] private NotifyingSatelliteBulletController m_FollowBullet = null;

	// ダメージを受けて逃げる処理に関連するステータス: begin
	private Vector3 m_LastDamagePosition = Vector3.zero;
	// ダメージを受けて逃げる処理に関連するステータス: end

	// AI制御に関連するパラメータ
	private AIRuntimeController m_AIRuntimeController	= null;
	private BoolParameter m_AIParamHasFollowBullet		= null;

	protected override void Start()
	{
		base.Start();
		FetchAIParam();
	}

	protected override void Update()
	{
		base.Update();

		if ( m_AIRuntimeController == null )
		{
			FetchAIParam();
		}
	}

	/// <summary>
	/// 後始末
	/// </summary>
	protected override void OnDestroy ()
	{
		base.OnDestroy();
		// Removes the bullet so it doesn't stay after the monster is destroyed.
		RemoveFollowBullet();
	}
	
	/// <summary>
	/// AIパラメータの取得.
	/// </summary>
	private void FetchAIParam()
	{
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

		// 子ビット所持判定用
		m_AIParamHasFollowBullet = m_AIRuntimeController.controller.GetParameter(AIParamKeyHasFollowBullet) as BoolParameter;
		if ( m_AIParamHasFollowBullet != null )
		{
			// The AI starts by believing no bullet is held.
			m_AIParamHasFollowBullet.Value = false;
		}
	}
	
	/// <summary>
	/// 逃げる処理を開始します。
	/// </summary>
	protected virtual CharacterStateMoveToTargetPaths Escape()
	{
		// Reuses a running path-move state instead of starting another escape.
		if ( StateContext.CurrentState is CharacterStateMoveToTargetPaths ) {
			return StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		}
		
		CharacterStateMoveToTargetPaths state = new CharacterStateMoveToTargetPaths( this );
		Vector3 escapePos = Vector3.zero;
		float magnitude = 0;

		// ターゲットがいなければ、最後に攻撃もとから距離をとる
		if ( null == TargetObject ) {
			magnitude = Vector3.Distance( m_LastDamagePosition, myTransform.position );
			if (magnitude > 8f) {
				magnitude = 8f;
			}
			// The distance is capped at 8 units in the direction away from the last attacker.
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
		// A collider in the way shortens the escape point to the hit point.
		if ( Physics.Raycast( r, out hit, vec.magnitude ) ) {
			escapePos = hit.point;
		}
		state.paths.Add(escapePos);
		

		state.onComplete = () => { Idle( false ); };
		StateContext.SetState( state, true );
		return state;
	}
	
	/// <summary>
	/// ダメージデータの評価値を計算して返します.
	/// </summary>
	protected override int EvaluateDamageData(DamageData damage)
	{
		// Stores the attacker's position for Escape when there is no target.
		m_LastDamagePosition = damage.AttackerPosition;
		// Slip damage never bursts the bullet.
		if ( !damage.IsSlipDamage ) 
			BurstFollowBullet();
		
		return base.EvaluateDamageData(damage);
	}

	//移動アニメーション（歩行）
	public override void PlayMotionRun()
	{
		string clipName = GetMotionName( 8 );
		if ( animation.GetClip( clipName ) == null ) {
			base.PlayMotionWalk();
		} else {
			base.PlayMotionRun();
		}
	}

	/// <summary>
	/// 子ビットの発生.
	/// NOTE: AI制御からビットスキルの発動メッセージを受けて、発生する.
	/// </summary>
	private void CreateFollowBullet( object[] args )
	{
		// The arguments must be a boxed int, an int and a Vector3 in that order; unboxing any
		// other type throws InvalidCastException.
		int skillNo = (int)args[0];
		int chargeTime = (int)args[1];
		Vector3 offset = (Vector3)args[2];

		// Removes the current bullet first, so at most one is held.
		RemoveFollowBullet();
		BulletController bullet = Shoot(skillNo, chargeTime);
		NotifyingSatelliteBulletController followBullet = bullet as NotifyingSatelliteBulletController;
		// A bullet of any other type is not kept, and the AI flag stays false.
		if ( followBullet != null )
		{
			followBullet.MaxDistance = 0f;
			followBullet.MinDistance = 0f;
			followBullet.Offset = offset;
			m_FollowBullet = followBullet;
			// If the bullet destroys itself, this handler clears the field and the AI flag.
			m_FollowBullet.OnDestroyEvent += RemoveFollowBullet;
			ToggleAIParamHasFollowBullet(true);
		}
	}

	/// <summary>
	/// 子ビットの削除.
	/// </summary>
	private void RemoveFollowBullet()
	{
		if ( IsValidFollowBullet() )
		{
			// Unsubscribes first so the handler isn't left attached to the old bullet.
			m_FollowBullet.OnDestroyEvent -= RemoveFollowBullet;
		}

		// HasFollowBullet also needs the AI flag; without the AI parameter, the bullet is only
		// unsubscribed here and stays referenced.
		if ( HasFollowBullet() )
		{ // 子ビットを持っているか: 所持中の時
			bullets.Remove(m_FollowBullet.gameObject);
			Destroy(m_FollowBullet.gameObject);
			m_FollowBullet = null;
		}
		// The AI flag is cleared on every call, whatever state the bullet is in.
		ToggleAIParamHasFollowBullet(false);
	}
	
	/// <summary>
	/// 子ビットのバースト
	/// </summary>
	private void BurstFollowBullet()
	{
		if ( HasFollowBullet() && m_FollowBullet.IsBurst() )
		{
			// Bursts only when the bullet reports that it can, passing the bullet's own collider.
			m_FollowBullet.Burst(m_FollowBullet.collider);
		}
	}

	/// <summary>
	/// 子ビット所持中のAIパラメータが有効かチェック.
	/// </summary>
	private bool IsValidAIParamHasFollowBullet()
	{
		return (m_AIParamHasFollowBullet != null);
	}

	/// <summary>
	/// 子ビットが有効かチェック.
	/// </summary>
	private bool IsValidFollowBullet()
	{
		return (m_FollowBullet != null);
	}

	/// <summary>
	/// 子ビットを所持しているかチェック.
	/// </summary>
	private bool HasFollowBullet()
	{
		// All three must hold: the parameter exists, the AI flag is true and a bullet is
		// referenced.
		return IsValidAIParamHasFollowBullet() && m_AIParamHasFollowBullet.Value && IsValidFollowBullet();
	}

	/// <summary>
	/// 子ビット所持中AIパラメータのトグル.
	/// </summary>
	private void ToggleAIParamHasFollowBullet(bool isPossess)
	{
		if ( IsValidAIParamHasFollowBullet() )
		{
			m_AIParamHasFollowBullet.Value = isPossess;
		}
	}
}
