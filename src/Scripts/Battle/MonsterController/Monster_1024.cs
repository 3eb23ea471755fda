/*
 * Runs a monster that can grab characters inside a circle and damage them while they are held.
 * StartCatch picks a catch transform by name and sets catcherRadius from the stage scale. On every
 * Update, UpdateCatch pulls in owned friendly characters whose centre falls inside that circle,
 * until EndCatch sets the radius back to zero. Taking damage ends the catch and releases everyone.
 * When the AI controller is first picked up, the IsTackled parameter, visibility and hit mode are
 * reset. Any poison applied to this monster is given a fixed damage rate.
 */
using UnityEngine;
using System.Collections.Generic;

//==================================================
// 光翼の捕食者
//==================================================
public class Monster_1024 : MiddleMonster
{
	//--------------------------------------------------
	// メンバ変数

	EnemyAIController				aiController = null;		// AI情報

	AISystem.BoolParameter			isTackledParameter = null;	// タックルされてるパラメータ

	/// <summary>
	/// Zero disables catching. StartCatch sets it to the stage scale times the offset, and EndCatch
	/// returns it to zero.
	/// </summary>
	float							catcherRadius = 0.0f;			// 捕獲する円の半径

	/// <summary>
	/// Assigned by SetupShadow and used by SetObjVisible, so SetupShadow must run before any
	/// visibility change.
	/// </summary>
	GameObject						shadowRoot=null;				//--影のオンオフ切り替え用に影のルートオブジャクトを作る

	//--------------------------------------------------
	// 開始時からModel表示までの間に呼ばれるコールバック関数

