/*
 * Builds and runs a co-op room screen as a stackable view. Show takes a RoomModel and runs the
 * Open coroutine, which loads the background and camera, fills in the UI, creates four character
 * views, and waits for the camera target and the initial transform before adding the optional
 * raid, monthly and campaign panels. After that, RecvModelEvent sends model events to handlers
 * that keep shared state up to date: the owner, ready, restriction and online-mode fields. Button
 * handlers read those same fields to pick which view event to send through m_Manager. Suspend and
 * Resume hide and restore the UI, and Destroy and OnDestroy tear down what Open built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.App.Scripts.UI.Coop.Model;
using CoopPortal;
using Message;
using static Refer;
using UnityEngine;

namespace CoopPortal
{
	public class RoomView : StackableViewBase
	{
		public const string AssetPath = "UI/Prefabs/Coop/RoomView";

		[SerializeField]
		private GameObject m_TopRoot;

		[SerializeField]
		private GameObject m_BottomRoot;

		[SerializeField]
		private GameObject m_BottomLeftRoot;

		[SerializeField]
		private UILabel m_RoomNumberLabel;

		[SerializeField]
		private UIButton m_DecideButton;

		[SerializeField]
		private UIButton m_InviteButton;

		[SerializeField]
		private UISprite m_HostDecideSprite;

		[SerializeField]
		private UISprite m_GestDecideSprite;

		[SerializeField]
		private RoomQuestInfo m_QuestInfo;

		[SerializeField]
		private RoomHeaderButtonControl m_HeaderButtonCtrl;

		[SerializeField]
		private UISprite m_LeaveSprite;

		[SerializeField]
		private UISprite m_UnprepareSprite;

		[SerializeField]
		private UI_EmotionMenu m_SlideMenu;

		[SerializeField]
		private RoomPlayerInfoList m_PlayerInfoCoop4;

		[SerializeField]
		private RoomPlayerInfoList m_PlayerInfoCoop2;

		[SerializeField]
		private GameObject m_StampParent;

		[SerializeField]
		private GameObject m_CharacterAlarmRoot;

		[SerializeField]
		private UILabel m_CharacterAlarmText;

		[SerializeField]
		private GameObject m_DecideButtonAnim;

		[SerializeField]
		private UIPanel m_Panel;

		/// <summary>
		/// Always four entries. CreateCharacterView fills entry i from room.SlotList[i] and
		/// m_Background.LocatorList[i]. Suspend, Resume, SetActiveUI and GetMyCharacterView read
		/// every entry with no null check, so they expect all four views to exist.
		/// </summary>
		private RoomCharacterView[] m_CharacterList = new RoomCharacterView[4];

		private RoomBackgroundView m_Background;

		private RoomCamera m_RoomCamera;

		/// <summary>
		/// Set once in Setup, before OnChangeUnitValidateStatus runs there, because that handler
		/// reads this field to choose the button behaviour for owners and guests.
		/// </summary>
		private bool m_IsRoomOwner;

		/// <summary>
		/// Starts equal to m_IsRoomOwner, so an owner counts as ready. For a guest it is updated
		/// from the guest's own slot status. OnButtonCancel uses it to choose between withdrawing
		/// readiness and leaving the room.
		/// </summary>
		private bool m_IsReady;

		/// <summary>
		/// Written by ChangeOnlineMode and RefreshRoomInfo events. OpenOnline and
		/// OnButtonQuestChange read it.
		/// </summary>
		private OnlineMode m_OnlineMode;

		private UI_InviteToMulti m_InviteUI;

		/// <summary>
		/// Parent of the background and camera objects. OnDestroy destroys it.
		/// </summary>
		private GameObject m_Room3DParent;

		/// <summary>
		/// Set back to null by the destroy callback registered in CreateRaidStatusView, so a null
		/// check tells whether the panel still exists. SetCampaignMessagePosition also reads it.
		/// </summary>
		private RaidStatusView m_RaidStatusView;

		private GameObject m_monthlyView;

		private CampaignMessageView m_CampaignMessageView;

		/// <summary>
		/// Set together with m_RestrictText in OnChangeUnitValidateStatus. The restriction dialogs
		/// appear only when this flag is true and the text is non-empty.
		/// </summary>
		private bool m_IsRestrict;

		private string m_RestrictText = string.Empty;

		private RoomModel m_RoomModel;

		/// <summary>
		/// Replaced each time a quest change ends. It is destroyed when matching starts and when
		/// the view is destroyed.
		/// </summary>
		private QuestChangeDetailDialog m_QuestChangeDetailDialog;

		/// <summary>
		/// Tutorial read-flag key used to show the first-time online matching confirmation only
		/// once.
		/// </summary>
		private static string ReadFlagOnlineMatching = "online_match_first";

		private static string InviteDialogAssetPath = "UI/Prefabs/UI_InviteToMulti";

		/// <summary>
		/// Each case casts the event to the type that goes with its id. An event whose id and type
		/// disagree throws InvalidCastException. Ids not listed here fall through and do nothing.
		/// </summary>
		public override void RecvModelEvent(ModelEventBase evBase)
		{
			switch (evBase.GetEventId())
			{
			case ModelEventId.UpdateRaidBossStatus:
			{
				UpdateRaidBossStatusEvent ev = (UpdateRaidBossStatusEvent)evBase;
				OnInvokeRaidboss(ev);
				break;
			}
			case ModelEventId.UpdateCampaignMessage:
			{
				UpdateCampaignMessageEvent ev = (UpdateCampaignMessageEvent)evBase;
				OnInvokeCampaignMessage(ev);
				break;
			}
			case ModelEventId.InvokeMatchEvent:
			{
				InvokeMatchEvent ev = (InvokeMatchEvent)evBase;
				OnInvokeMatch(ev);
				break;
			}
			case ModelEventId.ChangeRoomSlotClientStatus:
			{
				ChangeRoomSlotClientStatus ev = (ChangeRoomSlotClientStatus)evBase;
				OnChangeClientStatus(ev);
				break;
			}
			case ModelEventId.ChangeOnlineMode:
			{
				ChangeOnlineMode ev = (ChangeOnlineMode)evBase;
				OnChangeOnlineMode(ev);
				break;
			}
			case ModelEventId.RefreshRoomInfo:
			{
				RefreshRoomInfoEvent ev = (RefreshRoomInfoEvent)evBase;
				OnRefreshRoomInfo(ev);
				break;
			}
			case ModelEventId.ChangeRoomQuest:
			{
				ChangeRoomQuest ev = (ChangeRoomQuest)evBase;
				OnChangeRoomQuest(ev.Status, ev.Room);
				break;
			}
			case ModelEventId.ChangeSlotUnitValidateStatus:
			{
				ChangeSlotUnitValidateStatus ev = (ChangeSlotUnitValidateStatus)evBase;
				OnChangeUnitValidateStatus(ev.Slot);
				break;
			}
			// The handler takes no event data. It only raises the panel depth again after the
			// character models change.
			case ModelEventId.CreateCharacterModel:
			{
				CreateCharacterModelEvent ev = (CreateCharacterModelEvent)evBase;
				OnCreateCharacterModel();
				break;
			}
			// This view accepts these events but does nothing with them.
			case ModelEventId.ChangeRoomQuestLock:
			case ModelEventId.RefreshQuestListView:
			case ModelEventId.CommonUIActivate:
			case ModelEventId.ChangeQuestViewMode:
			case ModelEventId.ChangeRoomCharacter:
			case ModelEventId.ChangeRoomCharacterWeapon:
				break;
			}
		}

		/// <summary>
		/// Restricted and HasUnprepared show dialogs only under a condition. HasRestrictedMember
		/// always asks for confirmation. Every other status counts as the match starting.
		/// </summary>
		private void OnInvokeMatch(InvokeMatchEvent ev)
		{
			switch (ev.Status)
			{
			case InvokeMatchEvent.StatusType.Restricted:
				if (m_IsRestrict && !string.IsNullOrEmpty(m_RestrictText))
				{
					string restrictMessage = Singleton<MessageManager>.I.GetMessage(Common_msg.COOP_QUESTCHANGE_RESTRICT_MESSAGE);
					// The <BR> markers are replaced before string.Format, so only the {0}-style
					// placeholder is left for the restriction text.
					restrictMessage = restrictMessage.Replace("<BR>", Environment.NewLine);
					restrictMessage = string.Format(restrictMessage, m_RestrictText);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, restrictMessage);
				}
				break;
			case InvokeMatchEvent.StatusType.HasRestrictedMember:
			{
				string restrictMemberMessage = Singleton<MessageManager>.I.GetMessage(Common_msg.COOP_QUESTCHANGE_INVOKE_RESTRICT_MEMBER);
				restrictMemberMessage = restrictMemberMessage.Replace("<BR>", Environment.NewLine);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, restrictMemberMessage, delegate(Dialog.Result ret)
				{
					if (ret == Dialog.Result.Yes)
					{
						// On Yes, sends the match request again with both arguments true, whereas
						// OnButtonDecide sends false and false.
						m_Manager.SendViewEvent(new RequestInvokeMatch(true, true));
					}
				});
				break;
			}
			case InvokeMatchEvent.StatusType.HasUnprepared:
				// Only the owner is asked. A guest receiving this status sees nothing.
				if (m_IsRoomOwner)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.COOP_CONFIRM_READY_START), delegate(Dialog.Result sel)
					{
						if (sel == Dialog.Result.Yes)
						{
							m_Manager.SendViewEvent(new RequestInvokeMatch(true, true));
						}
					});
				}
				break;
			// Any status not named above starts the match: the quest detail dialog closes, the
			// waiting message appears and CoopQuest timing starts.
			default:
				DestroyQuestChangeDetaiil();
				UI_WaitStatusDialog.ShowConfirmWaitingMessage();
				if (Singleton<TimeManager>.IsValid())
				{
					Singleton<TimeManager>.I.StartMeasurement(TimeMeasurementLogModel.TypeId.CoopQuest);
				}
				break;
			}
		}

		/// <summary>
		/// Only a guest reacts, and only to the guest's own slot. For the owner and for other
		/// players' slots the handler does nothing.
		/// </summary>
		private void OnChangeClientStatus(ChangeRoomSlotClientStatus ev)
		{
			if (!m_IsRoomOwner && ev.Slot != null && ev.Slot.IsMe)
			{
				m_IsReady = ev.Slot.IsReady;
				// A guest who is the slot leader keeps the decide button's current enabled state.
				// Any other guest has the button disabled while ready.
				if (!ev.Slot.IsLeader)
				{
					m_DecideButton.isEnabled = !m_IsReady;
				}
				// Shows the leave sprite when not ready and the unprepare sprite when ready. This
				// matches OnButtonCancel, which sends an unprepare request when ready and a leave
				// request otherwise.
				m_LeaveSprite.gameObject.SetActive(!ev.Slot.IsReady);
				m_UnprepareSprite.gameObject.SetActive(ev.Slot.IsReady);
				m_HeaderButtonCtrl.ChangeEditActive(ev.Slot);
			}
		}

		private void OnChangeOnlineMode(ChangeOnlineMode ev)
		{
			m_OnlineMode = ev.OnlineMode;
			m_HeaderButtonCtrl.ChangePublishButton(m_OnlineMode);
			m_QuestInfo.SetupTag(ev.RoomTagList);
		}

		private void OnRefreshRoomInfo(RefreshRoomInfoEvent ev)
		{
			m_OnlineMode = ev.Room.OnlineMode;
			m_QuestInfo.SetupTag(ev.Room.RoomTagList);
		}

		/// <summary>
		/// Only the End status is handled. It reopens the quest detail dialog and refreshes the
		/// quest info for the new quest.
		/// </summary>
		private void OnChangeRoomQuest(ChangeRoomQuest.ChangeStatus status, RoomModel room)
		{
			switch (status)
			{
			case ChangeRoomQuest.ChangeStatus.End:
				CreateQuestChangeDetail(room);
				m_QuestInfo.Setup(room.Location, room.Quest, room.RoomTagList, room.GetLeaderSlot(), room.CampaignStampPath);
				break;
			}
		}

		/// <summary>
		/// Always destroys any earlier dialog first. It opens the event variant when the location
		/// has at least one background path and the normal variant when it has none.
		/// </summary>
		private void CreateQuestChangeDetail(RoomModel room)
		{
			Transform systemGUIParent = Singleton<UIManager>.I.SystemGUIParent.transform;
			DestroyQuestChangeDetaiil();
			if (Util.Size(room.Location.LocationBGPaths) > 0)
			{
				m_QuestChangeDetailDialog = QuestChangeDetailDialog.OpenEventDialog(m_IsRoomOwner, room.Location, room.RoomTagList, room.Quest, systemGUIParent);
			}
			else
			{
				m_QuestChangeDetailDialog = QuestChangeDetailDialog.OpenDialog(m_IsRoomOwner, room.Location, room.RoomTagList, room.Quest, systemGUIParent);
			}
		}

		private void DestroyQuestChangeDetaiil()
		{
			if (m_QuestChangeDetailDialog != null)
			{
				UnityEngine.Object.Destroy(m_QuestChangeDetailDialog.gameObject);
				m_QuestChangeDetailDialog = null;
			}
		}

		/// <summary>
		/// Ignores every slot except the local player's. Statuses other than None and Restricted
		/// leave the current state as it is.
		/// </summary>
		private void OnChangeUnitValidateStatus(RoomSlotModel slot)
		{
			if (!slot.IsMe)
			{
				return;
			}
			switch (slot.UnitValidStatus)
			{
			case ChangeSlotUnitValidateStatus.ValidStatus.None:
				m_CharacterAlarmRoot.SetActive(false);
				m_CharacterAlarmText.text = string.Empty;
				m_RestrictText = string.Empty;
				m_IsRestrict = false;
				m_HostDecideSprite.color = UnityEngine.Color.white;
				m_GestDecideSprite.color = UnityEngine.Color.white;
				// The button colour goes back to white for the owner or a guest who is not ready.
				// A guest who is ready keeps the current tint.
				if (!slot.IsReady || m_IsRoomOwner)
				{
					Util.SetupColor(m_DecideButton, UnityEngine.Color.white);
				}
				m_DecideButtonAnim.gameObject.SetActive(true);
				if (!m_IsRoomOwner)
				{
					// A guest's button is enabled only while the guest is not ready, which matches
					// OnChangeClientStatus.
					m_DecideButton.isEnabled = !m_IsReady;
				}
				break;
			case ChangeSlotUnitValidateStatus.ValidStatus.Restricted:
			{
				// Keeps the restriction text so later taps on the decide button and Restricted
				// match events can show it in a dialog.
				m_IsRestrict = true;
				m_CharacterAlarmRoot.SetActive(true);
				m_RestrictText = slot.Quest.Param.restrict.text;
				string message = Singleton<MessageManager>.I.GetMessage(Common_msg.COOP_QUESTCHANGE_NEED_CHANGE_CHARA);
				message = message.Replace("<BR>", Environment.NewLine);
				m_CharacterAlarmText.text = string.Format(message, m_RestrictText);
				m_HostDecideSprite.color = UnityEngine.Color.gray;
				m_GestDecideSprite.color = UnityEngine.Color.gray;
				Util.SetupColor(m_DecideButton, UnityEngine.Color.gray);
				m_DecideButtonAnim.gameObject.SetActive(false);
				if (!m_IsRoomOwner)
				{
					// A restricted guest keeps the button enabled, so a tap goes to OnButtonDecide
					// and shows the restriction dialog instead of sending a prepare request.
					m_DecideButton.isEnabled = true;
				}
				break;
			}
			}
		}

		/// <summary>
		/// Raises this view's panel above the deepest character panel. Example: character depths 3,
		/// 7, 5 and 2 give a max of 7, so a panel at depth 6 becomes 8, while a panel at depth 10
		/// stays at 10.
		/// </summary>
		private void OnCreateCharacterModel()
		{
			int maxDepth = 0;
			RoomCharacterView[] characterList = m_CharacterList;
			foreach (RoomCharacterView roomCharacterView in characterList)
			{
				roomCharacterView.UpdateClassEffect();
				if (maxDepth < roomCharacterView.GetPanelDepth())
				{
					maxDepth = roomCharacterView.GetPanelDepth();
				}
			}
			if (m_Panel.depth <= maxDepth)
			{
				m_Panel.depth = maxDepth + 1;
			}
		}

		/// <summary>
		/// A parameter that is not a RoomModel ends the coroutine with nothing built. CoopRoom
		/// timing stops after Open finishes, even when Open stopped early.
		/// </summary>
		public override IEnumerator Show(object param)
		{
			RoomModel room = param as RoomModel;
			if (room == null)
			{
				yield break;
			}
			m_UIStacker.CommonActivator.SetFooterEnable(false);
			m_UIStacker.CommonActivator.Reflect();
			yield return StartCoroutine(Open(room));
			if (Singleton<TimeManager>.IsValid())
			{
				Singleton<TimeManager>.I.StopMeasurement(TimeMeasurementLogModel.TypeId.CoopRoom);
			}
		}

		public override IEnumerator Hide()
		{
			m_UIStacker.CommonActivator.SetFooterEnable(true);
			m_UIStacker.CommonActivator.Reflect();
			m_UIStacker.TryPopAndDestroy(GetType());
			yield break;
		}

		/// <summary>
		/// Blurs out over 0.3 seconds and stops character walking. Resume reverses this with a
		/// 0.15-second blur in.
		/// </summary>
		public override IEnumerator Suspend()
		{
			SetActiveUI(false);
			m_RoomCamera.BlurOut(0.3f);
			for (int i = 0; i < m_CharacterList.Length; i++)
			{
				m_CharacterList[i].SetWalkEnable(false);
			}
			yield break;
		}

		public override IEnumerator Resume()
		{
			m_UIStacker.CommonActivator.SetFooterEnable(false);
			SetActiveUI(true);
			m_RoomCamera.BlurIn(0.15f);
			for (int i = 0; i < m_CharacterList.Length; i++)
			{
				m_CharacterList[i].SetWalkEnable(true);
			}
			yield break;
		}

		/// <summary>
		/// Only the character entries are checked for null. The background and both player info
		/// lists are unregistered without a check, and the footer is turned back on to match Hide.
		/// </summary>
		public override void Destroy()
		{
			m_Manager.Unregister(m_Background);
			for (int i = 0; i < m_CharacterList.Length; i++)
			{
				RoomCharacterView roomCharacterView = m_CharacterList[i];
				if (!(roomCharacterView == null))
				{
					m_Manager.Unregister(m_CharacterList[i]);
					UnityEngine.Object.Destroy(m_CharacterList[i].gameObject);
				}
			}
			m_Manager.Unregister(m_PlayerInfoCoop2);
			m_Manager.Unregister(m_PlayerInfoCoop4);
			m_UIStacker.CommonActivator.SetFooterEnable(true);
			m_UIStacker.CommonActivator.Reflect();
		}

		private void SetActiveUI(bool isActive)
		{
			m_TopRoot.SetActive(isActive);
			m_BottomRoot.SetActive(isActive);
			m_BottomLeftRoot.SetActive(isActive);
			m_StampParent.SetActive(isActive);
			for (int i = 0; i < m_CharacterList.Length; i++)
			{
				if (isActive)
				{
					m_CharacterList[i].ShowUI();
				}
				else
				{
					m_CharacterList[i].HideUI();
				}
			}
			// The alarm comes back only when the UI is active and a restriction is still set, so a
			// restriction cleared while suspended stays hidden.
			m_CharacterAlarmRoot.gameObject.SetActive(isActive && m_IsRestrict);
			// The raid, monthly and campaign panels are optional and may never have been created,
			// so each one is null-checked.
			if (m_RaidStatusView != null)
			{
				m_RaidStatusView.gameObject.SetActive(isActive);
			}
			if (m_monthlyView != null)
			{
				m_monthlyView.SetActive(isActive);
			}
			if (m_CampaignMessageView != null)
			{
				m_CampaignMessageView.gameObject.SetActive(isActive);
			}
		}

		/// <summary>
		/// The build order matters. The camera needs the background's locators, Setup must run
		/// before the character views, and the character views must exist before the camera can get
		/// a target. Each early yield break leaves the view partly built and shows no message.
		/// </summary>
		private IEnumerator Open(RoomModel room)
		{
			Create3DParent();
			// This single flag is reset and reused for the background, initial-transform and
			// raid-status waits.
			bool isFinished = false;
			CreateBackground(room, delegate
			{
				isFinished = true;
			});
			while (!isFinished)
			{
				yield return null;
			}
			m_RoomCamera = CreateCamera(room, m_Room3DParent.transform, m_Background.CameraLocatorList);
			if (m_RoomCamera == null)
			{
				yield break;
			}
			if (!Setup(room))
			{
				yield break;
			}
			yield return StartCoroutine(RoomCharacterEffecter.Preload(this));
			yield return StartCoroutine(RoomCharacterInfo.Preload(this));
			if (!CreateCharacterView(room))
			{
				yield break;
			}
			bool isSuccess = true;
			// Polls every frame until the camera reports a target. It gives up if the room is
			// null, has been left, or is no longer connected.
			while (!m_RoomCamera.HasTarget)
			{
				if (room == null || room.IsLeaved || !room.IsConnect)
				{
					isSuccess = false;
					break;
				}
				yield return null;
			}
			if (!isSuccess)
			{
				yield break;
			}
			isFinished = false;
			Action onComplete = delegate
			{
				isFinished = true;
			};
			// Requests the initial transform and waits for its completion callback before adding
			// the event panels.
			m_Manager.SendViewEvent(new RequestInitialTransformViewEvent(onComplete));
			while (!isFinished)
			{
				yield return null;
			}
			EventRaidBossData raidBossData = room.GetRaidBossData();
			if (raidBossData != null && raidBossData.IsValidStatusData())
			{
				CreateRaidStatusView();
				isFinished = false;
				SetupRaidStatus(raidBossData, delegate
				{
					isFinished = true;
				});
				while (!isFinished)
				{
					yield return null;
				}
			}
			// Looks up each boss id in the quest's monsterData. FirstOrDefault gives null for an
			// id with no match. Example: boss ids [12, 30] give a two-entry array, which goes to
			// the multi-boss view, and a single id goes to the single view.
			Assets.App.Scripts.UI.Coop.Model.EventMonthlyBossData monthly = room.GetMonthlyBossData();
			if (monthly != null && monthly.Data.bosses != null)
			{
				global::QuestModel.Param.MonsterInfo[] monsters = new global::QuestModel.Param.MonsterInfo[monthly.Data.bosses.Length];
				for (int i = 0; i < monthly.Data.bosses.Length; i++)
				{
					int monsId = monthly.Data.bosses[i].id;
					monsters[i] = room.Quest.Param.monsterData.FirstOrDefault((global::QuestModel.Param.MonsterInfo m) => m.id == monsId);
				}
				if (monsters.Length > 1)
				{
					SetupMonthlyAnyBossView(monsters);
				}
				else
				{
					SetupMonthlyView(monsters[0]);
				}
			}
			// Runs after the raid and monthly panels, so SetCampaignMessagePosition can see them
			// when it picks its offset.
			EventCampaignMessageData campaignMessage = room.GetCampaignMessageData();
			if (campaignMessage != null)
			{
				SetupCampaignMessage(campaignMessage);
			}
		}

		/// <summary>
		/// Creates a raid panel only when the data is present, valid and no panel exists yet.
		/// Nothing waits here, so the completion callback is empty.
		/// </summary>
		private void OnInvokeRaidboss(UpdateRaidBossStatusEvent ev)
		{
			EventRaidBossData raidBoss = ev.RaidBoss;
			if (raidBoss == null)
			{
				return;
			}
			if (!raidBoss.IsValidStatusData())
			{
				return;
			}
			if (m_RaidStatusView != null)
			{
				return;
			}
			CreateRaidStatusView();
			SetupRaidStatus(raidBoss, delegate
			{
			});
		}

		private void OnInvokeCampaignMessage(UpdateCampaignMessageEvent ev)
		{
			EventCampaignMessageData campaignMessage = ev.CampaignMessage;
			// A campaign message view is created only if none exists yet. SetupCampaignMessage
			// would otherwise only reposition the existing one.
			if (campaignMessage.IsValid() && !(m_CampaignMessageView != null))
			{
				SetupCampaignMessage(campaignMessage);
			}
		}

		private void Create3DParent()
		{
			m_Room3DParent = new GameObject("RoomViewParent");
			m_Room3DParent.transform.SetParent(Singleton<OutGameManager>.I.transform, false);
			// Moves the room's 3D content to a fixed world position under the OutGameManager
			// transform.
			m_Room3DParent.transform.position = new Vector3(1000f, 0f, 1000f);
		}

		private void CreateBackground(RoomModel room, Action onComplete)
		{
			m_Background = m_Manager.CreateView<RoomBackgroundView>("UI/Prefabs/Coop/RoomBackgroundView", m_Room3DParent.transform);
			// onComplete runs through Util.SafeInvoke after loading finishes. Open is waiting for
			// it to set isFinished.
			m_Background.LoadAndCreate(room, delegate
			{
				Util.SafeInvoke(onComplete);
			});
		}

		/// <summary>
		/// Any exception during setup returns false, which makes Open stop.
		/// </summary>
		private bool Setup(RoomModel room)
		{
			try
			{
				SetRoomNumber(room.Param.userLobby.partyNumber);
				m_QuestInfo.Setup(room.Location, room.Quest, room.RoomTagList, room.GetLeaderSlot(), room.CampaignStampPath);
				// Hides the invite button when the room has lobby data.
				if (room.Param != null && room.Param.userLobby != null)
				{
					m_InviteButton.gameObject.SetActive(false);
				}
				m_HeaderButtonCtrl.Setup(room);
				m_HeaderButtonCtrl.AddListener(OnButtonCharaChange, OnButtonWeaponChange, OnButtonChangeDeck, OnButtonOpenOnline, OnButtonQuestChange);
				m_IsRoomOwner = room.IsRoomOwner;
				// The owner starts out ready. A guest starts out not ready until its slot status
				// says otherwise.
				m_IsReady = m_IsRoomOwner;
				m_HostDecideSprite.gameObject.SetActive(m_IsRoomOwner);
				m_GestDecideSprite.gameObject.SetActive(!m_IsRoomOwner);
				m_SlideMenu.EmotionCallBack = OnEmotion;
				m_SlideMenu.StampCallBack = OnStamp;
				// Only one player info list is active and set up, chosen by room size. The other
				// is hidden.
				if (room.IsCoop4)
				{
					m_PlayerInfoCoop4.gameObject.SetActive(true);
					m_Manager.SetupView(m_PlayerInfoCoop4);
					m_PlayerInfoCoop4.Setup(room);
					m_PlayerInfoCoop2.gameObject.SetActive(false);
				}
				else
				{
					m_PlayerInfoCoop2.gameObject.SetActive(true);
					m_Manager.SetupView(m_PlayerInfoCoop2);
					m_PlayerInfoCoop2.Setup(room);
					m_PlayerInfoCoop4.gameObject.SetActive(false);
				}
				RoomSlotModel localSlotModel = room.GetLocalSlotModel();
				// Applies the local slot's current validity once, so the restriction state is
				// correct before any change event arrives.
				OnChangeUnitValidateStatus(localSlotModel);
				if (Singleton<StampManager>.IsValid())
				{
					Singleton<StampManager>.I.SetStampParentForCoopPortal(m_StampParent);
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Either all four views are created or false is returned. Entries created before an
		/// exception stay in the array.
		/// </summary>
		private bool CreateCharacterView(RoomModel room)
		{
			try
			{
				for (int i = 0; i < m_CharacterList.Length; i++)
				{
					m_CharacterList[i] = m_Manager.CreateView<RoomCharacterView>("UI/Prefabs/Coop/RoomCharacterView", m_Background.transform);
					m_CharacterList[i].Setup(i, room.SlotList[i], base.transform, m_Background.LocatorList[i], m_RoomCamera);
					if (m_CharacterList[i].IsMe)
					{
						// Only the local player's view gets the listener, which points the camera
						// at that player.
						m_CharacterList[i].AddListener(OnChangeMyPlayer);
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns null when the local slot cannot be read or the camera prefab is missing. Open
		/// treats null as failure. The local slot index tells the camera which locator to use.
		/// </summary>
		private RoomCamera CreateCamera(RoomModel room, Transform parent, Transform[] locatorList)
		{
			int slotIndex = 0;
			RoomSlotModel localSlotModel;
			try
			{
				localSlotModel = room.GetLocalSlotModel();
				slotIndex = localSlotModel.SlotIndex;
			}
			catch (Exception)
			{
				return null;
			}
			string path = "UI/Prefabs/Coop/RoomCamera";
			UnityEngine.Object original = Resources.Load(path);
			if (original == null)
			{
				return null;
			}
			GameObject cameraObject = (GameObject)UnityEngine.Object.Instantiate(original);
			cameraObject.transform.SetParent(parent, false);
			RoomCamera roomCamera = cameraObject.GetComponent<RoomCamera>();
			roomCamera.Setup(slotIndex, locatorList);
			return roomCamera;
		}

		private void SetRoomNumber(string roomNumber)
		{
			m_RoomNumberLabel.text = roomNumber;
		}

		/// <summary>
		/// Returns the first view flagged as the local player, or null if there is none.
		/// </summary>
		private RoomCharacterView GetMyCharacterView()
		{
			for (int i = 0; i < m_CharacterList.Length; i++)
			{
				RoomCharacterView roomCharacterView = m_CharacterList[i];
				if (roomCharacterView.IsMe)
				{
					return roomCharacterView;
				}
			}
			return null;
		}

		/// <summary>
		/// A guest who is ready withdraws readiness. The owner, or a guest who is not ready, leaves
		/// the room.
		/// </summary>
		private void OnButtonCancel(GameObject btn)
		{
			if (m_IsReady && !m_IsRoomOwner)
			{
				m_Manager.SendViewEvent(new RequestChangePrepareViewEvent(false));
			}
			else
			{
				m_Manager.SendViewEvent(new RequestLeaveRoomEvent());
			}
		}

		private void OnButtonInvite(GameObject btn)
		{
			// Any earlier invite dialog is destroyed first. The dialog's close callback also
			// destroys it and clears m_InviteUI.
			DestroyInviteUI();
			GameObject inviteObject = UnityEngine.Object.Instantiate(Resources.Load(InviteDialogAssetPath)) as GameObject;
			inviteObject.transform.parent = base.transform;
			inviteObject.transform.localPosition = Vector3.zero;
			inviteObject.transform.localScale = Vector3.one;
			m_InviteUI = inviteObject.GetComponent<UI_InviteToMulti>();
			m_InviteUI.Open(delegate
			{
				DestroyInviteUI();
			});
		}

		private void DestroyInviteUI()
		{
			if (m_InviteUI != null)
			{
				UnityEngine.Object.Destroy(m_InviteUI.gameObject);
				m_InviteUI = null;
			}
		}

		/// <summary>
		/// The owner always asks to start the match. A restricted guest sees the restriction
		/// dialog, and any other guest sends a ready request.
		/// </summary>
		private void OnButtonDecide(GameObject btn)
		{
			if (m_IsRoomOwner)
			{
				m_Manager.SendViewEvent(new RequestInvokeMatch(false, false));
				return;
			}
			if (m_IsRestrict && !string.IsNullOrEmpty(m_RestrictText))
			{
				string message = Singleton<MessageManager>.I.GetMessage(Common_msg.COOP_QUESTCHANGE_RESTRICT_MESSAGE);
				message = message.Replace("<BR>", Environment.NewLine);
				message = string.Format(message, m_RestrictText);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
			}
			else
			{
				m_Manager.SendViewEvent(new RequestChangePrepareViewEvent(true));
			}
		}

		private void OnButtonCharaChange()
		{
			m_UIStacker.OpenModal<UnitEditorView>("UI/Prefabs/Coop/UnitEditorView", null);
		}

		private void OnButtonWeaponChange()
		{
			RoomCharacterView myCharacterView = GetMyCharacterView();
			// Opens the equipment editor only when the local character view exists and reports a
			// current ucid.
			if (!(myCharacterView == null))
			{
				ulong ucid;
				if (myCharacterView.TryGetCurrentUcid(out ucid))
				{
					m_UIStacker.OpenModal<EquipmentSetView>("UI/Prefabs/Coop/EquipmentSetView", ucid);
				}
			}
		}

		private void OnButtonOpenOnline()
		{
			// The flag is saved only when the player answers Yes. Answering No leaves it unset, so
			// the confirmation appears again next time.
			bool isFirstOpen = !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(ReadFlagOnlineMatching);
			if (isFirstOpen)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.ONLINE_MATCH_FIRST), delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(ReadFlagOnlineMatching);
						OpenOnline();
					}
				});
			}
			else
			{
				OpenOnline();
			}
		}

		private void OpenOnline()
		{
			// When follow matching is enabled and this room is not a follower, the mode-picker
			// dialog opens. A follower must confirm before switching to Random. Otherwise Random
			// is requested directly.
			bool canFollowMatch = Singleton<GlobalDataManager>.I.isEnableFollowMatch && OnlineMode.Follower != m_OnlineMode;
			if (canFollowMatch)
			{
				bool hasMonthlyView = m_monthlyView != null;
				OpenOnlineDialog.CreateAndOpen(base.transform, delegate(OnlineMode mode, RoomTag[] tags)
				{
					// A choice of None closes the dialog without sending a request. Choosing
					// Random calls ChangeQuestChangeLock(false) before the request is sent.
					if (mode != OnlineMode.None)
					{
						if (mode == OnlineMode.Random)
						{
							m_HeaderButtonCtrl.ChangeQuestChangeLock(false);
						}
						m_Manager.SendViewEvent(new RequestOpenOnlineViewEvent(mode, tags));
					}
				}, hasMonthlyView, string.Empty);
				return;
			}
			bool isFollower = m_OnlineMode == OnlineMode.Follower;
			if (isFollower)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_OPEN_RANDOMMATCHING_CONFIRM), delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						m_HeaderButtonCtrl.ChangeQuestChangeLock(false);
						m_Manager.SendViewEvent(new RequestOpenOnlineViewEvent(OnlineMode.Random));
					}
				});
			}
			else
			{
				m_Manager.SendViewEvent(new RequestOpenOnlineViewEvent(OnlineMode.Random));
			}
		}

		private void OnButtonChangeDeck()
		{
			m_UIStacker.OpenModal<DeckEditorView>("UI/Prefabs/Coop/DeckEditorView", null);
		}

		/// <summary>
		/// If quest change is disabled, or the room is in Random mode, a fixed message dialog is
		/// shown. Otherwise the quest changer opens as a modal.
		/// </summary>
		private void OnButtonQuestChange()
		{
			if (!m_HeaderButtonCtrl.IsEnableQuestChange)
			{
				string message = "這個房間無法變更任務";
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
			}
			else if (m_OnlineMode == OnlineMode.Random)
			{
				string message = "以「和大家配對」進行過協力的房間無法變更任務";
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message);
			}
			else
			{
				m_UIStacker.OpenModal<RoomQuestChangerView>("UI/Prefabs/Coop/QuestChanger", null);
			}
		}

		private void OnEmotion(EmotionType emotionType)
		{
			m_Manager.SendViewEvent(new PlayEmotionViewEvent(emotionType));
		}

		private void OnStamp(int stampId)
		{
			m_Manager.SendViewEvent(new SendStampViewEvent(stampId));
		}

		private void OnChangeMyPlayer(Player player)
		{
			m_RoomCamera.SetPlayer(player);
		}

		/// <summary>
		/// Detaches the stamp parent, unloads this view's resources, destroys the background,
		/// camera, 3D parent and quest detail dialog, and closes the wait dialog. Each singleton
		/// and object is checked first because it may already be gone.
		/// </summary>
		private void OnDestroy()
		{
			if (Singleton<StampManager>.IsValid())
			{
				Singleton<StampManager>.I.SetStampParentForCoopPortal(null);
			}
			if (Singleton<ResourceManager>.IsValid())
			{
				Singleton<ResourceManager>.I.Unload(this);
			}
			if (m_Background != null)
			{
				UnityEngine.Object.Destroy(m_Background.gameObject);
			}
			if (m_RoomCamera != null)
			{
				UnityEngine.Object.Destroy(m_RoomCamera.gameObject);
			}
			if (m_Room3DParent != null)
			{
				UnityEngine.Object.Destroy(m_Room3DParent);
			}
			DestroyQuestChangeDetaiil();
			UI_WaitStatusDialog.CloseWaitStatusDialog();
		}

		private void CreateRaidStatusView()
		{
			m_RaidStatusView = m_Manager.CreateView<RaidStatusView>(RaidStatusView.CreatePrefab(), base.transform);
			m_RaidStatusView.transform.localScale = Vector3.one;
			m_RaidStatusView.transform.localPosition = new Vector3(0f, 257f, 0f);
			// The destroy callback sets the field back to null, so OnInvokeRaidboss can create a
			// new panel later.
			m_RaidStatusView.RegisterDestroyEvent(RemoveReferenceRaidStatusView);
		}

		/// <summary>
		/// After the status update, the campaign image is hidden and then onComplete runs. Open's
		/// raid wait depends on that callback.
		/// </summary>
		public void SetupRaidStatus(EventRaidBossData raidBossData, Action onComplete)
		{
			m_RaidStatusView.UpdateRaidStatusView(raidBossData, delegate
			{
				m_RaidStatusView.ToggleShowCampaignImg(false);
				Util.SafeInvoke(onComplete);
			}, delegate
			{
			});
		}

		private void RemoveReferenceRaidStatusView()
		{
			m_RaidStatusView = null;
		}

		private void SetupMonthlyView(global::QuestModel.Param.MonsterInfo monster)
		{
			// Placed at the same local position as the raid status panel. m_monthlyView keeps the
			// root object so SetActiveUI and SetCampaignMessagePosition can find it.
			GameObject monsterInfoView = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_MonsterInfoView"));
			monsterInfoView.transform.parent = base.transform;
			monsterInfoView.transform.localScale = UnityEngine.Vector3.one;
			monsterInfoView.transform.localPosition = new UnityEngine.Vector3(0f, 257f, 0f);
			UI_MonsterInfoListItem monsterInfoItem = monsterInfoView.GetComponent<UI_MonsterInfoListItem>();
			monsterInfoItem.gameObject.SetActive(true);
			monsterInfoItem.Setup(monster, 9, 36f);
			m_monthlyView = monsterInfoView;
		}

		private void SetupMonthlyAnyBossView(global::QuestModel.Param.MonsterInfo[] monsters)
		{
			GameObject twinMonsterInfoView = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_TwinMonsterInfoView"));
			twinMonsterInfoView.transform.parent = base.transform;
			twinMonsterInfoView.transform.localScale = UnityEngine.Vector3.one;
			twinMonsterInfoView.transform.localPosition = new UnityEngine.Vector3(0f, 257f, 0f);
			UI_MonsterInfoListMonthly monthlyList = twinMonsterInfoView.GetComponent<UI_MonsterInfoListMonthly>();
			monthlyList.gameObject.SetActive(true);
			monthlyList.Setup(monsters, 5, 42f);
			m_monthlyView = twinMonsterInfoView;
		}

		/// <summary>
		/// Creates the view only once. Later calls only reposition it.
		/// </summary>
		private void SetupCampaignMessage(EventCampaignMessageData campaignMessage)
		{
			if (m_CampaignMessageView == null)
			{
				CreateCampaignMessageView(campaignMessage);
			}
			SetCampaignMessagePosition();
		}

		private void CreateCampaignMessageView(EventCampaignMessageData campaignMessage)
		{
			m_CampaignMessageView = m_Manager.CreateView<CampaignMessageView>(CampaignMessageView.CreatePrefab(), base.transform);
			m_CampaignMessageView.transform.localScale = UnityEngine.Vector3.one;
			SetCampaignMessagePosition();
			m_CampaignMessageView.RegisterDestroyEvent(RemoveReferenceCampaignMessageView);
			m_CampaignMessageView.SetParams(campaignMessage);
		}

		/// <summary>
		/// The default offset is y 287. A monthly panel moves the message to y 200, and a raid
		/// panel moves it to y 167. The monthly panel wins when both exist.
		/// </summary>
		private void SetCampaignMessagePosition()
		{
			Vector3 localPosition = new Vector3(-360f, 287f, 0f);
			if (m_monthlyView != null)
			{
				localPosition.y = 200f;
			}
			else if (m_RaidStatusView != null)
			{
				localPosition.y = 167f;
			}
			m_CampaignMessageView.transform.localPosition = localPosition;
		}

		private void RemoveReferenceCampaignMessageView()
		{
			m_CampaignMessageView = null;
		}
	}
}
