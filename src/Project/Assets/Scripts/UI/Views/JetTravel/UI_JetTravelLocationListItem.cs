/*
 * One row in the location select list. Open stores the location entry and the click callback,
 * links both drag areas to the parent scroll view, shows the event or coop layout by questMode,
 * and starts an asset download. When the download returns, the row adds a New badge if the
 * location's "travel_new_" save flag is unset. It also puts the banner on the visible layout's
 * texture and adds the campaign icon if one was fetched. A click sets the flag when a badge exists
 * and passes the entry to the callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Locationのリストアイテム
/// </summary>
public class UI_JetTravelLocationListItem : MonoBehaviour
{
	[SerializeField]
	private UITexture m_LocationTexture;

	[SerializeField]
	private UITexture m_CoopTexture;
	
	[SerializeField]
	private Transform m_EventRoot;
	
	[SerializeField]
	private Transform m_CoopRoot;
	
	[SerializeField]
	private UIDragScrollView m_EventDragScroll;
	
	[SerializeField]
	private UIDragScrollView m_CoopDragScroll;

	[SerializeField]
	private Transform m_NewRoot;
	/// <summary>
	/// Set only when a New badge is created. OnButton uses it to decide whether to record the
	/// location as seen.
	/// </summary>
	private UI_NewIcon m_NewUI;

	JetTravelTopModel.JetTravelLocationInfo jetTravelLocation;

	Action<JetTravelTopModel.JetTravelLocationInfo> OnButtonLocation = null;

	// キャンペーンアイコン
	private GameObject m_CampaignIcon;
	
	public void Open(JetTravelTopModel.JetTravelLocationInfo data, UIScrollView scrollView, Action<JetTravelTopModel.JetTravelLocationInfo> onButton)
	{
		// 引き継ぎデータの取得
		jetTravelLocation = data;

		m_EventDragScroll.scrollView = m_CoopDragScroll.scrollView = scrollView;
		OnButtonLocation = onButton;

		// イベントか協力クエストか見てルート単位のSetActive
		m_EventRoot.gameObject.SetActive(data.questMode != 2);
		m_CoopRoot.gameObject.SetActive(data.questMode == 2);

		// キャンペーンアイコン設定
		DownloadRequest();
	}

	// リソースのダウンロードをリクエスト
	private void DownloadRequest()
	{
		List<string> downloadList = new List<string>();
		downloadList.Add(AssetModel.JetTravel.GetImageBGPath(jetTravelLocation.bannerImg));		// 背景画像
		// The campaign icon is requested only when stampAsset is non-empty.
		if (string.IsNullOrEmpty(jetTravelLocation.stampAsset) == false)
		{
			downloadList.Add(AssetModel.JetTravel.GetLocationCampaignIconPath(jetTravelLocation.stampAsset));	 // キャンペーンアイコン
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

		if (asset == null || asset.results == null)
		{
			return;
		}
		
		// NewIcon表示
		SetupNewIcon();
		
		// 背景画像
		string key = AssetModel.JetTravel.GetImageBGPath(jetTravelLocation.bannerImg);
		if (asset.results.ContainsKey(key) == true)
		{
			// The banner goes to the texture of whichever layout Open activated.
			if (jetTravelLocation.questMode != 2)
			{
				m_LocationTexture.mainTexture = (Texture2D)asset.results[key].asset;
			}
			else
			{
				m_CoopTexture.mainTexture = (Texture2D)asset.results[key].asset;
			}
		}

		// キャンペーンアイコン
		key = AssetModel.JetTravel.GetLocationCampaignIconPath(jetTravelLocation.stampAsset);
		if (asset.results.ContainsKey(key) == true)
		{
			CreateCampaignIcon(asset.results[key].asset);
		}
	}

	// キャンペーンアイコンを生成
	private void CreateCampaignIcon(UnityEngine.Object prefab)
	{
		// An earlier icon is removed, so the row keeps at most one. The new icon is parented to
		// the row itself, keeping its local layout.
		DestroyCampaignIcon();

		m_CampaignIcon = (GameObject)Instantiate(prefab);
		m_CampaignIcon.transform.SetParent(transform, false);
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

	public void OnDestroy()
	{
		DestroyCampaignIcon();

		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}

	private void SetupNewIcon()
	{
		bool isNewData = false;
		string key = "travel_new_" + jetTravelLocation.id.ToString();

		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(key) == false)
		{
			// 新規登録
			isNewData = true;
		}
		
		if (isNewData == true)
		{
			GameObject player = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Common/UI_NewIcon"));
			player.transform.parent = m_NewRoot;
			player.transform.localScale = Vector3.one;
			player.transform.localPosition = Vector3.zero;
			
			// Inactive children are searched too. The sprite named UI_NewIcon gets depth 15 and
			// every other sprite gets 16, so the others draw above it.
			UISprite[] array = player.GetComponentsInChildren<UISprite>(true);
			foreach (UISprite sprite in array)
			{
				if (sprite.name == "UI_NewIcon")
				{
					sprite.depth = 15;
				}
				else
				{
					sprite.depth = 16;
				}
			}
			
			m_NewUI = player.GetComponent<UI_NewIcon>();
			m_NewUI.PlayAnimation();
		}
	}

	/// <summary>
	/// ボタンイベントハンドリング
	/// </summary>
	/// <param name="button">Button.</param>
	public void OnButton(GameObject button)
	{
		// NewUIがある場合のみ描かれている状態
		if (m_NewUI != null)
		{
			// Sets the same key that SetupNewIcon reads, marking this location as seen in the save
			// data.
			string key = "travel_new_" + jetTravelLocation.id.ToString();
			Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(key);
		}


		if (OnButtonLocation != null)
		{
			OnButtonLocation(jetTravelLocation);
		}
	}
}
