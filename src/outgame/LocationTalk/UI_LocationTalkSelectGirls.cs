/*
 * Girls variant of the location-talk selector, which puts every choice behind a confirmation
 * dialog. A press finds the button's index by name, shows the character's name in a message, and
 * draws that character's sprite above the dialog. Only a Yes answer forwards the press to the
 * owner. Invalidated choices are masked and their buttons disabled.
 */
using UnityEngine;

public class UI_LocationTalkSelectGirls : UI_LocationTalkSelect
{
	//★プロパティ════════════════════════════════════
	//-- Public ----------------------------------
	//-- Protected -------------------------------
	//-- Private ---------------------------------
	[SerializeField] GameObject[] m_MaskList;
	/// <summary>
	/// m_MaskList, m_ButtonList, m_CharaSpriteList and the base name list share one index per
	/// character.
	/// </summary>
	[SerializeField] UIButton[] m_ButtonList;
	[SerializeField] UISprite[] m_CharaSpriteList;
	[SerializeField] GameObject	m_ConfirmDialog;
	[SerializeField] UILabel	m_ConfirmLabel;
	System.Action<Dialog.Result>	m_onComplete;
	UISprite						m_ConfirmSprite;

	//★関数═════════════════════════════════════════
	//-- Public ----------------------------------
	//--------------------------------------------
	//--------------------------------------------
	//ボタン押された
	//--------------------------------------------
	public override void OnButton(GameObject buttonObj)
	{
		// 確認ダイアログ表示中ならボタンが押されても処理しない
		if (m_ConfirmDialog.activeSelf) {
			return;
		}
		
		// 押されたボタンのインデックスを検索する
		int idx	= -1;
		// Matching is by GameObject name, so the first button with an equal name wins, and an
		// unknown name leaves idx at -1 and the press is ignored.
		for (int i = 0, size = m_ButtonList.Length; i < size; ++i)
		{
			if (buttonObj.name == m_ButtonList[i].gameObject.name)
			{
				idx	= i;
				break;
			}
		}
		if (idx < 0) {
			return;
		}

		// 確認ダイアログ
		string charaName = m_CharacterNameList[idx];
		UISprite sprite = m_CharaSpriteList[idx];
		this.OpenDialog(charaName, sprite, (Dialog.Result result) => {
			if (result == Dialog.Result.Yes) {
				// base.OnButton here runs the base implementation, which notifies the owner.
				base.OnButton(buttonObj);
			}
		});
	}
	/// <summary>
	/// 選択を無効化.
	/// </summary>
	public override void InvalidateSelect(int idx)
	{
		// An index that is out of range for either array is ignored.
		if(idx < 0 || m_MaskList.Length <= idx || m_ButtonList.Length <= idx) {
			return;
		}
		
		m_MaskList[idx].TrySetActive(true);
		m_ButtonList[idx]	.isEnabled = false;
	}
	//-- Private ---------------------------------

	void OnDialogButton(GameObject buttonObj)
	{
		string name = buttonObj.name;
		switch (name)
		{
		// Only objects named "DialogYes" and "DialogNo" close the dialog; any other name does
		// nothing.
		case "DialogYes"	: CloseDialog(Dialog.Result.Yes); break;
		case "DialogNo"		: CloseDialog(Dialog.Result.No); break;
		}
	}

	void OpenDialog(string charaName, UISprite charaSprite, System.Action<Dialog.Result> onComplete)
	{
		m_onComplete	= onComplete;

		m_ConfirmSprite = charaSprite;
		if (m_ConfirmSprite != null) {
			// Depth 100 lifts the chosen sprite above the dialog, and CloseDialog puts it back to
			// 0.
			m_ConfirmSprite.depth = 100;
		}

		//ダイアログ表示
		m_ConfirmLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CHARA_SELECT_CONFIRM), charaName);
		m_ConfirmDialog.gameObject.TrySetActive(true);
	}
	void CloseDialog(Dialog.Result result)
	{
		//ダイアログ非表示
		m_ConfirmDialog.gameObject.TrySetActive(false);

		if (m_ConfirmSprite != null) {
			m_ConfirmSprite.depth = 0;
			m_ConfirmSprite = null;
		}

		// The callback is cleared right after it runs, so a later close does not deliver a result
		// again.
		Util.SafeInvoke(m_onComplete, result);
		m_onComplete	= null;
	}
}
