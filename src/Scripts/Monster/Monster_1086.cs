/*
 * A skeleton monster whose AI parameters drive back-step speed, escape distance and breaking or
 * resurrection through OnParameterChanged. In Start it turns AI float rates into HP amounts: a
 * resurrection heal passed to the break state, and a threshold at which AddHp fires the BreakBody
 * trigger. Both amounts stay 0, and so unused, when the AI controller or its parameters are
 * missing.
 */
using AISystem;
using UnityEngine;

public class Monster_1086 : LowMonsterSkeleton
{
	private const string PARAM_IS_BREAKING = "IsBreaking";
	private const string PARAM_BACKSTEP_SPEED = "StepSpd";
	private const string PARAM_ESCAPE_DISTANCE = "EscapeDist";

	private readonly string AI_PARAM_RESURRECTION_HEAL_RATE = "ResurrectionHealRate";
	private readonly string AI_PARAM_BREAKBODY_HP_RATE = "BreakBodyHpRate";
	private readonly string AI_TRIGGER_BREAKBODY = "BreakBody";
	private readonly float DEFAULT_BACKSTEP_SPEED = 10f;
	private readonly float DEFAULT_ESCAPE_DISTANCE = 8f;

	/// <summary>
	/// 0 means not configured; Break and AddHp act only when these are above 0.
	/// </summary>
	int m_ResurrectionHealVal = 0;
	int m_BreakBodyHpVal = 0;

	private static readonly string[] execActionObjectName =
	{
		"表示", "無敵設定", "SetHitMode"
	};

	/// <summary>
	///     AIContorllerで参照を取得したくないオブジェクト名リスト(Animationのイベントで実行されるようになるもの).
	/// </summary>
	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	protected override void Start()
	{
		base.Start();
		// Defaults are set before the handler is subscribed, so later AI parameter changes
		// override them.
		this.m_BackStepSpeed = DEFAULT_BACKSTEP_SPEED;
		this.m_EscapeDistance = DEFAULT_ESCAPE_DISTANCE;
		OnParameterChanged += OnParameterChanged_this;

		FetchAIInfo();
	}

	void FetchAIInfo()
	{
		var aiCtrl = MyEnemyAIRuntimeController;
		// Without an AI runtime controller, both HP amounts stay 0.
		if ( aiCtrl == null )
		{
			return;
		}

		var resR = (FloatParameter)aiCtrl.controller.GetParameter( AI_PARAM_RESURRECTION_HEAL_RATE );
		if ( resR != null )
		{
			// The amount is MaxHp times the rate, converted by Util.Ftoi; for example, MaxHp 1000
			// and rate 0.5 give 500.
			this.m_ResurrectionHealVal = Util.Ftoi( MaxHp * resR.Value );
		}

		var bbHpR = (FloatParameter)aiCtrl.controller.GetParameter( AI_PARAM_BREAKBODY_HP_RATE );
		if ( bbHpR != null )
		{
			this.m_BreakBodyHpVal = Util.Ftoi( MaxHp * bbHpR.Value );
		}
	}

	protected override void StartStep()
	{
		// This is captured before base.StartStep and is null when the current state is not a
		// CharacterStateAction.
		stepState = StateContext.CurrentState as CharacterStateAction;
		base.StartStep();
	}

	protected override CharacterStateBreakAndResurrection Break()
	{
		var state = base.Break(); // Breakに成功したら通常時の行動を阻害できる
		// The state is null when breaking failed, and then no heal amount is set.
		if ( state != null && m_ResurrectionHealVal > 0 )
		{
			state.SetHealVal( this.m_ResurrectionHealVal );
		}

		return state;
	}

	public override int AddHp(int num, bool forceHeal = false, bool isHotSpringsHeal = false)
	{
		var r = base.AddHp( num, forceHeal, isHotSpringsHeal );

		// Checked after every AddHp call outside the break state. For example, with a threshold of
		// 300, HP dropping from 350 to 280 fires the trigger, and each further call at or below
		// 300 fires it again.
		if ( this.m_BreakBodyHpVal > 0 && !( this.StateContext.CurrentState is CharacterStateBreakAndResurrection ) )
		{
			if ( Hp <= this.m_BreakBodyHpVal )
			{
				OnMessageTrriger( AI_TRIGGER_BREAKBODY );
			}
		}

		return r;
	}

	public override void PlayMotionRun()
	{
		this.PlayMotionWalk();
	}

	protected override void OnDestroy()
	{
		OnParameterChanged -= OnParameterChanged_this;

		base.OnDestroy();
	}

	
	private void OnParameterChanged_this( string key, object value )
	{
		switch ( key )
		{
		case PARAM_BACKSTEP_SPEED:
			// The value must be a boxed float, or the cast throws.
			this.m_BackStepSpeed = (float) value;
			break;
		case PARAM_ESCAPE_DISTANCE:
			this.m_EscapeDistance = (float) value;
			break;
		case PARAM_IS_BREAKING:
			// True breaks the body and false resurrects it; the value must be a boxed bool.
			bool isbreaking = (bool) value;
			if ( isbreaking )
			{
				Break();
			}
			else
			{
				Resurrection();
			}
			break;
		}
	}


	/// <summary>
	///     角笛の吹拭きモードでの引き付け
	///     時間停止中は、decoyParameterのActiveプロパティが変更できず、ダミーが出ない制御になっとる
	///     続：アーティファクトを止めると、かなり面倒なのでscaleをドアップさせて、反則気味だが弱点隠してしまえってのが狙い!
	/// </summary>
	public override bool IsAttractEnabled
	{
		get { return false; }
	}


	protected override void Awake()
	{
		base.Awake();
		sizeType = SizeType.Middle;
		CreateTelepoCollision();
	}

	public override float GetWalkSpeed()
	{
		return 1.5f;
	}


	public override void OnCompleteDead()
	{
		// Animation is stopped before base death completion runs.
		animation.Stop();
		base.OnCompleteDead();
	}

	// 影の設定、足は本体の二番目、上半身から出る影は各スキルで出す
	protected override void SetupShadow()
	{
		// 影の設定
		SetupShadow( 1.0f, false, false );
	}

	public override bool IsEnablePush()
	{
		return false;
	}

	protected override bool IsKnockBackMove()
	{
		return false;
	}
}
