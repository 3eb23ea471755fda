/*
 * Menu shown while visiting a friend's town. Open stores the friend and shows their name, and
 * Close clears it again. The walk button switches walking mode on or off on the TownManager,
 * depending on whether the player's own character exists. The back button returns to the player's
 * own town scene.
 */
using UnityEngine;

/// <summary>
/// おでかけ(フレンドの街を見に行っている)中のメニュー
/// </summary>
public class OdekakeMenu : MonoBehaviour {
	[SerializeField]
	private UILabel userNameLabel;

	[SerializeField]
	private GameObject walkObject;

	[SerializeField]
	private GameObject walkItemObject;

	[SerializeField]
	private GameObject viewItemObject;

	private FriendInfo friendInfo;

	// 開く
	public void Open(FriendInfo info)
	{
		this.friendInfo = info;
		this.userNameLabel.text = info.userInfo.name;
		this.gameObject.SetActive(true);
		ShowWalkButton(true, true);
	}

	// 閉じる
	public void Close()
	{
		this.friendInfo = null;
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// 散歩ボタンの表示. bWalk なら「散歩する」、でなければ「見る(散歩をやめる)」
	/// </summary>
	public void ShowWalkButton(bool bShow, bool bWalk)
	{
		// When the button is hidden, the walk and view items keep their previous states.
		walkObject.SetActive(bShow);
		if (bShow) {
			walkItemObject.SetActive(bWalk);
			viewItemObject.SetActive(!bWalk);
		}
	}

	// 散歩ボタン OnClick
	private void OnClickWalk(GameObject buttonObj)
	{
		// Once Close has cleared friendInfo, walk clicks do nothing.
		if (this.friendInfo == null) {
			return;
		}
		if (Singleton<CharacterManager>.I.myChara == null) {
			Singleton<TownManager>.I.SetupWalkingMode();
		} else {
			Singleton<TownManager>.I.CleanupWalkingMode();
		}
	}

	// 自分の街へ戻る OnClick
	private void OnClickBack(GameObject buttonObj)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.cancel);
		SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
	}
}
