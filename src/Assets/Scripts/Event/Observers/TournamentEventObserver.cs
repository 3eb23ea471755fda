/*
 * Runs the tournament layer of a tower floor run as a small state machine driven by in-game
 * events. InGameStart builds the UI and a ghost controller and loads assets; PopPlayers leads
 * through player setup and a first ranking to ghost spawning; stage state changes trigger
 * re-ranking, stage moves or ghost spawning; unloading assets shows results. Ranking data lives in
 * InGameManager's tournament info: TournamentStateCalcRank rewrites each entry's ranks, and
 * TournamentGhostController reads them to spawn up to four ghosts around the player's rank and
 * refill that window as ghosts reach the goal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TournamentEventObserver : MonoBehaviour, IInGameEventObserve
{
	#region Enum

	public enum StateId
	{
		Idle,
		ResourceLoad,
		Setup,
		PlayerSetup,
		StageChange,
		PopGhost,
		CalculateRank,
		Result,
		ResultRetry,
	}

	#endregion

	StateContext<TournamentEventObserver> m_StateContext = new StateContext<TournamentEventObserver>();
	public UI_InGameTournament UI { get; private set; }
	public TournamentGhostController GhostController { get; private set; }
	/// <summary>
	/// Static helper: false when no event observer singleton exists, otherwise true while this
	/// observer type is registered and not in its Idle state.
	/// </summary>
	public static bool IsBusy()
	{
		if (!Singleton<InGameEventObserver>.IsValid())
		{
			return false;
		}

		return !Singleton<InGameEventObserver>.I.IsObserverIdle(typeof(TournamentEventObserver));
	}
	#region IInGameEventObserve

	public void RecvEvent(InGameEventBase ev)
	{
		// Events with other Ids, such as ChangeHandednessType or DestroyedMonster, fall through
		// and are ignored.
		switch (ev.EventId)
		{
			case InGameEventBase.Id.InGameStart:
				OnRecvInGameStart((InGameEventInGameStart)ev);
				break;
			case InGameEventBase.Id.PopPlayers:
				OnRecvPopPlayers((InGameEventPopPlayers)ev);
				break;
			case InGameEventBase.Id.ChangeStageManagerState:
				OnRecvChangeStageManagerState((InGameEventChangeStageManagerState)ev);
				break;
			case InGameEventBase.Id.UnloadInGameAssets:
				OnRecvUnloadInGameAssets((InGameEventUnloadInGameAssets)ev);
				break;
		}
	}

	public bool IsIdle()
	{
		// Before Awake has set the Idle state there is no current state, and that counts as idle.
		if (m_StateContext.CurrentState == null)
		{
			return true;
		}

		return m_StateContext.CurrentState.GetID() == (int)StateId.Idle;
	}

	#endregion


	void OnRecvInGameStart(InGameEventInGameStart ev)
	{
		// The UI is created here, so UI stays null until InGameStart arrives; Update and the
		// Playing case check for null for that reason.
		var prefab = Resources.Load(UI_InGameTournament.PrefabPath);
		var go = (GameObject)GameObject.Instantiate(prefab);
		go.transform.SetParent(Singleton<UIManager>.I.UIParent.transform, false);
		UI = go.GetComponent<UI_InGameTournament>();

		GhostController = new TournamentGhostController();

		m_StateContext.SetState(new TournamentStateResourceLoad(this), false);
	}

	void OnRecvPopPlayers( InGameEventPopPlayers ev )
	{
		m_StateContext.SetState( new TournamentStatePlayerSetup(this, ev.players), false );
	}

	void OnRecvChangeStageManagerState(InGameEventChangeStageManagerState ev)
	{
		switch (ev.StageManagerStateId)
		{
			// Both the floor clear and the stage change re-rank without the setup flag, so the
			// player's clear time is recorded and the machine then returns to Idle.
			case StageManager.StateID.Clear:
			case StageManager.StateID.StageChange:
				m_StateContext.SetState(new TournamentStateCalcRank(this, false), false);
				break;

			case StageManager.StateID.StageIn:
			{
				// ステージ移動開始したので、ステージ移動する
				m_StateContext.SetState(new TournamentStateStageChange(this), false);
			}
			break;

			case StageManager.StateID.Playing:
			{
				if (UI != null)
				{
					UI.StartPlaying();
				}

				// On floor 1 nothing spawns here; ghosts for the first floor come from the
				// PopPlayers path, where the setup ranking moves on to TournamentStatePopGhost.
				if (Singleton<InGameManager>.I.TowerAttackFloorLevel > 1)
				{
					m_StateContext.SetState(new TournamentStatePopGhost(this), false);
				}
			}
			break;
		}
	}


	void OnRecvUnloadInGameAssets(InGameEventUnloadInGameAssets ev)
	{
		m_StateContext.SetState( new TournamentStateResult(this.UI), false );
	}

	#region Unity

	void Awake()
	{
		// Start in Idle so IsIdle and IsBusy report not busy before any event arrives.
		m_StateContext.SetState(new TournamentStateIdle(), false);
	}

	void Update()
	{
		// The state is stepped before the ghosts get time, so a state entered this frame has
		// already spawned or removed ghosts before they are timed.
		m_StateContext.Update();

		if (UI != null)
		{
			UI.SyncActiveInGameUI();
		}

		if (GhostController != null)
		{
			// Every ghost receives the tournament's total elapsed time each frame; they are
			// compared against the start and end times set in PopGhosts.
			GhostController.UpdateTime(Singleton<InGameManager>.I.tornamentInfo.totalTime);
		}
	}

	void OnDestroy()
	{
		// The event observer may already be destroyed during teardown, so unregistering is skipped
		// in that case.
		if (Singleton<InGameEventObserver>.IsValid())
		{
			Singleton<InGameEventObserver>.I.Unregister(this);
		}
	}

	#endregion
	
	#region Static

	public static string PrefabPath = "Common/Prefabs/Observer/TournamentEventObserver";

	// ロゴ.
	public static string StartLogoPath = "Logo/Prefabs/Quest/Tournament/logo_tower_strat.prefab";
	public static string PastLogPath = "Logo/Prefabs/Quest/Tournament/logo_tower_past.prefab";

	// ゴースト降下SE.
	public static string RankDownSeName = "dl_tournament_rankdown";

	// エフェクト.
	public static int ResultTitleEffectId = 10725;
	public static int ResultLogoEffectId = 10727;

	#endregion
}


/// <summary>
/// Spawns and tracks the ghost runners for the current floor. m_AllGhostDataList holds every
/// ranking entry, including the player's own non-ghost entry; m_CurrentFloorGhostInfoList is the
/// window of entries picked for this floor; m_GhotsList holds the live controllers matching that
/// window by UserId.
/// </summary>
public class TournamentGhostController
{
	public static int GhostCount = 4;

	#region Members

	List<GhostAIController> m_GhotsList = new List<GhostAIController>();
	List<InGameManager.RankingInfo> m_AllGhostDataList = new List<InGameManager.RankingInfo>();
	List<InGameManager.RankingInfo> m_CurrentFloorGhostInfoList = new List<InGameManager.RankingInfo>(); 

	#endregion

	#region Public methods

	public void Initialize(List<InGameManager.RankingInfo> rankingInfoList)
	{
		// The list is kept by reference, so the rank rewrites done by TournamentStateCalcRank show
		// up here without another call.
		m_AllGhostDataList = rankingInfoList;
	}

	public void PopGhosts(bool isInsert = false)
	{
		// A full pop clears the live ghosts and rebuilds the window; an insert pop keeps both and
		// only spawns entries that do not yet have a live controller.
		if (isInsert == false)
		{
			DepopGhosts();
			UpdateCurrentFloorGhostInfoList();
		}
		//プレイヤーに対する自分の位置
		InGameManager.RankingInfo playerRankInfo = m_AllGhostDataList.Where(o => !o.IsGhost).First();
		Transform[] pointList = Singleton<StageManager>.I.GetTournamentGhostStartTransform();
		TournamentStageObject[] traceObjectList = Singleton<StageManager>.I.GetTournamentGhostTraceObjectList();
		TournamentStageObject[] goalObjectList = Singleton<StageManager>.I.GetTournamentGhostGoalObjectList();
		for ( int i = 0; i < m_CurrentFloorGhostInfoList.Count; i++)
		{
			InGameManager.RankingInfo info = m_CurrentFloorGhostInfoList[i];
			// Positions and goals are chosen by index modulo array length, so with three start
			// points a fourth ghost reuses the first point.
			Transform point = pointList[i % pointList.Length];
			TournamentStageObject goalObject = goalObjectList[i % goalObjectList.Length];
			// Entries that already have a live ghost are skipped; an insert pop therefore spawns
			// only the entry just appended to the window.
			if ((from o in m_GhotsList select o.UserId).Contains(info.UserId))
			{
				continue;
			}
			var ghostCharacter = Singleton<CharacterManager>.I.PopGhost<GhostAIController>(info.DummyUnit, info.ghostData.card, point.position, point.rotation);
			// A smaller rank number is ahead of the player, so such ghosts get the yellow tint and
			// the ones behind get the blue one.
			if (info.currentRank < playerRankInfo.currentRank)
			{
				//前の走者はトスカの色
				ghostCharacter.GhostMulColor = Color.yellow;
			}
			else
			{
				//後ろはグリムの色
				ghostCharacter.GhostMulColor = new Color(0.43f, 0.7f, 1f);
			}
			GhostAIController ghostController = ghostCharacter.gameObject.GetComponent<GhostAIController>();
			// Clamped to the range 1 to the total floor count so the time lookups below stay in
			// range; on floor 3, for example, startTime is the entry's total through floor 2 and
			// endTime its total through floor 3, both turned from milliseconds into seconds.
			int currentFloor = Mathf.Clamp(Singleton<InGameManager>.I.TowerAttackFloorLevel, 1, Singleton<InGameManager>.I.TowerAttackFloorLevelTotal);
			float startTime = info.GetTotalTimeFromFloor(currentFloor - 1) * 0.001f;//prevFloor
			float endTime = info.GetTotalTimeFromFloor(currentFloor) * 0.001f;
			ghostController.Initialize(info.UserId, ghostCharacter, traceObjectList, goalObject, Singleton<InGameManager>.I.tornamentInfo.totalTime, endTime, startTime, OnGhostGoal);
			m_GhotsList.Add(ghostController);
		}
	}

	/// <summary>
	/// Goal callback: the character is removed first, then, if the ghost is still tracked, the
	/// window is topped up with the next rank below and the finished ghost's entry and controller
	/// are dropped.
	/// </summary>
	void OnGhostGoal(GhostAIController ghost)
	{
		if (ghost != null && ghost.Character != null)
		{
			Util.SafeInvoke<Character, bool>(ghost.Character.DepopCharacter, ghost.Character, true);
		}
		if (ghost != null && m_GhotsList.Contains(ghost))
		{
			// Runs before the finished entry is removed, so the search for the lowest rank in the
			// window still counts it.
			var isInsert = InsertCurrentFloorGhostInfo();
			InGameManager.RankingInfo playerRankInfo = m_AllGhostDataList.Where(o => !o.IsGhost).First();//プレイヤー情報

			InGameManager.RankingInfo movedGhost = m_CurrentFloorGhostInfoList.Where(o => o.UserId == ghost.UserId).First();

			m_CurrentFloorGhostInfoList.Remove(movedGhost);
			m_GhotsList.Remove(ghost);

			if (isInsert)
			{
				PopGhosts(true);
			}

			//整理入れ替わったら降下SEを鳴らす
			if (playerRankInfo.currentRank < movedGhost.currentRank)
			{
				Singleton<SoundManager>.I.PlaySplitSE(TournamentEventObserver.RankDownSeName, false, 0f, false, false, -1);
			}
		}
	}

	public void DepopGhosts()
	{
		for ( int i = 0; i < m_GhotsList.Count; i++)
		{
			GhostAIController ghost = m_GhotsList[i];
			Util.SafeInvoke<Character, bool>(ghost.Character.DepopCharacter, ghost.Character, true);
		}
		// Cleared after the loop so every tracked ghost is removed exactly once; the window list
		// is left as it is.
		m_GhotsList.Clear();
	}

	/// <summary>
	/// Picks four neighbours of the player's rank: rank 1 takes ranks 2 to 5, rank 2 takes 1 and 3
	/// to 5, rank 9 takes 6 to 8 and 10, rank 10 takes 6 to 9, and any other rank takes two on each
	/// side, so rank 5 takes 4, 3, 6 and 7.
	/// </summary>
	void UpdateCurrentFloorGhostInfoList()
	{
		m_CurrentFloorGhostInfoList.Clear();
		InGameManager.RankingInfo playerRankInfo = m_AllGhostDataList.Where(o => !o.IsGhost).First();//プレイヤー情報

		int frontLength = 0;
		int backLength = 0;

		if (playerRankInfo.currentRank == 1)
		{
			frontLength = 0;
			backLength = 4;
		}else if (playerRankInfo.currentRank == 2)
		{
			frontLength = 1;
			backLength = 3;
		}
		else if (playerRankInfo.currentRank == 9)
		{
			frontLength = 3;
			backLength = 1;
		}
		else if (playerRankInfo.currentRank == 10)
		{
			frontLength = 4;
			backLength = 0;
		}
		else
		{
			frontLength = 2;
			backLength = 2;
		}
		//前
		for (int i = 1; i <= frontLength; i++)
		{
			int targetRank = playerRankInfo.currentRank - i;
			// Stops at rank 1, and the back loop stops past the number of entries, so short
			// ranking lists give a smaller window.
			if (targetRank <= 0)
			{
				break;
			}
			InGameManager.RankingInfo info = m_AllGhostDataList.Where(o => o.currentRank == targetRank).First();
			m_CurrentFloorGhostInfoList.Add(info);
		}

		//後
		for (int i = 1; i <= backLength; i++)
		{
			int targetRank = playerRankInfo.currentRank + i;
			if (targetRank > m_AllGhostDataList.Count)
			{
				break;
			}
			InGameManager.RankingInfo info = m_AllGhostDataList.Where(o => o.currentRank == targetRank).First();
			m_CurrentFloorGhostInfoList.Add(info);
		}
	}

	/// <summary>
	/// Finds the lowest-placed rank among the window and the player, then appends the entry one
	/// rank below it; for example, a player at 5 with a window of 3, 4, 6 and 7 appends rank 8. It
	/// returns false when no such rank exists.
	/// </summary>
	bool InsertCurrentFloorGhostInfo()
	{
		int currentLower = 0;
		for (int i = 0; i < m_CurrentFloorGhostInfoList.Count; i++)
		{
			currentLower = Mathf.Max(currentLower, m_CurrentFloorGhostInfoList[i].currentRank);
		}
		InGameManager.RankingInfo playerRankInfo = m_AllGhostDataList.Where(o => !o.IsGhost).First();//プレイヤー情報
		currentLower = Mathf.Max(currentLower, playerRankInfo.currentRank);//プレイヤーの順位も考慮させる
		var enumerable = m_AllGhostDataList.Where(o => o.currentRank == currentLower + 1);//一個下の 順位のゴーストを引っ張ってくる

		if (!enumerable.Any())
		{
			return false;
		}

		InGameManager.RankingInfo nextRankGhost = enumerable.First();
		m_CurrentFloorGhostInfoList.Add(nextRankGhost);

		return true;
	}

	#endregion
	public void UpdateTime(float elapsedTime)
	{
		for (int i = 0; i < m_GhotsList.Count; i++)
		{
			m_GhotsList[i].UpdateTime(elapsedTime);
		}
	}
}


/// <summary>
/// Re-ranks all entries by cumulative time up to the current floor. Without the setup flag it first
/// appends the player's clear time for this floor, and then goes to Idle; with it, the time is not
/// appended and the next state is ghost spawning.
/// </summary>
public class TournamentStateCalcRank : StateBaseWithoutOwner
{
	TournamentEventObserver m_Owner;
	bool m_IsSetup;

	public TournamentStateCalcRank(TournamentEventObserver owner, bool isSetup)
	{
		m_Owner = owner;
		m_IsSetup = isSetup;
	}

	public override int GetID()
	{
		return (int)TournamentEventObserver.StateId.CalculateRank;
	}

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);
		CalculateRanking();

		//幽霊が消えていない可能性を防ぐため
		m_Owner.GhostController.DepopGhosts();
	}

	void CalculateRanking()
	{
		int currentFloor = Mathf.Clamp(Singleton<InGameManager>.I.TowerAttackFloorLevel, 1, Singleton<InGameManager>.I.TowerAttackFloorLevelTotal);
		float clearTime = Singleton<InGameManager>.I.tornamentInfo.currentFloorTime;
		// The floor timer is reset after reading, so the next floor starts counting from zero.
		Singleton<InGameManager>.I.tornamentInfo.currentFloorTime = 0;
		//プレイヤー情報に記載
		List<InGameManager.RankingInfo> rankingList = Singleton<InGameManager>.I.tornamentInfo.rankingInfoList;
		//リトライの場合はすでに保存済み。
		if (!m_IsSetup)
		{
			InGameManager.RankingInfo info = rankingList.Where(o => !o.IsGhost).First();
			// Stored in whole milliseconds, the unit used by GetTotalTimeFromFloor; 12.345 seconds
			// becomes 12345.
			info.floorClearTimeList.Add((int)(clearTime * 1000));
		}
		//前の順位記録
		foreach(var e in rankingList)
		{
			// Saved before the sort so each entry keeps its rank from before this floor.
			e.prevRank = e.currentRank;
		}
		//事前処理
		rankingList.Sort((a, b) => {
			int aTotalTime = a.GetTotalTimeFromFloor(currentFloor);
			int bTotalTime = b.GetTotalTimeFromFloor(currentFloor);

			// Ascending total time, so the fastest entry sorts first and gets rank 1 in the loop
			// below.
			return aTotalTime - bTotalTime;
		});

		for (int i = 0; i < rankingList.Count; i++)
		{
			InGameManager.RankingInfo info = rankingList[i];
			info.currentRank = i + 1;
		}
	}

	public override IState Update()
	{
		return m_IsSetup ? new TournamentStatePopGhost(m_Owner) : (IState)new TournamentStateIdle();
	}
}

public class TournamentStateIdle : StateBaseWithoutOwner
{
	public override int GetID()
	{
		return (int)TournamentEventObserver.StateId.Idle;
	}
}

/// <summary>
/// Player setup that reuses the tower relay setup flow and then hands over to an initial ranking
/// with the setup flag set.
/// </summary>
public class TournamentStatePlayerSetup : TowerRelayStatePlayerSetup
{
	TournamentEventObserver m_Owner;

	public TournamentStatePlayerSetup(TournamentEventObserver owner, Player[] players) : base(players)
	{
		m_Owner = owner;
	}

	public override int GetID()
	{
		return (int)TournamentEventObserver.StateId.PlayerSetup;
	}

	protected override IState GetNextState()
	{
		return new TournamentStateCalcRank(m_Owner, true);
	}
}

/// <summary>
/// Spawns a full set of ghosts on entry and goes back to Idle on its first update.
/// </summary>
public class TournamentStatePopGhost : StateBaseWithoutOwner
{
	TournamentEventObserver m_Owner;

	public TournamentStatePopGhost(TournamentEventObserver owner)
	{
		m_Owner = owner;
	}

	public override int GetID()
	{
		return (int)TournamentEventObserver.StateId.PopGhost;
	}

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);
		m_Owner.GhostController.PopGhosts();
	}

	public override IState Update()
	{
		return new TournamentStateIdle();
	}
}

/// <summary>
/// Extends the tower relay resource load with the rank-down sound, the two logos and the ranking
/// event's start camera asset, then moves to TournamentStateSetup.
/// </summary>
public class TournamentStateResourceLoad : TowerRelayStateResourceLoad
{
	#region Members
	TournamentEventObserver m_Owner;
	UI_InGameTournament m_UI;

	#endregion

	public TournamentStateResourceLoad(TournamentEventObserver owner) : base()
	{
		m_Owner = owner;
	}

	public override int GetID()
	{
		return (int)TournamentEventObserver.StateId.ResourceLoad;
	}

	protected override List<string> GetLoadSePathList()
	{
		var loadSes = base.GetLoadSePathList();
		var sePath = AssetModel.Sound.GetAssetPath(TournamentEventObserver.RankDownSeName);
		loadSes.Add(sePath);

		return loadSes;
	}

	/// <summary>
	/// Runs once the base loading of motions is done, so these assets are requested only after that
	/// stage.
	/// </summary>
	protected override void OnCompleteLoadMotion(AssetsModel assets)
	{
		List<string> loadAssets = new List<string>();

		loadAssets.Add(TournamentEventObserver.StartLogoPath);
		loadAssets.Add(TournamentEventObserver.PastLogPath);
		loadAssets.Add(Singleton<InGameManager>.I.generate.rankingEvent.startCamAsset);

		Singleton<ResourceManager>.I.LoadAsyncRequest(loadAssets, Singleton<InGameManager>.I, OnCompleteLoadAsset, true, false, true);
	}

	void OnCompleteLoadAsset(AssetsModel model)
	{
		OnComplete();
	}

	/// <summary>
	/// Sets the next state rather than switching at once; the state context reads m_NextState on a
	/// later update.
	/// </summary>
	protected override void OnComplete()
	{
		m_NextState = new TournamentStateSetup(m_Owner);
	}
}
