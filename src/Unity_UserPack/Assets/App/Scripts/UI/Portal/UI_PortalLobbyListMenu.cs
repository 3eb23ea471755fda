/*
 * Manages a titled lobby list for a quest and the join flow for a chosen lobby. OnButtonPressed
 * runs as a coroutine: it starts the search animation and the join request together and waits
 * until both have reported. It then moves to the room screen on success, or back to the portal
 * otherwise.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Message;

public class UI_PortalLobbyListMenu : MonoBehaviour
{
    #region SerializeField

	[SerializeField] private float itemBaseHeight;

	[SerializeField] private GameObject itemRoot;
	[SerializeField] private UILabel titleLabel;

	#endregion

	#region Properties 

	public GameObject Owner { get; set; }

	public UI_Portal_Old Portal { get; set; }

	#endregion

	#region Variables
	/// <summary>
	/// GameObjects owned by this menu; Close and OnDestroy destroy them all and empty the list.
	/// </summary>
	List<GameObject> itemList = new List<GameObject>();
	#endregion

	#region Public

	public void Open(string questName)
	{
		Close();

		titleLabel.text = questName;

		Portal.m_SearchNumInfo.AnimateToForward(()=>
		{
		});
	}
	
	public void SetRoomListItems(List<RoomModel.UserLobby> roomListItems, bool isNear)
	{
		CreateListItem(roomListItems, isNear);
	}

	public void Close()
	{
		DestroyListItem();
	}

	#endregion

	#region Private/Protected

	private void OnDestroy()
	{
		Close();
	}
	
	private void CreateListItem(List<RoomModel.UserLobby> roomListItems, bool isNear)
	{
		DestroyListItem();
	}

	private IEnumerator OnButtonPressed(RoomModel.UserLobby lobby, bool isNear)
	{
		// Counts finished tasks; the wait below ends when the animation and the join callback have
		// each incremented it, bringing it to 2.
		int completeAnimations = 0;

		Portal.m_SearchNumInfo.AnimateToForward(()=>
		{
			completeAnimations++;
		});

		// 招集リクエスト
		bool requestJoinRoomResult = false;
		RoomModel.SlotInfo.Status slotType = RoomModel.SlotInfo.Status.WAITING;
		Singleton<CoopManager>.I.JoinRoom(lobby.questId, lobby.partyNumber, slotType, (ret) =>
		{
			requestJoinRoomResult = ret == App.Network.Error.None;
			completeAnimations++;
		});

		// 全て完了したらルーム画面に遷移
		while(completeAnimations != 2)
		{
			yield return new WaitForEndOfFrame();
		}

		if(requestJoinRoomResult == true)
		{
			// ロビーに参加したのでルーム画面へ
			Portal.OnSelectCoopRoom();
		}
		else
		{
			// 招集(ロビー参加)失敗したら最初に戻る
			SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
		}
	}

	private void DestroyListItem()
	{
		foreach(GameObject item in itemList)
		{
			Destroy(item);
		}
		
		itemList.Clear();
	}

	/// <summary>
	/// Returns the user info from the first slot whose user id equals the lobby's host id, or null
	/// for a null lobby or when no slot matches.
	/// </summary>
	private RoomModel.UserInfo getHostUserInfo(RoomModel.UserLobby lobby)
	{
		if (lobby == null)
		{
			return null;
		}

		foreach(RoomModel.SlotInfo info in lobby.slotInfos)
		{
			if (info.userInfo.userId == lobby.hostUserId)
			{
				return info.userInfo;
			}
		}
		return null;
	}
	#endregion

}
