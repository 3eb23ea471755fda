/*
 * Shows the shortening tickets a player owns as a grid, together with the building's icon,
 * description and remaining build time. Picking a ticket with at least one owned opens a
 * confirmation dialog. The first Open overload, used by the automatic pop-up, computes the build
 * time from GetCalcBuildTime and keeps the caller's callbacks. The second uses the building's live
 * remaining time and has no callbacks. When the confirmation reports a use, this dialog closes as
 * a use and forwards its built-building info to its own use callback. The confirmation dialog is
 * created on demand from a Resources prefab and cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_BuildTimeShortenTicketDialog : UI_TownItemTab
{
    /// <summary>
    /// With the offset and margin below, the three columns sit at x = -180, 0 and 180, and rows
    /// start at y = 115 and step down by 180.
    /// </summary>
    private const int ITEM_COL_NUM = 3;

    [SerializeField]
    private UILabel m_titleLabel;
    [SerializeField]
    private UITexture m_buildingTexture;
    [SerializeField]
    private UILabel m_buildingDetailText;
    [SerializeField]
    private UILabel m_remainingConstructionTimeLabel;
    [SerializeField]
    private UILabel m_remainingConstructionTime;
    [SerializeField]
    private UILabel m_bodyText;

    [SerializeField]
    private GameObject m_helpButton;

    private BuildingModel.Param             m_targetParam;
    private Action<TownModel.BuiltBuildingInfo> m_onUseTicketCallback;
    private Action<TownModel.BuiltBuildingInfo> m_onCancelCallback;
    /// <summary>
    /// The confirmation destroys itself on close; Unity's null check then treats this cache as
    /// empty, so GetConfirmDialog creates a new one.
    /// </summary>
    private UI_BuildTimeShortenTicketConfirmDialog  m_confirmDialog;

    private bool                                    m_isOpenedByAutoPopUp;

    private BuildingModel.BuildingInfo              m_buildingInfo;
    private TownModel.BuiltBuildingInfo             m_builtBuildingInfo;

    private readonly Vector3    ITEM_POS_OFFSET = new Vector3(-180f, 115f, 0f);
    private readonly Vector3    ITEM_POS_MARGIN = new Vector3(180f, -180f, 0f);

    public void Open(ShopTownBuildingList.BuildingData targetData, List<ItemModel.Param> _items, Action<TownModel.BuiltBuildingInfo> _onUseTicketCallback, Action<TownModel.BuiltBuildingInfo> _onCancelCallback, BuildingModel.BuildingInfo _info)
    {
        m_isOpenedByAutoPopUp = true;
        m_buildingInfo = _info;
        m_builtBuildingInfo = targetData.info;

        int     useCarpenterNum = this.m_builtBuildingInfo.useCarpenterNum;
        // GetCalcBuildTime's result is used as seconds; this is the full build time for the
        // carpenter count, not a live countdown.
        string  remainingConstructionTime = TownManager.GetRemainingTimeString(new TimeSpan(0, 0, Singleton<TownManager>.I.GetCalcBuildTime(m_buildingInfo, useCarpenterNum)));
        this.CommonInitializeDialog(targetData.param, _items, _onUseTicketCallback, _onCancelCallback, remainingConstructionTime);
    }

    public void Open(Building building, BuildingModel.Param targetParam, List<ItemModel.Param> _items, BuildingModel.BuildingInfo _info)
    {
        m_buildingInfo = _info;
        m_builtBuildingInfo = building.Info;
        m_isOpenedByAutoPopUp = false;

        // No callbacks on this path, so closing this dialog only deselects the building.
        string  remainingConstructionTime = TownManager.GetBuildingRemainingTimeStr(m_builtBuildingInfo);
        this.CommonInitializeDialog(targetParam, _items, null, null, remainingConstructionTime);
    }

    private void CommonInitializeDialog(BuildingModel.Param targetParam, List<ItemModel.Param> _items, Action<TownModel.BuiltBuildingInfo> _onUseTicketCallback, Action<TownModel.BuiltBuildingInfo> _onCancelCallback, string _remainingConstructionTime)
    {
        this.m_targetParam          = targetParam;
        // The base tab calls OnPushItem when a grid item is pressed; it is assigned before
        // base.Open builds the items.
        this.OnPushItem             = new Action<ItemModel.Param>(this.OnClickItem);
        this.m_onCancelCallback     = _onCancelCallback;
        this.m_onUseTicketCallback  = _onUseTicketCallback;

        {
            MessageManager  messageManager  = Singleton<MessageManager>.I;
            this.m_titleLabel.text          = messageManager.GetMessage(Message.Common_msg.TOWN_SHORTEN_TICKET_TICKET_NAME);
            this.m_bodyText.text            = messageManager.GetMessage(Message.Common_msg.TOWN_SHORTEN_TICKET_DESCRIPTION);
            this.m_remainingConstructionTimeLabel.text  = messageManager.GetMessage(Message.Common_msg.TOWN_NEED_TIME);
            // Hands the no-consumable-ticket message to the base tab.
            this.SetItemNotFoundLabelText(messageManager.GetMessage(Message.Common_msg.TOWN_SHORTEN_TICKET_NO_CONSUMABLE_TICKET_TEXT));
        }

        // The help button is shown only when TownManager exists and returns a non-empty
        // notification path.
        if (this.m_helpButton != null)
        {
            this.m_helpButton.SetActive(IsActivateNotificationButton());
        }

        base.Open(_items);
        this.gameObject.SetActive(true);

        this.LoadBuildingIcon();
        SetBuildingDetailText(targetParam);

        this.m_remainingConstructionTime.text = _remainingConstructionTime;
    }

    /// <summary>
    /// ヘルプボタンの有効性を判定する
    /// </summary>
    private bool IsActivateNotificationButton()
    {
        if (!Singleton<TownManager>.IsValid())
        {
            return false;
        }

        if (string.IsNullOrEmpty(Singleton<TownManager>.I.GetShortenTicketNotificationURL()))
        {
            return false;
        }

        return true;
    }

    private void LoadBuildingIcon()
    {
        // Hides and clears the icon first, so a previous building's image is not shown while
        // loading, or at all if no level entry or asset is found.
        this.m_buildingTexture.gameObject.SetActive(false);
        this.m_buildingTexture.mainTexture = null;

        if (m_targetParam == null)
        {
            return;
        }

        // Picks the master entry whose level matches m_buildingInfo's bLevel; if none matches, the
        // icon stays hidden.
        var level_info = m_targetParam.cityBuildlingLevelMasterArr.Find(item => item.bLevel == m_buildingInfo.bLevel);

        if (level_info == null) { return; }

        this.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(level_info.GetImagePath(), this, delegate(AssetModel asset)
        {
            if (asset == null || asset.asset == null)
            {
                return;
            }
			
            Texture2D texture = asset.asset as Texture2D;
            
            // Guards against the texture widget having been destroyed before the asynchronous load
            // finished.
            if (this.m_buildingTexture != null)
            {
                this.m_buildingTexture.mainTexture = texture;
                this.m_buildingTexture.gameObject.SetActive(true);
            }
        }));
    }

    private void SetBuildingDetailText(BuildingModel.Param targetParam)
    {
        if (targetParam == null)
        {
            m_buildingDetailText.text = string.Empty;
            return;
        }

        m_buildingDetailText.text = targetParam.description;
    }

    private void OnClickCloseBtn()
    {
        CloseDialog();
    }

    /// <summary>
    /// Only deactivates this dialog, unlike the confirmation, which destroys itself; the building
    /// selection is cancelled on every close.
    /// </summary>
    private void CloseDialog(bool _isCloseByCancel = true)
    {
        this.gameObject.SetActive(false);
        Singleton<TownManager>.I.CancelSelectBuilding();

        if (_isCloseByCancel == true && this.m_onCancelCallback != null)
        {
            this.m_onCancelCallback(this.m_builtBuildingInfo);
            this.m_onCancelCallback = null;
        }

        if (_isCloseByCancel == false && this.m_onUseTicketCallback != null)
        {
            this.m_onUseTicketCallback(this.m_builtBuildingInfo);
            this.m_onUseTicketCallback = null;
        }
    }

    private void OnClickItem(ItemModel.Param _item)
    {
        // Tickets with a count below 1 are ignored and open nothing.
        if (_item.num < 1)
        {
            return;
        }

        UI_BuildTimeShortenTicketConfirmDialog  dialog = this.GetConfirmDialog();
        if (dialog != null)
        {
            // The confirmation's use callback closes this dialog as a use; the argument it passes
            // is ignored and m_builtBuildingInfo is forwarded instead.
            System.Action<TownModel.BuiltBuildingInfo>  onUseTicketCallbackInternal = new System.Action<TownModel.BuiltBuildingInfo>((TownModel.BuiltBuildingInfo build) =>
            {
                this.CloseDialog(false);
            });

            UI_BuildTimeShortenTicketConfirmDialog.ItemData itemData = new UI_BuildTimeShortenTicketConfirmDialog.ItemData();
            {
                itemData.itemParam          = _item;
                itemData.buildingParam      = this.m_targetParam;
                itemData.builtBuildingInfo  = this.m_builtBuildingInfo;
            }

            if (m_isOpenedByAutoPopUp == true)
            {
                int     useCarpenterNum = this.m_builtBuildingInfo.useCarpenterNum;
                // Passes a null cancel callback, so cancelling the confirmation leaves this dialog
                // open. The same seconds-based build time is used here as in the first Open.
                dialog.Open(itemData, null, onUseTicketCallbackInternal, new TimeSpan(0, 0, Singleton<TownManager>.I.GetCalcBuildTime(m_buildingInfo, useCarpenterNum)));
            }
            else
            {
                // This overload makes the confirmation parse the building's rest time and run its
                // own countdown.
                dialog.Open(itemData, onUseTicketCallbackInternal);
            }
        }
    }

    private void OnClickHelpButton()
    {
        if (!Singleton<TownManager>.IsValid())
        {
            return;
        }

        string path = Singleton<TownManager>.I.GetShortenTicketNotificationURL();

        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        // The notification path is relative and is appended to the app host.
        string url = NetworkManager.APP_HOST + path;

        Singleton<NotificationManager>.I.Open(url);
    }

    public override int GetColNum()
    {
        return ITEM_COL_NUM;
    }

    public override Vector3 GetItemPosOffset()
    {
        return ITEM_POS_OFFSET;
    }

    public override Vector3 GetItemMargin()
    {
        return ITEM_POS_MARGIN;
    }

    public UI_BuildTimeShortenTicketConfirmDialog GetConfirmDialog()
    {
        if (m_confirmDialog != null)
        {
            return m_confirmDialog;
        }

        // Parented to this dialog's parent with zero position and unit scale, so it appears as a
        // sibling of this dialog.
        GameObject  obj = GameObject.Instantiate(Resources.Load("UI/Prefabs/Town/UI_BuildTimeShortenTicketConfirmDialog")) as GameObject;
        Transform   tform = obj.transform;
        tform.parent      = this.transform.parent;
        tform.localPosition = Vector3.zero;
        tform.localScale    = Vector3.one;

        m_confirmDialog = obj.GetComponent<UI_BuildTimeShortenTicketConfirmDialog>();
        return m_confirmDialog;
    }

    /// <summary>
    /// Assigns the layer to this transform and all its descendants, depth-first.
    /// </summary>
    private void SetLayer(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;

        for(int i = 0; i < trans.childCount; i ++)
        {
            SetLayer(trans.GetChild(i), layer);
        }
    }
}
