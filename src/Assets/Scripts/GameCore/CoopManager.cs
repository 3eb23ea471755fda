/*
 * Runs the client side of a co-op room as a singleton split across partial class blocks.
 * RegisterPacketRecieveAction subscribes to ValnetixWebSocket: it drops self-addressed and
 * heartbeat packets, queues the rest into a PacketReceiver, and turns an unexpected disconnect
 * into a loopback leave packet. Room packets go through CoopManagerPacketProcess, which dispatches
 * on packet type and then notifies the m_OnRecvPacket listeners. Stage packets go to
 * StageManagerPacketProcess and StageObjectPacketProcess. Pausing the app sends suspend and resume
 * packets or leaves the room. The slot list and its rensenOk flags feed the rematch-host choice
 * and the rematch handshake, and an idle-time self-kick check runs beside them.
 */
using System.Linq;
using System;
using UnityEngine;
using App;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using Network = App.Network;

#region API

#region BaseClass
public partial class CoopManager : Singleton<CoopManager>
{
}
#endregion

#region MainProcess
public partial class CoopManager
{
    //==================================================================================
    public const float CONNECT_TIMEOUT = 15.0f;

    /// <summary>
    /// Compared with m_SuspendResumeCount in CanRetainConnectSuspend. Once three resumes have been
    /// counted, pausing the app no longer sends a suspend packet, and a non-owner leaves the room
    /// instead.
    /// </summary>
    private const int SuspendResumeMaxCount = 3;            // サスペンドサーバー最大数

    /// <summary>
    /// Sizes both slotList and slotPublish, giving one entry per seat in a four-seat room.
    /// </summary>
    public const int MaxClient = 4;

    private const string INVITE_KEY_FOR_TOKEN = "lt";

    private const float ROOM_MONITORING_INTERVAL = 5.0f;

    private const float ROOM_JOIN_TIMEOUT = 20.0f;

    /// <summary>
    /// Chooses which of the IsCoop4, IsCoop2p and IsGT* properties can be true, and is cast to int
    /// into the RequestCoop built on MATCH_START.
    /// </summary>
    public CoopManager.GameType gameType;

    public string bgmNameClear = string.Empty;
    public string bgmNameLobby = string.Empty;

    /// <summary>
    /// Set back to true whenever the app returns to the foreground, before any resume packet is
    /// sent.
    /// </summary>
    public bool IsEnableButtonTap = true;   // ボタン押せるか

    /// <summary>
    /// While true, UpdateSelfKick never counts or kicks. ResetKickStatus clears it.
    /// </summary>
    private bool isCodeRequest = false; // チケットコード発行中の可能性があるか
    /// <summary>
    /// Also cleared by ResetKickStatus. The idle check runs only while this is true and the local
    /// client is not the room owner.
    /// </summary>
    private bool isEnableSelfKick = false; // オフラインキックの有効無効
    /// <summary>
    /// True means the warning dialog may still be shown. It is cleared when the dialog opens and
    /// set again by ResetSelfKickTimer.
    /// </summary>
    private bool isShowSelfKickWarningDialog = true;
    /// <summary>
    /// Makes sure the self-kick leave packet and its wait coroutine start only once. It is reset
    /// only by ResetKickStatus.
    /// </summary>
    private bool isSelfKick = false; // オフラインキックのパケットを送ったか
    /// <summary>
    /// Counts seconds with Time.deltaTime while the local character is able to act. Example:
    /// warning time 60 and disconnect time 30 show the dialog at 60 s and send the leave packet at
    /// 90 s, unless closing the dialog resets the count.
    /// </summary>
    float selfKickTimer = 0.0f; // 自分探しのタイマー
    float selfKickWarningTime = 0.0f;
    /// <summary>
    /// Must be above zero for the self-kick check to run at all. Its whole-second value is also put
    /// into the warning text.
    /// </summary>
    float selfKickDisconnectTime = 0.0f;

    // 人探し
    public CoopManager.SlotInfo buddySlot;        // 人探し対象
    public UnitModel.Param buddyPlayer;         // 人探し対象キャラデータ
    public int buddyPlayerSlotNo;

    /// <summary>
    /// Incremented only in OnResumeInGame, so it counts finished resume packets rather than
    /// suspends.
    /// </summary>
    private int m_SuspendResumeCount;               // サスペンドの呼び出し回数（最大数を超えたら以降の再接続はできない）

    /// <summary>
    /// Invoked at the end of CoopManagerPacketProcess for every packet whose sender is known. This
    /// happens whatever the packet type and whatever the dispatch returned. Use
    /// AddRecvPacketListener and RemoveRecvPacketListener to attach or detach handlers.
    /// </summary>
    public System.Action<Coop_Model_Base> m_OnRecvPacket;

    /// <summary>
    /// 協力プレイ中か
    /// </summary>
    [SerializeField]
    private bool m_IsCoop;

    [SerializeField]
    private PacketReceiver m_PacketReceiver;

    private bool IsCoopQuestFailedFlag;

    public bool IsCoop4
    {
        // Like every property in this group, it is false when the singleton is not valid or IsCoop
        // is off. This one holds only for the four-player type.
        get { return IsValid() && IsCoop && gameType == GameType.Coop4; }
    }
    public bool IsCoop2p
    {
        // Covers both Coop2p and Single2p, while IsGTCoop2p and IsGTSingle2p below each check only
        // one of them.
        get { return IsValid() && IsCoop && (gameType == GameType.Coop2p || gameType == GameType.Single2p); }
    }

