/*
 * Spawns every character at quest start, and runs the quest description, message and texture
 * dialogs that pause play, all for the in-game manager. PopAsyncPlayers picks one spawn routine by
 * play mode, either four-player coop, two-player buddy coop, all-playable AI or single play. Each
 * routine fills the shared friends list and players array and then calls PopSummonsCharacter to
 * add hidden summon, helper-monster and friendship characters. The dialog methods come in
 * show/clear pairs that share wait flags and message lists. While play is paused they set the
 * stage's wait-character state and hide the virtual stick, and their clear methods undo that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using UnityEngine.Assertions;

public partial class InGameManager : Singleton<InGameManager>
{
	/// <summary>
	/// Spawns a remote coop participant as a network-driven puppet. It gets a fresh Player state
	/// context and starts idle, so it only mirrors what arrives over the network.
	/// </summary>
	private Character PopNetworkPlayer(UnitModel.Param unit, Transform startTransform)
	{
		var pos = startTransform.position;
		var quat = startTransform.rotation;
		Character chara = CharacterManager.I.PopUserPlayer<NetworkController>(unit, pos, quat);

		chara.StateContext = new StateContext<Player>();
		chara.Idle();
		chara.CoopMode = StageObject.CoopModeType.PUPPET;
		return chara;
	}

	/// <summary>
	/// Spawns an AI-bodied character with no controller or coop mode set here. Callers attach and
	/// configure any AI themselves.
	/// </summary>
	private Character PopAIPlayer(UnitModel.Param unit, Transform startTransform)
	{
		var pos = startTransform.position;
		var quat = startTransform.rotation;
		Character chara = CharacterManager.I.PopAIPlayer(unit, pos, quat);
		return chara;
	}

	/// <summary>
	/// Spawns one of the local player's off-field buddy characters in ORIGINAL coop mode. The added
	/// emitter has an interval of 3.0.
	/// </summary>
	private Character PopReservePlayer(UnitModel.Param unit, Transform startTransform)
	{
		var pos = startTransform.position;
		var quat = startTransform.rotation;
		Character chara = CharacterManager.I.PopAIPlayer(unit, pos, quat);
		chara.CoopMode = StageObject.CoopModeType.ORIGINAL;
		//自プレイヤーからの座標受信を行う設定
		SyncPositionEventEmitter emitter = chara.gameObject.AddComponent<SyncPositionEventEmitter>();
		emitter.EmissionInterval = 3.0f;
		return chara;
	}

	/// <summary>
	/// ゲームスタート時のプレイヤーの初期化、ポップアップを行います
	/// </summary>
	/// <param name="startTransform"></param>
	/// <param name="isTouchWarpBox"></param>
	public IEnumerator PopAsyncPlayers(Transform startTransform, bool isTouchWarpBox)
	{
		// IsCoop4 is tested before IsCoop2p, so a room flagged as both uses the four-player path.
		if (CoopManager.I.IsCoop4)
		{
			yield return StartCoroutine(PopCoop4Players(startTransform, isTouchWarpBox));
		}
		else if (CoopManager.I.IsCoop2p)
		{
			yield return StartCoroutine(PopCoop2pPlayers(startTransform, isTouchWarpBox));
		}
		else if (IsAllPlayableModeAI())
		{
			yield return StartCoroutine(PopAllPlayablePlayers(startTransform, isTouchWarpBox));
		}
		else
		{
			yield return StartCoroutine(PopSinglePlayers(startTransform, isTouchWarpBox));
		}

		// Runs after the spawn routine has finished, so each controller receives the complete
		// list, summons and friendship characters included.
		foreach (var friend in this.friends)
		{
			if (friend.GetComponent<ControllerBase>() != null)
			{
				friend.GetComponent<ControllerBase>().SetFriends(this.friends);
			}
		}

		// Every friend's baseData is recorded, hidden summons and helpers as well as players.
		this.friends.ForEach(it => playerDatas.Add(it.baseData));

		if (this.QuestPlayingDataCtrl != null)
			this.QuestPlayingDataCtrl.SetupPlayers(players);
	}

	/// <summary>
	/// Uses the single-play spawn path only and wires friends together. It does not fill
	/// playerDatas or set up QuestPlayingDataCtrl the way PopAsyncPlayers does.
	/// </summary>
	public IEnumerator PopAsyncPlayableAIPlayers(Transform startTransform, bool isTouchWarpBox)
	{
		yield return StartCoroutine(PopSinglePlayers(startTransform, isTouchWarpBox));
		foreach (var friend in this.friends)
		{
			if (friend.GetComponent<ControllerBase>() != null)
			{
				friend.GetComponent<ControllerBase>().SetFriends(this.friends);
			}
		}
	}
	/// <summary>
	/// 大部屋協力時プレイヤーを作る用
	/// </summary>
	/// <param name="defaultStartTransform"></param>
	/// <param name="isTouchWarpBox"></param>
	/// <returns></returns>
	private IEnumerator PopCoop4Players(Transform defaultStartTransform, bool isTouchWarpBox)
	{
		Character p = null;
		string myAccessId = CoopManager.I.GetLocalAccessId();
		var initialPositions = GlobalDataManager.I.m_CurrentGeneratedQuest.initPos;
		var aiPlayerList = new List<Character>();

		// Room slot index i is also the players array index here, so a skipped unapplied slot
		// leaves a gap in players.
		for (var i = 0; i < 4; i++)
		{
			if (CoopManager.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED)
				continue;

			//座標の決定
			var startTransform = defaultStartTransform;
			var isApplyOffset = true;
			// Slot 0 always uses the default start transform. A quest init position applies only
			// to later slots that have a matching slotIndex, and using one turns off the pop
			// offset.
			if (initialPositions != null && i != 0)
			{
				var ret = initialPositions.Find(pos => pos.slotIndex == i);
				if (ret != null)
				{
					startTransform.position = ret.StartPosition;
					startTransform.rotation = Quaternion.Euler(new Vector3(0f, ret.rotateY, 0f));
					isApplyOffset = false;
				}
			}

			var info = CoopManager.I.SlotList[i].clientInfo;
			var unit = info.UnitParam;
			var town = GetTownParam(info.userId);
			// Town bonuses come from the quest's per-user list, or from the local player's own
			// parameters when that user has no entry (see GetTownParam).
			unit.UserTownParam = town;
			unit.UserExtraParams = GetExtraParams(info.userId);
			//プレイヤーの生成
			if (info.accessId == myAccessId)
			{
				p = PopUserPlayer(unit, startTransform, isTouchWarpBox);
				result.partyUeIds.Add(unit.ueId);
			}
			else if (info.status != CoopManager.ClientStatus.LEAVE)
			{
				p = PopNetworkPlayer(unit, startTransform);
			}
			else
			{
				p = PopAIPlayer(unit, startTransform);
				var ai = p.gameObject.AddComponent<FriendAIController>();
				ai.SetupAIController(p.EquipWeapon.type, 0);
				p.controller = ai;
				p.CoopMode = StageObject.CoopModeType.STANDALONE;
				aiPlayerList.Add(p);
			}
			friends.Add(p);
			p.name += (i + 1).ToString();
			players[i] = p as Player;
			players[i].PlayerSlotNo = i;
			players[i].SetupName(info.userName);
			if (isApplyOffset)
			{
				// The slot's offset is rotated by the start rotation, so the formation turns with
				// the spawn facing.
				players[i].transform.position += startTransform.rotation * coopPlayerPopOffsets[i];
			}
			// One character per frame spreads the spawn cost.
			yield return null;
		}
		yield return StartCoroutine(PopSummonsCharacter());

		//大部屋ではここで起こさないとサポーと申請のタイミングが行われないので起こしておく
		foreach (var aiPlayer in aiPlayerList)
		{
			var ai = aiPlayer.gameObject.GetComponent<FriendAIController>();
			ai.SetLeaderCharacter(CharacterManager.I.myChara);
		}
	}

	/// <summary>
	/// 大部屋協力時プレイヤーを作る用（2人用暫定処理）
	/// </summary>
	/// <param name="defaultStartTransform"></param>
	/// <param name="isTouchWarpBox"></param>
	/// <returns></returns>
	private IEnumerator PopCoop2pPlayers(Transform defaultStartTransform, bool isTouchWarpBox)
	{
		Character p = null;
		string myAccessId = CoopManager.I.GetLocalAccessId();
		var initialPositions = GlobalDataManager.I.m_CurrentGeneratedQuest.initPos;
		var aiPlayerList = new List<Character>();

		int index = 0;
		// Unlike the four-player path, each client contributes up to four hand units. index counts
		// spawned characters across all slots. Example: slot 0 with three units fills players 0 to
		// 2, and slot 1 with two units fills 3 and 4.
		for (var i = 0; i < 4; i++)
		{
			if (CoopManager.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED)
				continue;

			//座標の決定
			var startTransform = defaultStartTransform;
			var isApplyOffset = true;
			if (initialPositions != null && i != 0)
			{
				var ret = initialPositions.Find(pos => pos.slotIndex == i);
				if (ret != null)
				{
					startTransform.position = ret.StartPosition;
					// Here the yaw is applied with Rotate, which adds to the transform's current
					// rotation.
					startTransform.Rotate(Vector3.up * ret.rotateY);
					isApplyOffset = false;
				}
			}

			var info = CoopManager.I.SlotList[i].clientInfo;
			var town = GetTownParam(info.userId);
			var extra = GetExtraParams(info.userId);
			// Every character from a slot above 0 shares offset entry 1, and slot 0's characters
			// share entry 0.
			var isHelperPosition = (i > 0) ? true : false;
			//プレイヤーの生成
			var handUnits = info.UnitParams;
			for (int j = 0; j < handUnits.Length; j++)
			{
				if (j == 4)
					break;
				var unit = handUnits[j];
				unit.UserTownParam = town;
				unit.UserExtraParams = extra;
				if (info.accessId == myAccessId)
				{
					// For the local client, only the first hand unit is spawned as the controlled
					// character, and its running index becomes CurrentCharacterSlotNo. The other
					// units become inactive reserve characters. All of them go into partyMembers.
					if (j == 0) {
						p = PopUserPlayer(unit, startTransform, isTouchWarpBox);
						CurrentCharacterSlotNo = index;
					} else {
						p = PopReservePlayer(unit, startTransform);
						p.gameObject.SetActive(false);
					}
					partyMembers.Add(p as Player);
					result.partyUeIds.Add(unit.ueId);
				}
				else
				{
					if (info.status != CoopManager.ClientStatus.LEAVE)
					{
						p = PopNetworkPlayer(unit, startTransform);
					}
					else
					{
						p = PopAIPlayer(unit, startTransform);
						var ai = p.gameObject.AddComponent<FriendAIController>();
						ai.SetupAIController(p.EquipWeapon.type, 0);
						p.controller = ai;
						p.CoopMode = StageObject.CoopModeType.STANDALONE;
						aiPlayerList.Add(p);
					}


					var isLeader = j == 0;
					p.gameObject.SetActive(isLeader);

					if (isLeader) {
						//キャラの左右切り替えボタンの初期状態をバディにする
						CoopManager.I.buddyPlayerSlotNo = index;
					}
					p.isBuddyMember = true;
					buddyMembers.Add(p as Player);
				}
				friends.Add(p);
				players[index] = p as Player;
				p.name += (index + 1).ToString();
				players[index].PlayerSlotNo = index;
				players[index].SetupName(info.userName);
				if (isApplyOffset)
				{
					var idx = isHelperPosition ? 1 : 0;
					players[index].transform.position += startTransform.rotation * coop2pPlayerPopOffsets[idx];
				}
				index++;
				yield return null;
			}
			yield return null;
		}

		yield return StartCoroutine(PopSummonsCharacter());

		//大部屋ではここで起こさないとサポーと申請のタイミングが行われないので起こしておく
		foreach (var aiPlayer in aiPlayerList)
		{
			var ai = aiPlayer.gameObject.GetComponent<FriendAIController>();
			ai.SetLeaderCharacter(partyMembers[0]);
		}
	}

	/// <summary>
	/// 1人プレイ用プレイヤー
	/// </summary>
	/// <param name="startTransform"></param>
	/// <param name="isTouchWarpBox"></param>
	/// <returns></returns>
	private IEnumerator PopSinglePlayers(Transform startTransform, bool isTouchWarpBox)
	{
		var extra = GetExtraParams();
		Character p = null;
		var handUnits = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits;
		// プレイヤーの生成.
		for (int i = 0; i < handUnits.Count; i++)
		{
			// At most four hand units are spawned. The unit at CurrentCharacterSlotNo is
			// player-controlled and the rest are AI bodies.
			if (i == 4) break;
			var unit = handUnits[i];
			unit.UserExtraParams = extra;
			if (i == CurrentCharacterSlotNo) {
				p = PopUserPlayer(unit, startTransform, isTouchWarpBox);
			} else {
				p = PopAIPlayer(unit, startTransform);
			}
			friends.Add(p);
			players[i] = p as Player;
			p.name += (i + 1).ToString();
			players[i].PlayerSlotNo = i;
			yield return null;
		}

		// Clears five helper slots before refilling them, so helpers from an earlier spawn do not
		// stay registered.
		Array.Clear(CharacterManager.I.helpers, 0, 5);

		Character helper = null;
		if (IsAllNpcMode())
		{
			var index = 0;
			// Helper spawn directions are yaw offsets from the start rotation. For example, 130
			// degrees with distance 0.8 gives about (0.61, 0, -0.51) in the start's local space,
			// behind and to the right. Only three entries exist, so index covers helpers 0 to 2.
			var startEuler = new[] {
				Quaternion.Euler(0f, 130f, 0f),
				Quaternion.Euler(0f, 230f, 0f),
				Quaternion.Euler(0f, 170f, 0f),
			};
			foreach (var info in GlobalDataManager.I.m_HelperInfos)
			{
				var unit = info.Unit;
				// Invalid helper entries are skipped without advancing index, so valid helpers
				// pack into players 4, 5 and 6.
				if (unit != null && unit.IsValid())
				{
					unit.UserExtraParams = extra;
					helper = SetupHelperUnit(unit, startTransform, startEuler[index], 0.8f);
					friends.Add(helper);
					players[4 + index] = helper as Player;
					helper.name += "Helper" + (index + 1);
					players[4 + index].PlayerSlotNo = 4 + index;
					CharacterManager.I.helpers[index] = helper;
					var name = info.userInfo.GetMaskedName();
					players[4 + index].SetupName(name);
					index++;
					yield return null;
				}
			}
		}
		else
		{
			// Outside all-NPC mode there is at most one helper. It goes into players slot 4, one
			// step ahead of the all-NPC spacing at distance 0.6.
			var unit = GlobalDataManager.I.m_Helper;
			if (unit != null && unit.IsValid())
			{
				unit.UserExtraParams = extra;
				helper = SetupHelperUnit(unit, startTransform, Quaternion.Euler(0f, 130f, 0f), 0.6f);
				friends.Add(helper);
				players[4] = helper as Player;
				helper.name += "Helper";
				players[4].PlayerSlotNo = 4;
				CharacterManager.I.helpers[0] = helper;
				// With no helper info the name is empty rather than failing.
				var name = (GlobalDataManager.I.m_HelperInfo == null) ? string.Empty : GlobalDataManager.I.m_HelperInfo.userInfo.GetMaskedName();
				players[4].SetupName(name);
				yield return null;
			}
		}

		yield return StartCoroutine(PopSummonsCharacter());
		//召喚されてしまうと一瞬見えてしまう、召喚前に非表示するすべがない
		//選択以外の召喚モンスター以外のキャラクターは隠す
		foreach (var friend in this.friends)
		{
			// After summons are created, every friend except the controlled character and
			// registered helpers is hidden. That includes the off-field AI hand units and summons.
			if (CharacterManager.I.myChara != friend && !CharacterManager.I.CheckHelper(friend))
			{
				friend.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// 全て操作可能なプレイモードで使用するプレイヤー
	/// </summary>
	/// <param name="startTransform"></param>
	/// <param name="isTouchWarpBox"></param>
	/// <returns></returns>
	private IEnumerator PopAllPlayablePlayers(Transform startTransform, bool isTouchWarpBox)
	{
		Character p = null;
		var handUnits = GlobalDataManager.I.m_Player.CurrentDeck.HandUnits;
		var startEuler = new[] {
				Quaternion.Euler(0f, 130f, 0f),
				Quaternion.Euler(0f, 230f, 0f),
				Quaternion.Euler(0f, 170f, 0f),
			};
		int aiCount = 0;

		// プレイヤーの生成.
		for (int i = 0; i < handUnits.Count; i++)
		{
			if (i == 4) break;
			var initialPositions = GlobalDataManager.I.m_CurrentGeneratedQuest.initPos;
			// Each slot looks up its own init position. A slot with one moves the shared
			// startTransform before spawning.
			var ret = initialPositions != null ? initialPositions.Find(pos => pos.slotIndex == i) : null;
			if (ret != null)
			{
				startTransform.position = ret.StartPosition;
				startTransform.rotation = Quaternion.Euler(new Vector3(0f, ret.rotateY, 0f));
			}
			var unit = handUnits[i];
			unit.UserExtraParams = GetExtraParams();
			if (i == CurrentCharacterSlotNo) {
				p = PopUserPlayer(unit, startTransform, isTouchWarpBox);
			} else {
				p = PopAIPlayer(unit, startTransform);
				// AI slots without an init position are placed 1.5 units out from the start, in
				// the direction given by startEuler for the aiCount-th AI, which counts only AI
				// slots.
				if (ret == null)
					p.myTransform.position = startTransform.transform.position + startTransform.rotation * startEuler[aiCount] * Vector3.forward * 1.5f;
                // Each AI follows the controlled character, so PopUserPlayer must have run earlier
                // in this loop for myChara to be that character. This holds when
                // CurrentCharacterSlotNo is 0.
                SetupPlayableAIPlayer(p, CharacterManager.I.myChara);
                if (p as Player != null)
                    (p as Player).PlayMotionIdleNonCrossFade();
				aiCount++;
			}
			// Marks every spawned hand unit as playable AI, including the user-controlled one.
			p.IsPlayableAI = true;
			friends.Add(p);
			players[i] = p as Player;
			p.name += (i + 1).ToString();
			players[i].PlayerSlotNo = i;
			yield return null;
		}
		yield return StartCoroutine(PopSummonsCharacter());
	}

	/// <summary>
	/// 近くのフレンドシップキャラも呼ぶ候補リストにする
	/// </summary>
	/// <returns></returns>
	private IEnumerator PopSummonsCharacter()
	{
		//召喚以外のキャラも登録しておく
		foreach (var tmp in this.players)
		{
			// Null entries are players slots that were never filled, such as skipped coop slots or
			// absent helpers.
			if (tmp == null)
			{
				continue;
			}

			//召喚モンスター自分用
			Enemy enemy = tmp.CreateSummonsMonsterEnemyData();
			// Each summon monster is added as a friend, left active for one frame, then hidden
			// until it is called.
			if (enemy != null)
			{
				var sm = CharacterManager.I.PopSummonsMonster(tmp, enemy, isHelper: false);
				friends.Add(sm);
				yield return null;
				sm.gameObject.SetActive(false);
			}
		}

		//ドミネーションミッションではサポーモンスターもここで作成
		if (GlobalDataManager.I.m_CurrentQuest != null && GlobalDataManager.I.m_CurrentQuest.IsMonsterHelperQuest)
		{
			var enemy = GlobalDataManager.I.m_HelperMonsterInfo;
			if (enemy != null)
			{
				var sm = CharacterManager.I.PopSummonsMonster(null, enemy.CreateEnemy(), isHelper: true);
				friends.Add(sm);
				yield return null;
				sm.gameObject.SetActive(false);

				m_HelperMonsterController = new HelperMonsterController();
				m_HelperMonsterController.Setup(sm, enemy);
			}
		}

		// Every players entry, null ones included, is offered to PopFriendshipPlayer. Only a
		// non-null result is added and hidden.
		foreach (var tmp in this.players)
		{
			var fc = CharacterManager.I.PopFriendshipPlayer(tmp);
			if (fc != null)
			{
				friends.Add(fc);
				fc.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// ヘルパーを生成してAIを設定する
	/// </summary>
	private Character SetupHelperUnit(UnitModel.Param unit, Transform startTransform, Quaternion startEuler, float forward)
	{
		Character chara = PopAIPlayer(unit, startTransform);
		// The helper is placed a distance of forward along the direction given by rotating the
		// start facing by startEuler.
		chara.myTransform.position = startTransform.transform.position + startTransform.rotation * startEuler * Vector3.forward * forward;
		var ai = chara.gameObject.AddComponent<FriendAIController>();
		ai.SetLeaderCharacter(CharacterManager.I.myChara);
		string ev = StageManager.I.CurrentStage.data.ev;
		// The stage event string selects escort AI when it contains "EscortHelper". Otherwise the
		// helper gets normal weapon-based AI.
		if (ev != null && ev.Contains("EscortHelper"))
		{
			ai.SetupEscortHelperAIController();
		}
		else
		{
			ai.SetupAIController(chara.EquipWeapon.type, 0);
		}
		return chara;
	}

	/// <summary>
	/// 操作可能なAIプレイヤーを設定する
	/// </summary>
	public void SetupPlayableAIPlayer(Character chara, Character leader)
	{
		// Domination mode uses DirectiveAIController and other modes PlayableAIController. An
		// existing component of that type is reused, so repeated calls do not stack controllers.
		var type = IsDominationMode() ? typeof(DirectiveAIController) : typeof(PlayableAIController);
		var ai = chara.gameObject.GetComponent(type) as PlayableAIController;
		if (ai == null)
		{
			ai = chara.gameObject.AddComponent(type) as PlayableAIController;
		}
		ai.SetLeaderCharacter(leader);
		ai.SetupAIController(chara.EquipWeapon.type, 0);
	}

	private QuestGenerateModel.PlayerExtraAddParam[] GetExtraParams(int userId = 0)
	{
		// Returns null when the quest has no extra params. A userId of 0 means no filter and
		// returns all entries, which single play uses. Otherwise only that user's entries are
		// returned, for example an empty array when that user has none.
		var extraParams = GlobalDataManager.I.m_CurrentGeneratedQuest.playerExtraAddParams;
		if (extraParams == null)
			return null;
		if (userId == 0)
			return extraParams.ToArray();
		return extraParams.Where(p => p.userId == userId).ToArray();
	}

	private UserStatusModel.AddParameter GetTownParam(int userId)
	{
		var townParams = GlobalDataManager.I.m_CurrentGeneratedQuest.playerAddParams;
		if (townParams != null)
		{
			foreach (var param in townParams)
			{
				if (param != null && param.userId == userId)
					return param;
			}
		}
		// Falls back to the local player's own parameters when no entry matches, including for
		// remote users.
		return GlobalDataManager.I.m_Player.addParameter;
	}

	//テキストをポップアップして、止める
	/// <summary>
	/// ダイアログをポップアップする
	/// </summary>
	/// <param name="message">ダイアログに表示するメッセージ</param>
	public void ShowMessageDialog(string message)
	{
		var isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		var isCrossFading = (TransitionManager.IsValid() && TransitionManager.I.IsCrossFading);
		// Play is only paused for the dialog in non-coop sessions during a cross-fade. The message
		// is queued in every case.
		if (!isCoop)
		{
			if (isCrossFading)
			{
				if (StageManager.IsValid())
				{
					var state = StageManager.I.StateContext.CurrentState as StageManagerStatePlaying;
					if (state != null)
					{
						state.SetWaitCharacter(true);
					}
				}
				virtualStick.SetVirtualStickDisp(false);
				virtualStick.HideMoveCircleForced();
				// Passing -1 and false to DrawRemainingTime accompanies hiding the stick while the
				// dialog waits.
				InGameUI.DrawRemainingTime(-1, false);
				this.isWaitCharacterMessageDialog = true;
			}
		}
		this.showDialogMessages.Add(message);
	}

	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	public void ClearMessageDialog()
	{
		// Only undoes the pause if ShowMessageDialog set it. The queue is cleared every time.
		if (this.isWaitCharacterMessageDialog)
		{
			if (StageManager.IsValid())
			{
				var state = StageManager.I.StateContext.CurrentState as StageManagerStatePlaying;
				if (state != null)
				{
					state.SetWaitCharacter(false);
				}
			}
			virtualStick.SetVirtualStickDisp(true);
			this.isWaitCharacterMessageDialog = false;
		}
		this.showDialogMessages.Clear();
		if (this.isShowDialogOpened)
		{
			// The dialog is closed only if it was actually opened, and it always reports No.
			UIManager.I.CommonUI.CloseDialog(Dialog.Result.No);
		}
		this.isShowDialogOpened = false;
	}

	/// <summary>
	/// クエストの開始時のポップアップを呼ぶ(通常)
	/// </summary>
	/// <param name="isEnableContinue"></param>
	public void CallDescriptionDialog(bool isEnableContinue, string timeLimitMessage = null)
	{
		// Endless quests never show a description. Because of the opened flag, only the first call
		// per instance builds and shows one.
		if (this.IsInfinite) return;
		if (this.isDescriptionDialogOpened) return;
		this.isDescriptionDialogOpened = true;
		string showMessage = MessageManager.I.GetMessage(global::Message.Common_msg.STAGE_CLEAR_CONDITION_TITLE);
		// Builds the text as title, then objective, then an optional warning block. A generated
		// quest's lot objective takes priority over the quest's clear requirement. The warning is
		// added when continues are disabled or a time limit is given, followed by the no-continue
		// text and/or the time-limit message.
		if (string.IsNullOrEmpty(GlobalDataManager.I.m_CurrentGeneratedQuest.lotObjective))
		{
			showMessage += GlobalDataManager.I.m_CurrentQuest.clearRequirement;
		}
		else
		{
			showMessage += GlobalDataManager.I.m_CurrentGeneratedQuest.lotObjective;
		}
		if (!isEnableContinue || !string.IsNullOrEmpty(timeLimitMessage))
		{
			showMessage += MessageManager.I.GetMessage(global::Message.Common_msg.STAGE_CLEAR_CONDITION_WARNING);
			if (!isEnableContinue) showMessage += MessageManager.I.GetMessage(global::Message.Common_msg.STAGE_CLEAR_CONDITION_NOCONTINUE);
			if (!string.IsNullOrEmpty(timeLimitMessage)) showMessage += timeLimitMessage;
		}
		// The built text is kept in currentQuestDescription as well as being queued.
		this.currentQuestDescription = showMessage;
		ShowMessageDialog(this.currentQuestDescription);
	}

	/// <summary>
	/// ダイアログをポップアップする(イベント用)
	/// </summary>
	/// <param name="message">ダイアログに表示するメッセージ</param>
	public void ShowMessageDialogEvent(string message)
	{
		// Mirrors ShowMessageDialog, but uses the event flag and the event message list so the two
		// dialogs do not interfere.
		var isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		var isCrossFading = (TransitionManager.IsValid() && TransitionManager.I.IsCrossFading);
		if (!isCoop)
		{
			if (isCrossFading)
			{
				if (StageManager.IsValid())
				{
					var state = StageManager.I.StateContext.CurrentState as StageManagerStatePlaying;
					if (state != null)
					{
						state.SetWaitCharacter(true);
					}
				}
				virtualStick.SetVirtualStickDisp(false);
				virtualStick.HideMoveCircleForced();
				InGameUI.DrawRemainingTime(-1, false);
				this.isWaitCharacterMessageDialogEvent = true;
			}
		}
		this.showDialogMessagesEvent.Add(message);
	}

	/// <summary>
	/// ダイアログを閉じる(イベント用)
	/// </summary>
	public void ClearMessageDialogEvent()
	{
		// Shares isShowDialogOpened with ClearMessageDialog, so clearing either dialog resets the
		// same opened flag.
		if (this.isWaitCharacterMessageDialogEvent)
		{
			if (StageManager.IsValid())
			{
				var state = StageManager.I.StateContext.CurrentState as StageManagerStatePlaying;
				if (state != null)
				{
					state.SetWaitCharacter(false);
				}
			}
			virtualStick.SetVirtualStickDisp(true);
			this.isWaitCharacterMessageDialogEvent = false;
		}
		this.showDialogMessagesEvent.Clear();
		if (this.isShowDialogOpened)
		{
			UIManager.I.CommonUI.CloseDialogEvent(Dialog.Result.No);
		}
		this.isShowDialogOpened = false;
	}

	/// <summary>
	/// クエストの開始時のポップアップを呼ぶ(イベント用)
	/// </summary>
	/// <param name="isEnableContinue"></param>
	public void CallDescriptionDialogEvent(bool isEnableContinue, string timeLimitMessage = null)
	{
		if (this.IsInfinite) return;
		if (this.isDescriptionDialogOpenedEvent) return;
		this.isDescriptionDialogOpenedEvent = true;
		// Unlike CallDescriptionDialog, this always uses the quest's clear requirement and ignores
		// any lot objective.
		string showMessage = MessageManager.I.GetMessage(global::Message.Common_msg.STAGE_CLEAR_CONDITION_TITLE) + GlobalDataManager.I.m_CurrentQuest.clearRequirement;
		if (!isEnableContinue || !string.IsNullOrEmpty(timeLimitMessage))
		{
			showMessage += MessageManager.I.GetMessage(global::Message.Common_msg.STAGE_CLEAR_CONDITION_WARNING);
			if (!isEnableContinue) showMessage += MessageManager.I.GetMessage(global::Message.Common_msg.STAGE_CLEAR_CONDITION_NOCONTINUE);
			if (!string.IsNullOrEmpty(timeLimitMessage)) showMessage += timeLimitMessage;
		}
		ShowMessageDialogEvent(showMessage);
	}

	/// <summary>
	/// テクスチャを表示するダイアログをポップアップする
	/// </summary>
	/// <param name="path">ダイアログに表示するテクスチャのパス</param>
	/// <param name="title">ダイアログのタイトル</param>
	public void ShowTextureDialog(List<string> path, string title)
	{
		// In coop this method does nothing. Otherwise it pauses the characters and stores the
		// asset path list and title for display.
		var isCoop = IsCoop();

		if (!isCoop)
		{
			if (StageManager.IsValid())
			{
				var state = StageManager.I.StateContext.CurrentState as StageManagerStatePlaying;
				if (state != null)
				{
					state.SetWaitCharacter(true);
				}
			}

			this.isWaitCharacterMessageDialog = true;

			this.showTextureDialogAssetPassList = path;
			this.showTextureDialogTitle = title;
		}
	}

	/// <summary>
	/// テクスチャを表示するダイアログを閉じる
	/// </summary>
	public void ClearTextureDialog()
	{
		if (StageManager.IsValid())
		{
			var state = StageManager.I.StateContext.CurrentState as StageManagerStatePlaying;
			if (state != null)
			{
				state.SetWaitCharacter(false);
			}
		}

		// While the game is paused, the stick and time scale stay as they are and
		// isWaitCharacterMessageDialog stays set. The dialog's content and opened flag are still
		// cleared.
		if (!IsDuringPause)
		{
			virtualStick.SetVirtualStickDisp(true);

			TimeManager.I.ResetTimeScaleFromStop();
			this.isWaitCharacterMessageDialog = false;
		}

		// ダイアログを開いているタイトルを消す
		this.showTextureDialogAssetPassList.Clear();
		this.showTextureDialogTitle = null;

		this.isShowTextureDialogOpened = false;
	}

	/// <summary>
	/// スキルの事前読み込み
	/// </summary>
	public void PriorLoadActionSkill()
	{
		// Preloads effects for non-summon Player friends only. Each checks action skill slots 0 to
		// 3.
		foreach (var item in this.friends)
		{
			var player = item as Player;
			if (player == null)
			{
				continue;
			}

			for (int i = 0; i < 4; i++)
			{
				var id = player.GetSlotActionSkillId(i);
				// Negative ids mark empty slots. A skill is loaded only if it needs SP and the
				// player has that SP, or if it is a change skill.
				if (id < 0) continue;
				if ((player.IsNeedSpSkill(id) && player.HasSkillSp(id)) || player.IsChangeSkill(id))
				{
					PriorLoadActionSkill(id);
				}
			}
		}
	}
	void PriorLoadActionSkill(int id)
	{
		// Unknown skill ids and attack ids are skipped. For each known attack, the action asset is
		// loaded and every event with a non-negative effect id and an executive effect has that
		// effect preloaded.
		if (!ActionSkillTable.Datas.ContainsKey(id)) return;
		var skillData = ActionSkillTable.Datas[id];
		foreach (var item in skillData.attackIds)
		{
			if (!AttackTable.Datas.ContainsKey(item)) continue;
			var obj = Singleton<CharacterManager>.I.LoadAction(AttackTable.Datas[item].actionId);
			if (obj != null)
			{
				var act = (ActionObjectTable)obj;
				foreach (var e in act.actionObjects)
				{
					foreach (var ev in e.events)
					{
						if (ev.effect == null) continue;
						if (ev.effect.id < 0) continue;
						if (ev.HasExecutiveEffect())
							EffectManager.I.PriorLoad(ev.effect.id);
					}
				}
			}
		}
	}
}
