/*
 * Player step-in state. Start applies an optional facing, stops movement, aims at the target or
 * straight ahead and plays the step-in motion. Update sets the move speed to 8 once more than 8/60
 * s have passed. After 22/60 s it checks buffered input on every update: a special attack, then a
 * normal attack, otherwise it resets the normal attack index and idles; non-user controllers just
 * idle. Elapsed time advances by the TimeManager's DeltaTime3D after these checks.
 */
using UnityEngine;

/// <summary>

/// プレイヤーステート：

/// ステップイン

/// </summary>
public class PlayerStateStepIn : CharacterState
{
	private float       stepInTime;
	private bool        isInit;
	/// <summary>
	/// Null means the current facing is kept.
	/// </summary>
	private Vector3? forward = null;

	/// <summary>

	/// コンストラクタ

	/// </summary>

	public PlayerStateStepIn( Character p ) : base( p )
	{
	}
	
	/// <summary>

	/// ステータスＩＤ取得

	/// </summary>

	public override int GetID()
	{
		return (int)Character.StateID.StepIn;
	}

	/// <summary>

	/// 移動方向

	/// </summary>

	public Vector3 Forward{ set{ forward = value; } }

	/// <summary>

	/// 開始

	/// </summary>

	public override void Start()
	{
		base.Start();

		if (forward.HasValue)
		{
			owner.myTransform.forward = forward.Value;
		}

		owner.MoveState = Character.MoveStateType.Stop;
		owner.MoveSpeed = 0;

		if (owner.TargetObject != null)
		{
			// The direction keeps any height difference. MoveDirection is normalized, while
			// TargetRotate uses the raw vector.
			Vector3 dirVector = owner.TargetObject.myTransform.position - owner.myTransform.position;
			owner.TargetRotate  = Util.LookRotation( dirVector );
			owner.MoveDirection = dirVector.normalized;
		}
		else
		{
			owner.MoveDirection = owner.myTransform.forward;
		}

		owner.PlayMotionStepIn();

	}

	/// <summary>

	/// 更新

	/// </summary>

	public override IState Update()
	{
		base.Update();

		if( isInit == false ){
			// 8/60 is about 0.133 s. Time is added after the check, so the first update always
			// sees 0.
			if( stepInTime > 8.0f / 60.0f ){
				// ぴったりだと遅いので1F前くらいから動き始める感じに
				owner.MoveSpeed = 8.0f;
				isInit = true;
			}
		}
		else{
			// 22/60 is about 0.367 s. This branch is entered only after speed was set, and it
			// repeats on each update until the state changes.
			if( stepInTime > 22.0f / 60.0f ) {
				// 先行入力チェック
				if(owner.controller.IsUser()){
					UserController uc = owner.controller as UserController;
					if(uc != null){
						// 攻撃ボタン入力があったか
						Refer.SpecialActionType specialAttackType = uc.NextSpecialAttackType;
						// The strict bounds exclude AA and Counter themselves from invoking a
						// special attack.
						if(specialAttackType > Refer.SpecialActionType.AA && 
						specialAttackType < Refer.SpecialActionType.Counter){
							int specialAttackSkillId = owner.GetSpecialAttackSkillIdFromType(specialAttackType);
							uc.InvokeSpecialAttack(specialAttackSkillId, false);
						}
						else if(uc.IsInvokeNextNormalAttack){
							uc.InvokeNormalAttack();
						}
						else{
							// With no buffered attack, the combo index is reset before returning
							// to idle.
							uc.NormalAttackIndex = 0;
							owner.Idle( false );	
						}
					}
				}
				else{
					owner.Idle( false );
				}
			}
		}
		stepInTime += Singleton<TimeManager>.I.DeltaTime3D;
		return this;
	}

	/// <summary>

	/// 終了

	/// </summary>

	/// <param name="next_state"></param>

	public override void OnExit( IState next_state )
	{
		base.OnExit( next_state );
	}
}
