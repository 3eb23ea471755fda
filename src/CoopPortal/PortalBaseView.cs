/*
 * Drives the portal's screen changes in response to model events from the controller side.
 * RecvModelEvent dispatches on the event id, and a state change maps the next state's id to a To*
 * method. Each To* method casts the state to its concrete type and asks the PortalUIStacker to
 * swap in the matching view prefab, with a counter animation chosen from the location. The
 * stacker, the portal counter and the common UI are created only in Initialize, which runs when
 * the previous state was LoadAsset, and the other handlers rely on it having run. Initialize and
 * the uninitialized error path both end in OnCompleteStartPortal, which reports the start result
 * to all controllers.
 */
using System.Linq;
using UnityEngine;

namespace CoopPortal
{
	/// <summary>
	/// 見た目のみの処理を行います。主に画面を切り替える演出などです。
	/// </summary>
	public class PortalBaseView : MonoBehaviour, IView
	{
		public const string AssetPath = "UI/Prefabs/Coop/PortalBaseView";

		public const string PortalCounterAssetPath = "OutGame/Portal/Portal_v2.prefab";
		public const string PortalCommonAssetPath = "UI/Prefabs/Coop/PortalCommon";

		/// <summary>
		/// Must be set through SetViewManager before any state change arrives, because Initialize
		/// and OnCompleteStartPortal use it.
		/// </summary>
		ViewManager m_Manager;

		PortalUIStacker m_UIStacker;

		UI_PortalCounter m_PortalCounter;

		PortalCommonUI m_Common;

		public void SetViewManager(ViewManager viewManager)
		{
			m_Manager = viewManager;
		}

		/// <summary>
		/// Controllerから通達を受け取る
		/// </summary>
		public void RecvModelEvent(ModelEventBase evBase)
		{
			switch (evBase.GetEventId())
			{
				case ModelEventId.ChangePortalState:
					ChangePortalStateEvent changePortalState = (ChangePortalStateEvent)evBase;
					OnChangePortalState(changePortalState.NextState, changePortalState.PrevState);
					break;
				case ModelEventId.SelectTalkQuest:
					ReadTalkEvent(evBase);
					break;
				case ModelEventId.CommonUIActivate:
					SetCommonUIActivate(evBase);
					break;
			}
		}

		void OnChangePortalState(StateBase next, StateBase prev)
		{
			// Both states must be non-null; otherwise the whole event is ignored.
			if (next == null || prev == null)
			{
				return;
			}

			// 通常ポータルからの遷移時のみ
			if (prev.GetID() == (int)CoopStateId.LoadAsset)	// the portal's prefab loaded (StateLoadAsset)
			{
				// Builds the counter, common UI and stacker before the switch below, so the screen
				// for the same event can be pushed onto the new stacker.
				Initialize();
			}

			switch ((CoopStateId)next.GetID())
			{
				case CoopStateId.SelectLocation:
					ToLocationSelect(next);
					break;
				case CoopStateId.SelectChildLocation:
					ToChildLocationSelect(next);
					break;
				case CoopStateId.SelectDifficulty:
					ToDifficultySelect(next);
					break;
				case CoopStateId.SelectQuest:
					ToQuestSelect(next);
					break;
				case CoopStateId.SelectJoinMode:
					ToJoinModeSelect(next);
					break;
				case CoopStateId.SelectSpecificRoom:
					ToInputNumber(next);
					break;
				case CoopStateId.SelectPublicRoom:
					StateSelectPublicRoom publicRoomState = (StateSelectPublicRoom)next;
					ToRoomSelect(publicRoomState.CurrentLocation, publicRoomState.HasQuest, true, publicRoomState.CurrentFilter);
					break;
				case CoopStateId.SelectFollowerRoom:
					StateSelectFollowerRoom followerRoomState = (StateSelectFollowerRoom)next;
					ToRoomSelect(followerRoomState.CurrentLocation, false, false, followerRoomState.CurrentFilter);
					break;
				case CoopStateId.Error:
					StateError error = (StateError)next;
					// An initialized error state leaves for the Fatal out-game scene. Otherwise
					// the start is reported as failed, which skips the graphics recommendation but
					// still re-enables the frontal collider.
					if (error.IsInitialized)
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
					else
					{
						OnCompleteStartPortal(false);
					}
					break;
				case CoopStateId.JoinRoom:
					ToRoom(next);
					break;
				case CoopStateId.DeckEditRestrict:
					OpenDeckEditorForRestrict(next);
					break;
				case CoopStateId.PlayEffect:
					OnPlayEffect();
					break;
			}
		}

