/*
 * Fills one row of the present list from a PresentModel.Param and passes its taps on. Open must
 * run first: it stores the owning UI_Present, the data and the row callback, fills the labels and
 * spawns the present icon. SetMode then shows either a single receive button or a selection
 * toggle. The toggle's state lives in the owner's list of selected ids, and the owner also decides
 * whether a new selection still fits under its limit.
 */
using System;
using UnityEngine;

public class UI_PresentListItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelTitle;     //!< 名前ラベル.
	[SerializeField]
	private UILabel m_LabelDescription;     //!< 説明文ラベル.
	[SerializeField]
	private UILabel m_LabelDate;     //!< 有効期限ラベル.
	[SerializeField]
	private GameObject m_PlacePresentIcon;     //!< プレゼントアイコン配置場所.
	[SerializeField]
	private GameObject m_PlaceExpireDate;     //!< 有効期限を配置している場所.
	[SerializeField]
	private UIButton m_receiveButton;		//!< 受け取るボタン.

	/// <summary>
	/// Shown only in SelectReceive mode, where its checked state mirrors whether the owner's
	/// selection holds this present's id.
	/// </summary>
	[SerializeField]
	public UI_Toggle selectReceiveToggle;		//!< 選んで受けとるチェック.

	#region 通信データから読み込む.
	public PresentModel.Param m_PresentData;		//!< プレゼントデータ
	#endregion

	/// <summary>
	/// Called with this row when a button named "Button Get" or "Button Sell" is pressed; if it is
	/// null, those presses do nothing.
	/// </summary>
	private Action<UI_PresentListItem> m_OnButton;     //!< ボタン押下時に呼ばれる.

	private UI_PresentIcon m_PresentIcon;
	private UI_Present owner;

	/// <summary>
	/// プレゼントデータを元にデータ設定.
	/// </summary>
	/// <param name="present"></param>
	/// <param name="onButton"></param>
	public void Open(PresentModel.Param present, Action<UI_PresentListItem> onButton, UI_Present owner)
	{
		this.owner = owner;

		m_PresentData = present;
		m_OnButton = onButton;

		m_LabelTitle.text = m_PresentData.name;

		m_LabelDescription.text = m_PresentData.comment;

		// With no expiry string the whole expiry area is hidden and the date label keeps whatever
		// text it had.
		GameObject setActive = m_PlaceExpireDate;
		if (string.IsNullOrEmpty(m_PresentData.expire)) {
			setActive.SetActive(false);
		} else {
			m_LabelDate.text = m_PresentData.expire;
		}


		// アイコンを配置.
		GameObject icon = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon"));
		// The icon is parented under the placeholder, and its local position and scale are reset
		// so it sits exactly at the placeholder.
		Transform t = icon.transform;
		t.parent = m_PlacePresentIcon.transform;
		t.localPosition = Vector3.zero;
		t.localScale = Vector3.one;
		m_PresentIcon = icon.GetComponent<UI_PresentIcon>();
		// 設定.
		m_PresentIcon.SetPresent(m_PresentData);

	}


	/// <summary>
	/// ボタン取得時.
	/// </summary>
	/// <param name="buttonObj"></param>
	private void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by GameObject name, so renaming a button in the prefab stops its
		// case from matching.
		switch (buttonObj.name) {
			// もらう.
			case "Button Get":
			case "Button Sell":
				if (m_OnButton != null) {
					m_OnButton(this);
				}
				break;
			// もらえるものを見る.
			case "IconSprite":
			case "IconTexture":
				switch (m_PresentData.PresentType) {
					case PresentModel.Param.TypeIndex.Card:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Empty, null);
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Empty, null);
						break;
				}
				break;
		}
	}


	public void SetMode(UI_Present.Mode mode)
	{
		switch (mode) 
		{
		case UI_Present.Mode.Receive:
			m_receiveButton.gameObject.SetActive (true);
			selectReceiveToggle.gameObject.SetActive(false);
			break;

		// Requires Open to have run, since owner is read here; the toggle starts checked only if
		// the owner's selection already holds this present's id.
		case UI_Present.Mode.SelectReceive:
			m_receiveButton.gameObject.SetActive (false);
			selectReceiveToggle.gameObject.SetActive(true);

			// トグル表示のセットアップ.
			if (owner.m_SelectPresents.Contains (m_PresentData.id)) {
				selectReceiveToggle.IsValid = true;
				selectReceiveToggle.SetValid (true);
			} else {
				selectReceiveToggle.IsValid = false;
				selectReceiveToggle.SetValid (false);
			}

			selectReceiveToggle.SetDelegate ((bool isValid) => {
				// The owner returns false when it refuses the change; the toggle is then forced
				// back off and a dialog shows the warning message with the owner's
				// SelectReceiveLimit formatted into it.
				bool add = owner.SetSelectPresentList(m_PresentData,isValid);
				
				if(!add)
				{
					selectReceiveToggle.IsValid = false;
					selectReceiveToggle.SetValid (false);

					string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PRESENT_RECEIVE_WARN_MULTI_LIMIT), owner.SelectReceiveLimit);
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (Dialog.Result receive) => {return;});
					return ;
				}
				return;
			});
			break;
		}
	}
}
