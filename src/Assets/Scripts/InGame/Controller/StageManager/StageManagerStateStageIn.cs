/*
 * Runs the stage-entry phase of the stage manager's state machine. Start resets characters, input
 * and per-stage flags, then picks an entry path: a first-stage gate-in camera, a scenario start, a
 * relay character change, a boss entrance or a plain cross-fade. Update then moves a private Step
 * value forward each frame, driven by camera animations, logos, observer waits and screen fades.
 * Fade callbacks such as OnCompleteFadeOut and OnCompleteStageInFade lead to OnCompleteColorIn,
 * which restores the UI and hands control to the playing, talking or talk-waiting state. In
 * synchronized coop, only the host or a single player may skip a camera, and the skip is broadcast
 * to the other players.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class StageManagerStateStageIn : StageManagerStateBase, ITimeMeasurementLog
{
	/// <summary>
	/// FadeWait does nothing by itself; it waits for a transition callback or a deferred action to
	/// move on.
	/// </summary>
	private enum Step { CameraAnime, BossApperLogo, FadeOut, FadeWait, RelayChangeCharacter, WaitObserver,}
	/// <summary>
	/// Until Start sets it, this holds the first member, CameraAnime, which does nothing while
	/// cam_anim is null.
	/// </summary>
	private Step step;
	/// <summary>
	/// The camera animation now playing. ChangeBossCamera replaces it, and DestroyCamera or OnExit
	/// removes it.
	/// </summary>
	private CameraAnimePlayer cam_anim;
	/// <summary>
	/// Set when the boss entrance camera starts, so UpdateCameraAnime takes the boss branch instead
	/// of the player branch.
	/// </summary>
	private bool isBossCameraPlayed = false;

	/// <summary>
	/// Returned by IsInputEnable; it stays false while a start talk is pending.
	/// </summary>
	private bool isInputEnable = false;


	/// <summary>
	/// Set through CompleteBossCamera and CompletePlayerCamera and read by UpdateCameraAnime to end
	/// the matching camera.
	/// </summary>
	private bool isCompleteBossCamera  { get; set; }
	private bool isCompletePlayerCamera{ get; set; }


	/// <summary>
	/// Enemy snapshot sorted in PlayBossEnterScene, reused later for boss logos and for stopping
	/// monster appeals.
	/// </summary>
	private List<Character> enemies = new List<Character>();
	private GameObject bossAppearLogRoot = null;
	/// <summary>
	/// The monster whose transform parents the boss camera; ChangeBossCamera acts only for this
	/// monster.
	/// </summary>
	private Monster appearCameraMonster = null;

	private InGameManager.Stage currentStageData = null;

	public bool StartComplete = false;

	/// <summary>
	/// Action held until every event observer is idle; the WaitObserver step runs it once and
	/// clears it.
	/// </summary>
	private Action m_OnPostWaitObserver = null;

	public StageManagerStateStageIn(StageManager sm) : base(sm) { }

	/// <summary>
	/// Builds the log fields [loadCount, downloadCount, "questId,difficulty", "cardId,..."],
	/// skipping invalid units. For example, 3 loads, 1 download, quest 100, difficulty 2 and valid
	/// cards 11 and 12 give ["3","1","100,2","11,12"]. It returns an empty list when InGameManager
	/// is not valid.
	/// </summary>
	List<string> ITimeMeasurementLog.CreateSendStringList(int loadCount, int downloadCount)
	{
		List<string> info = new List<string>();
		if (!InGameManager.IsValid())
		{
			return info;
		}
		info.Add(loadCount.ToString());
		info.Add(downloadCount.ToString());

		List<string> quest = new List<string>();
		quest.Add(GlobalDataManager.I.m_CurrentQuest.questId.ToString());
		quest.Add(((int)InGameManager.I.GetDifficulty()).ToString());
		info.Add(string.Join(",", quest.ToArray()));

		List<string> cards = new List<string>();
		List<UnitModel.Param> units = InGameManager.I.GetPlayerUnits();
		for (int i = 0; i < units.Count; i++)
		{
			if (units[i].IsValid())
			{
				cards.Add(units[i].Card.cardId.ToString());
			}
		}
		info.Add(string.Join(",", cards.ToArray()));
		return info;
	}

	/** ボスカメラ */
	public bool IsBossCameraPlayed
	{
		get { return isBossCameraPlayed; }
		private set { isBossCameraPlayed = value; }
	}

	public override int GetID()
	{
		return 2;
	}

	public override void OnEnter(IState prev_state)
	{
		// In coop, this marks the valid players as playing in-game and closes the coop status
		// dialog.
		bool coop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		if (coop)
		{
			CoopManager.I.SetValidPlayersStatus(CoopManager.ClientStatus.PLAY_INGAME);
			UIManager.I.CommonUI.CloseCoopStatusDialog();

			// 他のプレイヤーのキック処理が来るまでは自分の退室処理は無効にしておく
			CoopManager.I.IsEnableSelfKick = false;
		}
	}

	public override void Start()
	{
		Character mychara = CharacterManager.I.myChara;

		// チャージを0にする
		if (null != mychara)
		{
			UserController uc = mychara.controller as UserController;
			if (null != uc)
			{
				uc.ResetCharge();
			}
		}

		// ゲート移動関連の値をリセット
		{
			var charaList = CharacterManager.I.GetPlayers();
			// Each player with a Reborn component gets its reborn point moved to the stage reset
			// position.
			for (int i = 0; i < charaList.Count; ++i)
			{
				Player player = charaList[i] as Player;
				if (player == null) { continue; }
				if (player.Reborn == null) { continue; }
				player.Reborn.SetRebornPoint(
					StageManager.I.GetResetPosition(player), Quaternion.identity);
			}
		}

		GlobalDataManager.I.SaveApplicationData();

		// スキルカットインをリセット
		InGameManager.I.InGameUI.ResetSkillCutIn();
		// ブロックタイプをリセット
		InGameManager.I.ResetBlockType();

		// サーバー同期関連
		CoopManager.I.RemoveMovePackets();

		// Spawn時に意図せぬ音が鳴る事があるので、再生制限している
		InGameManager.I.ResetSpawnCheck();

		owner.UpdateEventTrigger(true);
		owner.StageEventListener.gameObject.SetActive(true);

		InGameManager.I.CleanupEventLogs();

		InGameManager.I.ClearSubBullet();

		// Every character gets gravity turned on; only living ones are set idle and have their
		// actions cancelled.
		List<Character> list = CharacterManager.I.GetCharas();
		for (int i = 0; i < list.Count; i++)
		{
			Character chara = list[i];
			if (chara == null) { continue; }
			chara.IsGravity = true;	// 跳ね返りばぐ用

			if (chara.IsDead())
			{
				continue;
			}

			chara.Idle();
			chara.ForceCancelAction();
		}

		currentStageData = InGameManager.I.GetCurrentStageData();

		// Entry path: first stage (scenario or gate-in camera), relay, boss map, or any other
		// stage.
		if (owner.IsFirstStage)
		{
			if (InGameManager.I.IsScenario)
			{
				if (IsStartTalkValid())
				{
					/** スタートトーク */
					InGameManager.I.virtualStick.SetVirtualStickDisp(false);
					InGameManager.I.virtualStick.HideMoveCircleForced();
					isInputEnable = false;
				}
				else
				{
					/** ゲートインアニメーションのみ */
					InGameManager.I.virtualStick.SetVirtualStickDisp(true);
					isInputEnable = true;
					owner.PlayStageInBGM();
				}

				// The scenario path calls OnCompleteColorIn right away instead of waiting for the
				// fade to end.
				TransitionManager.I.ColorIn(Color.black, 0.0f, 1.0f);
				OnCompleteColorIn();
			}
			else
			{
				InGameManager.I.InGameUI.gameObject.SetActive(false);

				// The in-game UI stays hidden during the gate-in camera; when the white colour-in
				// ends, the player's start voice plays.
				TransitionManager.I.ColorIn(Color.white, 0.0f, 1.0f, null, OnCompleteFirstStageColorIn);

				/** ゲートインアニメーション */
				cam_anim = CameraManager.I.CameraAnimationAddComponentWithRoot3D<CameraAnimePlayer>();
				GameObject camobj = null;
				// Quest start logo and tournament use their own logo and camera; any other case
				// shows the mission start logo with the map-in camera.
				if (InGameManager.I.CheckQuestLogo(InGameManager.QuestLogoType.Start))
				{
					InGameManager.I.SetupQuestLogo(InGameManager.QuestLogoType.Start);
					camobj = (GameObject)GameObject.Instantiate(ResourceManager.I.Load("Stage/Camera/anim_cam_mapin.prefab"));
				}
				else if (InGameManager.I.IsTournament)
				{
					InGameManager.I.SetupLogo(InGameManager.LogoType.TournamentStart, true);
					camobj = (GameObject)GameObject.Instantiate(ResourceManager.I.Load(InGameManager.I.generate.rankingEvent.startCamAsset));
				}
				else
				{
					InGameManager.I.SetupLogo(InGameManager.LogoType.MissionStart);
					camobj = (GameObject)GameObject.Instantiate(ResourceManager.I.Load("Stage/Camera/anim_cam_mapin.prefab"));
				}

				// カメラの基準点を決める
				Transform spawn_ref = mychara.transform;
				// The loop runs at most once and acts as a block that can be left early. The
				// camera is anchored to the character's "StartCamera" transform only for that one
				// card id, and only when the transform exists.
				for(;;)
				{
					Player player = mychara as Player;
					if (player == null) { break; }
					if (player.unit == null) { break; }
					if (player.unit.Card == null) { break; }
					if (player.unit.Card.cardId != 10203880) { break; }
					Transform tr = mychara.SearchTransform("StartCamera");
					if (tr == null) { break; }
					spawn_ref = tr;
					break;
				}

				// Without a camera object the step goes straight to FadeWait.
				if (camobj != null)
				{
					/** gaterインアニメあり */
					camobj.transform.parent = spawn_ref; // ゲートイン基準点の子供として登録
					cam_anim.IsAutoDestroy = false;
					cam_anim.SetAnim(camobj);
					cam_anim.Play();

					step = Step.CameraAnime;
				}
				else
				{
					/** カメラアニメーションなし */
					step = Step.FadeWait;
				}
				owner.PlayStageInBGM();
			}

			// Infinite or EventTower の場合の開演時キャプションを呼ぶ
			if (InGameManager.I.IsInfinite || InGameManager.I.IsEventTower)
			{
				PlayStageCaption();
			}

		}
		else if (InGameManager.I.IsRelay)
		{
			// リレーの場合の処理
			step = Step.RelayChangeCharacter;
		}
		else if (StageManager.I.Map.IsBoss)
		{
			/** ゲート演出 */
			PlayBossEnterScene(Color.black);
			owner.PlayStageInBGM();
		}
		else
		{
			// Later non-boss stages cross-fade and finish at once through OnCompleteColorIn.
			if (IsStartTalkValid())
			{
				/** スタートトーク */
				InGameManager.I.virtualStick.SetVirtualStickDisp(false);
				InGameManager.I.virtualStick.HideMoveCircleForced();
				isInputEnable = false;
			}
			else
			{
				/** ゲートインアニメーションなし */
				InGameManager.I.virtualStick.SetVirtualStickDisp(true);
				isInputEnable = true;
				owner.PlayStageInBGM();

				PlayStageCaption();
			}

			TransitionManager.I.CrossFadeIn(0.0f, 0.5f);
			OnCompleteColorIn();
		}

		InGameManager.I.RemoveRuleForceAllPlayer();
		InGameManager.I.RemovePlaceEffectForceAllPlayer();

		QuestTypeEventController quest_type_event_manager = InGameManager.I.QuestTypeEventController;
		if (quest_type_event_manager != null)
		{
			quest_type_event_manager.StageIn(owner.IsFirstStage);
		}

		// is a new stage
		if (InGameManager.I.stages.ContainsKey(currentStageData.data.stageId))
		{
			// Marks the stage as entered.
			InGameManager.I.stages[currentStageData.data.stageId].neverEnter = false;
		}

		foreach (Character chara in CharacterManager.I.characters)
		{
			if (chara == null) { continue; }
			chara.StageIn(owner.IsFirstStage);
		}

		// The three quest measurements are stopped with this object passed as their
		// ITimeMeasurementLog.
		if (TimeManager.IsValid())
		{
			TimeManager.I.StopMeasurement(TimeMeasurementLogModel.TypeId.CoopQuest, this);
			TimeManager.I.StopMeasurement(TimeMeasurementLogModel.TypeId.SingleQuest, this);
			TimeManager.I.StopMeasurement(TimeMeasurementLogModel.TypeId.DungeonQuest, this);
		}

		StartComplete = true;
	}

	private void OnCompleteFirstStageColorIn()
	{
		CharacterManager.I.myChara.PlayVoice(SoundManager.VoiceType.Start);
	}

	/// <summary>
	/// Hides HP bars and UI, fades in, and plays a boss entrance camera if one can be built.
	/// Otherwise it enables input and fades in over 2 seconds into OnCompleteColorIn.
	/// </summary>
	private void PlayBossEnterScene(Color colorIn)
	{
		// HPバーとUIを非表示にする
		UIManager.I.UIHpBars.SetActive(false);
		InGameManager.I.InGameUI.gameObject.SetActive(false);

		TransitionManager.I.ColorIn(colorIn, 0.0f, 1.0f);

		// ボスのカメラ準備
		enemies = new List<Character>(CharacterManager.I.GetEnemies());

		// ボス演出順を決める(優先順位、Boss→HP降順)
		if (enemies.Count > 0 && enemies.Count > 1)
		{
			// Bosses come before non-bosses, and higher HP comes first within each group. For
			// example, boss 500 HP, minion 900 HP and boss 800 HP sort to boss 800, boss 500,
			// minion 900. Sorting happens only with two or more enemies.
			enemies.Sort((a, b) =>
			{
				if (a.stageEnemyData.data.IsBoss() && !b.stageEnemyData.data.IsBoss())
				{
					return -1;
				}
				else if (!a.stageEnemyData.data.IsBoss() && b.stageEnemyData.data.IsBoss())
				{
					return 1;
				}

				if (a.Hp > b.Hp)
				{
					return -1;
				}
				else if (b.Hp > a.Hp)
				{
					return 1;
				}
				return 0;
			});
		}

		if (enemies.Count > 0)
		{
			cam_anim = CameraManager.I.CameraAnimationAddComponentWithRoot3D<CameraAnimePlayer>();
			cam_anim.IsAutoDestroy = false;

			Monster camCandidate = null;

			// ボスカメラ演出をするモンスターは一人のみ
			foreach (Character enemy in enemies)
			{
				// Every monster starts its appeal, and the first one that can show a name boss
				// appear becomes the camera candidate.
				Monster monster = enemy as Monster;
				if (monster == null) { continue; }

				// 初めて見つかったNameBossAppearできるボスタイプのボス優先
				if (camCandidate == null && monster.IsShowNameBossAppear())
				{
					camCandidate = monster;
				}

				monster.StartAppeal();
			}

			// ボスのカメラ演出
			UnityEngine.Object camobj_res = null;
			// 優先度の高いボスModelのカメラをロードする
			if (camCandidate != null)
			{
				// With no candidate, the map-in camera is parented to enemies[0], the top of the
				// sort order.
				camobj_res = camCandidate.GetAppearCameraResource();
			}
			else
			{
				camobj_res = ResourceManager.I.Load("Stage/Camera/anim_cam_mapin.prefab");
			}

			GameObject camobj = null;
			if (camobj_res != null)
			{
				camobj = (GameObject)GameObject.Instantiate(camobj_res);

				if (camobj != null)
				{
					// 親登録
					if (camCandidate != null)
					{
						camobj.transform.parent = camCandidate.myTransform;
						appearCameraMonster = camCandidate;
					}
					else
					{
						camobj.transform.parent = enemies[0].myTransform;
					}

					cam_anim.SetAnim(camobj);

					cam_anim.Play();
					step = Step.CameraAnime;
					IsBossCameraPlayed = true;
					isCompleteBossCamera = false;

					// The return skips the fallback fade below.
					SoundManager.I.Play(SoundManager.JINGLE.Bossbattle, false);
					return;

				}
			}
		}

		InGameManager.I.virtualStick.SetVirtualStickDisp(true);
		isInputEnable = true;

		TransitionManager.I.FadeIn(0.0f, 2.0f, null, OnCompleteColorIn);
		step = Step.FadeWait;
	}

	/** 演技上演出変更 */
	public void ChangeBossCamera(GameObject _camObj, Monster _monster)
	{
		// ステージインカメラ中で　呼び出し元のモンスターをカメラ基準にしていた時のみ
		if (cam_anim != null && _monster == appearCameraMonster && IsBossCameraPlayed)
		{
			// 停止
			cam_anim.Stop();
			// カメラ戻す
			cam_anim.ReturnBackCameraTransform();
			// 無効に
			cam_anim.enabled = false;
			// The old component is stopped, its camera transform restored, then disabled and
			// removed from CameraManager's list before a new player plays the given object. This
			// happens only while the boss camera runs and the caller is appearCameraMonster.
			CameraManager.I.CameraAnimationListRemove(cam_anim);

			cam_anim = CameraManager.I.CameraAnimationAddComponentWithRoot3D<CameraAnimePlayer>();
			cam_anim.IsAutoDestroy = false;

			cam_anim.SetAnim(_camObj);
			cam_anim.Play();
		}
	}
	public void CompleteBossCamera()
	{
		isCompleteBossCamera = true;
	}

	public void CompletePlayerCamera()
	{
		isCompletePlayerCamera = true;
	}

	/// <summary>
	/// This always returns this; the state change happens through owner.StateContext.SetState in
	/// OnCompleteColorIn.
	/// </summary>
	public override IState Update()
	{
		switch (step)
		{
			case Step.CameraAnime:
				UpdateCameraAnime();
				break;
			case Step.BossApperLogo:
				if (!InGameManager.I.IsPlayingLogo())
				{
					SetStepFadeOut();
				}
				break;
			// Waits until neither relay observer is busy. A boss map then starts the boss entrance
			// in white; otherwise it jumps straight to the fade-out completion.
			case Step.RelayChangeCharacter:
				if (IsCompleteRelayChangeCharacter())
				{
					if (owner.IsBossMap() == true)
					{
						// リレー中にボスのマップへ行った場合
						DestroyCamera();
						PlayBossEnterScene(Color.white);
					}
					else
					{
						step = Step.FadeWait;
						DestroyCamera();
						OnCompleteFadeOut();
					}
				}
				break;
			case Step.FadeOut:
				// The step changes first so the colour-out starts only once; OnCompleteFadeOut
				// continues the sequence.
				step = Step.FadeWait;
				TransitionManager.I.ColorOut(Color.white, 0.0f, 0.5f, null, OnCompleteFadeOut);
				break;
			case Step.FadeWait:
				break;
			case Step.WaitObserver:
				// If InGameEventObserver is not valid here, the step does not advance.
				if (InGameEventObserver.IsValid() && InGameEventObserver.I.IsAllObserverIdle())
				{
					Util.SafeInvoke(m_OnPostWaitObserver);
					m_OnPostWaitObserver = null;
				}
				break;
		}

		return this;
	}

	/** カメラアニメーション更新 */
	void UpdateCameraAnime()
	{
		// In the boss branch the flag alone ends the camera. In the player branch either the flag
		// or a finished animation ends it.
		if (cam_anim == null)
		{
			return;
		}

		// ボスカメラからプレイヤーカメラへの流れ
		if (IsBossCameraPlayed)
		{
			// ボスフラグ完了時
			if (isCompleteBossCamera)
			{
				OnCompleteBossCamera();
			}
			else
			{
				UpdateBossCamera();
			}
		}
		else
		{
			// プレイヤーカメラ完了時
			if (!isCompletePlayerCamera && !IsFinishPlayerCamera())
			{
				UpdatePlayerCamera();
			}
			else
			{
				OnCompletePlayerCamera();
			}
		}
	}


	/// <summary>
	/// Skipping uses a click or tap. In synchronized coop it is allowed only for the host or a
	/// single player, and then it is broadcast. A running start-up skill blocks it.
	/// </summary>
	private void UpdatePlayerCamera()
	{
		// スキップ処理が許可されているユーザーかを判定
		bool scip_enable = true;

		bool is_coop = CoopManager.IsSynchronize;
		if (is_coop)
		{
			scip_enable = (CoopManager.I.IsHostPlayer() || CoopManager.I.IsSinglePlayer());
		}

		// 開始演出スキルが呼ばれていたら、スキップ不可
		Player me_player = CharacterManager.I.myChara as Player;
		if (me_player != null && me_player.IsPlayingStartUpSkill)
		{
			scip_enable = false;
		}

		if (scip_enable && Input.GetMouseButtonDown(0))
		{
			CompletePlayerCamera();

			if (is_coop)
			{
				Coop_Model_StageInPlayerCamera model = new Coop_Model_StageInPlayerCamera();
				model.dest_object_id = 1001;
				CoopManager.I.SendInGameStatePacketBroadcast<Coop_Model_StageInPlayerCamera>(model);
			}
		}
	}


	private void OnCompletePlayerCamera()
	{
		// Fades out to white into OnCompleteStageInFade. It runs now if observers are missing or
		// idle; otherwise it waits in WaitObserver. Either way the step leaves CameraAnime, so
		// this runs once.
		m_OnPostWaitObserver = () =>
		{
			step = Step.FadeWait;
			TransitionManager.I.ColorOut(Color.white, 0.0f, 0.5f, null, OnCompleteStageInFade);
		};
		if (!InGameEventObserver.IsValid())
		{
			Util.SafeInvoke(m_OnPostWaitObserver);
			m_OnPostWaitObserver = null;
		}
		else if (InGameEventObserver.I.IsAllObserverIdle())
		{
			Util.SafeInvoke(m_OnPostWaitObserver);
			m_OnPostWaitObserver = null;
		}
		else
		{
			step = Step.WaitObserver;
		}
	}


	// ボス専用カメラ演出
	private void UpdateBossCamera()
	{
		// カメラアニメーションがまだ強制停止されていない場合
		if (!IsFinishPlayerCamera())
		{
			// スキップ処理が許可されているユーザーかを判定
			bool scip_enable = true;

			// While the animation plays, a permitted click completes the camera, records the skip
			// on the stage data and broadcasts it with the stage id. Stages marked
			// CantSkipBossAppear block skipping.
			bool is_coop = CoopManager.IsSynchronize;
			if (is_coop)
			{
				scip_enable = (CoopManager.I.IsHostPlayer() || CoopManager.I.IsSinglePlayer());
			}

			// スキップ不可のステージではカメラをスキップできないようにする
			if (currentStageData != null && currentStageData.CantSkipBossAppear)
			{
				scip_enable = false;
			}

			// 判定
			if (scip_enable)
			{
				if (Input.GetMouseButtonDown(0))
				{
					CompleteBossCamera();
					if (currentStageData != null)
					{
						currentStageData.IsSkipBossAppearCamera = true;
					}

					if (is_coop)
					{
						Coop_Model_StageInBossCamera model = new Coop_Model_StageInBossCamera();
						model.dest_object_id = 1001;
						model.StageId = InGameManager.I.currentStageId;
						CoopManager.I.SendInGameStatePacketBroadcast<Coop_Model_StageInBossCamera>(model);
					}
				}
			}
			else
			{
				// ボスカメラスキップ済みかをチェック
				if (currentStageData != null && currentStageData.IsSkipBossAppearCamera)
				{
					// A player who may not skip still completes the camera once the stage data
					// records a skip.
					CompleteBossCamera();
				}
			}
		}
		else
		{
			CompleteBossCamera();
		}
	}

	/// <summary>
	/// On a boss map, the logo shows only if HideBossAppear is false and every enemy allows the
	/// boss logo. One name entry is then added per enemy that shows its name. The step becomes
	/// BossApperLogo either way.
	/// </summary>
	private void OnCompleteBossCamera()
	{
		if (StageManager.I.Map.IsBoss)
		{
			bool allShowBossAppearLogo = true;
			if (currentStageData != null && currentStageData.HideBossAppear)
			{
				allShowBossAppearLogo = false;
			}
			else
			{
				foreach (Character enemy in enemies)
				{
					// ボスロゴAPIをtrueで返さないものが一体でもいたら画像は呼ばない
					if (!enemy.IsShowBossAppearLogo())
					{
						allShowBossAppearLogo = false;
						break;
					}
				}
			}

			// ボス出現ロゴ
			if (allShowBossAppearLogo)
			{
				if (InGameManager.I.CheckQuestLogo(InGameManager.QuestLogoType.BossAppear))
				{
					InGameManager.I.SetupQuestLogo(InGameManager.QuestLogoType.BossAppear);
				}
				else
				{
					InGameManager.I.SetupLogo(InGameManager.LogoType.BossApper);
				}
				bossAppearLogRoot = new GameObject("BossAppearLogRoot");
				bossAppearLogRoot.transform.parent = UIManager.I.UILogoRoot.transform;
				bossAppearLogRoot.transform.localPosition = new Vector3(0.0f, -300.0f, 0.0f);
				bossAppearLogRoot.transform.localScale = Vector3.one;

				// Indices are consecutive over shown enemies only: A (name), B (no name), C (name)
				// gives 0 and 1.
				int pos_index = 0;
				foreach (Character enemy in enemies)
				{
					if (!enemy.IsShowNameBossAppear())
					{
						continue;
					}

					InGameManager.I.AddBossAppearLog(bossAppearLogRoot.transform, pos_index, enemy, .5f);
					pos_index++;
				}
			}

			step = Step.BossApperLogo;
		}
		else
		{
			SetStepFadeOut();
		}
	}

	private bool IsCompleteRelayChangeCharacter()
	{
		bool flag = false;
		flag |= TowerRelayEventObserver.IsBusy();
		flag |= TournamentEventObserver.IsBusy();

		// True only when neither the tower relay nor the tournament observer is busy.
		return !flag;
	}

	/// <summary>
	/// Moves to FadeOut now, or defers it through WaitObserver while any observer is busy.
	/// </summary>
	private void SetStepFadeOut()
	{
		if (!InGameEventObserver.IsValid())
		{
			step = Step.FadeOut;
		}
		else if (!InGameEventObserver.I.IsAllObserverIdle())
		{
			step = Step.WaitObserver;
			m_OnPostWaitObserver = () =>
			{
				step = Step.FadeOut;
			};
		}
		else
		{
			step = Step.FadeOut;
		}
	}

	private void DestroyCamera()
	{
		// The camera transform is restored before the component is destroyed, and the field is
		// cleared so later calls do nothing.
		if (cam_anim != null)
		{
			cam_anim.ReturnBackCameraTransform();
			GameObject.Destroy(cam_anim);
			cam_anim = null;
		}
	}

	private void PlayStageCaption()
	{
		// EventTower で sCaption が無い時に空のキャプションを出してしまうのを防ぐ
		if (InGameManager.I.IsTowerAttack || InGameManager.I.IsTowerTimeAttack)
		{
			// Tower attack modes always set the stage caption, and Infinite uses the floor text.
			InGameManager.I.InGameUI.SetupStageCaption(owner.CurrentStage.data.sCaption);
		}
		else if(InGameManager.I.IsInfinite)
		{
			string txt = owner.CurrentStage.data.dFloor.txt;
			InGameManager.I.InGameUI.SetupStageCaption(txt);
		}
		else if (InGameManager.I.IsEventTower && !string.IsNullOrEmpty(owner.CurrentStage.data.sCaption))
		{
			InGameManager.I.InGameUI.SetupStageCaption(owner.CurrentStage.data.sCaption);
		}
	}

	/// <summary>
	/// Runs after the white fade that follows the gate-in camera. A boss map continues into the
	/// boss entrance; otherwise the stick is reset and the stage colours in.
	/// </summary>
	private void OnCompleteStageInFade()
	{
		DestroyCamera();
		InGameManager.I.CleanupLogo();

		if (StageManager.I.Map.IsBoss)
		{
			PlayBossEnterScene(Color.black);
		}
		else
		{
			InGameManager.I.virtualStick.SetVirtualStickDisp(true);
			InGameManager.I.virtualStick.HideMoveCircleForced();
			InGameManager.I.virtualStick.StickDirection = Vector2.zero;

			TransitionManager.I.ColorIn(Color.white, 0.0f, 1.0f);
			OnCompleteColorIn();
		}
	}

	private void OnCompleteFadeOut()
	{
		DestroyCamera();
		InGameManager.I.CleanupLogo();

		// ボスカメラ演出のスキップフラグを消す
		if (currentStageData != null)
		{
			// Clears the recorded skip so it does not carry into a later boss entrance on this
			// stage.
			currentStageData.IsSkipBossAppearCamera = false;
		}

		InGameManager.I.virtualStick.SetVirtualStickDisp(true);
		InGameManager.I.virtualStick.HideMoveCircleForced();
		InGameManager.I.virtualStick.StickDirection = Vector2.zero;

		TransitionManager.I.ColorIn(Color.white, 0.0f, 1.0f);
		OnCompleteColorIn();
	}

	private bool IsStartTalkValid()
	{
		// A talk runs only when its name is set, the quest is not cleared, and it has not been
		// started; OnCompleteColorIn sets isStartTalkCalled.
		return
			!string.IsNullOrEmpty(owner.CurrentStage.data.sTalk) &&
			!GlobalDataManager.I.m_CurrentQuest.IsCleared &&
			!owner.CurrentStage.isStartTalkCalled;
	}

	private void OnCompleteColorIn()
	{
		// Captured before being cleared so the adventure button still appears after the first
		// stage.
		bool isFirstStageTemporarily = owner.IsFirstStage;
		
		owner.IsFirstStage = false;

		// HP bars stay hidden only in scenario quests on non-boss maps.
		if (!InGameManager.I.IsScenario || StageManager.I.Map.IsBoss)
		{
			UIManager.I.UIHpBars.SetActive(true);
		}
		InGameManager.I.InGameUI.gameObject.SetActive(true);

		InGameManager.I.InGameUI.MiniMap.ApplyAllCursorCurrentVisible();

		foreach (Character enemy in enemies)
		{
			Monster monster = enemy as Monster;
			if (monster == null) { continue; }

			monster.StopAppeal();
		}

		if (!IsStartTalkValid()) {
			isInputEnable = true;
			owner.StateContext.SetState(new StageManagerStatePlaying(owner));

			if (isFirstStageTemporarily)
			{
				InGameManager.I.InGameUI.AppearAdventureBtn();
			}
		} else {
			// In GTSingle2p, a non-host player waits for the host instead of starting the talk.
			// Both branches mark the talk started before switching state.
			if (CoopManager.I.IsGTSingle2p && 
				CoopManager.I.RoomInfo.userLobby.hostUserId != GlobalDataManager.I.m_Player.info.id) {

				// ホスト待ちをします.
				StageManagerStateTalkWaiting nextState = new StageManagerStateTalkWaiting (owner);

				// トークが開始されたを通知します.
				owner.CurrentStage.isStartTalkCalled = true;

				owner.StateContext.SetState(nextState);
			} else {
				StageManagerStateTalking nextState = new StageManagerStateTalking(owner);
				nextState.talkName = owner.CurrentStage.data.sTalk;
				nextState.logType = StageManagerStateTalking.LogType.Start;
				// When the talk ends, BGM starts and the state moves to playing.
				nextState.OnTalkComplete = () => {
					owner.PlayStageInBGM();
					owner.StateContext.SetState(new StageManagerStatePlaying(owner), true);

					if (isFirstStageTemporarily)
					{
						InGameManager.I.InGameUI.AppearAdventureBtn();
					}
				};

				// トークが開始されたを通知します.
				owner.CurrentStage.isStartTalkCalled = true;

				owner.StateContext.SetState(nextState);
			}
		}
	}

	public override void OnExit(IState next_scene)
	{
		if (cam_anim != null)
		{
			GameObject.Destroy(cam_anim);
			cam_anim = null;
		}

		if (bossAppearLogRoot != null)
		{
			GameObject.Destroy(bossAppearLogRoot);
			bossAppearLogRoot = null;
		}

		// Starts an asynchronous garbage collection and records the playing time as the last
		// forced unload.
		if (InGameManager.IsValid())
		{
			// GCを実行する
			InGameManager.I.StartCoroutine(Util.GCCollectAsync());

			// 最後に強制アンロードした時間を記録する
			InGameManager.I.lastForceUnloadTime = InGameManager.I.playingTimer;
		}
	}

	public override bool IsInputEnable()
	{
		return isInputEnable;
	}

	bool IsFinishPlayerCamera()
	{
		// With no camera the animation counts as finished. Outside synchronized coop, a running
		// start-up skill keeps it unfinished after the animation stops.
		if (cam_anim != null)
		{
			if (cam_anim.IsPlaying())
			{
				return false;
			}

			// 開始演出スキルが呼ばれていたら、スキップ不可
			Player me_player = CharacterManager.I.myChara as Player;
			if (me_player != null && !CoopManager.IsSynchronize && me_player.IsPlayingStartUpSkill)
			{
				return false;
			}
		}

		return true;
	}
}
