/*
 * Shows a modal invite menu and reports the invite type the user picked through the callback given
 * to Open, hiding itself before each report.
 */
using UnityEngine;



public class UI_PortalInviteMenu : MonoBehaviour
{
    #region SerializeField

	[SerializeField] private UILabel titleLabel;

	#endregion

	#region Variables
	private System.Action<InviteType> callbackDelegater;

	#endregion

	#region Public


	/// <summary>
	/// Stores the callback, replacing any earlier one, then shows the menu; it stays open until a
	/// button handler or Close hides it.
	/// </summary>
	public void Open(System.Action<InviteType> onComplete)
	{
		callbackDelegater = onComplete;
		gameObject.SetActive(true);
	}

	
	public void Close()
	{
		gameObject.SetActive(false);
	}



	#endregion

	#region Private/Protected

	private void OnDestroy()
	{
		Close();
	}

	#endregion
	#region Input

	/// <summary>
	/// ボタン使用時のイベント
	/// </summary>
	private void OnButtonCancel()
	{
		// Cancel reports InviteType.None so the caller can tell a dismissal from a choice.
		Close();

		if (callbackDelegater != null)
		{
			callbackDelegater(InviteType.None);
		}
	}

	private void OnButtonTwitter()
	{
		Close();

		if (callbackDelegater != null)
		{
			callbackDelegater(InviteType.Twitter);
		}
	}

	private void OnButtonLine()
	{
		Close();

		if (callbackDelegater != null)
		{
			callbackDelegater(InviteType.Line);
		}
	}

	private void OnButtonMail()
	{
		Close();

		if (callbackDelegater != null)
		{
			callbackDelegater(InviteType.Mail);
		}
	}

	/// <summary>
	/// 招待するタイプ
	/// </summary>
	public enum InviteType
	{
		None = 0,
		Twitter = 1,
		Line = 2,
		Mail = 3
	}
	#endregion
}