		void ReadTalkEvent(ModelEventBase evBase)
		{
			var talkEvent = (SelectTalkQuestEvent)evBase;
			m_UIStacker.OpenModal<TalkEventView>("UI/Prefabs/Coop/TalkEventView", talkEvent);
		}

		void ToLocationSelect(StateBase next)
		{
			var select = (StateSelectLocation)next;

			// The animation depends on what the counter last played: after Event_In it plays
			// Take_0012, after Normal_In it plays Normal_Out, and in any other case it plays none.
			var anim = UI_PortalCounter.Anim.None;
			switch (m_PortalCounter.LastAnimationType)
			{
				case UI_PortalCounter.Anim.Event_In:
					anim = UI_PortalCounter.Anim.Take_0012;
					break;
				case UI_PortalCounter.Anim.Normal_In:
					anim = UI_PortalCounter.Anim.Normal_Out;
					break;
			}

			var inputData = new LocationSelectorView.InputData(select.LocationList, select.EventData, select.CategoryDatas, select.CurrentLocationCategory);
			// isStackable is true only while a RoomView is on the stack.
			m_UIStacker.ChangeUI<LocationSelectorView>("UI/Prefabs/Coop/LocationSelectorView", inputData, anim, isStackable: IsRoom());
		}

		void ToChildLocationSelect(StateBase next)
		{
			var select = (StateSelectChildLocation)next;
			var locationModel = select.CurrentLocation;
			var anim = locationModel.IsEventLocation ? UI_PortalCounter.Anim.Event_In : UI_PortalCounter.Anim.Normal_In;
			m_UIStacker.ChangeUI<ChildLocationSelectorView>("UI/Prefabs/Coop/ChildLocationSelectorView", locationModel, anim, isStackable: IsRoom());
		}

		void ToDifficultySelect(StateBase next)
		{
			var select = (StateSelectDifficulty)next;
			var locationModel = select.CurrentLocation;
			var anim = locationModel.IsEventLocation ? UI_PortalCounter.Anim.Event_In : UI_PortalCounter.Anim.Normal_In;
			// Locations with at least one background path get the event-styled difficulty
			// selector. Both variants pass isStackable false whatever IsRoom returns.
			if (Util.Size(locationModel.LocationBGPaths) > 0)
			{
				m_UIStacker.ChangeUI<DifficultEventSelectorView>("UI/Prefabs/Coop/DifficultEventSelectorView", locationModel, anim, isStackable: false);
			}
			else
			{
				m_UIStacker.ChangeUI<DifficultSelectorView>("UI/Prefabs/Coop/DifficultSelectorView", locationModel, anim, isStackable: false);
			}
		}

		void ToQuestSelect(StateBase next)
		{
			var select = (StateSelectQuest)next;
			m_UIStacker.ChangeUI<QuestSelectorView>("UI/Prefabs/Coop/QuestSelectorView", select.CurrentDifficult, isStackable: IsRoom());
		}

