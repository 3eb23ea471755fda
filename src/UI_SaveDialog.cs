/*
 * Asks whether to save and reports the choice made with the Save, Don't Save or Close button to
 * the callback given to Open. Open resets the result, shows the object and plays the open tween. A
 * button press records the result and plays the close tween, and OnCloseComplete then hides the
 * object and delivers the result. Awake must have run first, since it takes both tweens from the
 * anchor object.
 */
using UnityEngine;
using System;

/// <summary>
/// 保存確認ダイヤログ.
/// </summary>
public class UI_SaveDialog : MonoBehaviour 
{
	[SerializeField] private GameObject m_AnchorObject	= null;
	[SerializeField] private UILabel m_LabelBody    = null;
	[SerializeField] private UISprite m_ButtonSave  = null;
	[SerializeField] private UISprite m_ButtonDontSave  = null;
	[SerializeField] private UISprite m_ButtonClose = null;

	/// <summary>
	/// Set by Open and cleared by OnCloseComplete, so each Open delivers at most one result from
	/// there.
	/// </summary>
	private Action<Result> m_CompleteHandle = null;
	private Result m_Result = Result.None;

	// Tween.
	private UITweener m_TweenOpen = null;
	private UITweener m_TweenClose = null;

	/// <summary>
	/// 処理結果.
	/// </summary>
	public enum Result
	{
		None,
		Save,
		DontSave,
		Close,
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	public void Init()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 現在の状態を取得する.
	/// </summary>
	public bool IsEnable()
	{
		return this.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// ダイヤログを開く.
	/// </summary>
	/// <param name="body">メッセージ.</param>
	/// <param name="onComplete">終了通知するコールバック.</param>
	public void Open(string body, Action<Result> onComplete)
	{
		m_Result = Result.None;
		m_CompleteHandle = onComplete;

		m_LabelBody.text = body;

		gameObject.SetActive(true);

		m_TweenOpen.enabled = true;
		m_TweenOpen.ResetToBeginning();
		m_TweenOpen.PlayForward();
	}

	public void OnOpenComplete()
	{
	}
	
	/// <summary>
	/// ダイヤログを閉じる.
	/// </summary>
	/// <param name="result">処理結果.</param>
	public void Close(Result result)
	{
		// The object stays visible here; it is hidden and the result is sent only in
		// OnCloseComplete.
		m_Result = result;

		m_TweenClose.enabled = true;
		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}

	public void OnCloseComplete()
	{
		gameObject.SetActive(false);

		if(m_CompleteHandle != null)
		{
			// Cleared before the call, so a handler that reopens the dialog keeps the new handler
			// it set.
			var h = m_CompleteHandle;
			m_CompleteHandle = null;
			h(m_Result);
		}
	}

	/// <summary>
	/// ボタン操作を受け取ったときのハンドラ.
	/// </summary>
	/// <param name="buttonObj">ボタン.</param>
	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Save":
			Close(Result.Save);
			break;
		case "Button DontSave":
			Close(Result.DontSave);
			break;
		case "Button Close":
			Close(Result.Close);
			break;
		}
	}

	void Awake()
	{
		// Component order matters: the first UITweener on the anchor is the open tween and the
		// second is the close tween, so the anchor needs at least two.
		var components = m_AnchorObject.gameObject.GetComponents<UITweener>();
		m_TweenOpen = components[0];
		m_TweenClose = components[1];
	}

	void OnComplete()
	{
		if(m_CompleteHandle != null)
		{
			m_CompleteHandle(m_Result);
		}
	}
}
