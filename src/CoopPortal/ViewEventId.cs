namespace CoopPortal
{
    /// <summary>
    /// Values are implicit and follow declaration order, starting with None at 0. Inserting,
    /// removing or reordering a member shifts the number of every member after it. Append new ids
    /// at the end if their numbers are stored or compared anywhere. Gaps without a summary still
    /// take a number.
    /// </summary>
    public enum ViewEventId
    {
        /// <summary>
        /// 沒有特別意義
        /// </summary>
        None,

        /// <summary>
        /// 開始傳送
        /// </summary>
        StartPortalComplete,

        /// <summary>
        /// 選擇地區
        /// </summary>
        SelectLocation,

        /// <summary>
        /// 選擇難度
        /// </summary>
        SelectDifficulty,

        /// <summary>
        /// 選擇任務
        /// </summary>
        SelectQuest,

        /// <summary>
        /// 選擇加入方式
        /// </summary>
        SelectJoinMode,

        /// <summary>
        /// 選擇加入房間
        /// </summary>
        SelectJoinRoom,

        /// <summary>
        /// 完成讀完對話
        /// </summary>
        CompleteReadTalk,

        /// <summary>
        /// 請求開啟隊伍編輯器
        /// </summary>
        RequestDeckEdit,

        /// <summary>
        /// 完成隊伍編輯器
        /// </summary>
        CompleteEditDeck,

        /// <summary>
        /// 完成更換造型
        /// </summary>
        CompleteChangeCostume,

        /// <summary>
        /// 請求編輯套裝
        /// </summary>
        RequestEquipmentSetEdit,

        /// <summary>
        /// 完成編輯套裝
        /// </summary>
        CompleteEquipmentSetEdit,

        CompleteEquipmentSetLoad,

        /// <summary>
        /// 請求編輯裝備
        /// </summary>
        RequestEquipEdit,
        CompleteEquipEdit,

        UpdateUnitWeapon,

        UpdateUnitAccessory,

        /// <summary>
        /// 請求編輯魂盤
        /// </summary>
        RequestEditSoulBorad,

        /// <summary>
        /// 完成編輯魂盤
        /// </summary>
        CompleteEditSoulBorad,

        RequestInvokeMatch,

        RequestChangePrepare,

        RequestLeaveRoom,

        RequestOpenOnline,

        SendStamp,

        PlayEmotion,

        PlayerMove,

        RequestInitialTransform,

        RequestRefreshPublicRoomList,

        RequestEditRoomFilter,

        UpdateRoomFilter,

        CompleteEditRoomFilter,

        CompleteShowRaidDestroyAct,

        /// <summary>
        /// 當房主變更委託要求前
        /// </summary>
        RequestRoomQuestChange,

        /// <summary>
        /// 當委託變更完成
        /// </summary>
        CompleteRoomQuestChange,


        /// <summary>
        /// 當房主變更委託要求後
        /// </summary>
        UpdateRoomQuestChange,


        UpdateEventResourceData,

        RequestFastEditChara,

        /// <summary>
        /// 選擇地點的類別
        /// </summary>
        SelectLocationListCategory,

        AdditionalEventButton,

        ChangeQuestViewMode,

        CreateCharacterModel,

    }
}
