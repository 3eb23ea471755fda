/*
 * Runs a timed tackle cooldown and an angry-period attack speedup on top of MiddleMonster. Start
 * caches the AI graph's IsTackled and IsTackle flags. If the AI controller is not ready by then,
 * Update fetches them on the first frame it is. Update then times IsTackled and returns the
 * monster to Idle when the time runs out, while OnActionEnd clears both flags if an attack ends
 * mid-countdown. OnStartAngry and OnCoolDownAngry bracket the angry period, during which
 * IsSpeedUpEnableMotion accepts the motions listed at start.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 1003 : マグラタケ（通常）.
/// </summary>
public class Monster_1003 : MiddleMonster
{
    public enum StateID
	{
		Guard = 45,
        Max = 46,
    }

	/// <summary> 防御状態でのたげられ時間 </summary>
	private const float TackleTime = 2.5f;

	/// <summary> AIコントローラ </summary>
    private EnemyAIController aiController = null;

	/// <summary> たげられパラメータ </summary>
	private AISystem.BoolParameter isTackledParameter;

	/// <summary> 突撃パラメータ </summary>
	private AISystem.BoolParameter isTackleParameter;

	/// <summary> たげられタイマー </summary>
	private float tackleTimer = 0f;

	/// <summary> 攻撃速度倍率を適用するアニメーション名リスト </summary>
	private List<string> speedUpAnimationNameList = new List<string>();

	/// <summary>
	/// 怯みID
	/// </summary>
	public override int AngryEffectId{
		get{ return 8531; }
	}
	
	protected override void Start()
	{
		base.Start();
		
		// If controller is not an EnemyAIController yet, aiController stays null and Update
		// retries this lookup every frame until it succeeds.
		aiController = controller as EnemyAIController;
		if( null != aiController && null != aiController.aiRuntimeController ){
			// The parameters are looked up by name in the AI runtime graph and cast to bool
			// parameters; later writes to Value go through these cached objects.
			isTackledParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackled");
			isTackleParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackle");
		}

		SetSpeedUpAnimation ();
	}

	/// <summary>
	/// 攻撃速度倍率を適用するアニメーションを設定.
	/// </summary>
	protected virtual void SetSpeedUpAnimation()
	{
		// Motion list indices 1 and 9 to 15 are turned into names once here, so
		// IsSpeedUpEnableMotion only needs a list lookup.
		speedUpAnimationNameList.Add (GetMotionNameWithMotionList (1));
		speedUpAnimationNameList.Add (GetMotionNameWithMotionList (9));
		speedUpAnimationNameList.Add (GetMotionNameWithMotionList (10));
		speedUpAnimationNameList.Add (GetMotionNameWithMotionList (11));
		speedUpAnimationNameList.Add (GetMotionNameWithMotionList (12));
		speedUpAnimationNameList.Add (GetMotionNameWithMotionList (13));
		speedUpAnimationNameList.Add (GetMotionNameWithMotionList (14));
		speedUpAnimationNameList.Add (GetMotionNameWithMotionList (15));
	}

	/// <summary>
	/// MoveTurning
	/// </summary>
	public override CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning state = new CharacterStateMoveTurning(this);
		// The turn lasts a random 0.5 to 1.0 seconds at speed 1.0; the state is configured before
		// SetState so it starts with these values.
		state.timer = Random.Range(0.5f, 1.0f);
		state.speed = 1.0f;
		StateContext.SetState(state, true);
		return state;
	}
	
	protected override void Update()
	{
		base.Update();
		
		// This is a late binding for a controller that appears after Start: the flags and the
		// timer are reset to false and 0 before the first countdown.
		if( aiController == null ){
			aiController = controller as EnemyAIController;
			if( null != aiController && null != aiController.aiRuntimeController ){
				isTackledParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackled");
				isTackleParameter = (AISystem.BoolParameter)aiController.aiRuntimeController.controller.GetParameter("IsTackle");
				
				tackleTimer = 0f;
				isTackledParameter.Value = false;
				isTackleParameter.Value = false;
				
				//ここでIdle状態にしておかないと何もしないとAI側でまたIsTackeパラメータが発動します.
				if( IsAlive() ){
					Idle(false);
				}
			}
		}
		
		// The countdown runs only while IsTackled is true. For example, with DeltaTime3D at 0.5
		// per frame the timer reads 0.5, 1.0, 1.5, 2.0 and reaches 2.5 on the fifth frame, which
		// clears the flag and resets the timer so the next IsTackled starts a fresh 2.5 seconds.
		if( isTackledParameter != null && isTackledParameter.Value && tackleTimer < TackleTime ){
			tackleTimer += TimeManager.I.DeltaTime3D;
			
			if( tackleTimer >= TackleTime ){
				tackleTimer = 0f;
				isTackledParameter.Value = false;
				
				//ここでIdle状態にしておかないと何もしないとAI側でまたIsTackeパラメータが発動します.
				if( IsAlive() ){
					Idle(false);
				}
			}
		}
	}
	
	/// <summary>
	/// スキルアニメーション終了.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionEnd (ActionSkillTable.Data skill)
	{
		base.OnActionEnd (skill);
		
		//コンポーネント有効化とかもっと軽い方法があるけど、直接攻撃ステートに戻しても攻撃できてしまいその他処理がやばいので判定オンオフだけでやる.
		SetHitMode(true);
		
		//攻撃モーションの終了でたげられパラメータをクリアしない.
		if( null != isTackleParameter && isTackleParameter.Value ){
			// A nonzero timer below TackleTime means the IsTackled countdown is running, and only
			// then does the end of an attack clear IsTackle, the timer and IsTackled together;
			// with the timer at 0 the flags stay as they are.
			if( tackleTimer != 0f && tackleTimer < TackleTime ){
				isTackleParameter.Value = false;
				tackleTimer = 0f;
				
				if( null != isTackledParameter ){
					isTackledParameter.Value = false;
				}
			}
		}
	}
	
	/// <summary>
	/// 怯み開始イベント.
	/// </summary>
	protected override void OnStartAngry()
	{
        // After the base handling, attack mode stays forced on for the whole angry period and is
        // released only in OnCoolDownAngry.
        base.OnStartAngry();
		
		//攻撃モードの維持.
		IsForceAttackMode = true;
    }
	
	/// <summary>
	/// 攻撃モーションの速度をセット.
	/// </summary>
	protected void SetSpeedRate( float rate )
	{
		// This is the protected entry point for subclasses; storing and applying the rate is left
		// to the base SetupAttackSpeedRate.
		SetupAttackSpeedRate(rate);
	}

	/// <summary>
	/// 攻撃速度倍率を適用するモーションかどうか.
	/// </summary>
	/// <returns><c>true</c>, if speed up enable motion was ised, <c>false</c> otherwise.</returns>
	/// <param name="name">motion name.</param>
	public override bool IsSpeedUpEnableMotion(string name)
	{
		// Both conditions must hold, so a listed motion outside the angry period returns false,
		// and so does an unlisted motion while angry.
		return speedUpAnimationNameList.Contains (name) && IsAngry;
	}

	/// <summary>
	/// 怯みクールダウン終了.
	/// </summary>
    public override void OnCoolDownAngry()
    {
        base.OnCoolDownAngry();

		//攻撃モードの維持を戻す.
		IsForceAttackMode = false;
		// Once anger has cooled down, any rate set through SetSpeedRate is cleared here together
		// with the forced attack mode.
		ResetAttackSpeedRate();
	}
}
