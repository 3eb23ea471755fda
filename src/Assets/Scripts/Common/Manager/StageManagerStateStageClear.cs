/*
 * Runs the stage-clear sequence as one state of the stage manager's state machine. Start ends
 * combat by cleaning up players, enemies and stage targets, settles result values, and picks a
 * jingle and logo from compMissionVariety. It then goes straight to a fade, or sets the first step
 * for Update: Appeal in coop, In otherwise. Update moves frame by frame through Appeal, In,
 * WinMotion and CompleteLogo, and the infinite-dungeon branch hands control to coroutines that
 * write the same step and timer fields. Every path ends in a fade whose callback,
 * OnCompleteFadeOut, switches to StageManagerStatePreResult, and OnExit then does the final
 * cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageManagerStateStageClear : StageManagerStateBase
{
	private enum Step
	{
		Prepare,
		Appeal,
		In,
		WinMotion,
		CompleteLogo,
		FadeOut,
		InifinitDungeonGoToNextFloor,
		Max
	}

	/// <summary>
	/// The values line up with the int compMissionVariety property by declaration order, so 1 is
	/// Simple, 5 is RacingGoal and 6 is InfiniteDungeon in the comparisons below.
	/// </summary>
	private enum CompMissionVariety
	{
		NormalVictory,
		Simple,
		TowerAttackFinishNoPlayer,
		TowerAttackFinishNoTime,
		TowerAttackComplete,
		RacingGoal,
		InfiniteDungeon,
		ScoreAttackNoTime,
		TournamentFinish,
		RaidNoTime,
		Max
	}

	/// <summary>
	/// Length of the coop appeal step in seconds. Update compares against the same value, written
	/// as the literal 10f.
	/// </summary>
	public const float APPEAL_TIME_LENGTH = 10f;

	/// <summary>
	/// Chooses the Update branch. Start, Update, EndFade and the infinite-dungeon coroutine all
	/// write it. Nothing in Update reacts to FadeOut, so the state idles until the fade callback
	/// fires.
	/// </summary>
	private StageManagerStateStageClear.Step step;

	/// <summary>
	/// One timer reused by several steps: the appeal countdown, the win-motion and logo waits, and
	/// the infinite-dungeon run, which sets it to 6 to cut the logo wait short.
	/// </summary>
	private float timer;

	private CameraAnimePlayer cameraAnimePlayer;

	/// <summary>
	/// Filled from outside. It is copied into the result only on coop clients that do not own the
	/// room.
	/// </summary>
	public int[] destroyEnemyIds;

	/// <summary>
	/// The character that performs the win pose: the local character, or the helper for one event
	/// code.
	/// </summary>
	private Character appearlChara;

	/// <summary>
	/// Starts true, so the In step does not wait in solo play. Start clears it in coop, and the
	/// Appeal step sets it again once the appeal time runs out.
	/// </summary>
	private bool isCoopWaitComplete = true;

	/// <summary>
	/// Boat objects the players ride, gathered in Start and hidden when the win motion starts.
	/// </summary>
	private List<GameObject> m_hideObject = new List<GameObject>();

	/// <summary>
	/// Transform of the infinite-dungeon goal object. It is set only when such a goal exists, which
	/// is also the only case that selects variety 6.
	/// </summary>
	private Transform stepDown;

	/// <summary>
	/// Stage BGM id saved in Start. It is compared with each jingle or result BGM so a track that
	/// is already playing is not stopped or restarted.
	/// </summary>
	private string nowStageBgmId;

	/// <summary>
	/// Reset to false in Start. Set from outside to end the WinMotion wait before its 4 second
	/// limit.
	/// </summary>
	public bool IsEndWinMotion
	{
		get;
		set;
	}

	public bool IsSimple
	{
		get;
		set;
	}

	/// <summary>
	/// Holds a CompMissionVariety value as an int. Start can overwrite it with 6 for the infinite
	/// dungeon.
	/// </summary>
	public int compMissionVariety
	{
		get;
		set;
	}

	/// <summary>
	/// These synced values are copied into InGameManager only when this client is in coop but is
	/// not the room owner.
	/// </summary>
	public float questGameRestTime
	{
		get;
		set;
	}

	public int questGameClearFloor
	{
		get;
		set;
	}

	public int raidBossTotalDamage
	{
		get;
		set;
	}

	public QuestPlayingDataController.BestPraiseResultData bestData
	{
		get;
		set;
	}

	public StageManagerStateStageClear(StageManager sm)
		: base(sm)
	{
	}

	public override int GetID()
	{
		return 7;
	}

	/// <summary>
	/// Order matters here: synced values are written before the Decision calls run, and PlayingTime
	/// is read after them. Copied lists are used wherever objects are destroyed during the loop.
	/// </summary>
	public override void Start()
	{
		Util.SafeInvoke(Singleton<InGameManager>.I.OnCompleteMission);
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.QuestTypeEventController != null)
		{
			Singleton<InGameManager>.I.QuestTypeEventController.OnQuestCleared();
		}
		if (Singleton<InGameManager>.I.IsInfinite)
		{
			// Finds the goal through a type test on the stage objects. Without one, the infinite
			// quest keeps its previous variety.
			StageObject stageObject = Singleton<StageManager>.I.stageObjects.Find((StageObject obj) => obj is InfinitDungeonGoal);
			if (stageObject != null)
			{
				this.stepDown = stageObject.myTransform;
				this.compMissionVariety = 6;
			}
		}
		Singleton<InGameManager>.I.ClearMessageDialog();
		QuickTimeEventManager quickTimeEventManager = Singleton<InGameManager>.I.QuickTimeEventManager;
		if (quickTimeEventManager != null)
		{
			quickTimeEventManager.EventEnd();
		}
		Singleton<GlobalDataManager>.I.SaveAndClearInGameKey();
		// Clients that are not the room owner take the owner's rest time, cleared floor, raid
		// damage and best data from the properties. This happens before the Decision calls below
		// run.
		if (Singleton<CoopManager>.I.IsCoop && !Singleton<CoopManager>.I.IsRoomOwner())
		{
			Singleton<InGameManager>.I.QuestGameRestTime = this.questGameRestTime;
			Singleton<InGameManager>.I.TowerAttackFloorLevelCleared = this.questGameClearFloor;
			Singleton<InGameManager>.I.result.TotalDamageAmountToRaidBoss = (XorInt)this.raidBossTotalDamage;
			if (Singleton<InGameManager>.I.QuestPlayingDataCtrl != null)
			{
				Singleton<InGameManager>.I.QuestPlayingDataCtrl.BestData = new QuestPlayingDataController.BestPraiseResultData?(this.bestData);
			}
			this.SyncDestroyEnemyIds();
		}
		Singleton<InGameManager>.I.DecisionTimeAttackRestTime();
		Singleton<InGameManager>.I.DecisionTowerAttack();
		Singleton<InGameManager>.I.DecisionRacing();
		Singleton<InGameManager>.I.DecisionMonthlyBossRestTime();
		// Seconds to milliseconds, truncated: a playingTimer of 83.2504 gives 83250.
		Singleton<InGameManager>.I.result.PlayingTime = (int)(Singleton<InGameManager>.I.playingTimer * 1000f);
		Singleton<InGameManager>.I.result.TotalBaseCount = Singleton<StageManager>.I.GetDefenceEncampmentBattleStoneNum();
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isCoop4 = isCoop && Singleton<CoopManager>.I.IsCoop4;
		// The virtual stick and in-game UI stay usable only in coop, where players can still move
		// during the appeal step.
		Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(isCoop);
		this.nowStageBgmId = Singleton<StageManager>.I.GetBgmId(Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId].map);
		// When the stage BGM is already the victory jingle, the music keeps playing. The default
		// branch below also skips replaying the jingle in that case.
		bool isVictoryJingleStageBgm = this.nowStageBgmId == Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.VictoryJingle;
		if (!isVictoryJingleStageBgm)
		{
			Singleton<StageManager>.I.StopBGM(0f);
		}
		using (List<StageObject>.Enumerator enumerator = Singleton<StageManager>.I.stageObjects.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				StageObject current = enumerator.Current;
				if (!(null == current))
				{
					current.SetupIcon(UI_Life.IconType.None);
				}
			}
		}
		// Loops over a copy, not the live target list, while DestroyObject runs. Objects that are
		// not PlacementObjects are always destroyed, and PlacementObjects only when
		// IsStageClearDestory is set.
		List<StageObject> breakTargets = new List<StageObject>(Singleton<StageManager>.I.GetAliveBreakTargetObject());
		using (List<StageObject>.Enumerator enumerator = breakTargets.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				StageObject current = enumerator.Current;
				if (!(null == current))
				{
					PlacementObject placementObject = current as PlacementObject;
					if (!(placementObject != null) || placementObject.IsStageClearDestory)
					{
						Singleton<StageManager>.I.DestroyObject(current);
					}
				}
			}
		}
		// Racing goal (5) keeps its defence targets. The same check below keeps controllers and
		// skips the idle pose.
		if (this.compMissionVariety != 5)
		{
			List<StageObject> defenceTargets = new List<StageObject>(Singleton<StageManager>.I.GetAliveDefenceTargetObject());
			using (List<StageObject>.Enumerator enumerator = defenceTargets.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					StageObject current = enumerator.Current;
					if (!(null == current))
					{
						PlacementObject placementObject = current as PlacementObject;
						if (!(placementObject != null) || placementObject.IsStageClearDestory)
						{
							Singleton<StageManager>.I.DestroyObject(current);
						}
					}
				}
			}
		}
		using (List<Character>.Enumerator enumerator = Singleton<CharacterManager>.I.GetPlayers().GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Character current = enumerator.Current;
				Player player = current as Player;
				bool isEnemyPuppet;
				if (null != player)
				{
					// Read before ClearPuppet, so the HP refill below uses the value from before
					// the puppet was cleared.
					isEnemyPuppet = player.IsEnemyPuppet;
					player.ClearPuppet();
					player.IsTargetable = true;
					player.RemoveAllMentalUpsage(true);
					player.RemoveShieldLevelBuff();
					player.RemoveShieldDisable();
					if (player.IsBurstDriving())
					{
						player.AbortBurstDrive();
					}
					if (isEnemyPuppet)
					{
						player.Hp = player.MaxHp;
					}
					CharacterStateMountableCar characterStateMountableCar = player.StateContext.CurrentState as CharacterStateMountableCar;
					if (characterStateMountableCar != null && characterStateMountableCar.IsMountedObjectType(MountableCar.MountableObjectType.Boat))
					{
						this.m_hideObject.Add(characterStateMountableCar.MountedObject.gameObject);
					}
				}
				// Solo play removes player control now. In coop, control stays through the appeal
				// and is removed when the Appeal step ends.
				if (!isCoop && null != current.controller)
				{
					if (this.compMissionVariety != 5)
					{
						UnityEngine.Object.Destroy(current.controller);
						current.controller = null;
					}
				}
				// Each CharacterStatus gets PreDestroy before Destroy.
				CharacterStatus[] components = current.GetComponents<CharacterStatus>();
				foreach (CharacterStatus characterStatus in components)
				{
					if (characterStatus != null)
					{
						characterStatus.PreDestroy();
						UnityEngine.Object.Destroy(characterStatus);
					}
				}
				if (player.OverFlowHp != null)
				{
					player.OverFlowHp.End(true);
				}
				if (!current.IsDead())
				{
					if (this.compMissionVariety != 5)
					{
						current.Idle(false);
					}
				}
			}
		}
		// Every enemy GameObject is destroyed outright.
		List<Character> enemies = Singleton<CharacterManager>.I.GetEnemies(true);
		if (enemies != null)
		{
			using (List<Character>.Enumerator enumerator = enemies.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Character current = enumerator.Current;
					UnityEngine.Object.Destroy(current.gameObject);
				}
			}
		}
		if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsStageTalkEventQuest && Singleton<InGameManager>.I.InGameUI.ui_stageTalkEvent != null)
		{
			Singleton<InGameManager>.I.InGameUI.ui_stageTalkEvent.ResetData();
		}
		Singleton<InGameManager>.I.InGameUI.pauseButton.SetActive(false);
		if (isCoop4 && Singleton<InGameManager>.I.IsValidCoopQuestRetry())
		{
			Singleton<InGameManager>.I.InGameUI.ShowRensenButton();
		}
		else
		{
			Singleton<InGameManager>.I.InGameUI.HideSideButtons();
		}
		Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(isCoop);
		if (Singleton<InGameManager>.I.InGameUI.PauseMenu != null)
		{
			if (Singleton<InGameManager>.I.InGameUI.PauseMenu.Option != null)
			{
				Singleton<InGameManager>.I.InGameUI.PauseMenu.Option.Close();
			}
			Singleton<InGameManager>.I.InGameUI.PauseMenu.OnClickClose();
		}
		Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);
		this.appearlChara = Singleton<CharacterManager>.I.myChara;
		// Event code 1 makes the helper pose instead of the local character, but only when a
		// helper exists.
		if (Singleton<GlobalDataManager>.I.m_CurrentQuest.eventCode == 1 && Singleton<CharacterManager>.I.helper != null)
		{
			this.appearlChara = Singleton<CharacterManager>.I.helper;
		}
		// Skip path: no logo or pose. The other characters are hidden and the fade starts at once,
		// so Update never runs a step other than FadeOut.
		if (this.IsSimple || this.appearlChara == null || this.compMissionVariety == 1 || Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.IsSkipClearAction)
		{
			this.InvisibleOtherChara();
			Singleton<TransitionManager>.I.FadeOut(0f, 1f, null, new Action(this.OnCompleteFadeOut));
			this.step = StageManagerStateStageClear.Step.FadeOut;
		}
		else
		{
			// Picks the sound effect and logo by variety. Cases 2 and 3 share Finish, 7 and 9
			// share the victory jingle with Finish, and the default covers NormalVictory and any
			// unlisted value.
			switch (this.compMissionVariety)
			{
			case 2:
			case 3:
				Singleton<SoundManager>.I.Play(SoundManager.SE.tower_finish, false, 0f);
				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.Finish, false);
				break;
			case 4:
				Singleton<SoundManager>.I.Play(SoundManager.SE.tower_complete, false, 0f);
				if (Singleton<InGameManager>.I.CheckQuestLogo(InGameManager.QuestLogoType.Victory))
				{
					Singleton<InGameManager>.I.SetupQuestLogo(InGameManager.QuestLogoType.Victory, false);
				}
				else
				{
					Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.Victory, false);
				}
				break;
			case 5:
				Singleton<SoundManager>.I.Play(SoundManager.SE.racing_goal, false, 0f);
				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.RacingGoal, false);
				break;
			case 6:
			{
				string victoryJingle = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.VictoryJingle;
				if (!string.IsNullOrEmpty(victoryJingle))
				{
					Singleton<SoundManager>.I.PlaySE(victoryJingle, false, 0f, true, true);
				}
				else
				{
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Victory, false);
				}
				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.DungeonNext, false);
				break;
			}
			case 7:
			case 9:
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Victory, false);
				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.Finish, false);
				break;
			case 8:
				Singleton<SoundManager>.I.Play(SoundManager.SE.tower_complete, false, 0f);
				Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.Finish, false);
				break;
			default:
			{
				string victoryJingle2 = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.VictoryJingle;
				if (!string.IsNullOrEmpty(victoryJingle2))
				{
					if (!isVictoryJingleStageBgm)
					{
						Singleton<SoundManager>.I.PlaySE(victoryJingle2, false, 0f, true, true);
					}
				}
				else
				{
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Victory, false);
				}
				// Logo priority: a registered quest Victory logo, then the built-in Victory logo
				// when vLogoPath is empty, then an external logo loaded from that path.
				string vLogoPath = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.vLogoPath;
				if (Singleton<InGameManager>.I.CheckQuestLogo(InGameManager.QuestLogoType.Victory))
				{
					Singleton<InGameManager>.I.SetupQuestLogo(InGameManager.QuestLogoType.Victory, false);
				}
				else if (string.IsNullOrEmpty(vLogoPath))
				{
					Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.Victory, false);
				}
				else
				{
					// Scale cancels the UI root scale and applies the height ratio. For example, a
					// root scale of 0.0025 with ratio 1 gives 400.
					Vector3 localScale = Vector3.one * (1f / Singleton<UIManager>.I.UIRoot.transform.localScale.x) * Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
					Singleton<InGameManager>.I.SetUpExternalLogo(AssetModel.Quest.GetLogoAssetPath(vLogoPath), localScale);
				}
				break;
			}
			}
			if (isCoop)
			{
				Singleton<CoopManager>.I.CloseCoopDialogs();
				Singleton<CoopManager>.I.ShowAppealTimeMessage();
				// Marks this client as cleared and holds the In step until the appeal countdown
				// finishes.
				Singleton<CoopManager>.I.GetLocalClientInfo().status = CoopManager.ClientStatus.CLEAR;
				this.isCoopWaitComplete = false;
				this.step = StageManagerStateStageClear.Step.Appeal;
				bool isBgmPlayed = false;
				// Clear BGM fallback: the quest's CoopClearBGM, then CoopManager's bgmNameClear,
				// then the generic Song BGM.
				string bgmName = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.CoopClearBGM;
				if (!string.IsNullOrEmpty(bgmName))
				{
					Singleton<SoundManager>.I.Play(bgmName, true, null, false);
					isBgmPlayed = true;
				}
				else
				{
					bgmName = Singleton<CoopManager>.I.bgmNameClear;
					if (!string.IsNullOrEmpty(bgmName))
					{
						Singleton<SoundManager>.I.Play(bgmName, true, null, false);
						isBgmPlayed = true;
					}
				}
				if (!isBgmPlayed)
				{
					Singleton<SoundManager>.I.Play(SoundManager.BGM.Song, true, null, false, -1f);
				}
			}
			else
			{
				this.step = StageManagerStateStageClear.Step.In;
			}
		}
		this.IsEndWinMotion = false;
		// Outside monthly-boss quests, every remaining drop is collected at once and the list is
		// emptied.
		if (!Singleton<InGameManager>.I.IsMonthlyBoss)
		{
			for (int j = 0; j < base.owner.dropItems.Count; j++)
			{
				DropItem dropItem = base.owner.dropItems[j];
				dropItem.ItemGet();
			}
			base.owner.dropItems.Clear();
			this.timer = 0f;
		}
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			Singleton<CoopManager>.I.IsEnableSelfKick = false;
		}
	}

	/// <summary>
	/// Only overwrites the result when at least one id arrived, so an empty or null array leaves
	/// the existing list as it is.
	/// </summary>
	private void SyncDestroyEnemyIds()
	{
		if (this.destroyEnemyIds != null && this.destroyEnemyIds.Length > 0)
		{
			Singleton<InGameManager>.I.result.destroyEnemyIds = Util.IntArrayToXorIntList(this.destroyEnemyIds);
		}
	}

	/// <summary>
	/// Hides every helper and the local character except appearlChara, so only the posing character
	/// stays visible.
	/// </summary>
	private void InvisibleOtherChara()
	{
		using (IEnumerator<Character> enumerator = ((IEnumerable<Character>)Singleton<CharacterManager>.I.helpers).GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Character current = enumerator.Current;
				if (current != null && current != this.appearlChara)
				{
					current.gameObject.SetActive(false);
				}
			}
		}
		if (Singleton<CharacterManager>.I.myChara != null && Singleton<CharacterManager>.I.myChara != this.appearlChara)
		{
			Singleton<CharacterManager>.I.myChara.gameObject.SetActive(false);
		}
	}

	public override IState Update()
	{
		switch (this.step)
		{
		case StageManagerStateStageClear.Step.Appeal:
			// Counts up with 3D delta time. DrawRemainingTime receives the elapsed time and the 10
			// second limit.
			this.timer += Singleton<TimeManager>.I.DeltaTime3D;
			Singleton<InGameManager>.I.DrawRemainingTime(this.timer, 10f);
			// Stage-clear placement targets are removed only after the logo has finished, and this
			// is checked again every frame.
			if (!Singleton<InGameManager>.I.IsPlayingLogo())
			{
				List<StageObject> stageObjects = new List<StageObject>(Singleton<StageManager>.I.stageObjects);
				using (List<StageObject>.Enumerator enumerator = stageObjects.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						StageObject current = enumerator.Current;
						PlacementObject placementObject = current as PlacementObject;
						if (!(null == placementObject))
						{
							if (placementObject.IsBreakTarget || placementObject.IsDefenceTarget)
							{
								if (placementObject.IsStageClearDestory)
								{
									Singleton<StageManager>.I.DestroyObject(placementObject);
								}
							}
						}
					}
				}
			}
			// When the appeal ends, the music stops, the UI is hidden and friends lose their
			// controllers and return to idle. Then the In step may run.
			if (10f < this.timer)
			{
				Singleton<StageManager>.I.StopBGM(0f);
				this.step = StageManagerStateStageClear.Step.In;
				Singleton<InGameManager>.I.virtualStick.gameObject.SetActive(false);
				Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(false);
				using (List<Character>.Enumerator enumerator = Singleton<CharacterManager>.I.GetFriends(null).GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Character current = enumerator.Current;
						current.SetActiveUIName(false);
						if (null != current.controller)
						{
							UserController userController = this.appearlChara.controller as UserController;
							if (userController != null)
							{
								userController.ResetCharge(false);
							}
							UnityEngine.Object.Destroy(current.controller);
							current.controller = null;
						}
						if (!current.IsDead())
						{
							current.Idle(false);
						}
					}
				}
				this.isCoopWaitComplete = true;
				Singleton<CoopManager>.I.SetInGameCleared();
			}
			break;
		case StageManagerStateStageClear.Step.In:
			// Waits for the logo and for the coop appeal. In solo play isCoopWaitComplete is
			// already true.
			if (!Singleton<InGameManager>.I.IsPlayingLogo() && this.isCoopWaitComplete)
			{
				using (List<Character>.Enumerator enumerator = Singleton<CharacterManager>.I.GetCharas().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Character current = enumerator.Current;
						if (!(null == current))
						{
							current.RemoveAllBullets(false);
						}
					}
				}
				List<StageObject> stageObjects = new List<StageObject>(Singleton<StageManager>.I.stageObjects);
				using (List<StageObject>.Enumerator enumerator = stageObjects.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						StageObject current = enumerator.Current;
						PlacementObject placementObject = current as PlacementObject;
						if (!(null == placementObject))
						{
							if (placementObject.IsBreakTarget || placementObject.IsDefenceTarget)
							{
								if (placementObject.IsStageClearDestory)
								{
									Singleton<StageManager>.I.DestroyObject(placementObject);
								}
							}
						}
					}
				}
				// Tower finishes (2 and 3) skip the pose and fade straight out.
				if (this.compMissionVariety == 2 || this.compMissionVariety == 3)
				{
					this.EndFade();
					break;
				}
				if (this.compMissionVariety == 5)
				{
					this.appearlChara.MoveSpeedCoefficient = 1f;
					// Racing turns the character 30 degrees from its target rotation for the pose.
					this.appearlChara.transform.rotation = this.appearlChara.TargetRotate * Quaternion.Euler(0f, -30f, 0f);
				}
				if (this.compMissionVariety == 6)
				{
					this.stepDown.gameObject.SetActive(true);
					Transform stepDownTransform = this.stepDown.transform;
					// A character that is dead with 0 HP gets 1 HP and an idle state, so it can
					// run or pose.
					if (this.appearlChara.IsDead() && this.appearlChara.Hp == 0)
					{
						this.appearlChara.Hp = 1;
						this.appearlChara.Idle(false);
					}
					// Puts the character 5 units along the goal's right axis and faces it toward
					// the goal. The coroutine then runs it forward into the goal.
					this.appearlChara.myTransform.position = stepDownTransform.position + stepDownTransform.right * 5f;
					Vector3 lookDirection = (stepDownTransform.position - this.appearlChara.myTransform.position).normalized;
					this.appearlChara.TargetRotate = Quaternion.LookRotation(lookDirection, Vector3.up);
					this.appearlChara.myTransform.rotation = this.appearlChara.TargetRotate;
					this.appearlChara.PlayMotionRun();
					this.timer = 0f;
					this.step = StageManagerStateStageClear.Step.InifinitDungeonGoToNextFloor;
					Singleton<StageManager>.I.StartCoroutine(this.InifinitDungeonGotoNextFloor());
				}
				else if (this.compMissionVariety == 8)
				{
					this.EndFade();
				}
				else
				{
					this.timer = 0f;
					this.step = StageManagerStateStageClear.Step.WinMotion;
					// Probes 16 horizontal rays from waist height to find open space for the
					// camera and pose. A ray that hits nothing within 100 units wins at once;
					// otherwise the farthest hit wins.
					int rayCount = 16;
					float angleStep = 360f / (float)rayCount;
					float maxDistance = 0f;
					float angle = 0f;
					float bestAngle = 0f;
					for (int i = 0; i < rayCount; i++)
					{
						// Alternates sign over multiples of 45 degrees: i = 0 gives 0, i = 2 gives
						// 45, i = 3 gives -45, i = 4 gives 90, and so on.
						angle = angleStep * 2f * (float)(i / 2) * (float)((i % 2 != 0) ? -1 : 1);
						Vector3 rayOrigin = this.appearlChara.transform.position + Vector3.up * 0.5f;
						Vector3 rayDirection = Quaternion.Euler(0f, angle, 0f) * (this.appearlChara.transform.rotation * Vector3.forward);
						Ray ray = new Ray(rayOrigin, rayDirection);
						RaycastHit raycastHit = default(RaycastHit);
						int layerMask = 1 << LayerMask.NameToLayer("Stage");
						layerMask |= 1 << LayerMask.NameToLayer("StageObject");
						layerMask |= 1 << LayerMask.NameToLayer("BreakableStageObject");
						float rayLength = 100f;
						if (Physics.Raycast(ray, out raycastHit, rayLength, layerMask))
						{
							if (maxDistance < raycastHit.distance)
							{
								maxDistance = raycastHit.distance;
								bestAngle = angle;
							}
						}
						else
						{
							maxDistance = rayLength;
							bestAngle = angle;
							break;
						}
					}
					// Applies the chosen offset to both the current yaw and TargetRotate, so the
					// character does not turn back.
					this.appearlChara.transform.rotation = (this.appearlChara.TargetRotate = Quaternion.Euler(0f, this.appearlChara.transform.rotation.eulerAngles.y + bestAngle, 0f));
					if (this.appearlChara.IsDead() && this.appearlChara.Hp == 0)
					{
						this.appearlChara.Hp = 1;
						this.appearlChara.Idle(false);
					}
					this.appearlChara.PlayMotionWin();
					if (Singleton<InGameManager>.IsValid())
					{
						Singleton<InGameManager>.I.ResetHelperMonster();
					}
					this.InvisibleOtherChara();
					string cameraPath = string.Empty;
					Player player = this.appearlChara as Player;
					if (null != player)
					{
						// Only a Player has a win camera path. Other characters pose without a
						// camera animation.
						cameraPath = player.unit.Card.GetCameraPath(player.unit.GetWinCameraMotion(player.unit.Card.WeaponSubType, CardModel.Param.JobStyleScene.InGame));
					}
					if (!string.IsNullOrEmpty(cameraPath))
					{
						UnityEngine.Object cameraAsset = Singleton<ResourceManager>.I.Load(cameraPath);
						if (cameraAsset != null)
						{
							// IsAutoDestroy is false, so OnExit or PlayCameraAnimation must
							// destroy this component.
							this.cameraAnimePlayer = Singleton<CameraManager>.I.CameraAnimationAddComponentWithRoot3D<CameraAnimePlayer>();
							GameObject cameraObject = (GameObject)UnityEngine.Object.Instantiate(cameraAsset);
							cameraObject.transform.parent = this.appearlChara.myTransform;
							this.cameraAnimePlayer.IsAutoDestroy = false;
							this.cameraAnimePlayer.SetAnim(cameraObject);
							this.cameraAnimePlayer.Play();
						}
					}
					string missionCompleteJingle = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.MissionCompleteJingle;
					bool isSameBgm = this.nowStageBgmId == missionCompleteJingle;
					if (!isSameBgm)
					{
						Singleton<StageManager>.I.StopBGM(0f);
						if (!string.IsNullOrEmpty(missionCompleteJingle))
						{
							Singleton<SoundManager>.I.PlaySE(missionCompleteJingle, false, 0f, false, true);
						}
						else
						{
							Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Missioncomplete, false);
						}
					}
					// Hides remaining drop items and the stored boat objects so they do not show
					// during the pose.
					DropItem[] componentsInChildren = Singleton<StageManager>.I.gameObject.GetComponentsInChildren<DropItem>();
					for (int i = 0; i < componentsInChildren.Length; i++)
					{
						DropItem dropItem = componentsInChildren[i];
						dropItem.gameObject.SetActive(false);
					}
					for (int i = 0; i < this.m_hideObject.Count; i++)
					{
						this.m_hideObject[i].SetActive(false);
					}
					Singleton<InGameManager>.I.CleanupLogo();
				}
			}
			break;
		case StageManagerStateStageClear.Step.WinMotion:
			// Moves on after 4 seconds or when the win motion signals its end. A click instead
			// fades straight out and skips the complete logo. The timer is advanced after the
			// check.
			if (this.timer > 4f || this.IsEndWinMotion)
			{
				string mLogoPath = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.mLogoPath;
				if (Singleton<InGameManager>.I.CheckQuestLogo(InGameManager.QuestLogoType.Complete))
				{
					Singleton<InGameManager>.I.SetupQuestLogo(InGameManager.QuestLogoType.Complete, false);
				}
				else if (string.IsNullOrEmpty(mLogoPath))
				{
					Singleton<InGameManager>.I.SetupLogo(InGameManager.LogoType.MissionComplete, false);
				}
				else
				{
					Vector3 localScale = Vector3.one * (1f / Singleton<UIManager>.I.UIRoot.transform.localScale.x) * Singleton<UIManager>.I.DefaultPerActiveHeightRatio;
					// Unlike the vLogoPath branch in Start, the path is passed as it is, without
					// GetLogoAssetPath.
					Singleton<InGameManager>.I.SetUpExternalLogo(mLogoPath, localScale);
				}
				this.appearlChara.PlayVoice(SoundManager.VoiceType.Win);
				this.step = StageManagerStateStageClear.Step.CompleteLogo;
			}
			else if (Input.GetMouseButtonDown(0))
			{
				this.EndFade();
			}
			this.timer += Singleton<TimeManager>.I.DeltaTime3D;
			break;
		case StageManagerStateStageClear.Step.CompleteLogo:
			this.timer += Singleton<TimeManager>.I.DeltaTime3D;
			// Waits at least 7 seconds and for the logo to finish, or for a click. The
			// infinite-dungeon coroutine enters this step with the timer already at 6, leaving
			// about 1 second.
			if ((this.timer > 7f && !Singleton<InGameManager>.I.IsPlayingLogo()) || Input.GetMouseButtonDown(0))
			{
				string resultBGM = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.ResultBGM;
				bool isSameBgm = this.nowStageBgmId == resultBGM;
				if (!isSameBgm)
				{
					if (!string.IsNullOrEmpty(resultBGM))
					{
						Singleton<SoundManager>.I.Play(resultBGM, true, null, false);
					}
					else
					{
						Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, true, null, false, -1f);
					}
				}
				this.EndFade();
			}
			break;
		}
		return this;
	}

	/// <summary>
	/// Replaces any current camera player with a new component playing a copy of the prefab under
	/// parent. A null prefab leaves the current one untouched.
	/// </summary>
	private void PlayCameraAnimation(GameObject anim_prefab, Transform parent, bool autoDestroy = false)
	{
		if (anim_prefab == null)
		{
			return;
		}
		if (this.cameraAnimePlayer != null)
		{
			UnityEngine.Object.Destroy(this.cameraAnimePlayer);
		}
		this.cameraAnimePlayer = Singleton<CameraManager>.I.CameraAnimationAddComponentWithRoot3D<CameraAnimePlayer>();
		GameObject anim = (GameObject)UnityEngine.Object.Instantiate(anim_prefab);
		anim.transform.parent = parent;
		this.cameraAnimePlayer.IsAutoDestroy = autoDestroy;
		this.cameraAnimePlayer.SetAnim(anim);
		this.cameraAnimePlayer.Play();
	}

	/// <summary>
	/// Plays the arrival camera after the resource's delay. It runs next to the running animation
	/// started by InifinitDungeonGotoNextFloor.
	/// </summary>
	private IEnumerator StartArrivedCameraAnimAfterWait(InfinitDungeonGoalResources resources)
	{
		if (resources == null)
		{
			yield break;
		}
		yield return new WaitForSeconds(resources.startArrivedAnimationTime);
		if (resources != null)
		{
			this.PlayCameraAnimation(resources.cameraAnimationArrived, this.stepDown, false);
		}
		yield break;
	}

	/// <summary>
	/// Infinite-dungeon exit: plays the run camera and sound, moves the character into the goal,
	/// then fades it out while switching to CompleteLogo.
	/// </summary>
	private IEnumerator InifinitDungeonGotoNextFloor()
	{
		InfinitDungeonGoalResources resources = this.stepDown.GetComponent<InfinitDungeonGoalResources>();
		if (resources != null)
		{
			this.PlayCameraAnimation(resources.cameraAnimationRunning, this.stepDown, false);
			base.owner.StartCoroutine(this.StartArrivedCameraAnimAfterWait(resources));
			Player player = (Player)this.appearlChara;
			// Run sound priority: the card's looping runSE, then the weapon's runEffectSE. The
			// special value "foot" plays timed footsteps instead of a loop.
			if (player.unit.Card.extendData != null && !string.IsNullOrEmpty(player.unit.Card.extendData.runSE))
			{
				Singleton<SoundManager>.I.PlaySplitSE(player.unit.Card.extendData.runSE, true, 0f, false, false, -1f);
			}
			else
			{
				CardModel.Param.DefaultData defaultData = player.unit.Card.GetDefaultData(player.CurrentWeaponSubType);
				if (defaultData != null && !string.IsNullOrEmpty(defaultData.runEffectSE))
				{
					if (defaultData.runEffectSE == "foot")
					{
						base.owner.StartCoroutine(this.InfiniteFootRoutien());
					}
					else
					{
						Singleton<SoundManager>.I.PlaySE(defaultData.runEffectSE, true, 0f, false, false);
					}
				}
			}
		}
		// Runs until the timer passes about 1.43 seconds, moving forward 3.5 units per second. The
		// timer uses 3D delta time but the movement uses Time.deltaTime.
		while (this.timer < 1.42857146f)
		{
			this.timer += Singleton<TimeManager>.I.DeltaTime3D;
			this.appearlChara.myTransform.position += this.appearlChara.myTransform.forward * 3.5f * Time.deltaTime;
			yield return null;
		}
		float alphaTime = 1f;
		GameObject effectObject = null;
		if (resources != null)
		{
			if (resources.effect != null)
			{
				effectObject = (UnityEngine.Object.Instantiate(resources.effect) as GameObject);
				effectObject.transform.parent = this.stepDown;
				effectObject.transform.position = this.stepDown.position;
				effectObject.transform.localRotation = this.stepDown.localRotation;
			}
			alphaTime = resources.alphaFadeTime;
		}
		// Disabling the character stops its own updates, so the idle pose and the position set
		// here stay fixed during the fade.
		this.appearlChara.enabled = false;
		this.appearlChara.PlayMotionIdle();
		List<Renderer> toonRenderers = this.appearlChara.ToonRenderers;
		MeshRenderer[] weaponRenderers = this.appearlChara.GetComponentsInChildren<MeshRenderer>();
		SkinnedMeshRenderer[] weaponSkinnedMeshRenderer = this.appearlChara.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < toonRenderers.Count; i++)
		{
			toonRenderers[i].material.shader = Shader.Find("Custom/Monster/BaseColorTransparent");
		}
		for (int i = 0; i < weaponRenderers.Length; i++)
		{
			weaponRenderers[i].material.shader = Shader.Find("Custom/Monster/BaseColorTransparent");
		}
		float alpha = 1f;
		// Sets the timer to 6 while switching to CompleteLogo, so that step's 7 second test passes
		// about 1 second later.
		this.timer = 6f;
		this.step = StageManagerStateStageClear.Step.CompleteLogo;
		// Stops the looping run sound before the goal sound plays.
		Singleton<SoundManager>.I.StopSELoop();
		if (resources != null && !string.IsNullOrEmpty(resources.seName))
		{
			Singleton<SoundManager>.I.PlaySE(resources.seName, false, 0f, false, false);
		}
		// Mesh and skinned mesh renderers under the character are switched off at once. Only the
		// toon renderers fade.
		for (int i = 0; i < weaponRenderers.Length; i++)
		{
			weaponRenderers[i].enabled = false;
		}
		for (int i = 0; i < weaponSkinnedMeshRenderer.Length; i++)
		{
			weaponSkinnedMeshRenderer[i].enabled = false;
		}
		while (alpha > 0f)
		{
			// Alpha drops linearly over alphaFadeTime seconds. With alphaFadeTime 0.5 it reaches 0
			// after about 30 frames at 60 fps. The last value written may be slightly below zero.
			alpha -= Time.deltaTime / alphaTime;
			for (int i = 0; i < toonRenderers.Count; i++)
			{
				Color color = toonRenderers[i].material.color;
				color.a = alpha;
				toonRenderers[i].material.SetColor("_Color", color);
			}
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Plays the footstep sound 5 times, 0.3 seconds apart, so the last one plays about 1.2 seconds
	/// after the start.
	/// </summary>
	private IEnumerator InfiniteFootRoutien()
	{
		Player player = (Player)this.appearlChara;
		CardModel.Param.DefaultData defaultData = player.unit.Card.GetDefaultData(player.CurrentWeaponSubType);
		for (int i = 0; i < 5; i++)
		{
			Singleton<SoundManager>.I.PlaySE(defaultData.runEffectSE, false, 0f, false, false);
			yield return new WaitForSeconds(0.3f);
		}
		yield break;
	}

	/// <summary>
	/// Sets step to FadeOut first so that Update does nothing more, then hides the in-game UI and
	/// starts the fade. The fade's callback changes the state.
	/// </summary>
	private void EndFade()
	{
		this.step = StageManagerStateStageClear.Step.FadeOut;
		UI_InGame ui_InGame = Singleton<UIManager>.I.gameObject.GetComponentInChildren<UI_InGame>();
		if (ui_InGame != null)
		{
			ui_InGame.gameObject.SetActive(false);
		}
		Singleton<TransitionManager>.I.FadeOut(0f, 1f, null, new Action(this.OnCompleteFadeOut));
	}

	/// <summary>
	/// Fade callback: hides friend name labels, cleans up all characters, then hands the stage
	/// manager over to StageManagerStatePreResult.
	/// </summary>
	public void OnCompleteFadeOut()
	{
		using (List<Character>.Enumerator enumerator = Singleton<CharacterManager>.I.GetFriends(null).GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Character current = enumerator.Current;
				current.SetActiveUIName(false);
			}
		}
		Singleton<CharacterManager>.I.CleanupAllCharacter();
		base.owner.StateContext.SetState(new StageManagerStatePreResult(base.owner), true);
	}

	/// <summary>
	/// Destroys the camera player, which was created with auto destroy off, clears the logo and
	/// cleans up the stage.
	/// </summary>
	public override void OnExit(IState next)
	{
		Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(false);
		if (this.cameraAnimePlayer != null)
		{
			UnityEngine.Object.Destroy(this.cameraAnimePlayer);
		}
		Singleton<InGameManager>.I.CleanupLogo();
		Singleton<StageManager>.I.Cleanup(true);
	}

	/// <summary>
	/// Input stays enabled only in coop, matching the appeal step in which players can still act.
	/// </summary>
	public override bool IsInputEnable()
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		return isCoop;
	}
}
