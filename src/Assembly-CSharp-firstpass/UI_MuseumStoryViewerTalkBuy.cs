/*
 * Shows a purchase popup for one talk entry and reports the outcome through the callback given to
 * Open. Open fills in the price and an optional notice, and enables accept only when the player's
 * money covers the price. Accept hides the popup, asks for yes/no confirmation, and on yes sends
 * the buy request; after a successful purchase the completion dialog's OK passes true and the
 * server result to the callback. Cancel and "no" pass false and null, then clear the callback. A
 * network error shows the error, closes and moves to the fatal out-game scene.
 */
using UnityEngine;

public class UI_MuseumStoryViewerTalkBuy : MonoBehaviour
{
	[SerializeField]
	private GameObject dialog;

	[SerializeField]
	private UILabel title;

	[SerializeField]
	private UILabel info;

	[SerializeField]
	private UIButton button_accept;

	[SerializeField]
	private UIButton button_cancel;

	[SerializeField]
	private UILabel cost_text;

	[SerializeField]
	private UILabel noticeLabel;

	[SerializeField]
	private UISprite Frame;

	/// <summary>
	/// Location-level list data; supplies saleMoney and the category, locationId and hard fields
	/// sent with the purchase.
	/// </summary>
	MuseumStoryViewerTalkListModel.Param list_param;

	/// <summary>
	/// The entry being bought; supplies the confirmation title plus talkType and questId for the
	/// request.
	/// </summary>
	MuseumStoryViewerTalkListModel.Item item_param;

	/// <summary>
	/// Receives (true, result) after a purchase or (false, null) on cancel; the cancel paths null
	/// it after calling it.
	/// </summary>
	System.Action<bool, MuseumStoryViewerTalkBuyStoryModel.Param> onComplete = null;

	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void Open(MuseumStoryViewerTalkListModel.Param in_list_param, MuseumStoryViewerTalkListModel.Item in_item_pram, System.Action<bool, MuseumStoryViewerTalkBuyStoryModel.Param> in_onComplete = null)
	{
		this.onComplete = in_onComplete;
		this.list_param = in_list_param;
		this.item_param = in_item_pram;

		// "#,0" groups thousands and drops decimals, e.g. 12345 shows as 12,345 under a
		// comma-grouping culture.
		this.cost_text.text = this.list_param.saleMoney.ToString("#,0");

		if(in_list_param.isLocationOpen == true)
		{
            // Default notice text; msgtype 2 replaces it with the message sent by the server.
            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MUSEUM_BUY_NOTICE);

           if(in_list_param.msgtype == 2)
            {
                message = in_list_param.message;
            }
            this.noticeLabel.text = message;
            this.noticeLabel.gameObject.SetActive(true);
            // Makes room for the notice; the 100 is added to the frame's current height rather
            // than assigned.
            Frame.height += 100;
        }
		else
		{
         this.noticeLabel.gameObject.SetActive(false);
		}
		

		//　	購入枚数によっては何も選択できない場合もあるので

		this.button_cancel.collider.enabled = this.button_cancel.isEnabled = true;
		// Accept works only when saleMoney <= money, e.g. price 500 with 499 money leaves only
		// cancel usable; collider and isEnabled are set together.
		this.button_accept.collider.enabled = this.button_accept.isEnabled = (this.list_param.saleMoney <= Singleton<GlobalDataManager>.I.m_Player.status.money);

		// Starts at zero scale and grows to full size over 0.1 s; each child UIPanel is refreshed
		// once the tween ends.
		dialog.transform.localScale = Vector3.zero;
		iTween.ScaleTo(dialog, iTween.Hash(
			"scale", Vector3.one,
			"islocal", true,
			"time", 0.1f,
			"easetype", iTween.EaseType.linear,
			"oncomplete", (System.Action)(() => {
				foreach (UIPanel panel in dialog.GetComponentsInChildren<UIPanel>())
				{
					panel.Refresh();
				}
			})));
	}
	/// <summary>
	/// Reports a cancel only; hiding or destroying the popup is left to the receiver of the
	/// callback.
	/// </summary>
	public void Close()
	{
		if (this.onComplete != null){ 
			this.onComplete.Invoke(false, null);
		}
		this.onComplete = null;
	}

	/// <summary>
	/// はい押す
	/// </summary>
	void OnClickAction()
	{
		// The popup stays hidden whatever answer is given, so the confirmation dialog is the only
		// one visible.
		this.gameObject.SetActive(false);
		// 購入するかの確認ダイアログを開く

		string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MUSEUM_STORY_BUY_CONFIRM_MSG), this.item_param.talkEventNameTitle, this.list_param.saleMoney.ToString("#,0"));
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (Dialog.Result r)=> {

			if(r == Dialog.Result.Yes)
			{
				// 再送なし型(PlayModeのレスポンスキャッシュ利用してはいけないので "" )
				MuseumStoryViewerTalkBuyStoryModel.SendParam sendParam = new MuseumStoryViewerTalkBuyStoryModel.SendParam();
				sendParam.category = this.list_param.category;
				sendParam.locationId = this.list_param.locationId;
				sendParam.hard = this.list_param.hard;
				sendParam.talkType = this.item_param.talkType;
				sendParam.questId = this.item_param.questId;
				// Sends the client's current money along with the identifiers of the story being
				// bought.
				sendParam.nowMoney = Singleton<GlobalDataManager>.I.m_Player.status.money;
				Singleton<NetworkManager>.I.Request<MuseumStoryViewerTalkBuyStoryModel.SendParam, MuseumStoryViewerTalkBuyStoryModel>("ajax/theater/buystory", sendParam, (MuseumStoryViewerTalkBuyStoryModel ret) => {
					// On failure, the OK press closes (reporting false) and then leaves for the
					// fatal scene.
					if(ret.Error != global::App.Network.Error.None)
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result sel) => {
							this.Close();
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						});
						return;
					}

					// The sound plays and the callback receives the result only after the
					// completion dialog's OK, so the list is not rebuilt while that dialog is
					// open; without a callback nothing is shown.
					if (this.onComplete != null)
					{ 
                        Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false, 0.0f);

						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MUSEUM_STORY_BUY_CONFIRM_END_MSG), (Dialog.Result result) =>
						{
							this.onComplete(true, ret.result);
						}, false);
					}
					else
					{
						this.onComplete = null;
					}
				}, "");
			}
			else{
				if (this.onComplete != null){ 
					this.onComplete.Invoke(false, null);
				}
				this.onComplete = null;
			}

		}, false);
	}

	/// <summary>
	/// いいえ押す
	/// </summary>
	void OnClickClose()
	{
		this.Close();
	}
}
