/*
 * Controls a monster whose Knight AI type reacts when it is just-guarded or parried. In Damage,
 * after normal damage is applied, such a hit makes it use the skill at SkillNoTypeWince and forces
 * the AI to idle. When winceTime is set, it counts down in Update and returns the owning copy to
 * Idle at zero. The first AI controller pickup resets catching, rendering, hit mode and the timer.
 */
using UnityEngine;

//==================================================
// ムシの騎士
//==================================================
public class Monster_1026 : MiddleMonster
{
	//--------------------------------------------------
	// 定数

	//AIタイプ
	private enum eAiType : int
	{
		/// <summary>
		/// Values are compared to MonsterAi as ints, so Knight matches a MonsterAi of 1.
		/// </summary>
		Default,
		Knight,
	}

	/// <summary>
	/// Enemy skill index used for the wince reaction.
	/// </summary>
	int		SkillNoTypeWince = 7;

	//--------------------------------------------------
	// メンバ変数

	//AI
	AIRuntimeController				aiRuntimeController = null;	// AI情報

	float							winceTime = 0.0f;			//ジャストガードしてるアニメーション動作時間

	//--------------------------------------------------
	// 通常系関数

	//初期化
	protected override void Awake()
	{
		base.Awake();
	}

	//--------------------------------------------------
	// 開始時からModel表示までの間に呼ばれるコールバック関数

	protected override void Start()
	{
		base.Start();

		EnemyAIController ec = controller as EnemyAIController;
		if( ec != null )
		{
			aiRuntimeController = ec.aiRuntimeController;
			if( aiRuntimeController != null )
			{
			}
		}
	}

	//--------------------------------------------------
	// 影の設定

	protected override void SetupShadow()
	{
		// 足回りに影を追加
		if( shadows.Count == 0 )
		{
			string[] boneNames = new string[] {
					"Spine",
					"Foot_R",
					"Foot_L"
			};
			SearchShadows(boneNames, myTransform, ref shadows);
		}

		base.SetupShadow(0.9f, false);		//半径ちょっとだけ可変
	}

	//--------------------------------------------------
	//更新

	protected override void Update()
	{
		base.Update();

		//パラメータないのでとってくる
		{
			if( aiRuntimeController == null )
			{
				EnemyAIController ec = controller as EnemyAIController;
				if( ec != null )
				{
					aiRuntimeController = ec.aiRuntimeController;
					if( aiRuntimeController != null )
					{
						ReleaseAllCatchCharacter(false);
						SetShowRender(true);
						SetHitMode(true);
						Idle(false);
						winceTime = 0.0f;
					}
				}
			}
		}

		if( (int)eAiType.Knight==MonsterAi )
		{
			// Counts down only while positive; once it reaches zero, nothing changes until
			// SetWinceTime or the controller reset writes it again.
			if( 0.0f < winceTime )
			{
				winceTime -= Singleton<TimeManager>.I.DeltaTime3D;
				if( winceTime <= 0.0f )
				{
					winceTime = 0.0f;
					if( IsOriginal || IsStandalone )
					{
						Idle( false );
					}
				}
			}
		}
	}

	//--------------------------------------------------
	//カウンターと、コンボによる怯みきり

	/// <summary>
	/// ダメージ処理
	/// </summary>
	/// <param name="damage">Damage.</param>
	public override int Damage( DamageData damage )
	{
		// Damage is applied first and its value is returned unchanged; the reactions below only
		// add behaviour.
		int value = base.Damage (damage);

		if( (int)eAiType.Knight==MonsterAi )
		{
			//--カウンターのスキップ
			if (InGameUtility.IsSpecialActionTypeSkillId(damage.SkillId, Refer.SpecialActionType.JustGuard)) {
				Skill(GetEnemySkillId(SkillNoTypeWince));
				EnemyAIController ec = controller as EnemyAIController;
				if( ec )
				{
					ec.OnForceCharacterToIdle();
				}
			}
			//--パリィ条件も
			if (InGameUtility.IsSpecialActionTypeSkillId(damage.SkillId, Refer.SpecialActionType.Parry)) {
				Skill(GetEnemySkillId(SkillNoTypeWince));
				EnemyAIController ec = controller as EnemyAIController;
				if( ec )
				{
					ec.OnForceCharacterToIdle();
				}
			}
		}

		return value;
	}

	//--------------------------------------------------
	// モーション
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		// Hit checks are switched back on before the base end-of-action handling.
		SetHitMode(true);
		base.OnActionEnd(skill);
	}

	/// <summary>
	/// 怯んどく時間タイマーの取得を後から設定
	/// </summary>
	/// <param name="time">Time.</param>
	protected void SetWinceTime( float time )
	{
		winceTime = time;
	}
}
