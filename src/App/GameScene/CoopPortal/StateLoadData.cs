/*
 * Runs the loading step of the coop portal. On entry it saves application data, sets a camera
 * outline distance and starts an asset bundle version check as a coroutine on the owner. When that
 * check reports valid, it requests coop quest data through the owner. The reply either marks an
 * error, or copies footer, shop banner, board and portal-button data into GlobalDataManager and
 * resets CoopManager's coop fields. GetNextState goes to StateError after a failed request, stays
 * while the owner has no location, and otherwise moves to StateLoadAsset.
 */
namespace CoopPortal
{
    //----------------------------------------------------------------------------
    /*!
    @brief  データのロード
    */ 
    //----------------------------------------------------------------------------
    public class StateLoadData : StateBase
    {
        /// <summary>
        /// Set only by a failed coop quest data request; once true, GetNextState returns StateError
        /// before it looks at the location.
        /// </summary>
        private bool m_HasError;

        public StateLoadData( ModelManager owner ) : base(owner)
        {
        }

        public override int GetID()
        {
            return (int)CoopStateId.LoadData;
        }

        public override void OnEnter( IState prev_state )
        {
            base.OnEnter(prev_state);
            // Saving comes before the version check starts, so it happens even when the check
            // later reports invalid.
            Singleton<GlobalDataManager>.I.SaveApplicationData();
            SetupCamera();
            CheckAssetBundleVersion();
        }

        protected override IState GetNextState()
        {
            if( m_HasError )
            {
                return new StateError(m_Owner);
            }
            // Until the owner has a location this state stays current. An invalid version check
            // never sets m_HasError, so it also leaves the flow here.
            if( !m_Owner.HasLocation )
            {
                return this;
            }

            return new StateLoadAsset(m_Owner);
        }

        void SetupCamera()
        {
            Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;
        }

        void CheckAssetBundleVersion()
        {
            m_Owner.StartCoroutine(Singleton<GlobalDataManager>.I.assetVersionCheck.CheckVersionStartupDownloadBundles(m_Owner, OnCompleteAssetBundleVersionCheck));
        }

        void OnCompleteAssetBundleVersionCheck(bool isValid)
        {
            // Quest data is requested only after the bundle check passes.
            if(!isValid)
            {
                return;
            }

            RequestCoopQuestData();
        }

        void RequestCoopQuestData()
        {
            m_Owner.RequestCoopQuestData(OnCompleteRequestCoopQuestData);
        }

        void OnCompleteRequestCoopQuestData(bool isSucess , CoopQuestModel.Param coopQuestData )
        {
            if( !isSucess )
            {
                m_HasError = true;
                return;
            }
            InitializeGlobalData(coopQuestData);
            InitializeCoopManager(coopQuestData);
        }

        void InitializeGlobalData(CoopQuestModel.Param coopQuestData)
        {
            Singleton<GlobalDataManager>.I.m_FooterData = coopQuestData.footerData;
            Singleton<GlobalDataManager>.I.SetItemShopBannerData(coopQuestData.itemShopBannerData);
            Singleton<GlobalDataManager>.I.m_Player.info.openExBoard = coopQuestData.openExBoard;
            Singleton<GlobalDataManager>.I.UpdateIsDispNewOnPortalButton(coopQuestData);
        }

        void InitializeCoopManager(CoopQuestModel.Param coopQuestData)
        {
            // When no CoopManager instance exists, only the global data is updated and the coop
            // settings are left as they were.
            if( !Singleton<CoopManager>.IsValid() )
            {
                return;
            }
            //協力プレイの変数を初期化
            Singleton<CoopManager>.I.Clear();
            Singleton<CoopManager>.I.bgmNameClear = string.Empty;
            Singleton<CoopManager>.I.bgmNameLobby = string.Empty;
            Singleton<CoopManager>.I.isAutoMatchingOpen = coopQuestData.enableOnlineMatch ;

            // 制限クエストでのキャラ編集を有効にするか.
            Singleton<CoopManager>.I.isEnableChangeCharaInRestrictedQuest = coopQuestData.changeChara;
        }

        // リマッチのオーナーかどうか
        bool IsRematchOwner()
        {
            // リマッチの情報がない時はfalse
            if( !Singleton<GlobalDataManager>.I.HasCoopRematchInviteCode )
            {
                // All three conditions must hold: a stored rematch invite code, a room info
                // object, and this player being its owner. RoomInfo is checked before IsRoomOwner
                // is asked.
                return false;
            }
            // ルーム情報が無い.
            if( Singleton<CoopManager>.I.RoomInfo == null)
            {
                return false;
            }
            // 自分はルームオーナーでない.
            if( !Singleton<CoopManager>.I.IsRoomOwner() )
            {
                return false;
            }
            return true;
        }
    }
}
