using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public partial class CoopManager : Singleton<CoopManager>
{
    void Update()
    {
        // 無効になってるので蹴り処理
        if (UpdateSelfKick()) return;

        // 新しいパケットがあるかを確認する
        List<Coop_Model_Base> packets = Singleton<CoopManager>.I.PacketReceiver.packets;
        if (packets.Count == 0) return;

        List<Coop_Model_Base> packetsCopy = new List<Coop_Model_Base>(packets);
        foreach (Coop_Model_Base fixedPacket in packetsCopy)
        {
            // 共通的なパケット
            if (fixedPacket.dest_object_id == 1000)
            {
                if (CoopManagerPacketProcess(fixedPacket))
                {
                    PacketReceiver.AddDeleteQueue(fixedPacket);
                }
                continue;
            }

            // クリア後吹っ飛ばす
            if (IsInGameCleared)
            {
                PacketReceiver.AddDeleteQueue(fixedPacket);
                continue;
            }

            // Stageパケットを利用する
            if (fixedPacket.dest_object_id == 1001)
            {
                if (StageManagerPacketProcess(fixedPacket))
                {
                    PacketReceiver.AddDeleteQueue(fixedPacket);
                }
                continue;
            }

            // スタンプ関連パケットを処理する
            if (fixedPacket.dest_object_id == 1002)
            {
                if (Singleton<StampManager>.IsValid() && Singleton<StampManager>.I.PacketProcess(fixedPacket))
                {
                    PacketReceiver.AddDeleteQueue(fixedPacket);
                }
                continue;
            }

            // 会話パケットを処理する
            if (fixedPacket.dest_object_id == 1003)
            {
                if (Singleton<InGameManager>.IsValid()
                    && Singleton<InGameManager>.I.InGameUI.stageTalkEventListener != null
                    && Singleton<InGameManager>.I.InGameUI.stageTalkEventListener.PacketProcess(fixedPacket))
                {
                    PacketReceiver.AddDeleteQueue(fixedPacket);
                }
                continue;
            }

            // クエストタイプイベントパケットを処理する
            if (fixedPacket.dest_object_id == 1004)
            {
                if (Singleton<InGameManager>.IsValid()
                    && Singleton<InGameManager>.I.QuestTypeEventController != null
                    && Singleton<InGameManager>.I.QuestTypeEventController.PacketProcess(fixedPacket))
                {
                    PacketReceiver.AddDeleteQueue(fixedPacket);
                }
                continue;
            }

            if (fixedPacket.packet_type == PACKET_TYPE.PLAYER_AUTO_SUPPORT)
            {
                if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.AutoSupportPacketProcess(fixedPacket))
                {
                    PacketReceiver.AddDeleteQueue(fixedPacket);
                }

                continue;
            }


            // ステージオブジェクトを処理する
            if (StageObjectPacketProcess(fixedPacket))
            {
                PacketReceiver.AddDeleteQueue(fixedPacket);
            }
        }

        // 不要になったパケットを削除する
        PacketReceiver.EraseUsedPacket();
    }

    public bool IsCoop
    {
        get
        {
            return m_IsCoop;
        }
        set
        {
            m_IsCoop = value;
        }
    }

    public PacketReceiver PacketReceiver
    {
        get
        {
            if (m_PacketReceiver == null)
            {
                m_PacketReceiver = this.gameObject.AddComponent<PacketReceiver>();
            }
            return m_PacketReceiver;
        }
    }

    public void Clear()
    {
        RoomClear();

        PacketReceiver.EraseAllPackets();
        IsCoop = false;
        m_SuspendResumeCount = 0;
    }

    private IEnumerator RequestCoroutineConnect(string path, List<int> ports, string fromId, int ackPrefix)
    {
        // 古い接続を切る
        yield return StartCoroutine(RequestCoroutineClose());

        if (ports == null)
        {
            ports = new List<int>();
        }

        if (ports.Count == 0)
        {
            var uri = new Uri(path);
            ports.Add(uri.Port);
        }

        ResetKickStatus();
        foreach (int port in ports)
        {
            // 接続完了を待つ
            float timeoutTimer = CONNECT_TIMEOUT;
            string connectPath = GetRelayServerPath(path, port);
            Singleton<ValnetixWebSocket>.I.Connect(connectPath, fromId, ackPrefix);
            usedContinuePacketSequenceNums.Clear();
            while (!Singleton<ValnetixWebSocket>.I.IsConnected()
                && timeoutTimer > 0f
                && Singleton<ValnetixWebSocket>.I.CurrentConnectionStatus != ValnetixWebSocket.CONNECTION_STATUS.ERROR)
            {
                timeoutTimer -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            if (Singleton<ValnetixWebSocket>.I.IsConnected())
            {
                yield break;
            }
        }
    }

    private string GetRelayServerPath(string path, int port)
    {
        var builder = new System.UriBuilder(path);
        builder.Port = port;
        return builder.Uri.ToString();
    }

    private IEnumerator RequestCoroutineClose(ushort code = 1000, string message = "Bye!")
    {
        // 切断完了を待つ
        if (Singleton<ValnetixWebSocket>.I.IsConnected())
        {
            Singleton<ValnetixWebSocket>.I.Close(code, message);
            while (Singleton<ValnetixWebSocket>.I.IsConnected())
            {
                yield return new WaitForEndOfFrame();
            }
        }
    }

    /// <summary>
    /// クエスト開始時に呼ばれるメソッド
    /// </summary>
    public void OnMissionSelected(CoopQuestModel.Mission mission)
    {
        gameType = (GameType)mission.gameType;
        bgmNameClear = mission.bgmNameClear;
        bgmNameLobby = mission.bgmNameLobby;
    }

    /// <summary>
    /// クライアントに送信する
    /// </summary>
    private int SendTo<T>(string accessId, T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null)
        where T : Coop_Model_Base
    {
        return SendTo(accessId, model, typeof(T), promise, onReceiveAck);
    }

    /// <summary>
    /// クライアントに送信する
    /// </summary>
    private int SendTo(string accessId, Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null)
    {
        if (!Singleton<ValnetixWebSocket>.I.IsConnected())
        {
            return -1;
        }
        
        return Singleton<ValnetixWebSocket>.I.Send(model, type, accessId, promise, onReceiveAck);
    }

    /// <summary>
    /// ホストに送信する
    /// </summary>
    private int SendToHost<T>(T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null)
        where T : Coop_Model_Base
    {
        return SendToHost(model, typeof(T), promise, onReceiveAck);
    }

    /// <summary>
    /// ホストに送信する
    /// </summary>
    private int SendToHost(Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null)
    {
        string accessId = GetOwnerAccessId();
        return SendTo(accessId, model, type, promise, onReceiveAck);
    }

    /// <summary>
    /// 接続済みのPeerそれぞれに送信する
    /// </summary>
    private int SendBroadcast<T>(T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null)
        where T : Coop_Model_Base
    {
        return SendBroadcast(model, typeof(T), promise, onReceiveAck);
    }

    /// <summary>
    /// 接続済みのPeerそれぞれに送信する
    /// </summary>
    private int SendBroadcast(Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null)
    {
        if (!Singleton<ValnetixWebSocket>.I.IsConnected())
        {
            return -1;
        }
        return Singleton<ValnetixWebSocket>.I.Send(model, type, "@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@", promise, onReceiveAck);
    }

    public bool IsInGame()
    {
        ClientInfo clientInfo = GetLocalClientInfo();
        if (clientInfo == null) return false;
        return ClientStatus.PLAY_INGAME <= clientInfo.status;
    }

    public bool IsInLobby()
    {
        ClientInfo clientInfo = GetLocalClientInfo();
        if (clientInfo == null) return false;
        return clientInfo.status < ClientStatus.PLAY_INGAME;
    }

    /// <summary>
    /// インゲーム画面開始直後かどうかを返す
    /// </summary>
    public bool IsInGameStarting()
    {
        ClientInfo clientInfo = GetLocalClientInfo();
        if (clientInfo == null) return false;
        if (clientInfo.status < ClientStatus.PLAY_INGAME) return false;
        if (ClientStatus.CLEAR <= clientInfo.status) return false;
        return true;
    }

    /// <summary>
    /// 参加中の人全員が接続済みかを返す
    /// </summary>
    public int GetResultConnection()
    {
        int userCount = GetValidClientCount();
        if (userCount <= 1)
        {
            return 1;
        }

        int ingameCount = SlotList.Count(c => c.clientInfo != null && c.clientInfo.status != ClientStatus.LEAVE);
        if (ingameCount > 1)
        {
            return 1;
        }

        return 0;
    }

    public QuestGenerateModel.Param QuestData
    {
        get;
        private set;
    }

    public bool IsQuestResultSync
    {
        get
        {
            return RoomInfo != null && RoomInfo.userLobby != null && RoomInfo.userLobby.isQuestSync;
        }
    }

    /// <summary>
    /// インゲームクリア時にクエスト失敗フラグを戻す
    /// </summary>
    void InGameClear()
    {
        IsCoopQuestFailedFlag = false;
    }

    public List<UserStatusModel.AddPassiveSkill> GetCoopResonancePassiveSkillList(int cId)
    {
        return QuestGenerateModel.GetCoopResonancePassiveSkillList(QuestData, cId);
    }

    public int[] GetCoopResonanceEffectList()
    {
        return QuestGenerateModel.GetCoopResonanceEffectList(QuestData);
    }

    public int GetCoopResonanceEffect(int cId)
    {
        return QuestGenerateModel.GetCoopResonanceEffect(QuestData, cId);
    }

    public string[] GetCoopResonanceSEList()
    {
        return QuestGenerateModel.GetCoopResonanceSEList(QuestData);
    }

    public string GetCoopResonanceSE(int cId)
    {
        return QuestGenerateModel.GetCoopResonanceSE(QuestData, cId);
    }

    /// <summary>
    /// コープ共鳴効果があるかを返す
    /// </summary>
    public bool HasCoopResonance()
    {
        if (QuestData == null) return false;
        if (QuestData.crdGrpEffct == null) return false;
        return true;
    }

    /// <summary>
    /// コープ共鳴効果のBGMがあるかを返す
    /// </summary>
    public bool HasCoopResonanceBGM(bool isBoss)
    {
        if (!HasCoopResonance()) return false;

        if (isBoss)
        {
            if (!string.IsNullOrEmpty(QuestData.crdGrpEffct.bossBgmId)) return true;
        }
        else if (!string.IsNullOrEmpty(QuestData.crdGrpEffct.bgmId))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// マッチングを開始する
    /// </summary>
    public void StartMatch(QuestGenerateModel.RequestCoop requestData, Action<bool> onComplete)
    {
        Singleton<NetworkManager>.I.m_IsOnlineMode = true;
        StartCoroutine(RequestCoroutineStartMatch(requestData, onComplete));
    }

    /// <summary>
    /// マッチングを終了する
    /// </summary>
    public void StopMatch(Action onComplete)
    {
        if (!Singleton<ValnetixWebSocket>.I.IsConnected())
        {
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }
        StartCoroutine(RequestCoroutineStopMatch(onComplete));
    }

    private IEnumerator RequestCoroutineStartMatch(QuestGenerateModel.RequestCoop requestData, Action<bool> onComplete)
    {
        App.Network.Error retError = App.Network.Error.Unknown;
        QuestGenerateModel retData = null;
        yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<QuestGenerateModel.RequestCoop, QuestGenerateModel>(
            QuestGenerateModel.RequestCoop.path,
            requestData,
            ret =>
            {
                retError = ret.Error;
                retData = ret;
            },
            string.Empty));

        switch (retError)
        {
            case App.Network.Error.None:
                {
                    if (retData.result.slotInfo != null)
                    {
                        RoomInfo.userLobby.slotInfos = retData.result.slotInfo;
                        UpdateClientInfo();
                    }
                    QuestData = retData.result;
                    NowStatus = RoomStatus.MATCH;
                    GetLocalClientInfo().status = ClientStatus.START;
                    SetTargetTokens(retData.result.userContinueTokens);
                    Singleton<GlobalDataManager>.I.isExploreQuest = false;
                    Singleton<GlobalDataManager>.I.m_IsInfiniteDungeon = false;
                    Util.SafeInvoke(onComplete, true);
                    yield break;
                }

            case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, retError, sel =>
                    {
                        if (onComplete != null)
                        {
                            onComplete(false);
                        }
                    });
                    yield break;
                }

            case App.Network.Error.ERR_QUEST_REQUIRE_VIOLATE:
                {
                    string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_REQUIRE_VIOLATE);
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, sel =>
                    {
                        Util.SafeInvoke(onComplete, false);
                    }, false);
                    yield break;
                }

            case App.Network.Error.ERR_QUEST_RESTRICT_VIOLATE:
                {
                    // パーティを解散する
                    Singleton<CoopManager>.I.LeaveRoom(null);
                    string message = string.Empty;
                    QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
                    if (quest.restrict != null && !string.IsNullOrEmpty(quest.restrict.text))
                    {
                        message = string.Format(
                            Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE_TEXT ),
                            quest.restrict.text );
                    }
                    else
                    {
                        message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_QUEST_RESTRICT_VIOLATE);
                    }
                    message = message + "\n\n" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_PARTY_BROKEN_UP);
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, sel =>
                    {
                        if (onComplete != null)
                        {
                            onComplete(false);
                        }
                    }, false);
                    yield break;
                }

            default:
                {
                    // リトライを確認する
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, retError, sel =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            StartMatch(requestData, onComplete);
                        }
                        else if (onComplete != null)
                        {
                            onComplete(false);
                        }
                    });
                    break;
                }
        }
    }

    private IEnumerator RequestCoroutineStopMatch(Action onComplete = null, ushort code = 1000, string msg = "Bye!")
    {
        yield return StartCoroutine(RequestCoroutineClose(code, msg));

        if (onComplete != null)
        {
            onComplete();
        }
        yield return null;
    }

    /// <summary>
    /// 受信したパケットに対するイベント
    /// </summary>
    bool ProcessInGameContinuePacket(Coop_Model_Continue continueModel)
    {
        // クエストクリア後は何もしない
        if (Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.Clear) return true;

        // 使った復活パケットはキューから削除
        if (usedContinuePacketSequenceNums.Contains(continueModel.sequence_no))
        {
            return true;
        }
        usedContinuePacketSequenceNums.Add(continueModel.sequence_no);

        // コンティニュートークンを更新
        SetTargetTokens(continueModel.userContinueTokens);

        int playerId = continueModel.playerId;
        int revivePlayer = continueModel.reviverId;

        SoundManager.JINGLE j = SoundManager.JINGLE.Continue_alone;
        Singleton<SoundManager>.I.Play(j, false);

        Singleton<StageManager>.I.RevivePlayer(playerId, false, null, revivePlayer);
        IncrementFriendContinueCount(continueModel.from_user_id);

        // アイコン上のプレイヤーネーム表示
        ClientInfo fromClientInfo = GetClientInfo(continueModel.from_user_id);
        ClientInfo slotClientInfo = GetSlotClientInfo(playerId);
        string fromUserName = fromClientInfo != null ? fromClientInfo.userName : string.Empty;
        string reviverStr = IsCoop4
                ? (slotClientInfo != null ? slotClientInfo.userName : string.Empty)
                : fromUserName;
        string message = string.Empty;
        if (IsCoop2p || (slotClientInfo != null && continueModel.from_user_id == slotClientInfo.accessId))
        {
            message = string.Format(
                Singleton<MessageManager>.I.GetMessage( Message.Common_msg.COOP_REVIVE_MYSELF ),
                reviverStr );
        }
        else
        {
            message = string.Format(
                Singleton<MessageManager>.I.GetMessage( Message.Common_msg.COOP_REVIVE_OTHER ),
                fromUserName, reviverStr );
        }
        Singleton<UIManager>.I.CommonUI.OpenLineDialog(message);

		if( IsCoop4 )
		{
			// コープ4人はプレイヤー位置に関係なく閉じる
			bool isReleasePlayer = slotClientInfo != null && GetLocalAccessId() == slotClientInfo.accessId;
			if( isReleasePlayer ) CloseCoopDialogs();
		}

        // 復活したキャラのHPが0の全プレイヤーは、
        // ホストはゲームを再開する
        bool isLocalResume = IsRoomOwner()
			&& ( Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue
				|| IsOtherPlayersHpZero( playerId ) );

        if (isLocalResume)
        {
            Singleton<StageManager>.I.StateContext.SetState(new StageManagerStatePlaying(Singleton<StageManager>.I), true);
        }
        return true;
    }

    private ClientInfo GetSlotClientInfo(int slotNo)
    {
        if (slotNo < 0 || slotNo >= SlotList.Count()) return null;
        return SlotList[slotNo].clientInfo;
    }

    bool ProcessInGameRaysActionPacket(Coop_Model_RaysAction raysActionModel)
    {
        // 使った復活パケットはキューから削除
        if (usedContinuePacketSequenceNums.Contains(raysActionModel.sequence_no))
        {
            return true;
        }
        usedContinuePacketSequenceNums.Add(raysActionModel.sequence_no);

        // コンティニュートークンを更新
        SetTargetTokens(raysActionModel.userContinueTokens);

        int playerId = raysActionModel.playerId;
        int reviverId = raysActionModel.reviverId;
        float hpRate = raysActionModel.hpRate;
        int effectId = raysActionModel.effectId;

        // リバイブ効果を行ったプレイヤー
        Player reviver = null;
        if (reviverId >= 0 && reviverId < Singleton<InGameManager>.I.players.Length && Singleton<InGameManager>.I.players[reviverId] != null)
        {
            reviver = Singleton<InGameManager>.I.players[reviverId];
        }

        Player player = Singleton<StageManager>.I.RevivePlayer(
            playerId,
            StageManager.ReviveType.PlayerAction,
            hpRate,
            effectId,
            false,
            null,
            reviver,
            true);

        // プレイヤーがいない場合は無視
        if (player == null) return true;
        // 復活したプレイヤーが自身で無い場合は無視
        if (IsCoop2p && !Singleton<CoopManager>.I.IsMyChara(playerId)) return true;

        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Continue_alone, false);

        // アイコン上のプレイヤーネーム表示
        if (!string.IsNullOrEmpty(raysActionModel.from_user_id))
        {
            ClientInfo fromUser = GetClientInfo(raysActionModel.from_user_id);
            if (fromUser != null)
            {
                string fromUserName = fromUser.userName;
                string reviverStr = player.GetUserName();
                string message = string.Format(
                    Singleton<MessageManager>.I.GetMessage( Message.Common_msg.COOP_REVIVE_OTHER ),
                    fromUserName, reviverStr );
                Singleton<UIManager>.I.CommonUI.OpenLineDialog(message);
            }
        }

        Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);

        CloseCoopDialogs();

        // 復活したキャラのHPが0の全プレイヤーは、
        // ホストはゲームを再開する
        bool isLocalResume = IsRoomOwner()
            && (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue || IsOtherPlayersHpZero(playerId));
        if (isLocalResume)
        {
            Singleton<StageManager>.I.StateContext.SetState(new StageManagerStatePlaying(Singleton<StageManager>.I), true);
        }

        return true;
    }

    bool ProcessInGameRebornFromQuestSettingPacket(Coop_Model_RebornFromQuestSetting model)
    {
        // クエストクリア後は何もしない
        if (Singleton<StageManager>.I.GetStageStateId() == StageManager.StateID.Clear) return true;

        // 使った復活パケットはキューから削除
        if (usedContinuePacketSequenceNums.Contains(model.sequence_no))
        {
            return true;
        }
        usedContinuePacketSequenceNums.Add(model.sequence_no);

        // コンティニュートークンを更新
        SetTargetTokens(model.userContinueTokens);

        int playerId = model.playerId;
        int effectId = model.effectId;

        Player player = Singleton<StageManager>.I.RevivePlayer(
            playerId,
            StageManager.ReviveType.QuestSetting,
            1f,
            effectId,
            false,
            null,
            null,
            true);

        // プレイヤーキャラが有効な時
        if (player != null)
        {
            Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Continue_alone, false);

            // 対象のダイアログをを強制的に閉じるのは自分だけ
            if (Singleton<CoopManager>.I.IsMyChara(playerId))
            {
                Singleton<UIManager>.I.CommonUI.CloseDialog(Dialog.Result.No);
                CloseCoopDialogs();
            }
        }

        // 復活したキャラのHPが0の全プレイヤーは、
        // ホストはゲームを再開する
        int id = Singleton<StageManager>.I.StateContext.CurrentState.GetID();
        bool isLocalResume = IsRoomOwner()
            && (id == 6
            || IsOtherPlayersHpZero(playerId))
                && !(id == 3);

        if (isLocalResume)
        {
            Singleton<StageManager>.I.StateContext.SetState(new StageManagerStatePlaying(Singleton<StageManager>.I), true);
        }

        return true;
    }

    /// <summary>
    /// QTEのキー状態を更新する
    /// </summary>
    bool ProcessInGameQTEJudgeUpdate(Coop_Model_Base model)
    {
        if (Singleton<InGameManager>.I.IsJudgeQuickTimeEvent())
        {
            if (model != null)
            {
                Singleton<InGameManager>.I.QuickTimeEventManager.HandleCoop(model);
            }
        }
        return true;
    }

    bool IsOtherPlayersHpZero(int playerSlotNo)
    {
        if (!Singleton<CharacterManager>.IsValid()) return false;

        bool isAlreadyResume = true;

        foreach (var chara in Singleton<CharacterManager>.I.SearchHpNotZeroPlayers())
        {
            var player = chara as Player;
            if (player != null && player.PlayerSlotNo == playerSlotNo)
            {

            }
            else
            {
                isAlreadyResume = false;
            }
        }

        return isAlreadyResume;
    }

    bool ProcessInGamePlayerPrePuppetPacket(Coop_Model_PlayerPrePuppet puppetModel)
    {
        Singleton<StageManager>.I.PrePuppetPlayer(puppetModel.playerId, puppetModel.eid);
        return true;
    }

    bool ProcessInGamePlayerPuppetPacket(Coop_Model_PlayerPuppet puppetModel)
    {
        Singleton<StageManager>.I.PuppetPlayer(puppetModel.playerId, puppetModel.ringleaderObjectId, puppetModel.eid);
        return true;
    }

    bool ProcessInGameCharacterChangePacket(Coop_Model_CharacterChange characterChangeModel)
    {
        if (characterChangeModel.newPlayerId >= 0 && Singleton<InGameManager>.I.players.Length > characterChangeModel.newPlayerId && Singleton<InGameManager>.I.players[characterChangeModel.newPlayerId] != null)
        {
            if (characterChangeModel.isDead)
            {
                Singleton<InGameManager>.I.players[buddyPlayerSlotNo].gameObject.SetActive(false);
            }
            Singleton<InGameManager>.I.players[characterChangeModel.newPlayerId].gameObject.SetActive(true);

            // コープのバディキャラを更新する
            this.buddyPlayerSlotNo = characterChangeModel.newPlayerId;
            this.buddyPlayer = Singleton<InGameManager>.I.players[buddyPlayerSlotNo].unit;

            Singleton<InGameManager>.I.InGameUI.PlayAppearBuddyChara(Singleton<InGameManager>.I.players[buddyPlayerSlotNo]);

            Player newPlayer = Singleton<InGameManager>.I.players[buddyPlayerSlotNo];
            int oldPlayerId = characterChangeModel.oldPlayerId;
            Player oldPlayer = (oldPlayerId >= 0 && oldPlayerId < Singleton<InGameManager>.I.players.Length)
                ? Singleton<InGameManager>.I.players[oldPlayerId]
                : null;


            // コープの場合、パケットが膨大になるので、ダネキャラチェンジのタイミングで
            // プレイヤーのパペット更新を実行させ、パケットを未送信へ戻す
            if (newPlayer != null && Singleton<CoopManager>.I.IsCoop && newPlayer.IsPuppet)
            {
                Singleton<InGameManager>.I.players[buddyPlayerSlotNo].OnPuppetCharaChangePacket(oldPlayer );
            }

            if (Singleton<InGameManager>.I.QuestTypeEventController != null)
            {
                if( oldPlayer != null )
                    Singleton<InGameManager>.I.QuestTypeEventController.OnReturnPlayer(oldPlayer);

                if( newPlayer != null )
                    Singleton<InGameManager>.I.QuestTypeEventController.OnAppearPlayer(newPlayer);
            }

            return true;
        }
        return false;
    }

    public bool ProcessInGameRoomLeavePacket(Coop_Model_RoomLeave disconnectModel)
    {
        // 必要な参照が用意できていない場合は、処理できない
        if (!Singleton<InGameManager>.IsValid()
            || !Singleton<UIManager>.IsValid()
            || !Singleton<CharacterManager>.IsValid()
            || !Singleton<StageManager>.IsValid()
            )
        {
            return false;
        }

        bool isRoomOwnerDisconnect = GetOwnerAccessId() == disconnectModel.token ||
                                        GetLocalAccessId() == disconnectModel.token;




        if (11 <= (int)GetLocalClientInfo().status )
        {
            // Clear後は、再接続を試みないのでここで切断フラグを立てておきます。
            if (isRoomOwnerDisconnect)
            {
                IsDisconnectHost = true;
            }

            ClientInfo clientInfo = GetClientInfo(disconnectModel.token);
            if (clientInfo != null)
            {
                clientInfo.status = ClientStatus.LEAVE;
            }

            return true;
        }


        if (isRoomOwnerDisconnect)
        {
            if (!IsSinglePlayer())
            {
                IsDisconnectHost = true;
                OnDisconnectHost(disconnectModel);
            }
        }
        else
        {
            ClientInfo clientInfo = GetClientInfo(disconnectModel.token);
            if (clientInfo != null)
            {
                if (clientInfo.status != ClientStatus.LEAVE)
                {
                    OnDisconnectGuest(disconnectModel);
                }
            }
        }

        if (!IsInGameStarting())
        {
            CheckCoopQuestFailed();
        }

        return true;
    }

    bool ProcessInGameRoomStatusResponsePacket(Coop_Model_RoomStatusResponse roomStatusResponseModel)
    {
        foreach (SlotInfo slotInfo in SlotList)
        {
            ClientInfo clientInfo = slotInfo.clientInfo;
            // コープ参戦者が抃けていたり、すでにゲームを終了している場合は無視する
            if (clientInfo == null || clientInfo.status == ClientStatus.LEAVE)
            {
                continue;
            }

            // コープ参戦者が存在しなければ、コープ退去処理を行う。
            string accessId = clientInfo.accessId;
            if (!roomStatusResponseModel.UserIds.Contains(accessId))
            {
                Coop_Model_RoomLeave loopBackModel = CreateLoopBackRoomLeavePacket(accessId);
                Singleton<ValnetixWebSocket>.I.OnReceivePacket(loopBackModel);
            }
        }

        return true;
    }

    bool ProcessInGameFailQuestPacket(Coop_Model_FailQuest failQuestModel)
    {
        // ルームオーナー自身ではない場合はクエスト失敗処理を走らせます
        if (!IsRoomOwner())
        {
            if (Singleton<StageManager>.IsValid())
            {
                Singleton<StageManager>.I.FailMission();
            }
        }
        return true;
    }

    private void OnDisconnectGuest(Coop_Model_RoomLeave model)
    {
        CoopManager.ClientInfo clientInfo = GetClientInfo(model.token);
        clientInfo.status = CoopManager.ClientStatus.LEAVE;

        if (!Singleton<StageManager>.I.IsEndTalking())
        {
            if (model.kick)
            {
                ShowDisconnectKickMessage(clientInfo.userName);
            }
            else
            {
                ShowDisconnectMessage(clientInfo.userName);
            }
        }

        Player player = null;

        if (IsCoop2p)
        {
            if (Singleton<InGameManager>.I.players.Length > buddyPlayerSlotNo && buddyPlayerSlotNo >= 0)
            {
                player = Singleton<InGameManager>.I.players[buddyPlayerSlotNo];
            }
        }
        else
        {
            if (Singleton<InGameManager>.I.players.Length > clientInfo.slotIndex && clientInfo.slotIndex >= 0)
            {
                player = Singleton<InGameManager>.I.players[clientInfo.slotIndex];
            }
        }

        if (player != null)
        {
            SetFriendAIController(player);

            // 生きていて予約状態でない場合はアイドルにして
            // プレイヤー入力を禁止にする
            if (player.IsAlive() && !player.IsPredactionUnableAct())
            {
                player.Idle();
            }

            List<Character> deadPlayerList = Singleton<CharacterManager>.I.GetDeadPlayers();
            for (int i = 0; i < deadPlayerList.Count; i++)
            {
                Player deadPlayer = deadPlayerList[i] as Player;
                if (deadPlayer == null) continue;
                deadPlayer.ResetActiveReviveActionCharacter(player.PlayerSlotNo);
            }

            if (CoopManager.I.IsRoomOwner())
            {
                foreach (Character character in Singleton<CharacterManager>.I.characters)
                {
                    if (character == null) continue;
                    if (!character.IsUsing) continue;
                    if (character.SummonsOwner != player) continue;
                    Monster monster = character as Monster;
                    if (monster == null) continue;
                    SetMonsterAIController(monster);
                }
            }
        }
    }
}
