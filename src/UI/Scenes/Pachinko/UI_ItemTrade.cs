/*
 * Shows a trade window for one shop entry and lets the player pick how many times to trade it
 * before handing that count back to the caller. Open stores the entry, player event currency and
 * OK callback, then loads a large image or a spinning 3D model, builds one row per required
 * material, and computes how many trades the player can afford. RefreshView redraws labels,
 * buttons, slider and per-row amounts from m_CurrentItemTradeNum. The plus/minus buttons, a
 * hold-to-repeat timer in Update and the slider all change that count, and all three go through
 * RefreshView afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.Network;


public class UI_ItemTrade : MonoBehaviour
{
    /// <summary>
    /// Lowest trade count: Open starts the count here, and AddTradeNum refuses any step that would
    /// go below it.
    /// </summary>
    private const int MIN_TRADE_NUM = 1;
    [SerializeField] private UILabel m_LabelItemName;
    [SerializeField] private UILabel m_LabelItemDescription;
    [SerializeField] private UILabel m_LabelSaleNum;
    [SerializeField] private UILabel m_LabelSalePrice;
    [SerializeField] private UIButton m_ButtonSaleNumP;
    [SerializeField] private UIButton m_ButtonSaleNumM;
    [SerializeField] private UIButton m_ButtonSaleOK;
    [SerializeField] private GameObject m_PlaceItemObject;
    [SerializeField] private UISlider m_Slider;
    [SerializeField] private UIButton m_sliderThumb;

    [SerializeField]
    private GameObject m_sellAllRoot;

    [SerializeField]
    private UIScrollView m_scrollView;
    private List<UI_TradeShopListIconItem> m_needItems = new List<UI_TradeShopListIconItem>();
    private List<UI_TradeResourceListItem> m_resourceItems = new List<UI_TradeResourceListItem>();
    [SerializeField] private GameObject m_ItemObjectParent;
    /// <summary>
    /// The instantiated 3D model, set only by Load3DModel; it is destroyed when a different image
    /// or model path is loaded.
    /// </summary>
    private GameObject m_ItemObject;
    /// <summary>
    /// Last path requested by either loader, so asking for the same path again starts no second
    /// load.
    /// </summary>
    private string m_LastLoadedItemPath;

    // データ設定用
    public TradeShopListModel.Param m_TradeShop;
    private TradeShopListItemModel.Param m_Info;
    private int m_CurrentItemTradeNum;
    private int m_eventMoney;
    /// <summary>
    /// Computed once in Open and used as the ceiling by AddTradeNum, the plus button state and the
    /// slider clamp; RefreshView and the slider code also call CalcAvailableTradeNum again
    /// directly.
    /// </summary>
    private int m_availableTradeNum; //取引可能数
    /// <summary>
    /// 1 when at least one trade is affordable, otherwise 0; OnChangeSlider snaps the slider back
    /// to this value when it points past the limit.
    /// </summary>
    private float m_maxSliderValue;

    [SerializeField] private GameObject m_needItemRoot;
    [SerializeField] private UILabel m_LabelMaxNum;

    // 一括取引結果受け取り
    private Action<int> m_OnOK;

    // リソース
    private UnityEngine.Object m_resourcePrefab;
    private UnityEngine.Object m_itemIconPrefab;

	// +-ボタン連続押し用
    private bool    m_PressingFlagP;
    private bool    m_PressingFlagM;
    private float   m_PressingTimeP;
    private float   m_PressingTimeM;

    private float   m_LastCountupTimeP;
    private float   m_LastCountupTimeM;

	// Update is called once per frame
	void Update()
	{
		UpdateItemRotation();

		UpdateButtonPressing();
	}
	
	// アイテムの回転
	void UpdateItemRotation()
	{
		// Nothing turns until Open has set m_Info and a 3D model has finished loading.
		if (m_Info == null || m_ItemObject == null || m_ItemObjectParent == null) {
			return;
		}
		// Weapons turn at 20 degrees per DeltaTime3D unit and everything else at 40.
		if (m_Info.largeImage.GetIconType() == TradeShopListModel.TradeItemInfo.IconType.Weapon) {
			m_ItemObjectParent.transform.Rotate(0, 20 * Singleton<TimeManager>.I.DeltaTime3D, 0);
		} else {
			m_ItemObjectParent.transform.Rotate(0, 40 * Singleton<TimeManager>.I.DeltaTime3D, 0);
			
		}
	}

	// 開く
	public void Open( TradeShopListModel.Param tradeShop, TradeShopListItemModel.Param item, int eventMoney, Action<int> onOK )
	{
		gameObject.SetActive( true );

        // 初期値設定
		m_TradeShop = tradeShop;
		// m_Info and m_eventMoney must be set before LoadItemObject and CalcAvailableTradeNum,
		// because both read them.
		m_Info = item;
		m_CurrentItemTradeNum = MIN_TRADE_NUM;
        m_eventMoney = eventMoney;
        m_OnOK = onOK;
        LoadItemObject();
        m_availableTradeNum = CalcAvailableTradeNum();
        m_maxSliderValue = m_availableTradeNum > 0 ? 1 : 0; 
        // 素材アイテム表示
        SetupNeedItem();
		RefreshView();
	}

	// 閉じる
	public void Close()
	{
		Destroy( gameObject );
    }

	// ビューの更新
	public void RefreshView()
	{
        m_LabelItemName.text = m_Info.itemTitle;
        m_LabelItemDescription.text = m_Info.itemDescription;
        m_LabelSaleNum.text = string.Format("{0:#,0}", m_CurrentItemTradeNum);
        // The max label shows the per-entry limit, not what the player can afford: maxBulkCount,
        // lowered to restCount when restCount is positive (for example rest 3 and bulk 10 gives
        // 3).
        int maxNum = m_Info.maxBulkCount; 
        if (m_Info.restCount > 0)
        {
            maxNum = Mathf.Min(m_Info.restCount, m_Info.maxBulkCount);
        }
        m_LabelMaxNum.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ITEM_TRADE_MAX_NUM), maxNum);
		// Plus is enabled only below the affordable count, and minus only above 1.
		m_ButtonSaleNumP.isEnabled = m_CurrentItemTradeNum < m_availableTradeNum;
		m_ButtonSaleNumM.isEnabled = m_CurrentItemTradeNum > 1;
        m_ButtonSaleOK.isEnabled = m_CurrentItemTradeNum > 0;
        // With nothing affordable, the slider thumb is disabled so it cannot be dragged.
        m_sliderThumb.isEnabled = m_availableTradeNum > 0;
        // スライダー位置更新
        if (CalcAvailableTradeNum() <= 0)
        {
            m_Slider.value = 0; 
        } else if (CalcAvailableTradeNum() == 1)
        {
            m_Slider.value = 1;
        }
        else
        {
            m_Slider.value = (float)(m_CurrentItemTradeNum - 1) / (float)(CalcAvailableTradeNum() - 1);
        }
        // アイテム数量更新
        for (int i = 0; i < m_needItems.Count; ++i)
        {
            // Each requirement icon receives the current count, so its amount follows the chosen
            // number of trades.
            m_needItems[i].Multiplication(m_CurrentItemTradeNum);
        }
        // 所持数更新
        for (int i = 0; i < m_resourceItems.Count; ++i)
        {
            // Stock labels are re-read from player data on each refresh, not cached.
            int possessionNum = GetPossessionNum(m_resourceItems[i].GetInfo());
            m_resourceItems[i].stockValue.text = string.Format("{0:#,0}", possessionNum); 
        }
        m_sellAllRoot.gameObject.SetActive (true);

        // Runs as a coroutine because the scroll view can only be reset one frame after the grid
        // has been laid out.
        StartCoroutine (RepositionNgui ());
	}
    // ngui 反映タイミング用コルーチン
    IEnumerator RepositionNgui(){
        UIGrid grid = m_needItemRoot.GetComponent<UIGrid>();
        grid.Reposition();
        // Waits one frame so NGUI applies the grid layout before the scroll view is reset to its
        // start.
        yield return null;
        m_scrollView.ResetPosition();
        m_scrollView.currentMomentum = Vector3.zero;
        m_scrollView.DisableSpring();
    }
    // 素材アイテムを設置
    private void SetupNeedItem()
    {
        // One row for each normal requirement, followed by one for each event-currency
        // requirement, in that order.
        int size = m_Info.requirement.Count + m_Info.eventRequirement.Count;
        if (m_resourcePrefab == null) {
            m_resourcePrefab = Resources.Load("UI/Prefabs/UI_TradeResourceListItem");
        }
        if (m_itemIconPrefab == null) {
            m_itemIconPrefab = Resources.Load("UI/Prefabs/UI_TradeShopListIconItem");
        }
        for (int i = 0; i < size; ++i)
        {
            // Each row is parented under the grid root with unit scale, and RepositionNgui later
            // lays it out.
            GameObject newGameObject = (GameObject)Instantiate(m_resourcePrefab);
            Transform cachedTransform = newGameObject.transform;
            cachedTransform.parent = m_needItemRoot.transform;
            cachedTransform.localScale = Vector3.one;
            TradeShopListModel.TradeItemInfo info = null;
            if (i < m_Info.requirement.Count)
            {
                info = m_Info.requirement[i];
            }
            else if (i < (m_Info.requirement.Count + m_Info.eventRequirement.Count))
            {
                info = m_Info.eventRequirement[i - m_Info.requirement.Count];
            }
            UI_TradeResourceListItem resourceItem = newGameObject.GetComponent<UI_TradeResourceListItem>();
            resourceItem.SetInfo(info);
            m_resourceItems.Add(resourceItem);
            // Only the first row is flagged, and only when there is exactly one event requirement;
            // the flag is passed to GetExtString for that row's icon text.
            bool isAddSpace = (m_Info.eventRequirement.Count == 1 && i == 0);
            // The icon is created inside the row's itemRoot and tracked separately so RefreshView
            // and OnDestroy can reach it.
            UI_TradeShopListIconItem iconItem = InstantiateItemObject(info,resourceItem.itemRoot, isAddSpace);
            m_needItems.Add(iconItem);
        }
    }
    void OnDestroy()
    {
        // Destroys the rows and icons created by SetupNeedItem; Close destroys this object, so
        // this runs whenever the window is closed.
        for (int i = 0; i < m_needItems.Count; ++i)
        {
            Destroy(m_needItems[i].gameObject);
            m_needItems[i] = null;
        }
        m_needItems.Clear();
        for (int i = 0; i < m_resourceItems.Count; ++i)
        {
            Destroy(m_resourceItems[i].gameObject);
            m_resourceItems[i] = null;
        }
        m_resourceItems.Clear();
    }
    // 所持数取得
    private int GetPossessionNum(TradeShopListModel.TradeItemInfo requirementItem){
        // 街中イベント特殊通貨　取引
        if (requirementItem.areaId > 0 && m_eventMoney >= 0)
        {
            return m_eventMoney;
        }
        // cglイベント特殊通貨取引
        if (requirementItem.isEventStatus)
        {
            return m_eventMoney;
        }
        switch (requirementItem.iconType)
        {
            case TradeShopListModel.TradeItemInfo.IconType.Item:
                // An item the player does not hold is not in stockItems, so Find returns null and
                // 0 is shown.
                ItemModel.Param resultItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(
                    o => o.iId == requirementItem.iId
                );
                if (resultItem != null)
                {
                    return resultItem.num;
                } else
                {
                    return 0;
                }
            case TradeShopListModel.TradeItemInfo.IconType.Gold:
                return Singleton<GlobalDataManager>.I.m_Player.status.gold;
            case TradeShopListModel.TradeItemInfo.IconType.Soul:
                return Singleton<GlobalDataManager>.I.m_Player.status.soul;
            default:
                break;
        }
        return 0;
    }

    // itemIconの生成
    private UI_TradeShopListIconItem InstantiateItemObject( TradeShopListModel.TradeItemInfo itemInfo, Transform parent, bool isAddSpace )
    {
        GameObject newGameObject = (GameObject)Instantiate(m_itemIconPrefab);
        UI_TradeShopListIconItem listItemIcon = newGameObject.GetComponent<UI_TradeShopListIconItem>();
        Transform cachedTransform = listItemIcon.transform;
        cachedTransform.parent = parent;
        cachedTransform.localPosition = Vector3.zero;
        cachedTransform.localScale = Vector3.one;
        listItemIcon.AddString = itemInfo.GetExtString(isAddSpace);
        listItemIcon.IconInit( itemInfo );

        return listItemIcon;
    }


    // 取引数の増加
    private void AddTradeNum(int addNum)
    {
        int num = m_CurrentItemTradeNum;
        num += addNum;

        if( num > m_availableTradeNum ) {
            return;
        }
        if( num < MIN_TRADE_NUM ) {
            return;
        }

        Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);

        m_CurrentItemTradeNum = num;
        RefreshView();
    }

    /// item
    private void LoadItemObject()
    {
        // Shop-provided large images, texture-style entries, consumables and town items are shown
        // as a flat image; everything else loads a 3D model.
        if (m_Info.largeImage.GetType() == TradeShopListItemModel.LargeImageType.TradeShopLarge)
        {
            //交換所に用意された画像を使う
            LoadLargeImage();
            return;
        }
        if ( m_Info.largeImage.GetViewType() == ItemModel.Param.ItemSellViewType.Texture 
            || m_Info.largeImage.GetCategoryGroup() == ItemModel.Param.CategoryGroup.Consumption
            || m_Info.largeImage.GetCategoryGroup() == ItemModel.Param.CategoryGroup.TownItem )
        {
            LoadLargeImage();
        }
        else
        {
            Load3DModel();
        }
    }

    /// prefab
    private void LoadLargeImage()
    {
        // Puts the image placeholder back at x 0, undoing the off-screen offset that Load3DModel
        // applies.
        m_PlaceItemObject.transform.localPosition = new Vector3( 0,
                                                                 m_PlaceItemObject.transform.localPosition.y,
                                                                 m_PlaceItemObject.transform.localPosition.z );

        string imagePath = m_Info.GetLargeImagePath();

        // 別のパスだったら更新
        if (m_LastLoadedItemPath != imagePath )
        {
            UITexture texture = m_PlaceItemObject.GetComponent<UITexture>();
            if (texture != null)
            {
                // Clears the old texture before the new one arrives, and drops any 3D model left
                // from an earlier 3D load.
                texture.mainTexture = null;
            }

            if (m_ItemObject != null)
            {
                Destroy(m_ItemObject);
                m_ItemObject = null;
            }

            m_LastLoadedItemPath = imagePath;

            // The texture reference is captured before the load, so the callback writes into the
            // same UITexture even if the load finishes later.
            StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( imagePath, this, (asset) => {
                if (texture != null)
                {
                    UnityEngine.Object data = asset.asset;
                    if (data == null)
                    {
                        texture.mainTexture = null;
                        return;
                    }

                    // Unity reports a destroyed object as null, so a load finishing after Close
                    // does nothing.
                    if (m_PlaceItemObject == null) { return; }

                    texture.mainTexture = data as Texture;
                }
            }));
        }
    }

    /// prefab
    private void Load3DModel()
    {
        // UIに画像が表示されていたら消す
        m_PlaceItemObject.transform.localPosition = new Vector3( 5000,
                                                                 m_PlaceItemObject.transform.localPosition.y,
                                                                 m_PlaceItemObject.transform.localPosition.z);
        // Along with moving the placeholder to x 5000 just above, this clears its texture so only
        // the 3D model is visible.
        UITexture outTexture = m_PlaceItemObject.GetComponent<UITexture>();
        if (outTexture != null)
        {
            outTexture.mainTexture = null;
        }

        string modelPath = m_Info.GetModelPath();

        // 別のパスだったら更新
        if (m_LastLoadedItemPath != modelPath)
        {
            // 古いやつとっちぎる
            if (m_ItemObject != null)
            {
                // Removes the previous model before loading a new path, so only one model is ever
                // parented under m_ItemObjectParent.
                Destroy( m_ItemObject );
                m_ItemObject = null;
            }

            m_LastLoadedItemPath = modelPath;

            // When the model loads, it is instantiated under m_ItemObjectParent, which
            // UpdateItemRotation spins each frame.
            StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( modelPath, this, (asset) => {

                UnityEngine.Object data = asset.asset;
                if (data == null )
                {
                    return;
                }

                // Skips placing the model if the window has been destroyed while loading.
                if (m_PlaceItemObject == null) { return; }
                
                // モデル設置
                m_ItemObject = Instantiate( data ) as GameObject;
                m_ItemObject.transform.parent = m_ItemObjectParent.transform;
                m_ItemObject.transform.localPosition = new Vector3( 0, 0, 0 );
                // Weapons get a fixed tilted pose, and other models a -135 degree turn around Y.
                if (m_Info.largeImage.GetIconType() == TradeShopListModel.TradeItemInfo.IconType.Weapon) {
                    m_ItemObject.transform.localRotation = Quaternion.Euler(new Vector3(320, 90, 270));
                } else {
                    m_ItemObject.transform.localRotation = Quaternion.Euler(0, -135, 0);                    
                }
                // The model is scaled up 1100 times to fit the UI camera's units.
                m_ItemObject.transform.localScale = Vector3.one * 1100;

                // レイヤー指定
                Util.SetLayerInChildren(m_ItemObject.transform, "WCAT_UI (3D)");
            }));
        }
    }

    // 取引可能数を算出
    private int CalcAvailableTradeNum()
    {
        // 取引最少数を計算してください
        int calcCount = int.MaxValue;
        // Each requirement limits the count to owned divided by needed, and the smallest result
        // wins. For example, needing 3 of an item with 10 owned gives 3, and needing 100 gold with
        // 250 owned gives 2, so the result is 2.
        for( int i = 0; i < m_Info.requirement.Count; i++ ) {
            TradeShopListModel.TradeItemInfo requirementItem = m_Info.requirement[i];
            switch (requirementItem.iconType)
            {
                case TradeShopListModel.TradeItemInfo.IconType.Item:
                    ItemModel.Param resultItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(
                        o => o.iId == requirementItem.iId
                    );
                    if (resultItem == null)
                    {
                        // Holding none of a required item means no trade is possible, so the
                        // result is 0 straight away.
                        return 0;
                    } else
                    {
                        calcCount = Mathf.Min(calcCount, resultItem.num / requirementItem.num);
                    }
                    break;
                case TradeShopListModel.TradeItemInfo.IconType.Gold:
                    calcCount = Mathf.Min(calcCount, Singleton<GlobalDataManager>.I.m_Player.status.gold / requirementItem.num);
                    break;
                case TradeShopListModel.TradeItemInfo.IconType.Soul:
                    calcCount = Mathf.Min(calcCount, Singleton<GlobalDataManager>.I.m_Player.status.soul / requirementItem.num);
                    break;
                default :
                    break;
            }
            

        }
        for( int i = 0; i < m_Info.eventRequirement.Count; i++ ) {
            TradeShopListModel.TradeItemInfo requirementItem = m_Info.eventRequirement[i];
            // Every event requirement is divided out of the same m_eventMoney total.
            calcCount = Mathf.Min (calcCount, m_eventMoney / requirementItem.num);
		}
        // 残り配布数が0よりおおきい場合、残り配布数で頭打ち
        if (m_Info.restCount > 0)
        {
            // A positive restCount caps the result; 0 or less means no remaining-count limit
            // applies.
            calcCount = Mathf.Min(m_Info.restCount, calcCount);
        }


	    // Finally capped by maxBulkCount, which also bounds the result when the entry has no
	    // requirements and calcCount is still int.MaxValue.
	    calcCount = Mathf.Min( m_Info.maxBulkCount, calcCount );

	    return calcCount;
	}

	// ボタンタッチ
	void OnButton( GameObject buttonObj )
	{
		// Routes NGUI button clicks by GameObject name, so these strings must match the button
		// names in the prefab.
		switch( buttonObj.name ) {
		case "Button Back":
		case "Button Sell Back":
			Close ();
			break;

		// Passes the chosen count to the caller without closing the window.
		case "Button Sell OK":
			// 取引数を返す
			m_OnOK.Invoke ( m_CurrentItemTradeNum );
            break;

        case "Button Sell Num +":
            AddTradeNum(1);
            break;

        case "Button Sell Num -":
            AddTradeNum(-1);
            break;
        }
    }

    // 押し始め
    void OnPress( GameObject buttonObj )
    {
        // Starting a hold resets its timers; the actual stepping happens in UpdateButtonPressing.
        switch( buttonObj.name ) {
        case "Button Sell Num +":
            m_PressingFlagP = true;
            m_PressingTimeP	= 0.0f;
            m_LastCountupTimeP = 0.0f;
            break;

        case "Button Sell Num -":
            m_PressingFlagM = true;
            m_PressingTimeM	= 0.0f;
            m_LastCountupTimeM = 0.0f;
            break;
        }
    }

    // 押しから離したとき
    void OnRelease( GameObject buttonObj )
    {
        switch( buttonObj.name ) {
        case "Button Sell Num +":
            m_PressingFlagP = false;
            break;

        case "Button Sell Num -":
            m_PressingFlagM = false;
            break;
        }
    }

	// スライドバー
	public void OnChangeSlider()
	{
        // Inverse of the RefreshView mapping: with 5 affordable, a value of 0.5 gives
        // round(0.5*4)+1 = 3.
        int num = Mathf.RoundToInt(m_Slider.value * (CalcAvailableTradeNum() -1)) + 1;
        // Anything past the affordable count is clamped, and the slider is snapped back to match.
        if (num > m_availableTradeNum)
        {
			num = m_availableTradeNum;
            m_Slider.value = m_maxSliderValue;
		}
        if (m_CurrentItemTradeNum != num)
        {
            // The count sound plays only when the number actually changes.
            Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
        }
		m_CurrentItemTradeNum = num;
		RefreshView();
	}

	void UpdateButtonPressing()
	{
		// Pボタン押されてる
		if( m_PressingFlagP == true ) {
			// No step happens in the first 0.5 s of a hold. After that, steps come every 0.2 s
			// until 1 s, every 0.1 s until 2 s, then every 0.05 s. Since LastCountupTime starts at
			// 0, the first frame past 0.5 s steps at once.
			m_PressingTimeP	+= Singleton<TimeManager>.I.DeltaTime3D;

			// 押し始め
			// 500ミリ秒未満は加算なし
			if( m_PressingTimeP < 0.5f ) {
				return;
			} else {
				// グループ１
				if( m_PressingTimeP < 1.0f ) {
					if( m_PressingTimeP - m_LastCountupTimeP > 0.2f ) {
						m_LastCountupTimeP = m_PressingTimeP;
						AddTradeNum( 1 );
					}
				// グループ２
				} else if( m_PressingTimeP < 2.0f ) {
					if( m_PressingTimeP - m_LastCountupTimeP > 0.1f ) {
						m_LastCountupTimeP = m_PressingTimeP;
						AddTradeNum( 1 );
					}
				// グループ３
				} else {
					if( m_PressingTimeP - m_LastCountupTimeP > 0.05f ) {
						m_LastCountupTimeP = m_PressingTimeP;
						AddTradeNum( 1 );
					}
				}
			}
            // The hold stops by itself once the count reaches the affordable maximum.
            m_PressingFlagP = (m_CurrentItemTradeNum < CalcAvailableTradeNum());
		}


		if( m_PressingFlagM == true ) {
			m_PressingTimeM	+= Singleton<TimeManager>.I.DeltaTime3D;
			// 押し始め
			// 500ミリ秒未満は加算なし
			if( m_PressingTimeM < 0.5f ) {
				return;
			} else {
				// グループ１
				if( m_PressingTimeM < 1.0f ) {
					if( m_PressingTimeM - m_LastCountupTimeM > 0.2f ) {
						m_LastCountupTimeM = m_PressingTimeM;
						AddTradeNum( -1 );
					}
				// グループ２
				} else if( m_PressingTimeM < 2.0f ) {
					if( m_PressingTimeM - m_LastCountupTimeM > 0.1f ){
						m_LastCountupTimeM = m_PressingTimeM;
						AddTradeNum( -1 );
					}
				// グループ３
				} else {
					if( m_PressingTimeM - m_LastCountupTimeM > 0.05f ) {
						m_LastCountupTimeM = m_PressingTimeM;
						AddTradeNum( -1 );
                    }
				}
			}
            // The hold stops by itself once the count is back at 1.
            m_PressingFlagM = (m_CurrentItemTradeNum > 1);
        }
    }
}
