// スキルが当たると「苛立ち」状態になるモンスター
// 苛立ち状態……攻撃速度低下ステータスがかかった状態、真っ赤&蒸気エフェクトが上寄りに上がる
// 苛立ち状態のモンスターにもう一度スキルを当てると、攻撃速度が戻り怒り状態になる
using AISystem;

public class Monster_1082 : MiddleMonster
{
	#region Member
	private const string AngryEffectParentName = "Effect2_pos";
	AIRuntimeController aiCtrl;
	AISystem.BoolParameter isDontMoveParam = null;
	private bool isStopAngry = false;
	/// <summary>
	/// Amount currently subtracted from attack speed; 0 means none is applied, which lets Reset and
	/// Change undo it exactly once.
	/// </summary>
	private float changeAtkSpeedDownRate;   // AtkSpeedDown時に変化した値
	/// <summary>
	/// Default reduction, overwritten by SetAtkSpeedDownRate from an animation-driven action.
	/// </summary>
	private float atkSpeedDownRate = 0.1f;
	#endregion

	#region ForceActionObject
	protected string[] execActionObjectName =
	{
		"怒り開始（パラメータ設定あり）", "攻撃速度設定", "SetAtkSpeedDownRate",
	};
	#endregion
	
	public void SetAtkSpeedDownRate(object[] args)
	{
		// Only args[1] is read, and it must be a boxed float or the cast throws; args[0] is
		// ignored.
		float SecondsRate = (float)args[1];
		atkSpeedDownRate = SecondsRate;
	}

	// 攻撃速度を上げすぎると、攻撃速度が戻ったときにマイナスになってしまう
	// SpeedUp 内で Clamp 処理はおこなわれているが、
	// 0f以下にさせたくないのでここで調整
	private void ChangeAtkSpeedRate(float changeRate)
	{
		// 前の状態をもどす
		if( changeAtkSpeedDownRate != 0f )
		{
			// Restoring the old reduction first means repeated speed-down hits subtract one rate,
			// not a growing sum.
			ResetAtkSpeedRate();
		}

		behaviourAtkSpeed.SpeedUp( AttackSpeedRate - changeRate, 0f );
		changeAtkSpeedDownRate = changeRate;
	}

	private void ResetAtkSpeedRate()
	{
		behaviourAtkSpeed.SpeedUp( AttackSpeedRate + changeAtkSpeedDownRate, 0f );
		changeAtkSpeedDownRate = 0f;
	}

	/// <summary>
	/// AIContorllerで参照を取得したくないオブジェクト名リスト(Animationのイベントで実行されるようになるもの).
	/// </summary>
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	// 灰:DONT_MOVE 赤：SPEED_DOWN
	private bool CheckHasDontMove()
	{
		// True while a DontMove status is attached; it feeds the AI's isDontMove flag every frame.
		return GetStatus( Refer.Status.DontMove ) != null;
	}
	
	// AIController使用中
	// SPEED_DOWN 時は　AIController　にスペシャルランダムスキル起動の条件を渡してはいけない
	// speed_downの状態で放っておくと、待機→怒りでスキルが空打ちされ続ける
	// Pause状態で呼ぶと、AIのEndRuleメソッドは呼ばれるがStartRuleメソッドが呼ばれない
	// とりあえず、Execでスキルの強制終了処理（EndRuleメソッドの呼び出し、空打ち回避）
	// 該当のモンスターは、パラメータが設定されていない（初期値のfalseのまま）なら、強制的にスキルを終了しているのでソレを利用
	private void DisableSpeedDownStatus()
	{
		// The as-cast gives null when the status is missing or of another type, and then nothing
		// is disabled.
		CharacterStatusSpeedDown sds = GetStatus( Refer.Status.SpeedDown ) as CharacterStatusSpeedDown;
		if( sds != null )
		{
			sds.DisableSpeedDown();
		}
	}
	