	protected override void Awake()
	{
		base.Awake();

		RotateSpeed = 3.0f;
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
					"Mouth",
					"Wing2_L",
					"Wing2_R",
					"Wing3_L",
					"Wing3_R",
					"Tail1",
					"Tail3",
			};
			SearchShadows(boneNames, myTransform, ref shadows);
		}

		shadowRoot = base.SetupShadow( 0.75f );		//半径変えず
	}

	//--------------------------------------------------
	// 待機

	public override CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning stateMoveTurning = new CharacterStateMoveTurning( this );
		{
			// Turning lasts a random 0.5 to 1.0 seconds at speed 1.
			stateMoveTurning.timer = Random.Range( 0.5f, 1.0f );
			stateMoveTurning.speed = 1.0f;
		}
		StateContext.SetState(stateMoveTurning, true);

		return stateMoveTurning;
	}

	//--------------------------------------------------
	// 開始時からModel表示までの間に呼ばれるコールバック関数

	protected override void Start()
	{
		base.Start();

		aiController = controller as EnemyAIController;
		if( aiController != null && aiController.aiRuntimeController != null )
		{
			isTackledParameter = aiController.aiRuntimeController.controller.GetParameter("IsTackled") as AISystem.BoolParameter;
		}

		return;
	}

	//--------------------------------------------------
	// 更新系関数

	protected override void Update()
	{
		base.Update();

		{
			if( aiController == null )
			{
				aiController = controller as EnemyAIController;
				if( aiController != null && aiController.aiRuntimeController != null )
				{
					// Reset on the first controller pickup: the tackled flag is cleared, hit
					// checks and the model are switched back on, any held character is released,
					// and then Idle runs if this monster is alive.
					isTackledParameter = aiController.aiRuntimeController.controller.GetParameter("IsTackled") as AISystem.BoolParameter;
					isTackledParameter.Value = false;
					SetHitMode(true);
					SetObjVisible(true);
					ReleaseAllCatchCharacter(true);
					if( IsAlive() )
					{
						Idle(false);
					}
				}
			}
		}

		// キャッチ中の円
		UpdateCatch();

		return;
	}

	//--------------------------------------------------
	// ダウン(見てるだけ)

	private void Down()
	{
		// The down time is a random 1.0 to 1.5.
		Down(Random.Range(1.0f, 1.5f));
	}
	//ダウン開始モーション
	public override void PlayMotionDownStart()
	{
		{
			// Down uses three clips in order: start, loop, end.
			currentAnimationName = "anm_11024005_s";
			Motion.CrossFade(animation, currentAnimationName, -1.0f);
		}

		return;
	}
	//ダウン開始後の状態のモーション
	public override void PlayMotionDown()
	{
		{
			currentAnimationName = "anm_11024005_l";
			Motion.CrossFade(animation, currentAnimationName, -1.0f);
		}

		return;
	}
	//ダウンから行動に移りたいときの終了
	public override void PlayMotionDownEnd()
	{
		{
			currentAnimationName = "anm_11024005_e";
			Motion.CrossFade(animation, currentAnimationName, -1.0f);
		}

		return;
	}

	//--------------------------------------------------
	// 攻撃系関数

	//移動
	public override void PlayMotionRun()
	{
		PlayMotionWalk();
	}
	// ダメージ
	public override void PlayMotionDamage()
	{
		{
			base.PlayMotionDamage();

			// Any damage motion ends the catch and frees held characters.
			ReleaseChara();
		}

		return;
	}

	public void SetObjVisible( bool isVisible )
	{
		// The shadow root and the model are toggled together, so the shadows never show without
		// the body.
		shadowRoot.SetActive( isVisible );
		SetVisible( isVisible );
		return;
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);

		// 噛み付き中は非表示にしない
		if( GetEnemySkillId(5) == skill.skillId ||
			GetEnemySkillId(7) == skill.skillId )
		{
			return;
		}

		SetHitMode(true);
		SetObjVisible(true);
	}

	//--------------------------------------------------
	// キャッチ関係

	// 各フレーム更新
	private void UpdateCatch()
	{
		if( 0.0f < catcherRadius && CatchTransform != null )
		{
			// The catch centre is the midpoint between this monster and the catch transform.
			// Example: a stage scale of 1.5 and a RangeOffset of 2 give a radius of 3, so a
			// character is caught when its squared distance is under 9.
			Vector3 catchPos = (myTransform.position + CatchTransform.position) * 0.5f;

			// 味方Character取得
			List<Character> friends = Singleton<CharacterManager>.I.SearchValidFriends();
			foreach (Character f in friends)
			{
				// Only characters this client owns are caught, and characters already in predation
				// are skipped.
				if( f.IsOriginal == false && f.IsStandalone == false )
				{
					continue;
				}

				if (f.IsPredation())
				{
					continue;
				}

				// 捕食攻撃対象がいるかチェック => 捕食攻撃対象を捕まえる
				if( (f.GetCenterPosition() - catchPos).sqrMagnitude < catcherRadius*catcherRadius )
				{
					CatchCharacter(f);
				}
			}
		}

		return;
	}

	// キャッチ開始
	// args[0]:取得先を上書きしたいトランスフォーム階層名
	// args[1]:キャッチトランスフォームのローカル座標に追加する
	private void StartCatch( object[] args )
	{
		string spineName		= (string)args[0];
		float RangeOffset		= (float)args[1];

		// 補食状態解除&キャラクターをリリース
		ReleaseAllCatchCharacter(false);

		{
			// スパイントランスフォームを探す
			Transform spine = SearchTransform(spineName);
			if( spine == null )
			{
				// If the named transform is missing, no new catch transform or radius is set.
				return;
			}
			SetCatchTransform( spine );
		}

		//キャッチ球の生成
		float scale = 1.0f;
		if( stageEnemyData != null )
		{
			scale = stageEnemyData.param.scale;
		}
		catcherRadius = scale * RangeOffset;
	}
	
	//捕食終了
	private void EndCatch()
	{
		catcherRadius = 0.0f;
	}

	//補食中
	public void CatchDamage(int attackId)
	{
		//--攻撃区分処理
        AttackCollision attack = AttackCollision.CreateAttackBoxCollision(this, gameObject, currentAttack, attackId);

		// One attack collision is built per call and applied to every held character at that
		// character's weak point for this attacker.
		Character[] creaturs = GetCatchCharacters();
		if( creaturs != null )
		{
			foreach (Character c in creaturs)
			{
				c.BeHurt( c.GetWeakPointTransform(this).gameObject, attack );
			}
		}
	}

	//--------------------------------------------------
	// 捕まえた人を離す

	private void ReleaseChara()
	{
		EndCatch();
		ReleaseAllCatchCharacter(true);
	}

	protected override void OnActionEndRelease(ActionSkillTable.Data skill)
	{
		//--噛み付き攻撃は専用の動作なので処理しない
		if (IsActingAction() == false && skill != null)
		{
			// The skill at enemy index 9 skips the base release handling when no action is
			// running.
			if( skill.skillId == GetEnemySkillId(9) )
			{
				return;
			}
		}
		base.OnActionEndRelease(skill);
	}

	//--------------------------------------------------
	// ステータス管理

	public override CharacterStatus AddStatus( CharacterStatus status )
	{
		if( status is CharacterStatusPoison )
		{
			var poison = status as CharacterStatusPoison;
			//毒ダメージアップ
			poison.DamageRate = 10.0f;
		}

		return base.AddStatus(status );
	}
}