    public bool IsGTCoop4
    {
        get { return IsValid() && IsCoop && gameType == GameType.Coop4; }
    }
    public bool IsGTCoop2p
    {
        get { return IsValid() && IsCoop && gameType == GameType.Coop2p; }
    }
    public bool IsGTSingle2p
    {
        get { return IsValid() && IsCoop && gameType == GameType.Single2p; }
    }

    /// <summary>
    /// 協力プレイ予選用
    /// 協力プレイはしているが他人とは通信していないよ！というフラグ
    /// 非同期通信への切り替えのためのフラグ。
    /// </summary>
    public bool IsSinglePlay { get; set; }

    /// <summary>
    /// ホストが落ちた際に帰還するための動作を実行したか
    /// </summary>
    public bool IsDisconnectHost { get; private set; }

    /// <summary>
    /// 再戦ホストか
    /// </summary>
    public bool IsRematchHost
    {
        // Picks the single client that should host a rematch. It first looks only at clients who
        // have opted in (rensenOk). If none decides it, it makes a second pass over everyone still
        // present. In both passes the owner comes first and then stabilityOrder is walked from
        // last to first.
        get
        {
            // Without a stability order there is no ranking, so no client ever calls itself the
            // rematch host.
            if((QuestData == null) || (QuestData.stabilityOrder == null))
            {
                return false;
            }
            // 自分がオーナーなのに再戦入れてなかったら無理だのｗ
            var mySlot = GetMySlot();
            // An owner who has opted in wins at once, before any other slot is looked at.
            if (mySlot.clientInfo.isOwner && mySlot.rensenOk)
            {
                return true;
            }
            // Empty seats and seats without client info are filtered out so the lookups below can
            // read clientInfo without a null check.
            var actualSlots = SlotList.Where(s => s != null && s.clientInfo != null).ToList();
            // ホストは存在(LEAVEは除く)
            if (actualSlots.Any(s => s.clientInfo.isOwner && s.rensenOk && s.clientInfo.status != ClientStatus.LEAVE))
            {
                return false;
            }

            var myUserId = GlobalDataManager.I.m_Player.info.id;
            // 再戦順にそってズレてはいけない
            foreach (var userId in Enumerable.Reverse(QuestData.stabilityOrder))
            {
                if (userId == myUserId && mySlot.rensenOk)
                {
                    return true;
                }
                var clientSlot = actualSlots.FirstOrDefault(s => s.clientInfo.userId == userId);
                if (clientSlot != null && clientSlot.clientInfo.status != ClientStatus.LEAVE && clientSlot.rensenOk)
                {
                    return false;
                }
            }

            // スロットのリストがなかった場合、オーナーが再戦ホストになる
            if (mySlot.clientInfo.isOwner)
            {
                return true;
            }
            // ホストは存在(LEAVEは除く)
            if (actualSlots.Any(s => s.clientInfo.isOwner && s.clientInfo.status != ClientStatus.LEAVE))
            {
                return false;
            }

            // 再戦順にそってズレてはいけない
            foreach (var userId in Enumerable.Reverse(QuestData.stabilityOrder))
            {
                if (userId == myUserId)
                {
                    return true;
                }
                var clientSlot = actualSlots.FirstOrDefault(s => s.clientInfo.userId == userId);
                if (clientSlot != null && clientSlot.clientInfo.status != ClientStatus.LEAVE)
                {
                    return false;
                }
            }

            // Reached only when no entry in the order matches this player or any client still
            // present.
            return false;
        }
    }

    /// <summary>
    /// ゲーム中にクエストをクリアしたか
    /// </summary>
    public bool IsInGameCleared { get; private set; }
    /// <summary>
    /// Sets the flag one way only. No code here ever sets it back to false.
    /// </summary>
    public void SetInGameCleared()
    {
        IsInGameCleared = true;
    }

    /// <summary>
    /// 最後に参加したオンラインモード
    /// </summary>
    public CoopPortal.OnlineMode LastOnlineMode { get; set; }

    /// <summary>
    /// 同期が必要か
    /// </summary>
    public static bool IsSynchronize
    {
        // Static, so callers can ask before the singleton exists. It is false when there is no
        // manager, no co-op session, or the session is in single-play mode.
        get { return IsValid() && I.IsCoop && !I.IsSinglePlay; }
    }

    public bool IsEnableSelfKick
    {
        get
        {
            return isEnableSelfKick;
        }
        set
        {
            isEnableSelfKick = value;
        }
    }

    /// <summary>
    /// オフラインキックの警告ダイアログを出してるかどうか
    /// </summary>
    public bool IsSelfKickDialogEnable
    {
        get
        {
            // Inverts the internal flag, so this is true from the moment the warning dialog opens
            // until ResetSelfKickTimer runs.
            return !isShowSelfKickWarningDialog;
        }
    }

    public ClientInfo buddyInfo
    {
        get
        {
            // Null whenever no buddy slot has been chosen.
            return buddySlot == null ? null : buddySlot.clientInfo;
        }
    }

    // ========================================

