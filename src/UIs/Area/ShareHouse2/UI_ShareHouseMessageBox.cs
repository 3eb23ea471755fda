/*
 * Confirmation dialog built from one prefab that holds several variants. The static Open
 * instantiates it under the menu, stores the OK and cancel callbacks, and shows only the variant
 * matching the given Type; Type.None shows none. Callers then set the title, message and cost on
 * every label in each array.
 */
using System;
using UnityEngine;

public class UI_ShareHouseMessageBox : MonoBehaviour
{
#region Enum
	public enum Type
	{
		RandomInvite,
		PremiumInvite,
		FreeInvite,
		MessageBox,
		RenovationBuy,
		BoostInvite,
		None,
	}
#endregion
#region Inspector Field
	[SerializeField]
	protected GameObject[] m_dialogs;

	[SerializeField]
	protected UILabel[] m_titleText;

	[SerializeField]
	protected UILabel[] m_messageText;

	[SerializeField]
	protected UILabel[] m_costText;
#endregion
#region Public Method

	public void SetTitle(string title)
	{
		foreach (var text in m_titleText)
		{
			text.text = title;
		}
	}

	public void SetMessage(string title)
	{
		foreach (var text in m_messageText)
		{
			text.text = title;
		}
	}

	public void SetCost(int cost)
	{
		foreach (var text in m_costText)
		{
			// Uses thousands separators with no decimals, so 12345 becomes 12,345 under an English
			// culture.
			text.text = string.Format("{0:#,0}", cost);
		}
	}

	/// <summary>
	/// m_dialogs must follow the Type enum order; FreeInvite is 2, so the third dialog is shown.
	/// </summary>
	public static UI_ShareHouseMessageBox Open(Type type, Action onComplete = null, Action onCancel = null)
	{
		var prefab = Resources.Load("UI/Prefabs/Area/ShareHouse2/UI_ShareHouseMessageBox");
		var go = (GameObject)GameObject.Instantiate(prefab);
		go.transform.SetParent(OutGameManager.I.Menu.transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;

		var msgbox = go.GetComponent<UI_ShareHouseMessageBox>();

		msgbox.m_onComplete = onComplete;
		msgbox.m_onCancel = onCancel;

		foreach (var dialog in msgbox.m_dialogs)
		{
			dialog.SetActive(false);
		}
		if (type != Type.None)
		{
			msgbox.m_dialogs[(int) type].SetActive(true);
		}

		return msgbox;
	}

	public void OnButtonOK()
	{
		// Unity defers Destroy until the end of the frame, so the callback still runs from this
		// component.
		Destroy(gameObject);
		Util.SafeInvoke(m_onComplete);
	}

	public void OnButtonCancel()
	{
		Destroy(gameObject);
		Util.SafeInvoke(m_onCancel);
	}
#endregion
	Action m_onComplete;
	Action m_onCancel;
}
