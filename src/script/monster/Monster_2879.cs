/*
 * Implements a low monster that its AI can switch between two targeting modes. One targets nearby
 * friendly units with a doubled sensor radius; the other targets enemies by maximum hate with the
 * original radius. It remembers the last enemy target to fall back on. Once the AI runtime
 * controller appears, Update turns on hits and rendering and leaves idle.
 */
using UnityEngine;

//=============================================================================
//　エネミー定義(No.7122 足場重視や)
//=============================================================================
public class Monster_2879 : LowMonster
{
	private	float	sensorRadiusOrg;
	private	float	sensorRadius;
	private AIRuntimeController aiRuntimeController;
	private StageObject enemyTarget;

	//! Awake
	protected override void Awake()
	{
		base.Awake ();
	}

	//! 開始関数.
	protected override void Start()
	{
		// GetSensorRadius is overridden to return the field, so the base version is called to
		// capture the original radius.
		sensorRadiusOrg = sensorRadius = base.GetSensorRadius();
		base.Start( );

		EnemyAIController ai = controller as EnemyAIController;
		if(null != ai )
		{
			aiRuntimeController = ai.aiRuntimeController;
		}
	}

	//! 毎フレーム更新.
	protected override void Update()
	{
		base.Update();

		if( null == aiRuntimeController )
		{
			EnemyAIController ai = controller as EnemyAIController;
			if(null != ai )
			{
				aiRuntimeController = ai.aiRuntimeController;
				if( null != aiRuntimeController )
				{
					// This activation runs only once, in the first frame that finds the AI runtime
					// controller; if the controller is found in Start, it does not run.
					SetHitMode( true );
					SetShowRender( true );
					Idle( false );
				}
			}
		}
	}

	//! 走りモーション再生.
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	//! センサー半径の取得.
	//! \return	センサー半径.
	public override float GetSensorRadius()
	{
		return sensorRadius;
	}

	//! 次にターゲットにする敵から友好な敵
	//! AIからコールする
	public void ChangeFriendTarget()
	{
		// 前のターゲットが有効なターゲットならそれをターゲットに
		if( CheckEnemyTarget( TargetObject ) )
		{
			enemyTarget = TargetObject;
		}

		// 友好な敵をターゲット
		SetTargetObject( null );
		// Example: an original radius of 4 becomes 8 while targeting friends.
		sensorRadius = sensorRadiusOrg * 2.0f;
		SetupSensorArea( );
		controller.targetMode = ControllerBase.TargetMode.NearFriend;
		controller.Thinking ();
	}


	//! 次にターゲットにする敵に変更
	//! AIからコールする
	public void ChangeEnemyTarget()
	{
		SetTargetObject( null );
		sensorRadius = sensorRadiusOrg;
		SetupSensorArea( );
		controller.targetMode = ControllerBase.TargetMode.MaxHate;

		// 今のターゲットが敵なら現在のターゲットを使う
		if( CheckEnemyTarget( TargetObject ) )
		{
			// Keeps the current target only if it belongs to another team; the previous enemy is
			// used next, and otherwise the AI thinks again.
			return;
		}

		// 前のターゲットが敵（もしターゲットが見つからなかったら、強制的に敵をターゲットに使う）
		if( CheckEnemyTarget( enemyTarget ) )
		{
			SetTargetObject( enemyTarget );
			return;
		}

		controller.Thinking ();
	}

	//! 指定したターゲットが敵かどうか判定
	public bool CheckEnemyTarget( StageObject target )
	{
		if( null == target )
		{
			return false;
		}
		// A target counts as an enemy exactly when its TeamID differs from this monster's.
		return target.TeamID != TeamID;
	}
}