		void ToJoinModeSelect(StateBase next)
		{
			var state = (StateSelectJoinMode)next;
			var locationModel = state.CurrentLocation;
			var anim = locationModel.IsEventLocation ? UI_PortalCounter.Anim.Event_In : UI_PortalCounter.Anim.Normal_In;
			var isMonthlyBoss = state.CurrentLocation.GetMonthlyBossData() != null;
			// A location with monthly boss data loads a different prefab, which is still handled
			// through the JoinSelectorView component type.
			var assetPath = !isMonthlyBoss ? "UI/Prefabs/Coop/JoinSelectorView" : "UI/Prefabs/Coop/MonthlyBossJoinSelectorView";
			m_UIStacker.ChangeUI<JoinSelectorView>(assetPath, state.CurrentQuest, anim, isStackable: IsRoom());
		}

		void ToInputNumber(StateBase nextv)
		{
			// The number input view gets no input data and always uses Normal_In.
			m_UIStacker.ChangeUI<InputNumberView>("UI/Prefabs/Coop/InputNumberView", null, UI_PortalCounter.Anim.Normal_In, isStackable: IsRoom());
		}

		void ToRoomSelect(LocationModel currentLocation, bool hasQuest, bool isPublic, RoomFilter filter)
		{
			// Public rooms pick Public or PublicNoQuest according to hasQuest, and the follower
			// case, which passes isPublic false, stays Follower. A null location keeps Normal_In.
			var mode = RoomSelectorVIew.Mode.Follower;
			if (isPublic)
			{
				if (hasQuest)
				{
					mode = RoomSelectorVIew.Mode.Public;
				}
				else
				{
					mode = RoomSelectorVIew.Mode.PublicNoQuest;
				}
			}

			var anim = UI_PortalCounter.Anim.Normal_In;
			if (currentLocation != null && currentLocation.IsEventLocation)
			{
				anim = UI_PortalCounter.Anim.Event_In;
			}
			var inputData = new RoomSelectorVIew.InputData();
			inputData.mode = mode;
			inputData.filter = filter;
			m_UIStacker.ChangeUI<RoomSelectorVIew>("UI/Prefabs/Coop/RoomSelectorVIew", inputData, anim, isStackable: IsRoom());
		}

		void ToRoom(StateBase next)
		{
			var state = (StateJoinRoom)next;
			// The room view gets the room object and no counter animation.
			m_UIStacker.ChangeUI<RoomView>("UI/Prefabs/Coop/RoomView", (object)state.Room, UI_PortalCounter.Anim.None, null, true, false);
		}

		void OpenDeckEditorForRestrict(StateBase next)
		{
			var state = (StateDeckEditRestrict)next;
			var anim = UI_PortalCounter.Anim.Normal_In;
			// With no current location, the Normal_In default stays.
			if (state.CurrentLocation != null)
			{
				anim = state.CurrentLocation.IsEventLocation ? UI_PortalCounter.Anim.Event_In : UI_PortalCounter.Anim.Normal_In;
			}
			m_UIStacker.OpenModalWithBGAnimation<DeckEditorView>("UI/Prefabs/Coop/DeckEditorView", null, anim);
		}

		void SetCommonUIActivate(ModelEventBase evBase)
		{
			var commonUIEvent = evBase as CommonUIActivateEvent;
			// An event of any other type is ignored.
			if (commonUIEvent == null)
			{
				return;
			}

			if (commonUIEvent.IsReset)
			{
				// Reset runs before the header and footer flags are applied, and Reflect runs
				// last, after both have been set.
				m_UIStacker.CommonActivator.Reset();
			}

			// isActive is shared by both TryGetActive calls, and each setter runs only when its
			// own call returns true.
			bool isActive = false;
			if (commonUIEvent.TryGetActive(CommonUIActivateEvent.Type.Header, ref isActive))
			{
				m_UIStacker.CommonActivator.SetHeaderEnable(isActive);
			}
			if (commonUIEvent.TryGetActive(CommonUIActivateEvent.Type.Footer, ref isActive))
			{
				m_UIStacker.CommonActivator.SetFooterEnable(isActive);
			}
			if (commonUIEvent.IsReflect)
			{
				m_UIStacker.CommonActivator.Reflect();
			}
		}

