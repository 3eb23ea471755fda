/*
 * Runs a numeric keypad for typing a fixed-length room number and joining that cooperative room.
 * Open turns the coop flag on, stores the join and back callbacks, fills either a plain title or
 * the selected quest's details, and resets the entry to one dash per digit. OnButton sends key
 * presses by GameObject name: digits overwrite dashes at the cursor, and Join is only clickable
 * once no dash remains. RequestSearchRoom sends the typed text with the location and difficulty
 * stored by SetLocation, so SetLocation must run before a join, or the location stays -1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_PortalSearchNumMenu : MonoBehaviour {
	public UI_Portal_Old Owner { get; set; }

	[SerializeField] public GameObject m_LocationName;
	[SerializeField] private UILabel titleLabel;

	/// <summary>
	/// Stays -1 until SetLocation is called, and is passed to JoinRoom unchanged.
	/// </summary>
	private int m_LocationId = -1;

	[SerializeField] 
	public GameObject m_QuestInfo;
	[SerializeField]
	public UILabel m_LabelBattlePoint;
	[SerializeField]
	public UILabel m_QuestLabel;
	[SerializeField]
	public UILabel m_QuestTitle;
	[SerializeField]
	public UILabel m_QuestClearCondition;
	[SerializeField]
	public UILabel m_QuestRestrict;
	[SerializeField]
	private UILabel restrictLabel;
	[SerializeField]
	public Color m_RestrictedLabelColor;
	[SerializeField]
	public Color m_DefaultLabelColor;

	[SerializeField]
	private int maxNumCount;
	[SerializeField]
	private UILabel labelNum;
	[SerializeField]
	private UIButton joinButton;
	[SerializeField]
	private UISprite joinButtonBaseSprite;
	[SerializeField]
	private UISprite joinButtonTextSprite;

	[SerializeField]
	private GameObject infoHeader;//検索中は非表示
	[SerializeField]
	private GameObject NumPanel;//検索中表示
	[SerializeField]
	private GameObject infoFooter;

	/// <summary>
	/// Index of the next character to overwrite in labelNum, from 0 up to m_nDigit; it equals
	/// m_nDigit once the entry is full.
	/// </summary>
	private int m_nCursor;
	/// <summary>
	/// Room number length, set only by Open; AddNum and ClearNum rely on it.
	/// </summary>
	private int m_nDigit;
	private Action m_OnJoin;
	private Action m_OnBack;

	private int m_QuestId;
	private int m_questHard;

	/// <summary>
	/// Only stores the values; RequestSearchRoom reads them at join time.
	/// </summary>
	public void SetLocation(int _locationId, int _questHard)
	{
		m_LocationId = _locationId;
		m_questHard = _questHard;
	}
	
	public void Open( int digitNum, int questId, string questName, Action onJoin, Action onBack ) {
		// Close sets this back to false, so Open and Close should be called in pairs.
		CoopManager.I.IsCoop = true;
		m_nDigit = digitNum;
		m_OnJoin = onJoin;
		m_OnBack = onBack;

		m_QuestId = questId;
		// Without an owner, quest panel or selected quest, only the title label is set, and only
		// when questName is non-empty; the restrict label is not touched.
		if(Owner==null
		   || m_QuestInfo == null
		   || Owner.SelectQuest == null)
		{
			if(!string.IsNullOrEmpty(questName))titleLabel.text = questName;
		}else{
			if(m_LocationName!=null)m_LocationName.SetActive(false);
			m_QuestInfo.SetActive(true);
			// If neither a mission nor an event mission is selected, m_QuestLabel keeps whatever
			// text it already had.
			if(Owner.SelectMission!=null)
			{
				m_QuestLabel.text = Owner.SelectMission.name;
			}else if(Owner.SelectEventMission!=null)
			{
				m_QuestLabel.text = Owner.SelectEventMission.name;
			}
			
			m_LabelBattlePoint.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_BATTLE_POINT), Owner.SelectQuest.teamBp.ToString());
			m_QuestTitle.text = Owner.SelectQuest.name;
			m_QuestClearCondition.text = Owner.SelectQuest.clearRequirement;
			// Cleared first so a quest without restrict text does not show text left over from an
			// earlier quest.
			m_QuestRestrict.text = string.Empty;
			if( Owner.SelectQuest.restrict != null )
			{
				if( ! string.IsNullOrEmpty( Owner.SelectQuest.restrict.text ) )
				{
					m_QuestRestrict.text = string.Format(
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), Owner.SelectQuest.restrict.text );
					bool violation = false;
					if ( Owner.SelectQuest.restrict != null )
					{
						int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
						// If the current deck number is not below the deck count, the check is
						// skipped and violation stays false.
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
						//ティッカー表示
						m_QuestRestrict.color = m_RestrictedLabelColor;
						// A violation recolours the label and starts its TweenAlpha ticker; the
						// label must carry a TweenAlpha component.
						m_QuestRestrict.GetComponent<TweenAlpha>().enabled = true;
					}else{
						m_QuestRestrict.color = m_DefaultLabelColor;
						m_QuestRestrict.GetComponent<TweenAlpha>().enabled = false;
					}
				}
			}
		}
		
		
		
		// Seven or more digits shrink the number font to 60; shorter numbers leave the font size
		// as it is.
		if (7 <= digitNum) {
			labelNum.fontSize = 60;
		}
		// Resets the entry to dashes and the cursor to 0, which also disables Join.
		ClearNum();
	}

	public void Close() {
		CoopManager.I.IsCoop = false;
	}

	//--------------------------------------------------------------------
	// Message Receivers
	//--------------------------------------------------------------------

	private void OnButton( GameObject buttonObj ) {
		// Buttons are told apart only by GameObject name; a name not listed here does nothing.
		switch (buttonObj.name) {
			case "Button1": AddNum(1); break;
			case "Button2": AddNum(2); break;
			case "Button3": AddNum(3); break;
			case "Button4": AddNum(4); break;
			case "Button5": AddNum(5); break;
			case "Button6": AddNum(6); break;
			case "Button7": AddNum(7); break;
			case "Button8": AddNum(8); break;
			case "Button9": AddNum(9); break;
			case "Button0": AddNum(0); break;
			case "ButtonClear": ClearNum(); break;
			case "ButtonBack": if (null != m_OnBack) { m_OnBack(); } break;
			case "ButtonJoin": RequestSearchRoom(); break;
		}
	}

	private void AddNum( int value ) {
		// Only single digits 0 to 9 are accepted.
		if (value < 0 || 9 < value) {
			return;
		}

		// Once every slot is filled, further digits are ignored until Clear.
		if (m_nDigit <= m_nCursor) {
			return;
		}

		// Swaps the dash at the cursor for the digit, e.g. with 4 digits, "----", cursor 0 and
		// value 5, the text becomes "5---" and the cursor moves to 1.
		string s = labelNum.text.Remove(m_nCursor, 1).Insert(m_nCursor, value.ToString());
		labelNum.text = s;

		m_nCursor = Mathf.Min(m_nDigit, m_nCursor + 1);
		
		UpdateNumState();
	}

	private void ClearNum() {
		// Builds exactly m_nDigit dashes; if m_nDigit is 0 the label is empty, so no dash is found
		// and Join is enabled at once.
		labelNum.text = string.Empty;
		for (int n = 0; n < m_nDigit; n++) {
			labelNum.text += "-";
		}
		m_nCursor = 0;
		UpdateNumState();
	}

	private void UpdateNumState() {
		// A dash marks an unfilled slot, so Join becomes active only when every digit has been
		// typed.
		bool enable = (labelNum.text.Contains("-") ) ? false : true;
		// Both the collider and the button component are switched, so a disabled Join neither
		// takes taps nor reacts visually.
		joinButton.collider.enabled = enable;
		joinButton.enabled = enable;
		if (enable) {
			joinButtonBaseSprite.spriteName = "btn_common_yes";
			joinButtonTextSprite.spriteName = "txt_join";
		} else {
			joinButtonBaseSprite.spriteName = "btn_common2_disable";
			joinButtonTextSprite.spriteName = "txt_join_g";
		}
	}

	private void RequestSearchRoom() {
		//通信
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// The typed label text is the room number; every result first drops the frontal collider
		// raised above, then only success calls m_OnJoin.
		CoopManager.I.JoinRoom(m_QuestId, labelNum.text, RoomModel.SlotInfo.Status.WAITING, (joinRet) => {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			if (joinRet == App.Network.Error.NONE) {
				// 成功
				if (null != m_OnJoin) {
					m_OnJoin();
				}
				return;
			}

			string message = string.Empty;
			// Two known errors get their own message; every other error falls back to the generic
			// join-failure message.
			switch (joinRet) {
			case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_SEARCH);
				break;
			case App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_NO_SLOT);
				break;
			default:
				message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_JOIN);
				break;
			}

			// The room request is cancelled before the dialog appears; the dialog opens whatever
			// cancelRet is, and pressing OK clears the entry.
			CoopManager.I.CancelRoom((cancelRet) => {
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (retDialog) => {
					ClearNum();
				}, false);
			});
		}, m_LocationId, m_questHard );
	}

	#region UnitEditList
	/// <summary>
	/// Shows or hides the header, number panel and footer. Activating also repeats the restriction
	/// check, writing to restrictLabel rather than m_QuestRestrict, and reads Owner.SelectQuest
	/// with no null check, so Owner must already hold a quest.
	/// </summary>
	public void SetActiveForUnitEditList(bool isActive)
	{
		// ラベル類をアクティブ/非アクティブを切り替え
		infoHeader.SetActive(isActive);
		NumPanel.SetActive(isActive);
		infoFooter.SetActive(isActive);
		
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
