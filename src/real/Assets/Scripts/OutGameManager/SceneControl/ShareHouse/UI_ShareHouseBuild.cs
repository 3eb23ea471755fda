/*
 * Dialog for the share house building that either skips the remaining build time or raises the
 * building one level, both paid with event money. Open reads ShareHouseStatus, shows the skip
 * title while build time remains and the level-up title otherwise, fills the cost and stock labels
 * and loads the currency image. Update keeps the skip cost and timer current and closes the dialog
 * when the time runs out. OnButtonOK checks the stock and sends SkipBuild or LevelupBuild; the
 * processing flag blocks repeat presses and cancelling while a request is pending. On a request
 * error the player can retry, and declining leads to the fatal scene.
 */
using System;
using UnityEngine;

public class UI_ShareHouseBuild : MonoBehaviour
{
    [SerializeField]
    private UITexture[] itemImages;
    [SerializeField]
    private UILabel[] itemNeedCounts;
    [SerializeField]
    private UILabel[] itemStockCounts;
    [SerializeField]
    private UILabel currentLevel;
    [SerializeField]
    private UILabel nextLevel;
    [SerializeField]
    private UILabel remainTime;
    [SerializeField]
    private GameObject skipTitle;
    [SerializeField]
    private GameObject levelupTitle;

    /// <summary>
    /// Set from the OK press until the dialog is destroyed or the stock check fails.
    /// </summary>
    private bool processing = false;
    /// <summary>
    /// Stock label color captured before it may be tinted red; Update restores it once the stock
    /// covers the cost.
    /// </summary>
    private Color itemStockCountDefaultColor;

    /// <summary>
    /// Model whose scene object plays the completion effects; set by Open.
    /// </summary>
    private int modelId = 0;

    public string GetItemImagePath()
    {
        int areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
        // Area 3 gives Area/3/eventMoney.png.
        return "Area/" + areaId + "/eventMoney.png";
    }

    public void Open(int id)
    {
        modelId = id;
        ShareHouseStatusModel.Param data = Singleton<GlobalDataManager>.I.ShareHouseStatus;
        // Without status data the titles and labels are left as they are.
        if (data == null)
        {
            return;
        }

        skipTitle.SetActive(false);
        levelupTitle.SetActive(false);
        int needCount;

        // The active title decides the mode: Update and OnButtonOK both test
        // skipTitle.activeInHierarchy.
        var r = data.building.GetRemainingTime();
        if (r.TotalSeconds > 0)
        {
            skipTitle.SetActive(true);
            needCount = data.building.GetSkipEventMoney();
            remainTime.text = TownManager.GetRemainingTimeString(r);
        }
        else
        {
            levelupTitle.SetActive(true);
            needCount = data.building.levelupNeedMoney;
            currentLevel.text = "Lv " + data.building.level;
            nextLevel.text = "Lv " + (data.building.level + 1);
        }

        foreach (UILabel needCountLabel in itemNeedCounts)
        {
            // The format groups thousands, so 12345 shows as x 12,345 under a culture that uses
            // commas.
            needCountLabel.text = string.Format("x {0:#,0}", needCount);
        }

        foreach (UILabel stockCountLabel in itemStockCounts)
        {
            stockCountLabel.text = string.Format("所持{0:#,0}", data.eventMoney);
            // Captured from each label just before it may turn red.
            itemStockCountDefaultColor = stockCountLabel.color;

            if (needCount > data.eventMoney)
            {
                stockCountLabel.color = Color.red;
            }
        }

        // Every item image gets the same texture, loaded with the current group as owner; on error
        // the images stay as they were.
        Singleton<ResourceManager>.I.LoadAsyncRequest(GetItemImagePath(), Singleton<OutGameManager>.I.CurrentGroup, (asset) => {
            if (asset.Error != App.Network.Error.None)
            {
                return;
            }
            foreach (UITexture t in itemImages)
            {
                t.mainTexture = asset.asset as Texture2D;
            }
        }, true, false, true);
    }

    public void Update()
    {
        // Only the skip mode has a running timer, so the level-up mode needs no per-frame work.
        if (skipTitle.activeInHierarchy == false)
        {
            return;
        }
        // While a request is pending, the labels stop updating and the timeout close is held back.
        if (processing == true)
        {
            return;
        }

        ShareHouseStatusModel.Param data = Singleton<GlobalDataManager>.I.ShareHouseStatus;
        var r = data.building.GetRemainingTime();
        if (r.TotalSeconds <= 0)
        {
            // The build finished while the dialog was open; processing is false at this point, so
            // OnButtonCancel destroys the dialog.
            OnButtonCancel();
            return;
        }

        // The skip cost is read again each frame, so the label follows whatever the building
        // reports now.
        int needCount = data.building.GetSkipEventMoney();
        foreach (UILabel needCountLabel in itemNeedCounts)
        {
            needCountLabel.text = string.Format("x {0:#,0}", needCount);
        }

        // Restores the default color once the stock covers the cost.
        if (needCount <= data.eventMoney)
        {
            foreach (UILabel stockCountLabel in itemStockCounts)
            {
                stockCountLabel.color = itemStockCountDefaultColor;
            }
        }

        remainTime.text = TownManager.GetRemainingTimeString(r);
    }

