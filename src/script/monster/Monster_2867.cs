using UnityEngine;
using System.Collections.Generic;

//=============================================================================
//　エネミー定義（No.2867 / デルデイラオフセットコアRight）
//=============================================================================
public class Monster_2867 : BossMonster
{
	#region Field declaration

	//=================================================================
	//!	const/static.
	//=================================================================

	// PopEnemyParamのキー.
	private enum ePopEnemyParamKey
	{
		Hand = 0,	// 手
	}

	//=================================================================
	//!	メンバ変数.
	//=================================================================

	// 必要なメソッド名のリスト.
	private string[] execActionObjectName = new string[] {
		"InitRotate",						// 回転設定初期化
		"SetupRotateSpeed",					// 回転速度調整
		"SetTargetable",					// ボスのターゲットの有無
		"SetHitMode",						// 被ダメージ判定の有無
		"PopEnemyParamSetThinkingOrdering"	// PopしてるエネミーにAI思考を行わせる
	};

	/// <summary>
	/// Start captures the local rotation, and InitRotate restores it.
	/// </summary>
	private Quaternion defaultRotate = Quaternion.identity;

	#endregion

	/// <summary>
	/// Start
	/// </summary>
	protected override void Start()
	{
		base.Start();

		this.defaultRotate = this.myTransform.localRotation;
	}

	/// <summary>
	/// Update.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// リストのクリア.
		ClearHateMap();

		// 正しいエネミー（空)が存在しているかどうか.
		CheckCorrectEnemy();
	}

	public override void Death()
	{
		// 敵幽霊エフェクトを消す.
		StopEffect( Monster.Effect.DarkKingHidingEffect );

		base.Death();
	}

	/// <summary>
	/// 正しい敵が存在してるかのチェック
	/// </summary>
	private void CheckCorrectEnemy()
	{
		// Popしたエネミーを取得.
		List<Character> enmies = GetPopEnemyParamPopedEnemy( (int)ePopEnemyParamKey.Hand );

		// A null list sends no message at all.
		if( enmies == null )
		{
			return;
		}

		// 存在確認.
		for( int i = 0; i < enmies.Count; i++ )
		{
			// One Monster_2869 among the popped enemies is enough. An empty list, or one with no
			// match, sends "OnDown", and this repeats every frame while no hand exists.
			if( this.IsRightHand( enmies[i] ) )
			{
				return;
			}
		}

		// モンスターがいないのでAIに通知.
		this.OnMessageTrriger( "OnDown" );
	}

	/// <summary>
	/// 対象の手かどうかの判定.
	/// </summary>
	/// <param name="enemy"></param>
	/// <returns></returns>
	protected virtual bool IsRightHand( Character enemy )
	{
		return ( enemy as Monster_2869 ) != null;
	}

	/// <summary>
	/// ダメージが通る.
	/// </summary>
	/// <param name="hitObj"></param>
	/// <param name="ac"></param>
	/// <returns></returns>
	protected override bool IsDamageableState( GameObject hitObj, AttackCollision ac )
	{
		// While not targetable, this core takes no damage whatever the base decides.
		if( this.IsTargetable == false )
		{
			return false;
		}

		return base.IsDamageableState( hitObj, ac );
	}
	
	/// <summary>
	/// ターゲット出来るかどうかのフラグを設定する(true:ターゲット出来る状態 / false:ターゲット出来ない状態)
	/// </summary>
	/// <param name="enable"></param>
	public override void SetTargetable( bool enable )
	{
		// オーバーライド.
		base.SetTargetable( enable );

		// The barrier effect is shown exactly while the core cannot be targeted.
		if( enable )
		{
			StopEffect( Effect.TwStarBarrier );
		}
		else
		{
			PlayEffect( Effect.TwStarBarrier, string.Empty, Vector3.zero );
		}
	}

	//------------------------
	// ExceclBinに登録されているメソッド群.
	// onAnimationStart, onActionSkill, onTimeMonsterAttack の順番での実行.
	//------------------------

	/// <summary>
	/// 回転設定初期化
	/// </summary>
	private void InitRotate()
	{
		this.TargetRotate = this.defaultRotate;
	}

	/// <summary>
	/// 回転調整
	/// </summary>
	/// <param name="speed"></param>
	public override void SetupRotateSpeed( float speed )
	{
		// Zero or a negative value restores the default speed.
		if( 0f < speed )
		{
			this.RotateSpeed = speed;
		}
		else
		{
			this.RotateSpeed = this.GetDefaultRotateSpeed();
		}
	}

	/// <summary>
	/// 常に実行する必要のあるメソッドを登録する.
	/// </summary>
	/// <returns></returns>
	public override string[] ForceExecActionObjectName()
	{
		// These strings must match method names on this class, because they are invoked by name.
		return this.execActionObjectName;
	}

	/// <summary>
	/// エネミーの発見時のマーク処理.
	/// </summary>
	public override void ShowExplamationMark()
	{
	}

	/// <summary>
	/// 歩きモーション再生.
	/// </summary>
	public override void PlayMotionWalk()
	{
		PlayMotionIdle();
	}
	
	/// <summary>
	/// 走りモーション再生.
	/// </summary>
	public override void PlayMotionRun()
	{
		PlayMotionIdle();
	}
}