    private IEnumerator OnApplicationPause(bool isGoToBack)
    {
        // Does nothing outside a co-op session. Going to the background either suspends the
        // connection or, for a non-owner, leaves the room. Returning only resumes when the same
        // suspend conditions still hold.
        bool isCoop = IsValid() && I.IsCoop;
        if (!isCoop)
        {
            yield break;
        }

        if (isGoToBack)
        {
            // Suspend keeps the player in the battle. It is allowed only in game, after loading,
            // under the retry limit, and when the room allows it.
            if (CanRetainConnectSuspend())
            {
                OnSuspendInGame();
            }
            else
            {
                // A room owner who cannot suspend does nothing here. A guest stops the match and
                // then runs the same leave handling that a received ROOM_LEAVE packet from itself
                // would trigger.
                if(IsRoomOwner() == false)
                {
                    // マッチしているのにオーナーじゃなかったら LeaveRoomRequest してごにょごにょしよう
                    yield return StartCoroutine(RequestCoroutineStopMatch(() =>
                    {
                        // The leave packet carries the local access id. It is fed straight into
                        // the lobby or in-game leave handler rather than sent over the network.
                        Coop_Model_RoomLeave model = CreateLoopBackRoomLeavePacket(GetLocalAccessId());
                        if (IsInLobby())
                        {
                            // ロビーの中にいるなら終了処理
                            ProcessRoomRoomLeavePacket(model);
                        }
                        else if (IsInGame())
                        {
                            // 狩り中にいるなら遺言処理
                            ProcessInGameRoomLeavePacket(model);
                        }
                    }, 1000, "Bye!"));
                }
            }
        }
        else
        {
            // Clears the socket's last-received timestamp on returning to the foreground, so
            // nothing uses the time recorded before the pause.
            ValnetixWebSocket.I.ClearLastPacketReceivedTime();
            IsEnableButtonTap = true;
            if (CanRetainConnectSuspend())
            {
                // Each resume adds one to m_SuspendResumeCount. With the limit of 3, counts 0, 1
                // and 2 still allow a suspend, so at most three suspend and resume cycles happen.
                OnResumeInGame();
            }
        }
    }

    /// <summary>
    /// The checks run in order, and the RoomInfo null check must come before reading
    /// IsEnableSuspendResume from it.
    /// </summary>
    private bool CanRetainConnectSuspend()
    {
        // バトル以外では適応しない
        if (IsInGame() == false)
        {
            return false;
        }

        // 初期化（ローディング)中でも適応しない
        if (IsInGameStarting())
        {
            return false;
        }

        // リトライ上限回数超えていたらできない
        if (m_SuspendResumeCount >= SuspendResumeMaxCount)
        {
            return false;
        }

        // ルーム情報の取得に失敗する可能性があるのでフェイルセーフ
        if (RoomInfo == null)
        {
            return false;
        }

        // このクエストに対して許可されていないとダメ
        if (!RoomInfo.IsEnableSuspendResume)
        {
            return false;
        }

        return true;
    }

    private void OnSuspendInGame()
    {
        Coop_Model_Suspend model = CreateSuspendPacket();
        // Suspend and resume both go to the Suspend destination id.
        SendTo(Coop_Model_Base.DestinationId.Suspend,
        model,
        true);
    }

    private void OnResumeInGame()
    {
        Coop_Model_Resume model = CreateResumePacket();
        SendTo(Coop_Model_Base.DestinationId.Suspend,
        model,
        true);

        // Counted only after the resume packet has been handed to SendTo.
        m_SuspendResumeCount++;
    }

    //==================================================================================

    /// <summary> 受信時のアクション登録 </summary>
    public void RegisterPacketRecieveAction()
    {
        // Each call adds another pair of handlers with +=, and every added pair then receives
        // every packet and disconnect.
        ValnetixWebSocket.I.ReceivePacketAction += delegate (Coop_Model_Base model)
        {
            // 自身に送信したパケットは無視
            if (model.dest_object_id == -1)
                return;
            // heartbeatは無視
            if (model.packet_type == PACKET_TYPE.HEARTBEAT)
                return;

            this.PacketReceiver.Set(model);
        };

        ValnetixWebSocket.I.UnexpectedDisconnected += delegate (object sender, EventArgs e)
        {
            // SUSPENDで接続が切られた場合も統一的にループバックのパケットを発行して退出処理を行わせてみる
            Coop_Model_RoomLeave model = CreateLoopBackRoomLeavePacket(GetLocalAccessId());
            // The loopback leave packet is handed to the socket's OnReceivePacket as if it had
            // come from the server, so a lost connection is treated like a received ROOM_LEAVE.
            ValnetixWebSocket.I.OnReceivePacket(model);
        };
    }

    /// <summary>
    /// 知らない人から受け取った時の処理
    /// 知らない人から受け取った場合、仲間リストは新しくしてリトライ扱いに
    /// </summary>
    /// <param name="packet"></param>
    /// <returns></returns>
    bool CoopManagerIsNewCommerPacket(Coop_Model_Base model)
    {
        // An unknown sender, other than EMPTY_USER_ID, starts one room-info refresh and makes the
        // caller drop the packet. bRefreshRoomInfoOnce keeps only one refresh in flight until its
        // callback clears the flag.
        string accessId = model.from_user_id;
        ClientInfo recvClient = GetClientInfo(accessId);
        if((recvClient == null) && (accessId != Coop_Model_Base.EMPTY_USER_ID))
        {
            if(bRefreshRoomInfoOnce == false)
            {
                bRefreshRoomInfoOnce = true;
                RefreshRoomInfoOnce((RoomModel ret) =>
                {
                    bRefreshRoomInfoOnce = false;
                });
            }
            return true;
        }
        return false;
    }