	private void SetAIParamator()
	{
		// The parameter is looked up once and cached; if the AI has no "isDontMove" parameter, the
		// method returns and tries again next frame.
		if( isDontMoveParam == null )
		{
			// AI制御用に状態をセット
			isDontMoveParam = (AISystem.BoolParameter)aiCtrl.controller.GetParameter( "isDontMove" );
			if(isDontMoveParam == null)
			{
				return;
			}
		}
		isDontMoveParam.Value = CheckHasDontMove();
	}


	protected override void Update()
	{
		base.Update();

		// The AI runtime controller is resolved lazily, and each frame returns early until the
		// controller is an EnemyAIController.
		if( aiCtrl == null )
		{
			var ctrl = controller as EnemyAIController;
			if( null != ctrl )
			{
				aiCtrl = ctrl.aiRuntimeController;
			}
		}
		if( aiCtrl == null )
		{
			return;
		}

		SetAIParamator();
	}

	protected override void EvaluateStatusData(StatusData status)
	{
		base.EvaluateStatusData(status);

		// On SpeedDown, this disables the status's own effect, hooks its end, applies this
		// monster's attack-speed cut, and leaves angry mode with a note to re-enter it later.
		if( IsStatusActive( Refer.Status.SpeedDown ) )
		{
			DisableSpeedDownStatus();

			CharacterStatus charaStatus = GetStatus( Refer.Status.SpeedDown );
			charaStatus.EndStatus += EndSpeedDownBuff;

			ChangeAtkSpeedRate( atkSpeedDownRate );

			if( IsAngry )	// 怒り状態なら通常状態に戻し、スキルが終了したら怒りモーションにしてもう一度怒り状態（怒り効果発動）に戻す
			{
				OnCoolDownAngry();
				// The flag records that anger was interrupted, so EndSpeedDownBuff can restart it.
				isStopAngry = true;
			}
		}

	}

	private void EndSpeedDownBuff(StageObject owner, StageObject statusAdder, CharacterStatus status, float statusTime)
	{
		// Only a status with id 5 restores attack speed; other ending statuses are ignored.
		if( status.statusId != 5 )
		{
			return;
		}

		// 攻撃速度設定して(パラメータ)います。
		ResetAtkSpeedRate();

		// 怒り開始　setup.
		if( isStopAngry )
		{
			// 怒り解除してもう一度怒り始める.
			Angry( 0.0f );
			// The flag is cleared so that later status ends do not trigger Angry again.
			isStopAngry = false;
		}
	}

	public override void SetupBehaviour()
	{
		base.SetupBehaviour();
		// このモンスターは攻撃速度と、移動速度だけ有効とする.
		behaviourAtkSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.AtkSpeed) as MonsterBehaviourAtkSpeed;
		behaviourMoveSpeed = CreateBehaviour(MonsterBehaviour.BehaviourType.MoveSpeed) as MonsterBehaviourMoveSpeed;

	}

	public override UnityEngine.Transform AngryEffectParent
	{
		get
		{
			// Uses the named child when present and otherwise falls back to the base parent.
			UnityEngine.Transform trans = SearchTransform( AngryEffectParentName, false );
			if(trans != null)
			{
				return trans;
			}

			return base.AngryEffectParent;
		}
	}

	/// <summary>
	/// スピードアップ時に利用するMotionNameをMotionListの要素番号で指定
	/// 別モーションを利用したい場合は継承先でオーバーライド
	/// </summary>
	public override string[] GetSpeedUpMotionNameList()
	{
		// Eight names, from motion list entries 6 through 13.
		return new string[] {
			this.GetMotionNameWithMotionList(6), this.GetMotionNameWithMotionList(7),
			this.GetMotionNameWithMotionList(8), this.GetMotionNameWithMotionList(9),
			this.GetMotionNameWithMotionList(10), this.GetMotionNameWithMotionList(11),
			this.GetMotionNameWithMotionList(12), this.GetMotionNameWithMotionList(13),
		};
	}
}