    public void OnButtonOK()
    {
        if (processing == true)
        {
            return;
        }
        processing = true;

        int has = Singleton<GlobalDataManager>.I.ShareHouseStatus.eventMoney;
        // The cost is computed again at press time from the status, not read from the label.
        int need = skipTitle.activeInHierarchy ? Singleton<GlobalDataManager>.I.ShareHouseStatus.building.GetSkipEventMoney() : Singleton<GlobalDataManager>.I.ShareHouseStatus.building.levelupNeedMoney;
        // Not enough money: an OK dialog opens and processing is released so the player can press
        // again or cancel.
        if (has < need)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "所持￥￥不足。\n可以透過打工獲得￥￥。", (result) => { }, false);
            processing = false;
            return;
        }
        
        if (skipTitle.activeInHierarchy == true)
        {
            SkipBuild(need);
        }
        else
        {
            // The next level is the current level plus one, so level 4 requests 5.
            int level = Singleton<GlobalDataManager>.I.ShareHouseStatus.building.level + 1;
            LevelupBuild(need, level);
        }
    }

    public void OnButtonCancel()
    {
        if (processing == true)
        {
            return;
        }
        Destroy(gameObject);
    }

    public void SkipBuild(int use)
    {
        ShareHouseSkipBuildModel.PostParameter param = new ShareHouseSkipBuildModel.PostParameter()
        {
            useMoney = use,
        };
        Singleton<NetworkManager>.I.Request<ShareHouseSkipBuildModel.PostParameter, ShareHouseSkipBuildModel>(ShareHouseSkipBuildModel.URL, param, (ret) =>
        {
            if (ret.Error != App.Network.Error.None)
            {
                // A retry sends the same amount again; declining switches to the fatal scene.
                // processing stays set on both paths.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (inputId) =>
                {
                    if (inputId == Dialog.Result.Yes)
                    {
                        SkipBuild(use);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                var group = ((UI_Area)Singleton<OutGameManager>.I.CurrentGroup);

                UI_AreaObject obj;
                // The effect and jingle play right away, and only if the area has a scene object
                // for modelId.
                if (group.m_modelObjects.TryGetValue(modelId, out obj))
                {
                    var e = new GlobalDataManager.CommonSaveData.ModelPositionEvent();
                    e.modelId = modelId;
                    e.type = GlobalDataManager.CommonSaveData.ModelPositionEvent.Type.Effect;
                    e.value = AssetModel.Effect.GetAssetPath(8399);
                    group.StartCoroutine(obj.PlayEvent(e));
                    Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Build_lvup, false);
                }

                // The status is replaced with the server result before the dialog closes.
                Singleton<GlobalDataManager>.I.SetSharehouseStatus(ret.result);
                Destroy(gameObject);
            }
        }, string.Empty);
    }

    public void LevelupBuild(int use, int level)
    {
        ShareHouseLevelupBuildModel.PostParameter param = new ShareHouseLevelupBuildModel.PostParameter()
        {
            nextLevel = level,
            useMoney = use,
        };
        Singleton<NetworkManager>.I.Request<ShareHouseLevelupBuildModel.PostParameter, ShareHouseLevelupBuildModel>(ShareHouseLevelupBuildModel.URL, param, (ret) =>
        {
            if (ret.Error != App.Network.Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (inputId) =>
                {
                    if (inputId == Dialog.Result.Yes)
                    {
                        LevelupBuild(use, level);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                // Level-up reloads the area scene, so the effects are queued in
                // modelPositionEvents for after the reload, added in the order effect, jingle,
                // logo, then e1 with the server's dialog text and the default event type.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.lastLocationId = 0;

                var e1 = new GlobalDataManager.CommonSaveData.ModelPositionEvent();
                e1.modelId = modelId;
                e1.value = ret.result.dialogText;
                var e2 = new GlobalDataManager.CommonSaveData.ModelPositionEvent();
                e2.modelId = modelId;
                e2.type = GlobalDataManager.CommonSaveData.ModelPositionEvent.Type.Logo;
                e2.value = "logo_upgrade";
                var e3 = new GlobalDataManager.CommonSaveData.ModelPositionEvent();
                e3.modelId = modelId;
                e3.type = GlobalDataManager.CommonSaveData.ModelPositionEvent.Type.Effect;
                e3.value = AssetModel.Effect.GetAssetPath(8399);
                var e4 = new GlobalDataManager.CommonSaveData.ModelPositionEvent();
                e4.modelId = modelId;
                e4.type = GlobalDataManager.CommonSaveData.ModelPositionEvent.Type.Jingle;
                // The jingle is stored as its numeric enum value in text form.
                e4.value = ((int)SoundManager.JINGLE.Build_lvup).ToString();
                Singleton<GlobalDataManager>.I.m_CommonSaveData.modelPositionEvents.Add(e3);
                Singleton<GlobalDataManager>.I.m_CommonSaveData.modelPositionEvents.Add(e4);
                Singleton<GlobalDataManager>.I.m_CommonSaveData.modelPositionEvents.Add(e2);
                Singleton<GlobalDataManager>.I.m_CommonSaveData.modelPositionEvents.Add(e1);

                SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
            }
        }, string.Empty);
    }
}