    public void AddRecvPacketListener(System.Action<Coop_Model_Base> callback)
    {
        m_OnRecvPacket += callback;
    }

    public void RemoveRecvPacketListener(System.Action<Coop_Model_Base> callback)
    {
        m_OnRecvPacket -= callback;
    }

    bool CoopManagerPacketProcess(Coop_Model_Base model)
    {
        // Packets from unknown senders return false before the switch. They are neither dispatched
        // nor passed to m_OnRecvPacket.
        if(CoopManagerIsNewCommerPacket(model) == true)
        {
            return false;
        }

        bool isAcceptRerayGameDataLoad = false; // 帰還プレイ拒否情報ロードを実行したフラグ
        // The result starts as false. Types in the ignore group, unknown types, and in-game-only
        // types received outside the game all leave it false.
        switch (model.packet_type)
        {
            // ROOM系
            case PACKET_TYPE.CLIENT_STATE:
                {
                    Coop_Model_ClientStatus packet = model as Coop_Model_ClientStatus;
                    isAcceptRerayGameDataLoad = ProcessRoomClientStatePacket(packet);
                }
                break;
            case PACKET_TYPE.REQUEST_CLIENT_STATE:
                {
                    Coop_Model_RequestClientStatus packet = model as Coop_Model_RequestClientStatus;
                    isAcceptRerayGameDataLoad = ProcessRoomRequestClientStatePacket(packet);
                }
                break;
            case PACKET_TYPE.CLIENT_INFO:
                {
                    Coop_Model_ClientInfo packet = model as Coop_Model_ClientInfo;
                    isAcceptRerayGameDataLoad = ProcessRoomClientInfoPacket(packet);
                }
                break;
            case PACKET_TYPE.CLIENT_ACTION:
                {
                    var packet = model as Coop_Model_ClientAction;
                    isAcceptRerayGameDataLoad = ProcessRoomClientActionPacket(packet);
                }
                break;
            case PACKET_TYPE.MATCH_START_CONFIRM:
                {
                    Coop_Model_MatchConfirm packet = model as Coop_Model_MatchConfirm;
                    isAcceptRerayGameDataLoad = ProcessRoomMatchConfirmPacket(packet);
                }
                break;
            case PACKET_TYPE.MATCH_START_ACCEPT:
                {
                    Coop_Model_MatchAccept packet = model as Coop_Model_MatchAccept;
                    isAcceptRerayGameDataLoad = ProcessRoomMatchAcceptPacket(packet);
                }
                break;
            case PACKET_TYPE.ROOM_JOIN:
                break;
            case PACKET_TYPE.MATCH_START:
                {
                    Coop_Model_MatchStart packet = model as Coop_Model_MatchStart;
                    // 実際はここで作成したquestDataで処理している部分はありません
                    QuestGenerateModel.RequestCoop requestCoop = new QuestGenerateModel.RequestCoop();
                    // Needs RoomInfo and its userLobby to be set when MATCH_START arrives.
                    requestCoop.id = RoomInfo.userLobby.id;
                    requestCoop.questToken = CoopQuestToken;
                    requestCoop.gameType = (int)gameType;
                    isAcceptRerayGameDataLoad = ProcessRoomMatchStartPacket(requestCoop, packet);
                }
                break;
            case PACKET_TYPE.ROOM_LEAVE:
                {
                    Coop_Model_RoomLeave packet = model as Coop_Model_RoomLeave;
                    // Leave packets are routed by scene: the lobby handler, the in-game handler,
                    // or false when the client is in neither.
                    if (IsInLobby())
                    {
                        isAcceptRerayGameDataLoad = ProcessRoomRoomLeavePacket(packet);
                    }
                    else if (IsInGame())
                    {
                        isAcceptRerayGameDataLoad = ProcessInGameRoomLeavePacket(packet);
                    }
                    else
                    {
                        // エラー
                        isAcceptRerayGameDataLoad = false;
                    }
                }
                break;
            case PACKET_TYPE.ROOM_STATUS_RESPONSE:
                {
                    Coop_Model_RoomStatusResponse packet = model as Coop_Model_RoomStatusResponse;
                    // Outside the game this packet is accepted as handled without processing. Only
                    // in game does the handler's result replace that true.
                    isAcceptRerayGameDataLoad = true;
                    if (IsInGame())
                    {
                        isAcceptRerayGameDataLoad = ProcessInGameRoomStatusResponsePacket(packet);
                    }
                }
                break;
            case PACKET_TYPE.PLAYER_PRE_PUPPET:
                {
                    Coop_Model_PlayerPrePuppet packet = model as Coop_Model_PlayerPrePuppet;
                    if (IsInGame())
                    {
                        isAcceptRerayGameDataLoad = ProcessInGamePlayerPrePuppetPacket(packet);
                    }
                }
                break;
            case PACKET_TYPE.PLAYER_PUPPET:
                {
                    Coop_Model_PlayerPuppet packet = model as Coop_Model_PlayerPuppet;
                    if (IsInGame())
                    {
                        isAcceptRerayGameDataLoad = ProcessInGamePlayerPuppetPacket(packet);
                    }
                }
                break;
            case PACKET_TYPE.CONTINUE:
                {
                    Coop_Model_Continue packet = model as Coop_Model_Continue;
                    if (IsInGame())
                    {
                        isAcceptRerayGameDataLoad = ProcessInGameContinuePacket(packet);
                    }
                }
                break;
            case PACKET_TYPE.CHARACTER_CHANGE:
                {
                    Coop_Model_CharacterChange packet = model as Coop_Model_CharacterChange;
                    if(IsInGame())
                    {
                        isAcceptRerayGameDataLoad = ProcessInGameCharacterChangePacket(packet);
                    }
                }
                break;
            case PACKET_TYPE.QUEST_FAIL:
                {
                    Coop_Model_FailQuest packet = model as Coop_Model_FailQuest;
                    if(IsInGame())
                    {
                        isAcceptRerayGameDataLoad = ProcessInGameFailQuestPacket(packet);
                    }
                }
                break;

            case PACKET_TYPE.CLIENT_EDIT_STATUS:
                {
                    Coop_Model_ClientEditStatus packet = model as Coop_Model_ClientEditStatus;
                    isAcceptRerayGameDataLoad = ProcessRoomClientEditStatusPacket(packet);
                }
                break;

            case PACKET_TYPE.RAYS_ACTION:
                {
                    Coop_Model_RaysAction packet = model as Coop_Model_RaysAction;
                    if(IsInGame())
                    {
                        isAcceptRerayGameDataLoad = ProcessInGameRaysActionPacket(packet);
                    }
                }
                break;

            case PACKET_TYPE.QTE_JUDGE_UPDATE:
                {
                    // QTE_JUDGE_UPDATE and QTE_JUDGE_END both go to ProcessInGameQTEJudgeUpdate
                    // with the untyped model.
                    if(IsInGame())
                    {
                        isAcceptRerayGameDataLoad = ProcessInGameQTEJudgeUpdate(model);
                    }
                }
                break;
            case PACKET_TYPE.QTE_JUDGE_END:
                {
                    if(IsInGame())
                    {
                        isAcceptRerayGameDataLoad = ProcessInGameQTEJudgeUpdate(model);
                    }
                }
                break;

            case PACKET_TYPE.REBORN_FROM_QUEST_SETTING:
                {
                    var packet = model as Coop_Model_RebornFromQuestSetting;
                    if (IsInGame())
                    {
                        isAcceptRerayGameDataLoad = ProcessInGameRebornFromQuestSettingPacket(packet);
                    }
                }
                break;

            // パケット一旦無視
            case PACKET_TYPE.MONSTER_STATE_VECTOR_MOVE:
                break;
            case PACKET_TYPE.POP_ENEMY:
                break;
            case PACKET_TYPE.DRAW_LINE_ATTACK:
                break;
            case PACKET_TYPE.DRAG_LOCK_ON_ATTACK:
                break;
            case PACKET_TYPE.PLAY_SE:
                break;
            case PACKET_TYPE.COUNTDOWN_DEATH:
                break;
            case PACKET_TYPE.PORTAL_PLAYER_MOVE:
                // The portal, rematch and RENSEN_OK cases run whatever the scene, unlike the
                // in-game cases above.
                isAcceptRerayGameDataLoad = OnRoomPlayerMove(model);
                break;
            case PACKET_TYPE.PORTAL_PLAYER_POSITION:
                isAcceptRerayGameDataLoad = OnSyncPortalInitialCharaPosition(model);
                break;
            case PACKET_TYPE.SWITCHBASE_PRESSING:
                break;
            case PACKET_TYPE.REMACTH:
                isAcceptRerayGameDataLoad = OnReciveRematch(model);
                break;
            case PACKET_TYPE.PORTAL_QUEST_CHANGE:
                isAcceptRerayGameDataLoad = true;
                break;

            case PACKET_TYPE.RENSEN_OK:
                isAcceptRerayGameDataLoad = ProcessRensenOk(model);
                break;
            default:
                isAcceptRerayGameDataLoad = false;
                break;
        }

        // Listeners run after the switch, so they see the state that the handler has already
        // changed.
        Util.SafeInvoke(m_OnRecvPacket, model);

        return isAcceptRerayGameDataLoad;
    }

