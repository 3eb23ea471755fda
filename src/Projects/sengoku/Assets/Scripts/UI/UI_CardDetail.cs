/*
 * Shows a card's name, text and icon, fetching details from the server first when the card lacks
 * them. In that case Open hides the widgets, blocks input through the shared FrontalCollider flag
 * and sends a detail request. On success the result is merged into the stored card and
 * OpenImmediate shows everything. The back button passes this instance to the close callback given
 * to Open.
 */
using UnityEngine;
using System;

/// <summary>
/// カード詳細表示クラス
/// </summary>
public class UI_CardDetail : MonoBehaviour
{
	[SerializeField]
	UITexture m_TextureImage = null;	

	[SerializeField]
	UILabel m_LabelName = null;	

	[SerializeField]
	UILabel m_LabelText = null;

	System.Action<UI_CardDetail> m_OnClose;

	public CardModel.Param m_Card;	//カードデータ

	/// <summary>
	/// Path of the last requested icon, so reopening with the same image skips the reload.
	/// </summary>
	string				m_LastPath = string.Empty;		

	public void Open(CardModel.Param card, Action<UI_CardDetail> onClose)
	{
		this.m_Card = card;
		this.m_OnClose = onClose;
		if (card.IsValidDetail()){
			OpenImmediate();	// 表示OK
		}
		else{
			// Stays set until the request succeeds or the user gives up, keeping other input out
			// while the widgets are hidden.
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			// 何もないのでAPI投げて拾ってくる
			{
				this.m_LabelName.gameObject.SetActive(false);
				this.m_LabelText.gameObject.SetActive(false);
				this.m_TextureImage.gameObject.SetActive(false);
			}
			var sendParam = new DeckUserCardDetailSendParam();
			sendParam.ucId = card.ucId;
			Singleton<NetworkManager>.I.Request<DeckUserCardDetailSendParam, DeckUserCardDetailModel> (DeckUserCardDetailModel.URL, sendParam, (ret) => {
				if (ret.Error != App.Network.Error.None){
					// エラー画面
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,  ret.Error,
						(sel) => {
							// Yes re-runs Open with the same card and callback, so a failing
							// request repeats through this dialog until it succeeds or the user
							// picks No.
							if (sel == Dialog.Result.Yes){
								// 再挑戦
								this.Open(card, onClose);
							}
							else{
								Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								return;
							}
						});
					return;
				}

				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;


				// Combines the fetched detail into the stored card through the type's + operator
				// before OpenImmediate reads name and desc.
				this.m_Card += ret.result.cardDetail;
				OpenImmediate();

			}, "");
		}
	}

	void OpenImmediate()
	{
		{
			this.m_LabelName.gameObject.SetActive(true);
			this.m_LabelText.gameObject.SetActive(true);
			this.m_TextureImage.gameObject.SetActive(true);
		}

		this.m_LabelName.text = m_Card.name;
		this.m_LabelText.text = m_Card.desc;

		string path = this.m_Card.GetImagePath(CardModel.Param.ImageKind.Icon);
		if (this.m_LastPath != path)
		{
			// Hidden until the new texture arrives, so the old icon is not shown under the new
			// name.
			this.m_TextureImage.gameObject.SetActive(false);
			this.m_LastPath = path;
			Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
			{
				if (this.m_TextureImage != null)
				{
					this.m_TextureImage.gameObject.SetActive(true);
					this.m_TextureImage.mainTexture = asset.asset as Texture2D;
				}
			}, true, false, true);
		}
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Back":
				if (this.m_OnClose != null)
				{
					this.m_OnClose(this);
				}
				break;
		}
	}
}
