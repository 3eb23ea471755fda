/*
 * Shows a message dialog with a picture loaded asynchronously, placed under the out-game menu with
 * a reset transform. Both buttons run the close callback, and the review button opens the stored
 * URL first.
 */
using UnityEngine;
using System;

// 店舗導線ダイアログ
public class UI_StoreGuidanceDialog : MonoBehaviour
{
	public const string PrefabPath = "UI/Prefabs/UI_StoreGuidanceDialog";
	const string CatoraTextureUrl = "Card/Talk/catora_happy.png";

	[SerializeField]
	UITexture m_catoraTexture;
	[SerializeField]
	UILabel m_textLabel;
	string storeReviewUrl = string.Empty;

	System.Action m_OnClosed;

	public void Open(string argStoreReviewUrl, System.Action onClosed)
	{
		storeReviewUrl = argStoreReviewUrl;
		m_OnClosed = onClosed;

		// 表示
		gameObject.SetActive(true);

		// テキストを設定
		m_textLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.STORE_GUIDANCE);

		// カトラテクスチャを取得
		ResourceManager.I.LoadAsyncRequest(CatoraTextureUrl, this, (asset) =>
		{
			// Unity's overloaded == treats a destroyed component as null, so a load that finishes
			// after the dialog is gone does nothing.
			if (null == this)
				return;

			m_catoraTexture.mainTexture = asset.asset as Texture2D;
		}, isCountdown: true);
		transform.parent = Singleton<OutGameManager>.I.Menu.transform;
		transform.localPosition = UnityEngine.Vector3.zero;
		transform.localScale = UnityEngine.Vector3.one;
		transform.localRotation = UnityEngine.Quaternion.identity;
	}

	void Close()
	{
		Util.SafeInvoke(m_OnClosed);
		// Clearing the callback means a second button press does not call it again.
		m_OnClosed = null;
	}

	// 閉じるボタンを押した
	public void OnCloseButton()
	{
		Close();
	}

	// 店舗レビュを押した
	public void OnSendStoreButton()
	{
		Application.OpenURL(storeReviewUrl);
		Close();
	}
}
