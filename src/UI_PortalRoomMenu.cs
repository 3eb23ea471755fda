/*
 * Runs the co-op lobby screen where a room owner and guests gather before a quest. Open resets
 * per-session state, subscribes to the match event, fills the quest labels and slots from
 * CoopManager, then broadcasts the local status. After that, Update calls UpdateUIInfo every frame
 * to gate buttons by owner or guest readiness. The change buttons hide the lobby with ScreenOut,
 * open a weapon, character or deck editor, save changes to the server and room, and come back
 * through ScreenIn. Close unsubscribes and, unless OnInvokeMatch has run, ends co-op mode and
 * cancels the room.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Message;

/// <summary>
/// ポータル編成UI Another
/// </summary>
public class UI_PortalRoomMenu : UI_PortalRoomBase {

    /// <summary>
    /// Readiness wait limit in seconds, compared against lobbyLifeTime in UpdateUIInfo. At 0 the
    /// test lobbyLifeTime &lt; 0 never holds, because lobbyLifeTime starts at 0 and only grows, so
    /// a guest's READY status never holds back the owner's ready state.
    /// </summary>
    private const float GUEST_WATING_TIME_LIMIT = 0.0f;

    //上部のラベル
    [SerializeField] UILabel missionLabel;          // ミッション名
    [SerializeField] private UILabel m_LabelBattlePoint;        // バトルポイント消費
    [SerializeField] UILabel titleLabel;            // クエスト名
    [SerializeField] UILabel clearConditionLabel;   // クリア条件（自由討伐／撃破数／敵を捕獲）
    [SerializeField] UILabel restrictLabel;         // 限定装備条件

    /// <summary>
    /// Color used for the restriction label when the current deck breaks the quest restriction;
    /// m_DefaultLabelColor is used otherwise. Both are applied only in Open.
    /// </summary>
    [SerializeField]
    public Color m_RestrictedLabelColor;

    [SerializeField]
    public Color m_DefaultLabelColor;

    [SerializeField] UILabel partyNumberLabel;      // パーティ番号

    /// <summary>
    /// Only one of the two slot hosts is shown, chosen in Open by IsCoop2p; the Slots property
    /// picks the matching array.
    /// </summary>
    [SerializeField] GameObject slotObjectsHost;    // 4Pプレイヤー情報
    [SerializeField] UI_PortalPlayer[] slotObjects; // 4Pプレイヤー情報
    [SerializeField] GameObject partySlotObjectsHost;    // 2Pプレイヤー情報
    [SerializeField] UI_PortalPlayer[] partySlotObjects; // 2Pプレイヤー情報

    //下部のボタン
    [SerializeField] UIButton decideButton;         // 決定ボタン

    [SerializeField] UIButton inviteButton;         // 招待ボタン

    [SerializeField] UISprite hostDecideLabel;      // HOST用決定ラベル
    [SerializeField] UISprite clientDecideLabel;    // GUEST用決定ラベル
    [SerializeField] UISprite leavingLabel;         // 退室ラベル
    [SerializeField] UISprite quitLabel;            // 解散ラベル

    [SerializeField] UIButton cancelButton;         // 解散ボタン

    /// <summary>
    /// Set to the computed ready flag in UpdateUIInfo, and forced off when a match starts or the
    /// room is left.
    /// </summary>
    [SerializeField] GameObject buttonSweep;        // ボタン半透明思考停止用

    //右下のボタン
    [SerializeField] UI_EmotionMenu emotionMenu;    // 表情メニュー
    [SerializeField] UIButton switchEmotionButton;  // 表情アイコン
    [SerializeField] UIButton changeCharacterButton;    // キャラ変更
    /// <summary>
    /// Each change button has a Restricted twin, and exactly one of each pair is active; Open,
    /// UpdateUIInfo and LeaveRoomMenu choose which one through IsEnableChangeButton.
    /// </summary>
    [SerializeField] UIButton changeCharacterButtonRestricted;    // キャラ変更
    [SerializeField] UIButton changeWeaponButton;       // 武器変更
    [SerializeField] UIButton changeWeaponButtonRestricted;       // 武器変更
    [SerializeField] UIButton changePartyButton;        // パーティ編成
    [SerializeField] UIButton changePartyButtonRestricted;        // パーティ変更

    //2P/4Pレイアウト
    [SerializeField] private GameObject coop4ChangeButtons;     // 4P用変更ボタン
    [SerializeField] private GameObject coop2pChangeButtons;    // 2P用変更ボタン

    //オンライン募集ボタン
    [SerializeField] private UISprite coop4OnlineButtonSprite;  // オンラインボタンの画像
    [SerializeField] private UIButton coop4OnlineButtons;           // オンラインボタン
    [SerializeField] private UISprite coop2pOnlineButtonSprite; // オンラインボタンの画像
    [SerializeField] private UIButton coop2pOnlineButtons;      // オンラインボタン
    [SerializeField] private UI_PortalOpenOnlineDialog openOnlineDialog;
    /// <summary>
    /// Seconds since Open, advanced by Time.deltaTime in Update while co-op mode is on.
    /// </summary>
    private float lobbyLifeTime = 0.0f;
    /// <summary>
    /// Cooldown in seconds after online recruitment starts. OpenOnline copies it into
    /// onlineButtonTimer, and UpdateUIInfo re-enables the owner's online buttons only after that
    /// timer runs out.
    /// </summary>
    private float onlineButtonRefreshTime = 5.0f;
    /// <summary>
    /// Counts down in Update by TimeManager's DeltaTime3D and only while positive. Example: set to
    /// 5, it reaches or passes 0 after about five seconds of frames, and from then on the owner's
    /// buttons can come back.
    /// </summary>
    private float onlineButtonTimer = 0.0f;

    // ペア常時呼び掛け中のメッセージ
    [SerializeField] private GameObject[] privateMessage = new GameObject[4];
    [SerializeField] private GameObject[] publishMessage = new GameObject[4];
    [SerializeField] private UILabel[] publishMessageLabel = new UILabel[4];

    /// <summary>
    /// The four-player arrays are indexed 0 to 3 in UpdateSlotMessage; the two-player arrays are
    /// touched only for indices 0 and 1, so each array needs at least that many entries.
    /// </summary>
    [SerializeField] private GameObject[] privateMessage2p = new GameObject[2];
    [SerializeField] private GameObject[] publishMessage2p = new GameObject[2];
    [SerializeField] private UILabel[] publishMessage2pLabel = new UILabel[2];

    /// <summary>
    /// Set by the first OnInvokeMatch call so that later calls return early; reset only in Open.
    /// </summary>
    private bool bStartWait = false;           // 退室キャンセル待機
    /// <summary>
    /// Set by LeaveRoomMenu. While it is true, Update stops calling UpdateUIInfo, which would
    /// otherwise turn back on the buttons LeaveRoomMenu just disabled. Reset in Open.
    /// </summary>
    private bool bCalcelWait = false;           // 退室キャンセル待機

    // ポジティブ進行
    private bool bPositiveClose = false;

    // 親
    public UI_Portal_Old Owner { get; set; }
    
    // 武器リスト
    GameObject weaponEditObject = null;
    // アクセサリーリスト
    GameObject accessoryEquipObject = null;

    // キャラ変更リスト
    GameObject charaSelectObject = null;
    // ユニットの編成リスト
    UI_UnitMenu unitMenu = null;
    /// <summary>
    /// Created on each press in OnButtonCardEdit and destroyed when that list closes. OnInvokeMatch
    /// closes it if it is still active. Unity's == treats a destroyed component as null, so a stale
    /// reference is skipped there.
    /// </summary>
    UI_UnitEditList unitEditList = null;

    [SerializeField]
    private UI_PortalLeaderSkill m_UILeaderSkill = null;

    //--------------------------------------------

    static string READ_FLG_ONLINE_MATCHING = "online_match_first";

    /// <summary>
    /// Returns the four-slot array when the game type is Coop4, otherwise the two-slot party array.
    /// Every loop over slots uses this length and indexes SlotList with the same index, so SlotList
    /// must be at least as long.
    /// </summary>
    public UI_PortalPlayer[] Slots
    { get { return (Singleton<CoopManager>.I.gameType == CoopManager.GameType.Coop4) ? this.slotObjects : this.partySlotObjects; } }

    //--------------------------------------------

    OpenSlotType openSlotType = OpenSlotType.NONE;
    /// <summary>
    /// Kind of online recruitment that is running: NONE until OpenOnline, RANDOM for open matching,
    /// FOLLOW for followers only. It picks the waiting text in UpdateSlotMessage and the branch
    /// taken in OpenOnline.
    /// </summary>
    public enum OpenSlotType
    {
        NONE,
        RANDOM,
        FOLLOW
    }

    /// <summary>
    /// At most one invite panel exists. OpenInviteToMulti destroys the previous one before creating
    /// another, and both its close callback and Close destroy it and clear this field.
    /// </summary>
    UI_InviteToMulti inviteToMulti;

    // Use this for initialization
    void Start()
    {
        // Emotion and stamp picks are forwarded to the room through OnEmotion and OnStamp.
        emotionMenu.EmotionCallBack = OnEmotion;
        emotionMenu.StampCallBack = OnStamp;

        emotionMenu.isAutoClose = false;

        // Hides the leader skill panel while the emotion menu is open and shows it again after the
        // menu closes, so the two never overlap. Both callbacks do nothing when no panel is
        // assigned.
        emotionMenu.m_OnPreOpen = () =>
        {
            if (m_UILeaderSkill != null)
            {
                m_UILeaderSkill.SetShow(false);
            }
        };

        emotionMenu.m_OnPostClose = () =>
        {
            if (m_UILeaderSkill != null)
            {
                m_UILeaderSkill.SetShow(true);
            }
        };
    }

    //--------------------------------------------

    /// <summary>
    /// 開く
    /// </summary>
    public void Open()
    {
        // 変数初期化
        openSlotType = OpenSlotType.NONE;
        // Resetting the per-session state lets the same component be reopened after Close.
        // lobbyLifeTime restarts so the readiness wait counts from this opening.
        this.lobbyLifeTime = 0.0f;
        Singleton<CoopManager>.I.IsCoop = true;
        // Paired with the -= in Close. If Open runs twice without Close, the handler is registered
        // twice, but bStartWait makes the second call return early.
        Singleton<CoopManager>.I.OnInvokeMatch += this.OnInvokeMatch;
        Singleton<CoopManager>.I.buddySlot = null;
        Singleton<CoopManager>.I.buddyPlayer = null;
        this.bStartWait = false;
        this.bCalcelWait = false;
        bPositiveClose = false;

        bShowRefreshRoomCallbackDialog = false;

        // ボタン
        this.decideButton.collider.enabled = this.decideButton.isEnabled = true;
        // Along with decide, the invite and cancel buttons are turned back on here, undoing the
        // disabling done by OnInvokeMatch or LeaveRoomMenu in an earlier session.
        this.inviteButton.collider.enabled = this.inviteButton.isEnabled = true;
        this.cancelButton.collider.enabled = this.cancelButton.isEnabled = true;

        // The invite button is hidden whenever the room has a user lobby.
        if (Singleton<CoopManager>.I.RoomInfo != null && Singleton<CoopManager>.I.RoomInfo.userLobby != null)
        {
            inviteButton.gameObject.SetActive(false);
        }

        this.leavingLabel.gameObject.SetActive(true);
        this.quitLabel.gameObject.SetActive(false);
        this.openOnlineDialog.gameObject.SetActive(false);

        // A guest joining an existing room may have no selected quest, so one is built from the
        // room's quest info. The label code below reads Owner.SelectQuest fields without null
        // checks.
        if (Owner.SelectQuest == null)
        {
            Owner.SetSelectQuest(createCoopQuestModel());
        }

        // Exactly one button of each change pair is shown and enabled, depending on whether the
        // quest restriction allows changes.
        if (IsEnableChangeButton())
        {
            this.changeCharacterButton.gameObject.SetActive(true);
            this.changeWeaponButton.gameObject.SetActive(true);
            this.changePartyButton.gameObject.SetActive(true);

            this.changeCharacterButton.collider.enabled = this.changeCharacterButton.isEnabled = true;
            this.changeWeaponButton.collider.enabled = this.changeWeaponButton.isEnabled = true;
            this.changePartyButton.collider.enabled = this.changePartyButton.isEnabled = true;

            this.changeCharacterButtonRestricted.gameObject.SetActive(false);
            this.changeWeaponButtonRestricted.gameObject.SetActive(false);
            this.changePartyButtonRestricted.gameObject.SetActive(false);
        }
        else
        {
            this.changeCharacterButton.gameObject.SetActive(false);
            this.changeWeaponButton.gameObject.SetActive(false);
            this.changePartyButton.gameObject.SetActive(false);
            this.changeCharacterButtonRestricted.gameObject.SetActive(true);
            this.changeWeaponButtonRestricted.gameObject.SetActive(true);
            this.changePartyButtonRestricted.gameObject.SetActive(true);

            this.changeCharacterButtonRestricted.collider.enabled = this.changeCharacterButtonRestricted.isEnabled = true;
            this.changeWeaponButtonRestricted.collider.enabled = this.changeWeaponButtonRestricted.isEnabled = true;
            this.changePartyButtonRestricted.collider.enabled = this.changePartyButtonRestricted.isEnabled = true;
        }

        //オンライン募集ボタン

        //オートマッチ可能時のみ処理
        if(Singleton<CoopManager>.I.isAutoMatchingOpen)
        {
            // Resets the sprite to the normal online look; OpenOnline switches it to the green
            // variant for follow recruitment.
            coop2pOnlineButtonSprite.spriteName = "btn_online_open";
            coop4OnlineButtonSprite.spriteName = "btn_online_open";

            // In this block only the room owner gets a visible, clickable online button.
            coop2pOnlineButtons.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
            coop4OnlineButtons.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());

            coop2pOnlineButtons.collider.enabled = coop2pOnlineButtons.isEnabled = Singleton<CoopManager>.I.IsRoomOwner();
            coop4OnlineButtons.collider.enabled = coop4OnlineButtons.isEnabled = Singleton<CoopManager>.I.IsRoomOwner();
        }
        else
        {
            coop2pOnlineButtons.gameObject.SetActive(false);
            coop4OnlineButtons.gameObject.SetActive(false);
        }

        // Shown at first; UpdateUIInfo further down sets it to the real ready state.
        buttonSweep.SetActive(true);

        // クエスト面情報
        if (Owner.SelectMission != null)
        {
            missionLabel.text = Owner.SelectMission.name;
        }
        else if(Owner.SelectEventMission != null)
        {
            missionLabel.text = Owner.SelectEventMission.name;
        }

        // Formats the team battle point cost of the selected quest into the localized message.
        this.m_LabelBattlePoint.text = string.Format(
                Singleton<MessageManager>.I.GetMessage(Common_msg.QUEST_BATTLE_POINT), 
                Owner.SelectQuest.teamBp.ToString());

        titleLabel.text = Owner.SelectQuest.name;
        clearConditionLabel.text = Owner.SelectQuest.clearRequirement;
        restrictLabel.text = string.Empty;
        // The restriction label is filled only when the quest has restriction text. Otherwise it
        // stays empty, and its color and tween keep whatever they had before.
        if(Owner.SelectQuest.restrict != null && !string.IsNullOrEmpty(Owner.SelectQuest.restrict.text))
        {
            restrictLabel.text = string.Format(
                Singleton<MessageManager>.I.GetMessage(Common_msg.QUEST_RESTRICT_CONDITION),
                Owner.SelectQuest.restrict.text);

            bool isRestricted = false;
            QuestRestrict restrict = Owner.SelectQuest.restrict;
            if(restrict != null)
            {
                // deckNo is checked against the deck count. A number out of range leaves
                // isRestricted false, so the label gets the default color.
                int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
                if(deckNo < Singleton<GlobalDataManager>.I.m_Player.decks.Count)
                {
                    DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.decks[deckNo];
                    // Four-player rooms test only the leader unit in hand against the restriction;
                    // other rooms test the whole deck.
                    if(Singleton<CoopManager>.I.IsCoop4)
                    {
                        if(Owner.SelectQuest.restrict.IsUnitRestricted(deck.HandLeaderUnit, deck))
                        {
                            isRestricted = true;
                        }
                    }
                    else
                    {
                        if(Owner.SelectQuest.restrict.IsDeckRestricted(deck))
                        {
                            isRestricted = true;
                        }
                    }
                }
            }
            if(isRestricted)
            {
                restrictLabel.color = this.m_RestrictedLabelColor;
                // Enabling the TweenAlpha makes the label blink while the deck is restricted. The
                // label object is expected to carry that component.
                restrictLabel.GetComponent<TweenAlpha>().enabled = true;
            }
            else
            {
                restrictLabel.color = this.m_DefaultLabelColor;
                restrictLabel.GetComponent<TweenAlpha>().enabled = false;
            }
        }
        if (Singleton<CoopManager>.I.RoomInfo != null && Singleton<CoopManager>.I.RoomInfo.userLobby != null)
        {
            partyNumberLabel.text = Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber;
        }

        // The two-player host is shown for 2p rooms and the four-player host for all others,
        // matching the array the Slots property returns.
        this.partySlotObjectsHost.SetActive(Singleton<CoopManager>.I.IsCoop2p);
        this.slotObjectsHost.SetActive(!Singleton<CoopManager>.I.IsCoop2p);
        // Every slot starts as an empty public slot; RefreshRoomInfo right after fills in the
        // joined players.
        for (int i = 0; i < this.Slots.Length; ++i)
        {
            this.Slots[i].Open();
            this.Slots[i].Setup(UI_PortalPlayer.Style.PublicSlot, null);
        }

        if (Singleton<StampManager>.IsValid())
        {
            Singleton<StampManager>.I.SetupRoomStamp(Slots);
        }

        // Slots are filled first, then UpdateUIInfo sets the buttons from readiness, and only then
        // is the local status broadcast so other members see it.
        RefreshRoomInfo();
        UpdateUIInfo();
        SendClientStatus();

        Owner.m_RoomInfo.AnimateFromBackWard(() =>
        {
        });

        // Periodic refreshing stops again in Close, ScreenOut and OnInvokeMatch.
        this.StartRefreshRoomInfo();

        // ボタン制御
        this.hostDecideLabel.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
        this.clientDecideLabel.gameObject.SetActive(!Singleton<CoopManager>.I.IsRoomOwner());

        // サウンド
        if(Singleton<CoopManager>.IsValid() && !string.IsNullOrEmpty(Singleton<CoopManager>.I.bgmNameLobby))
        {
            // コオプポータル用BGMが存在する場合は使用する
            Singleton<SoundManager>.I.Play(Singleton<CoopManager>.I.bgmNameLobby);
        }
        else
        {
            // ない場合はユニオンストライクBGMを使用
            Singleton<SoundManager>.I.Play(SoundManager.BGM.Song_Portal);
        }

        //2P/4Pレイアウト
        if (Singleton<CoopManager>.I.IsCoop2p)
        {
            // The 2p room shows the two-player change buttons; every other room shows the
            // four-player set.
            coop4ChangeButtons.SetActive(false);
            coop2pChangeButtons.SetActive(true);
        }
        else
        {
            coop4ChangeButtons.SetActive(true);
            coop2pChangeButtons.SetActive(false);
        }

        //オートマッチ可能時のみ処理
        if(Singleton<CoopManager>.I.isAutoMatchingOpen)
        {
            // Runs after the owner-only block earlier in Open, so when auto matching is open both
            // online buttons are made active here for either role. For a guest, UpdateUIInfo then
            // sets their active state back to the owner check.
            coop2pOnlineButtons.gameObject.SetActive(true);
            coop4OnlineButtons.gameObject.SetActive(true);
        }
        else
        {
            coop2pOnlineButtons.gameObject.SetActive(false);
            coop4OnlineButtons.gameObject.SetActive(false);
        }

        if (emotionMenu != null)
        {
            // Loads the lobby stamp set into the emotion menu.
            emotionMenu.SetStampButtons(StampData.DeckType.Lobby);
        }
    }

    /// <summary>
    /// Open時、とあるクエストへ入るためのクエスト情報作成
    /// </summary>
    /// <returns></returns>
    private CoopQuestModel.Quest createCoopQuestModel()
    {
        // Builds a quest model from the room's server quest info. It copies the identifying and
        // display fields and zeroes list-specific ones such as listId, appear, teamExp and
        // difficulty. With no quest info it returns an empty model, so the labels read its default
        // fields.
        CoopQuestModel.Quest res = new CoopQuestModel.Quest();
        if (Singleton<CoopManager>.I.RoomInfo.questInfo == null)
        {
            return res;
        }

        QuestModel.Param questInfo = Singleton<CoopManager>.I.RoomInfo.questInfo;
        res.questId = questInfo.questId;
        res.listId = 0;
        res.appear = 0;
        res.name = questInfo.name;
        res.teamExp = 0;
        res.teamBp = questInfo.teamBp;
        res.talkEventName = null;
        res.clearRequirement = questInfo.clearRequirement;
        res.difficulty = 0;
        res.questStatus = questInfo.questStatus;
        res.restrict = questInfo.restrict;
        // Monster and reward lists are appended to the new model's lists, so those lists must
        // start non-null. Rewards are copied only when HasRewardList reports some.
        res.monsterData.AddRange(questInfo.monsterData);
        if (questInfo.HasRewardList)
        {
            res.rewardList.AddRange(questInfo.rewardList);
        }
        return res;
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close()
    {
        // Refreshing stops first so periodic updates don't touch slots while the overlays and
        // slots are torn down.
        openSlotType = OpenSlotType.NONE;
        StopRefreshRoomInfo();

        // Each editor overlay that is still open is destroyed and its field cleared, so the next
        // Open starts without leftovers.
        if (null != weaponEditObject)
        {
            GameObject.Destroy(weaponEditObject);
            weaponEditObject = null;
        }

        if (null != accessoryEquipObject)
        {
            GameObject.Destroy(accessoryEquipObject);
            accessoryEquipObject = null;
        }

        if (null != charaSelectObject)
        {
            GameObject.Destroy(charaSelectObject);
            charaSelectObject = null;
        }

        if(null != inviteToMulti)
        {
            GameObject.Destroy(inviteToMulti.gameObject);
            inviteToMulti = null;
        }

        // Removes this player's own invite code from CoopManager when leaving the lobby.
        Singleton<CoopManager>.I.DeleteInviteCodeMine();

        for (int i = 0; i < this.Slots.Length; ++i)
        {
            this.Slots[i].Close();
        }

        // 通知系
        if (Singleton<StampManager>.IsValid())
        {
            Singleton<StampManager>.I.InitStamps();
        }

        // With no match invoked, the player is leaving. Co-op mode ends, so Update returns at once
        // from then on, and the room is cancelled; a false result sends the game to the fatal
        // scene. After OnInvokeMatch the room is kept for the match.
        if (!bPositiveClose)
        {
            Singleton<CoopManager>.I.IsCoop = false;

            // 解散する前に呼ぶ
            Singleton<CoopManager>.I.CancelRoom((ret) =>
            {
                if (false == ret)
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }
            });
        }
        // Unsubscribes last, pairing with the += in Open.
        Singleton<CoopManager>.I.OnInvokeMatch -= this.OnInvokeMatch;        
    }

    /// <summary>
    /// スロットのインデックスを取得
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public int getSlotIndex(UI_PortalPlayer obj)
    {
        // Returns -1 when the object is not in the current layout's slot array.
        return Array.IndexOf(this.Slots, obj);
    }

    // Update is called once per frame
    void Update()
    {
        // Once Close has ended co-op mode, Update does nothing, including both timers.
        if (!Singleton<CoopManager>.I.IsCoop)
        {
            return;
        }

        //オンライン募集ボタンのカウントを進める
        if(onlineButtonTimer > 0)
        {
            // Counts down the recruitment cooldown that OpenOnline sets; UpdateUIInfo reads it.
            onlineButtonTimer -= Singleton<TimeManager>.I.DeltaTime3D;
        }

        // Until the local client appears in CoopManager, no UI update or lobby time counting
        // happens.
        CoopManager.ClientInfo localClientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
        if (localClientInfo == null)
        {
            return; // 自分が存在しない
        }

        // Skipped after the local client has started, or while leaving, so UpdateUIInfo cannot
        // re-enable buttons that OnInvokeMatch or LeaveRoomMenu disabled.
        if (localClientInfo.status != CoopManager.ClientStatus.START && false == this.bCalcelWait)
        {
            // スタート済でない上に、退室キャンセル待機中でもなければ更新
            UpdateUIInfo();
        }
        // Measures how long the lobby has been open; compared with the guest waiting limit in
        // UpdateUIInfo.
        lobbyLifeTime += Time.deltaTime;
    }

    /// <summary>
    /// Recomputes the button states from CoopManager on each call. The owner branch counts applied
    /// slots to decide whether a start is possible; the guest branch keys everything on whether the
    /// local status is still WAIT. Both then refresh the leader skill panel and the slot messages.
    /// </summary>
    private void UpdateUIInfo()
    {
        // 各種ボタンを制御
        if (Singleton<CoopManager>.I.IsRoomOwner())
        {
            // 自分が部屋の製作者
            bool ready = true;
            // Counts APPLIED slots, including the owner's own.
            int playerCount = 0;
            foreach (CoopManager.SlotInfo slotInfo in Singleton<CoopManager>.I.SlotList)
            {
                if (slotInfo.status == RoomModel.SlotInfo.Status.APPLIED)
                {
                    ++playerCount;
                    // Breaks on the first guest who is not ready while the waiting limit applies;
                    // with the limit at 0, this branch is never taken.
                    if (this.lobbyLifeTime < GUEST_WATING_TIME_LIMIT && slotInfo.clientInfo.status != CoopManager.ClientStatus.READY)
                    {
                        // 準備完了待ち
                        ready = false;
                        break;
                    }
                }
            }
            // 1P固定の人がいる状態で、自分一人でも始められる
            if (Owner.SelectQuest.IsAlone)
            {
                // A solo-capable quest can start regardless of other players. Otherwise at least
                // two applied slots are needed: an owner alone gives playerCount 1, so ready
                // becomes false.
                ready = true;
            }
            else
            {
                // 他のプレイヤーがいない場合は開始できない
                ready &= (1 < playerCount);
            }

            //オートマッチ待機システム
            if (Singleton<CoopManager>.I.availableNum != 0 && onlineButtonTimer <= 0)
            {
                // The online buttons come back only when CoopManager reports a nonzero
                // availableNum and the recruitment cooldown has run out. Nothing in this branch
                // disables them again.
                coop2pOnlineButtons.collider.enabled = coop2pOnlineButtons.isEnabled = true;
                coop4OnlineButtons.collider.enabled = coop4OnlineButtons.isEnabled = true;
            }
            // The owner's decide button stays enabled even when not ready. buttonSweep shows the
            // ready state, and OnButtonDecide asks for confirmation through CheckUsersReady.
            decideButton.collider.enabled = decideButton.isEnabled = true;

            buttonSweep.SetActive(ready);
        }
        else
        {
            // 自分はゲストとして参加している
            var localClientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
            // For a guest, ready means the local status is still WAIT, i.e. decide has not been
            // pressed yet. In that state it enables decide, the change buttons and the online
            // buttons. After decide (READY) they are all disabled until cancel puts the status
            // back.
            bool ready = localClientInfo != null && CoopManager.ClientStatus.WAIT == localClientInfo.status;

            //もしRoomInfo.questInfoがnullだったら、サーバーから貰ったクエスト情報からQuestModel.Paramを作成して入れ込んでおく。
            if(Owner.SelectQuest == null)
            {
                // Covers a guest whose selected quest is still missing after Open.
                Owner.SetSelectQuest(createCoopQuestModel());
            }

            decideButton.collider.enabled = decideButton.isEnabled = ready;
            buttonSweep.SetActive(ready);

            //ゲストの場合は準備状態によってキャラ変更、武器変更、キャラ編成を操作可能にする
            if(IsEnableChangeButton())
            {
                this.changeCharacterButton.gameObject.SetActive(true);
                this.changeWeaponButton.gameObject.SetActive(true);
                this.changePartyButton.gameObject.SetActive(true);

                changeCharacterButton.collider.enabled = changeCharacterButton.isEnabled = ready;
                changeWeaponButton.collider.enabled = changeWeaponButton.isEnabled = ready;
                changePartyButton.collider.enabled = changePartyButton.isEnabled = ready;

                this.changeCharacterButtonRestricted.gameObject.SetActive(false);
                this.changeWeaponButtonRestricted.gameObject.SetActive(false);
                this.changePartyButtonRestricted.gameObject.SetActive(false);
            }
            else
            {
                this.changeCharacterButton.gameObject.SetActive(false);
                this.changeWeaponButton.gameObject.SetActive(false);
                this.changePartyButton.gameObject.SetActive(false);
                this.changeCharacterButtonRestricted.gameObject.SetActive(true);
                this.changeWeaponButtonRestricted.gameObject.SetActive(true);
                this.changePartyButtonRestricted.gameObject.SetActive(true);

                this.changeCharacterButtonRestricted.collider.enabled = this.changeCharacterButtonRestricted.isEnabled = ready;
                this.changeWeaponButtonRestricted.collider.enabled = this.changeWeaponButtonRestricted.isEnabled = ready;
                this.changePartyButtonRestricted.collider.enabled = this.changePartyButtonRestricted.isEnabled = ready;
            }

            //オートマッチ可能時のみ処理
            if(Singleton<CoopManager>.I.isAutoMatchingOpen)
            {
                coop2pOnlineButtons.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
                coop4OnlineButtons.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());

                coop2pOnlineButtons.collider.enabled = coop2pOnlineButtons.isEnabled = ready;
                coop4OnlineButtons.collider.enabled = coop4OnlineButtons.isEnabled = ready;
            }
            else
            {
                coop2pOnlineButtons.gameObject.SetActive(false);
                coop4OnlineButtons.gameObject.SetActive(false);
            }

            // In WAIT the cancel button shows the leave label; in READY it shows the other label.
            // This matches OnButtonCancel, which turns READY back into WAIT instead of leaving.
            this.leavingLabel.gameObject.SetActive(ready);
            this.quitLabel.gameObject.SetActive(!ready);

            //更新
            UI_PortalPlayer slot = this.Slots[localClientInfo.slotIndex];
            slot.Setup(slot.StyleType, localClientInfo);
        }

        //左集結隊インデックス
        {
            if(m_UILeaderSkill != null)
            {
                // The do/while(false) works as a block that can be left with break. Any missing
                // link from CoopManager down to slot 0's lobby player hides the panel and skips
                // the rest.
                do
                {
                    if(!Singleton<CoopManager>.IsValid())
                    {
                        m_UILeaderSkill.gameObject.SetActive(false);
                        break;
                    }
                    if(Singleton<CoopManager>.I.SlotList == null)
                    {
                        m_UILeaderSkill.gameObject.SetActive(false);
                        break;
                    }
                    if(Singleton<CoopManager>.I.SlotList.Length == 0)
                    {
                        m_UILeaderSkill.gameObject.SetActive(false);
                        break;
                    }
                    if(Singleton<CoopManager>.I.SlotList[0] == null)
                    {
                        m_UILeaderSkill.gameObject.SetActive(false);
                        break;
                    }
                    if(Singleton<CoopManager>.I.SlotList[0].lobbyPlayer == null)
                    {
                        m_UILeaderSkill.gameObject.SetActive(false);
                        break;
                    }
                    // The panel is shown once slot 0 has a lobby player. If that player has no
                    // unit, the panel stays visible without being reopened.
                    m_UILeaderSkill.gameObject.SetActive(true);

                    UnitModel.Param unit = Singleton<CoopManager>.I.SlotList[0].lobbyPlayer.unit;
                    if(unit == null)
                    {
                        break;
                    }
                    m_UILeaderSkill.Open(unit);
                } while(false);
            }
        }

        // Refreshes the per-slot public and private recruitment messages on every UI update.
        UpdateSlotMessage();
    }

    /// <summary>
    /// マッチング開始
    /// </summary>
    private void OnInvokeMatch()
    {
        // Set before the duplicate check so that any later Close keeps the room and co-op mode for
        // the match instead of cancelling them.
        this.bPositiveClose = true;

        // 重複処理防止
        if (this.bStartWait)
        {
            return;
        }
        this.bStartWait = true;

        // リフレッシュ停止
        this.StopRefreshRoomInfo();

        // 編成リスト経由で開いたのだとしたら閉じる。
        if(unitEditList != null && unitEditList.isActiveAndEnabled == true)
        {
            // Closes a deck list still open from OnButtonCardEdit. A list that is already
            // destroyed compares equal to null in Unity and is skipped.
            unitEditList.Close(false);
        }

        // ボタン無効化
        this.decideButton.collider.enabled = this.decideButton.isEnabled = false;
        // Along with decide, invite and cancel are locked so the player can neither start again
        // nor leave while the match begins.
        this.inviteButton.collider.enabled = this.inviteButton.isEnabled = false;
        this.cancelButton.collider.enabled = this.cancelButton.isEnabled = false;

        // Hides the ready overlay together with the locked buttons.
        this.buttonSweep.SetActive(false);
    }

    /// <summary>
    /// 決定ボタン
    /// </summary>
    private void OnButtonDecide()
    {
        // For the owner, rooms whose createPartyVersion is 1 or above go through CheckUsersReady,
        // then PrepareInvokeMatch with a waiting message. Lower versions start at once with
        // InvokeMatchStart.
        if (Singleton<CoopManager>.I.IsRoomOwner())
        {
            if(Singleton<CoopManager>.I.RoomInfo.userLobby.createPartyVersion >= 1)
            {
                CheckUsersReady(() =>
                {
                    Singleton<CoopManager>.I.PrepareInvokeMatch();
                    UI_WaitStatusDialog.ShowConfirmWaitingMessage();
                });
            }
            else
            {
                // 決定ボタンを押すと始まる
                Singleton<CoopManager>.I.InvokeMatchStart();
            }
        }
        else
        {
            // 自分の状態を準備完了へ
            CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
            // For a guest, marks the local client READY, redraws so decide and the change buttons
            // turn off, then broadcasts the new status.
            clientInfo.status = CoopManager.ClientStatus.READY;
            UpdateUIInfo();
            SendClientStatus();
        }
    }

    /// <summary>
    /// Compares the APPLIED slots with those that are also READY. If any applied member is not
    /// ready, a Yes/No dialog asks whether to start anyway, and onComplete runs only on Yes;
    /// otherwise onComplete runs at once. Example: 3 applied and 2 ready gives 2 &lt; 3, so the
    /// dialog shows. The owner's slot counts as well.
    /// </summary>
    private void CheckUsersReady(System.Action onComplete)
    {
        var slots = Singleton<CoopManager>.I.SlotList;
        int activeNum = slots.Where(slot => slot.status == RoomModel.SlotInfo.Status.APPLIED).Count();

        slots = Singleton<CoopManager>.I.SlotList;
        int readyNum = slots.Where(slot => slot.status == RoomModel.SlotInfo.Status.APPLIED &&
                                           slot.clientInfo.status == CoopManager.ClientStatus.READY).Count();

        if(readyNum < activeNum)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Common_msg.COOP_CONFIRM_READY_START), (sel) =>
            {
                if(sel == Dialog.Result.Yes)
                {
                    onComplete();
                }
            });
        }
        else
        {
            onComplete();
        }
    }

    /// <summary>
    /// 招待
    /// </summary>
    private void OnButtonInvite()
	{
        OpenInviteToMulti();
    }

    /// <summary>
    /// Replaces any open invite panel with a new one, parented under this menu at zero position and
    /// unit scale. Its close callback destroys it and clears the field.
    /// </summary>
    private void OpenInviteToMulti()
    {        
        if(null != inviteToMulti)
        {
            GameObject.Destroy(inviteToMulti.gameObject);
        }

        // Loads the invite panel prefab from Resources and creates a copy of it.
        GameObject instance = Instantiate(Resources.Load("UI/Prefabs/UI_InviteToMulti")) as GameObject;
        instance.transform.parent = this.transform;
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;
        inviteToMulti = instance.GetComponent<UI_InviteToMulti>();

        inviteToMulti.Open(() => 
        {
            GameObject.Destroy(inviteToMulti.gameObject);
            inviteToMulti = null;
        });
    }

    /// <summary>
    /// 解散
    /// </summary>
    private void OnButtonCancel()
    {
        // A guest in READY only steps back to WAIT and broadcasts it. An owner, or a guest still
        // in WAIT, leaves the room.
        var clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
        if (false == clientInfo.isOwner && clientInfo.status == CoopManager.ClientStatus.READY)
        {
            // ゲストの準備完了解除
            clientInfo.status = CoopManager.ClientStatus.WAIT;
            UpdateUIInfo();
            SendClientStatus();
        }
        else
        {
            // お部屋解散
            this.LeaveRoomMenu();
        }
    }

    /// <summary>
    /// Locks every button for the leave, then returns to the previous place and restores the
    /// previous BGM. bCalcelWait is raised first so Update stops calling UpdateUIInfo, which would
    /// switch the buttons back on.
    /// </summary>
    protected override void LeaveRoomMenu()
    {
        this.bCalcelWait = true;

        // ボタン無効化
        this.decideButton.collider.enabled = this.decideButton.isEnabled = false;
        this.inviteButton.collider.enabled = this.inviteButton.isEnabled = false;
        this.cancelButton.collider.enabled = this.cancelButton.isEnabled = false;

        this.buttonSweep.SetActive(false);

        // Whichever twin of each change button is active stays visible but disabled.
        if (IsEnableChangeButton())
        {
            this.changeCharacterButton.gameObject.SetActive(true);
            this.changeWeaponButton.gameObject.SetActive(true);
            this.changePartyButton.gameObject.SetActive(true);

            this.changeCharacterButton.collider.enabled = this.changeCharacterButton.isEnabled = false;
            this.changeWeaponButton.collider.enabled = this.changeWeaponButton.isEnabled = false;
            this.changePartyButton.collider.enabled = this.changePartyButton.isEnabled = false;

            this.changeCharacterButtonRestricted.gameObject.SetActive(false);
            this.changeWeaponButtonRestricted.gameObject.SetActive(false);
            this.changePartyButtonRestricted.gameObject.SetActive(false);
        }
        else
        {
            this.changeCharacterButton.gameObject.SetActive(false);
            this.changeWeaponButton.gameObject.SetActive(false);
            this.changePartyButton.gameObject.SetActive(false);
            this.changeCharacterButtonRestricted.gameObject.SetActive(true);
            this.changeWeaponButtonRestricted.gameObject.SetActive(true);
            this.changePartyButtonRestricted.gameObject.SetActive(true);

            this.changeCharacterButtonRestricted.collider.enabled = this.changeCharacterButtonRestricted.isEnabled = false;
            this.changeWeaponButtonRestricted.collider.enabled = this.changeWeaponButtonRestricted.isEnabled = false;
            this.changePartyButtonRestricted.collider.enabled = this.changePartyButtonRestricted.isEnabled = false;
        }

        //オートマッチ可能時のみ処理
        if(Singleton<CoopManager>.I.isAutoMatchingOpen)
        {
            coop2pOnlineButtons.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());
            coop4OnlineButtons.gameObject.SetActive(Singleton<CoopManager>.I.IsRoomOwner());

            coop2pOnlineButtons.collider.enabled = coop2pOnlineButtons.isEnabled = false;
            coop4OnlineButtons.collider.enabled = coop4OnlineButtons.isEnabled = false;
        }
        else
        {
            coop2pOnlineButtons.gameObject.SetActive(false);
            coop4OnlineButtons.gameObject.SetActive(false);
        }

        // Goes back to the place the portal came from; the room itself is cancelled later in
        // Close, because bPositiveClose is still false.
        Owner.ChangePlace(Owner.PreviousPlace);
        Singleton<SoundManager>.I.Play(Singleton<SoundManager>.I.m_PrevBgm);
    }

    /// <summary>
    /// リストの情報を更新
    /// </summary>
	override protected void RefreshRoomInfo()
	{
        // Walks the slots and sets each one to an empty public slot (WAITING) or a joined player
        // (APPLIED); other statuses leave the slot unchanged. Once an APPLIED slot without a UI
        // background effect is reached, every later APPLIED player has resonanceSEName cleared.
        // Example: slots 0 and 1 applied, slot 0 without effect: slot 0 keeps its sound and slot 1
        // loses it.
        bool hasBGEffect = false; // 1P以外に効果は必要ない
        for (int i = 0; i < this.Slots.Length; ++i)
        {
            // SlotList is indexed by the Slots position, so it must be at least as long as the
            // current layout.
            var status = Singleton<CoopManager>.I.SlotList[i].status;
            switch (status)
            {
                case RoomModel.SlotInfo.Status.WAITING:
                    this.Slots[i].Setup(UI_PortalPlayer.Style.PublicSlot, null);
                    break;

                case RoomModel.SlotInfo.Status.APPLIED:
                    {
                        CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;

                        if (hasBGEffect)
                        {
                            // この人以降でエフェクトは発生させない
                            clientInfo.resonanceSEName = string.Empty;
                        }
                        else if(false == this.Slots[i].HasBGEffect)
                        {
                            // 他に誰もエフェクトを持っていない、有効なプレイヤー
                            hasBGEffect = true;
                        }
                        this.Slots[i].Setup(UI_PortalPlayer.Style.Join, clientInfo);
                    }
                    break;
            }
        }
    }

    //--------------------------------------------

    private void OnButtonPlayer1()
    {

    }

    private void OnButtonPlayer2()
    {

    }

    private void OnButtonPlayer3()
    {

    }

    private void OnButtonPlayer4()
    {

    }

    /// <summary>
    /// Does nothing without a valid, connected socket. Otherwise it broadcasts the emotion to the
    /// room as an action id.
    /// </summary>
    private void OnEmotion(Refer.EmotionType emotionType)
    {
        if (!Singleton<ValnetixWebSocket>.IsValid())
        {
            return;
        }
        if (!Singleton<ValnetixWebSocket>.I.IsConnected())
        {
            return;
        }

        Coop_Model_ClientAction sendPacket = new Coop_Model_ClientAction();
        // The enum value itself is sent as the integer action id.
        sendPacket.actionId = (int)emotionType;
        Singleton<CoopManager>.I.SendRoomPacketBroadcast<Coop_Model_ClientAction>(sendPacket, true, true);
    }

    /// <summary>
    /// Does nothing without a valid StampManager; otherwise StampManager sends the chosen stamp to
    /// the room.
    /// </summary>
    private void OnStamp(int stampId)
    {
        if (!Singleton<StampManager>.IsValid())
        {
            return;
        }

        Singleton<StampManager>.I.SendRoomStampPacket(stampId);
    }

    /// <summary>
    /// 装備編集ボタン
    /// </summary>
    private void OnButtonEquip()
    {
        // In restricted quests a warning dialog is shown instead of the editor.
        if(false == IsEnableChangeButton())
        {
            string message = Singleton<MessageManager>.I.GetMessage(Common_msg.WARN_QUEST_RESTRICT_BUTTON_DISABLE);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
            return;
        }

        CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
        if(clientInfo == null)
        {
            return;
        }

        // editUnit is read once from the local client's unit and then receives the weapon and
        // accessory changes made in the callbacks below.
        UnitModel.Param editUnit = clientInfo.UnitParam;

        // Hides the lobby and stops refreshing until ScreenIn runs in one of the close paths.
        this.ScreenOut();

        // 変更中通知を送る
        SendClientEditStatus(Coop_Model_ClientEditStatus.StatusType.EQUIP);

        // 武器リスト
        var stockWeapons = Singleton<GlobalDataManager>.I.m_Player.stockWeapons
            .Where(w => w.WeaponType == clientInfo.card.WeaponType);
        // The candidate weapons are the player's stock of the character's weapon type, with the
        // first default weapon of that type placed at index 0 when one exists.
        var usableWeapons = stockWeapons.ToList();
        var defaultWeapons = Singleton<GlobalDataManager>.I.m_Environment.defaultWeapons.weapons
            .Where(w => w.WeaponType == clientInfo.card.WeaponType);
        var defaultWeapon = defaultWeapons.FirstOrDefault();
        if(defaultWeapon != null)
        {
            usableWeapons.Insert(0, defaultWeapon);
        }

        // 既に武器を装備しているユニット
        List<UnitModel.Param> equipments = new List<UnitModel.Param>();
        // Units in any deck whose uwId is not "0" count as already holding a weapon; this list is
        // passed to the editor.
        Singleton<GlobalDataManager>.I.m_Player.decks.ForEach(deck =>
        {
            IEnumerable<UnitModel.Param> usedUnit = deck.units.Where(u => u.uwId != "0");
            equipments.AddRange(usedUnit);
        });


        UI_WeaponEditList weaponEditList = UI_WeaponEditList.Create(Singleton<UIManager>.I.UICamera.transform, Owner.cameraPlayer);
        weaponEditObject = weaponEditList.gameObject;
        // Saves the camera position so every close path can restore it after the editor has moved
        // it.
        Vector3 cameraPos = Owner.cameraPlayer.transform.localPosition;

        Vector3 vec = Owner.cameraPlayer.transform.localPosition;
        // Moves the player camera's local y to 2400 for the editor; m_OnClose and atFirst restore
        // it from cameraPos.
        vec.y = 2400.0f;
        Owner.cameraPlayer.transform.localPosition = vec;

        // The accessory list is built up front and kept inactive. The two lists swap visibility
        // through m_OnSwitchAccessory and m_OnSwitchWeapon.
        var accessoryEditList = UI_AccessoryEquipList.Create(Singleton<UIManager>.I.UICamera.transform, Owner.cameraPlayer);
        accessoryEquipObject = accessoryEditList.gameObject;
        accessoryEditList.Setup(editUnit, 0);
        accessoryEquipObject.SetActive(false);

        // Opens the weapon list with the candidates, the model offset, the units already holding
        // weapons and the current unit.
        weaponEditList.Open(usableWeapons, new Vector3(-0.1f, 0.0f, 9.0f), equipments, clientInfo.UnitParam, false);
        // Closing the weapon list destroys both editors and restores the camera. If the weapon or
        // its appearance changed, it saves through RequestWeaponUpdate and UpdateRoomInfo before
        // ScreenIn; otherwise ScreenIn runs at once.
        weaponEditList.m_OnClose = (WeaponModel.Param weapon) =>
        {
            GameObject.Destroy(weaponEditObject);
            weaponEditObject = null;

            GameObject.Destroy(accessoryEquipObject);
            accessoryEquipObject = null;

            Owner.cameraPlayer.transform.localPosition = cameraPos;

            //武器返送時に武器外見が変更されたかどうかチェック
            bool changed = false;

            if(weapon != null)
            {
                // Counts as changed when the returned weapon's uwId differs from the current one
                // or the list reports an appearance change; a null weapon counts as unchanged.
                changed = (clientInfo.UnitParam.Weapon.uwId != weapon.uwId) ||
                          (weaponEditList.m_IsWeaponAppearanceChanged == true);
            }

            //重複チェックしたので武器外見のチェックをOFFにしておく
            weaponEditList.m_IsWeaponAppearanceChanged = false;

            //装備が変更された場合はサーバーの借りているデッキの内容を変更し、
            //変更が完了した時点でCoopInfoを更新して完了する
            //変更されていない場合はそのまま完了する
            if (changed == true)
            {
                // The input-blocking collider stays up across the requests and is lowered in the
                // UpdateRoomInfo callback. A failed room update sends the game to the fatal scene.
                Singleton<OutGameManager>.I.RequestCardUpdateFavorite(() =>
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

                    DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
                    sendParam.ueid = clientInfo.equipment.eid;
                    sendParam.uwid = weapon.uwId;

                    RequestWeaponUpdate(sendParam, () =>
                    {
                        editUnit.Weapon = weapon;
                        Singleton<CoopManager>.I.UpdateRoomInfo(updateRet =>
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            if (updateRet == true)
                            {
                                ScreenIn();
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    });
                });
            }
            else
            {
                ScreenIn();
            }

            // 編集完了通知を送る
            SendClientEditStatus(Coop_Model_ClientEditStatus.StatusType.NONE);

            // あとしまつ
            weaponEditList.ClearList();
            // Clears the list data and forces a garbage collection after the editor closes. The
            // NONE edit status above is sent straight away, before any save request finishes.
            Util.GCCollect();
        };

        // Switching to the accessory tab hands the shared player model to the accessory list,
        // resumes that list and hides the weapon list.
        weaponEditList.m_OnSwitchAccessory = () =>
        {
            accessoryEquipObject.SetActive(true);
            accessoryEditList.SetModelParent(weaponEditList.Player, new Vector3(-0.1f, 0.0f, 9.0f));
            accessoryEditList.Resume();
            weaponEditObject.SetActive(false);
        };

        // If the chosen weapon differs when switching tabs, it is saved first and the tab switches
        // only after a successful room update. An unchanged or null weapon switches straight away.
        weaponEditList.m_OnUpdateWeapon = weapon =>
        {
            bool changed = (weapon != null && weapon.uwId != editUnit.Weapon.uwId);
            if (changed == true)
            {
                Singleton<OutGameManager>.I.RequestCardUpdateFavorite(() =>
                {
                    DeckUpdateEquipmentSendParam sendParam = new DeckUpdateEquipmentSendParam();
                    sendParam.ueid = editUnit.ueId;
                    sendParam.uwid = weapon.uwId;

                    this.RequestWeaponUpdate(sendParam, () =>
                    {
                        editUnit.Weapon = weapon;
                        Singleton<CoopManager>.I.UpdateRoomInfo(rep =>
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            if (rep == true)
                            {
                                weaponEditList.m_OnSwitchAccessory();
                            }
                            else
                            {
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    });
                });
            }
            else
            {
                weaponEditList.m_OnSwitchAccessory();
            }
        };

        // Sends appearance changes straight to the server. A null weapon is ignored; a network
        // error or a failed room update goes to the fatal scene.
        weaponEditList.m_OnWeaponAppearanceChange = (referFavoriteWeapon) =>
        {
            if (referFavoriteWeapon == null)
            {
                return;
            }
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            UpdateWeaponAppearanceSendParam sendParam = new UpdateWeaponAppearanceSendParam();
            sendParam.userId = Singleton<GlobalDataManager>.I.m_Player.info.id;
            // int.Parse throws a FormatException if uwId is not an integer string.
            sendParam.uwId = int.Parse(referFavoriteWeapon.uwId);
            sendParam.awId = referFavoriteWeapon.appearanceId;
            Singleton<NetworkManager>.I.Request<UpdateWeaponAppearanceSendParam, UpdateWeaponAppearanceModel>(UpdateWeaponAppearanceModel.URL, sendParam, (response) =>
            {
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                if (response.Error != App.Network.Error.OK)
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    return;
                }
                editUnit.Weapon = referFavoriteWeapon;
                Singleton<CoopManager>.I.UpdateRoomInfo(rep =>
                {
                    if (rep == false)
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });

            }, string.Empty);
        };

        {
            // First AccessoryEditHelper registration, for closing the accessory list. atFirst
            // tears down both editors, restores the camera and clears the edit status. onComplete
            // syncs the unit's accessories and updates the room before ScreenIn. onKeep just
            // returns to the lobby.
            AccessoryEditHelper.Argument arg = new AccessoryEditHelper.Argument();
            arg.ui = accessoryEditList;
            arg.editUnit = editUnit;
            arg.atFirst = () =>
            {
                GameObject.Destroy(weaponEditObject);
                weaponEditObject = null;
                GameObject.Destroy(accessoryEquipObject);
                accessoryEquipObject = null;
                Owner.cameraPlayer.transform.localPosition = cameraPos;
                this.SendClientEditStatus(Coop_Model_ClientEditStatus.StatusType.NONE);
            };
            arg.onComplete = () =>
            {
                // Takes the accessory ids from the unit with the same ucId in the first deck, so
                // the edited unit is expected to be in that deck.
                editUnit.SetUaIds(Singleton<GlobalDataManager>.I.m_Player.decks[0].units.FirstOrDefault(u => u.ucId == editUnit.ucId).CreateUaidArray());
                editUnit.RefreshAccessoriesCache(Singleton<GlobalDataManager>.I.m_Player.stockAccessories);
                Singleton<CoopManager>.I.UpdateRoomInfo(updateRet =>
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    if (updateRet == true)
                    {
                        ScreenIn();
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            };
            arg.onKeep = () => this.ScreenIn();
            AccessoryEditHelper.SetOnClose(arg);
        }

        // Switching back to the weapon tab mirrors m_OnSwitchAccessory and also gives the weapon
        // list the current unit.
        accessoryEditList.m_OnSwitchWeapon = () =>
        {
            weaponEditObject.SetActive(true);
            weaponEditList.SetUnit(editUnit);
            weaponEditList.SetModelParent(accessoryEditList.Player, new Vector3(-0.1f, 0.0f, 9.0f));
            weaponEditList.Resume();
            accessoryEquipObject.SetActive(false);
        };
        {
            // Second registration, for saving from the accessory tab. After a successful room
            // update it returns to the weapon tab instead of leaving the editor, and onKeep does
            // the same.
            AccessoryEditHelper.Argument arg = new AccessoryEditHelper.Argument();
            arg.ui = accessoryEditList;
            arg.editUnit = editUnit;
            arg.onComplete = () =>
            {
                editUnit.SetUaIds(Singleton<GlobalDataManager>.I.m_Player.decks[0].units.FirstOrDefault(u => u.ucId == editUnit.ucId).CreateUaidArray());
                editUnit.RefreshAccessoriesCache(Singleton<GlobalDataManager>.I.m_Player.stockAccessories);
                Singleton<CoopManager>.I.UpdateRoomInfo(updateRet =>
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    if (updateRet == true)
                    {
                        accessoryEditList.m_OnSwitchWeapon();      // AccessoryEditHelper.Argument での onKeep と同じことをするだけ
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            };
            arg.onKeep = accessoryEditList.m_OnSwitchWeapon; // アクセサリータブ表示時に戻る
            AccessoryEditHelper.SetOnUpdate(arg);
        }
    }

    /// <summary>
    /// 武器変更リクエストを送信
    /// </summary>
    /// <param name="sendParam">送信パラメータ</param>
    /// <param name="onComplete">完了時コールバック</param>
    private void RequestWeaponUpdate(DeckUpdateEquipmentSendParam sendParam, System.Action onComplete)
    {
        // Raises the input-blocking collider and sends the deck equipment update. On success it
        // stores and refreshes the returned decks, lowers the collider and calls onComplete. On
        // error, a Yes/No dialog retries with the same parameters on Yes and keeps the collider
        // up; No lowers it and goes to the fatal scene.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request<DeckUpdateEquipmentSendParam, DeckUpdateEquipmentModel>(DeckUpdateEquipmentModel.URL, sendParam,
            (ret) =>
            {
                //成功時
                if (ret.Error == App.Network.Error.OK)
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                    // Replaces the player's local decks with the server's result before
                    // onComplete, so the callbacks read updated deck data.
                    Singleton<GlobalDataManager>.I.m_Player.SetDecks(ret.result.decks);
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                    if (onComplete != null)
                    {
                        onComplete();
                    }

                    //失敗時
                }
                else
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                        (s) =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                RequestWeaponUpdate(sendParam, onComplete);
                                return;
                            }
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        });
                }
            }, string.Empty);
    }

    /// <summary>
    /// キャラ変更
    /// </summary>
    private void OnButtonCharaChange()
    {
        if (!IsEnableChangeButton())
        {
            string message = Singleton<MessageManager>.I.GetMessage(Common_msg.WARN_QUEST_RESTRICT_BUTTON_DISABLE);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
            return;
        }

        // Without a local client nothing opens, and the lobby stays on screen.
        CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
        if(clientInfo == null)
        {
            return;
        }
        this.ScreenOut();

        // Creates the character list under the UI camera. Its callback destroys the list; if a
        // unit with a different equipment id was picked, it swaps the deck unit and refreshes the
        // room before ScreenIn.
        charaSelectObject = Instantiate(Resources.Load("UI/Prefabs/UI_UnitCoopList")) as GameObject;
        charaSelectObject.transform.parent = Singleton<UIManager>.I.UICamera.transform;
        charaSelectObject.transform.localScale = Vector3.one;
        charaSelectObject.transform.localPosition = Vector3.zero;

        // 変更中通知を送る
        SendClientEditStatus(Coop_Model_ClientEditStatus.StatusType.CHARACTER);

        UI_UnitCoopList unitCoopList = charaSelectObject.GetComponent<UI_UnitCoopList>();
        unitCoopList.Open(clientInfo.UnitParam, (unit) =>
        {
            GameObject.Destroy(charaSelectObject);
            charaSelectObject = null;

            bool changed = false;
            if(unit != null)
            {
                // eid is parsed as a ulong to compare with the picked unit's UeId; equal ids mean
                // no change. ulong.Parse throws if eid is not a number.
                changed = !(ulong.Parse(clientInfo.equipment.eid) == unit.UeId);
            }

            //装備が変更された場合はサーバーの借りているデッキの内容を変更し、
            //変更が完了した時点でCoopInfoを更新して完了する
            //変更されていない場合はそのまま完了する
            if (changed == true)
            {
                // The collider is raised around each server call in turn; either failure goes to
                // the fatal scene.
                Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                Singleton<CoopManager>.I.UpdateDeck(unit.UeId, (deckRet) =>
                {
                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                    if (deckRet == true)
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
                        Singleton<CoopManager>.I.UpdateRoomInfo((updateRet) =>
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            if (updateRet == true)
                            {
                                ScreenIn();
                            }
                            else
                            {
                                //こちらの処理で通信エラーが発生した場合は退室のみで治らないかもしれないので、
                                //タイトルに戻してしまう。
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        });
                    }
                    else
                    {
                        //こちらの処理で通信エラーが発生した場合は退室のみで治らないかもしれないので、
                        //タイトルに戻してしまう。
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
            }
            else
            {
                ScreenIn();
            }

            // 編集完了通知を送る
            SendClientEditStatus(Coop_Model_ClientEditStatus.StatusType.NONE);
        });
    }

    /// <summary>
    /// 部隊編成ボタン
    /// </summary>
    private void OnButtonCardEdit()
    {
        if (false == this.IsEnableChangeButton())
        {
            string message = Singleton<MessageManager>.I.GetMessage(Common_msg.WARN_QUEST_RESTRICT_BUTTON_DISABLE);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
            return;
        }

        {
            // A new deck list and unit menu are created on every press and destroyed in the close
            // callback, so no instance is reused.
            GameObject instance = Instantiate(Resources.Load("UI/Prefabs/UI_UnitEditList")) as GameObject;
            instance.transform.parent = Singleton<UIManager>.I.UICamera.transform;
            instance.transform.localScale = Vector3.one;
            instance.transform.localPosition = Vector3.zero;
            this.unitEditList = instance.GetComponent<UI_UnitEditList>();

            this.unitMenu = UI_Util.CreateUI<UI_UnitMenu>(Singleton<UIManager>.I.UICamera.transform);
            this.unitEditList.SetUnitMenu(this.unitMenu);
        }

        this.ScreenOut();

        // 変更中通知を送る
        SendClientEditStatus(Coop_Model_ClientEditStatus.StatusType.DECK);

        unitEditList.gameObject.SetActive(true);

        // The lobby player camera is hidden while the deck list is open and shown again when it
        // closes.
        Owner.cameraPlayer.gameObject.SetActive(false);

        // Opens with the current deck's units. On close it returns to the lobby, destroys both
        // objects and clears the edit status; no room update is requested on this path.
        unitEditList.Open(
            Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units,
            true,
            (based, param) =>
            {
                ScreenIn();

                //編集前カメラ
                Owner.cameraPlayer.gameObject.SetActive(true);

                //編集カメラ部隊リスト削除
                GameObject.Destroy(unitEditList.gameObject);
                GameObject.Destroy(unitMenu.gameObject);

                // 編集完了通知を送る
                SendClientEditStatus(Coop_Model_ClientEditStatus.StatusType.NONE);
            },
            false
        );
    }

    /// <summary>
    /// ユニットと変更ボタン類を他の場所に出す
    /// </summary>
    private void ScreenOut()
    {
        // Refreshing stops before the menu object is deactivated. Deactivating also stops Update,
        // and so UpdateUIInfo, until ScreenIn.
        StopRefreshRoomInfo();
        Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu();
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// 退避しておいたユニットや変更ボタン類を戻す
    /// </summary>
    private void ScreenIn()
    {
        // Reverses ScreenOut, then redraws every slot from SlotList, letting only one player keep
        // a resonance sound as in RefreshRoomInfo, and puts lobby players back into their idle
        // motion.
        gameObject.SetActive(true);
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu();
        StartRefreshRoomInfo();
        bool hasBGEffect = false; // 1P以外に効果は必要ない
        for(int i = 0; i < this.Slots.Length; ++i)
        {
            UI_PortalPlayer slot = this.Slots[i];
            CoopManager.SlotInfo info = Singleton<CoopManager>.I.SlotList[i];
            CoopManager.ClientInfo clientInfo = info.clientInfo;

            // Empty slots have no client info and are never cleared, but they can still set
            // hasBGEffect through the else branch.
            if (hasBGEffect && clientInfo != null)
            {
                // この人以降でエフェクトは発生させない
                clientInfo.resonanceSEName = string.Empty;
            }
            else if (false == slot.HasBGEffect)
            {
                // 他に誰もエフェクトを持っていない
                hasBGEffect = true;
            }
            slot.Setup(slot.StyleType, clientInfo);

            if (info.lobbyPlayer != null)
            {
                info.lobbyPlayer.PlayMotionIdle();
            }
        }
    }

    /// <summary>
    /// 仲間に自分の状態を教えて上げる
    /// </summary>
    private void SendClientStatus()
    {
        // Broadcasts the local status as an integer; the local client info is expected to exist
        // when this is called.
        var sendPacket = new Coop_Model_ClientStatus();
        sendPacket.status = (int)Singleton<CoopManager>.I.GetLocalClientInfo().status;
        Singleton<CoopManager>.I.SendRoomPacketBroadcast<Coop_Model_ClientStatus>(sendPacket, true, false);
    }

    /// <summary>
    /// 他人に編集中の状態を送る
    /// </summary>
    /// <param name="status"></param>
    private void SendClientEditStatus(Coop_Model_ClientEditStatus.StatusType status)
    {
        var sendPacket = new Coop_Model_ClientEditStatus();
        sendPacket.Status = status;
        // Tells the other members which editor is open (EQUIP, CHARACTER or DECK), or NONE when
        // editing is done.
        Singleton<CoopManager>.I.SendRoomPacketBroadcast<Coop_Model_ClientEditStatus>(sendPacket, true, true);
    }

    /// <summary>
    /// 重ねて開いているウィンドウを強制的に閉じる
    /// </summary>
    public void ForceCloseOverlayWindow()
    {
        // 武器リスト
        if(weaponEditObject != null)
        {
            // Only the weapon and character lists are closed here, each through its own
            // Close(false).
            UI_WeaponEditList edit = weaponEditObject.GetComponent<UI_WeaponEditList>();
            edit.Close(false);
        }

        // キャラクター選択
        if(charaSelectObject != null)
        {
            UI_UnitCoopList edit = charaSelectObject.GetComponent<UI_UnitCoopList>();
            edit.Close(false);
        }
    }

    private bool IsQuestRestrict()
    {
        // A quest counts as restricted when it has a restriction whose MainType is above zero.
        if(Owner.SelectQuest.restrict != null &&
           Owner.SelectQuest.restrict.MainType > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ボタンの操作を有効化するか
    /// </summary>
    /// <returns></returns>
    private bool IsEnableChangeButton()
    {
        // Unrestricted quests always allow changes. Restricted ones allow them only when
        // CoopManager enables changes in restricted quests, the restriction is not
        // WEAPON_UNIQUE_ONLY, and the room is four-player. Example: a restricted 2p room with the
        // flag on returns false.
        if(IsQuestRestrict())
        {
            // 有効フラグがONならクエスト制限中でも無効化しない
            if(Singleton<CoopManager>.I.isEnableChangeCharaInRestrictedQuest == false)
            {
                //クエスト制限中は操作無効化（
                return false;
            }

            switch(Owner.SelectQuest.restrict.MainType)
            {
                case QuestRestrict.RestrictMainType.WEAPON_UNIQUE_ONLY:
                    return false;
            }

            // 4人用以外のクエストでは
            // カードの変更、武器の変更を無効化しておく
            if(Singleton<CoopManager>.I.IsCoop4 == false)
            {
                return false;
            }
        }
        return true;
    }

    #region オンライン募集

    /// <summary>
    /// オンライン募集ボタンを押した
    /// </summary>
    private void OnButtonOpenOnline()
    {
        // On first use, a Yes/No explanation is shown. Yes stores the read flag and opens
        // recruitment; No does nothing.
        if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_ONLINE_MATCHING))
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
                Singleton<MessageManager>.I.GetMessage(Common_msg.ONLINE_MATCH_FIRST),
                (sel)=>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_ONLINE_MATCHING);
                        OpenOnline();
                    }
                    else
                    {
                        return;
                    }
                }
                );
        }
        // Checked right after the dialog call, before any answer, so it fires only when the flag
        // was already set. The Yes path above calls OpenOnline itself, which gives one call per
        // press.
        if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_ONLINE_MATCHING))
        {
            OpenOnline();
        }
    }

    /// <summary>
    /// オンラインの呼びかけを開始
    /// </summary>
    private void OpenOnline()
    {
        // Three branches. With follow matching available, random matching not forced and no follow
        // recruitment running, a dialog picks RANDOM or FOLLOW. While FOLLOW runs, a confirmation
        // offers switching to RANDOM. Otherwise RANDOM starts directly. Each start sets the
        // cooldown timer.
        if (Singleton<GlobalDataManager>.I.isEnableFollowMatch &&
            Singleton<GlobalDataManager>.I.m_Config.isAlwaysRandomMatching == false &&
            openSlotType != OpenSlotType.FOLLOW)
        {
            openOnlineDialog.Open(
                (type) =>
                {
                    // Other results, such as NONE, change nothing.
                    switch (type)
                    {
                        case OpenSlotType.RANDOM:
                        case OpenSlotType.FOLLOW:
                            openSlotType = type;

                            Singleton<CoopManager>.I.OpenOnline(
                                Singleton<CoopManager>.I.RoomInfo.userLobby.id,
                                (type == OpenSlotType.FOLLOW),
                                null);

                            // Follow recruitment uses the green sprite and leaves the buttons
                            // enabled so the owner can switch to random. Random recruitment
                            // disables them until UpdateUIInfo turns them back on after the
                            // cooldown.
                            if (type == OpenSlotType.FOLLOW)
                            {
                                coop2pOnlineButtonSprite.spriteName = "btn_online_open_green";
                                coop4OnlineButtonSprite.spriteName = "btn_online_open_green";

                                coop2pOnlineButtons.collider.enabled = coop2pOnlineButtons.isEnabled = true;
                                coop4OnlineButtons.collider.enabled = coop4OnlineButtons.isEnabled = true;
                            }
                            else
                            {
                                coop2pOnlineButtons.collider.enabled = coop2pOnlineButtons.isEnabled = false;
                                coop4OnlineButtons.collider.enabled = coop4OnlineButtons.isEnabled = false;
                            }

                            // Starts the cooldown that UpdateUIInfo checks before re-enabling the
                            // online buttons.
                            onlineButtonTimer = onlineButtonRefreshTime;
                            break;
                    }
                }
            );
        }
        else if(openSlotType == OpenSlotType.FOLLOW)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
                Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_OPEN_RANDOMMATCHING_CONFIRM),
                (sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        // Switching from follow to random restores the normal sprite and locks the
                        // buttons for the cooldown.
                        openSlotType = OpenSlotType.RANDOM;
                        coop2pOnlineButtonSprite.spriteName = "btn_online_open";
                        coop4OnlineButtonSprite.spriteName = "btn_online_open";

                        Singleton<CoopManager>.I.OpenOnline(
                            Singleton<CoopManager>.I.RoomInfo.userLobby.id,
                            false,
                            null);

                        coop2pOnlineButtons.collider.enabled = coop2pOnlineButtons.isEnabled = false;
                        coop4OnlineButtons.collider.enabled = coop4OnlineButtons.isEnabled = false;

                        onlineButtonTimer = onlineButtonRefreshTime;
                    }
                },
                false);
        }
        else
        {
            openSlotType = OpenSlotType.RANDOM;
            coop2pOnlineButtonSprite.spriteName = "btn_online_open";
            coop4OnlineButtonSprite.spriteName = "btn_online_open";

            Singleton<CoopManager>.I.OpenOnline(
                Singleton<CoopManager>.I.RoomInfo.userLobby.id,
                false,
                null);

            coop2pOnlineButtons.collider.enabled = coop2pOnlineButtons.isEnabled = false;
            coop4OnlineButtons.collider.enabled = coop4OnlineButtons.isEnabled = false;

            onlineButtonTimer = onlineButtonRefreshTime;
        }
    }

    /// <summary>
    /// スロット内表示メッセージ更新
    /// </summary>
    private void UpdateSlotMessage()
    {
        // Runs over all four slot indices whatever the layout. A nonzero slotPublish shows the
        // public waiting message, with follower or online text depending on openSlotType;
        // otherwise the private message is shown. Indices 0 and 1 also drive the two-player
        // messages.
        for (int i = 0; i < 4; ++i)
        {
            if (Singleton<CoopManager>.I.slotPublish[i] != 0)
            {
                privateMessage[i].SetActive(false);
                publishMessage[i].SetActive(true);

                if(openSlotType == OpenSlotType.FOLLOW)
                {
                    publishMessageLabel[i].text = Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_WAIT_FOLLOWER);
                }
                else
                {
                    publishMessageLabel[i].text = Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_WAIT_ONLINE);
                }

                if (i < 2)
                {
                    privateMessage2p[i].SetActive(false);
                    publishMessage2p[i].SetActive(true);

                    if (openSlotType == OpenSlotType.FOLLOW)
                    {
                        publishMessage2pLabel[i].text = Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_WAIT_FOLLOWER);
                    }
                    else
                    {
                        publishMessage2pLabel[i].text = Singleton<MessageManager>.I.GetMessage(Common_msg.PORTAL_WAIT_ONLINE);
                    }
                }
            }
            else
            {
                privateMessage[i].SetActive(true);
                publishMessage[i].SetActive(false);

                if(i < 2)
                {
                    privateMessage2p[i].SetActive(true);
                    publishMessage2p[i].SetActive(false);
                }
            }
        }
    }
    #endregion
}