    /// <summary>
    /// A walking packet replaces the remote lobby player's state with one built from the packet. A
    /// stop only snaps that player to the sent position while it is still moving. Every path
    /// returns true, even when the player is not found.
    /// </summary>
    private bool OnRoomPlayerMove(Coop_Model_Base model)
    {
        Coop_Model_PortalPlayerMove packet = model as Coop_Model_PortalPlayerMove;
        Player chara = GetClientLobbyPlayer(packet.AccessId);
        if (chara == null)
        {
            return true;
        }
        if (packet.IsWalk)
        {
            IState state = packet.ToState(chara);
            chara.StateContext.SetState(state);
        }
        else
        {
            if (chara.StateContext.CurrentState is PlayerStateMove)
            {
                chara.Idle();
                chara.transform.position = packet.Position;
                // A zero direction would give LookRotation no facing to use, so the rotation is
                // kept as it is in that case.
                if (packet.Direction != Vector3.zero)
                {
                    chara.transform.rotation = Quaternion.LookRotation(packet.Direction);
                }
            }
        }
        return true;
    }

    private bool OnSyncPortalInitialCharaPosition(Coop_Model_Base model)
    {
        Coop_Model_PortalPlayerPosition packet = model as Coop_Model_PortalPlayerPosition;
        // Only Request packets are answered. Success and Fail replies are accepted without doing
        // anything.
        if (packet.SyncType != Coop_Model_PortalPlayerPosition.Type.Request)
        {
            return true;
        }

        Coop_Model_PortalPlayerPosition sendPacket = null;

        Player player = GetClientLobbyPlayer(GetLocalAccessId());
        if (player == null)
        {
            // With no local lobby player, the sender still gets an answer: a Fail reply with zero
            // vectors.
            sendPacket = new Coop_Model_PortalPlayerPosition(Coop_Model_PortalPlayerPosition.Type.Fail, Vector3.zero, Vector3.zero);
            SendRoomPacketTo<Coop_Model_PortalPlayerPosition>(model.from_user_id, sendPacket, true);
            return true;
        }

        // The reply goes only to the requester and carries the local player's position and forward
        // direction.
        sendPacket = new Coop_Model_PortalPlayerPosition(Coop_Model_PortalPlayerPosition.Type.Success, player.transform.position, player.transform.forward);
        SendRoomPacketTo<Coop_Model_PortalPlayerPosition>(model.from_user_id, sendPacket, true);
        return true;
    }

