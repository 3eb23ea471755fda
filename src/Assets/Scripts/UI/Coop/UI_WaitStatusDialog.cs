/*
 * Keeps at most one wait indicator on screen through the static s_Instance. Every open call reuses
 * the live instance or creates one under the UI manager's system GUI parent. It then overwrites
 * the instance's status, auto-close time and label text. Status-based opens stay up until closed,
 * while message opens count down in Update and close themselves. Closing destroys the object and
 * clears s_Instance, and OnDestroy also clears it if the object goes away by some other route.
 */
using UnityEngine;

/// <summary>
/// 他のプレイヤーを待つ間などに出す待機表示（画面に1つだけ）
/// </summary>
public class UI_WaitStatusDialog : MonoBehaviour
{
	/// <summary>待機の種類</summary>
	public enum WaitStatus
	{
		NONE,
		CREATE_PARTY,		// パーティ作成中
		READING_TALK,		// 他のプレイヤーが会話を読み終わるのを待つ
		CONFIRM_WAITING,	// 他のプレイヤーの確認待ち
		MESSAGE,			// 指定の文言を一定時間だけ出す
	}

	[SerializeField] private UILabel m_LabelMessage = null;

	private static UI_WaitStatusDialog s_Instance = null;

	private WaitStatus m_Status = WaitStatus.NONE;
	/// <summary>
	/// For example, a 2-second message sets 2 here; Update subtracts each frame's delta and closes
	/// the dialog once the value reaches 0 or below.
	/// </summary>
	private float m_CloseTime = 0f;		// 0より大きければ、この秒数が経つと自分で閉じる

	/// <summary>待機の種類に応じた文言で開く（閉じるまで出しておく）</summary>
	public static void OpenWaitStatusDialog(WaitStatus status)
	{
		Open(status, GetStatusMessage(status), 0f);
	}

	/// <summary>文言を指定して開き、time秒後に閉じる</summary>
	public static void OpenWaitStatusDialog(string message, float time)
	{
		Open(WaitStatus.MESSAGE, message, time);
	}

	/// <summary>他のプレイヤーの確認待ちを出す</summary>
	public static void ShowConfirmWaitingMessage()
	{
		OpenWaitStatusDialog(WaitStatus.CONFIRM_WAITING);
	}

	/// <summary>確認待ちを出していれば閉じる</summary>
	public static void CloseConfirmWaitngMessage()
	{
		// Only closes when the current status is CONFIRM_WAITING, so a different wait shown since
		// then stays up.
		if (s_Instance != null && s_Instance.m_Status == WaitStatus.CONFIRM_WAITING)
		{
			CloseWaitStatusDialog();
		}
	}

	/// <summary>出している待機表示を閉じる</summary>
	public static void CloseWaitStatusDialog()
	{
		if (s_Instance == null)
		{
			return;
		}
		Destroy(s_Instance.gameObject);
		s_Instance = null;
	}

	private static void Open(WaitStatus status, string message, float time)
	{
		// If UIManager is not valid or creation fails, nothing is shown and the call is dropped.
		if (s_Instance == null)
		{
			if (!Singleton<UIManager>.IsValid())
			{
				return;
			}
			s_Instance = UI_Util.CreateUI<UI_WaitStatusDialog>(Singleton<UIManager>.I.SystemGUIParent.transform);
			if (s_Instance == null)
			{
				return;
			}
		}
		s_Instance.m_Status = status;
		// Reopening replaces the time, so a status open after a timed message cancels that
		// message's countdown.
		s_Instance.m_CloseTime = time;
		if (s_Instance.m_LabelMessage != null)
		{
			s_Instance.m_LabelMessage.text = message;
		}
	}

	private static string GetStatusMessage(WaitStatus status)
	{
		if (!Singleton<MessageManager>.IsValid())
		{
			return string.Empty;
		}
		switch (status)
		{
		case WaitStatus.CREATE_PARTY:		return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_CREATE);
		case WaitStatus.READING_TALK:		return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAMP_COOP_WAIT_STORY);
		case WaitStatus.CONFIRM_WAITING:	return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WAIT_OTHER);
		default:							return string.Empty;
		}
	}

	private void Update()
	{
		if (m_CloseTime <= 0f)
		{
			return;
		}
		m_CloseTime -= Time.deltaTime;
		if (m_CloseTime <= 0f)
		{
			CloseWaitStatusDialog();
		}
	}

	private void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}
}
