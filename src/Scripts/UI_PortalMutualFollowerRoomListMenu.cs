/*
 * Lays out one row per mutual-follower lobby under itemRoot and plays the list's entry animation.
 * LobbiesInfo, HelpersInfo, CampaignIconNames and Portal are assigned from outside before Open.
 * Open first destroys any earlier rows, then builds new ones and passes them to
 * Portal.m_MutualFollowerRoomInfo, whose copy is cleared when the animation ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_PortalMutualFollowerRoomListMenu : MonoBehaviour 
{
	/// <summary>
	/// オーナー
	/// </summary>
	public GameObject Owner { get; set; }

	/// <summary>
	/// ポータルコントローラー
	/// </summary>
	public UI_Portal_Old Portal { get; set; }

	public List<LobbyInfo> LobbiesInfo;
	public List<HelperInfo> HelpersInfo;

	public List<string> CampaignIconNames;

	// SerializeField
	//---------------------------------------------------------------------------------------

	/// <summary>
	/// リスト項目の基準座標
	/// </summary>
	[SerializeField]
	float					itemBaseHeight;

	/// <summary>
	/// リスト項目の親
	/// SimpleScrollが入ること
	/// </summary>
	[SerializeField]
	GameObject				itemRoot;

	[SerializeField]
	UILabel titleLabel;

	[SerializeField]
	GameObject titleBG;

	//! @name Variable.
	//---------------------------------------------------------------------------------------



	List<GameObject>		itemList = new List<GameObject>();


	// @name Script event.
	//---------------------------------------------------------------------------------------

	/// <summary>
	/// Open
	/// </summary>
	public void Open() {
		// Clearing first means reopening replaces the rows instead of stacking new ones on top.
		Close(true);

		if (titleBG != null)
		{
			titleBG.gameObject.SetActive(true);
		}
		CreateListItem();

		Portal.m_MutualFollowerRoomInfo.m_ListItems.AddRange( itemList );

		Portal.m_MutualFollowerRoomInfo.AnimateFromBackWard ( () =>
		{
			Portal.m_MutualFollowerRoomInfo.m_ListItems.Clear();
		} );
	}

	/// <summary>
	/// Close
	/// </summary>
	public void Close(bool isCloseTitle = true) {
		DestroyListItem();

		if (titleBG != null)
		{
			if (isCloseTitle)
			{
				titleBG.gameObject.SetActive(false);
			}
		}
	}

	// @name Called when unity event.
	//---------------------------------------------------------------------------------------

	void OnDestroy() {
		Close(true);
	}


	// @name CreateListItem
	//---------------------------------------------------------------------------------------

	/// <summary>
	/// リストアイテムの作成
	/// </summary>
	void CreateListItem() {
		// Rows start at itemBaseHeight and step down 160 units, so a base of 200 gives rows at
		// 200, 40 and -120.
		float y = itemBaseHeight;
		for(int i = 0; i < LobbiesInfo.Count; ++i)
		{
			GameObject itemObject = (GameObject)Instantiate (Resources.Load("UI/Prefabs/UI_PortalMutualFollowerRoomListItem"));
			itemObject.transform.parent = itemRoot.transform;
			itemObject.transform.localPosition = Vector3.up * y;
			itemObject.transform.localScale = Vector3.one;		
			UI_PortalMutualFollowerRoomListItem item = itemObject.GetComponent<UI_PortalMutualFollowerRoomListItem>();

			// campaignIconId indexes CampaignIconNames, and ids outside the list leave the row
			// without an icon. This must happen before Setup, which loads the icon.
			if(CampaignIconNames != null && LobbiesInfo[i].campaignIcon != null)
			{
				int iconId = LobbiesInfo[i].campaignIcon.campaignIconId;
				if(0<=iconId && iconId < CampaignIconNames.Count)
				{
					item.SetCampaignIconName( CampaignIconNames[iconId] );
				}
			}

			// HelpersInfo is paired with LobbiesInfo by index, so it needs at least as many
			// entries.
			item.Setup(HelpersInfo[i], LobbiesInfo[i]);
			item.m_OnButton = delegate(UI_PortalMutualFollowerRoomListItem selectedItem)
			{
				// The room is joined with the selected row's invite code, and the place changes to
				// MutualFollowerRoom only in the completion callback.
				Portal.IntoRoomWithInviteCode(selectedItem.LobbyInfo.inviteCode, delegate(){
					Portal.ChangePlace(UI_Portal_Old.Place.MutualFollowerRoom);
				});


			};
			itemList.Add (itemObject);
			y-= 160;
		}
		Util.ClearPanelScroll(itemRoot.GetComponent<UIPanel>(), Vector3.zero);
	}



	/// <summary>
	/// ListItem破棄
	/// </summary>
	void DestroyListItem() {
		foreach(GameObject item in itemList) {
			Destroy(item);
		}
		itemList.Clear();
	}
}
