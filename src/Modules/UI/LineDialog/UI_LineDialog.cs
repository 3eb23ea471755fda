/*
 * Shows one line of text that slides in, holds, slides out, then hides itself and calls a one-shot
 * completion callback. Open chains two named iTween moves: the second starts in the first one's
 * oncomplete after a delay of the show time, and its own oncomplete calls OnCloseComplete. Open
 * and Close both stop and complete the two named tweens, so a new message replaces a running one.
 */
using UnityEngine;

/// <summary>
/// 一行文が表示される。
/// </summary>
public class UI_LineDialog : MonoBehaviour
{
	/// <summary>
	/// Motion settings for Open. With the defaults, the line starts 1300 units above the parent
	/// origin and stops 350 below it. It waits 2 seconds, then leaves to 1300 below, moving at 2000
	/// units per second.
	/// </summary>
	public class LineDialogOpenInfo
	{
		public float m_ScrollSpeed = 2000.0f;
		public float m_ShowTimeSec = 2.0f;
		public Vector3 m_BeginPosition = Vector3.up * 1300;
		public Vector3 m_TargetPosition = Vector3.down * 350;
		public Vector3 m_EndPosition = Vector3.down * 1300;
		public iTween.EaseType m_InEaseType = iTween.EaseType.easeOutExpo;
		public iTween.EaseType m_OutEaseType = iTween.EaseType.easeInExpo;
	}

	[SerializeField] UILabel m_LabelBody = null;

	public System.Action m_CompleteHandle = null;


	/////////////////////////////////////////////////////////////////////
	// メソッド
	/////////////////////////////////////////////////////////////////////

	public void Init()
	{
		gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return gameObject.activeInHierarchy;
	}

	public void Open(string text, LineDialogOpenInfo info, System.Action onComplete = null)
	{
		m_CompleteHandle = onComplete;

		gameObject.SetActive(true);

		iTween.StopAndCompleteByName(gameObject, "OpenLineDialog1");
		iTween.StopAndCompleteByName(gameObject, "OpenLineDialog2");

		gameObject.transform.localPosition = info.m_BeginPosition;

		m_LabelBody.text = text;

		iTween.MoveTo(
			gameObject,
			iTween.Hash(
				"name", "OpenLineDialog1",
				"position", info.m_TargetPosition,
				"speed", info.m_ScrollSpeed,
				"islocal", true,
				"easetype", info.m_InEaseType,
				"oncomplete", (System.Action)(() =>
				{
					iTween.MoveTo(
						gameObject,
						iTween.Hash(
							"name", "OpenLineDialog2",
							"position", info.m_EndPosition,
							"delay", info.m_ShowTimeSec,
							"speed", info.m_ScrollSpeed,
							"islocal", true,
							"easetype", info.m_OutEaseType,
							"oncomplete", (System.Action)(() => {
								OnCloseComplete();
                            })
						)
					);
                })
			)
		);
		return;
	}

	public virtual void Close()
	{
		iTween.StopAndCompleteByName(gameObject, "OpenLineDialog1");
		iTween.StopAndCompleteByName(gameObject, "OpenLineDialog2");

		return;
	}

	public void OnCloseComplete()
	{
		gameObject.SetActive(false);

		if (m_CompleteHandle != null)
		{
			// The handle is cleared before it is invoked, so a callback that calls Open again
			// keeps its new handle.
			System.Action handle = m_CompleteHandle;
			m_CompleteHandle = null;
			handle();
		}
	}

	/// <summary>
	/// Slides the dialog to a local position over 0.35 seconds. It uses its own tween name, so
	/// Close does not stop it.
	/// </summary>
	public void Move(Vector3 pos)
	{
		iTween.MoveTo(
			gameObject,
			iTween.Hash(
				"name", "MoveCoopContinueDialog",
				"position", pos,
				"delay", 0,
				"time", 0.35f,
				"islocal", true,
				"easeType", iTween.EaseType.easeOutQuad
			)
		);
	}
}