		bool IsRoom()
		{
			// Reports whether a RoomView is stacked; most To* methods pass this as isStackable.
			return m_UIStacker.IsStacked(typeof(RoomView), null);
		}

		void Initialize()
		{
			m_PortalCounter = CreatePortalCounter();
			m_Common = CreatePortalCommon();
			// The mission button is forced off when the global data manager exists and the
			// tutorial is active.
			m_Common.SetForceDeactiveMission(Singleton<GlobalDataManager>.IsValid() && Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial());
			m_UIStacker = PortalUIStacker.Create(transform);
			// The stacker is created and initialized before it is handed to the common UI, whose
			// Update reads it every frame.
			m_UIStacker.Initialize(m_Manager, m_PortalCounter);
			m_Common.SetStacker(m_UIStacker);

			OnCompleteStartPortal();
		}

		UI_PortalCounter CreatePortalCounter()
		{
			var asset = Singleton<ResourceManager>.I.Load(PortalCounterAssetPath);
			var go = Instantiate(asset) as GameObject;
			// The counter is parented to the OutGameManager rather than to this view, so it is not
			// destroyed along with this object, and OnDestroy removes it explicitly.
			go.transform.parent = Singleton<OutGameManager>.I.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.right * 50;
			go.AddComponent<MaterialDisposer>();
			return go.GetComponent<UI_PortalCounter>();
		}

		PortalCommonUI CreatePortalCommon()
		{
			var asset = Resources.Load(PortalCommonAssetPath);
			var go = Instantiate(asset) as GameObject;
			// With worldPositionStays false, the prefab keeps its local transform under this view.
			go.transform.SetParent(transform, false);
			return go.GetComponent<PortalCommonUI>();
		}

		void OnCompleteStartPortal(bool isSuccess = true)
		{
			if (isSuccess)
			{
				RecommendCoopGraphicSetting();
			}
			// Re-enables the frontal collider that OnPlayEffect switches off.
			m_Manager.SetFrontalCollider(true);
			m_Manager.SendViewEvent(new StartPortalCompleteViewEvent(isSuccess), ControllerFilter.All);
		}

		void OnPlayEffect()
		{
			m_Manager.SetFrontalCollider(false); //ここからControllerにバインドしないことで、演出中に操作できないようにする
		}

		/// <summary>
		/// 協力プレイの初回起動時に推奨設定を適用
		/// </summary>
		void RecommendCoopGraphicSetting()
		{
			// Runs only while the save flag isMultiBattleRecommended_v2 is still false and low
			// multi mode is available, so after the flag is set below it never runs again.
			bool flag = !Singleton<GlobalDataManager>.I.m_CommonSaveData.isMultiBattleRecommended_v2 && Singleton<GlobalDataManager>.I.isEnableLowMultiMode;
			if (!flag)
			{
				return;
			}
			bool hasUserSetting = Singleton<GlobalDataManager>.I.m_Config.isLowMultiMode;
			// The dialog is shown only if the user has not already turned on low multi mode; the
			// recommended setting is applied in either case.
			if (!hasUserSetting)
			{ 
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RECOMMEND_FORCE_SETTING), null, false);
			}
			//一度表示したら推奨された設定として適用 そのまま同期してログを送る
			Singleton<GlobalDataManager>.I.m_CommonSaveData.isMultiBattleRecommended_v2 = true;
			Singleton<GraphicsManager>.I.RecommendMultiSetting();
			var param = new GraphicOptionLogModel();
			var sendParam = param.MakeSendParam();
			// The response callback does nothing; the request only sends the graphic option log.
			Singleton<NetworkManager>.I.Request<GraphicOptionLogSendParam, GraphicOptionLogModel>(param.URL, sendParam, delegate(GraphicOptionLogModel ret)
			{
				return;
			}, string.Empty);
		}


		void OnDestroy()
		{
			// Only the counter needs explicit destruction here, because the common UI is a child
			// of this object.
			if (m_PortalCounter != null)
			{
				Destroy(m_PortalCounter.gameObject);
			}
		}
	}

}
