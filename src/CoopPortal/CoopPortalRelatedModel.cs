using Galtavex.Common;





namespace CoopPortal
{
    //enum type UI section start=-----
    public enum ModelEventId
    {
        /// <summary>
        /// 依照ClientStatus切換顯示模式
        /// </summary>
        ChangePortalState,
        /// <summary>
        /// 切換地區列表
        /// </summary>
        ChangeLocationList,
        /// <summary>
        /// 設定選項
        /// </summary>
        ChangeConfig,
        /// <summary>
        /// 選擇目前委託對話
        /// </summary>
        SelectTalkQuest,
        /// <summary>
        /// 變更隊伍是否固定
        /// </summary>
        ChangeDeckLock,
        /// <summary>
        /// 變更角色裝備是否固定
        /// </summary>
        ChangeUnitEquipLock,

        /// <summary>
        /// 變更角色裝備飾品固定
        /// </summary>
        ChangeUnitAccessoryLock,

        /// <summary>
        /// Members take their values from declaration order, so inserting one here shifts every
        /// later id.
        /// </summary>
        ChangeUnitSoulBoradLock,

        /// <summary>
        /// 更換裝備
        /// </summary>
        ChangeUnitEquipWeapon,

        ChangeUnitEquipmentSetLock,

        /// <summary>
        /// 改變開房狀態
        /// </summary>
        CreateRoomStatus,

        /// <summary>
        /// 刷新房間資訊
        /// </summary>
        RefreshRoomInfo,

        /// <summary>
        /// 離開房間
        /// </summary>
        LeaveRoomEvent,

        /// <summary>
        /// 改變房間Slot開放狀態
        /// </summary>
        ChangeRoomSlotStatus,

        /// <summary>
        /// 改變房間Slot角色
        /// </summary>
        ChangeRoomSlotClient,

        /// <summary>
        /// 改變房間Slot角色就敘狀態
        /// </summary>
        ChangeRoomSlotClientStatus,

        /// <summary>
        /// 請求跳轉至其他遊戲區塊
        /// </summary>
        InvokeMatchEvent,

        /// <summary>
        /// 有人換角了
        /// </summary>
        ChangeRoomCharacter,

        /// <summary>
        /// 有人換武器
        /// </summary>
        ChangeRoomCharacterWeapon,

        /// <summary>
        /// 當前線上模式被改變
        /// </summary>
        ChangeOnlineMode,

        /// <summary>
        /// 公開房間清單
        /// </summary>
        ChangePublicRoomList,

        ChangeSlotResonanceSkill,

        SyncCompleteInitialCharaPosition,

        /// <summary>
        /// 公開房間條件鎖定
        /// </summary>
        ChangeRoomFilterLock,

        /// <summary>
        /// 更新突襲戰的狀態
        /// </summary>
        UpdateRaidBossStatus,

        /// <summary>
        /// 更新讓GameServer開放或關閉一些流程事件
        /// </summary>
        UpdateCampaignMessage,

        /// <summary>
        /// DeckQuestList是否固定
        /// </summary>
        ChangeRoomQuestLock,

        /// <summary>
        /// 變更委託
        /// </summary>
        ChangeRoomQuest,

        /// <summary>
        /// 更新各角色的可使用道具
        /// </summary>
        ChangeSlotUnitValidateStatus,

        /// <summary>
        /// 刷新QuestListView
        /// </summary>
        RefreshQuestListView,

        /// <summary>
        /// 開啟一些透過UiKey所指向的UI
        /// </summary>
        CommonUIActivate,

        ChangeQuestViewMode,


        /// <summary>
        /// New ids belong after this member, so existing values stay unchanged.
        /// </summary>
        CreateCharacterModel,

    }

    //enum type UI section end=-----

    public delegate void OnRecvModelEvent( ModelEventBase ev );
    /// <summary>
    /// When no filter is given, ControllerFilter.All is used.
    /// </summary>
    public delegate void OnRecvViewEvent( ViewEventBase ev, ControllerFilter filetr = ControllerFilter.All );
}
