/*
 * Drives the shop's build tab: it fetches the buildings on sale, shows a category menu, then a
 * list of buildings for the chosen category, and finally starts placing the picked building in the
 * town. Open asks TownManager for the shop list, loads master data for those ids, keeps the ones
 * found in buildingMaster and opens the category menu; choosing a category builds a
 * ShopBuildingList whose clicks come to OnClickBuildingItem. Storage items are placed straight
 * from the player's keep list, while other items first go through the building confirm dialog. The
 * field step records which stage is showing, so that UpdateDisplay, OnShopListClose and Close act
 * on the right one, and Close reports to the owner's callback once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopMenuBuild : MonoBehaviour, ShopMenuInterface {
    [SerializeField] private GameObject m_CategoryMenuPrefab = null;
    [SerializeField] private GameObject m_CategoryRoot = null;
    /// <summary>
    /// Created once in Initialize and kept for reuse; it is only opened and closed after that.
    /// </summary>
    private UI_ShopCategory caetgoryMenu;

    private ShopBuildingList shopBuildingList = null;

    private System.Action<bool> callbackComplete;

    private enum Step
    {
        None,
        Category,
        Item,
        Construct,  // 配置を始めたので閉じる

        Cancel,     // カテゴリから閉じる場合
        Max,
    }
    private Step step = Step.None;

    private ShopMenu.Category buildingCategory;

    /// <summary>
    /// Set to a new list by Open and to null by Destroy; async callbacks check for null so that
    /// they stop filling the list once the menu has been torn down.
    /// </summary>
    private List<BuildingModel.Param> shopBuildingParamList;

    /// <summary>
    /// Set by the owner; lets this menu hide or show the shop frame around it while a building is
    /// being placed.
    /// </summary>
    private System.Action<bool> m_RequestFrameActiveChange;
    private void RequestFrameActiveChange(bool isActive)
    {
        if (m_RequestFrameActiveChange != null)
            m_RequestFrameActiveChange(isActive);
    }

    public void Initialize(System.Action<bool> requestFrameActiveChange)
    {
        m_RequestFrameActiveChange = requestFrameActiveChange;
        // カテゴリメニュー準備
        if (caetgoryMenu == null)
        {
            var obj = Instantiate(m_CategoryMenuPrefab) as GameObject;
            caetgoryMenu = obj.GetComponent<UI_ShopCategory>();
            // Passing false keeps the prefab's local layout under the root, not its world
            // position.
            caetgoryMenu.transform.SetParent(m_CategoryRoot.transform, false);
        }
    }

    public void Open(System.Action<bool> onComplete)
    {
        // Clears any list or category menu left over from an earlier open and resets step to None.
        Destroy();
        callbackComplete = onComplete;
        gameObject.SetActive(true);
        shopBuildingParamList = new List<BuildingModel.Param>();

        // 商品一覧
        Singleton<TownManager>.I.RequestShopList(delegate(TownShopModel.Param ret) {
            // マスタ情報取得
            Singleton<TownManager>.I.LoadBuildingMasterAsync(ret.bIds,
                () =>
                {
                    // Ids that are missing from buildingMaster after loading are skipped, so the
                    // category menu only shows buildings that have master data.
                    foreach (int buildingId in ret.bIds)
                    {
                        // 存在チェック
                        if (!Singleton<GlobalDataManager>.I.buildingMaster.ContainsKey(buildingId))
                            continue;

                        // 取得
                        var buildingParam = Singleton<GlobalDataManager>.I.buildingMaster[buildingId];
                        if (shopBuildingParamList != null)
                        {
                            shopBuildingParamList.Add(buildingParam);
                        }
                    }

                    SetupCategoryMenu();
                });
        });
    }


    public void Close(bool decision = false)
    {
        Destroy();
        if (callbackComplete != null)
        {
            // コールバック
            callbackComplete(decision);
        }
        callbackComplete = null;
    }

    private bool m_IsOpenDialog = false;

    public void UpdateDisplay()
    {
        // Skips rebuilding while the confirm dialog is open, so the list the dialog returns to
        // stays in place.
        if (m_IsOpenDialog)
        {
            return;
        }
        // Rebuilds only the menu for the current stage; in None, Construct or Cancel nothing is
        // redrawn.
        switch (step)
        {
            case Step.Category:
                CleanupCategoryMenu();
                SetupCategoryMenu();
                break;
            case Step.Item:
                CleanupBuildingMenu();
                SetupBuildingMenu(buildingCategory);
                break;
        }
    }

    public void Destroy()
    {
        CleanupBuildingMenu();
        CleanupCategoryMenu();

        gameObject.SetActive(false);
        step = Step.None;
        shopBuildingParamList = null;
    }

    /// <summary>
    /// Only House, Training, Decoration and Storage are offered; picking one calls
    /// SetupBuildingMenu.
    /// </summary>
    private void SetupCategoryMenu()
    {
        // メニュー表示
        ShopMenu.Category[] categoryList = new ShopMenu.Category[]{
              ShopMenu.Category.House
            , ShopMenu.Category.Training
            , ShopMenu.Category.Decoration
            , ShopMenu.Category.Storage
        };

        // メニュー表示
        caetgoryMenu.Open(shopBuildingParamList, this.SetupBuildingMenu, categoryList, true);
        step = Step.Category ;
    }

    private void CleanupCategoryMenu()
    {
        if (caetgoryMenu != null)
        {
            caetgoryMenu.Close();
        }
    }

    private void SetupBuildingMenu(ShopMenu.Category category)
    {
        CleanupCategoryMenu();

        buildingCategory = category;
        // Storage entries come from the player's keep list, not the shop list, so their master
        // data is loaded first and the list is built in the callback.
        if (category == ShopMenu.Category.Storage)
        {
            // 倉庫は建築済みのAssetBundleを使用するので、別処理
            Singleton<TownManager>.I.LoadBuildingMasterAsync(Singleton<GlobalDataManager>.I.m_Player.town.keepList.Select(o => o.bId).ToList(), () =>
            {
                SetupShopBuildingList(category);
            });
        }
        else
        {
            SetupShopBuildingList(category);
        }
        // Set straight away, even though for Storage the list appears only after the async load.
        step = Step.Item;
    }

    private void SetupShopBuildingList(ShopMenu.Category category)
    {
        // A new list is instantiated from the prefab each time and reset to identity under the
        // category root.
        shopBuildingList = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/Town/UI_ShopList"))).GetComponent<ShopBuildingList>();
        shopBuildingList.transform.SetParent(m_CategoryRoot.transform, false);

        shopBuildingList.transform.localPosition = Vector3.zero;
        shopBuildingList.transform.localRotation = Quaternion.identity;
        shopBuildingList.transform.localScale = Vector3.one;

        shopBuildingList.CreateShopBuildingList(this.gameObject, category, shopBuildingParamList, this.OnClickBuildingItem);
        shopBuildingList.Open();

        // Applied after Open so that the freshly created items receive the tutorial state.
        shopBuildingList.SetTutorial(IsTutorialEnable);
    }


    private void CleanupBuildingMenu()
    {
        // Makes cleanup safe to call repeatedly, since Destroy, UpdateDisplay and the back path
        // all call it.
        if (null == shopBuildingList)
        {
            return;
        }
        
        shopBuildingList.Close();
        shopBuildingList.DestroyShopBuildingList();
        Destroy(shopBuildingList.gameObject);
        shopBuildingList = null;
    }

    public void OnShopListClose()
    {
        // Backing out of the category stage closes the whole tab with false; backing out of the
        // item stage returns to the categories.
        switch (step)
        {
            case Step.Category:
                step = Step.Cancel;
                Close();
                break;
            case Step.Item:
                CleanupBuildingMenu();
                SetupCategoryMenu();
                break;
        }
    }

    //===================================================================================
    private void OnClickCategoryItem( ShopMenu.Category category )
    {
        CleanupCategoryMenu();
        SetupBuildingMenu(category);
    }

    //===================================================================================
    private void OnClickBuildingItem( GameObject obj)
    {
        // リストを閉じてタブ込みで非表示
        shopBuildingList.Close();
        // Hides the list and the whole shop frame so that the player can see the town while
        // placing.
        RequestFrameActiveChange(false);

        var item = obj.transform.GetComponent<ShopBuildingListItem>();

        if (item.Category == ShopMenu.Category.Storage)
        {
            var buildingParam = Singleton<GlobalDataManager>.I.buildingMaster[item.BuiltBuilding.bId];
            Vector3 build_pos = Vector3.zero;
            // Finds the placement point by casting a ray from the screen centre against the Stage
            // layer; if nothing is hit, the tab closes with false.
            if (!Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(new Vector2((float)(Screen.width / 2), (float)(Screen.height / 2)), ref build_pos, 1 << LayerMask.NameToLayer("Stage")))
            {
                Close();
                return;
            }
            // A stored building keeps the level it was built at; level 1 is used only when no
            // built info is attached.
            int level = 1;
            if (item.BuiltBuilding != null)
                level = item.BuiltBuilding.bLevel;
            StartCoroutine(Singleton<TownManager>.I.Build(level, buildingParam, 0, 0, 0, delegate(Building building) {
                // Reuses the stored building's saved info and marks it Built, so it is moved into
                // place rather than constructed again.
                building.Info = item.BuiltBuilding;
                building.Info.status = (int)BuiltBuildingModel.Status.Built;
                building.isStartup = true;

                building.SetPosition(build_pos);
                building.OnMoving(Building.MoveMode.StorageMove);

                Singleton<TownManager>.I.SelectBuilding(building);
                Singleton<TownManager>.I.BuildingMenu.gameObject.SetActive(false);
                step = Step.Construct;

                Close(true);
            }));
        }
        else
        {
            // アイテムの名前を使ってユニークなキーを使って建造物を初めて作ったか判定
            string saveKey = UI_BuildingConfirm.GetBuildingItemSaveName(item.BuildingId);
            // Writes the same save key that the list items read to decide on the "new" mark, so
            // the mark clears after the first click.
            if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(saveKey))
            {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTownBuilding(saveKey);
            }
            // Set while the confirm dialog is open, so UpdateDisplay does not rebuild the list
            // underneath it.
            m_IsOpenDialog = true;
            Singleton<TownManager>.I.BuildingConfirmMenu.Open(item.BuildingId, 1, false, delegate(bool result)
            {
                m_IsOpenDialog = false;
                if (result)
                {
                    // Uses the id held by the confirm menu instead of the clicked item.
                    var buildingParam = Singleton<GlobalDataManager>.I.buildingMaster[Singleton<TownManager>.I.BuildingConfirmMenu.BuildingId];
                    Vector3 build_pos = Vector3.zero;
                    if (!Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(new Vector2((float)(Screen.width / 2), (float)(Screen.height / 2)), ref build_pos, 1 << LayerMask.NameToLayer("Stage")))
                    {
                        Close();
                        return;
                    }
                    // Level 1 cost data; a crystal cost above 0 selects the crystal construction
                    // move mode.
                    var info = buildingParam.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);
                    StartCoroutine(Singleton<TownManager>.I.Build(1, buildingParam, 0, 0, 0, delegate(Building building) {
                        building.SetPosition(build_pos);
                        building.isStartup = true;

                        Singleton<TownManager>.I.SetConstructBuilding(building);
						if (0 < info.crystal) {
							building.OnMoving(Building.MoveMode.ConstructCrystalMove);
						}
						else {
                        	building.OnMoving(Building.MoveMode.ConstructMove);
						}

                        Singleton<TownManager>.I.SelectBuilding(building);
                        Singleton<TownManager>.I.BuildingMenu.gameObject.SetActive(false);
                        step = Step.Construct;

                        Close(true);
                    }));
                }
                else
                {
                    // 建築リストを再表示して終了
                    RequestFrameActiveChange(true);
                    shopBuildingList.Open();

                }
            });
            // 新施設確認ダイアログにチュートリアルの受け取れる通知を渡す
            Singleton<TownManager>.I.BuildingConfirmMenu.SetTutorial(IsTutorialEnable);
        }
    }

    //===================================================================================
    private bool IsTutorialEnable { get; set; }

    public void SetTutorial( bool isTutorialEnable ) {
        IsTutorialEnable = isTutorialEnable;
    }
    private void OnDestroy()
    {
        // Drops the owner's callback so that it is not held after this object is gone.
        m_RequestFrameActiveChange = null;
    }


}
