/*
 * Drives a stage's event AI and a shared mission check. Setup loads an AIController, from
 * downloaded stage AI when the name starts with DL_ and from Resources otherwise. It hands the
 * controller to aiRuntimeController, then writes comma-separated args into parameters named Arg0,
 * Arg1 and so on. Each Update enables the AI only while StageManager is in its playing state, and
 * completes the mission once every quest enemy has no HP left and no active drop item remains. The
 * tutorial helpers stop time, show dialogs, movies or a simple talk with an animated finger, and
 * resume time on each path the player can end on.
 */
using System;
using UnityEngine;
using AISystem;

/// <summary>
/// ステージ上のイベントリスナー .
/// </summary>
public class StageEventListener : MonoBehaviour
{
	public AIRuntimeController aiRuntimeController;
	public int				result	= 0;

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup( string objectPath, string args )
	{
		// Cleared first, so if the load below returns null no controller from an earlier Setup
		// remains.
		aiRuntimeController.originalController = null;

		if( objectPath.StartsWith("DL_"))
		{
			// ダウンロードしたステージAIを読み込む
			var path = AssetModel.StageAI.GetAIAssetPath(objectPath);
			aiRuntimeController.originalController = (AIController)Singleton<ResourceManager>.I.Load(path);
		}
		else
		{
			// Names without the DL_ prefix resolve under Resources; for example, objectPath "Boss"
			// loads AISystem/StageEvent/Boss.
			var path = "AISystem/StageEvent";
			var resourcePath = path + "/" + objectPath;
			aiRuntimeController.originalController = (AIController)Resources.Load( resourcePath );
		}
		aiRuntimeController.SetAIController();
		//なんもないならパスします
		if( string.IsNullOrEmpty( args ) )
		{
			return;
		}

		//カンマで区切り、Arg0, Arg1... の名前でパラメータに値を設定する
		string[] returnArgs = args.Split( new[] { ',' } );

		// Entries map to names by position, and empty entries still use up an index. For args
		// "1.5,,abc", Arg0 gets "1.5", Arg1 gets "" and Arg2 gets "abc". Names with no matching
		// parameter are skipped.
		int cntArgs = 0;
		foreach( var item in returnArgs )
		{
			var argsKey = "Arg" + cntArgs.ToString();
			cntArgs++;

			// キーで変数の検索
			var parameter = aiRuntimeController.GetParameter( argsKey );
			if( null == parameter )
			{
				continue;
			}

			//パラメータの型に応じて値をセットします
			if( parameter as AISystem.FloatParameter )
			{
				float res = 0;
				if( float.TryParse( item, out res ) )
				{
					( parameter as AISystem.FloatParameter ).Value = res;
				}
			}

			if( parameter as AISystem.IntParameter )
			{
				int res = 0;
				if( int.TryParse( item, out res ) )
				{
					( parameter as AISystem.IntParameter ).Value = res;
				}
			}
			else if( parameter as AISystem.StringParameter )
			{
				( parameter as AISystem.StringParameter ).Value = item;
			}
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		// Checked every frame; in any other stage state the AI is disabled, so it stops whenever
		// the stage is not in play.
		if( Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying )
		{
			aiRuntimeController.enabled = true;

			// 共通の完了条件: クエストの敵をすべて倒し、そのドロップを拾い終えた (StageManager.IsFinishDropEffect と同じ見方)
			// 倒したフレームにクリアすると、ゲストにはクリアのパケットがとどめの当たりと同じフレームに届くことがあり、StageClear 中は当たりを処理しないので敵が倒れずドロップも出ない
			if( IsDestroyQuestEnemyAll() && !Singleton<StageManager>.I.dropItems.Exists( o => null != o && o.isActiveAndEnabled ) )
			{
				// Because this runs from Update, it is reached again on each frame that the state
				// stays playing and the condition still holds.
				Singleton<StageManager>.I.CompleteMission();
			}
		}
		else
		{
			aiRuntimeController.enabled = false;
		}
	}

	/// <summary>
	/// True when no enemy in any InGameManager stage has positive quest HP, and also true when
	/// there are no stages or no enemies.
	/// </summary>
	protected bool IsDestroyQuestEnemyAll()
	{
		foreach( var stage in Singleton<InGameManager>.I.stages )
		{
			foreach( var enemy in stage.Value.enemies )
			{
				if( enemy.questData.hp > 0 )
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Counts the enemies CharacterManager currently returns, unlike IsDestroyQuestEnemyAll, which
	/// reads the quest data of all stages.
	/// </summary>
	protected bool IsDestroyStageEnemyAll()
	{
		return 0 >= Singleton<CharacterManager>.I.GetEnemies(false).Count;
	}

	public bool IsDestroyEnemyGroup( int groupId )
	{
		return !Singleton<CharacterManager>.I.IsAliveEnemyGroup(groupId );
	}

	/// <summary>
	/// Zero HP counts as destroyed, matching the &gt; 0 test in IsDestroyQuestEnemyAll.
	/// </summary>
	private bool IsDestroyEnemy( int stageId, int enemyId )
	{
		var enemies = Singleton<InGameManager>.I.stages[stageId].enemies;

		return enemies[enemyId].questData.hp <= 0;
	}


	/// <summary>
	/// Reaching the given time exactly already counts as over.
	/// </summary>
	private bool IsQuestPlayingTimeOver( float time )
	{
		return Singleton<InGameManager>.I.playingTimer >= time;
	}

	//すべてのステージの宝箱が開いているか
	private bool IsOpenTreasureBoxQuestAll()
	{
		foreach( var stage in Singleton<InGameManager>.I.stages )
		{
			foreach( var treasureBox in stage.Value.treasureBoxs )
			{
				if( !treasureBox.isOpened )
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Checks only the current stage; a stage with no boxes returns true.
	/// </summary>
	private bool IsOpenTreasureBoxStageAll()
	{
		var treasureBoxs = Singleton<StageManager>.I.CurrentStage.treasureBoxs;

		foreach( var treasureBox in treasureBoxs )
		{
			if( !treasureBox.isOpened )
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Finds the box by spawn ID. If no box matches, it returns false, the same as for an unopened
	/// box.
	/// </summary>
	private bool IsOpenTreasureBox( int stagetId, int treasureId )
	{
		var treasureBoxs = Singleton<InGameManager>.I.stages[stagetId].treasureBoxs;

		foreach( var treasureBox in treasureBoxs )
		{
			if( treasureBox.data.spawnId == treasureId )
			{
				return treasureBox.isOpened;
			}
		}

		return false;
	}

	public void SetupTutorialMessage( string message )
	{
		OpenTutorialTalkEvent( message );
	}

	/// <summary>
	/// チュートリアル会話を開く.
	/// </summary>
	/// <param name="message">StageAI.arg0</param>
	public void OpenTutorialTalkEvent( string message )
	{
		// プレイヤーのチャージをリセット
		if( Singleton<CharacterManager>.I.myChara != null )
		{
			// The charge is reset before any message is handled, including one that matches no
			// case.
			var myPlayer = Singleton<CharacterManager>.I.myChara.controller as UserController;
			myPlayer.ResetCharge( false );
		}

		{
			// Unknown messages do nothing beyond the charge reset. Each case that stops time
			// resumes it on every path the player can end on.
			switch( message )
			{
			// 移動チュートリアル
			case "tutorial ingame move":
				// 時間を止める
				Singleton<TimeManager>.I.StopTimeScale();
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_MOVIE_MOVE ),
					( Dialog.Result sel ) =>
					{
						if( sel == Dialog.Result.Yes )
						{
							PlayMovie( "tutorial_move.mp4", () =>
								{
									// The move tutorial also re-enables the sleep timeout with 15
									// seconds on both answers; the skill tutorial does not.
									Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable( true, 15.0f );
									Singleton<TimeManager>.I.ResetTimeScaleFromStop();
								} );
						}
						else
						{
							Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable( true, 15.0f );
							Singleton<TimeManager>.I.ResetTimeScaleFromStop();
						}
					},
					false );
				break;

			// スキルチュートリアル
			case "tutorial ingame skill":
				// 時間を止める
				Singleton<TimeManager>.I.StopTimeScale();
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo,
					Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_MOVIE_SKILL ),
					( Dialog.Result sel ) =>
					{
						if( sel == Dialog.Result.Yes )
						{
							PlayMovie( "tutorial_skill.mp4", () =>
								{
									Singleton<TimeManager>.I.ResetTimeScaleFromStop();
								} );
						}
						else
						{
							Singleton<TimeManager>.I.ResetTimeScaleFromStop();
						}
					},
					false );
				break;
			
			// キャラチェンジチュートリアル
			case "tutorial ingame chara change":
				// 2人目のプレイヤー情報
				var member = Singleton<InGameManager>.I.InGameUI.playerInfos.Length < 2 ? null : Singleton<InGameManager>.I.InGameUI.playerInfos[1];
				if( member != null )
				{
					// 初回だけ
					if( ! Singleton<GlobalDataManager>.I.m_IsResetUser )
					{
						// 時間を止める
						Singleton<TimeManager>.I.StopTimeScale();

						var simpleTalk = this.CreateSimpleTalk( Singleton<UIManager>.I.SystemGUIParent.gameObject );

						{
							// 簡易会話の情報
							UI_SimpleTalk.OpenInfo info;
							{
								info = new UI_SimpleTalk.OpenInfo();
								{
									UI_SimpleTalk.PageInfo pageInfo;
									pageInfo = new UI_SimpleTalk.PageInfo();
									pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_QUEST_CHANGE_0 );
									pageInfo.SetCharacter( 10400010 );
									info.m_PageInfos.Add( pageInfo );
								}
								// 指を表示する
								{
									UI_SimpleTalk.PageInfo pageInfo;
									pageInfo = new UI_SimpleTalk.PageInfo();
									pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_QUEST_CHANGE_1 );
									pageInfo.SetCharacter( 10400010 );
									// Flips the window's vertical position for this page; for
									// example, y 100 becomes -100.
									pageInfo.m_WindowPos.y *= -1.0f;
									pageInfo.m_OnStart = () =>
										{
											var finger = CreateFinger( Singleton<UIManager>.I.SystemGUIParent );

											// The finger runs three tweens chained by oncomplete:
											// to a small offset above zero in 0.25 s, back to zero
											// in 0.25 s, then to the member in 0.5 s. The actions
											// are declared in reverse so each one can reference
											// the next. ignoretimescale keeps the finger moving
											// while time is stopped.
											var startPos = Vector3.up * 0.05f;
											var centerPos = Vector3.zero;
											var endPos = member.transform.position;
											finger.transform.position = Vector3.zero;
											System.Action rightMove = () =>
												{
													iTween.MoveTo( finger.gameObject, iTween.Hash(
														"position", endPos,
														"time", 0.5f,
														"easetype", iTween.EaseType.easeOutQuad,
														"ignoretimescale", true ) );
												};
											System.Action centerMove = () =>
												{
													iTween.MoveTo( finger.gameObject, iTween.Hash(
														"position", centerPos,
														"time", 0.25f,
														"easetype", iTween.EaseType.easeInQuad,
														"ignoretimescale", true,
														"oncomplete", rightMove ) );
												};
											System.Action leftMove = () =>
												{
													iTween.MoveTo( finger.gameObject, iTween.Hash(
														"position", startPos,
														"time", 0.25f,
														"easetype", iTween.EaseType.easeOutQuad,
														"ignoretimescale", true,
														"oncomplete", centerMove ) );
												};
											leftMove();
										};
									info.m_PageInfos.Add( pageInfo );
								}
							}
							// When the talk closes, the finger and talk are destroyed and time
							// resumes. This is the only place the pause for this case ends.
							simpleTalk.Open( info, () =>
								{
									this.DestroyFinger();	// 指を破棄
									Singleton<TimeManager>.I.ResetTimeScaleFromStop();	// 時間を戻す

									this.DestroySimpleTalk();
								} );
						}
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Without internet, shows an error and calls onComplete instead of playing. Otherwise, after
	/// the movie, Yes recurses to play it again and No calls onComplete, so onComplete runs once,
	/// on whichever path the player ends on.
	/// </summary>
	private void PlayMovie( string movieName, System.Action onComplete )
	{
		// ネットワーク未接続時はエラーダイアログを表示する
		if( Application.internetReachability == NetworkReachability.NotReachable )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(
				Dialog.Type.OK,
				App.Network.Error.NotConnectInternet,
				( Dialog.Result sel ) =>
				{
					if( onComplete != null ) onComplete();
				} );
			return;
		}
		Util.PlayFullScreenMovie( movieName );
		// もういちどみる？
		Singleton<UIManager>.I.CommonUI.OpenDialog(
			Dialog.Type.YesNo,
			Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TUTO_TALK_MOVIE_AGAIN ),
			( Dialog.Result sel ) =>
			{
				if( sel == Dialog.Result.Yes )
				{
					this.PlayMovie( movieName, onComplete );
				}
				else
				{
					if( onComplete != null ) onComplete();
				}
			},
			false );
	}

	#region 描画系

	/// <summary>
	/// チュートリアル用の簡易会話プレハブを生成
	/// </summary>
	private UI_SimpleTalk CreateSimpleTalk( GameObject parent )
	{
		// Destroys any existing talk first so only one instance exists. The new one is parented
		// under the given object with unit local scale.
		this.DestroySimpleTalk();

		var prefab = Resources.Load( "UI/Prefabs/UI_SimpleTalk" ) as GameObject;
		var gameObject = GameObject.Instantiate( prefab ) as GameObject;
		gameObject.transform.parent = parent.transform;
		gameObject.transform.localScale = Vector3.one;

		m_SimpleTalk = gameObject.GetComponent<UI_SimpleTalk>();
		return m_SimpleTalk;
	}

	private void DestroySimpleTalk()
	{
		if( m_SimpleTalk != null )
		{
			GameObject.Destroy( m_SimpleTalk.gameObject );
			m_SimpleTalk = null;
		}
	}

	/// <summary>
	/// チュートリアル用の指プレハブを生成
	/// </summary>
	private UI_Finger CreateFinger( GameObject parent )
	{
		// Like CreateSimpleTalk, it replaces any previous finger; it also resets the local
		// position to zero so the tweens start from the parent's origin.
		this.DestroyFinger();

		var prefab = Resources.Load( "UI/Prefabs/UI_Finger" ) as GameObject;
		var gameObject = GameObject.Instantiate( prefab ) as GameObject;
		gameObject.transform.parent = parent.transform;
		gameObject.transform.localScale = Vector3.one;
		gameObject.transform.localPosition = Vector3.zero;

		m_Finger = gameObject.GetComponent<UI_Finger>();
		return m_Finger;
	}

	private void DestroyFinger()
	{
		if( m_Finger != null )
		{
			GameObject.Destroy( m_Finger.gameObject );
			m_Finger = null;
		}
	}

	#endregion
	/// <summary>
	/// Hold the single live talk and finger instances. The Create methods set them and the Destroy
	/// methods null them again.
	/// </summary>
	private UI_SimpleTalk	m_SimpleTalk	= null;
	private UI_Finger		m_Finger		= null;
}
