/*
 * Hosts the quest list for the portal. Open links the list menu to the owning portal, opens it for
 * a mission and enables the owner's quest deck button. An event mission is first turned into a
 * Mission carrying only its locationId and name. Cancel reopens the currently selected event
 * mission or mission on the owner. The random button joins a waiting room at the selected location
 * and difficulty, blocking input until the reply.
 */
using UnityEngine;
using App;
using Error = App.Network.Error;

public class UI_PortalQuestMenu : MonoBehaviour
{
	/// <summary>
	/// クエストリストメニュー
	/// </summary>
	[SerializeField] private UI_PortalQuestListMenu questListMenu;

	/// <summary>
	/// ボタンパネル
	/// </summary>
	[SerializeField] private GameObject buttonPanel;
	/// <summary>
	/// フッダー情報
	/// </summary>
	[SerializeField] private GameObject infoFooter;
	/// <summary>
	/// クエストリスト
	/// </summary>
	[SerializeField] private GameObject UI_PortalQuestList;
	/// <summary>
	/// デッキ編集ボタン
	/// </summary>
	[SerializeField] private GameObject editDeckButton;
	/// <summary>
	/// 場所名ウィンドウ
	/// </summary>
	[SerializeField] private GameObject windowLoacationName;

	/// <summary>
	/// 難易度
	/// </summary>
	public int difficulty;

	/// <summary>
	/// 親
	/// </summary>
	public UI_Portal_Old Owner { get; set; }

	/// <summary>
	/// Awake
	/// </summary>
	public void Awake()
	{
		// Awake reads Owner, so Owner must already be assigned when this object first wakes.
		this.Owner.m_LocationInfo.SetupDefaultPos();
	}

	/// <summary>
	/// 開く
	/// </summary>
	public void Open( CoopQuestModel.Mission mission )
	{
		Close();

		// The list menu reads Portal while building rows, so both links are set before opening.
		questListMenu.Portal = Owner;
		questListMenu.Owner = this.gameObject;
		questListMenu.Open( mission );
		this.Owner.questDeckButton.enabled = true;
	}

	public void Open( CoopQuestModel.EventMission eventMission )
	{
		// Only locationId and name carry over; the list needs nothing else from the event mission.
		CoopQuestModel.Mission mission =
		new CoopQuestModel.Mission
		{
			locationId	= eventMission.locationId,
			name		= eventMission.name
		};

		this.Open( mission );
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	public void Close()
	{
		if( null != questListMenu )
		{
			questListMenu.Close();
		}
	}

	/// <summary>
	///「戻る」ボタン押下
	/// </summary>
	private void OnButtonCancel()
	{
		// イベントミッション選択中の場合
		if ( Owner.SelectEventMission != null )
		{
			// An event mission takes priority over a normal mission when both are selected.
			Owner.OnSelectCoopEventMission( Owner.SelectEventMission );
		}
		else if ( Owner.SelectMission != null )
		{
			Owner.OnSelectCoopMission( Owner.SelectMission );
		}
	}

	private void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
			case "ButtonRandom":
				this.RandomMatch();
			break;
		}
	}


	private void RandomMatch()
	{
		// ボタンを押せなくするパネルを表示
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		// ミッションのタイプとルームの部屋IDを取得して、マッチングする
		CoopQuestModel.Mission mission = null;
		{
			// Here the normal mission is preferred over the event mission, the opposite order from
			// OnButtonCancel.
			if ( Owner.SelectMission != null )
			{
				mission = Owner.SelectMission;
			}
			else
			{
				mission = Owner.SelectEventMission;
			}
		}
		
		// The collider is released on any result, but only Error.None moves on to the room screen.
		Singleton<CoopManager>.I.JoinRoomRandomDifficulty( mission.locationId, Owner.SelectDifficult, RoomModel.SlotInfo.Status.WAITING, ( joinRet ) =>
	    {
	    	// ボタンを押せなくするパネルを非表示
        	Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	    	if ( joinRet == Error.None )
	    	{
				Owner.OnSelectCoopRoom();
	    	}
		} );
	}

	/// <summary>
	/// Toggles the list, footer, location name, button panel and deck edit button together.
	/// </summary>
	public void SetActiveForUnitEditList( bool isActive )
	{
		buttonPanel.SetActive(isActive);
		infoFooter.SetActive(isActive);
		windowLoacationName.SetActive(isActive);
		UI_PortalQuestList.SetActive(isActive);
		editDeckButton.SetActive(isActive);
	}
}
