/*
 * Shows details of one area: its name, one item per difficulty mode, a row of completion rewards,
 * the release-condition text, and an area image fetched from the server. Open builds the lists
 * from the area data held by the base class, and OnDestroy removes them. Button presses are routed
 * back to the owning UI_RuneDriver, which swaps views or changes scene.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 区情報表示画面クラス
/// </summary>
public class UI_RuneDriverAreaInfoView : UI_RuneDriverViewBase {
	/// <summary>
	/// 区猫顔画像
	/// </summary>
	[SerializeField]
	private UITexture m_TextureAreaMap;

	/// <summary>
	/// 区背景
	/// </summary>
	[SerializeField]
	private UISprite m_SpriteBG;

	/// <summary>
	/// 区名ラベル
	/// </summary>
	[SerializeField]
	private UILabel m_LabelAreaTitle;

	/// <summary>
	/// 難易度選択オブジェルート
	/// </summary>
	[SerializeField]
	private GameObject m_ObjProgress;

	/// <summary>
	/// 報酬オブジェルート
	/// </summary>
	[SerializeField]
	private GameObject m_ObjReward;

	/// <summary>
	/// Shown only when the area has been cleared; pressing it asks the owner for the story list.
	/// </summary>
	[SerializeField]
	private UIButton	m_ButtonStory;

	// 開放条件ラベル
	[SerializeField]
	private UILabel		m_LabelSystemInfo;

	/// <summary>
	/// Hidden when the area has no release text; otherwise it is left in its current state and only
	/// its label is filled.
	/// </summary>
	[SerializeField]
	private GameObject	m_ObjSystemInfo;

	/// <summary>
	/// 難易度アイテム
	/// </summary>
	private List<UI_RuneDriverModeItem> m_modeItemList = new List<UI_RuneDriverModeItem>();

	/// <summary>
	/// 報酬アイテム
	/// </summary>
	private List<UI_RuneDriverRewardItem> m_rewardItemList = new List<UI_RuneDriverRewardItem>();

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="areaInfo"></param>
	public override void Open(UI_RuneDriver owner, AreaModel.Param areaInfo)
	{
		// Called first, before m_areaInfo is read below.
		base.Open(owner, areaInfo);

		m_LabelAreaTitle.text = m_areaInfo.name;
		m_ButtonStory.gameObject.SetActive( m_areaInfo.hasAreaCleard );

		//難易度リスト作成
		CreateProgressList();

		// 報酬リスト作成
		CreateRewardList();

		DownloadRequest();
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	/// <param name="oncomplete"></param>
	public override void Close(System.Action oncomplete)
	{
		base.Close(oncomplete);
	}

	public override void OnDestroy()
	{
		m_TextureAreaMap.mainTexture = null;
		// 報酬リスト削除
		DestroyRewardList();
		// 難易度リスト削除
		DestroyProgressList();

		base.OnDestroy();
	}


	/// <summary>
	/// 報酬アイテム削除
	/// </summary>
	private void DestroyRewardList()
	{
		for (int i = 0; i < m_rewardItemList.Count; ++i)
		{
			UI_RuneDriverRewardItem item = m_rewardItemList[i];
			if (item != null)
			{
				GameObject.Destroy(item.gameObject);
			}
		}
		m_rewardItemList.Clear();
	}

	/// <summary>
	/// 報酬アイテムリスト作成
	/// </summary>
	private void CreateRewardList()
	{
		//初期化
		DestroyRewardList();

		// Only modes with a completion reward whose type is not Nothing get an item. Layout by
		// count: one item uses the L prefab at x 0; two use M at -125 and 125; three or more use S
		// at -160, 0, 160 and onward.
		List<AreaModel.Param.AreaModeParam> dataList = m_areaInfo.modeDataArray.FindAll(o => o.compRewardData != null && o.compRewardData.type != (int)PresentModel.Param.TypeIndex.Nothing);
        int dataMax = dataList.Count;
		float basePosX = 0;
		float addPosX = 0;
		string prefabName = "UI_RuneDriverRewardItemL";
		if (dataMax > 1)
		{
			bool isThreeBlock = dataMax > 2;
			basePosX = isThreeBlock ? -160 : -125;
			addPosX = isThreeBlock ? 160 : 250;
			prefabName = isThreeBlock ? "UI_RuneDriverRewardItemS" : "UI_RuneDriverRewardItemM";
		}
		//リスト作成
		for (int i = 0; i < dataMax; ++i)
		{
			AreaModel.Param.AreaModeParam data = dataList[i];
			if (data == null)
				continue;

			//ビュー作成
			GameObject handle = GameObject.Instantiate(Resources.Load(string.Format("UI/Prefabs/{0}", prefabName))) as GameObject;
			UI_RuneDriverRewardItem item = handle.GetComponent<UI_RuneDriverRewardItem>();
			item.transform.parent = m_ObjReward.transform;
			// The position uses the number of items already added, so a skipped null entry leaves
			// no gap.
			item.transform.localPosition = new Vector3(basePosX + addPosX * m_rewardItemList.Count, 0, 0);
			item.transform.localScale = Vector3.one;
			item.Open(data);
			m_rewardItemList.Add(item);
		}

		string systemInfo = m_areaInfo.releaseSystemTxt;

		if(string.IsNullOrEmpty( systemInfo ) )
		{
			m_ObjSystemInfo.gameObject.SetActive( false );
		}
		else
		{
			m_LabelSystemInfo.text = systemInfo;
		}
		
	}

	/// <summary>
	/// 難易度アイテム削除
	/// </summary>
	private void DestroyProgressList()
	{
		for (int i = 0; i < m_modeItemList.Count; ++i)
		{
			UI_RuneDriverModeItem item = m_modeItemList[i];
			if (item != null)
			{
				GameObject.Destroy(item.gameObject);
			}
		}
		m_modeItemList.Clear();
	}

	/// <summary>
	/// 難易度リスト作成
	/// </summary>
	private void CreateProgressList()
	{
		//初期化
		DestroyProgressList();

		//リスト作成
		int dataMax = m_areaInfo.modeDataArray.Count;

		for (int i = 0; i < dataMax; ++i)
		{
			AreaModel.Param.AreaModeParam data = m_areaInfo.modeDataArray[i];
			if (data == null)
				continue;

			//ビュー作成
			GameObject handle = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_RuneDriverModeItem")) as GameObject;
			UI_RuneDriverModeItem item = handle.GetComponent<UI_RuneDriverModeItem>();
			item.transform.parent = m_ObjProgress.transform;
			// Items stack downward 125 units apart: 0, -125, -250, and so on.
			item.transform.localPosition = new Vector3(0, -125 * m_modeItemList.Count, 0);
			item.transform.localScale = Vector3.one;
			item.Open(data);
			m_modeItemList.Add(item);
		}
	}

	/// <summary>
	/// サーバーに画像をダウンロードするリクエストを発行する。
	/// </summary>
	private void DownloadRequest()
    {   // 開放前とイベント期間中は区猫顔を表示しない。
        if (m_areaInfo.AreaStatus == AreaModel.Param.Status.Closed || 
            m_areaInfo.IsEvent)
        {
            return;
        }

        List<string> assetPath = new List<string>();
        string areaImage = WorldModel.GetImageAreaPath(m_areaInfo.areaId);
        assetPath.Add(areaImage);
        Singleton<ResourceManager>.I.LoadAsyncRequest(assetPath, this, OnCompleteDownloadRequest, true, false, true);   // Textureはnon sliceでサーバーから持ってくる
    }


    /// <summary>
    /// ダウンロードリクエストの完了通知
    /// </summary>
    /// <param name="asset"></param>
    private void OnCompleteDownloadRequest(AssetsModel asset)
    {
        // Unity compares a destroyed object as equal to null, so a load that finishes after this
        // view is gone returns here without touching its fields.
        if (this == null)
        {
            return;
        }

        if (asset == null || asset.results == null)
        {
            return;
        }

        // The key is built the same way as in DownloadRequest; if it is missing, the texture is
        // left unchanged.
        string areaImage = WorldModel.GetImageAreaPath(m_areaInfo.areaId);
        if (asset.results.ContainsKey(areaImage))
        {
            m_TextureAreaMap.mainTexture = (Texture2D)asset.results[areaImage].asset;
        }
    }

    /// <summary>
    /// ボタンイベント
    /// </summary>
    /// <param name="obj"></param>
    private void OnButton(GameObject obj)
	{
		// Dispatch is by the pressed object's name, so a renamed button in the prefab no longer
		// reaches any case; unknown names do nothing.
		string name = obj.name;
		switch (name)
		{
			case "Button Back":
				{
					// The owner switches back to area selection only after the close finishes, and
					// passes this area along.
					Close(()=>
						{
							m_Owner.ChangeView(UI_RuneDriver.ViewType.SelectArea, m_areaInfo);
						});
					break;
				}

			case "Button Info Change":
				{
					ChangeInfo();
					break;
				}
			case "Button Go":
				{
					m_Owner.ChangeArea(m_areaInfo);
					break;
				}
			case "Button Story":
				{
					m_Owner.ChangeAreaStoryView( m_areaInfo );
					break;	
				}
		}
	}

	/// <summary>
	/// 情報切り替え
	/// </summary>
	private void ChangeInfo()
	{
		// The second line reads the state just set, so the reward root is always shown opposite to
		// the progress root.
		m_ObjProgress.gameObject.SetActive(!m_ObjProgress.gameObject.activeSelf);
		m_ObjReward.gameObject.SetActive(!m_ObjProgress.gameObject.activeSelf);
	}


}
