/*
 * Modal dialog that shows a title, an optional body and a row of item icons, and reports a
 * Dialog.Result to the caller once its close tween has finished. Open lays out the panel, spawns
 * one icon per item and plays the open tween. Close disables the OK button and plays the close
 * tween. OnCloseComplete destroys the icons, hides the dialog and fires the stored handler.
 * Opening while the dialog is visible chains the new content behind the pending close.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_ItemsDialog : MonoBehaviour
{
	[SerializeField]
	GameObject m_AnchorObject;

	[SerializeField]
	UISprite m_SpriteBG;

	[SerializeField]
	UISprite m_SpriteTitleBG;

	[SerializeField]
	UILabel m_LabelBody;
	public UILabel LabelBody
	{
		get
		{
			return m_LabelBody;
		}
	}

	[SerializeField]
	UILabel m_LabelTitle;

	[SerializeField]
	UIButton m_ButtonOK;

	public List<Transform> m_ItemLocators;
	List<UI_TownMissionIcon> m_ItemList = new List<UI_TownMissionIcon>();

	UITweener m_TweenOpen;
	UITweener m_TweenClose;

	public Action<Dialog.Result> m_CompleteHandle;

	Dialog.Result m_Result;

	public UITweener TweenClose
	{
		get
		{
			return m_TweenClose;
		}
	}

	void Awake()
	{
		var tweens = m_AnchorObject.gameObject.GetComponents<UITweener>();
		// The anchor's first UITweener is used as the open animation and the second as the close
		// one, so component order on that object matters.
		m_TweenOpen = tweens[0];
		m_TweenClose = tweens[1];

		// Built once so that the Contains check in Open recognises it and the refresh hook is not
		// added again on each open.
		onCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");
	}

	public void Init()
	{
		this.gameObject.SetActive(false);
	}

	public bool IsEnable()
	{
		return this.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// ダイアログ表示
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="title">Title.</param>
	/// <param name="body">Body.</param>
	public void Open(Dialog.Type type, string title, string body, List<GlobalDataManager.Item> items, Action<Dialog.Result> onComplete = null)
	{
		Action<Dialog.Result> action = (ret) =>
		{
			m_CompleteHandle = onComplete;

			int adjust = -350;
			// An empty body gets a shorter background. A null body is not equal to string.Empty,
			// so it keeps the -350 offset.
			if(body == string.Empty)
			{
				adjust = -200;
			}
			m_SpriteBG.bottomAnchor.absolute = adjust;
			m_LabelBody.text = body;

			m_LabelTitle.text = title;
			m_SpriteTitleBG.gameObject.SetActive(!string.IsNullOrEmpty(m_LabelTitle.text));

			this.gameObject.SetActive(true);

			m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = true;
			m_ButtonOK.gameObject.SetActive(true);

			m_TweenOpen.enabled = true;
			m_TweenOpen.ResetToBeginning();
			m_TweenOpen.PlayForward();
			if (!m_TweenOpen.onFinished.Contains(onCompleteOpen))
			{
				m_TweenOpen.onFinished.Add(onCompleteOpen);
			}
			setUpItems(items);
		};

		// When already visible, the current dialog closes with No and the new content is appended
		// to the completion handler. It then runs after the old callback, once the close tween
		// completes.
		if (this.IsEnable())
		{
			Close(Dialog.Result.No);
			iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog");
			m_CompleteHandle += action;
		}
		else
		{
			action(Dialog.Result.None);
		}
	}

	private IEnumerator CloseDialog()
	{
		yield return new WaitForSeconds(2.0f);
		Close(Dialog.Result.No);
		iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog");
	}
	
	private void setUpItems(List<GlobalDataManager.Item> items)
	{
		int itemLocatorNo = 0;
		// Item i is placed under m_ItemLocators[i], so there must be at least as many locators as
		// items.
		foreach(var item in items)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
			obj.transform.parent = m_ItemLocators[itemLocatorNo++].transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one * 1.2f;
			var icon = obj.GetComponent<UI_TownMissionIcon>();
			icon.setIcon(item, true);
			m_ItemList.Add(icon);
		}
	}

	void RefleshDrawCalls()
	{
		List<UIPanel> panels = new List<UIPanel>();
		// Collects each distinct panel that owns a draw call for a child widget, skipping widgets
		// without one, so every panel is refreshed exactly once.
		foreach (var widget in base.GetComponentsInChildren<UIWidget>())
		{
			if(widget.drawCall == null) continue;
			if(!panels.Contains(widget.drawCall.panel))
			{
				panels.Add(widget.drawCall.panel);
			}
		}
		foreach(var panel in panels)
		{
			panel.Update();
			panel.SetDirty();
			panel.Refresh();
		}
	}

	public void OnOpenComplete()
	{
	}

	public void Close(Dialog.Result result)
	{
		m_Result = result;

		// ボタンを無効にしてから操作無効にする
		m_ButtonOK.isEnabled = m_ButtonOK.collider.enabled = false;

		m_TweenClose.enabled = true;
		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}

	public void OnCloseComplete()
	{
		foreach(var icon in m_ItemList)
		{
			Destroy(icon.gameObject);
		}
		m_ItemList = new List<UI_TownMissionIcon>();
		// 終了
		this.gameObject.SetActive(false);

		// コールバック
		if (m_CompleteHandle != null)
		{
			// The handler is cleared before it is invoked. A chained reopen from Open assigns a
			// fresh m_CompleteHandle while running, and clearing afterwards would wipe it out.
			var oldHandler = m_CompleteHandle;
			m_CompleteHandle = null;
			oldHandler(m_Result);
		}
	}
	EventDelegate onCompleteOpen;
	public void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by GameObject name. Only "Button OK" is handled, and it closes
		// with Yes.
		switch (buttonObj.name)
		{
			case "Button OK": Close(Dialog.Result.Yes); break;
		}
	}
}
