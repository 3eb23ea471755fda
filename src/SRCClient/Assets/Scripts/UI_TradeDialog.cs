/*
 * Shows a confirmation dialog for spending a required count of an item, with the amount held now
 * and the amount left after the trade, and reports Yes or No to a callback the caller supplies.
 * Open fills the labels and greys out Yes when the player holds too few. It then plays the open
 * tween and loads the item image asynchronously, blocking input until the load callback runs.
 * Close stores the result and plays the close tween. OnCloseComplete unloads this dialog's
 * resources, hides it and calls the stored callback once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_TradeDialog : MonoBehaviour
{
	[SerializeField]
	protected UITexture m_ItemImage;
	[SerializeField]
	protected UILabel m_PrevItemNum;
	[SerializeField]
	protected UILabel m_NextItemNum;
	[SerializeField]
	protected UILabel m_OverviewMessage;
	[SerializeField]
	protected UILabel m_CautionMessage;
	[SerializeField]
	protected GameObject m_AnchorObject;
	[SerializeField]
	protected UIButton m_ButtonOK;
	[SerializeField]
	protected UIButton m_ButtonYes;
	[SerializeField]
	protected UISprite m_SpriteYes;
	[SerializeField]
	protected UIButton m_ButtonNo;
	[SerializeField]
	protected GameObject m_ItemNumBG;
    [SerializeField]
    protected UILabel m_HelpText;

    protected UITweener m_TweenOpen;
	protected UITweener m_TweenClose;
	protected Action<Dialog.Result> m_CompleteHandle;
	protected Dialog.Result m_Result;
	protected EventDelegate onCompleteOpen;
	protected string m_HelpUrl;

	protected bool m_IsEnough;

	private void Awake()
	{
		// The component order sets the roles: the first tweener opens and the second closes, so
		// fewer than two tweeners throws here.
		UITweener[] tweens = m_AnchorObject.gameObject.GetComponents<UITweener>();
		m_TweenOpen = tweens[0];
		m_TweenClose = tweens[1];
		onCompleteOpen = new EventDelegate(this, "RefleshDrawCalls");
	}

	public void Open(OpenParams openParams, Action<Dialog.Result> onComplete = null)
	{
		m_CompleteHandle = onComplete;

		m_HelpUrl = openParams.helpUrl;
		m_OverviewMessage.text = openParams.overview;
		m_CautionMessage.text = openParams.caution;
		m_PrevItemNum.text = openParams.possession.ToString();
        m_HelpText.text = openParams.helpText;
		// For example, holding 5 with 3 required shows 2 left; holding 2 with 3 required hides
		// that label and greys Yes, which stays clickable and is handled in OnButtonYes.
		m_IsEnough = openParams.possession >= openParams.required;
		if (m_IsEnough)
		{
			m_NextItemNum.text = (openParams.possession - openParams.required).ToString();
		}
		else
		{
			Util.SetupColor(m_ButtonYes, m_ButtonYes.disabledColor);
			m_SpriteYes.color = m_ButtonYes.disabledColor;
			m_NextItemNum.gameObject.SetActive(false);
		}

		m_TweenOpen.enabled = true;
		m_TweenOpen.ResetToBeginning();
		m_TweenOpen.PlayForward();
		// Without this check, every reopen would add the delegate again and refresh the draw calls
		// several times.
		if (!m_TweenOpen.onFinished.Contains(onCompleteOpen))
		{
			m_TweenOpen.onFinished.Add(onCompleteOpen);
		}

		// The collider blocks input until the image load callback clears it.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<ResourceManager>.I.LoadAsyncRequest(openParams.imagePath, this,
			asset =>
			{
				// Unity's bool check is false once the dialog is destroyed.
				if (this)
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					// On a load error the dialog stays open with no image set.
					if (asset.Error != App.Network.Error.NONE)
						return;
					Texture2D texture = asset.asset as Texture2D;
					if (texture == null)
					{
						Close(Dialog.Result.No);
						return;
					}
					m_ItemImage.mainTexture = texture;
					// Keeps the aspect ratio at a fixed width: width 200 with a 100x150 texture
					// gives height 300.
					m_ItemImage.height = (int)((float)m_ItemImage.width / texture.width * texture.height);
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				}
				else
					Close(Dialog.Result.No);
			}, true, false, true);

		m_AnchorObject.SetActive(true);
	}

	public virtual void Close(Dialog.Result result)
	{
		// Held until OnCloseComplete passes it to the callback.
		m_Result = result;
		m_TweenClose.enabled = true;
		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}

	public void OnCloseComplete()
	{
		Singleton<ResourceManager>.I.Unload(this);
		gameObject.SetActive(false);

		if (m_CompleteHandle != null)
		{
			// The handle is cleared before the call so the callback can fire at most once.
			Action<Dialog.Result> onComplete = m_CompleteHandle;
			m_CompleteHandle = null;
			onComplete(m_Result);
		}
	}

	public class OpenParams
	{
		public string imagePath;
		public int required;
		public int possession;
		public string overview;
		public string caution;
        public string helpText;
		public string helpUrl;
	}

	/// <summary> トゥイーンのOnCompleteでDrawCallをちゃんと更新させる </summary>
	private void RefleshDrawCalls()
	{
		List<UIPanel> panels = new List<UIPanel>();
		// Collects each distinct panel that owns a child widget's draw call, then forces every one
		// to rebuild.
		foreach (var widget in GetComponentsInChildren<UIWidget>())
		{
			if (widget.drawCall == null) continue;
			if (!panels.Contains(widget.drawCall.panel))
				panels.Add(widget.drawCall.panel);
		}
		foreach (var panel in panels)
		{
			panel.Update();
			panel.SetDirty();
			panel.Refresh();
		}
	}

	protected virtual void OnButtonOK()
	{
		Close(Dialog.Result.No);
	}

	protected virtual void OnButtonYes()
	{
		// A shortage keeps the dialog open and shows an OK message instead.
		if (m_IsEnough)
		{
			Close(Dialog.Result.Yes);
		}
		else
		{
            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EVENT_CONFIRM_DREAM_ITEM_CANNOTUSE_ITEM);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null, false);
		}
	}

	protected virtual void OnButtonNo()
	{
		Close(Dialog.Result.No);
	}

	protected void OnHelp()
	{
		string url = GlobalDataManager.GetNotificationUrl(m_HelpUrl);
		Singleton<NotificationManager>.I.Open(url, null);
	}
}
