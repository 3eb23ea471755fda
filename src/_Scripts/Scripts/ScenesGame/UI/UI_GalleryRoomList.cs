/*
 * Fills a grid with one room entry for each room number from 0 up to the player's highest room
 * number. It marks the entry equal to the current room and gives every entry the same callback.
 * Closing only hides the panel.
 */
using UnityEngine;

public class UI_GalleryRoomList : MonoBehaviour {

	[SerializeField]
	private GameObject itemPrefab;
	[SerializeField]
	private UIGrid m_grid = null;

	public void Open(System.Action<int> onButton, int currentRoomNo) {
		gameObject.SetActive (true);
		CreateGalleryRoomItems (onButton, currentRoomNo);
	}

	private void CreateGalleryRoomItems(System.Action<int> onButton, int currentRoomNo) {
		// ルーム数
		int roomNum = GlobalDataManager.I.m_Player.town.roomMaxNo;
		// All rooms fit on one line: a roomMaxNo of 3 gives four items, numbered 0 to 3.
		m_grid.maxPerLine = roomNum + 1;
		// ルームアイテムの作成
		for (int i = 0; i <= roomNum; i++) {
			GameObject obj = Instantiate (itemPrefab) as GameObject;
			obj.transform.parent = m_grid.transform;
			obj.transform.localPosition = new Vector3 (0, 0, 0);
			obj.transform.localScale = new Vector3 (1, 1, 1);
			obj.GetComponent<UI_GalleryRoomListItem> ().Open (i, i == currentRoomNo, onButton);
		}
		m_grid.Reposition();
	}

	private void OnClickClose()
	{
		gameObject.SetActive(false);
	}
}