    public void SendRematchPacket(string inviteCode, Action onComplete)
    {
        Coop_Model_Rematch sendModel = new Coop_Model_Rematch(Coop_Model_Rematch.SendType.Request, inviteCode);
        // Waits up to 3 seconds for the other clients to answer, then calls onComplete.
        StartCoroutine(_SendRematchPacket(sendModel, 3.0f, onComplete));
    }

    private IEnumerator _SendRematchPacket(Coop_Model_Rematch sendModel, float timeOut, Action onComplete)
    {
        string localAccessId = GetLocalAccessId();
        // Collects every occupied slot except the local one. Each of these must answer before the
        // wait can end early.
        List<SlotInfo> toList = SlotList.Where(s => (s.clientInfo != null) && (s.clientInfo.accessId != localAccessId)).ToList();
        // Any REMACTH packet from a listed client removes that client's slot, whether the packet
        // is an Ack or a Request of its own.
        Action<Coop_Model_Base> onRecvPacket = delegate (Coop_Model_Base model)
        {
            if (model != null && model.packet_type == PACKET_TYPE.REMACTH)
            {
                IEnumerable<SlotInfo> readyUser = toList.Where(s => s.clientInfo != null && s.clientInfo.accessId == model.from_user_id);
                if (readyUser.Any())
                {
                    SlotInfo deleteData = readyUser.First();
                    toList.Remove(deleteData);
                }
            }
        };

        // The listener is attached before the broadcast so that a reply arriving straight away is
        // still counted.
        AddRecvPacketListener(onRecvPacket);
        int sendResult = SendRoomPacketBroadcast(sendModel, true, true);
        // A negative send result means nothing went out, so the wait is skipped and onComplete is
        // called at once.
        if (sendResult < 0)
        {
            RemoveRecvPacketListener(onRecvPacket);
            Util.SafeInvoke(onComplete);
            yield break;
        }

        float timer = timeOut;
        while (toList.Count > 0)
        {
            // A timeOut of zero or less waits with no limit until every slot has answered or
            // emptied.
            if (timeOut > 0.0f)
            {
                if (timer <= 0.0f)
                {
                    break;
                }
                timer -= Time.deltaTime;
            }

            // Slots whose clientInfo has become null no longer block the wait. This covers clients
            // that left during the handshake.
            SlotInfo[] deleteList = toList.Where(s => s.clientInfo == null).ToArray();
            for(int i=0; i<deleteList.Length; ++i)
            {
                toList.Remove(deleteList[i]);
            }

            yield return null;
        }

        // Both exits remove the listener and call onComplete exactly once.
        RemoveRecvPacketListener(onRecvPacket);
        Util.SafeInvoke(onComplete);
    }

    private bool OnReciveRematch(Coop_Model_Base model)
    {
        Coop_Model_Rematch packet = model as Coop_Model_Rematch;
        if(packet == null)
            return true;
        if (Singleton<GlobalDataManager>.IsValid() == false)
            return true;

        // 再戦時の招待コードがどうなるかを入れておこう
        // RequestだったらACK送ろうね
        if (string.IsNullOrEmpty(packet.InviteCode) == false)
        {
            // A non-empty invite code is always stored. Ack replies are built with an empty
            // string, so they never overwrite the stored code.
            Singleton<GlobalDataManager>.I.SetCoopRematchInviteCode(packet.InviteCode);
        }

        if(packet.Type != Coop_Model_Rematch.SendType.Request)
        {
            return true;
        }

        string accessId = GetLocalAccessId();
        // The client does not answer its own request, and it sends an Ack only when a room packet
        // can be sent right now.
        if (model.from_user_id != accessId)
        {
            bool isValidSendMessage = IsValidSendRoomPacket();
            if (isValidSendMessage)
            {
                Coop_Model_Rematch newPacket = new Coop_Model_Rematch(Coop_Model_Rematch.SendType.Ack, string.Empty);
                SendRoomPacketTo<Coop_Model_Rematch>(model.from_user_id, newPacket, true);
            }
        }

        return true;
    }

    private bool ProcessRensenOk(Coop_Model_Base model)
    {
        // Marks the sender's slot as opted in for the rematch, which IsRematchHost reads. A sender
        // with no matching slot is ignored.
        var slotInfo = slotList.FirstOrDefault(info => info.clientInfo != null && info.clientInfo.accessId == model.from_user_id);
        if (slotInfo != null)
        {
            slotInfo.rensenOk = true;
        }
        return true;
    }

