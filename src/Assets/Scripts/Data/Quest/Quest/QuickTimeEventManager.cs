/*
 * Runs a quest quick-time event from start to finish. StartEvent freezes the local player, hides
 * the in-game UI, turns off friend AI and starts a timeout. StartJudge then shows icons for the
 * next group of commands and attaches a QuickTimeEventBase component to this GameObject to judge
 * input. Update polls that component each frame and reports results through InputJudge. NextStep
 * then judges the next command in the group, shows the next group, or finishes through
 * InputComplete and EventEnd. SetQuickTimeEvent must pick the event before StartJudge, and
 * GetPlayerStartAssetPath fills the table that PlayerStartAction reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuickTimeEventManager : MonoBehaviour
{
	private enum LotType
	{
		Order,
		Random
	}

	/// <summary>
	/// Prefix that GetPlayerStartAssetPath matches, as a literal, on the first field of each entry.
	/// </summary>
	private const string PLAYER_START_ACTION = "q_ps";

	/// <summary>
	/// Same multiplier that is written inline when building m_qteStartActions keys.
	/// </summary>
	private const int KEY_VALUE = 10000;

	[SerializeField]
	private GameObject m_bgObject;

	/// <summary>
	/// Awake fills this pool of five icons. Its length also caps how many commands of one order
	/// group are shown and judged.
	/// </summary>
	private UI_InGameQuickTimeEvent[] m_eventIconList = new UI_InGameQuickTimeEvent[5];

	private bool m_IsEventTime;

	private bool m_IsEventJudge;

	private bool m_IsInputEnd;

	private bool m_IsSuccess;

	private bool m_IsManual;

	private float m_currentLimitTime;

	private QuestGenerateModel.QuickTimeEventInfo m_eventInfo;

	/// <summary>
	/// Running count of commands consumed across groups. It is compared with MaxCommandCount to
	/// decide when the event is finished.
	/// </summary>
	private int m_currentIndex;

	/// <summary>
	/// Position inside m_currentCommands. It also indexes the matching icon in m_eventIconList.
	/// </summary>
	private int m_commandIndex;

	private List<QuestGenerateModel.QuickTimeEventInfo.CommandInfo> m_currentCommands = new List<QuestGenerateModel.QuickTimeEventInfo.CommandInfo>();

	private List<QuestGenerateModel.QuickTimeEventInfo> m_qteEventInfoList;

	private List<QuestGenerateModel.CommandEventResourceInfo> m_qteCommandResourceList;

	private Action<QuickTimeEventBase> m_InputJudge;

	private Action<bool> m_InputComplete;

	/// <summary>
	/// Seconds left before the event times out on its own. -1 means no countdown is running.
	/// </summary>
	private float m_startWaitTime = -1f;

	/// <summary>
	/// Set while the local player is dead. In that state the normal UI stays visible until the
	/// player reappears.
	/// </summary>
	private bool m_isWaitApperPlayer;

	/// <summary>
	/// Whether judge results are passed to the callbacks and shown on the icons. It is true when a
	/// valid local player exists or when the judge asks for it.
	/// </summary>
	private bool m_isAlwaysSendJudge;

	private Monster m_ownerMonster;

	private bool m_isPlayerStartAction;

	/// <summary>
	/// Maps a key of 10000 * event id + weapon type to an action name. For example, event 12 with
	/// weapon type 3 gives key 120003.
	/// </summary>
	private Dictionary<int, string> m_qteStartActions = new Dictionary<int, string>();

	/// <summary>
	/// Fallback timeout in seconds, used when the event's startWaitTime is not positive.
	/// </summary>
	private static float EVENT_WAIT_TIME = 30f;

	private static readonly System.Random m_random = new System.Random();

	/// <summary>
	/// Uses commandCount when it is positive, otherwise the whole command list. For example,
	/// commandCount 0 with four commands gives 4.
	/// </summary>
	public int MaxCommandCount => (m_eventInfo.commandCount <= 0) ? m_eventInfo.commands.Count : m_eventInfo.commandCount;

	public bool IsEventTime => m_IsEventTime;

	public bool IsEventJudge => m_IsEventJudge;

	public bool IsInputEnd => m_IsInputEnd;

	public bool IsInputSuccess => m_IsSuccess;

	public bool IsManual
	{
		get
		{
			return m_IsManual;
		}
		set
		{
			m_IsManual = value;
		}
	}

	public Action<QuickTimeEventBase> InputJudge
	{
		set
		{
			m_InputJudge = value;
		}
	}

	public Action<bool> InputComplete
	{
		set
		{
			m_InputComplete = value;
		}
	}

	public int CurrentIndex => m_currentIndex;

	/// <summary>
	/// Creates the hidden icon pool under the UI logo root. It reads the event and resource lists
	/// only when the generated quest has quick-time events; otherwise IsEventInfo stays false and
	/// most public methods do nothing.
	/// </summary>
	private void Awake()
	{
		for (int i = 0; i < m_eventIconList.Length; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_InGameQuickTimeEvent")) as GameObject;
			UI_InGameQuickTimeEvent component = gameObject.GetComponent<UI_InGameQuickTimeEvent>();
			component.gameObject.SetActive(false);
			component.transform.parent = Singleton<UIManager>.I.UILogoRoot.transform;
			component.transform.localPosition = Vector3.zero;
			component.transform.localScale = Vector3.one;
			m_eventIconList[i] = component;
		}
		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.generate.IsQuickTimeEvent())
		{
			m_qteEventInfoList = Singleton<InGameManager>.I.generate.quickTimeEvents;
			m_qteCommandResourceList = Singleton<InGameManager>.I.generate.commandResources;
		}
		if (m_bgObject != null)
		{
			m_bgObject.gameObject.SetActive(value: false);
		}
	}

	private bool IsEventInfo()
	{
		return m_qteEventInfoList != null && m_qteCommandResourceList != null;
	}

	private void OnDestroy()
	{
		DestroyIcon();
		DestroyJudge();
	}

	/// <summary>
	/// Clears the state flags only. The event info, indices, callbacks and timeout are left as they
	/// are.
	/// </summary>
	public void Reset()
	{
		m_IsEventTime = false;
		m_IsEventJudge = false;
		m_IsInputEnd = false;
		m_IsSuccess = false;
		m_IsManual = false;
		m_isAlwaysSendJudge = false;
	}

	/// <summary>
	/// Ignored while judging. If the id is not found, the previous m_eventInfo stays in place.
	/// </summary>
	public void SetQuickTimeEvent(int qteId)
	{
		if (IsEventJudge || !IsEventInfo())
		{
			return;
		}
		QuestGenerateModel.QuickTimeEventInfo quickTimeEventInfo = m_qteEventInfoList.Find((QuestGenerateModel.QuickTimeEventInfo o) => o.id == qteId);
		if (quickTimeEventInfo != null)
		{
			m_eventInfo = quickTimeEventInfo;
			List<QuestGenerateModel.QuickTimeEventInfo.CommandInfo> commands = m_eventInfo.commands;
			// Sorts the shared list in place by order ascending, then by weight descending. For
			// example, (order 1, weight 5) and (order 1, weight 9) come out as weight 9 first, and
			// both come before any order-2 command.
			commands.Sort((QuestGenerateModel.QuickTimeEventInfo.CommandInfo a, QuestGenerateModel.QuickTimeEventInfo.CommandInfo b) => (a.order != b.order) ? (a.order - b.order) : (b.weight - a.weight));
		}
		if (IsEventTime)
		{
			SetUserControllEnable(enable: false);
		}
	}

	/// <summary>
	/// Does nothing if an event is already running. That guard also keeps the touch handler from
	/// being subscribed twice.
	/// </summary>
	public void StartEvent()
	{
		if (!IsEventTime && IsEventInfo())
		{
			m_IsEventTime = true;
			m_IsManual = false;
			Player player = Singleton<CharacterManager>.I.myChara as Player;
			if (player != null && !player.IsDead() && !player.IsResurrection())
			{
				player.MoveSpeed = 0f;
				player.Idle();
				UserController userController = player.controller as UserController;
				if (userController != null)
				{
					userController.ResetCharge(false);
				}
			}
			m_isWaitApperPlayer = false;
			if (player != null && player.IsDead())
			{
				m_isWaitApperPlayer = true;
			}
			else
			{
				Singleton<InGameManager>.I.CloseInGameUI();
			}
			if (player != null && player.RuneDriveController != null)
			{
				player.RuneDriveController.OnQTE(true);
			}
			SetFriendAIEnable(enable: false);
			SetUserControllEnable(enable: false);
			Gesture.onTouchUpE += OnTouchUp;
			m_isPlayerStartAction = false;
			// startWaitTime is in hundredths of a second, so 500 gives a 5-second timeout.
			m_startWaitTime = ((m_eventInfo != null && m_eventInfo.startWaitTime > 0) ? ((float)m_eventInfo.startWaitTime * 0.01f) : EVENT_WAIT_TIME);
		}
	}

	/// <summary>
	/// Works only after GetPlayerStartAssetPath has registered an action for this event and weapon
	/// type. Setting m_isPlayerStartAction stops StartJudge from forcing the player back to idle.
	/// </summary>
	public void PlayerStartAction()
	{
		if (IsEventTime && IsEventInfo() && m_eventInfo != null)
		{
			Player existPlayer = GetExistPlayer();
			if (!(existPlayer == null))
			{
				int key = 10000 * m_eventInfo.id + (int)existPlayer.unit.Card.WeaponType;
				string actionName = string.Empty;
				if (m_qteStartActions.TryGetValue(key, out actionName))
				{
					Singleton<CharacterManager>.I.AttachPlayerAction(existPlayer, actionName, 0);
					existPlayer.PlayActionPath(actionName, Character.ActingActionMode.Normal, false, null, true);
					m_isPlayerStartAction = true;
				}
			}
		}
	}

	/// <summary>
	/// Restarts the command count from zero and shows the first group. The owner monster is kept
	/// only for quiz judges.
	/// </summary>
	public void StartJudge(Monster owner = null)
	{
		if (!IsEventTime || m_eventInfo == null || IsEventJudge)
		{
			return;
		}
		m_ownerMonster = owner;
		m_currentIndex = 0;
		m_IsEventJudge = true;
		m_IsInputEnd = false;
		m_IsSuccess = false;
		m_isAlwaysSendJudge = false;
		SetNextIcon();
		Character myChara = Singleton<CharacterManager>.I.myChara;
		if (myChara != null && !myChara.IsDead() && !myChara.IsResurrection() && !m_isPlayerStartAction)
		{
			// 同期は送らずに立ちにする
			CharacterStateIdle idle = new CharacterStateIdle(myChara);
			idle.Setup(false);
			myChara.StateContext.SetState(idle, false);
		}
	}

	/// <summary>
	/// Hides the icons and background and removes the judge component. The event itself keeps
	/// running.
	/// </summary>
	public void EndJudge()
	{
		m_IsEventJudge = false;
		IconOff();
		DestroyJudge();
		if (m_bgObject != null)
		{
			m_bgObject.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// While the event runs, this follows the player's death and reappearance and ends the event if
	/// the stage leaves the playing state. It then either polls the judge or counts down the
	/// timeout.
	/// </summary>
	private void Update()
	{
		if (m_IsEventTime)
		{
			Player player = Singleton<CharacterManager>.I.myChara as Player;
			if (m_isWaitApperPlayer)
			{
				if (player != null && !player.IsDead() && !player.IsAppearing)
				{
					m_isWaitApperPlayer = false;
					Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(value: false);
					Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
					SetUserControllEnable(enable: false);
				}
			}
			else if (player != null && player.IsDead())
			{
				m_isWaitApperPlayer = true;
				Singleton<InGameManager>.I.InGameUI.gameObject.SetActive(value: true);
			}
			// Any stage state other than Playing or Continue ends the event at once.
			if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying) && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue))
			{
				EventEnd();
				return;
			}
		}
		if (IsEventJudge)
		{
			QuickTimeEventBase component = base.gameObject.GetComponent<QuickTimeEventBase>();
			if (component != null && component.IsJudgeEnd())
			{
				m_IsSuccess = component.IsSuccess();
				m_currentLimitTime = component.GetCurrentLimitTime();
				// Unity defers Destroy until the end of the frame, so the component can still be
				// passed to m_InputJudge after DestroyJudge.
				m_isAlwaysSendJudge = (IsExistValidPlayer() || component.IsAlwaysSendJudge());
				DestroyJudge();
				if (m_InputJudge != null && m_isAlwaysSendJudge)
				{
					m_InputJudge(component);
				}
				// Plays the icon's result animation for 0.3 seconds before moving on. Without a
				// valid player, or with a hidden icon, it moves on at once.
				if (m_isAlwaysSendJudge && m_eventIconList[m_commandIndex].gameObject.activeSelf)
				{
					m_eventIconList[m_commandIndex].ResultStart(m_IsSuccess, delegate
					{
						NextStep();
					}, 0.3f);
				}
				else
				{
					NextStep();
				}
			}
		}
		else if (m_IsEventTime && m_startWaitTime > 0f)
		{
			// The timeout only runs while no judge is active.
			m_startWaitTime -= Singleton<TimeManager>.I.DeltaTime3D;
			if (m_startWaitTime < 0f)
			{
				EventEnd();
			}
		}
	}

	/// <summary>
	/// The event finishes when every command is used and the current group is done, or when a
	/// command with isContinue 0 fails. Otherwise the next command in the group is judged with the
	/// time the previous judge left. For example, with MaxCommandCount 3 and groups of sizes 2 and
	/// 1, commands 0 and 1 share one time budget, then the second group is shown, and after it the
	/// event ends.
	/// </summary>
	private void NextStep()
	{
		IconOff();
		int nextIndex = m_commandIndex + 1;
		QuestGenerateModel.QuickTimeEventInfo.CommandInfo commandInfo = m_currentCommands[m_commandIndex];
		if ((IsEndCommand() && !(nextIndex < m_currentCommands.Count && nextIndex < m_eventIconList.Length)) || (commandInfo.isContinue == 0 && !m_IsSuccess))
		{
			m_IsInputEnd = true;
			if (m_InputComplete != null && m_isAlwaysSendJudge)
			{
				m_InputComplete(m_IsSuccess);
			}
			EventEnd();
		}
		else if (nextIndex < m_currentCommands.Count && nextIndex < m_eventIconList.Length)
		{
			m_commandIndex++;
			QuestGenerateModel.CommandEventResourceInfo commandEventResourceInfo = m_qteCommandResourceList.Find((QuestGenerateModel.CommandEventResourceInfo o) => o.id == m_currentCommands[m_commandIndex].commandId);
			if (commandEventResourceInfo != null)
			{
				CreateEventJudge(commandEventResourceInfo.type, m_currentLimitTime, commandEventResourceInfo);
			}
		}
		else if (IsManual)
		{
			m_IsEventJudge = false;
		}
		else
		{
			SetNextIcon();
		}
	}

	/// <summary>
	/// Restores the UI, friend AI and user control and stops the timeout. It also drops both
	/// callbacks, so they must be set again for each event.
	/// </summary>
	public void EventEnd()
	{
		EndJudge();
		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.ActiveInGameUI();
		}
		m_IsEventTime = false;
		m_isPlayerStartAction = false;
		m_InputJudge = null;
		m_InputComplete = null;
		Player player = Singleton<CharacterManager>.I.myChara as Player;
		if (player != null && player.RuneDriveController != null)
		{
			player.RuneDriveController.OnQTE(false);
		}
		SetFriendAIEnable(enable: true);
		SetUserControllEnable(enable: true);
		m_startWaitTime = -1f;
		Gesture.onTouchUpE -= OnTouchUp;
	}

	/// <summary>
	/// Types 1 to 5 create a flick judge that receives the type, 6 creates a multi-tap judge, and 7
	/// creates a quiz judge. The background is shown only for a valid player and a resource with
	/// IsShowBg.
	/// </summary>
	private void CreateEventJudge(int type, float time, QuestGenerateModel.CommandEventResourceInfo command)
	{
		DestroyJudge();
		bool existValidPlayer = IsExistValidPlayer();
		if (type >= 1 && type <= 5)
		{
			QuickTimeEventFlick quickTimeEventFlick = base.gameObject.AddComponent<QuickTimeEventFlick>();
			if (quickTimeEventFlick != null)
			{
				quickTimeEventFlick.ExistValidPlayer = existValidPlayer;
				quickTimeEventFlick.StartJudge(time, type);
			}
		}
		else if (type == 6)
		{
			QuickTimeEventMultyTap quickTimeEventMultyTap = base.gameObject.AddComponent<QuickTimeEventMultyTap>();
			if (quickTimeEventMultyTap != null)
			{
				quickTimeEventMultyTap.ExistValidPlayer = existValidPlayer;
				quickTimeEventMultyTap.EventUI = ((m_commandIndex >= m_eventIconList.Length) ? null : m_eventIconList[m_commandIndex]);
				quickTimeEventMultyTap.StartJudge(command);
			}
		}
		else if (type == 7)
		{
			QuickTimeEventSelectionQuiz quickTimeEventSelectionQuiz = base.gameObject.AddComponent<QuickTimeEventSelectionQuiz>();
			if (quickTimeEventSelectionQuiz != null)
			{
				quickTimeEventSelectionQuiz.ExistValidPlayer = existValidPlayer;
				quickTimeEventSelectionQuiz.EventUI = ((m_commandIndex >= m_eventIconList.Length) ? null : m_eventIconList[m_commandIndex]);
				quickTimeEventSelectionQuiz.OwnerMonster = m_ownerMonster;
				quickTimeEventSelectionQuiz.StartJudge(command);
			}
		}
		if (m_bgObject != null)
		{
			m_bgObject.gameObject.SetActive(existValidPlayer && command.IsShowBg);
		}
	}

	private void DestroyJudge()
	{
		QuickTimeEventBase component = base.gameObject.GetComponent<QuickTimeEventBase>();
		if (component != null)
		{
			UnityEngine.Object.Destroy(component);
		}
	}

	/// <summary>
	/// Picks one command, at random when lotType is 1 or by m_currentIndex otherwise, and gathers
	/// every command with the same order as the current group. It advances m_currentIndex by the
	/// group size.
	/// </summary>
	private void SetNextIcon()
	{
		if (m_currentIndex < MaxCommandCount)
		{
			QuestGenerateModel.QuickTimeEventInfo.CommandInfo commandInfo;
			if (m_eventInfo.lotType == 1)
			{
				int index = m_random.Next(m_eventInfo.commands.Count());
				commandInfo = m_eventInfo.commands.ElementAt(index);
			}
			else
			{
				commandInfo = m_eventInfo.commands[m_currentIndex];
			}
			m_currentCommands = m_eventInfo.commands.FindAll((QuestGenerateModel.QuickTimeEventInfo.CommandInfo o) => o.order == commandInfo.order);
			if (m_currentCommands.Count > 0)
			{
				m_currentIndex += m_currentCommands.Count;
				m_commandIndex = 0;
				int iconCount = m_eventIconList.Length;
				int displayCount = (m_currentCommands.Count > iconCount) ? iconCount : m_currentCommands.Count;
				// Icons are spaced 240 apart and centred. For example, three icons give startX
				// -240 and positions -240, 0 and 240.
				float startX = (float)(240 * (displayCount - 1)) * 0.5f * -1f;
				float totalTime = 0f;
				for (int i = 0; i < m_currentCommands.Count && i < iconCount; i++)
				{
					QuestGenerateModel.CommandEventResourceInfo commandEventResourceInfo = m_qteCommandResourceList.Find((QuestGenerateModel.CommandEventResourceInfo o) => o.id == m_currentCommands[i].commandId);
					if (commandEventResourceInfo != null)
					{
						// The first judge gets the summed time of every displayed command. Later
						// commands in the group inherit whatever time is left.
						totalTime += (float)commandEventResourceInfo.Time * m_eventInfo.CommandTimeConf;
						float x = startX + (float)(i % iconCount * 240);
						UI_InGameQuickTimeEvent eventIcon = m_eventIconList[i];
						eventIcon.transform.localPosition = new Vector3(x, 0f, 0f);
						eventIcon.gameObject.SetActive(IsExistValidPlayer());
						eventIcon.StartIcon(commandEventResourceInfo, 0f);
					}
				}
				QuestGenerateModel.CommandEventResourceInfo firstResource = m_qteCommandResourceList.Find((QuestGenerateModel.CommandEventResourceInfo o) => o.id == m_currentCommands[0].commandId);
				CreateEventJudge(firstResource.type, totalTime, firstResource);
			}
		}
	}

	/// <summary>
	/// Resumes a manual event after NextStep has cleared the judging flag.
	/// </summary>
	public void SetNextIconManually()
	{
		m_IsEventJudge = true;
		SetNextIcon();
	}

	private void IconOff()
	{
		for (int i = 0; i < m_eventIconList.Length; i++)
		{
			UI_InGameQuickTimeEvent eventIcon = m_eventIconList[i];
			if (eventIcon != null)
			{
				eventIcon.gameObject.SetActive(value: false);
			}
		}
	}

	private void DestroyIcon()
	{
		for (int i = 0; i < m_eventIconList.Length; i++)
		{
			UI_InGameQuickTimeEvent eventIcon = m_eventIconList[i];
			if (eventIcon != null)
			{
				UnityEngine.Object.Destroy(eventIcon.gameObject);
			}
		}
	}

	/// <summary>
	/// A missing event counts as finished.
	/// </summary>
	private bool IsEndCommand()
	{
		if (m_eventInfo == null)
		{
			return true;
		}
		return m_currentIndex >= MaxCommandCount;
	}

	/// <summary>
	/// Applies to every character in the InGameManager player list.
	/// </summary>
	public void SetFriendAIEnable(bool enable)
	{
		List<Character> list = new List<Character>();
		for (int i = 0; i < Util.Size(Singleton<InGameManager>.I.players); i++)
		{
			list.Add(Singleton<InGameManager>.I.players[i]);
		}
		InGameUtility.SetCharacterAIEnable<FriendAIController>(list, enable);
	}

	/// <summary>
	/// Toggles control only when the current event has IsUserControllerOff, so the restore in
	/// EventEnd also depends on which event is set.
	/// </summary>
	private void SetUserControllEnable(bool enable)
	{
		if (m_eventInfo != null && m_eventInfo.IsUserControllerOff)
		{
			InGameUtility.SetUserControllEnable(enable);
		}
	}

	/// <summary>
	/// Stricter than GetExistPlayer: it also rejects a player who is appearing or returning.
	/// </summary>
	private bool IsExistValidPlayer()
	{
		Player player = Singleton<CharacterManager>.I.myChara as Player;
		if (player == null || !player.IsAlive() || player.IsAppearing || player.IsReturning || player.IsPredactionUnableAct())
		{
			return false;
		}
		return true;
	}

	private Player GetExistPlayer()
	{
		Player player = Singleton<CharacterManager>.I.myChara as Player;
		if (player == null || !player.IsAlive() || player.IsPredactionUnableAct())
		{
			return null;
		}
		return player;
	}

	/// <summary>
	/// Shuffles the shared list in place, which changes what order-based selection reads. A later
	/// SetQuickTimeEvent sorts it again.
	/// </summary>
	public void ShuffleCommands()
	{
		if (m_eventInfo != null && m_eventInfo.commands.Count > 1)
		{
			Util.Shuffle(m_eventInfo.commands);
		}
	}

	/// <summary>
	/// Passes the network message to the active judge. The message is dropped when no judge is
	/// attached.
	/// </summary>
	public void HandleCoop(Coop_Model_Base model)
	{
		if (model != null)
		{
			QuickTimeEventBase component = base.gameObject.GetComponent<QuickTimeEventBase>();
			if (component != null)
			{
				component.HandleCoop(model);
			}
		}
	}

	/// <summary>
	/// Keeps the virtual stick hidden after every touch for as long as the event runs.
	/// </summary>
	private void OnTouchUp(Vector2 pos)
	{
		if (m_IsEventTime && Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
			Singleton<InGameManager>.I.virtualStick.HideMoveCircleForced();
		}
	}

	/// <summary>
	/// Stops any playing camera animation and returns the camera to its saved transform before
	/// ending.
	/// </summary>
	public void ForceEventEnd()
	{
		if (m_IsEventTime)
		{
			ForceEndCamera();
			EventEnd();
		}
	}

	private void ForceEndCamera()
	{
		List<CameraAnimePlayer> cameraAnimationList = Singleton<CameraManager>.I.CameraAnimationList;
		if (cameraAnimationList != null)
		{
			for (int i = 0; i < cameraAnimationList.Count; i++)
			{
				CameraAnimePlayer cameraAnimePlayer = cameraAnimationList[i];
				if (!(cameraAnimePlayer == null) && cameraAnimePlayer.enabled && cameraAnimePlayer.IsPlaying())
				{
					cameraAnimePlayer.Stop();
					cameraAnimePlayer.ReturnBackCameraTransform();
					cameraAnimePlayer.enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Parses entries separated by '|', each in the form q_ps:weaponType:actionId. For example,
	/// "q_ps:2:15" loads act_00000015 under key 10000 * eventId + 2. It returns effect bundles,
	/// sound names and animation paths to preload. Entries that are malformed or whose key is
	/// already taken add nothing.
	/// </summary>
	public List<string> GetPlayerStartAssetPath(int eventId, string str)
	{
		string[] entries = str.Split('|');
		List<string> list = new List<string>();
		foreach (string entry in entries)
		{
			string[] parts = entry.Split(':');
			int actionId = 0;
			int weaponType = 0;
			if (!(parts[0] != "q_ps") && parts.Length > 2 && int.TryParse(parts[1], out weaponType) && int.TryParse(parts[2], out actionId))
			{
				string actionName = "act_" + actionId.ToString("00000000");
				ActionObjectTable actionObjectTable = Singleton<CharacterManager>.I.LoadAction(actionName) as ActionObjectTable;
				int key = 10000 * eventId + weaponType;
				if (null != actionObjectTable && !m_qteStartActions.ContainsKey(key))
				{
					List<int> effectIds = actionObjectTable.GetEffectIds();
					int[] ids = effectIds.Distinct().ToArray();
					string[] bundles = EffectManager.EffectIdsToBundles(ids);
					list.AddRange(bundles);
					actionObjectTable.GetSeNameList(list);
					List<string> motionNameFromActionId = CardModel.Param.GetMotionNameFromActionId(actionName, 0);
					for (int j = 0; j < motionNameFromActionId.Count; j++)
					{
						list.Add(CharacterManager.GetPlayerAnimationPath(motionNameFromActionId[j]));
					}
					m_qteStartActions.Add(key, actionName);
				}
			}
		}
		return list;
	}
}
