/*
 * Drives a dependent monster that rides on a body monster of type Monster_1022 and takes no hits
 * of its own. Start finds the body's stage entry, which is the member of the same group whose
 * cluster id is one lower, and makes this monster untargetable. Update then finds the live body
 * and hands it to the AI through the BodyMonster parameter. Each frame it snaps this monster to
 * the body's Head_Pos transform, copies the body's target, picks motions from the body's state and
 * dies when the body does. Status effects, damage and knockback are all refused.
 */
using UnityEngine;
using Enemy = InGameManager.Enemy;

//==================================================
// 四属性スライムC（やわらか)
//==================================================
public partial class Monster_1023 : MiddleMonster
{
	//--------------------------------------------------
	// メンバ変数

	EnemyAIController			aiController = null;	// AI情報

	/// <summary>
	/// AI parameter that receives the body's GameObject; it is written in Update once the body has
	/// been found.
	/// </summary>
	AISystem.GameObjectParameter	bodyMonsterParameter = null;// 本体パラメータ

	Enemy						bodyEnemyData = null;	// 本体のenemydata
	Monster_1022				bodyMonster = null;		// 本体Character
	Transform					bodyAttachTransform = null;		// 本体の足位置

	//--------------------------------------------------
	// 通常系関数

	public override bool IsMainBody
	{
		get
		{
			return false;
		}
	}

	//--------------------------------------------------
	// 開始時からModel表示までの間に呼ばれるコールバック関数

	protected override void Start()
	{
		base.Start();

		// 本体の設定
		aiController = controller as EnemyAIController;
		if( aiController != null && aiController.aiRuntimeController != null )
		{
			bodyMonsterParameter = aiController.aiRuntimeController.controller.GetParameter("BodyMonster") as AISystem.GameObjectParameter;
			if( bodyMonsterParameter != null && bodyMonster != null )
			{
				bodyMonsterParameter.Value = bodyMonster.gameObject;
			}
		}

		// Scans the stages for the one that holds this monster's stage entry and stops at the
		// first match.
		foreach( var stage in Singleton<InGameManager>.I.stages )
		{
			if( stage.Value.enemies.Contains( stageEnemyData ) )
			{
				var group = stage.Value.enemies.FindAll (o => o.data.group == stageEnemyData.data.group);

				// Example: if this monster's clusterId is 5, the body is the group member with
				// clusterId 4. If nothing matches, bodyEnemyData stays null and Update treats the
				// body as missing.
				var bodyEnemyDataClusterId = stageEnemyData.data.clusterId-1;
				bodyEnemyData = group.Find( o => o.data.clusterId == bodyEnemyDataClusterId );
				break;
			}
		}

		//ターゲットできない設定
		SetHitMode( false );
		// Hit mode off, together with both targeting flags, keeps this monster out of hit checks
		// and targeting.
		IsTargetable = false;
		IsNonTarget = true;

		return;
	}

	//--------------------------------------------------
	// 更新系関数

