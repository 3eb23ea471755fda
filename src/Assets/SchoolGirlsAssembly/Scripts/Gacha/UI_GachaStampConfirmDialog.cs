/*
 * Confirmation dialog built on UI_Dialog that shows a gacha stamp sheet for a GachaStampModel,
 * plus attention text when the model has some. OpenDialog creates the sheet at the model's current
 * page and opens the base dialog. When IsExecuteEffect is set and the answer is Yes, Close skips
 * the close tween and passes the result straight to the completion handler. GachaStampEffect locks
 * every button and plays the stamp animation. When the animation ends, it clears the effect flag,
 * sets a handler that unlocks the buttons and runs OnExecute, and closes through the tween branch.
 */
using System;

using UnityEngine;


public class UI_GachaStampConfirmDialog : UI_Dialog
{
	#region プロパティ

	[SerializeField]
	private Transform m_GachaStampRoot;

	[SerializeField]
	private UILabel m_AttentionLabel;	//!< 注意事項

	private UI_GachaStampListItem m_StampSheet;

	private bool m_IsExecuteEffect;

	private GachaStampModel m_StampData;

	#endregion

	#region プロパティ

	public UI_GachaStampListItem Sheet { get { return this.m_StampSheet; } }

	public bool IsExecuteEffect
	{
		set { m_IsExecuteEffect = value; }
		get { return m_IsExecuteEffect; }
	}

	protected override int UI_DIALOG_HEIGHT_MAX { get { return 1100; } }

	public GachaStampModel CurrentData
	{
		get { return m_StampData; }
	}

	#endregion

	public void OpenDialog(GachaStampModel data, Dialog.Type type, string body,
						Action<Dialog.Result> onComplete = null, bool isEncoding = false)
	{
		m_StampData = data;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		
		CreateGachaStampSheet(data);

		if (!string.IsNullOrEmpty(data.attention))
		{
			m_AttentionLabel.gameObject.SetActive(true);
			m_AttentionLabel.text = data.attention;
		}
		else
		{
			m_AttentionLabel.gameObject.SetActive(false);
		}
		
		base.Open(type, body, onComplete, isEncoding);
	}

	private void CreateGachaStampSheet(GachaStampModel data)
	{
		// An earlier sheet is destroyed, so repeated calls leave only one sheet.
		if (m_StampSheet != null)
		{
			Destroy(m_StampSheet.gameObject);
		}

		GameObject itemObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaStampListItem"));
		itemObj.transform.parent = m_GachaStampRoot;
		itemObj.transform.localPosition = Vector3.zero;
		itemObj.transform.localScale = Vector3.one;

		m_StampSheet = itemObj.GetComponent<UI_GachaStampListItem>();
		// Passes CurrentPage minus one, so page 3 opens index 2.
		m_StampSheet.Open(data, data.CurrentPage - 1, m_IsExecuteEffect);
	}

	#region	Dialogからオーバーライド

	public override void Close(Dialog.Result result)
	{
		m_Result = result;
		
		// All three buttons are disabled first, so no second press lands while closing.
		m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = false;
		m_ButtonYes.collider.enabled = m_ButtonYes.isEnabled = false;
		m_ButtonNo.collider.enabled = m_ButtonNo.isEnabled = false;
		
		//! スタンプ演出はスタンプが表示演出→消える演出が用意されている
		//! 前者が特殊な動作をしている為、結果がYeseが返ってきた場合のみ
		//! 当演出用の処理を行うように変更
		if (this.IsExecuteEffect && result == Dialog.Result.Yes)
		{
			// The handler is cleared before it is invoked, so this path runs it at most once; if
			// none is set, the dialog stays open with no tween.
			Action<Dialog.Result> onComplete;
			if(m_CompleteHandle != null)
			{
				onComplete = m_CompleteHandle;
				m_CompleteHandle = null;
				onComplete(m_Result);
			}
		}
		else
		{
			// 閉じる
			m_TweenClose.enabled = true;
			m_TweenClose.ResetToBeginning();
			m_TweenClose.PlayForward();
		}
	}
	
	#endregion	// Dialogからオーバーライド

	public void GachaStampEffect(GachaStampModel data, Action OnExecute)
	{
		// ボタンを操作できなくする
		var buttons = gameObject.GetComponentsInChildren<UIButton>();
		foreach (var btn in buttons)
		{
			btn.collider.enabled = false;
		}
		
		Action changeHandle = () =>
			{
				// Clearing the flag makes the following Close call take the tween branch.
				m_IsExecuteEffect = false;
				m_CompleteHandle = (ret) =>
				{
					// クローズ完了時のコールバックを設定する
					foreach (var btn in buttons)
					{
						btn.collider.enabled = true;
					}
					if (OnExecute != null)
					{
						OnExecute();
					}
				};
				Close(m_Result);
			};

		// 配置しているスタンプがチェンジしている場合の対応	
		if (data != null && m_StampSheet.IsNeedReload(data.gachaStampId))
		{
			m_StampSheet.Open(data, data.CurrentPage - 1, false);
		}
		m_StampSheet.PlayGetEffect(data, changeHandle);
	}

	public override void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Detail":
			{
				// The detail button opens newsUrl2 appended to APP_HOST; every other button goes
				// to the base handler.
				Singleton<NotificationManager>.I.Open(NetworkManager.APP_HOST + m_StampData.newsUrl2);
				break;
			}
			default:
			{
				// 基底のメソッドを呼び出す
				base.OnButton(buttonObj);
				break;
			}
		}
	}
}
