/*
 * Fills and animates the panels of the area screen, using the nested classes of UI_Area. CoopInfo
 * fills the quest panel of a co-op room, switches it between summary and detail windows, and runs
 * party editing. The room owner gets crown and sub-mission data from the current quest in
 * GlobalDataManager, while other members read the room's quest info and have those elements
 * hidden. SearchNumInfo slides its header, number panel and footer in or out with iTween, and
 * calls a single callback once all three tweens finish. CrusadeInfo fills crusade labels, the boss
 * HP bar, the floor progress bars and the reward icons from the GlobalDataManager crusade status.
 * Its SetupDefaultPos stores resting positions that the move animations later use as targets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


public partial class UI_Area : UIController
{
    #region クエスト情報
    /// <summary>
    /// 王冠情報
    /// </summary>
    public partial class CoopInfo
    {
        /// <summary>
        /// Stores the positions the CoopInfo panel returns to. The location name gets a fixed
        /// position, while both buttons copy their current localPosition, so this must run before
        /// any animation has moved them.
        /// </summary>
        public void SetupDefaultPos()
        {
            m_LocationNamePos = new Vector3(0, 545);
            m_BtnBackPos = m_BtnBack.transform.localPosition;
            m_BtnOkPos = m_BtnOk.transform.localPosition;
        }

        /// <summary>
        /// Swaps the summary window for the detail window. Only the room owner can switch; for
        /// other members both windows stay as they are.
        /// </summary>
        public void ShowQuestDetail()
        {
            if( Singleton<CoopManager>.I.IsRoomOwner() )
            {
                m_QuestInfoWindow.gameObject.SetActive( false );
                m_QuestInfoDetailWindow.gameObject.SetActive( true );
            }
        }

        /// <summary>
        /// Reverse of ShowQuestDetail: shows the summary and hides the detail, again only for the
        /// room owner.
        /// </summary>
        public void ShowQuestInfo()
        {
            if( Singleton<CoopManager>.I.IsRoomOwner() )
            {
                m_QuestInfoWindow.gameObject.SetActive( true );
                m_QuestInfoDetailWindow.gameObject.SetActive( false );
            }
        }

        /// <summary>
        /// Tells the other clients this one is editing its deck, pauses room refresh, and opens the
        /// unit edit list. When the list closes, the callback undoes both in reverse order. The
        /// second argument is false whenever IsQuestRestrict reports a restriction.
        /// </summary>
        public void ChangeParty( Action onClose )
        {
            SendClientEditStatus( Coop_Model_ClientEditStatus.StatusType.DECK );
            bool isEnable = !IsQuestRestrict();
            // Room refresh is stopped while the edit list is open and started again first thing in
            // the close callback.
            StopRefreshRoomInfo();

            // This callback runs when the unit edit list closes. It refreshes every party slot
            // from the current co-op slot data.
            Owner.OpenUnitEditList( true, isEnable, () =>
            {
                // リロード
                StartRefreshRoomInfo();
                
                // デッキの内容に応じたアイコン表示リセット
                for( int i = 0; i < partySlotObjects.Length; i++ )
                {
                    // The same index i reads partySlotObjects and CoopManager.SlotList, so
                    // SlotList must have at least as many entries as there are slot objects.
                    UI_PortalPlayer slotObject = partySlotObjects[i];
                    var slotInfo = Singleton<CoopManager>.I.SlotList[i];
                    var clientInfo = slotInfo.clientInfo;

                    // Keeps the slot's existing style and passes the fresh client info, so the
                    // icon matches the edited deck.
                    slotObject.Setup( slotObject.StyleType, clientInfo );

                    // ロビーのユニットキャラを表示しているならアイドル状態を再生する
                    if( slotInfo.lobbyPlayer != null ) slotInfo.lobbyPlayer.PlayMotionIdle();
                }

                // The caller's onClose runs after the slots are refreshed but before the edit
                // status is reset.
                if( onClose != null ) onClose();

                // Resets the edit status to NONE so other clients no longer see this client as
                // editing.
                SendClientEditStatus( Coop_Model_ClientEditStatus.StatusType.NONE );
            } );
        }

        public void SetQuestInfo( string questCode )
        {
            // All three difficulty sprites are hidden first, so at most one is shown. If
            // IsSwitchBtnFlag is set, or the difficulty is none of the three, all stay hidden.
            m_NormalSprite.SetActive( false );
            m_HardSprite.SetActive( false );
            m_NightMareSprite.SetActive( false );

            if( !Singleton<GlobalDataManager>.I.IsSwitchBtnFlag )
            {
                switch( QuestDifficulty )
                {
                    case AreaModel.Param.Difficulty.Normal: m_NormalSprite.SetActive( true ); break;
                    case AreaModel.Param.Difficulty.Hard: m_HardSprite.SetActive( true ); break;
                    case AreaModel.Param.Difficulty.Nightmare: m_NightMareSprite.SetActive( true ); break;
                }
            }

            // The room owner gets full sub-mission data from GlobalDataManager.m_CurrentQuest.
            // Other members use the room's questInfo, and every crown and sub-mission element is
            // hidden for them.
            if( Singleton<CoopManager>.I.IsRoomOwner() )
            {
                QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
                // Each crown, shine and label list reads this list by its own element index. The
                // submissions list must therefore be at least as long as each of them.
                List<QuestModel.Param.SubMission> submissions = quest.SubMissions;

                // When IsHideQuestLabel is set the label reads just "Quest". Otherwise the code is
                // appended, so code "3-2" gives "Quest 3-2".
                if( quest.IsHideQuestLabel )
                {
                    m_QuestLabel.text = "Quest"; // 「Quest」固定
                }
                else
                {
                    m_QuestLabel.text = "Quest " + questCode;
                }
                m_QuestTitle.text = quest.name;
                m_QuestClearCondition.text = quest.clearRequirement;
                // The restriction line appears only when restrict exists and has non-empty text.
                // That text goes into the QUEST_RESTRICT_CONDITION message template.
                if( quest.restrict != null && !string.IsNullOrEmpty( quest.restrict.text ) )
                {
                    m_QuestRestrict.gameObject.SetActive( true );
                    m_QuestRestrict.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.QUEST_RESTRICT_CONDITION ),
                                                          quest.restrict.text );
                }
                else
                {
                    m_QuestRestrict.gameObject.SetActive( false );
                }

                //Crown
                foreach( var crown in m_Crown.Select( ( v, i ) => new { v, i } ) )
                {
                    if( 0 < submissions[crown.i].rewardNum )
                    {
                        crown.v.gameObject.SetActive( true );
                        crown.v.spriteName = !submissions[crown.i].IsCleared ? quest.SubMissionIconName : "icn_bonus_s_on";
                    }
                    else
                    {
                        crown.v.gameObject.SetActive( false );
                    }
                }

                //CrownShine
                foreach( var crownShine in m_CrownShine.Select( ( v, i ) => new { v, i } ) )
                {
                    if( 0 < submissions[crownShine.i].rewardNum )
                    {
                        crownShine.v.gameObject.SetActive( submissions[crownShine.i].IsCleared );
                    }
                    else
                    {
                        crownShine.v.gameObject.SetActive( false );
                    }
                }

                //Crown_Detail
                foreach( var crown in m_CrownDetail.Select( ( v, i ) => new { v, i } ) )
                {
                    if( 0 < submissions[crown.i].rewardNum )
                    {
                        crown.v.gameObject.SetActive( true );
                        crown.v.spriteName = !submissions[crown.i].IsCleared ? quest.SubMissionIconName : "icn_bonus_s_on";
                    }
                    else
                    {
                        crown.v.gameObject.SetActive( false );
                    }
                }

                //CrownShine_Detail
                foreach( var crownShine in m_CrownDetailShaines.Select( ( v, i ) => new { v, i } ) )
                {
                    if( 0 < submissions[crownShine.i].rewardNum )
                    {
                        crownShine.v.gameObject.SetActive( submissions[crownShine.i].IsCleared );
                    }
                    else
                    {
                        crownShine.v.gameObject.SetActive( false );
                    }
                }

                // Sub-mission name labels are shown only for entries with a reward.
                foreach ( var labelSubMission in m_LabelSubMissions.Select( (v, i) => new { v, i } ) )
                {
                    if ( 0 < submissions[labelSubMission.i].rewardNum )
                    {
                        labelSubMission.v.gameObject.SetActive( true );

                        // Newlines are removed from the name so it prints as one line.
                        labelSubMission.v.text = submissions[labelSubMission.i].name.Replace( "\n", string.Empty );
                    }
                    else
                    {
                        labelSubMission.v.gameObject.SetActive( false );
                    }
                }

                // subMissionType counts from 1, so type 1 turns on element 0 and type 3 turns on
                // element 2. Type 0, or a value past Count, leaves every description off.
                for ( var i = 0; i < m_SubMissionTypeDescription.Count; i++ )
                {
                    m_SubMissionTypeDescription[i].SetActive(i == quest.subMissionType-1);
                }

                {
                    // Looks up the "Coop QuestInfo" child of the summary window. Its collider is
                    // turned off when the quest has no sub-missions, so that object no longer gets
                    // pointer hits; a missing child or collider is skipped.
                    Transform info = m_QuestInfoWindow.gameObject.transform.FindChild( "Coop QuestInfo" );
                    if ( info != null )
                    {
                        Collider infoCollider = info.GetComponent<Collider>();
                        if ( infoCollider != null )
                        {
                            infoCollider.enabled = quest.IsNoSubMission ? false : true;
                        }
                    }
                }
            }
            else
            {
                // A room member without ownership takes the quest data from the room info in
                // CoopManager, which has no sub-mission progress.
                var quest = Singleton<CoopManager>.I.RoomInfo.questInfo;

                if( quest.IsHideQuestLabel )
                {
                    m_QuestLabel.text = "Quest"; // 「Quest」固定
                }
                else
                {
                    // In this branch the label gets questCode on its own, without the "Quest "
                    // prefix used in the owner branch.
                    m_QuestLabel.text = questCode;
                }
                m_QuestTitle.text = quest.name;
                m_QuestClearCondition.text = quest.clearRequirement;
                if( quest.restrict != null && !string.IsNullOrEmpty( quest.restrict.text ) )
                {
                    m_QuestRestrict.gameObject.SetActive( true );
                    m_QuestRestrict.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.QUEST_RESTRICT_CONDITION ),
                                                          quest.restrict.text );
                }
                else
                {
                    m_QuestRestrict.gameObject.SetActive( false );
                }
                //Crown
                foreach (UISprite crown in m_Crown)
                {
                    // With no sub-mission progress available, every crown, shine and sub-mission
                    // label is hidden. This clears anything a previous owner-side call may have
                    // shown.
                    crown.gameObject.SetActive(false);
                }
                //CrownShine
                foreach (UISprite crownShine in m_CrownShine)
                {
                    crownShine.gameObject.SetActive(false);
                }
                //Crown_Detail
                foreach (UISprite crown in m_CrownDetail)
                {
                    crown.gameObject.SetActive(false);
                }
                //CrownShine_Detail
                foreach (UISprite crownShine in m_CrownDetailShaines)
                {
                    crownShine.gameObject.SetActive(false);
                }
                
                foreach ( UILabel label in m_LabelSubMissions )
                {
                    label.gameObject.SetActive( false );
                }

            }
        }

        public void SetQuestRestricted( int deckNo )
        {
        }

        #region グローバルボタン
        public void OnGlobalChatButton()
        {
            // Builds a board invite for the current co-op room. The room id comes from the board
            // parameters; the lobby id, quest id and hard flag come from the room's userLobby; gt
            // is the current game type cast to int.
            var param = new BoardCoopInviteSendParam();

            param.roomType = 1;

            param.roomId = Singleton<GlobalDataManager>.I.m_BoardParameter.globalRoomId;
            param.lobbyId = Singleton<CoopManager>.I.RoomInfo.userLobby.id;
            param.questId = Singleton<CoopManager>.I.RoomInfo.userLobby.questId;
            param.hard = Singleton<CoopManager>.I.RoomInfo.userLobby.hard;
            param.gt = (int)Singleton<CoopManager>.I.gameType;

            // The invite is sent through NetworkManager with an empty callback, so nothing on
            // screen changes when the reply arrives.
            Singleton<NetworkManager>.I.Request( BoardCoopInviteModel.URL, param, ( BoardCoopInviteModel ret ) =>
             {
             }, string.Empty );
        }
        #endregion

        private void OnConfirm()
        {
            // 装備画面を開いていたら、閉じる
            if( Singleton<OutGameManager>.I.Menu.IsUnitDetailOpen ) Singleton<OutGameManager>.I.Menu.CloseUnitDetail();

            UI_WaitStatusDialog.ShowConfirmWaitingMessage();
        }
    }
    #endregion

    #region 検索NUM入力
    /// <summary>
    /// 検索出発NUM情報
    /// </summary>
    [Serializable]
    public class SearchNumInfo
    {
        /// <summary>
        /// The search number menu that both OnJoin and OnBack close.
        /// </summary>
        public UI_PortalSearchNumMenu m_SearchNum;

        public iTween.EaseType m_EaseTypeHeaderOut;
        public iTween.EaseType m_EaseTypePanelOut;
        public iTween.EaseType m_EaseTypeFooterOut;
        public iTween.EaseType m_EaseTypeHeaderIn;
        public iTween.EaseType m_EaseTypePanelIn;
        public iTween.EaseType m_EaseTypeFooterIn;

        public float m_EaseTimeHeaderOut;
        public float m_EaseTimePanelOut;
        public float m_EaseTimeFooterOut;
        public float m_EaseTimeHeaderIn;
        public float m_EaseTimePanelIn;
        public float m_EaseTimeFooterIn;

        /// <summary>
        /// Distances in local units to the off-screen spots. The header and panel move along x and
        /// the footer along y.
        /// </summary>
        public float m_EaseHeaderOffset;
        public float m_EasePanelOffset;
        public float m_EaseFooterOffset;

        public GameObject m_HeaderInfo;
        public GameObject m_NumPanel;
        public GameObject m_FooterInfo;

        /// <summary>
        /// Puts each part at its off-screen spot, then tweens it back to 0 on its axis. Assigning
        /// an axis vector also sets the other local coordinates to 0; for example, a header offset
        /// of 100 puts the header at (-100, 0, 0) and slides it to x 0.
        /// </summary>
        public void AnimateToBackWard( Action onComplete )
        {
            m_HeaderInfo.transform.localPosition = Vector3.left * m_EaseHeaderOffset;
            m_NumPanel.transform.localPosition = Vector3.right * m_EasePanelOffset;
            m_FooterInfo.transform.localPosition = Vector3.down * m_EaseFooterOffset;

            // Each tween's oncomplete shares this counter. onComplete runs exactly once, after the
            // third tween ends, and must not be null.
            int remainTweenCount = 3;
            Action onTweenComplete = () =>
            {
                remainTweenCount--;

                if( remainTweenCount == 0 ) onComplete();
            };

            iTween.MoveTo( m_HeaderInfo, iTween.Hash(
                "x", 0,
                "islocal", true,
                "time", m_EaseTimeHeaderIn,
                "easetype", m_EaseTypeHeaderIn,
                "oncomplete", onTweenComplete ) );

            iTween.MoveTo( m_NumPanel, iTween.Hash(
                "x", 0,
                "islocal", true,
                "time", m_EaseTimePanelIn,
                "easetype", m_EaseTypePanelIn,
                "oncomplete", onTweenComplete ) );

            iTween.MoveTo( m_FooterInfo, iTween.Hash(
                "y", 0,
                "islocal", true,
                "time", m_EaseTimeFooterIn,
                "easetype", m_EaseTypeFooterIn,
                "oncomplete", onTweenComplete ) );
        }

        /// <summary>
        /// Reverse of AnimateToBackWard. Starting from where they are, the header moves to -offset
        /// on x, the panel to +offset on x and the footer to -offset on y, using the same
        /// three-tween counter.
        /// </summary>
        public void AnimateToForward( Action onComplete )
        {
            int remainTweenCount = 3;
            Action onTweenComplete = () =>
            {
                remainTweenCount--;

                if( remainTweenCount == 0 ) onComplete();
            };

            iTween.MoveTo( m_HeaderInfo, iTween.Hash(
                "x", -1 * m_EaseHeaderOffset,
                "islocal", true,
                "time", m_EaseTimePanelOut,
                "easetype", m_EaseTypeHeaderOut,
                "oncomplete", onTweenComplete ) );
            
            iTween.MoveTo( m_NumPanel, iTween.Hash(
                "x", m_EasePanelOffset,
                "islocal", true,
                "time", m_EaseTimePanelOut,
                "easetype", m_EaseTypePanelOut,
                "oncomplete", onTweenComplete ) );

            iTween.MoveTo( m_FooterInfo, iTween.Hash(
                "y", -1 * m_EaseFooterOffset,
                "islocal", true,
                "time", m_EaseTimeFooterOut,
                "easetype", m_EaseTypeFooterOut,
                "oncomplete", onTweenComplete ) );
        }
        /// <summary>
        /// Closes the number menu and sets the co-op flag. OnJoin sets it to true and OnBack sets
        /// it to false.
        /// </summary>
        public void OnJoin()
        {
            m_SearchNum.Close();
            Singleton<CoopManager>.I.IsCoop = true;
        }
        public void OnBack()
        {
            m_SearchNum.Close();
            Singleton<CoopManager>.I.IsCoop = false;
        }
    }
#endregion

    #region 討伐戦
    /// <summary>
    /// 討伐戦情報
    /// </summary>
    [Serializable]
    public class CrusadeInfo : IHasLocationPrefabObject
    {
        #region 外部
        // イーズ
        public iTween.EaseType m_EaseTypeImageOut;
        public iTween.EaseType m_EaseTypeBGOut;
        public iTween.EaseType m_EaseTypeListItemOut;
        public iTween.EaseType m_EaseTypeTitleOut;
        public iTween.EaseType m_EaseTypeButtonOut;
        public iTween.EaseType m_EaseTypeImageIn;
        public iTween.EaseType m_EaseTypeBGIn;
        public iTween.EaseType m_EaseTypeListItemIn;
        public iTween.EaseType m_EaseTypeTitleIn;
        public iTween.EaseType m_EaseTypeButtonIn;

        public float m_EaseTimeImageOut;
        public float m_EaseTimeBGOut;
        public float m_EaseTimeListItemOut;
        public float m_EaseTimeTitleOut;
        public float m_EaseTimeButtonOut;
        public float m_EaseTimeImageIn;
        public float m_EaseTimeBGIn;
        public float m_EaseTimeListItemIn;
        public float m_EaseTimeTitleIn;
        public float m_EaseTimeButtonIn;

        public float m_DelayTimeListItem;
        public float m_EaseTitleLeft;
        public float m_EaseListItemRight;
        public float m_EaseListItemLeft;
        public float m_EaseButtonDown;
        public float m_EaseBGDown;

        public GameObject m_LocationName;
        public GameObject m_WindowList;
        public GameObject m_BtnBack;
        public List<UITexture> m_TextureAdvertiseBG = new List<UITexture>();
        public List<BoxCollider> m_ColliderAdvertiseBG = new List<BoxCollider>();
        public UISprite m_ColliderBG;
        public GameObject CommonBG;
        public int CommonBGHeight = 0;
        public string NewsUrl = string.Empty;
        public Vector3 m_BtnBackPos;
        public Vector3 m_BtnDetailPos;
        public Vector3 m_WindowListPos;
        public UIPanel m_QuestList;
        public int m_ShowParamIndex = 0;
        /// <summary>
        /// Scales only the back button's exit tween; for example, an m_EaseTimeButtonOut of 1.0
        /// plays in 0.4 seconds.
        /// </summary>
        private float timescale = 0.4f;
        #endregion

        #region 情報表示

        public UISprite m_SpriteNameBG;
        public UILabel m_LabelName;

        public UITexture m_TextureImage;
        public RenderTexture m_RenderTexture;   // 3Dレンダテクスチャ格納用
        public Shader m_RenderShader;           // レンダーシェーダ格納用

        public UIButton m_ResetButton;

        public GameObject m_BossMonsterRoot;
        public List<GameObject> m_BossMonsters;
        public GameObject m_BossMonsterHP;
        public UISprite m_BossMonsterHPGuage;
        public GameObject m_BackgroudRoot;
        public GameObject m_BackgroundObj;
        public Camera CameraCrusadeEquipPlayer;
        
        // 途中経過報酬アイテム配列
        public List<GameObject> RewardObjs = new List<GameObject>();
        // 到達階層報酬
        public List<GameObject> floorRewards = new List<GameObject>();
        // スコア報酬
        public List<GameObject> pointRewards = new List<GameObject>();

        public UILabel m_MaxFloor;
        public UILabel m_Floor;
        public UILabel m_MaxPoint;
        public UILabel m_TotalPoint;
        public UILabel m_Point;
        public UILabel m_BossName;
        public UILabel m_MonseterLevel;
        public UILabel m_TargetPoint;
        public UILabel m_ResetLabel;
        public UILabel m_ResetTime;
        public UILabel m_EventEndTime;

        public GameObject m_GaugeRoot;
        public GameObject m_NightmareRoot;

        public UILabel m_NormalFloorMax;
        public UILabel m_HardFloorMax;
        public UILabel m_NightmareDesc;
        
        public UILabel m_NormalGPMultiplier;
        public UILabel m_HardGPMultiplier;
        public UILabel m_NMGPMultiplier;
        public UILabel m_NormalSPMultiplier;
        public UILabel m_HardSPMultiplier;
        public UILabel m_NMSPMultiplier;

        public UISprite m_NormalGuage;
        public UISprite m_HardGuage;
        public UISprite m_NightmareGauge;
        public UISprite m_PointGuage;


        // 進捗バー下のアイコンを配置する場所
        public GameObject m_HardRewardIconContainer;
        /// <summary>
        /// The reward icons under the hard and nightmare bars are created on the first SetReward
        /// call and reused after that.
        /// </summary>
        private UI_TownMissionIcon hardRewardIcon;
        public GameObject m_NMRewardIconContainer;
        private UI_TownMissionIcon nightmareRewardIcon;

        public UITexture m_CrusadeTexture;

        public UITexture TextureImage { get { return m_TextureImage; } }
        public RenderTexture RenderTexture { get { return m_RenderTexture; } }
        public Shader RenderShader { get { return m_RenderShader; } }
        #endregion

        #region メニューアニメ
        /// <summary>
        /// 設定画面からの復帰の演出
        /// </summary>
        /// <param name="onComplete"></param>
        public void AnimateFromBackWard( Action onComplete )
        {
            // The button is placed m_EaseButtonDown below its stored resting position and tweened
            // back up. The title is shifted left from where it is now (+=) and slid to x 0. Both
            // rely on SetupDefaultPos having run.
            m_BtnBack.transform.localPosition = m_BtnBackPos + Vector3.down * m_EaseButtonDown;
            m_LocationName.transform.localPosition += Vector3.left * m_EaseTitleLeft;

            iTween.MoveTo( this.m_LocationName, iTween.Hash( "x", 0, "islocal", true,
                                                             "time", m_EaseTimeTitleIn,
                                                             "easetype", m_EaseTypeTitleIn ) );

            // ボタン下から
            iTween.MoveTo( this.m_BtnBack.gameObject, iTween.Hash( "position", m_BtnBackPos, "islocal", true,
                                                                   "time", m_EaseTimeButtonIn ) );
        }

        /// <summary>
        /// 設定画面へ遷移する演出
        /// </summary>
        /// <param name="onComplete"></param>
        public void AnimateToBackward( Action onComplete )
        {
            // No animation here; the callback runs immediately.
            onComplete();
        }

        public void AnimateToForward( Action onComplete )
        {
            // Drops the back button m_EaseButtonDown below its resting position. The duration is
            // shortened by timescale.
            iTween.MoveTo( this.m_BtnBack.gameObject, iTween.Hash( "position", m_BtnBackPos + Vector3.down * m_EaseButtonDown,
                                                                   "islocal", true,
                                                                   "time", m_EaseTimeButtonOut * timescale,
                                                                   "easetype", m_EaseTypeButtonOut ) );
        }

        /// <summary>
        /// クエストから戻ってくる演出
        /// </summary>
        /// <param name="onComplete"></param>
        public void AnimateFromForward( Action onComplete )
        {
            // Like AnimateToBackward, this completes at once.
            onComplete();
        }
        #endregion
        public void SetupDefaultPos()
        {
            // Call this before any tween moves the button or list, because these values become the
            // return targets.
            m_BtnBackPos = m_BtnBack.transform.localPosition;
            m_WindowListPos = m_WindowList.transform.localPosition;
        }
        public void SetLocationName( string locationName )
        {
            m_LabelName.text = locationName;
        }

        /// <summary>
        /// 討伐戦の表示用情報を生成します
        /// </summary>
        public void SetInfo()
        {
            // Every label is read from the single crusade status stored in GlobalDataManager.
            CrusadeStatusModel data = Singleton<GlobalDataManager>.I.m_CrusadeStatus;

            m_MaxFloor.text = data.userStatus.maxFloor.ToString();
            m_Floor.text = data.userStatus.floor.ToString();
            m_MaxPoint.text = data.userStatus.maxPoint.ToString();
            m_TotalPoint.text = data.userStatus.totalPoint.ToString();
            m_MonseterLevel.text = data.bossMonster.level.ToString();
            m_Point.text = data.userStatus.point.ToString();
            // The character plus the formatted number makes a string such as "x1.5"; a rate of 2
            // shows as "x2.0".
            m_NormalSPMultiplier.text = 'x' + data.spRegenRate.normal.ToString( "0.0" );
            m_HardSPMultiplier.text = 'x' + data.spRegenRate.hard.ToString( "0.0" );
            m_NMSPMultiplier.text = 'x' + data.spRegenRate.nightmare.ToString( "0.0" );
            m_BossName.text = data.bossMonster.name;

            // The HP bar width is hp/maxHp, capped at 1; for example, 300 of 1200 gives an x scale
            // of 0.25. A maxHp of 0 gives infinity, which the cap turns into 1. When hp is 0 or
            // less the whole HP object is hidden.
            if ( data.bossMonster.hp > 0 )
            {
                float guageScale = (float)data.bossMonster.hp / (float)data.bossMonster.maxHp;
                if ( guageScale > 1f )
                {
                    guageScale = 1f;
                }
                m_BossMonsterHPGuage.transform.localScale = new Vector3( guageScale, 1f, 1f );
            }
            else
            {
                m_BossMonsterHP.SetActive( false );
            }
        }

        // 表示するクエスト報酬
        public void SetReward()
        {
            if( hardRewardIcon == null )
            {
                // Creates the icon prefab from Resources under its container, at 0.75 scale and
                // the container's origin.
                var work = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "UI/Prefabs/UI_TownMissionIcon" ) );
                work.transform.parent = m_HardRewardIconContainer.transform;
                work.transform.localScale = new Vector3( 0.75f, 0.75f, 0.75f );
                work.transform.localPosition = Vector3.zero;
                this.hardRewardIcon = work.GetComponent<UI_TownMissionIcon>();
            }
            if( nightmareRewardIcon == null )
            {
                var work = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "UI/Prefabs/UI_TownMissionIcon" ) );
                work.transform.parent = m_NMRewardIconContainer.transform;
                work.transform.localScale = new Vector3( 0.75f, 0.75f, 0.75f );
                work.transform.localPosition = Vector3.zero;
                this.nightmareRewardIcon = work.GetComponent<UI_TownMissionIcon>();
            }

            var status = Singleton<GlobalDataManager>.I.m_CrusadeStatus;

            // The reward targets are the last floor before each difficulty begins; if hard starts
            // at floor 31, the hard icon uses the reward for floor 30.
            var hardFloor = status.eventFloors.hard - 1;
            var nightmareFloor = status.eventFloors.nightmare - 1;

            // Each matching floor reward shows its first item, so its items list must not be
            // empty. When no reward matches, the icon stays as it was.
            foreach( var reward in status.rewards.rewardFloorPresents )
            {
                if( reward.targetNum == hardFloor )
                {
                    hardRewardIcon.gameObject.SetActive( true );
                    hardRewardIcon.setIcon( reward.items.First(), true );
                    hardRewardIcon.SetLabelColor( Color.white );
                }
                if( reward.targetNum == nightmareFloor )
                {
                    nightmareRewardIcon.gameObject.SetActive( true );
                    nightmareRewardIcon.setIcon( reward.items.First(), true );
                    nightmareRewardIcon.SetLabelColor( Color.white );
                }
            }

        }

        // 進捗を表示。進捗には４種類あります。
        // 一つ目・二つ目・三つ目の進捗を表示するバーと、最後のバーの横に居る、アイコンの伸びて光るやつ
        public void SetProgress()
        {
            var status = Singleton<GlobalDataManager>.I.m_CrusadeStatus;

            // The names shift here: normalFloor is the last floor before hard, hardFloor is the
            // last floor before nightmare, and nightmareFloor is the user's current floor.
            var normalFloor = status.eventFloors.hard - 1;
            var hardFloor = status.eventFloors.nightmare - 1;
            var nightmareFloor = status.userStatus.floor;

            if( m_GaugeRoot != null )
            {
                m_GaugeRoot.SetActive( true );
                if ( this.m_NormalFloorMax != null )
                {
                    this.m_NormalFloorMax.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CRUSADE_FLOOR_NUMBER ), normalFloor );
                }
                if ( this.m_HardFloorMax != null )
                {
                    this.m_HardFloorMax.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CRUSADE_FLOOR_NUMBER ), hardFloor );
                }
                // The normal bar is floor / normalFloor, clamped to 0..1; with hard at 31 and the
                // user on floor 45, 45/30 is clamped to 1. A divisor of 0 skips the update.
                if ( this.m_NormalGuage != null && normalFloor != 0 )
                {
                    this.m_NormalGuage.transform.localScale = new Vector3( Mathf.Max( 0, Mathf.Min( 1, nightmareFloor / (float)normalFloor ) ), 1, 1 );
                }
                if ( this.m_HardGuage != null && hardFloor - normalFloor != 0 )
                {
                    // The hard bar measures progress inside the hard range. With nightmare at 61
                    // it is (45-30)/(60-30) = 0.5, and a floor below 30 clamps to 0.
                    this.m_HardGuage.transform.localScale = new Vector3( Mathf.Max( 0, Mathf.Min( 1, ( nightmareFloor - normalFloor ) / (float)( hardFloor - normalFloor ) ) ), 1, 1 );
                }

                // ナイトメア到達前は表示しない、ナイトメア到達してたら見せてあげる
                if ( nightmareFloor > hardFloor ) this.m_NightmareGauge.transform.localScale = Vector3.one;
                else this.m_NightmareGauge.transform.localScale = Vector3.zero;
            }
        }

        /// <summary>
        /// Creates one reward icon under parent at the given scale and adds it to RewardObjs. A
        /// non-zero boxRarity shows a box with the full rewards list as dialog info. With rarity 0,
        /// exactly one reward shows that item, and any other count leaves the icon unset.
        /// </summary>
        public void GenerateIcon( int boxRarity, Transform parent, List<GlobalDataManager.Item> rewards, float scale = 1.0f )
        {
            var work = (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "UI/Prefabs/UI_TownMissionIcon" ) );
            work.transform.parent = parent;
            work.transform.localPosition = Vector3.zero;
            work.transform.localScale = Vector3.one * scale;

            //アイテム用UIに直す
            GameObjectHelper.SetLayerRecursively( work.gameObject, LayerMask.NameToLayer( "WCAT_UI" ) );

            UI_TownMissionIcon i = work.GetComponent<UI_TownMissionIcon>();

            // 宝箱の場合、レアリティを指定して宝箱を表示する
            if( boxRarity != 0 )
            {
                i.setSumIcon( boxRarity );
                i.setDialogInfo( string.Empty, string.Empty, rewards, null );
            }
            // アイテム受け取りの場合、オイルとかいうので、そのまま
            else if( rewards.Count == 1 )
            {
                i.setIcon( rewards.First(), true );
            }
            RewardObjs.Add( work );
        }

        public GameObject LocationPrefabObject
        {
            get;
            set;
        }
    }
    #endregion
}