    //==================================================================================
    // Stage関係
    //==================================================================================

    /// <summary>
    /// StageManager系パケット
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    bool StageManagerPacketProcess(Coop_Model_Base model)
    {
        // Returns false only when no StageManager exists. After that every packet, including
        // unmatched ones, returns true.
        if (Singleton<StageManager>.IsValid() == false)
        {
            return false;
        }

        {
            Coop_Model_StatePacket statePacket = model as Coop_Model_StatePacket;
            if (statePacket != null)
            {
                IState state = statePacket.ToState();
                if (state != null)
                {
                    // The per-client sequence check drops state packets whose SendNo is not
                    // accepted for that ClientId. The last accepted number is then recorded.
                    if (Singleton<StageManager>.I.IsValidSequenceNo(model.ClientId, model.SendNo))
                    {
                        Singleton<StageManager>.I.SetSequenceNo(model.ClientId, model.SendNo);
                        Singleton<StageManager>.I.StateContext.SetState(state, false);	// 受けたステートは送り返さない（ゲストはこれで進む）
                    }
                }
                return true;
            }
        }
        {
            Coop_Model_SpawnEnemies packet = model as Coop_Model_SpawnEnemies;
            if (packet != null)
            {
                int key = packet.Key;
                List<InGameManager.Enemy> enemies = packet.Enemies;
                var pair = new KeyValuePair<int, List<InGameManager.Enemy>>(key, enemies);
                // The packet key and enemy list are paired and passed with the stage object ids so
                // spawned enemies share their ids across clients.
                Singleton<StageManager>.I.SpawnEnemiesSyncIds(pair, packet.StageObjectIds);
                return true;
            }
        }

        {
            Coop_Model_PumpkinBomCrush packet = model as Coop_Model_PumpkinBomCrush;
            if(packet != null)
            {
                Singleton<StageManager>.I.ForcedDestroyBullet(packet.shooterId, packet.bodyId, packet);
                return true;
            }
        }

        {
            Coop_Model_StageInPlayerCamera packet = model as Coop_Model_StageInPlayerCamera;
            if (packet != null)
            {
                // A camera-complete packet only counts while the stage is in its stage-in state.
                // Otherwise nothing happens, and the code falls through to the effect check.
                StageManagerStateStageIn state = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStateStageIn;
                if (state != null)
                {
                    state.CompletePlayerCamera();
                }
            }
        }
        {
            Coop_Model_StageInBossCamera packet = model as Coop_Model_StageInBossCamera;
            if (packet != null)
            {
                StageManagerStateStageIn state = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStateStageIn;
                if (state != null)
                {
                    state.CompleteBossCamera();
                }

                if (Singleton<InGameManager>.IsValid())
                {
                    InGameManager.Stage stage = Singleton<InGameManager>.I.GetStageData(packet.StageId);
                    if (stage != null)
                    {
                        // Also marks that stage so its boss-appearance camera is skipped.
                        stage.IsSkipBossAppearCamera = true;
                    }
                }
            }
        }
        if (model.packet_type == PACKET_TYPE.EFFECT)
        {
            Coop_Model_Effect packet = model as Coop_Model_Effect;
            if (packet != null)
            {
                // The effect rotation arrives as Euler angles and is turned into a quaternion
                // before the effect is created.
                Quaternion euler = Quaternion.Euler(packet.euler);
                Singleton<EffectManager>.I.Create(packet.efId, packet.pos, euler);
            }
        }
        return true;
    }

    /// <summary>
    /// StageObject系パケット
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    bool StageObjectPacketProcess(Coop_Model_Base model)
    {
        if (Singleton<StageManager>.IsValid() == false)
        {
            return false;
        }

        // Routes the packet to the stage object named by dest_object_id, which queues it in its
        // own receiver. Returns false when there is no stage manager or no such object.
        StageObject stageObject = Singleton<StageManager>.I.GetStageObject(model.dest_object_id);
        if (stageObject == null)
        {
            return false;
        }

        stageObject.PacketReceiver.Set(model);
        return true;
    }

