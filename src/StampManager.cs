/*
 * Loads, stores and shows stamps for the lobby, the coop portal and in-game play. RequestStampList
 * fetches the owned stamps and both decks from the server, preloads their assets through
 * stampMaker, and stores everything in stampData. RequestSetStampDeck sends the decks back. Stamps
 * are shown when they are sent locally or arrive as socket packets through PacketProcess. Every
 * shown stamp is built by stampMaker and attached to a lobby slot, the coop portal parent or the
 * in-game UI parent. Awake must create stampMaker and stampData before any other method runs,
 * because most members call them without a null check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// スタンプ管理
/// </summary>
public class StampManager : Singleton<StampManager>
{
	/// <summary>
	/// Created in Awake when absent. It preloads stamp assets, creates the StampObject instances
	/// and unloads textures.
	/// </summary>
	StampMaker stampMaker;          // スタンプ作成
	/// <summary>
	/// Holds the owned stamp list, the lobby and in-game decks, textures and SE names. It is a
	/// plain object built in Awake; only GetStampDeck and GetMyStampList guard against it being
	/// null.
	/// </summary>
	StampData stampData;            // スタンプデータ

	//ロビー位置
	[SerializeField] UI_PortalPlayer[] portalSlots;

	/// <summary>
	/// Parent for stamps on the newer coop portal path. While it is null or inactive in the
	/// hierarchy, ShowStampNewSlot shows nothing.
	/// </summary>
	GameObject m_StampParentCoopPortal;

	/// <summary>
	/// スタンプの使用フラグ, true:使用可能
	/// </summary>
	public bool CAN_USE_STAMP = true;
	
	// 現在ロビーにだされているスタンプ
	public List<StampObject> stampObjects = new List<StampObject>();
	// ゲーム中の全部のスタンプIDのID集 
	public List<int> ingameAllStampIdList = new List<int>();

	protected override void Awake()
	{
		base.Awake();
		if (stampMaker == null)
		{
			// Attached to this same GameObject, so the maker shares the singleton's lifetime.
			stampMaker = gameObject.AddComponent<StampMaker>();
		}
		if (stampData == null)
		{
			stampData = new StampData();
		}
	}

	/// <summary>
	/// ルームの表示処理
	/// </summary>
	/// <param name="slots">Slots.</param>
	public void SetupRoomStamp(UI_PortalPlayer[] slots)
	{
		// Re-enables stamps and swaps in the new slot array, then closes any stamps still shown so
		// the room starts empty.
		CAN_USE_STAMP = true;
		portalSlots = slots;
		
		InitStamps();
	}

	/// <summary>
	/// coopポータルの全プレイヤーのスタンプの親を設定
	/// </summary>
	public void SetStampParentForCoopPortal(GameObject coopPortal)
	{
		m_StampParentCoopPortal = coopPortal;
	}

	/// <summary>
	/// スタンプリクエスト
	/// </summary>
	/// <param name="stampList">Stamp list.</param>
	public IEnumerator RequestLoadStamp(List<StampData.Param> stampList)
	{
		// Wraps the callback-based PreloadRequest as a coroutine. The callback sets this flag, and
		// the loop below yields one frame at a time until it is set, so the coroutine lasts as
		// long as the callback has not run.
		bool isStampLoadFinish = false;

		PreloadRequest(stampList, () =>
		{
			isStampLoadFinish = true;
		});


		while(!isStampLoadFinish)
		{
			yield return null;
		}
	}

    /// <summary>
    /// 指定したスタンプのロードリクエスト
    /// </summary>
    /// <param name="stampList"></param>
    public void PreloadRequest(List<StampData.Param> stampList, System.Action onComplete)
	{
		stampMaker.PreloadRequest( stampList, onComplete, false );
	}

	/// <summary>
	/// ロードの開始.
	/// </summary>
	public IEnumerator LoadAsync()
	{
		yield return StartCoroutine( stampMaker.LoadAsync() );
	}

	/// <summary>
	/// スタンプリスト要求
	/// </summary>
	/// <param name="onComplete">完了</param>
	public IEnumerator RequestStampList(System.Action onComplete)
	{
		StampModel ret = null;
		// The request coroutine finishes before ret is read; its callback stores the response
		// model.
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<StampModel>(StampModel.GET_LIST_URL, r => { ret = r; }, string.Empty));

		App.Network.Error error = ret.Error;
		if (error == App.Network.Error.SUCCESS)
		{
			List<StampData.Param> stampList = new List<StampData.Param>();

			// The owned list is loaded and stored only when present. The deck blocks below run
			// independently, so a response with decks but no list still updates the decks.
			if (ret.result.stampList != null)
			{
				foreach (StampModel.StampReceiveParam stamp in ret.result.stampList)
				{
					StampData.Param param = new StampData.Param(stamp);
					stampList.Add(param);
				}

				// Loading finishes before SetMyStampData, so the stored list refers to stamps
				// whose assets were requested.
				yield return StartCoroutine(RequestLoadStamp(stampList));

				// スタンプを格納
				stampData.SetMyStampData(stampList);
			}

			// ロビーデッキ
			if (ret.result.lobbyStampDeck != null)
			{
				// This overload converts the entries and ignores any deck that does not have
				// exactly six entries.
				SetStampDeck(ret.result.lobbyStampDeck, StampData.DeckType.Lobby);
			}

			// ゲーム中デッキ
			if (ret.result.ingameStampDeck != null)
			{
				SetStampDeck(ret.result.ingameStampDeck, StampData.DeckType.Ingame);
			}

			// onComplete runs only on success. After an error it can still run later, through a
			// retry chosen in the dialog.
			if(onComplete != null)
			{
				onComplete();
			}
		}
		else
		{
			// Yes restarts the whole request with the same callback, and each failed retry opens
			// another dialog. No leaves for the out-game Fatal scene.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
			{
				if (sel == Dialog.Result.Yes)
				{
					StartCoroutine(RequestStampList(onComplete));
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
		}
	}

	/// <summary>
	/// スタンプセット要求
	/// </summary>
	/// <param name="onComplete">完了</param>
	public IEnumerator RequestSetStampDeck(System.Action onComplete)
	{
		StampModel.StampSendParam sendParam = new StampModel.StampSendParam();
		// Both decks go out in one request, read from stampData. Any local SetStampDeck change
		// must come before this call to be saved.
		sendParam.stIds = stampData.GetDeckIds(StampData.DeckType.Lobby);
		sendParam.igStIds = stampData.GetDeckIds(StampData.DeckType.Ingame);

		StampModel ret = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<StampModel.StampSendParam, StampModel>(StampModel.SET_DECK_URL, sendParam, r => { ret = r; }, string.Empty));
		App.Network.Error error = ret.Error;
		if (error == App.Network.Error.SUCCESS)
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
			{
				if (sel == Dialog.Result.Yes)
				{
					StartCoroutine(RequestSetStampDeck(onComplete));
				}
				else
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
		}
	}
    #region socket

    /// <summary>
    /// 受信したスタンプの処理
    /// </summary>
    /// <param name="model"></param>
    /// <returns>処理を再度実行していいものかの判定　true:再実行する、false:再実行しない</returns>
    public bool PacketProcess(Coop_Model_Base model)
    {
        // Room packets are matched to a lobby slot through the sender's user id. In-game packets
        // are matched to a stage object through the player id.
        switch (model.packet_type)
        {
            case PACKET_TYPE.STAMP_ROOM:
                Coop_Model_StampRoom stampRoom = model as Coop_Model_StampRoom;
                ShowStampRoomClient(stampRoom);
                break;

            case PACKET_TYPE.STAMP_INGAME:
                Coop_Model_StampInGame stampInGame = model as Coop_Model_StampInGame;
                StageObject stage = Singleton<StageManager>.I.GetStageObject(stampInGame.playerId);
                // isSend is false, so a received stamp is shown without being broadcast again.
                ShowStampPlayer(stampInGame.stampId, stage as Player, false);
                break;
        }

        // Returns true for every packet, including types not handled above.
        return true;
    }
    #endregion

    /// <summary>
    /// スタンプが正常に生成されているかをチェック
    /// </summary>
    /// <returns>true:正常、false:不正</returns>
    public bool CheckStampValid()
    {
        // Only the first entry is checked. A non-empty list whose first entry is null is treated
        // as stale, cleared, and reported invalid, so callers skip their close loops.
        if ((0 < stampObjects.Count) && (null == stampObjects[0]))
        {
            Singleton<StampManager>.I.stampObjects.Clear();
            return false;
        }

        return true;
    }
    /// <summary>
    /// 画面遷移時に全部のスタンプを全部クリアする
    /// </summary>
    public void InitStamps()
    {
        if (!CheckStampValid())
            return;
        
        for (int i = 0; i < stampObjects.Count; i++)
        {
            // Closes each stamp but leaves its entry in the list.
            stampObjects[i].CloseImmediate();
        }
    }

    /// <summary>
    /// そのプレイヤーにかかっているスタンプをクリアする
    /// </summary>
    /// <param name="p">Player.</param>
    public void CloseStampByPlayer(Player p)
    {
        if (!CheckStampValid())
            return;

        for (int i = 0; i < stampObjects.Count; i++)
        {
            // Reference comparison, so only stamps aimed at this exact Player instance close.
            if (p == stampObjects[i].targetPlayer)
            {
                stampObjects[i].CloseImmediate();
            }
        }
    }

    public int GetBaseDepth()
    {
        // Falls back to 0 while stampMaker is missing.
        return (stampMaker != null ? stampMaker.stampBaseDepth : 0);
    }

    /// <summary>
    /// スタンプのテクスチャを取得
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Texture2D GetStampTexture(int id)
    {
        return stampData.GetStampTex(id);
    }

    /// <summary>
    /// SEの参照名を取得する
    /// </summary>
    public string GetStampSeName(int id)
    {
        return stampData.GetSeName(id);
    }

    /// <summary>
    /// 所有しているスタンプのIDを返す
    /// </summary>
    /// <returns></returns>
    public int[] GetMyStampDeckIds(StampData.DeckType type)
    {
        return stampData.GetDeckIds(type);
    }

    /// <summary>
    /// ロビーにスタンプを送る
    /// </summary>
    /// <param name="stampId">送るスタンプのID</param>
    public void SendRoomStampPacket(int stampId)
    {
        // Sending is silently skipped when the socket singleton is absent or not connected.
        if (!Singleton<ValnetixWebSocket>.IsValid())
            return;
        if (!Singleton<ValnetixWebSocket>.I.IsConnected())
            return;

        Coop_Model_StampRoom stampModel = new Coop_Model_StampRoom();
        stampModel.stampId = stampId;

        Singleton<CoopManager>.I.SendRoomStampPacketBroadcast(stampModel, true, true);
    }
    private void ShowStampRoomClient(Coop_Model_StampRoom stampModel)
    {
        if (stampModel == null || !Singleton<CoopManager>.IsValid())
            return;

        int stampId = stampModel.stampId;
        string userId = stampModel.from_user_id;

        // Senders with no client info are ignored. Otherwise the sender's slot index decides where
        // the stamp appears.
        var info = Singleton<CoopManager>.I.GetClientInfo(userId);
        if (info != null)
        {
            int slotIndex = info.slotIndex;

            ShowStampSlot(slotIndex, stampId);
        }
    }

    /// <summary>
    /// スタンプ送る
    /// </summary>
    /// <param name="slotIndex">送る先のスロットのID</param>
    /// <param name="stampId">送るスタンプのID</param>
    private void ShowStampSlot(int slotIndex, int stampId)
    {
        // The coop mode picks the path: the new path parents stamps to the coop portal object, the
        // old path to the lobby slot's stampRoot.
        bool useNewCode = Singleton<CoopManager>.I.IsGTCoop2p || Singleton<CoopManager>.I.IsGTCoop4;
        if (useNewCode)
            ShowStampNewSlot(slotIndex, stampId);
        else
            ShowStampOldSlot(slotIndex, stampId);
    }

    private void ShowStampOldSlot(int slotIndex, int stampId)
    {
        // Rejects a negative slot or stamp id and an empty slot list. The upper bound of slotIndex
        // is checked against portalSlots next.
        if (slotIndex < 0 || Singleton<CoopManager>.I.SlotList.Length < 1 || stampId < 0)
            return;

        // ロビーのスロットがなければ出さない
        if (portalSlots == null || portalSlots.Length <= slotIndex)
            return;
        
        //スロットのplayerを貰う
        Player slotPlayer = Singleton<CoopManager>.I.SlotList[slotIndex].lobbyPlayer;

        if (null == portalSlots[slotIndex])
            return;

        // Uses the Lobby style aimed at the slot's lobby player.
        StampObject stamp = stampMaker.CreateStamp(stampId, StampObject.StampStyleName.Lobby, slotPlayer);
        if (stamp != null)
        {
            // キャラクターの座標
            if (SetStampInSlot(slotIndex, stamp))
            {
                stamp.ShowStamp(null, -1);
            }
        }
    }

    private void ShowStampNewSlot(int slotIndex, int stampId)
    {
        if (slotIndex < 0 || Singleton<CoopManager>.I.SlotList.Length < 1 || stampId < 0)
            return;
        
        // m_StampParentCoopPortal が null ならばスタンプ処理は無効
        if (m_StampParentCoopPortal == null)
            return;

        if (!m_StampParentCoopPortal.activeInHierarchy)
            return;

        // Stamps whose assets were not preloaded are skipped instead of being created.
        if (!stampData.IsPreloaded(stampId)) // アセットが欠損したのを防ぐ
            return;

        Player slotPlayer = Singleton<CoopManager>.I.SlotList[slotIndex].lobbyPlayer;

        if (slotPlayer == null)
            return;

        // Uses the InGame style even though it is shown on the portal.
        var stamp = stampMaker.CreateStamp(stampId, StampObject.StampStyleName.InGame, slotPlayer);

        if (stamp != null)
        {
            // With worldPositionStays false, the stamp keeps its local position, rotation and
            // scale relative to the portal parent.
            stamp.transform.SetParent(m_StampParentCoopPortal.transform, false);
            stamp.ShowStamp(null, -1);
        }
    }

    /// <summary>
    /// スタンプをスロットの子供にする
    /// </summary>
    /// <param name="slotIdx">差し込む先のスロットId</param>
    /// <param name="stamp"></param>
    /// <returns></returns>
    private bool SetStampInSlot(int slotIdx, StampObject stamp)
    {
        // Returning false stops the caller from showing a stamp that has no slot to sit in.
        if (portalSlots[slotIdx] == null)
            return false;

        stamp.SetParent(portalSlots[slotIdx].stampRoot);
        return true;
    }

    /// <summary>
    /// ゲーム中にスタンプを送る
    /// </summary>
    public void SendInGameStamp(Player player, int stampId)
    {
        // Only coop play sends packets; outside coop this method does nothing.
        bool isLocal = Singleton<CoopManager>.IsValid() ? Singleton<CoopManager>.I.IsCoop : false;

        if (isLocal)
        {
            if (!Singleton<ValnetixWebSocket>.IsValid())
                return;
            if (!Singleton<ValnetixWebSocket>.I.IsConnected())
                return;

            Coop_Model_StampInGame stampInGame = new Coop_Model_StampInGame();
            stampInGame.stampId = stampId;
            // The stage object id travels in the packet, and receivers turn it back into a Player
            // with GetStageObject in PacketProcess.
            stampInGame.playerId = Singleton<StageManager>.I.GetStageObjectId(player);
            stampInGame.dest_object_id = 1002;	//スタンプ用

            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_StampInGame>(stampInGame, true, null);
        }
    }

    /// <summary>
    /// プレイにスタンプを出す
    /// </summary>
    public void ShowStampPlayer(int stampId, Player player, bool isSend = true)
    {
        // A null player means nothing is shown and nothing is sent.
        if (player == null)
            return;

        GameObject parent = Singleton<InGameManager>.I.InGameUI.stampParent;

        // Without the in-game UI parent, the stamp is neither shown nor sent.
        if (parent != null)
        {
            StampObject stamp = stampMaker.CreateStamp(stampId, StampObject.StampStyleName.InGame, player);
            if (stamp == null)
                return;
            stamp.SetParent(parent);
            stamp.ShowStamp(null, -1);

            // The local display happens first and does not depend on the connection;
            // SendInGameStamp then checks coop and the socket itself.
            if (isSend)
                SendInGameStamp(player, stampId);
        }
    }

    /// <summary>
    /// ゲーム中の他のBOSSのスタンプロードをロード
    /// </summary>
    public void UnloadOtherIngameStamp()
    {
        stampData.ExtractStampAllList(ingameAllStampIdList);
    }

    /// <summary>
    /// ゲーム内でスタンプを選べるかのボタンを切り替える（ローカルのみ)
    /// </summary>
    /// <param name="flag"></param>
    public void SetEnableStampButtons(bool flag)
    {
        // Each link in the chain is checked, so outside an in-game scene, or before its UI and
        // menu exist, the call does nothing.
        if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.InGameUI != null && Singleton<InGameManager>.I.InGameUI.emotionMenu != null)
        {
            var stampButtons = Singleton<InGameManager>.I.InGameUI.emotionMenu.stampButtons;
            if (stampButtons != null)
            {
                for (int i = 0; i < stampButtons.Count; i++)
                {
                    if (stampButtons[i] != null)
                    {
                        stampButtons[i].setEnable(flag);
                    }
                }
            }
        }
    }

#region StampDeck

    /// <summary>
    /// スタンプデッキ
    /// </summary>
    /// <param name="param"></param>
    public void SetStampDeck(List<StampModel.StampReceiveParam> param, StampData.DeckType type)
    {
        // A deck must have exactly six entries. For example, a list of five returns here and
        // leaves the stored deck unchanged.
        if (param == null || param.Count != 6)
        {
            return;
        }

        // スタンプデッキ
        StampData.Param[] stampDeckList = new StampData.Param[6];
        for (int i = 0; i < 6; ++i)
        {
            // This local shadows the stampData field. The field is only written by the array
            // overload called below.
            StampData.Param stampData = new StampData.Param(param[i]);
            stampDeckList[i] = stampData;
        }

        SetStampDeck(stampDeckList, type);
    }

    /// <summary>
    /// スタンプデッキを受け取り、ロビー or ゲーム中の保持しているリストを更新する
    /// </summary>
    /// <param name="param"></param>
    public void SetStampDeck(StampData.Param[] param, StampData.DeckType type)
    {
        // A null array leaves the stored deck unchanged.
        if(param == null)
            return;

        stampData.SetStampDeck(param, type);
    }

    public void AddStampData(AssetsModel asset, List<StampData.Param> stampList)
    {
        stampData.AddStampData(asset, stampList);
    }

    /// <summary>
    /// スタンプデッキ取得
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public StampData.Param[] GetStampDeck(StampData.DeckType type)
    {
        if (stampData == null)
            return null;

        return stampData.GetStampDeck(type);
    }

    /// <summary>
    /// 所有しているスタンプを取得
    /// </summary>
    /// <returns></returns>
    public List<StampData.Param> GetMyStampList()
    {
        if(stampData == null)
            return null;

        return stampData.GetMyStampList();
    }
#endregion

    #region Unload

    /// <summary>
    /// スタンプのテクスチャとアセットバンドルをアンロード
    /// </summary>
    public void Unload()
    {
        // スタンプのテクスチャをアンロード
        stampMaker.Unload(stampData.GetAllStampList());

        // スタンプ情報を削除
        stampData.Clear();

        // 登録リストをクリア
        Singleton<StampManager>.I.ingameAllStampIdList.Clear();
    }

    /// <summary>
    /// スタンプのテクスチャとアセットバンドルをアンロード
    /// </summary>
    public void Unload(List<StampData.Param> unloadStampList)
	{
		// Nothing is unloaded when Util.Empty reports the list empty. Unlike Unload(), stampData
		// and ingameAllStampIdList are kept.
		if (Util.Empty(unloadStampList))
			return;

		// スタンプのテクスチャをアンロード
		stampMaker.Unload(unloadStampList);
	}
#endregion

	public void OnGotoInGame()
	{
		// With the slots cleared, the old lobby path in ShowStampOldSlot returns early until
		// SetupRoomStamp supplies new slots.
		portalSlots = null;
	}

	public delegate void ShowStampForCoopRoom(int slotIndex, StampObject stamp);
}
