public partial class TownManager : Singleton<TownManager>
{
    /// <summary>
    /// アクション移動モード
    /// </summary>
    public enum ActionMode
    {
        None,
        InAjitoMove,
        InBathMove,
        InBasementMove,
        InMuseumPortalMove,
        InMuseumProjectorMove,
        InMuseumExit,
        InMuseumBase,
        InGalleryMove,
        InGalleryNextRoom,
        InGalleryPreRoom,
        JukeBoxOpen,
        InGalleryExit,
        InMarathonExit,
        /// <summary>
        /// Max takes the next implicit value, 14, so it equals the number of entries above it
        /// including None; new modes go before it to keep that true.
        /// </summary>
        Max
    }

    /// <summary>
    /// 家の中で移動する際に使われるパラメータ
    /// </summary>
    public enum InHouseMoveParam
    {
        None,
        Town,
        Max
    }

    /// <summary>
    /// ビルのモデルサイズ
    /// </summary>
    public enum BuildingModelSize
    {
        Size1x1,
        Size2x2,
        Size3x2,
        Size3x3,
        Size4x3,
        Size4x4,
        /// <summary>
        /// Max is 6 here, the count of sizes above it.
        /// </summary>
        Max
    }

    /// <summary>
    /// UI でのシーン移動
    /// </summary>
    public enum NextScene
    {
        OutGame,
        Odekake,
        ResetSaveData,
        /// <summary>
        /// Max is 3, one past the last scene choice.
        /// </summary>
        Max
    }

    /// <summary>
    /// Members take implicit values from 0, so Max ends at 18; inserting a state in the middle
    /// shifts the number of every state after it.
    /// </summary>
    public enum StateID
    {
        Setup,
        Idle,
        Walking,
        ActionMove,
        Cleanup,
        InTheBath,
        AppearEvent,
        ExploreMove,
        ExploreAppear,
        BasementAppear,
        UndergroundCutScene,
        MuseumAppear,
        BuildingLook,
        JewelGeneratorAppear,
        BingoEvent,
        BasementAppear2,
        BasementAppear3,
        NormalSpList,

        Max
    }

    //非同期読み込みのステート
    public enum SetupASyncState
    {
        None,
        /// <summary>
        /// None stays 0 while the two loading steps are pinned to 1 and 2, so their numbers hold
        /// even if members move.
        /// </summary>
        LoadBuilding = 1,
        LoadCharacter = 2,
    }

    //種別
    public enum PlayingMode
    {
        MyHome,
        Odekake,

        Max
    }
}
