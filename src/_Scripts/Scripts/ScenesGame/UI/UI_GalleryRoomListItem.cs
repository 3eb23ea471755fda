/*
 * Shows one gallery room entry: a numbered title, a current-room or other-room icon, and either a
 * move button or a disabled button. When pressed, it reports its room number through the stored
 * callback.
 */
using UnityEngine;

public class UI_GalleryRoomListItem : MonoBehaviour {

	[SerializeField]
	private UILabel m_RoomTitleLabel = null;
	[SerializeField]
	private GameObject m_CurrentRoomIcon = null;
	[SerializeField]
	private GameObject m_NoCurrentRoomIcon = null;
	[SerializeField]
	private GameObject m_MoveButton = null;
	[SerializeField]
	private GameObject m_DisableButton = null;

	private System.Action<int> m_OnButton = null;
	private int m_roomNo = 0;

	public void Open(int roomNo, bool isCurrentRoom, System.Action<int> onButton) {
		m_OnButton = onButton;
		// Titles are one-based, so room number 0 is shown as 1.
		m_RoomTitleLabel.text = string.Format(MessageManager.I.GetMessage(Message.Common_msg.TOWN_GALLERY_ROOM_NAME), roomNo + 1);
		m_roomNo = roomNo;
		// 現在のルームかどうかで画像切り替え
		m_CurrentRoomIcon.SetActive(isCurrentRoom);
		m_NoCurrentRoomIcon.SetActive(!isCurrentRoom);

		// 「移動」ボタンを表示するかどうか
		m_MoveButton.SetActive (!isCurrentRoom);
		// 「現在のルーム」ボタンを表示するかどうか
		m_DisableButton.SetActive (isCurrentRoom);
	}

	private void OnButton(GameObject buttonObj) {
		// Does nothing if Open was given no callback.
		if (m_OnButton != null) {
			m_OnButton (m_roomNo);
		}
	}
}
