/*
 * Shows the dialog for composing a target building from required material buildings, items and
 * money, and reports the player's choice through a callback. Open stores the target and callback,
 * hides the dialog, and loads building master data for the material building ids in a coroutine.
 * When the load finishes it fills the common info, the item slots and the material building slots,
 * then runs the compose check. SetupMaterialBuildings must run before SetupComposeEnable because
 * it fills m_MaterialCandidateList. SetupComposeEnable picks concrete owned buildings or stock
 * entries for each slot, checks item and money costs, and shows exactly one of the enabled or
 * disabled buttons. Cancel closes with null, and a confirmed OK closes with the target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_BuildingCompose : MonoBehaviour
{
	/// <summary>
	///  Delegaters
	/// </summary>
	private Action<Building> m_CallbackDelegater;

    /// <summary>
	/// The UI object.
	/// </summary>
	[SerializeField]
	private GameObject m_Dialog;

    /// <summary>
    /// Indexes into m_CommonLabels, and MAX gives the array length.
    /// </summary>
    private enum eCommonLabel
    {
        BUILDING_NAME = 0,
        BUILDING_DESCRIPT,
        AMOUNT_HEADER_MONEY,
        AMOUNT_MONEY,
        COMPOSE_MONEY,
        MAX,
    }

    #region ResponsePanel Information.
    UIPanel m_Panel = null;
    public UIPanel Panel { get { return m_Panel; } set { m_Panel = value; } }
    #endregion ResponsePanel Information.

    /// <summary>
    /// 定数.
    /// </summary>
    private const int MAX_MATERIAL_BUILDING = 10;
    /// <summary>
    /// Used only to centre the material building row; the number of slots is bounded by
    /// MAX_MATERIAL_BUILDING.
    /// </summary>
    private const int MAX_MATERIAL_BUILDING_DISP = 5;
    private const int MAX_MATERIAL_ITEM = 5;

    /// <summary>
    /// データとして保持.
    /// </summary>
    private UILabel[] m_CommonLabels;

    /// <summary>
    /// 素材アイテム.
    /// </summary>
    private GameObject[]    m_MatItemObjs = new GameObject[MAX_MATERIAL_ITEM];
    private UITexture[]     m_MatItemTextures = new UITexture[MAX_MATERIAL_ITEM];
    private UILabel[]       m_MatItemNumLabels = new UILabel[MAX_MATERIAL_ITEM];
    private UILabel[]       m_ItemPossessionLabels = new UILabel[MAX_MATERIAL_ITEM];
    private UILabel[]       m_ItemPossessionValueLabels = new UILabel[MAX_MATERIAL_ITEM];
    
    /// <summary>
    /// 素材施設.
    /// </summary>
    private GameObject[]    m_MatBuildObjs = new GameObject[MAX_MATERIAL_BUILDING];
    private UITexture[]     m_MatBuildTextures = new UITexture[MAX_MATERIAL_BUILDING];
    private UILabel[]       m_MatBuildLevelLabel = new UILabel[MAX_MATERIAL_BUILDING];

    private UITexture m_BuildingTexture = null;
    private UIScrollView m_MatBuildScrollView = null;
    
    /// <summary>
    /// Passed back through the callback when the player confirms.
    /// </summary>
    private Building m_Target = null;

    /// <summary>
    /// 強化情報.
    /// </summary>
    TownMasterModel.UnionInfo m_UnionInfo = null;

    private UIButton m_ComposeButton = null;
    private UIButton m_DisableButton = null;

    /// <summary>
    /// パラメータ見積ももり情報.
    /// </summary>
    UI_BuildingConfirmParam m_BuildingParam = null;
    /// <summary>
    /// 素材となりうる候補ID.
    /// </summary>
    private List<int> m_MaterialCandidateList = new List<int>();
    /// <summary>
    /// 素材として選ばれるid.
    /// </summary>
    private List<int> m_MaterialUbidList = new List<int>();
    /// <summary>
    /// Holds one entry per building id, with num counting how many stock units of that id are
    /// consumed.
    /// </summary>
    private List<TownModel.MaterialInfo> m_MaterialKeepList = new List<TownModel.MaterialInfo>();


    public void Awake()
    {
		// Every widget is cached through a fixed hierarchy path, so a renamed child makes
		// FindChild return null and the chained GetComponent call throws.
		Transform dialog = transform.FindChild("Dialog");
        
        //image.
        m_CommonLabels = new UILabel[(int)eCommonLabel.MAX];
        m_CommonLabels[(int)eCommonLabel.BUILDING_NAME] = dialog.FindChild("1_1_Title/Label Title").GetComponent<UILabel>();
        m_CommonLabels[(int)eCommonLabel.BUILDING_DESCRIPT] = dialog.FindChild("1_2_Info/Info/Comment/Label").GetComponent<UILabel>();
        m_CommonLabels[(int)eCommonLabel.AMOUNT_HEADER_MONEY] = dialog.FindChild("2_2_Resource/Resources/1_Gold/ProcesseLabel").GetComponent<UILabel>();
        m_CommonLabels[(int)eCommonLabel.AMOUNT_MONEY] = dialog.FindChild("2_2_Resource/Resources/1_Gold/ProcesseValueLabel").GetComponent<UILabel>();
        m_CommonLabels[(int)eCommonLabel.COMPOSE_MONEY] = dialog.FindChild("2_2_Resource/Resources/1_Gold/Label").GetComponent<UILabel>();
        m_BuildingTexture = dialog.FindChild("1_2_Info/Info/Building/Texture").GetComponent<UITexture>();
        
        m_BuildingParam = dialog.FindChild("1_3_Param").GetComponent<UI_BuildingConfirmParam>();

        //各部品の取得.
        for (int i = 0; i < MAX_MATERIAL_ITEM; ++i)
        {
            // Slot objects are numbered from 1, so index 0 maps to "1_Item".
            m_MatItemObjs[i] = dialog.FindChild("2_1_Item/Items/" + (i + 1).ToString() + "_Item").gameObject;
            m_MatItemTextures[i] = m_MatItemObjs[i].transform.FindChild("Texture").GetComponent<UITexture>();
            m_MatItemNumLabels[i] = m_MatItemObjs[i].transform.FindChild("NumLabel").GetComponent<UILabel>();
            m_ItemPossessionLabels[i] = m_MatItemObjs[i].transform.FindChild("PossessionLabel").GetComponent<UILabel>();
            m_ItemPossessionValueLabels[i] = m_MatItemObjs[i].transform.FindChild("PossessionValueLabel").GetComponent<UILabel>();
        }
        for (int i = 0; i < MAX_MATERIAL_BUILDING; ++i)
        {
            m_MatBuildObjs[i] = dialog.FindChild("2_3_Buildings/Buildings/" + (i + 1).ToString() + "_Building").gameObject;
            m_MatBuildTextures[i] = m_MatBuildObjs[i].transform.FindChild("Building/Texture").GetComponent<UITexture>();
            m_MatBuildLevelLabel[i] = m_MatBuildObjs[i].transform.FindChild("Building/LevelLabel").GetComponent<UILabel>();
        }
        // The scroll view's position is reset each time SetupMaterialBuildings runs.
        m_MatBuildScrollView = dialog.FindChild("2_3_Buildings/Buildings/").gameObject.GetComponent<UIScrollView>();

        m_ComposeButton = dialog.FindChild("3_Button/BuildButton_Enable").GetComponent<UIButton>();
        m_DisableButton = dialog.FindChild("3_Button/BuildButton_Disable").GetComponent<UIButton>();
    }

    public void OnDestroy()
    {
        UnloadTextures();
    }
    /// <summary>
    /// Textures are also released here because Close deactivates this object. Util.GCCollect is
    /// then called afterwards.
    /// </summary>
    public void OnDisable()
    {
        UnloadTextures();

        Util.GCCollect();
    }

    /// <summary>
    /// テクスチャ開放.
    /// </summary>
    public void UnloadTextures()
    {
        // Nothing is released when the ResourceManager singleton is not valid.
        if ( Singleton<ResourceManager>.IsValid() )
        {
            if (m_BuildingTexture != null)
            {
                // The widget's texture reference is cleared before the manager is asked to unload
                // the asset tied to that widget.
                m_BuildingTexture.mainTexture = null;
                Singleton<ResourceManager>.I.Unload(m_BuildingTexture);
            }
            for (int i = 0; i < MAX_MATERIAL_ITEM; ++i)
            {
                m_MatItemTextures[i].mainTexture = null;
                Singleton<ResourceManager>.I.Unload(m_MatItemTextures[i]);
            }
            for (int i = 0; i < MAX_MATERIAL_BUILDING; ++i)
            {
                m_MatBuildTextures[i].mainTexture = null;
                Singleton<ResourceManager>.I.Unload(m_MatBuildTextures[i]);
            }
            // Releases loads requested with this component as owner, which covers the item and
            // material building images.
            Singleton<ResourceManager>.I.Unload(this);
        }
    }

    /// <summary>
    /// 素材として選ばれた施設のユーザーIDリスト.
    /// </summary>
    public List<int> GetMaterialBuildingUidList()
    {
        // Returns the live list, which SetupComposeEnable clears and refills, so callers see later
        // changes.
        return m_MaterialUbidList;
    }

    /// <summary>
    /// 素材として選ばれたストック施設のIDリスト.
    /// </summary>
    public List<int> GetMaterialKeepBuildingList()
    {
        // Collapses the keep entries to distinct building ids. The per-id counts are not included
        // in the result.
        var idList = new List<int>();
        foreach (var keep in m_MaterialKeepList)
        {
            if (!idList.Contains(keep.bId))
            {
                idList.Add(keep.bId);
            }
        }
        return idList;
    }


    /// <summary>
    /// 開いた.
    /// </summary>
    public void Open(Building target, Action<Building> onComplete)
    {
        // UIを表示.
        this.gameObject.SetActive(true);
        // The dialog stays hidden until master data is loaded, so no stale content from a previous
        // open shows.
        m_Dialog.SetActive(false);

        // データを設定.
        m_CallbackDelegater = onComplete;
        m_Target = target;

        // Read by all the setup methods that follow.
        m_UnionInfo = target.UnionInfo;

        // テーブル取得.
        StartCoroutine(TownManager.LoadBuildingMaster(m_UnionInfo.GetMaterialBuildingIds(), Singleton<TownManager>.I, () =>
        {
            m_Dialog.SetActive(true);
            // 値を設定.
            this.SetupCommonInformations();
            this.SetupMaterialItems();
            // Rebuilds the candidate list, one id per required unit, in slot order.
            this.SetupMaterialBuildings();
            // Must come last, because it reads the candidate list and tints the slot frames built
            // above.
            this.SetupComposeEnable();
        }));
    }

    /// <summary>
    /// 合成可能かどうかを判定しボタンを切り替える.
    /// </summary>
    private void SetupComposeEnable()
    {

        bool isComposeEnable = true;
        // Both selection lists are rebuilt from scratch on each call, so repeated calls never
        // accumulate entries.
        m_MaterialUbidList.Clear();
        m_MaterialKeepList.Clear();

        int buildMaterialNum = 0;
        // Keyed by the index into keepList, it counts how many units of that stock entry this pass
        // has already claimed.
        var keepNumList = new Dictionary<int, int>();
        // Each candidate is one required unit. Owned buildings are searched first, and stock is
        // searched only if no owned building fits.
        for (int i = 0; i < m_MaterialCandidateList.Count; ++i)
        {
            bool valid = false;

            //ユーザー施設から検索.
            List<TownModel.BuiltBuildingInfo> bdList = GlobalDataManager.I.m_Player.town.userCityBuildingArr;
            for (int idx = 0; idx < bdList.Count; ++idx)
            {
                if (bdList[idx].bId != m_MaterialCandidateList[i]) continue;
                // A building already assigned to an earlier slot is skipped, so two slots of the
                // same id need two distinct buildings.
                if (m_MaterialUbidList.Contains(bdList[idx].ubId)) continue;
                // Buildings that IsBuilt rejects for their status and the room limit cannot be
                // used as material.
                if ( BuiltBuildingModel.IsBuilt((BuiltBuildingModel.Status)bdList[idx].status, GlobalDataManager.I.m_Player.town.roomMaxNo) == false) continue;

                BuildingModel.Param bdMaster = null;
                GlobalDataManager.I.buildingMaster.TryGetValue(bdList[idx].bId, out bdMaster);
                // Only buildings at the final level from the master qualify. For example, if the
                // last level is 5, a level 4 building is skipped.
                if (null != bdMaster && bdList[idx].bLevel == bdMaster.GetLastBuildingInfo().bLevel)
                {
                    valid = true;
                    m_MaterialUbidList.Add(bdList[idx].ubId);
                    ++buildMaterialNum;
                    break;
                }
            }
            //ストックから検索.
            if (valid == false)
            {
                List<TownModel.KeepInfo> keepList = TownManager.I.Data.keepList;
                for (int idx = 0; idx < keepList.Count; ++idx)
                {
                    if (keepList[idx].bId != m_MaterialCandidateList[i]) continue;
                    // A stock entry is exhausted once its claimed count reaches its num. For
                    // example, with num 2 and two slots already claimed, a third slot looks
                    // further.
                    if ( keepNumList.ContainsKey(idx) && keepNumList[idx] >= keepList[idx].num ) continue;


                    BuildingModel.Param bdMaster = null;
                    GlobalDataManager.I.buildingMaster.TryGetValue(keepList[idx].bId, out bdMaster);
                    if (null != bdMaster && keepList[idx].bLevel == bdMaster.GetLastBuildingInfo().bLevel)
                    {
                        valid = true;
                        // An existing keep entry for this building id has its count raised.
                        // Otherwise a new entry starts at 1.
                        var keeparam = m_MaterialKeepList.Find(o => o.bId == m_MaterialCandidateList[i]);
                        if(keeparam != null)
                        {
                            keeparam.num++;
                            keepNumList[idx]++;
                        }
                        else
                        {
                            keeparam = new TownModel.MaterialInfo();
                            keeparam.bId = m_MaterialCandidateList[i];
                            keeparam.num = 1;
                            m_MaterialKeepList.Add(keeparam);
                            keepNumList.Add(idx, 1);
                        }
                        ++buildMaterialNum;
                        break;
                    }
                }
            }

            // The frame is the texture's parent sprite: grey marks an unmet slot and white marks a
            // met one. Index i matches slot n because candidates were added in slot order.
            UISprite frame = m_MatBuildTextures[i].gameObject.transform.parent.GetComponent<UISprite>();
            if (null != frame)
            {
                if ( false == valid )
                {
                    frame.color = Color.gray;
                }
                else
                {
                    frame.color = Color.white;
                }
            }

        }

        // Every candidate must be satisfied. For example, 3 candidates with 2 found gives false,
        // and an empty candidate list passes.
        isComposeEnable = (m_MaterialCandidateList.Count <= buildMaterialNum);

        // 素材アイテムコストを表示.
        for (int i = 0; i < m_UnionInfo.item.Count; ++i)
        {
            var isValid = true;
            // A missing stock entry counts as owning none.
            var itemInfo = GlobalDataManager.I.m_Player.stockItems.Find( o => o.iId == m_UnionInfo.item[i].id );

            // Fails when the required num exceeds the owned num. Owning exactly the required
            // amount is enough.
            if ( null == itemInfo || m_UnionInfo.item[i].num > itemInfo.num )
            {
                isComposeEnable = isValid = false;
            }
            // Labels are drawn for each required item, whether or not the requirement is met.
            SetupMaterialItemLabels(i, itemInfo, isValid);
        }
        // お金が足りているかどうか
        if (m_UnionInfo.money > GlobalDataManager.I.m_Player.status.money)
        {
            // Money equal to the cost is enough; only a shortfall disables composing.
            isComposeEnable = false;
        }
        // ボタンのEnable/Disableを切り替え
        m_ComposeButton.gameObject.SetActive(isComposeEnable);
        // Exactly one of the two buttons is visible, and the disabled one leads to
        // OnButtonWarning.
        m_DisableButton.gameObject.SetActive(!isComposeEnable);
    }

    /// <summary>
    /// 共通情報を設定.
    /// </summary>
    private void SetupCommonInformations()
    {
        BuildingModel.Param bd;
        GlobalDataManager.I.buildingMaster.TryGetValue(m_UnionInfo.bId, out bd);
        if (null == bd)
        {
            // If the target id is missing from the master, the image and the parameter panel are
            // not set up either.
            return;
        }

        if (null != m_CommonLabels[(int)eCommonLabel.BUILDING_NAME])
        {
            m_CommonLabels[(int)eCommonLabel.BUILDING_NAME].text = bd.name;
        }
        if (null != m_CommonLabels[(int)eCommonLabel.BUILDING_DESCRIPT])
        {
            m_CommonLabels[(int)eCommonLabel.BUILDING_DESCRIPT].text = bd.description;
        } 
        if (null != m_CommonLabels[(int)eCommonLabel.COMPOSE_MONEY])
        {
            // The N0 format groups thousands with no decimals, for example 12345 becomes "12,345"
            // under an English culture.
            m_CommonLabels[(int)eCommonLabel.COMPOSE_MONEY].text = string.Format("{0:N0}", m_UnionInfo.money);
        }
        // When the cost is affordable, the label gets a fixed brown color and any TweenColor on it
        // is turned off. Otherwise the existing tween is turned on.
        var tween = m_CommonLabels[(int)eCommonLabel.COMPOSE_MONEY].GetComponent<TweenColor>();
        if (GlobalDataManager.I.m_Player.status.money >= m_UnionInfo.money)
        {
            m_CommonLabels[(int)eCommonLabel.COMPOSE_MONEY].color = new Color(0.29f, 0.21f, 0.0f);
            if (null != tween)
            {
                tween.enabled = false;
            }
        }
        else
        {
            if (null != tween)
            {
                tween.enabled = true;
            }
        }

        if (null != m_CommonLabels[(int)eCommonLabel.AMOUNT_HEADER_MONEY])
        {
            m_CommonLabels[(int)eCommonLabel.AMOUNT_HEADER_MONEY].text = MessageManager.I.GetMessage(Message.Common_msg.CMN_POCESSION);
        }
        
        if (null != m_CommonLabels[(int)eCommonLabel.AMOUNT_MONEY])
        {
            m_CommonLabels[(int)eCommonLabel.AMOUNT_MONEY].text = string.Format("{0:N0}", GlobalDataManager.I.m_Player.status.money);
        }

        //image.
        var info = bd.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);
        if (info == null) return;
        string imgPath = info.GetImagePath(0);
        // The request is owned by m_BuildingTexture, which UnloadTextures unloads by that widget.
        // A missing asset hides the texture.
        Singleton<ResourceManager>.I.LoadAsyncRequest(imgPath, m_BuildingTexture, (asset) =>
        {
            if (null == asset)
            {
                m_BuildingTexture.gameObject.SetActive(false);
                return;
            }
            m_BuildingTexture.mainTexture = (Texture2D)asset.asset;
        }, true, false, true );

        // Setup takes the panel's current y by ref as its starting line. LabelReposition then runs
        // after the content is set.
        float posY = m_BuildingParam.transform.localPosition.y;
        m_BuildingParam.Setup(ref posY, bd, info);
        m_BuildingParam.LabelReposition();

    }

    private void SetupMaterialItems()
    {
        //一応全部消す.
        for (int i = 0; i < MAX_MATERIAL_ITEM; ++i)
        {
            // All five slots are hidden first, so slots left over from a previous open do not
            // remain.
            m_MatItemObjs[i].SetActive(false);
        }
        
        

        // Assumes at most MAX_MATERIAL_ITEM (5) required items, since slot arrays have that
        // length.
        for (int i = 0; i < m_UnionInfo.item.Count; ++i)
        {
            m_MatItemObjs[i].SetActive(true);
            // Slots are spaced 120 units apart from -120 times half the count. For example, 3
            // items sit at x = -180, -60, 60.
            m_MatItemObjs[i].transform.localPosition = new Vector3(120f * (i - (m_UnionInfo.item.Count / 2.0f)), 0.0f, 0.0f);

            string imgPath = ItemModel.GetImagePath(m_UnionInfo.item[i].id);



            // Copies the loop variable so each async callback writes to its own slot rather than
            // the final value of i.
            int index = i;
            // Owned by this component, so Unload(this) in UnloadTextures releases it.
            Singleton<ResourceManager>.I.LoadAsyncRequest(imgPath, this, (asset) =>
            {
                if (null == asset)
                {
                    m_MatItemObjs[index].SetActive(false);
                    return;
                }
                m_MatItemTextures[index].mainTexture = (Texture2D)asset.asset;
            }, true, false, true);
        }
    }

    private void SetupMaterialBuildings()
    {

        //一旦消す
        for (int i = 0; i < MAX_MATERIAL_BUILDING; ++i)
        {
            // All ten slots are hidden before being refilled.
            m_MatBuildObjs[i].SetActive(false);
        }

        //候補リストをクリア.
        m_MaterialCandidateList.Clear();


        // The total of required units is used only to centre the row.
        int buildTotal = 0;
        for (int l = 0; l < m_UnionInfo.build.Count; l++)
        {
            buildTotal += m_UnionInfo.build[l].num;
        }

        //指定の位置に戻す.
        float posX;
        if( null != m_MatBuildScrollView)
        {
            posX = m_MatBuildScrollView.transform.localPosition.x;
            // Moving by minus the current x returns the scroll view to x = 0. DisableSpring stops
            // it springing elsewhere.
            m_MatBuildScrollView.MoveRelative(new Vector3(-posX, 0.0f, 0.0f));
            m_MatBuildScrollView.DisableSpring();
        }


        // A running slot index across all build entries, one slot per unit, so the total units
        // must not exceed MAX_MATERIAL_BUILDING.
        int n = 0;
        for (int l = 0; l < m_UnionInfo.build.Count; l++)
        {
            BuildingModel.Param bd = null;
            GlobalDataManager.I.buildingMaster.TryGetValue(m_UnionInfo.build[l].id, out bd);
            if (null == bd)
            {
                // Entries without master data get no slot and no candidate, so they are not
                // counted by the compose check.
                continue;
            }
            BuildingModel.BuildingInfo info = bd.GetLastBuildingInfo();
            if (null == info)
            {
                continue;
            }

            for (int i = 0; i < m_UnionInfo.build[l].num; ++i)
            {
                // Centring uses the real count up to 5, and 5 beyond that. For example, 3 units
                // give x = -117.6, 0, 117.6, while with 8 units the row starts at -235.2 and runs
                // right into the scroll area.
                int total = (buildTotal <= 5) ? buildTotal : MAX_MATERIAL_BUILDING_DISP;

                m_MatBuildObjs[n].SetActive(true);
                m_MatBuildObjs[n].transform.localPosition = new Vector3(117.6f * (n - (total / 2.0f)) + 58.8f, 0.0f, 0.0f);

                string imgPath = info.GetImagePath(0);

                int index = n;
                // The image stays hidden until its load succeeds.
                m_MatBuildTextures[index].gameObject.SetActive(false);
                Singleton<ResourceManager>.I.LoadAsyncRequest(imgPath, this, (asset) =>
                {
                    if (null == asset)
                    {
                        m_MatBuildObjs[index].SetActive(false);
                        return;
                    }
                    m_MatBuildTextures[index].mainTexture = (Texture2D)asset.asset;
                    m_MatBuildTextures[index].gameObject.SetActive(true);
                    UISprite parent = m_MatBuildTextures[index].gameObject.transform.parent.GetComponent<UISprite>();
                    if (null != parent)
                    {
                        // Copies the frame's current tint, so the grey or white set by
                        // SetupComposeEnable carries onto the image when the load completes after
                        // it.
                        m_MatBuildTextures[index].color = parent.color;
                    }


                }, true, false, true);
                // Shows the final level, since a material must be at that level.
                m_MatBuildLevelLabel[index].text = MessageManager.I.GetMessage(Message.Common_msg.CMN_LV) + info.bLevel.ToString();
                // Appended in slot order, so candidate index n matches slot n in
                // SetupComposeEnable.
                m_MaterialCandidateList.Add(m_UnionInfo.build[l].id);

                ++n;
            }
        }
    }


    /// <summary>
    /// Closes the dialog.
    /// </summary>
    /// <param name="building">The building to compose, or <c>null</c> if cancelled.</param>
    private void Close(Building building)
    {
        // UIを非表示.
		this.gameObject.SetActive(false);

        // コールバック通知.
        m_CallbackDelegater.Invoke(building);
    }

	/// <summary>
	/// Raises the button cancel event.
	/// </summary>
	private void OnButtonCancel()
    {
        // 閉じる.
        this.Close(null);
    }

	/// <summary>
	/// Raises the button OK event.
	/// </summary>
	private void OnButtonOK()
    {
        //合成前に確認ダイアログ.
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
            MessageManager.I.GetMessage(Message.Common_msg.BUILDING_COMPOSE_CONFIRM),
            (sel) =>
            {
                // Only Yes closes with the target. Any other answer leaves the dialog open.
                if (sel == Dialog.Result.Yes)
                {
                    // 閉じる.
                    this.Close(m_Target);
                }
            }, false);
        return;
    
    }

    /// <summary> 
    /// 素材不足によりボタンが有効でない場合のメッセージ.
    /// </summary>
    private void OnButtonWarning()
    {
        // Reached from the disabled button to tell the player why composing is unavailable.
        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, 
            MessageManager.I.GetMessage(Message.Common_msg.BUILDING_COMPOSE_NO_ITEMS), null, false);
    }

    /// <summary>
    /// 素材アイテムの情報を設定する
    /// </summary>
    /// <param name="index"></param>
    /// <param name="iteminfo"></param>
    /// <param name="isValid"></param>
    private void SetupMaterialItemLabels(int index, ItemModel.Param itemInfo, bool isValid)
    {
        // Shows the required count, for example "x3".
        m_MatItemNumLabels[index].text = "x" + m_UnionInfo.item[index].num.ToString();
        m_ItemPossessionLabels[index].text = MessageManager.I.GetMessage(Message.Common_msg.CMN_POCESSION);
        // Uses #,0 grouping, and shows "0" when the player has no stock entry for the item.
        m_ItemPossessionValueLabels[index].text = itemInfo != null ? string.Format("{0:#,0}", itemInfo.num) : 0.ToString();

        var tween1 = m_ItemPossessionLabels[index].gameObject.GetComponent<TweenColor>();
        var tween2 = m_ItemPossessionValueLabels[index].gameObject.GetComponent<TweenColor>();
        // The same brown as the affordable money label.
        var baseColor = new Color(0.2901961f, 0.21568628f, 0f, 1f);
        if (isValid)
        {
            // A met requirement removes any tweens, restores the base color on both labels and
            // shows the icon at full color.
            if (tween1 != null) GameObject.Destroy(tween1);
            m_ItemPossessionValueLabels[index].color = baseColor;
            if (tween2 != null) GameObject.Destroy(tween2);
            m_ItemPossessionLabels[index].color = baseColor;
            m_MatItemTextures[index].color = Color.white;
        }
        else
        {
            if (tween1 == null)
            {
                // An unmet requirement gets TweenColor ping-ponging between brown and red over one
                // second, and the icon is greyed.
                tween1 = m_ItemPossessionValueLabels[index].gameObject.AddComponent<TweenColor>();
            }
            tween1.from = baseColor;
            tween1.to = Color.red;
            tween1.style = UITweener.Style.PingPong;
            tween1.duration = 1f;

            if (tween2 == null)
            {
                tween2 = m_ItemPossessionLabels[index].gameObject.AddComponent<TweenColor>();
            }
            tween2.from = baseColor;
            tween2.to = Color.red;
            tween2.style = UITweener.Style.PingPong;
            tween2.duration = 1f;

            m_MatItemTextures[index].color = Color.gray;
        }
    }
}
