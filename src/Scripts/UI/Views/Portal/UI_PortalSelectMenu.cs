/*
 * Shows the details of the selected portal quest and starts the chosen way of entering co-op play:
 * create a room, create a guild-invite room, go to number search, or random and mutual-follow
 * random matching. Open requires Owner with a SelectQuest. It fills the labels, flags a
 * restriction breach against the active deck, animates one of two sub-info panels, and copies
 * monster and reward data into currentQuest for the monster info list. Network actions cover the
 * screen with FrontalCollider until the CoopManager callback returns, and success hands control to
 * Owner.OnSelectCoopRoom.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Portal select menu.
/// </summary>
public class UI_PortalSelectMenu : MonoBehaviour {

	public UI_Portal_Old Owner { get; set; }

	/// <summary>
	/// Reused holder, refilled on each Open and passed to the monster info list.
	/// </summary>
	QuestModel.Param currentQuest = new QuestModel.Param();

	[SerializeField]
	private UILabel missionLabel;
	[SerializeField]
	private UILabel m_LabelBattlePoint;
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel clearConditionLabel;
	[SerializeField]
	private UILabel restrictLabel;
	[SerializeField]
	public Color m_RestrictedLabelColor;
	[SerializeField]
	public Color m_DefaultLabelColor;

	[SerializeField]
	public GameObject monsterInfoButton;

	[SerializeField]
	private GameObject infoHeader;
	[SerializeField]
	private GameObject buttonPanel;
	[SerializeField]
	private GameObject infoFooter;
	[SerializeField]
	private GameObject select2DeckButton;

	//ReceiveMessageMonsterInfo
	private GameObject callbackTarget;

	public void Awake()
	{
	}

	public void Open() {
		// Close sets the flag back to false.
		CoopManager.I.IsCoop = true;

		if (Owner.SelectMission != null) {
			missionLabel.text = Owner.SelectMission.name;
		} else if (Owner.SelectEventMission != null) {
			missionLabel.text = Owner.SelectEventMission.name;
		}
		
		m_LabelBattlePoint.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_BATTLE_POINT), Owner.SelectQuest.teamBp.ToString());
		titleLabel.text = Owner.SelectQuest.name;
		clearConditionLabel.text = Owner.SelectQuest.clearRequirement;
		// Cleared first so a quest without restrict text shows an empty label.
		restrictLabel.text = string.Empty;
		if( Owner.SelectQuest.restrict != null )
		{
			if( ! string.IsNullOrEmpty( Owner.SelectQuest.restrict.text ) )
			{
				restrictLabel.text = string.Format(
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), Owner.SelectQuest.restrict.text );
				bool violation = false;
				
				if ( Owner.SelectQuest.restrict != null )
				{
					int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
					// An out-of-range deck number skips the check, so no violation is shown.
					if (deckNo < Singleton<GlobalDataManager>.I.m_Player.decks.Count)
					{
						DeckModel.Param deckParam = Singleton<GlobalDataManager>.I.m_Player.decks[deckNo];
						//制限違反チェック
						if ( CoopManager.I.IsCoop4 )
						{
							// In IsCoop4 mode only the hand leader unit is checked; otherwise the
							// whole deck is checked.
							if ( Owner.SelectQuest.restrict.IsUnitRestricted( deckParam.HandLeaderUnit, deckParam ))
							{
								violation = true;
							}
						}else{
							if ( Owner.SelectQuest.restrict.IsDeckRestricted( deckParam ))
							{
								violation = true;
							}
						}
					}
				}
				// A violation switches to the restricted colour and starts the TweenAlpha ticker;
				// otherwise the default colour is used and the ticker stops.
				if( violation )
				{
					//ティッカー表示
					restrictLabel.color = m_RestrictedLabelColor;
					restrictLabel.GetComponent<TweenAlpha>().enabled = true;
				}else{
					restrictLabel.color = m_DefaultLabelColor;
					restrictLabel.GetComponent<TweenAlpha>().enabled = false;
				}
			}
		}
		
		// サブメニューを開く
		if( Singleton<GlobalDataManager>.I.isEnableFollowMatch )
		{
			//発生型
			Owner.m_SelectInfo2.AnimateFromBackWard(() => {
			});
		}else{
			//通常型
			Owner.m_SelectInfo.AnimateFromBackWard(() => {
			});
		}
		//ReceiveMessageMonsterInfo
		currentQuest.monsterData.Clear ();
		// Both lists are emptied on every Open so entries do not pile up across quests; they are
		// refilled only when a monster info button exists.
		currentQuest.rewardList.Clear ();
		if( monsterInfoButton != null ){
			CoopQuestModel.Quest quest = Owner.SelectQuest;

			currentQuest.monsterData.AddRange(quest.monsterData);

			// Rewards are copied only when the quest reports a reward list.
			if (quest.HasRewardList)
			{
				currentQuest.rewardList.AddRange(quest.rewardList);
			}
		}

		// Set whether or not the monster info button exists.
		currentQuest.restrict = Owner.SelectQuest.restrict;
	}

	public void Close() {
		CoopManager.I.IsCoop = false;
	}

	//--------------------------------------------------------------------
	// Message Receivers
	//--------------------------------------------------------------------

	private void OnButton( GameObject buttonObj ) {
		switch( buttonObj.name ) {
			case "ButtonCreate":
				// A normal, non-guild room with user lobby id 0.
				CreateRoom(false,0);
				break;
			case "ButtonJoin":
				// Switches the portal to the number-entry search screen.
				Owner.ChangePlace( UI_Portal_Old.Place.Search );
				break;
			case "ButtonGuildInvite":
				CreateRoom(true, 0);
				break;
			case "ButtonBack":
				//リストア防止
				Singleton<GlobalDataManager>.I.m_CurrentQuest.restrict = null;
				// Returns to the event list only when an event mission is selected without a
				// regular mission; every other case goes to the quest list and disables the
				// owner's select2DeckButton first.
				if( Owner.SelectEventMission!=null && Owner.SelectMission==null)
				{
					Owner.ChangePlace( UI_Portal_Old.Place.Event );
				}else{
					//他のボタンが表示されないようにする
					Owner.select2DeckButton.enabled = false;
					Owner.ChangePlace( UI_Portal_Old.Place.Quest );
				}
				break;
			case "ButtonRandom":
				RandomMatch();
				break;
			case "ButtonFollowRandom":
				FollowRandomMatch();
				break;
			case "Button Monster Info":
				Singleton<OutGameManager>.I.Menu.OpenMonsterInfoList (this.currentQuest,
				                                                      Singleton<UIManager>.I.SystemGUIParent.transform,
				                                                      null,
				                                                      UI_MonsterInfoList.PageType.Monster);
				break;
		}
	}

	/// <summary>
	/// Raises the frontal collider and a wait dialog, then closes both in the callback before
	/// acting on the result. An empty model id and a default ready status are passed, and event
	/// mode is read from the common save data.
	/// </summary>
	public void CreateRoom(bool isGuild, int userLobbyId) {
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.CREATE_PARTY);

		// 使用する[顔]の編成キャラクター
		string modelId = string.Empty;
		RoomModel.SlotInfo.Status readyStatus = default(RoomModel.SlotInfo.Status);
		
		//ギルド対応
		CoopManager.I.CreateRoom(Owner.SelectQuest.questId, modelId, readyStatus, Singleton<GlobalDataManager>.I.m_CommonSaveData.isEventMode, isGuild, userLobbyId, (ret) => {
			UI_WaitStatusDialog.CloseWaitStatusDialog();
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			// On success the owner moves on to the room; on failure an OK dialog appears and the
			// menu stays open.
			if (ret) {
				Owner.OnSelectCoopRoom();
			} else {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_CREATE_PARTY), null, false);
			}
		}, false);
	}

	private void RandomMatch(){
		RequestJoin(false);
	}
	private void FollowRandomMatch(){
		RequestJoin(true);
	}
	/// <summary>
	/// Shared by both random buttons; only isMutualFollow differs, and the location id is always 0.
	/// </summary>
	private void RequestJoin( bool isMutualFollow ) {
		int locationId = 0;
		
		//通信
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		CoopManager.I.JoinRoomRandomQuest( locationId, Owner.SelectQuest.questId, isMutualFollow, RoomModel.SlotInfo.Status.WAITING, (joinRet) => {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			
			if (joinRet == App.Network.Error.NONE)
			{
				// 成功
				Owner.OnSelectCoopRoom();
				return;
			}
			// Any error other than NONE cancels the room request, then shows the generic
			// join-failure dialog whatever cancelRet is.
			CoopManager.I.CancelRoom((cancelRet) => {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_JOIN), null, false);
			});
		});
	}

	#region UnitEditList
	/// <summary>
	/// Same as the search menu version, but it also toggles the button panel and the two-deck
	/// select button, and needs Owner.SelectQuest to be set.
	/// </summary>
	public void SetActiveForUnitEditList(bool isActive)
	{
		// ラベル類をアクティブ/非アクティブを切り替え
		this.infoHeader.SetActive(isActive);
		this.buttonPanel.SetActive(isActive);
		this.infoFooter.SetActive(isActive);
		this.select2DeckButton.SetActive(isActive);
		
		if( isActive ){
			//--------------------------
			//フィールド判定でレストリクト部分背景変化
			//ティッカー表示
			bool violation = false;
			if ( Owner.SelectQuest.restrict != null )
			{
				int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
				if (deckNo < Singleton<GlobalDataManager>.I.m_Player.decks.Count)
				{
					DeckModel.Param deckParam = Singleton<GlobalDataManager>.I.m_Player.decks[deckNo];
					//制限違反チェック
					if ( CoopManager.I.IsCoop4 )
					{
						if ( Owner.SelectQuest.restrict.IsUnitRestricted( deckParam.HandLeaderUnit, deckParam ))
						{
							violation = true;
						}
					}else{
						if ( Owner.SelectQuest.restrict.IsDeckRestricted( deckParam ))
						{
							violation = true;
						}
					}
				}
			}
			if( violation )
			{
				restrictLabel.color = m_RestrictedLabelColor;
				restrictLabel.GetComponent<TweenAlpha>().enabled = true;
			}else{
				restrictLabel.color = m_DefaultLabelColor;
				restrictLabel.GetComponent<TweenAlpha>().enabled = false;
			}
		}
	}
	#endregion //UnitEditList
}
