/*
 * Shows one selected jet travel location. Open requests its details, and ShowDetail fills three
 * difficulty reward rows plus the price, term and remaining time. It then lays out event rows and
 * coop rows under their headers. buyStatus decides whether the release area, the quest area or
 * neither is visible. Buying runs OnButton → OpenPurchaseConfirm → RequestOpenLocation, which
 * updates the cached locationInfo and player gold and rebuilds the view with ShowDetail.
 * locationInfo stays null until the first successful detail response, and most methods here read
 * it, so they depend on that response having arrived.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UI_JetTravelLocationDetailView : UI_JetTravelViewBase
{
	// 難易度や報酬情報表示
	private List<UI_JetTravelDifficultyInfo> difficulityInfos = new List<UI_JetTravelDifficultyInfo>();

	// 詳細情報。クエストまたは協力。
	private List<UI_JetTravelDetailListItem> detailList = new List<UI_JetTravelDetailListItem>();

	// バナー画像
	[SerializeField]
	private UITexture m_BannerTexture;

	// リリース料
	[SerializeField]
	private UILabel m_RequireNumLabel;

	// 期限
	[SerializeField]
	private UILabel m_LimitDataLabel;

	// 残り時間
	[SerializeField]
	private UILabel m_RemainingLabel;

	// 購入前の表示
	[SerializeField]
	private Transform m_ReleaseRoot;

	// 購入後の表示
	[SerializeField]
	private Transform m_QuestRoot;

	// 場所表示などに使用
	[SerializeField]
	private Transform m_PlaceDifficulty;

	// クエスト、協力ごとの詳細情報使用
	[SerializeField]
	private Transform m_PlaceDetailInfo;

	// Openボタン
	[SerializeField]
	private UISprite m_OpenButtonSprite;

	// Openボタンのラベル
	[SerializeField]
	private UISprite m_OpenButtonLabelSprite;

	// Openラベル部分
	[SerializeField]
	private Transform m_PriceRoot;

	// ScrollView
	[SerializeField]
	private UIScrollView m_DetailScrollView;
	
	// イベントクエスト部分に入るヘッダー
	[SerializeField]
	private GameObject m_DetailEventHeader;
	
	// 協力クエスト部分に入るヘッダー
	[SerializeField]
	private GameObject m_DetailCoopHeader;
	
	// 旅情報。
	JetTravelLocationModel.Param locationInfo = null;

	// キャンペーンアイコン
	private GameObject m_CampaignIcon;

	/// <summary>
	/// Panels toggled by the Info button. Max only marks the end of the cycle, so OnButton can wrap
	/// back to Difficulty.
	/// </summary>
	private enum Place
	{
		Difficulty = 0,
		Detail,
	
		Max,
	}

	/// <summary>
	/// Starts as Difficulty, the enum's zero default. Open matches this by hiding the detail panel
	/// directly, without calling ChangePlace.
	/// </summary>
	private Place currentPlace;

	/// <summary>
	/// Open also hooks the menu's close callbacks so the Open button is re-checked against current
	/// gold whenever the menu or one of its items closes. OnDestroy sets both callbacks back to
	/// null.
	/// </summary>
	public override void Open(UI_JetTravel owner, JetTravelTopModel.Param data)
	{
		base.Open(owner, data);
		RequestLocationDetail();

		if(Singleton<OutGameManager>.IsValid() == true && Singleton<OutGameManager>.I.Menu != null)
		{
			// The item-close callback's two arguments are ignored.
			Singleton<OutGameManager>.I.Menu.OnCloseItem = (x, y) => OnCloseMenu();
			Singleton<OutGameManager>.I.Menu.OnCloseMenu = OnCloseMenu;
		}
		m_PlaceDetailInfo.gameObject.SetActive(false);
	}

	private void OnCloseMenu()
	{
		// The enabled sprite pair is used when the price fits the player's gold, the disabled pair
		// otherwise. The same two lines end ShowDetail.
		m_OpenButtonSprite.spriteName = IsEnoughOpenCost() ? "btn_common_yes" : "btn_common2_disable";
		m_OpenButtonLabelSprite.spriteName = IsEnoughOpenCost() ? "txt_travel_free_on" : "txt_travel_free_off";
	}

	/// <summary>
	/// 旅詳細情報リクエスト。
	/// </summary>
	private void RequestLocationDetail()
	{
		JetTravelLocationModel.PostParameter param = new JetTravelLocationModel.PostParameter();
		param.eid = m_Owner.SelectedLocation.id;   // 表示すべき旅の情報のみ取得。
		Singleton<NetworkManager>.I.Request<JetTravelLocationModel.PostParameter, JetTravelLocationModel>(JetTravelLocationModel.URL, param, (JetTravelLocationModel ret) =>
			{
				// null判定
				if (this == null)
				{
					// Unity's overloaded == makes a destroyed component equal null, so a response
					// that arrives after the view is gone is dropped. The same check guards every
					// later callback in this class.
					return;
				}

				if (ret.Error == App.Network.Error.None)
				{
					locationInfo = ret.result;
					ShowDetail();
				}
				else
				{
					// On failure the owner gets the error together with a delegate that sends this
					// same request again.
					m_Owner.NetworkErrorHandling(ret.Error, delegate()
					{
						RequestLocationDetail();
					});
				}
			});
	}

	/// <summary>
	/// ビューに表示
	/// </summary>
	private void ShowDetail()
	{
		// リソースダウンロード
		DownloadRequest();

		// 難易度
		if (difficulityInfos.Count == 0)
		{
			// The three rows are created only on the first call. Later calls, such as the rebuild
			// after purchase, reuse them and only run Setup again.
			for (int i = 0; i < 3; i++)
			{
				GameObject player = (GameObject)Instantiate(Resources.Load("UI/Prefabs/JetTravel/UI_JetTravelDifficultyInfo"));
				player.transform.parent = m_PlaceDifficulty;
				// Rows stack 115 units apart: i = 0, 1, 2 gives y = 115, 0, -115.
				player.transform.localPosition = new Vector3(0, 115 - (115 * i), 0);
				player.transform.localScale = Vector3.one;
				var cmp = player.GetComponent<UI_JetTravelDifficultyInfo>();
				difficulityInfos.Add(cmp);
			}
		}
		// These values become qm in RequestRewardAccept. Rows 0, 1 and 2 receive the normal, hard
		// and nightmare data below.
		difficulityInfos[0].difficulty = 0;
		difficulityInfos[1].difficulty = 1;
		difficulityInfos[2].difficulty = 3;
		
		difficulityInfos[0].Setup(locationInfo.eventData.normalCompData, OnButtonRewardAccept);
		difficulityInfos[1].Setup(locationInfo.eventData.hardCompData, OnButtonRewardAccept);
		difficulityInfos[2].Setup(locationInfo.eventData.nightmareCompData, OnButtonRewardAccept);
		
		// 必要 
		m_RequireNumLabel.text = int.Parse(locationInfo.eventData.price.val).ToString("#,0");
		// price.val is a numeric string that the label above shows with thousands separators, e.g.
		// "12000" becomes "12,000". int.Parse throws if val is not an integer string. A zero-price
		// campaign paints the label red.
		if (IsZeroPrice())
		{
			m_RequireNumLabel.color = Color.red;
		}

		// 月日
		m_LimitDataLabel.text = locationInfo.eventData.termStr;
		
		// 残り時間
		m_RemainingLabel.text = locationInfo.eventData.limitTimeInfo;
		
		// リリースしているかのフラグ
		switch ((JetTravelLocationModel.JetTravelBuyStatus)locationInfo.eventData.buyStatus)
		{
			// EnableBuy shows the release area, AllreadyBuy shows the quest area and LimitDate
			// shows neither. Any other value leaves both areas as they were.
			case JetTravelLocationModel.JetTravelBuyStatus.EnableBuy:
				m_ReleaseRoot.gameObject.SetActive(true);
				m_QuestRoot.gameObject.SetActive(false);
				break;
			case JetTravelLocationModel.JetTravelBuyStatus.AllreadyBuy:
				m_ReleaseRoot.gameObject.SetActive(false);
				m_QuestRoot.gameObject.SetActive(true);
				break;
			case JetTravelLocationModel.JetTravelBuyStatus.LimitDate:
				m_ReleaseRoot.gameObject.SetActive(false);
				m_QuestRoot.gameObject.SetActive(false);
				break;
		}

		// リストの削除
		for (int i = 0; i < detailList.Count; i++)
		{
			// Rows from an earlier ShowDetail are destroyed, so a rebuild after purchase does not
			// duplicate them.
			Destroy(detailList[i].gameObject);
		}
		detailList.Clear();
		
		// リストの生成
		m_PlaceDetailInfo.gameObject.SetActive(true);

		// Layout runs downward from y = -80: the event header, then one event row every 60 units,
		// then the coop header 30 below the last event row, then the coop rows. Example with two
		// event rows and one coop row: event header -80, rows -110 and -170, coop header -230,
		// coop row -260.
		float y = -80;
		m_DetailEventHeader.transform.localPosition = new Vector3(m_DetailEventHeader.transform.localPosition.x, y, 0);
		y -= 30;

		// questMode 0 rows go under the event header. The second loop takes every other mode, so
		// each entry lands in exactly one section.
		for (int i = 0; i < locationInfo.eventData.locationData.Count; i++)
		{
			// 0がイベント
			if (locationInfo.eventData.locationData[i].questMode == 0)
			{
				// データの取得
				JetTravelLocationModel.JetTravelLocationInfo locationInfo = this.locationInfo.eventData.locationData[i];
				// The local variable shadows the locationInfo field, which is why the line above
				// reads this.locationInfo.
				UI_JetTravelDetailListItem listItem = CreateLocationDetailListItem(locationInfo);
			
				// 生成されたアイテムのセット
				listItem.gameObject.transform.parent = m_DetailScrollView.transform;
				listItem.gameObject.transform.localScale = Vector3.one;
				listItem.gameObject.transform.localPosition = new Vector3(0, y, 0);
				detailList.Add(listItem);
			
				y -= 60;
			}
		}

		m_DetailCoopHeader.transform.localPosition = new Vector3(m_DetailCoopHeader.transform.localPosition.x, y, 0);
		y -= 30;
		
		for (int i = 0; i < locationInfo.eventData.locationData.Count; i++)
		{
			// 0以外が協力
			if (locationInfo.eventData.locationData[i].questMode != 0)
			{
				// データの取得
				JetTravelLocationModel.JetTravelLocationInfo locationInfo = this.locationInfo.eventData.locationData[i];
				UI_JetTravelDetailListItem listItem = CreateLocationDetailListItem(locationInfo);
				
				// 生成されたアイテムのセット
				listItem.gameObject.transform.parent = m_DetailScrollView.transform;
				listItem.gameObject.transform.localScale = Vector3.one;
				listItem.gameObject.transform.localPosition = new Vector3(0, y, 0);
				detailList.Add(listItem);
				
				y -= 60;
			}
		}
		// ResetPosition runs after every row is placed, so the scroll view starts from the top of
		// the full list.
		m_DetailScrollView.ResetPosition();

		// The detail panel was active only while the list was built and reset. It is hidden again
		// here, and the purchase flow re-shows it through ChangePlace.
		m_PlaceDetailInfo.gameObject.SetActive(false);
		
		m_OpenButtonSprite.spriteName = IsEnoughOpenCost() ? "btn_common_yes" : "btn_common2_disable";
		m_OpenButtonLabelSprite.spriteName = IsEnoughOpenCost() ? "txt_travel_free_on" : "txt_travel_free_off";
	}
	
	private UI_JetTravelDetailListItem CreateLocationDetailListItem(JetTravelLocationModel.JetTravelLocationInfo location)
	{
		// The prefab is loaded by Resources path on each call. The caller parents and positions
		// the returned row.
		GameObject player = (GameObject)Instantiate(Resources.Load("UI/Prefabs/JetTravel/UI_JetTravelDetailListItem"));
		UI_JetTravelDetailListItem listItem = player.GetComponent<UI_JetTravelDetailListItem>();
		listItem.Setup(location);
		return listItem;
	}
	
	// ゼロプライスか
	private bool IsZeroPrice()
	{
		// A zero price needs both a campaign stamp asset name and the isZeroPrice flag. Without a
		// stamp, the result is false even when isZeroPrice is set.
		if (string.IsNullOrEmpty(locationInfo.eventData.price.stampAsset) == true)
		{
			return false;
		}

		if (locationInfo.eventData.price.isZeroPrice == false)
		{
			return false;
		}
		return true;
	}
	                          
	// リソースのダウンロードをリクエスト
	private void DownloadRequest()
	{
		List<string> downloadList = new List<string>();
		// The banner is always requested. The campaign icon is requested only under a zero price,
		// so OnCompleteDownloadRequest finds its key only then.
		downloadList.Add(AssetModel.JetTravel.GetImageBGPath(locationInfo.eventData.bannerImg));		// 背景画像

		if (IsZeroPrice() == true)
		{
			downloadList.Add(AssetModel.JetTravel.GetPriceCampaignIconPath(locationInfo.eventData.price.stampAsset));		// ゼロプライスキャンペーン時のバナー
		}
		
		// ダウンロード要求
		Singleton<ResourceManager>.I.LoadAsyncRequest(downloadList, this, OnCompleteDownloadRequest, true, false,
		                                              true /* 常に最新のアセットをダウンロードしチェックする */
		                                             );
	}
	
	// リソースのダウンロード完了
	private void OnCompleteDownloadRequest(AssetsModel asset)
	{
		// null判定
		if (this == null)
		{
			return;
		}
		
		// Without a result set, the banner and icon are left as they were.
		if (asset == null || asset.results == null)
		{
			return;
		}
		
		// 背景画像
		string key = AssetModel.JetTravel.GetImageBGPath(locationInfo.eventData.bannerImg);
		// Keys are rebuilt with the same path functions used in DownloadRequest, so lookups match
		// the requested entries.
		if (asset.results.ContainsKey(key) == true)
		{
			m_BannerTexture.mainTexture = (Texture2D)asset.results[key].asset;
		}

		// キャンペーンアイコン
		key = AssetModel.JetTravel.GetPriceCampaignIconPath(locationInfo.eventData.price.stampAsset);
		if (asset.results.ContainsKey(key) == true)
		{
			CreateCampaignIcon(asset.results[key].asset);
		}
	}
	
	// キャンペーンアイコンを生成
	private void CreateCampaignIcon(UnityEngine.Object prefab)
	{
		// Any earlier icon is removed first. ShowDetail can run again after a purchase, so this
		// keeps at most one icon under m_PriceRoot.
		DestroyCampaignIcon();
		
		m_CampaignIcon = (GameObject)Instantiate(prefab);
		// Passing false keeps the prefab's local position and scale relative to m_PriceRoot.
		m_CampaignIcon.transform.SetParent(m_PriceRoot, false);
	}
	
	// キャンペーンアイコンを削除
	private void DestroyCampaignIcon()
	{
		if (m_CampaignIcon != null)
		{
			DestroyImmediate(m_CampaignIcon);
			m_CampaignIcon = null;
		}
	}

	private void ChangePlace(Place place, bool force = false)
	{
		// force re-applies the place even when it is unchanged. The purchase flow needs this
		// because ShowDetail ends with the detail panel hidden.
		if (currentPlace == place && force == false)
		{
			return;
		}

		switch (place)
		{
			case Place.Difficulty:
				m_PlaceDifficulty.gameObject.SetActive(true);
				m_PlaceDetailInfo.gameObject.SetActive(false);
				break;
			
			case Place.Detail:
				m_PlaceDifficulty.gameObject.SetActive(false);
				m_PlaceDetailInfo.gameObject.SetActive(true);
				break;
		}

		currentPlace = place;
	}

	// 開放ボタンのリリース判定
	private void OpenPurchaseConfirm()
	{
		// With too little gold, only an OK dialog appears and no request is sent.
		if (IsEnoughOpenCost() == false)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.JETTRAVEL_GOLD_SHORTAGE), (selected) =>
	       		{
				});
			return;
		}

		string text = string.Empty;

		// エリア名を連結していく
		for (int i = 0; i < locationInfo.eventData.locationData.Count; i++)
		{
			JetTravelLocationModel.JetTravelLocationInfo loc = locationInfo.eventData.locationData[i];
			// Every location name goes on its own line in the confirm text.
			text += loc.name + "\n";
		}

		// The message template gets the formatted price as argument 0 and the name list as
		// argument 1.
		text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.JETTRAVEL_CONFIRM), int.Parse(locationInfo.eventData.price.val).ToString("#,0"), text);

		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, text, (selected) =>
       		{
			// null判定
			if (this == null)
			{
				return;
			}

			if (selected == Dialog.Result.Yes)
			{
				// Only Yes sends the purchase. Any other result does nothing.
				RequestOpenLocation();
			}
		});
	}

	private bool IsEnoughOpenCost()
	{
		// Compares the integer price with the player's cached gold. For example, a price of 5000
		// with 5000 gold counts as enough.
		return int.Parse(locationInfo.eventData.price.val) <= Singleton<GlobalDataManager>.I.m_Player.status.gold;
	}

	public override void OnDestroy()
	{
		DestroyCampaignIcon();
		base.OnDestroy();
		
		// Clears the menu callbacks set in Open, so the menu no longer calls OnCloseMenu on this
		// view.
		if(Singleton<OutGameManager>.IsValid() == true && Singleton<OutGameManager>.I.Menu != null)
		{
			Singleton<OutGameManager>.I.Menu.OnCloseItem = null;
			Singleton<OutGameManager>.I.Menu.OnCloseMenu = null;
		}
	}

	private void RequestOpenLocation()
	{
		JetTravelPurchaseModel.PostParameter param = new JetTravelPurchaseModel.PostParameter();
		param.eid = m_Owner.SelectedLocation.id;   // 表示すべき旅の情報のみ取得。
		// The cached isZeroPrice flag is sent as is. IsZeroPrice is not used here, and it would
		// also require a stamp asset.
		param.isZeroPrice = locationInfo.eventData.price.isZeroPrice;
		
		Singleton<NetworkManager>.I.Request<JetTravelPurchaseModel.PostParameter, JetTravelPurchaseModel>(JetTravelPurchaseModel.URL, param, (JetTravelPurchaseModel ret) =>
       		{
				// null判定
				if (this == null)
				{
					return;
				}

				if (ret.Error == App.Network.Error.None)
				{
					// 開放したSE
					Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);

					// The cached status switches locally to AllreadyBuy and takes the new
					// remaining time. The rebuild after the dialog therefore shows the quest area
					// without a new detail request.
					locationInfo.eventData.buyStatus = (int)((int)JetTravelLocationModel.JetTravelBuyStatus.AllreadyBuy);
					locationInfo.eventData.limitTimeInfo = ret.result.eventData.limitTimeInfo;

					// お金を回収
					PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
					// Gold is overwritten only when the response carries user data. Otherwise the
					// cached gold stays as it was.
					if (ret.result.userData != null)
					{
						player.status.gold = ret.result.userData.gold;
					}
					Singleton<GlobalDataManager>.I.UpdateMissionInformation(ret.result.missionStatus);
					
					// メッセージ
					string text = string.Empty;
					
					// エリア名を連結していく
					for (int i = 0; i < locationInfo.eventData.locationData.Count; i++)
					{
						JetTravelLocationModel.JetTravelLocationInfo loc = locationInfo.eventData.locationData[i];
						text += loc.name + "\n";
					}
					
					text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.JETTRAVEL_PURCHASED), text);
					
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, text, (selected) =>
					{
						// null判定
						if (this == null)
						{
							return;
						}
						
						// Once the dialog closes, the view is rebuilt. The forced ChangePlace then
						// restores whichever panel was current, including the detail panel that
						// ShowDetail leaves hidden.
						ShowDetail();
						ChangePlace(currentPlace, true);
					});
				}
				else
				{
					m_Owner.NetworkErrorHandling(ret.Error, delegate()
					{
						RequestOpenLocation();
					});
				}
		});
	}

	// 報酬の受け取りリクエスト
	private void RequestRewardAccept(UI_JetTravelDifficultyInfo item)
	{
		JetTravelGetRewardModel.PostParameter param = new JetTravelGetRewardModel.PostParameter();
		param.eid = m_Owner.SelectedLocation.id;   // 表示すべき旅の情報のみ取得。
		param.qm = item.difficulty;

		// The retry closure repeats the request for the same row, first checking that the view
		// still exists.
		Action retryFunc = () =>
		{
			// null判定
			if (this == null)
			{
				return;
			}

			RequestRewardAccept(item);
		};
		
		Singleton<NetworkManager>.I.Request<JetTravelGetRewardModel.PostParameter, JetTravelGetRewardModel>(JetTravelGetRewardModel.URL, param, (JetTravelGetRewardModel ret) =>
       		{
				// null判定
				if (this == null)
				{
					return;
				}

				if (ret.Error == App.Network.Error.None)
				{
					// The row is told about the claim before the present count and the top menu
					// are refreshed.
					item.OnGetReward();

					//モデルをアップデート
					Singleton<GlobalDataManager>.I.m_Player.status.presentNum = ret.result.presentNum;
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.JETTRAVEL_REWARD_GOT), (result) =>
	       				{
					});
				}
				else
				{
					m_Owner.NetworkErrorHandling(ret.Error, retryFunc);
				}
		});
	}
	
	// 受け取りボタン
	public void OnButtonRewardAccept(UI_JetTravelDifficultyInfo item)
	{
		RequestRewardAccept(item);
	}


	
	// ボタンイベントハンドリング
	public void OnButton(GameObject button)
	{
		switch (button.name)
		{
			case "Info Button":
			{
					// Info cycles Difficulty → Detail → Max, and Max wraps back to Difficulty.
					Place next = currentPlace + 1;
					
					if (next == Place.Max)
					{
						next = Place.Difficulty;
					}
					
					ChangePlace(next);
					break;
			}
			
			case "Quest Button":
			{
					// questMode 0 goes to the event quest and 2 to the Portal scene. Any other
					// value does nothing.
					switch (locationInfo.eventData.questMode)
					{
						case 0:
						{
								// イベントクエストに移動
								if (locationInfo.eventData.areaId > 0)
								{
									// With a positive areaId, that area is saved as the last one
									// and the current area id is set to -1 before the Area scene
									// opens.
									Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId = locationInfo.eventData.areaId;
									Singleton<GlobalDataManager>.I.m_CurrentArea.areaId = -1;
									Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
								}
								else
								{
									// Otherwise the event location is recorded for resume. A new
									// current location holding only that id is set before the Area
									// scene opens.
									Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent = true;
									Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume = true;
									Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = locationInfo.eventData.locationId;
									
									Singleton<GlobalDataManager>.I.m_CurrentLocation = new LocationModel.Param();
									Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId = locationInfo.eventData.locationId;
									
									Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
								}
								break;
						}
						case 2:
						{
								// Coopクエ
								// 協力クエスト詳しく
								Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Portal, true);

								break;
						}
					}
					break;
			}
			
			case "Purchase Button":
				OpenPurchaseConfirm();
				break;
			
			case "Detail Button":
			{
					// ニュース画面に移動する
					string url = NetworkManager.APP_HOST + locationInfo.eventData.newsUrl;
					// newsUrl is appended to NetworkManager.APP_HOST, and the result is passed to
					// NotificationManager.
					Singleton<NotificationManager>.I.Open(url, null);
				break;
			}
		}
	}
}
