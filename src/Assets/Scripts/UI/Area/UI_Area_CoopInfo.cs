/*
 * Runs the co-op room screen inside UI_Area. Open subscribes to CoopManager events, draws the
 * party slots, starts periodic room polling and sets up emotion and stamp callbacks. Close undoes
 * all of that. Each polling result goes through StartRefreshRoomInfo into RefreshRoomInfo, which
 * rebuilds the slot widgets from CoopManager.SlotList. UpdateUIInfo then sets the buttons and
 * sprites for the host or guest role. CreateRoom and the two JoinRoom methods reset CoopManager
 * and block input with the frontal collider, which their completion callbacks release.
 * isMatchStart, set once a match is invoked, decides whether Close cancels the room.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public partial class UI_Area : UIController
{
	[System.Serializable]
	public partial class CoopInfo
	{
		/// <summary>
		/// Every ease time in AnimateFromBackWard is multiplied by this, so with 0.4 an
		/// m_EaseTimeTitleIn of 1 second plays in 0.4 seconds.
		/// </summary>
		private float timescale = 0.4f;

		public UIPanel m_QuestInfo;
		public GameObject m_QuestInfoWindow;
		public GameObject m_QuestInfoDetailWindow;

		public GameObject m_NormalSprite;
		public GameObject m_HardSprite;
		public GameObject m_NightMareSprite;

		private UI_QuestListItem m_QuestListItem;
		public UILabel m_QuestLabel;
		public UILabel m_QuestTitle;
		public UILabel m_QuestClearCondition;
		public UILabel m_QuestClearConditionTitle;

		public UILabel m_QuestRestrict;
		public List<UISprite> m_Crown;
		public List<UISprite> m_CrownShine;
		public List<UISprite> m_CrownDetail;
		public List<UISprite> m_CrownDetailShaines;

		public List<UILabel> m_LabelSubMissions;
		public List<GameObject> m_SubMissionTypeDescription;

		public GameObject m_LocationName;

		public GameObject m_BtnBack;
		public GameObject m_BtnOk;

		public Color m_RestrictedLabelColor;
		public Color m_DefaultLabelColor;

		/// <summary>
		/// Resting positions that the intro tweens return to; AnimateFromBackWard offsets widgets
		/// from them, so they must hold real positions before it runs.
		/// </summary>
		private Vector3 m_LocationNamePos;
		Vector3 m_DeckPartsPos;
		Vector3 m_BtnBackPos;
		Vector3 m_BtnOkPos;

		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;
		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;
		public iTween.EaseType m_EaseTypeDeckIn;
		public iTween.EaseType m_EaseTypeDeckOut;

		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		public float m_EaseTimeDeckOut;

		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		public float m_EaseTimeDeckIn;

		public float m_DelayTimeListItem;

		public float m_EaseTitleLeft;
		public float m_EaseDeckRight;
		public float m_EaseDeckLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;

		public float m_EaseButtonDown;

		public float m_EaseBGDown;

		public UI_PortalPlayer[] partySlotObjects;
		public GameObject footerInfo;
		public UILabel partyNumberLabel;
		public UISprite buttonYesSprite;
		public UISprite buttonNoSprite;
		public UISprite leaveSprite;
		public UISprite quitSprite;
		public UISprite hostSprite;
		public UISprite guestSprite;
		public GameObject buttonSweep;
		public UIButton decideButton;
		public UIButton  inviteButton;
		public UIButton changeButton;
		public UIButton changeButtonRestricted;

		/// <summary>
		/// Keeps repeated polling errors from stacking dialogs: only one dissolution or disconnect
		/// dialog opens until its close path clears this flag.
		/// </summary>
		bool bShowRefreshRoomCallbackDialog = false;
		/// <summary>
		/// Set by OnInvokeMatch; Close reads it and skips cancelling the room once a match has been
		/// invoked.
		/// </summary>
		bool isMatchStart = false;

		public UI_Area Owner;
		public UI_EmotionMenu emotionMenu;

		public int questDifficultyValue;
		/// <summary>
		/// The difficulty is kept as a serialized int and cast to and from the enum on each access.
		/// </summary>
		public AreaModel.Param.Difficulty QuestDifficulty { get { return (AreaModel.Param.Difficulty)questDifficultyValue; } set { questDifficultyValue = (int)value; } }

		/// <summary>
		/// Close puts the "Change" and "MemberNum" children back to these positions at full scale,
		/// undoing the shrunken event tower layout that Open applies.
		/// </summary>
		static readonly Vector3 DEFAULT_DECK_EDIT_POS = new Vector3(-205f, 395f, 0);
		static readonly Vector3 DEFAULT_NUMBER_POS = new Vector3(150f, 400f, 0);

		[HideInInspector] public bool isEventQuests = false;
		public System.Action OnLeaveRoom;

		Vector3 inviteDialogLocalPosition = new Vector3(0, 184, 0);

		[SerializeField]
		private UI_PortalLeaderSkill m_UILeaderSkill = null;
		private UI_InviteToMulti inviteToMulti = null;

		/// <summary>
		/// Caches the child lookups so FindChild runs only on the first event tower Open.
		/// </summary>
		private Transform m_objNumber = null;
		private Transform m_objDeckEdit = null;

		/// <summary>
		/// Created in Open only for event tower locations and destroyed and nulled in Close, so the
		/// next Open builds them fresh.
		/// </summary>
		private UI_EventTowerListItem m_EventTowerQuestInfo = null;
		private UI_EventTowerOnlineButton m_EventTowerOnlineButton = null;
		/// <summary>
		/// Handed to SetupOnline when the online button is created, then reset to None at the end
		/// of Open, so a mode held here applies to a single opening only.
		/// </summary>
		CoopPortal.OnlineMode m_onlineMode = CoopPortal.OnlineMode.None;


		/// <summary>
		/// Resets the windows and every party slot to an empty public slot, then chains tweens: the
		/// title slides in from the left, its completion starts both buttons rising, and the OK
		/// button's completion fires onComplete once the whole intro has played.
		/// </summary>
		public void AnimateFromBackWard( System.Action onComplete )
		{

			m_QuestInfoWindow.gameObject.SetActive(true);
			m_QuestInfoDetailWindow.gameObject.SetActive(false);

			for ( int i = 0; i < partySlotObjects.Length; ++i ) {
				partySlotObjects[i].Open();
				partySlotObjects[i].Setup( UI_PortalPlayer.Style.PublicSlot, null );
			}

			// Both buttons start m_EaseButtonDown below rest so the following tweens move them up
			// into place.
			m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
			m_BtnOk.transform.localPosition = m_BtnOkPos + Vector3.down * m_EaseButtonDown;

			// Passed as the title tween's oncomplete so the buttons move only after the title
			// arrives; only the OK tween carries onComplete, and both share one duration, so they
			// finish together.
			System.Action cBtnAction = () =>
				{
					iTween.MoveTo(
						m_BtnBack.gameObject
						, iTween.Hash(
							"position", m_BtnBackPos
							, "islocal", true
							, "time", m_EaseTimeButtonIn * timescale
							, "easetype", m_EaseTypeButtonIn
						)
					);

					iTween.MoveTo(
						m_BtnOk.gameObject
						, iTween.Hash(
							"position", m_BtnOkPos
							, "islocal", true
							, "time", m_EaseTimeButtonIn * timescale
							, "easetype", m_EaseTypeButtonIn
							, "oncomplete", onComplete
						)
					);
				};

			// With a rest x of 0 and m_EaseTitleLeft of 300, the title starts at x = -300 and
			// slides right.
			m_LocationName.transform.localPosition = m_LocationNamePos + Vector3.left * m_EaseTitleLeft;

			iTween.MoveTo(
				m_LocationName.gameObject
				, iTween.Hash(
					"position", m_LocationNamePos
					, "islocal", true
					, "time", m_EaseTimeTitleIn * timescale
					, "easetype", m_EaseTypeTitleIn
					, "oncomplete", cBtnAction
				)
			);
		}

		public void Open()
		{
			//StampManagerが有効ならルームスタンプを設定
			if( Singleton<StampManager>.IsValid() )
			{
				Singleton<StampManager>.I.SetupRoomStamp(this.partySlotObjects);
			}

			// IsCoop goes true before the first refresh; Close clears it only when no match was
			// invoked.
			Singleton<CoopManager>.I.IsCoop = true;
			RefreshRoomInfo();
			// The first redraw happens synchronously above; results after this point arrive
			// through the polling callback.
			StartRefreshRoomInfo();

			//ルーム作成時に発行されるパーティ番号を表示
			partyNumberLabel.text = Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber;

			// Close removes this handler; calling Open twice without Close subscribes it twice.
			Singleton<CoopManager>.I.OnInvokeMatch += OnInvokeMatch;

			// 感情＋定型文
			if( null != emotionMenu ) {
				emotionMenu.SetStampButtons( StampData.DeckType.Lobby );
				// An emotion pick is broadcast as a client action whose actionId is the enum's int
				// value.
				emotionMenu.EmotionCallBack = ( Refer.EmotionType emotionType ) =>
				{
					Coop_Model_ClientAction action = new Coop_Model_ClientAction();
					action.actionId = (int)emotionType;
					Singleton<CoopManager>.I.SendRoomPacketBroadcast( action, true, true );
				};
				//定型文
				emotionMenu.StampCallBack = ( int stampId ) =>
				{
					if( Singleton<StampManager>.IsValid() )
					{
						Singleton<StampManager>.I.SendRoomStampPacket(stampId);
					}
				};
				// リーダースキル非表示処理追加
				emotionMenu.m_OnPreOpen = () =>
				{
					if( m_UILeaderSkill != null ) {
						// リーダースキルを表示しない
						m_UILeaderSkill.SetShow( false );
					}
				};

				emotionMenu.m_OnPostClose = () =>
				{
					if( m_UILeaderSkill != null ) {
						// リーダースキルを表示
						m_UILeaderSkill.SetShow( true );
					}
				};
			}

			//ボトムメニューを隠す
			Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(1f);

			// Broadcasts the local ready state right away so the other members see it on entry.
			SendClientStatus();

			Singleton<CoopManager>.I.OnConfirm += OnConfirm;

			//スーパー降臨だったらイベサポートUIに差し替える
			if( Singleton<GlobalDataManager>.I.m_CurrentLocation.IsEventTower )
			{
				//ベースUI側から挿し込む程度は妥協
				if( m_objNumber == null )
				{
					m_objNumber = this.m_QuestInfo.transform.FindChild("MemberNum");
				}
				if( m_objDeckEdit == null )
				{
					m_objDeckEdit = this.m_QuestInfo.transform.FindChild("Change");
				}

				if( m_objNumber != null )
				{
					//張り付くタイミングを遅らせるために一度offにしておく
					m_objNumber.gameObject.SetActive(false);
					// Shrinks the widget to 80% scale and moves it for the event tower layout;
					// Close restores scale one and the default position.
					m_objNumber.localScale = Vector3.one * 0.8f;
					m_objNumber.localPosition = new Vector3(175, 380, 0);
					m_objNumber.gameObject.SetActive(true);
				}

				if( m_objDeckEdit != null )
				{
					//張り付くタイミングを遅らせるために一度offにしておく
					m_objDeckEdit.gameObject.SetActive(false);
					m_objDeckEdit.localScale = Vector3.one * 0.8f;
					m_objDeckEdit.localPosition = new Vector3(-225, 373, 0);
					m_objDeckEdit.gameObject.SetActive(true);
				}

				// The event tower quest info is placed where the normal quest window sits, and
				// that window and the detail window are hidden afterwards so only the replacement
				// shows.
				if( m_EventTowerQuestInfo == null )
				{
					Transform parent = this.m_QuestInfo.transform.FindChild("QuestInfo");
					if( parent != null )
					{
						this.m_EventTowerQuestInfo = UI_Util.CreateUI<UI_EventTowerListItem >(parent);
						this.m_EventTowerQuestInfo.OpenQuestInfo( Singleton<GlobalDataManager>.I.m_CurrentQuest, string.Empty );
						this.m_EventTowerQuestInfo.transform.localPosition = this.m_QuestInfoWindow.transform.localPosition;
						
						// ルームオーナーなら通常クエスト、一緒に冒険か。
						if( Singleton<CoopManager>.I.IsRoomOwner() )
						{
							// Only the room owner gets the online button; guests see the quest
							// info alone.
							if( this.m_EventTowerOnlineButton == null )
							{
								this.m_EventTowerOnlineButton = UI_Util.CreateUI<UI_EventTowerOnlineButton >(parent);
								this.m_EventTowerOnlineButton.transform.localPosition = new Vector3(-55, -170, 0);
								this.m_EventTowerOnlineButton.SetupOnline(this.m_onlineMode);
							}

						}
					}
				}

				//非表示にしておかないと見えてしまう。
				this.m_QuestInfoWindow.gameObject.SetActive(false);
				this.m_QuestInfoDetailWindow.gameObject.SetActive(false);
			}

			// メッセージがあれば出しておく
			if ( ! string.IsNullOrEmpty( Singleton<CoopManager>.I.RoomInfo.message ) ) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(
				    Dialog.Type.OK
				    , Singleton<CoopManager>.I.RoomInfo.message
				    , null
				    , false
				);
				// Cleared so a later Open finds it empty and opens no dialog.
				Singleton<CoopManager>.I.RoomInfo.message = null;
			}
			this.m_onlineMode = CoopPortal.OnlineMode.None;
		}

		/// <summary>
		/// Destroys the event tower widgets, restores moved children, closes the slots, resets
		/// stamps, drops the invite dialog, stops polling and unsubscribes the handlers Open added.
		/// </summary>
		public void Close()
		{
			if( this.m_EventTowerQuestInfo != null )
			{
				GameObject.Destroy(this.m_EventTowerQuestInfo.gameObject);
				this.m_EventTowerQuestInfo = null; 
			}
			if( this.m_EventTowerOnlineButton != null )
			{
				GameObject.Destroy( this.m_EventTowerOnlineButton.gameObject);
				this.m_EventTowerOnlineButton = null;
			}
			if( m_objNumber != null )
			{
				m_objNumber.localScale = Vector3.one;
				m_objNumber.localPosition = DEFAULT_NUMBER_POS;
			}
			if( m_objDeckEdit != null )
			{
				m_objDeckEdit.localScale = Vector3.one;
				m_objDeckEdit.localPosition = DEFAULT_DECK_EDIT_POS;
			}

			for ( int i = 0; i < partySlotObjects.Length; ++i ) {
				partySlotObjects[i].Close();
			}

			if ( Singleton<StampManager>.IsValid() )
			{
				Singleton<StampManager>.I.InitStamps();
			}

			if ( null != inviteToMulti ) {
				GameObject.Destroy( inviteToMulti.gameObject );
				inviteToMulti = null;
			}

			Singleton<CoopManager>.I.DeleteInviteCodeMine();

			if( Singleton<CoopManager>.IsValid() ) {
				StopRefreshRoomInfo();

				Singleton<CoopManager>.I.OnInvokeMatch -= OnInvokeMatch;

				Singleton<CoopManager>.I.OnConfirm -= this.OnConfirm;

				// When no match was invoked, coop mode is cleared before the cancel request, and a
				// failed cancel sends the player to the Fatal scene.
				if ( ! isMatchStart ) {
					// リクエストがどのようなものだろうと戻らないことを決定したら、先に閉じて戻る
					Singleton<CoopManager>.I.IsCoop = false;
					Singleton<CoopManager>.I.CancelRoom((ret) =>
					{
						//キャンセル失敗
						if( ret == false)
						{
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					});
				}
			}

			// ボトムメニューを戻す
			if( Singleton<OutGameManager>.IsValid() ) {
				Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(1f);
			}
		}

		/// <summary>
		/// Resets CoopManager, shows a wait dialog and blocks input, then asks CoopManager to
		/// create a room; the callback lifts both before passing the result to onComplete.
		/// </summary>
		public void CreateRoom(bool _isPublished, Action<bool> onComplete)
		{
			Singleton<CoopManager>.I.Clear();
			Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;
			
			int questId = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;

			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.CREATE_PARTY);

			//マルチから始まるクエストID
			int lobbyId = 0;

			//ひとりで協力バックルームから始める場合
			if( Singleton<GlobalDataManager>.I.m_Environment.Single2PLobbyId != 0 )
			{
				lobbyId = Singleton<GlobalDataManager>.I.m_Environment.Single2PLobbyId;
				questId = Singleton<GlobalDataManager>.I.m_Environment.Single2PQuestId;
				Singleton<GlobalDataManager>.I.m_Environment.Single2PLobbyId = 0;
			}

			Singleton<CoopManager>.I.CreateRoom(
				questId
				,string.Empty
				, RoomModel.SlotInfo.Status.WAITING
				, this.Owner.m_IsEventMode
				, false
				, lobbyId  //"ひとりで協力"をするために他プレイヤーをAIにする特殊処理。
				, (ret) =>
				{
					// The wait dialog and collider are cleared before onComplete runs, so the
					// handler can open new UI without the collider in the way.
					UI_WaitStatusDialog.CloseWaitStatusDialog();
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					onComplete.Invoke(ret);
				} 
				, _isPublished  //ルーム公開設定
			);
		}

		/// <summary>
		/// Same reset and input block as CreateRoom, but joins a random room by location, and
		/// reports only success as true (Error.None) and every other error as false.
		/// </summary>
		public void JoinRoomRandomDifficulty(Action<bool> onComplete)
		{
			Singleton<CoopManager>.I.Clear();
			Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			int locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
			Singleton<CoopManager>.I.JoinRoomRandomDifficulty(
				locationId
				, 1
				, RoomModel.SlotInfo.Status.WAITING
				, (ret) =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Util.SafeInvoke(onComplete, (ret == App.Network.Error.None));
				}
			);
		}

		/// <summary>
		/// Unlike the difficulty join, this hands the raw network error to onComplete so callers
		/// can tell failures apart.
		/// </summary>
		public void JoinRoomRandomQuest(bool _isEvent, Action<App.Network.Error> onComplete)
		{
			Singleton<CoopManager>.I.Clear();
			Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			int questId = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
			// Uses the difficulty last saved by the player; for events it is replaced with the
			// quest's own hard value.
			int difficulty = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;

			//スーパー降臨は難易度が括られている
			if( _isEvent )
			{
				difficulty = Singleton<GlobalDataManager>.I.m_CurrentQuest.hard;
			}

			Singleton<CoopManager>.I.JoinRoomRandomQuest(
				difficulty
				, questId
				, false  //探索に他プレイヤーがいた場合、排除して可能性を下げる処理。リニューアルに伴い遊んでみる価値アリ。
				, RoomModel.SlotInfo.Status.WAITING
				, (ret) =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Util.SafeInvoke(onComplete, ret);
				}
			);
		}

		/// <summary>
		/// Invoked through CoopManager.OnInvokeMatch; stops polling so no later room refresh
		/// redraws the screen, and marks the match as started so Close keeps the room.
		/// </summary>
		void OnInvokeMatch()
		{
			Singleton<CoopManager>.I.StopRefreshRoomInfo();
			this.isMatchStart = true;
		}


		/// <summary>
		/// The host starts the match: with createPartyVersion 1 or higher the readiness check and
		/// confirmation run first, below that the match starts directly. A guest instead marks
		/// itself READY, redraws and broadcasts the new state.
		/// </summary>
		public void OnButton()
		{
			if ( Singleton<CoopManager>.I.IsRoomOwner() ) {
				if ( Singleton<CoopManager>.I.RoomInfo.userLobby.createPartyVersion >= 1 ) {
					// 人が足りない時の警告を伴って開始するカスタム版
					CheckUsersReady( () =>
					{
						Singleton<CoopManager>.I.PrepareInvokeMatch();
						UI_WaitStatusDialog.ShowConfirmWaitingMessage();
					});
				} else {
					Singleton<CoopManager>.I.InvokeMatchStart();
				}
			} else {
				CoopManager.ClientInfo localCi = Singleton<CoopManager>.I.GetLocalClientInfo();
				localCi.status = CoopManager.ClientStatus.READY;
				RefreshRoomInfo();
				SendClientStatus();
			}
		}

		/// <summary>
		/// Any open invite dialog is destroyed first so only one exists; its close callback
		/// destroys it and clears the field.
		/// </summary>
		public void OpenInviteToMulti()
		{
			if( null != inviteToMulti ) {
				GameObject.Destroy( inviteToMulti.gameObject );
			}

			GameObject obj = GameObject.Instantiate( Resources.Load("UI/Prefabs/UI_InviteToMulti") ) as GameObject;
			// Parented under m_QuestInfo with scale reset to one so it draws at
			// inviteDialogLocalPosition inside the panel.
			obj.transform.parent = m_QuestInfo.transform;
			obj.transform.localPosition = inviteDialogLocalPosition;
			obj.transform.localScale = Vector3.one;

			inviteToMulti = obj.GetComponent<UI_InviteToMulti>();
			inviteToMulti.Open( () =>
			{
				GameObject.Destroy( inviteToMulti.gameObject );
				inviteToMulti = null;
			});
		}


		private void SendClientStatus()
		{
			Coop_Model_ClientStatus model = new Coop_Model_ClientStatus();
			// Sends the local client's status enum as an int so other members can update their
			// slot views.
			model.status = (int)Singleton<CoopManager>.I.GetLocalClientInfo().status;
			Singleton<CoopManager>.I.SendRoomPacketBroadcast( model, true, false );
		}

		private void SendClientEditStatus(Coop_Model_ClientEditStatus.StatusType status)
		{
			Coop_Model_ClientEditStatus model = new Coop_Model_ClientEditStatus();
			model.Status = status;
			Singleton<CoopManager>.I.SendRoomPacketBroadcast( model, true, true );
		}

		/// <summary>
		/// Counts APPLIED slots and how many of those are READY; with 3 applied and 2 ready, 2 &lt;
		/// 3 opens a Yes/No dialog and onComplete runs only on Yes, while 3 of 3 runs it at once.
		/// </summary>
		private void CheckUsersReady( System.Action onComplete )
		{
			CoopManager.SlotInfo[] slotInfos = Singleton<CoopManager>.I.SlotList;
			int applyCount = slotInfos.Where(slot => slot.status == RoomModel.SlotInfo.Status.APPLIED).Count();

			slotInfos = Singleton<CoopManager>.I.SlotList;
			int readyCount = slotInfos.Where(slot => slot.status == RoomModel.SlotInfo.Status.APPLIED && slot.clientInfo.status == CoopManager.ClientStatus.READY ).Count();

			if( readyCount < applyCount ) {
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.YesNo
					, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.COOP_CONFIRM_READY_START )
					, (sel) =>
					{
						if( sel == Dialog.Result.Yes ) {
							onComplete.Invoke();
						}
					}
					, false
				);
			} else {
				onComplete.Invoke();
			}
		}

		/// <summary>
		/// A successful poll redraws the room. On dissolution the player confirms a dialog, then
		/// leaves the room, then OnLeaveRoom runs. On not-applied or lobby-not-found OnLeaveRoom
		/// runs after the dialog without a LeaveRoom call. Other errors are ignored.
		/// </summary>
		private void StartRefreshRoomInfo()
		{
			Singleton<CoopManager>.I.StartRefreshRoomInfo((error) =>
				{
					switch ( error ) {
					case App.Network.Error.None:
						RefreshRoomInfo();
						break;

					// ルーム解散
					case App.Network.Error.ERR_COOP_CANCEL_ALREADY:
						if ( ! bShowRefreshRoomCallbackDialog ) {
							bShowRefreshRoomCallbackDialog = true;
							Singleton<UIManager>.I.CommonUI.OpenDialog(
								Dialog.Type.OK,
								Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PORTAL_WARNING_DISSOLUTION ),
								( ret ) =>
								{
									// The flag is cleared only after LeaveRoom finishes, so
									// polling errors arriving meanwhile open no second dialog.
									Singleton<CoopManager>.I.LeaveRoom( () =>
									{
										bShowRefreshRoomCallbackDialog = false;
										LeaveRoomMenu();
									});
								},
								false
							);
						}
						break;
					// 離脱させる・ルームが存在しないことを確認
					case App.Network.Error.ERR_COOP_CHECK_NOT_APPLIED:
					case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
						if ( ! bShowRefreshRoomCallbackDialog ) {
							bShowRefreshRoomCallbackDialog = true;
							Singleton<UIManager>.I.CommonUI.OpenDialog(
									Dialog.Type.OK,
									Singleton<MessageManager>.I.GetMessage( Message.Common_msg.PORTAL_WARNING_DISCONNECT ),
									( ret ) =>
									{
										bShowRefreshRoomCallbackDialog = false;
										LeaveRoomMenu();
									},
									false
								);
						}
						break;
					}

				}, 0f);
		}

		private void StopRefreshRoomInfo()
		{
			if ( Singleton<CoopManager>.I != null ) {
				Singleton<CoopManager>.I.StopRefreshRoomInfo();
			}
		}

		/// <summary>
		/// SlotList is indexed by party slot position, so it must be at least as long as
		/// partySlotObjects; statuses other than WAITING or APPLIED leave that slot's widget as it
		/// was.
		/// </summary>
		private void RefreshRoomInfo()
		{
			for ( int i = 0; i < partySlotObjects.Length; i++ ) {
				RoomModel.SlotInfo.Status status = Singleton<CoopManager>.I.SlotList[i].status;

				switch ( status ) {
				case RoomModel.SlotInfo.Status.WAITING:
				{
					partySlotObjects[i].Setup( UI_PortalPlayer.Style.PublicSlot, null );
					continue;
				}

				case RoomModel.SlotInfo.Status.APPLIED:
				{
					CoopManager.ClientInfo ci = Singleton<CoopManager>.I.SlotList[i].clientInfo;
					partySlotObjects[i].Setup( UI_PortalPlayer.Style.Join, ci );
					continue;
				}
				}
			}

			UpdateUIInfo();
		}

		/// <summary>
		/// Restricted only when the current quest has a restriction whose main type is above NONE;
		/// a null restriction counts as unrestricted.
		/// </summary>
		private bool IsQuestRestrict()
		{
			QuestModel.Param questParam = Singleton<GlobalDataManager>.I.m_CurrentQuest;
			if ( questParam.restrict != null
			    && questParam.restrict.MainType > QuestRestrict.RestrictMainType.NONE )
				return true;
			return false;
		}

		/// <summary>
		/// Sets the invite button, the leave or quit sprite, the host or guest sprite, the start
		/// and edit buttons and the leader skill panel from the room role and the local ready
		/// state.
		/// </summary>
		void UpdateUIInfo()
		{
			//勧誘ボタンを隠しておく・・・
			this.inviteButton.isEnabled = this.inviteButton.collider.enabled = true;
			if( Singleton<CoopManager>.I.RoomInfo != null && Singleton<CoopManager>.I.RoomInfo.userLobby != null )
			{
				this.inviteButton.gameObject.SetActive(false);
			}

			// ルームオーナーなら、開始、選択、どちらも可能。
			if ( Singleton<CoopManager>.I.IsRoomOwner() ) {
				leaveSprite.gameObject.SetActive( true );
				quitSprite.gameObject.SetActive( false );

				hostSprite.gameObject.SetActive( true );
				guestSprite.gameObject.SetActive( false );

				// プレイヤーがいるかいないか調べる
				int numOfPlayers = 0;

				for ( int i = 0; i < Singleton<CoopManager>.I.SlotList.Length; i++ ) {
					if ( Singleton<CoopManager>.I.SlotList[i].status == RoomModel.SlotInfo.Status.APPLIED ) {
						numOfPlayers++;
					}
				}

				// Start is enabled only when more than one slot is APPLIED: with 1 applied the
				// button and sweep effect are off, with 2 they are on.
				if ( numOfPlayers > 1 ) {
					decideButton.isEnabled = true;
					decideButton.collider.enabled = true;
					buttonSweep.SetActive( true );
				} else {
					decideButton.isEnabled = false;
					decideButton.collider.enabled = false;
					buttonSweep.SetActive( false );
				}

				changeButton.gameObject.SetActive( true );
				changeButtonRestricted.gameObject.SetActive( false );

				changeButton.isEnabled = changeButton.collider.enabled = true;
			}

			// クライアントは
			else {
				hostSprite.gameObject.SetActive( false );
				guestSprite.gameObject.SetActive( true );

				CoopManager.ClientInfo localCi = Singleton<CoopManager>.I.GetLocalClientInfo();

				// すでにReadyしてたかどうか。
				if ( localCi.status == CoopManager.ClientStatus.READY ) {
					leaveSprite.gameObject.SetActive( false );
					quitSprite.gameObject.SetActive( true );

					decideButton.isEnabled = false;
					decideButton.collider.enabled = false;
					buttonSweep.SetActive( false );

					// エディットは不可能
					changeButton.isEnabled = changeButton.collider.enabled = false;
					changeButtonRestricted.isEnabled = changeButtonRestricted.collider.enabled = false;
				} else {
					leaveSprite.gameObject.SetActive( true );
					quitSprite.gameObject.SetActive( false );

					decideButton.isEnabled = true;
					decideButton.collider.enabled = true;
					buttonSweep.SetActive( true );

					changeButton.gameObject.SetActive( true );
					changeButtonRestricted.gameObject.SetActive( false );

					changeButton.isEnabled = changeButton.collider.enabled = true;
				}
			}

			//Leader Skill
			{
				// The panel shows only when slot 0 has a lobby player, and it is filled only when
				// that player has a unit; otherwise it is hidden.
				if( m_UILeaderSkill != null )
				{
					// 自分が 0 番
					if( Singleton<CoopManager>.IsValid()
						&& Singleton<CoopManager>.I.SlotList != null
						&& Singleton<CoopManager>.I.SlotList.Length > 0
						&& Singleton<CoopManager>.I.SlotList[0] != null
						&& Singleton<CoopManager>.I.SlotList[0].lobbyPlayer != null ) {
						m_UILeaderSkill.gameObject.SetActive( true );

						var unit = Singleton<CoopManager>.I.SlotList[0].lobbyPlayer.unit;
						if( unit != null ) {
							m_UILeaderSkill.Open( unit );
						}
					} else {
						m_UILeaderSkill.gameObject.SetActive( false );
					}
				}
			}
		}

		/// <summary>
		/// Leaving goes through the OnLeaveRoom delegate, which the owner of this screen assigns.
		/// </summary>
		private void LeaveRoomMenu()
		{
			Util.SafeInvoke( OnLeaveRoom );
		}

		/// <summary>
		/// The host always returns. A READY guest's first cancel only reverts to WAIT, redraws and
		/// broadcasts, with needReturn false; a second cancel, now from WAIT, returns.
		/// </summary>
		public void OnCancel(out bool needReturn)
		{
			if ( Singleton<CoopManager>.I.IsRoomOwner() ) {

				// 戻る前に
				needReturn = true;

			} else {
				CoopManager.ClientInfo localCi = Singleton<CoopManager>.I.GetLocalClientInfo();

				if ( localCi.status == CoopManager.ClientStatus.READY ) {
					localCi.status = CoopManager.ClientStatus.WAIT;
					RefreshRoomInfo();
					SendClientStatus();
					needReturn = false;
				} else {
					needReturn = true;
				}
			}
		}
	}
}