	protected override void Update()
	{
		base.Update();

		{
			// Repeats the Start lookup for frames in which the controller was not yet an
			// EnemyAIController; on success, Idle resets the AI-driven state if this monster is
			// alive.
			if( aiController == null )
			{
				aiController = controller as EnemyAIController;
				if( aiController != null && aiController.aiRuntimeController != null )
				{
					bodyMonsterParameter = aiController.aiRuntimeController.controller.GetParameter("BodyMonster") as AISystem.GameObjectParameter;
					if( bodyMonsterParameter != null && bodyMonster != null )
					{
						bodyMonsterParameter.Value = bodyMonster.gameObject;
					}
					if( IsAlive() )
					{
						Idle(false);
					}
				}
			}
		}

		if( bodyMonster == null )
		{
			// 本体データを見付けなかったら自殺
			if( bodyEnemyData != null )
			{
				// Matches the stage entry by reference among the enemies that share this GroupID.
				bodyMonster = Singleton<CharacterManager>.I.GetEnemiesFromGroup(GroupID).Find(o => o.stageEnemyData == bodyEnemyData) as Monster_1022;
			}
			if( bodyMonster == null )
			{
				// Only the owning copy (original or standalone) calls Death; other copies return
				// early every frame until a body appears.
				if( IsOriginal || IsStandalone )
				{
					// 本体データがない場合は死亡
					Death();
				}
				return;
			}

			// 表示する本体
			if( bodyMonsterParameter != null )
			{
				bodyMonsterParameter.Value = bodyMonster.gameObject;
			}
		}
		else
		{
			// 本体が死亡していたら自殺
			if( bodyMonster.IsDead() &&  IsDead() == false )
			{
				if( IsOriginal || IsStandalone )
				{
					// 本体が死亡した場合は死亡
					Death();
				}
				return;
			}

			// 足位置を親にして位置同期
			if( bodyAttachTransform == null )
			{
				// On the first frame after the body is found, only the attach point is looked up.
				// Position and target syncing start on the next frame, and the lookup repeats
				// every frame while Head_Pos is not found.
				bodyAttachTransform = StageObject.FindTransformInChildren( bodyMonster.myTransform, "Head_Pos" );
			}
			else
			{
				myTransform.position = bodyAttachTransform.position;

				// ターゲットを本体と合わせる
				if( bodyMonster.TargetObject != TargetObject )
				{
					SetTargetObject(bodyMonster.TargetObject);
				}
			}

			{
				// Idle is shown while the body has a bad status or is time-stopped. Otherwise Walk
				// is played only while this monster's own state is idle, and LookupTarget keeps
				// its target current.
				if( bodyMonster.HaveBadStatus() || bodyMonster.IsStatusActive(Refer.Status.TimeStop) )
				{
					// 本体が状態異常になっていたら本体と同じ動作に変更 
					ChangePlayMotion(GetMotionID.Idle);
				}
				else
				{
					if( StateContext.CurrentState is CharacterStateIdle )
					{
						ChangePlayMotion(GetMotionID.Walk);
					}

					// 放置しないように索敵をする
					LookupTarget();
				}
			}

			// ダメージをくらったら自分もくらう
			if( IsOriginal || IsStandalone )
			{
				// When the body enters its damage state, the owning copy drops to Idle and plays
				// Damage too, so the body's flinch is mirrored.
				if( bodyMonster.StateContext.CurrentState is CharacterStateDamage )
				{
					if( IsOriginal || IsStandalone)
					{
						Idle(false);
					}
					ChangePlayMotion(GetMotionID.Damage);
				}
			}
		}

		return;
	}

	//--------------------------------------------------
	// 影の設定

	protected override void SetupShadow()
	{
		// 足回りに影を追加
		if( shadows.Count == 0 )
		{
			string[] boneNames = new string[] {
					"Root"
			};
			SearchShadows(boneNames, myTransform, ref shadows);
		}

		base.SetupShadow( 0.75f );		//半径変えず
	}

	//--------------------------------------------------
	//モーション

	// モーション変更
	void ChangePlayMotion( int id )
	{
		// Returns early when the motion is already playing. Update calls this every frame, so
		// without the check the cross-fade would restart on every frame.
		var name = GetMotionName(id);
		if( name == currentAnimationName )
		{
			return;
		}

		currentAnimationName = name;
		Motion.CrossFade(animation, currentAnimationName, -1.0f);
	}

	//--------------------------------------------------
	// 攻撃系関数

	//状態異常
	public override void Status( StatusData status )
	{
		//--状態異常は受けない
		return;
	}

	//ダメージ
	public override int Damage( DamageData damage )
	{
		//--本体がやられるのでダメージは受けない
		return 0;
	}

	//ダメージを与えて移動を押し出す
	protected override bool CanKnockBack()
	{
		//ノックバックなしで各モンスター固有のノックバック無効フラグを無視
		return false;
	}
	
	//--------------------------------------------------
	//ボス演出オンオフ判定

	public override bool IsShowNameBossAppear()
	{
		return false;
	}

	//--------------------------------------------------
	//画面端でどっち向いてるか判定状態オンオフ

	//画面端アイコン判定
	public override bool IsDisplayMinimap()
	{
		return false;
	}
}