    //=============================
    #region Kick制御コードネ
    /// <summary>
    /// セルフキックできるならやる
    /// </summary>
    /// <returns>ゲームから強制追放した場合はtrueを、そうでない場合はfalseを返却</returns>
    private bool UpdateSelfKick()
    {
        // Every condition must hold before time is counted: connected, disconnect time above zero,
        // no code request, not the owner, and self-kick enabled.
        if (ValnetixWebSocket.I.IsConnected() && selfKickDisconnectTime > 0.0f && !isCodeRequest)
        {
            if(!IsRoomOwner())
            {
                if (isEnableSelfKick)
                {
                    bool kick = false;
                    Character c = CharacterManager.I.myChara;
                    // Time counts only while the local character exists, is not an enemy, is
                    // alive, can act, and is in a state whose ID is not 1. Any other case resets
                    // the timer.
                    if (c != null && !CharacterManager.I.myChara.IsEnemy() && !c.IsDead() && !c.IsPredactionUnableAct() && c.StateContext != null && c.StateContext.CurrentState != null && c.StateContext.CurrentState.GetID() != 1)
                    {
                        kick = true;
                    }

                    if (kick)
                    {
                        selfKickTimer += Time.deltaTime;
                        // The dialog opens once, when the warning time is reached. Closing it
                        // resets the timer and re-arms the dialog.
                        if (isShowSelfKickWarningDialog && selfKickTimer >= selfKickWarningTime)
                        {
                            isShowSelfKickWarningDialog = false;
                            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SELF_KICK_WARNING), (int)selfKickDisconnectTime), (Dialog.Result ret) =>
                            {
                                ResetSelfKickTimer();
                            }, false);
                        }
                        else if (selfKickTimer >= selfKickWarningTime + selfKickDisconnectTime)
                        {
                            if (!isSelfKick)
                            {
                                isSelfKick = true;
                                
                                // 本来は自分は自分を送りたいが面倒なのでそのまま抜ける
                                Coop_Model_RoomLeave roomLeavePacket = new Coop_Model_RoomLeave();
                                roomLeavePacket.token = GetLocalAccessId();
                                // The leave packet carries the local access id as its token, and
                                // its kick flag is true because isSelfKick was just set.
                                roomLeavePacket.kick = isSelfKick;

                                SendRoomPacketBroadcast<Coop_Model_RoomLeave>(roomLeavePacket, true, false);

                                // The sequence number is read right after the broadcast and used
                                // to wait until that send has completed.
                                StartCoroutine(WaitForSelfKickPacketAckRoutine(ValnetixWebSocket.I.CurrentSequenceNo));
                            }
                            return true;
                        }
                    }
                    else
                    {
                        ResetSelfKickTimer();
                    }
                }
            }
        }
        return false;
    }

    private IEnumerator WaitForSelfKickPacketAckRoutine(int sequence_no)
    {
        // Waits one frame at a time until the send completes, the InGameManager is gone, or the
        // socket drops. Any of these leads to the disconnect handling below.
        while (Singleton<InGameManager>.IsValid() && ValnetixWebSocket.I.IsConnected())
        {
            if (ValnetixWebSocket.I.IsCompleteSend(sequence_no))
            {
                break;
            }
            yield return 0;
        }

        // The host-disconnect handling runs before the socket is closed.
        OnDisconnectHost(null);

        // 接続を閉じる
        ValnetixWebSocket.I.Close(1000, "Bye!");
    }

    public void ResetSelfKickTimer()
    {
        // Also re-arms the warning dialog, so the next idle period shows it again.
        selfKickTimer = 0.0f;
        isShowSelfKickWarningDialog = true;
    }

    public void ResetKickStatus()
    {
        // Clears every self-kick flag and turns the feature off until IsEnableSelfKick is set
        // again.
        isCodeRequest = false;
        isEnableSelfKick = false;
        isShowSelfKickWarningDialog = true;
        isSelfKick = false;
        ResetSelfKickTimer();
    }
    #endregion

}
#endregion

#region RoomLobbyProcess
public partial class CoopManager
{
    /// <summary>
    /// 位置情報の送信を排除するリスト
    /// </summary>
    Type[] RemoveMovePacketTypes = new Type[] { typeof(Coop_Model_Position), typeof(Coop_Model_ActionSkillMove), typeof(Coop_Model_PlayerMove) };

    #region パケット送信
    // パケットのシーケンス番号のレンジが見れるように保存しておくリスト
    private List<int> usedContinuePacketSequenceNums = new List<int>();

    private bool isWaitingAccept = false;//ACK受け取り待ち

    public bool isAutoMatchingOpen;

    // 途中死亡したキャラが復帰するのが許可されたクエストかどうか
    public bool isEnableChangeCharaInRestrictedQuest = false;

    // 4人ルームのためのスロットリスト
    private CoopManager.SlotInfo[] slotList = new CoopManager.SlotInfo[MaxClient];

    // ================================================================
    // 随時更新用の処理
    // ================================================================
    bool bAutoRefreshRoomInfo;                      // 随時ロビー情報更新してるか
    /// <summary>
    /// Called after a room-info refresh, when automatic refreshing is running.
    /// </summary>
    System.Action<Network.Error> refreshCallback;   // ロビー情報の更新したときのアクション登録用
    /// <summary>
    /// Seconds between automatic room-info refreshes.
    /// </summary>
    float refreshRoomInfoSpan = 5.0f;               // ロビー情報更新間隔時間
    /// <summary>
    /// Set when an unknown sender starts a one-time refresh and cleared in that refresh's callback,
    /// so only one such refresh runs at a time.
    /// </summary>
    bool bRefreshRoomInfoOnce;                      // 一度だけロビー情報の更新を行う

    /// <summary>
    /// 人数比でマッチングを開始する場合に親が承認を求めた
    /// </summary>
    public OnConfirmEventHandler OnConfirm;
    /// <summary>
    /// Being a set, it stores a client id only once, even if the same client accepts twice.
    /// </summary>
    HashSet<int> acceptedClientIds = new HashSet<int>();

    /// <summary>
    /// マッチング開始時の通信
    /// </summary>
    public OnInvokeMatchStartHandler OnInvokeMatch;

    /// <summary>
    /// マッチング開始時にパケットを受信した場合
    /// </summary>
    public OnReciveInvokeMatchPacketHandler OnReciveInvokeMatchPacket;

    /// <summary>
    /// One entry per room slot, sized by MaxClient.
    /// </summary>
    public int[] slotPublish = new int[MaxClient];

    public int availableNum = 0;  // かかりきりでも入れるかもしれない部屋数
    #endregion
}
#endregion

#endregion
