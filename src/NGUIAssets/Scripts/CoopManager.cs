/*
 * Handles the in-game side of cooperative play. When the host connection drops, it hands every
 * remotely driven player, monster and stage object over to local AI in standalone mode. It tracks
 * each client's sync and leave status, opens the continue, retire and failure dialogs as
 * characters die, and decides when the whole party has failed. A family of in-game send wrappers
 * returns -1 without sending when no InGameManager exists. SlotList is the shared state most
 * methods read, and a LEAVE status drops a client out of the status and failure checks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class CoopManager : Singleton<CoopManager> {	
	#region QuickTimeEvent
	/// <summary>
	/// Steps run in this order: end the quick time event for a guest, show one disconnect dialog,
	/// stop matching, mark every remote slot LEAVE, give AI to everything not controlled locally,
	/// reset revive actions of dead players, and finally let a guest leave the continue state.
	/// </summary>
	private void OnDisconnectHost(Coop_Model_RoomLeave model)
    {
		// isOwner compares the lobby's host user id with the local player's id. It selects the
		// disconnect message and decides whether the quick time event is ended and whether the
		// continue state is cancelled.
		bool isOwner = RoomInfo.userLobby.hostUserId == Singleton<GlobalDataManager>.I.m_Player.info.id;
		if (Singleton<InGameManager>.IsValid() == true)
		{
			if (Singleton<InGameManager>.I.QuickTimeEventManager != null)
			{
				if (isOwner == false)
				{
					Singleton<InGameManager>.I.QuickTimeEventManager.ForceEventEnd();
				}
			}
		}
		// A kick uses its own notice in an OK dialog instead of the owner or guest disconnect
		// line.
		if( isSelfKick )
        {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SELF_KICK_NOTIFY_OWN), null, false);
		}
		else
        {
			Message.Common_msg messageType = isOwner == false ? Message.Common_msg.COOP_SELF_DISCONNECT_GUEST : Message.Common_msg.COOP_SELF_DISCONNECT_OWNER;
			string message = Singleton<MessageManager>.I.GetMessage(messageType);
			Singleton<UIManager>.I.CommonUI.OpenLineDialog(message, null);
		}
		// The callback runs after matching stops and re-applies the current stage's event and
		// argument; it does nothing when there is no StageManager or no current stage.
		StopMatch( () => {
			if( !Singleton<StageManager>.IsValid() || Singleton<StageManager>.I.CurrentStage == null ) {
				return;
			}
			var data = Singleton<StageManager>.I.CurrentStage.data;
			Singleton<StageManager>.I.ChangeEventListener( data.ev, data.evArg );
		} );
		
		// Every slot except the local one becomes LEAVE, so the sync-status checks and the
		// quest-failed checks ignore those clients from now on.
		foreach( SlotInfo slot in Singleton<CoopManager>.I.SlotList ) {
			if( slot == null || slot.clientInfo == null || slot.clientInfo.accessId == GetLocalAccessId() ) {
				continue;
			}
			slot.clientInfo.status = ClientStatus.LEAVE;
		}		
		
        {
			// Characters that are neither original nor standalone get AI: players get friend or
			// puppet AI, monsters get enemy AI, and any other character type is left as it is.
			foreach( Character character in Singleton<CharacterManager>.I.characters ) {
				if( character == null ) {
					continue;
				}
				if( IsControlledByLocal( character ) == true ) {
					continue;
				}
				Player player = character as Player;
				if( player != null ) {
					SetFriendAIController( player );
				}
				else {
					Monster monster = character as Monster;
					if( monster != null ) {
					  SetMonsterAIController(monster);
					}
				}
			}
			{
				// Stage objects are not given AI; they are only switched to STANDALONE.
				foreach (StageObject stageObject in Singleton<StageManager>.I.stageObjects) {
					if (stageObject == null) {
						continue;
					}
					if (IsControlledByLocal(stageObject) == true) {
						continue;
					}
					stageObject.CoopMode = StageObject.CoopModeType.STANDALONE;
				}
			}


			// 通信切断時に死亡している場合は自分の状態遷移を求む
			if( Singleton<CharacterManager>.IsValid() == true ) {
				var deadPlayers = Singleton<CharacterManager>.I.GetDeadPlayers();
				for( int idx = 0; idx < deadPlayers.Count; idx++ ) {
					var player = deadPlayers[idx] as Player;
					if( player == null ) {
						continue;
					}
					player.ResetActiveReviveActionCharacter( false );
				}
			}

			// Only a guest is pulled out of the continue state; the owner's stage state is
			// untouched here.
			if (isOwner == false) {
				CheckDisconnectWhileContinue();
			}
        }
	}
	private void CheckDisconnectWhileContinue()
	{
		if (Singleton<StageManager>.IsValid() == false)
		{
			return;
		}
		// Parsed as (CurrentState is StageManagerStateContinue) == false, so any state other than
		// continue returns here.
		if (Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue == false)
		{
			return;
		}
		if (Singleton<CharacterManager>.IsValid() == false)
		{
			return;
		}
		if (Singleton<CharacterManager>.I.myChara.StateContext.CurrentState == null)
		{
			return;
		}
		// A dead local character keeps the continue state; only a living one causes the switch
		// back to playing.
		if (Singleton<CharacterManager>.I.myChara.IsDeathState() == true)
		{
			return;
		}
		// ゲスト側が退室したときに続行中だった場合、続行をやめる
		Singleton<StageManager>.I.StateContext.SetState(new StageManagerStatePlaying(Singleton<StageManager>.I), true);
		return;
	}
	private void ShowDisconnectMessage(string userName)
	{
		// The user name fills the message template's placeholder.
		var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_INGAME_DISCONNECT_FROM_GUEST), userName);
		Singleton<UIManager>.I.CommonUI.OpenLineDialog(message, null);
	}
	private void ShowDisconnectKickMessage(string userName)
	{
		var message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SELF_KICK_NOTIFY_MEMBER), userName);
		Singleton<UIManager>.I.CommonUI.OpenLineDialog(message, null);
	}
	//マッチング解除時、最終挑戦を促すメッセージを表示
	public void ShowAppealTimeMessage()
	{
		// The template is formatted with the float 10 as its only argument.
		string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_APPEAL_TIME_MESSAGE), 10f);
		Singleton<UIManager>.I.CommonUI.OpenLineDialog(message, null);
	}

	/// <summary>
	/// Acts only in single-player mode and only on characters not already controlled locally.
	/// Monster is tested before Player, and other character types are ignored.
	/// </summary>
	public void SetCharacterAIControllerOnDemand(Character character)
    {
		
		if (character == null) {
			return;
		}
		if (IsControlledByLocal(character) == true) {
			return;
		}
		if( IsSinglePlayer() == false ) {
			return;
		}
		if (character is Monster) {
			SetMonsterAIController(character as Monster);
		} else if (character is Player) {
			SetFriendAIController(character as Player);
		}		
	}
	/// <summary>
	/// Two paths: an enemy puppet gets enemy AI with the puppet AI asset, and any other player gets
	/// friend AI that follows the local character. Both end with the player in STANDALONE mode.
	/// </summary>
	private void SetFriendAIController( Player player )
    {
		if (player.IsEnemyPuppet) {
			// The puppet path destroys prevPlayerController rather than controller, reuses an
			// existing EnemyAIController if there is one, and attaches the owner only when it is
			// missing.
			GameObject.Destroy(player.prevPlayerController);
			var aiController = player.gameObject.GetComponent<EnemyAIController>();
			if (null == aiController) {
				aiController = player.gameObject.AddComponent<EnemyAIController>();
			}
			if (aiController.owner == null) {
				aiController.AttachOwner();
			}
			aiController.SetupAIController("AISystem/Player/EnemyAI_Puppet");
			player.controller = aiController;
		} else {
			// The current controller is destroyed before the FriendAIController is added, so the
			// player does not keep its old controller alongside the AI.
			GameObject.Destroy(player.controller);

			var aiController = player.gameObject.AddComponent<FriendAIController>();
			if (aiController.owner == null) {
				aiController.AttachOwner();
			}

			// The local character is set as leader before setup, so the AI's setup from the weapon
			// type runs with a leader already in place.
			aiController.SetLeaderCharacter(Singleton<CharacterManager>.I.myChara);

			aiController.SetupAIController(player.EquipWeapon.type, 0);
			player.controller = aiController;
			// Moves the player into the layer named "Friend".
			player.gameObject.layer = LayerMask.NameToLayer("Friend");
			// 技が足場に当たった時にキャラが浮かないように従来の仲間AIと同様に掴み技解除。
			if (player.isCarrying()) {
				player.setCarryingLoseFoceIdele(true);
				player.RemoveCarrying();
			} else if (player.IsCarryingStyleChange()) {
				player.setCarryingLoseFoceIdele(true);
				player.RemoveCarryingStyleChange();
			}
			// 溜め技が続いていたら、解除。
			player.RemoveAttackInChargeStatus();
			// Both true arguments are passed to end skill charging together with the attack charge
			// status removed just before.
			player.OnSkillChargeExit(true, true);
			// 切断時は桜花・心集中を終了します
			for (int i = 0; i < player.specialActions.Count; i++) {
				player.specialActions[i].OnDisconnect();
			}
		}
		player.CoopMode = StageObject.CoopModeType.STANDALONE;
    }
	/// <summary>
	/// The AI asset path is read before the old controller is destroyed. Unlike the friend path, a
	/// new EnemyAIController is always added and its owner always attached.
	/// </summary>
	private void SetMonsterAIController( Monster monster )
	{
		string aiAssetPath = AssetModel.Monster.GetAiAssetPath(monster);
		GameObject.Destroy(monster.controller);

		var aiController = monster.gameObject.AddComponent<EnemyAIController>();
		aiController.AttachOwner();

		aiController.SetupAIController(aiAssetPath);
		monster.controller = aiController;

		monster.CoopMode = StageObject.CoopModeType.STANDALONE;
	}
	/// <summary>
	/// True for original or standalone objects, which are the ones this client simulates itself;
	/// the disconnect and on-demand AI handovers skip them.
	/// </summary>
	private bool IsControlledByLocal( StageObject obj )
    {
		return obj.IsOriginal || obj.IsStandalone;
    }
	/// <summary>
	/// True for original or puppet objects, whereas IsControlledByLocal accepts standalone objects
	/// instead of puppets.
	/// </summary>
	private bool IsControlledByUser( StageObject obj )
    {
		return obj.IsOriginal || obj.IsPuppet;
    }
	#endregion

	#region ClientStatus
	/// <summary>
	/// True when every present, non-LEAVE client is SYNC_COMPLETE. For example, the statuses
	/// SYNC_COMPLETE, LEAVE and an empty slot give true, while any other status on a present client
	/// gives false. No present clients also gives true.
	/// </summary>
	public bool IsValidPlayersSettingCompleteStatus()
	{
		foreach (SlotInfo slot in Singleton<CoopManager>.I.SlotList)
        {
			if (slot == null || slot.clientInfo == null) {
				continue;
			}
			if ( slot.clientInfo.status == ClientStatus.LEAVE )
			{
				continue;
			}
			if (slot.clientInfo.status != ClientStatus.SYNC_COMPLETE)
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Clients in LEAVE are never overwritten, so a departed client stays excluded from later
	/// checks.
	/// </summary>
	public void SetValidPlayersStatus(ClientStatus status)
	{
		foreach (SlotInfo slot in Singleton<CoopManager>.I.SlotList)
		{
			if (slot == null || slot.clientInfo == null) {
				continue;
			}
			if ( slot.clientInfo.status == ClientStatus.LEAVE )
			{
				continue;
			}
			slot.clientInfo.status = status;
		}
	}
	/// <summary>
	/// The local status is always set; with isSyncBroadcast it is also broadcast as an int, with
	/// the same destination id 1000 used by the other models built in this file.
	/// </summary>
	public void SetLocalClientStatus( ClientStatus status, bool isSyncBroadcast = true ) {
		GetLocalClientInfo().status = status;
		if( isSyncBroadcast == true ) {
			var model = new Coop_Model_ClientStatus();
			model.status = (int)GetLocalClientInfo().status;
			model.dest_object_id = 1000;
			SendBroadcast( model );
		}
	}
	/// <summary>
	/// The local client is marked SYNC_COMPLETE either way, but only a guest sends the status to
	/// the host; the owner just updates its own entry.
	/// </summary>
	public void SetSettingCompleteStatus()
	{
		GetLocalClientInfo().status = ClientStatus.SYNC_COMPLETE;

		if (IsRoomOwner() == false)
		{
			var model = new Coop_Model_ClientStatus();
			model.status = (int)ClientStatus.SYNC_COMPLETE;
			model.dest_object_id = 1000;
			SendToHost(model);
		}
	}
	#endregion

	#region CoopCountinue
	/// <summary>
	/// The party-failure check runs first and may open the failure dialog, in which case nothing
	/// else happens. For the local character with continues enabled, max 3 and used 2 opens the
	/// continue dialog, while used 3 opens the wait dialog. A dead friend gets a one-line notice;
	/// any other character gets nothing.
	/// </summary>
	public void OnCoopCharacterDeath(Character character)
	{
		if (CheckCoopQuestFailed())
		{
			return;
		}
		if (Singleton<CharacterManager>.I.myChara == character as Character)
		{
			UI_EmotionMenu emotionMenu = Singleton<InGameManager>.I.InGameUI.emotionMenu;
			if ( emotionMenu.GetIsOpen()) 
			{
				emotionMenu.Close();
			}
			if (Singleton<InGameManager>.I.IsEnableContinue == true)
			{
				if (this.GetLocalClientInfo().continueCount < Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.maxContinueCount)
				{
					this.OpenCoopContinueDialog(character);
				}
				else
				{
					this.OpenWaitForCoopContinueDialog();
				}
			}
			else
			{
				this.OpenCoopRetireDialog();
			}			
		}
		else if (Singleton<CharacterManager>.I.GetFriends(null).Contains(character))
		{
			this.OpenCoopFriendDeathDialog(character);
		}
	}
	
	/// <summary>
	/// The first party member is the revive target unless it cannot act, in which case
	/// GetReviveAblePlayer picks one, possibly null. A null target or used-up continues leads to
	/// the no-continue dialog.
	/// </summary>
	public void OnCoopPartyDeath() {
		if (CheckCoopQuestFailed())
		{
			return;
		}
		UI_EmotionMenu emotionMenu = Singleton<InGameManager>.I.InGameUI.emotionMenu;
		if (emotionMenu.GetIsOpen()) 
		{
			emotionMenu.Close();
		}
		Player  targetPlayer		= Singleton<InGameManager>.I.partyMembers[0];
		if (( targetPlayer != null) && (targetPlayer.IsPredactionUnableAct()) == true) {
			targetPlayer = Singleton<CharacterManager>.I.GetReviveAblePlayer();
		}

		if (Singleton<InGameManager>.I.IsEnableContinue == true)
		{
			if (this.GetLocalClientInfo().continueCount < Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.maxContinueCount && targetPlayer != null)
			{
				// Any open continue dialog is closed before the coop continue dialog opens for the
				// target.
				Singleton<UIManager>.I.CommonUI.CloseContinueDialog();
				this.OpenCoopContinueDialog(targetPlayer);
			}
			else
			{
				this.OpenNoCoopContinueDialog();
			}
		}
		else
		{
			this.OpenCoopRetireDialog();
		}
	}

	/// <summary>
	/// Sends the current slot number as old and the given slot as new; the broadcast result, -1
	/// without an InGameManager, is ignored.
	/// </summary>
	public void OnCoopCharacterChange(int nextPlayerSlotNo, bool isDead=false)
    {
		var model = new Coop_Model_CharacterChange();
		model.oldPlayerId = Singleton<InGameManager>.I.CurrentCharacterSlotNo;
		model.newPlayerId = nextPlayerSlotNo;
		model.isDead = isDead;
		model.dest_object_id = 1000;
		Singleton<CoopManager>.I.SendInGameStatePacketBroadcast(model);		
	}
	/// <summary>
	/// Returns early if the mission is finished or the dialog is already showing, so repeated
	/// deaths do not stack dialogs. In 2p the id is the dying character's PlayerSlotNo, otherwise
	/// the local slot index.
	/// </summary>
	private void OpenCoopContinueDialog(Character character)
	{
		if (Singleton<InGameManager>.I.IsMissionFinished())
		{
			return;
		}
		if (Singleton<UIManager>.I.CommonUI.CoopContinueDialog.IsEnable())
		{
			return;
		}
		ClientInfo info = GetLocalClientInfo();
		int id = info.slotIndex;
		if( IsCoop2p ) {
			Player player = character as Player;
			id = player.PlayerSlotNo;
		}
		Singleton<InGameManager>.I.ShowCoopContinueDialog(id, delegate( bool ret ) {
			if (ret)
			{
				// コンティニュー回数をインクリメント
				this.IncrementMyCountinueCount();
				// Only the owner moves the stage back to playing, when the stage is in the
				// continue state or every other player has zero HP. Accepting always uses one
				// continue, and declining retires the mission.
				bool isAllPlayerDead = IsRoomOwner() &&
								((Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue) ||
								 IsOtherPlayersHpZero(id));
				if(isAllPlayerDead)
				{
					Singleton<StageManager>.I.StateContext.SetState(new StageManagerStatePlaying(Singleton<StageManager>.I), true);
				}
			}
			else 
			{
				Singleton<StageManager>.I.RetireMission();
			}
		} );		
	}
	private void OpenCoopRetireDialog()
	{
		// No retire dialog once the mission is finished or while reborn; confirming retires the
		// mission.
		if ((Singleton<InGameManager>.I.IsMissionFinished()) || (Singleton<InGameManager>.I.IsReborn == true)) {
			return;
		}
		Singleton<UIManager>.I.CommonUI.OpenCoopRetireDialog(delegate()
		{
			Singleton<StageManager>.I.RetireMission();
		}, null);
	}

	public int GetRemainContinueCount()
    {
		// There is no clamp: max 3 with 1 used gives 2, and a count above the max gives a negative
		// number.
		int count = Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.maxContinueCount - this.GetLocalClientInfo().continueCount;
		return count;
	}

	private void OpenWaitForCoopContinueDialog()
	{
		if (Singleton<InGameManager>.I.IsMissionFinished())
		{
			return;
		}
		Singleton<UIManager>.I.CommonUI.OpenWaitForContinueDialog();
	}
	private void OpenNoCoopContinueDialog()
	{
		if (Singleton<InGameManager>.I.IsMissionFinished())
		{
			return;
		}
		Singleton<UIManager>.I.CommonUI.OpenNoContinueDialog();
	}
	private void OpenCoopFriendDeathDialog(Character character)
	{
		Player targetPlayer = character as Player;
		// The player's index in InGameManager.players is used directly as the SlotList index to
		// find the user name.
		int idx = Array.FindIndex(Singleton<InGameManager>.I.players, (player) =>
		{
			return player == targetPlayer;
		});
		string playerName = Singleton<CoopManager>.I.SlotList[idx].clientInfo.userName;
		string message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PLAYER_DEATH), playerName);
		Singleton<UIManager>.I.CommonUI.OpenLineDialog(message, null);
	}

	/// <summary>
	/// Closes four dialogs: coop continue, coop retire, wait for continue, and the plain continue
	/// dialog.
	/// </summary>
	public void CloseCoopDialogs()
	{
		Singleton<UIManager>.I.CommonUI.CloseCoopContinueDialog();
		Singleton<UIManager>.I.CommonUI.CloseCoopRetireDialog();
		Singleton<UIManager>.I.CommonUI.CloseWaitForContinueDialog();
		Singleton<UIManager>.I.CommonUI.CloseContinueDialog();
	}
	#endregion

    #region SendPacket

    /// <summary>
    /// Each in-game wrapper returns -1 without sending when no InGameManager exists; otherwise it
    /// returns the base send's result unchanged.
    /// </summary>
    public int SendInGamePacketTo(string accessId, Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) {
        bool isInGame = Singleton<InGameManager>.IsValid();              // NOTE: 総投げ技はパケットレシーバー無しのため。
		if( isInGame == false ) {
			return -1;
		}
        return SendTo(accessId, model, type, promise, onReceiveAck);
    }

    public int SendInGamePacketToHost(Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) {
        bool isInGame = Singleton<InGameManager>.IsValid();              // NOTE: 総投げ技はパケットレシーバー無しのため。
		if( isInGame == false ) {
			return -1;
		}
        return SendToHost( model, type, promise, onReceiveAck);
    }

    public int SendInGamePacketBroadcast(Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) {
        bool isInGame = Singleton<InGameManager>.IsValid();              // NOTE: 総投げ技はパケットレシーバー無しのため。
		if( isInGame == false ) {
			return -1;
		}
        return SendBroadcast(model, type, promise, onReceiveAck);
    }
    /// <summary>
    /// T is only turned into typeof(T) and need not match the model's runtime type.
    /// </summary>
    public int SendInGamePacketBroadcast<T>(Coop_Model_Base model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null)
    {
		return SendInGamePacketBroadcast(model, typeof(T), promise, onReceiveAck);

	}
    #endregion

    #region SendPacket_WithState
	/// <summary>
	/// The State and Event variants below forward to the same in-game senders and differ only by
	/// name, apart from multiple_order on the event broadcast.
	/// </summary>
	public int SendInGameStatePacketTo<T>(string accessId, T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) where T : Coop_Model_Base
	{
		return SendInGameStatePacketTo(accessId, model, typeof(T), promise, onReceiveAck);
	}
	public int SendInGameStatePacketTo(string accessId, Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) {
		return SendInGamePacketTo( accessId, model, type, promise, onReceiveAck );
	}

	public int SendInGameEventPacketTo<T>(string accessId, T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) where T : Coop_Model_Base
	{
		return SendInGameEventPacketTo(accessId, model, typeof(T), promise, onReceiveAck);
	}
	public int SendInGameEventPacketTo(string accessId, Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) {
		return SendInGamePacketTo(accessId, model, type, promise, onReceiveAck);
	}
	public int SendInGameStatePacketToHost<T>(T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) where T : Coop_Model_Base
	{
		return SendInGameStatePacketToHost(model, typeof(T), promise, onReceiveAck);
	}
	public int SendInGameStatePacketToHost(Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) {
		return SendInGamePacketToHost(model, type, promise, onReceiveAck);
	}
	public int SendInGameEventPacketToHost<T>(T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) where T : Coop_Model_Base
	{
		return SendInGameEventPacketToHost(model, typeof(T), promise, onReceiveAck);
	}
	public int SendInGameEventPacketToHost(Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) {
		return SendInGamePacketToHost(model, type, promise, onReceiveAck);
	}
	public int SendInGameStatePacketBroadcast<T>(T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) where T : Coop_Model_Base
	{
		return SendInGameStatePacketBroadcast(model, typeof(T), promise, onReceiveAck);
	}
	public int SendInGameStatePacketBroadcast(Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null) {
		return SendInGamePacketBroadcast(model, type, promise, onReceiveAck);
	}
	public int SendInGameEventPacketBroadcast<T>(T model, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null, bool multiple_order = false) where T : Coop_Model_Base
	{
		return SendInGameEventPacketBroadcast(model, typeof(T), promise, onReceiveAck, multiple_order);
	}
	public int SendInGameEventPacketBroadcast(Coop_Model_Base model, Type type, bool promise = true, Func<Coop_Model_ACK, bool> onReceiveAck = null, bool multiple_order = false) {
		// With multiple_order the local slot and empty slots are skipped. For slots local, B and
		// C, B is sent first and then C, and C's result is returned. With no remote clients the
		// result is -1.
		if( multiple_order ) {
			// 一斉送信ではなく、各クライアントへ順に個別送信する
			int ret = -1;
			foreach( SlotInfo slot in SlotList ) {
				if( slot == null || slot.clientInfo == null || slot.clientInfo.accessId == GetLocalAccessId() ) {
					continue;
				}
				ret = SendInGamePacketTo(slot.clientInfo.accessId, model, type, promise, onReceiveAck);
			}
			return ret;
		}
		return SendInGamePacketBroadcast(model, type, promise, onReceiveAck);
	}
	#endregion
	#region Mission
	/// <summary>
	/// True only when a StageManager exists and its state is playing or continue; any other state,
	/// such as failed, counts as not in stage.
	/// </summary>
	public bool IsInStage()
	{
        if (!Singleton<StageManager>.IsValid())
        {
            return false;
        }            
    
		// MEMO: （クイックrematchの為に）ロビー画面に行くタイミングや通信切断のタイミング等が不確定のため呼び出し側の前提条件で対応
        if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying || Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue))
        {
            return false;
        }
        return true;
    }
	#endregion
	#region Continue

	public bool canCoopContinue()
	{
		// Same test that chooses between the continue dialog and the wait dialog when the local
		// character dies.
		return this.GetLocalClientInfo().continueCount < Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.maxContinueCount;
	}

	public void IncrementMyCountinueCount()
	{
		IncrementFriendContinueCount(this.GetLocalAccessId());
	}
	private void IncrementFriendContinueCount(string accessId)
	{
		// Adds one to the continue count of the client with that access id.
		this.GetClientInfo(accessId).continueCount += 1;
	}
	
	/// <summary>
	/// While reborn the quest never fails. Otherwise it fails only if every present, non-LEAVE
	/// client has used all continues and has a dead player. With max 2, client A at 2 and dead and
	/// client B at 1 and dead, B still has a continue, so the result is false. A missing player
	/// counts as not dead and blocks failure.
	/// </summary>
	public bool isCoopQuestFailed()
	{
		if( Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsReborn ) {
			return false;
		}
		bool isCheckFailed = true;
		foreach (SlotInfo slot in Singleton<CoopManager>.I.SlotList)
		{
			ClientInfo info = slot.clientInfo;
			if ( info == null )
			{
				continue;
			}
			if( info.status == ClientStatus.LEAVE )
			{
				continue;
			}
			Player infoPlayer = Singleton<InGameManager>.I.players[info.slotIndex];
			bool infoPlayerDead = infoPlayer != null && infoPlayer.IsAlive() == false;
			if(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.maxContinueCount <= slot.clientInfo.continueCount
				&& infoPlayerDead != false)
			{
				continue;
			}
			isCheckFailed = false;
			break;
		}
		return isCheckFailed;
	}
	
	/// <summary>
	/// Unlike the 4-player check, deaths are judged for the whole party. The first loop clears the
	/// flag as soon as any non-null player is alive; the second loop fails the quest only if the
	/// flag stayed set and every present, non-LEAVE client has used all continues.
	/// </summary>
	public bool isCoop2pQuestFailed()
	{
		if( Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsReborn ) {
			return false;
		}
		bool isCheckFailed = true;
		{
			bool checkDeatTimePredationlingPlayerDeadMode = true;
			foreach (var player in Singleton<InGameManager>.I.players)
			{
				if (player == null)
				{
					continue;
				}
				{
					if (player.IsAlive())
					{
						checkDeatTimePredationlingPlayerDeadMode = false;
						break;
					}
				}
			}
			foreach (SlotInfo slot in Singleton<CoopManager>.I.SlotList)
			{
				ClientInfo info = slot.clientInfo;
				if ( info == null )
				{
					continue;
				}
				if( info.status == ClientStatus.LEAVE )
				{
					continue;
				}
				if(Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.maxContinueCount <= slot.clientInfo.continueCount
					&& checkDeatTimePredationlingPlayerDeadMode != false)
				{
					continue;
				}
				isCheckFailed = false;
				break;
			}
		}
		return isCheckFailed;
	}

	/// <summary>
	/// True when every non-null player cannot act; no players at all also gives true.
	/// </summary>
	private bool IsAllPlayerPredationOut()
	{
		bool isFalg = true;
		foreach (var player in Singleton<InGameManager>.I.players)
		{
			if (player == null)
			{
				continue;
			}
			if (!player.IsPredactionUnableAct())
			{
				isFalg = false;
				break;
			}
		}

		return isFalg;
	}
	#endregion

	#region Kick
	/// <summary>
	/// A null or unknown access id is ignored. The kick request carries the target's access id as
	/// its token and is sent to the host, not to the target.
	/// </summary>
	public void KickUser(string accessId)
	{
		if (accessId == null)
		{
			return;
		}
		ClientInfo target = GetClientInfo(accessId);
		if (target == null)
		{
			return;
		}
		Coop_Model_RoomKick model = new Coop_Model_RoomKick();		
		model.token = accessId;
		SendTo(strUserIdHost, model);
	}
	#endregion

	public bool CheckCoopQuestFailed()
	{
		// IsCoop4 picks the per-client check, otherwise the 2p whole-party check is used.
		bool failed = IsCoop4 ? isCoopQuestFailed() : isCoop2pQuestFailed();
		if (failed == true)
		{
			// IsCoopQuestFailedFlag lets only one failure dialog open at a time; pressing OK
			// clears it and moves the stage to the fail state. True is returned even while the
			// dialog is already open, so callers stop either way.
			if (IsCoopQuestFailedFlag == false)
			{
				IsCoopQuestFailedFlag = true;
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PARTY_FULLY_DESTROYED), delegate(Dialog.Result ret)
				{
					IsCoopQuestFailedFlag = false;
					Singleton<StageManager>.I.StateContext.SetState(new StageManagerStateStageFail(Singleton<StageManager>.I), true);
				}, false);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// In 2p the local client controls every party member, so any member with that slot number
	/// matches. Otherwise only myChara's slot matches, and a null or non-Player myChara gives
	/// false.
	/// </summary>
	public bool IsMyChara(int slotNo)
	{
		bool isMyChara = false;
		if( IsCoop2p ) {
			foreach (var player in Singleton<InGameManager>.I.partyMembers) {
				if (player.PlayerSlotNo == slotNo)
				{
					isMyChara = true;
					break;
				}
			}
		}
		else {
			var character = Singleton<CharacterManager>.I.myChara as Player;
			if (character != null)
			{
				isMyChara = (character.PlayerSlotNo == slotNo);
			}
		}

		return isMyChara;
	}

	/// <summary>
	/// Non-Player entries are ignored; an empty array gives false.
	/// </summary>
	public bool IsIncludeMyChara(Character[] charas) {
		foreach( Character chara in charas ) {
			var player = chara as Player;
			if( player != null && IsMyChara( player.PlayerSlotNo ) ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Without stored continue tokens it returns false with -1 and an empty token. In 2p it ignores
	/// playerId and returns the local user and the local slot's token; otherwise playerId indexes
	/// SlotList.
	/// </summary>
	public bool GetTargetToken(int playerId, out int userId, out string token)
	{
		userId = -1;
		token = string.Empty;
		if ( QuestData.userContinueTokens == null || QuestData.userContinueTokens.Count <= 0) {
			return false;
		}
		if ( Singleton<CoopManager>.I.IsCoop2p ) {
			userId = Singleton<GlobalDataManager>.I.m_Player.info.id;
			token = GetMySlot().continueToken;
			return true;
		}

		userId = SlotList[playerId].clientInfo.userId;
		token = SlotList[playerId].continueToken;
		return true;
	}

	/// <summary>
	/// In 2p the buddy's own slot token is preferred. When that token is empty, the token looked up
	/// in the quest data by the buddy's user id is used instead, and it may be null.
	/// </summary>
	public bool GetActionTargetToken(int playerId, out int userId, out string token)
	{
		userId = -1;
		token = string.Empty;
		if ( QuestData.userContinueTokens == null || QuestData.userContinueTokens.Count <= 0) {
			return false;
		}
		if ( Singleton<CoopManager>.I.IsCoop2p ) {
			userId = buddySlot.clientInfo.userId;
			string tempToken = GetTargetTokens(userId);
			token = string.IsNullOrEmpty(buddySlot.continueToken) ? tempToken : buddySlot.continueToken;
			return true;
		}

		userId = SlotList[playerId].clientInfo.userId;
		token = SlotList[playerId].continueToken;
		return true;
	}

	/// <summary>
	/// Unlike the token getters, there is no check for stored tokens; 2p always returns the buddy's
	/// id.
	/// </summary>
	public int GetFriendUserId( int playerId ) {
		int userId = -1;
		if ( Singleton<CoopManager>.I.IsCoop2p ) {
			userId = buddySlot.clientInfo.userId;
		}
		else {
			userId = SlotList[playerId].clientInfo.userId;
		}
		return userId;
	}

	/// <summary>
	/// Tokens are matched to slots by user id; in 2p only the local and buddy slots are tried. A
	/// token without a matching user is dropped, and the first matching slot wins.
	/// </summary>
	public void SetTargetTokens(List<QuestGenerateModel.UserContinueToken> tokenList)
	{
        if (QuestData == null || QuestData.userContinueTokens == null || tokenList == null || tokenList.Count <= 0)
        {
            return;
        }
        if ( Singleton<CoopManager>.I.IsCoop2p ) {
			foreach ( var writeToken in tokenList ) {
				if ( GetMySlot().clientInfo.userId == writeToken.userId ) {
					GetMySlot().continueToken = writeToken.continueToken;
				}
				else if ( buddySlot.clientInfo.userId == writeToken.userId ) {
					buddySlot.continueToken = writeToken.continueToken;
				}
			}
            return;
        }
		foreach (var writeToken in tokenList)
        {
			foreach ( var slot in SlotList )
            {
				if ( slot.clientInfo != null && slot.clientInfo.userId == writeToken.userId )
                {
					slot.continueToken = writeToken.continueToken;
					break; 
               }
            }
        }
	}

	/// <summary>
	/// Returns the first stored token for that user id, or null when there is no quest data, the
	/// list is empty, or no entry matches.
	/// </summary>
	private string GetTargetTokens(int userId)
	{
		if ( QuestData == null || QuestData.userContinueTokens == null || QuestData.userContinueTokens.Count <= 0)
        {
			return null;
        }
		foreach (var readToken in QuestData.userContinueTokens)
		{
			if (readToken.userId == userId)
			{
				return readToken.continueToken;
			}
		}
		return null;
	}

	/// <summary>
	/// The owner can always fail the quest; a guest can only while the quest result is not being
	/// synced.
	/// </summary>
	public bool CanFail()
    {
		if ( IsRoomOwner() )
        {
			return true;
        }
		if ( !IsQuestResultSync )
        {
			return true;
        }
		return false;
    }

	/// <summary>
	/// Clears queued resends of every type in RemoveMovePacketTypes from the websocket.
	/// </summary>
	public void RemoveResendMovePackets()
	{
		for( int idx = 0; idx < RemoveMovePacketTypes.Length; idx++ ) {
			Type type = RemoveMovePacketTypes[idx];
			Singleton<ValnetixWebSocket>.I.RemoveResendQueueOfType(type);
		}		
	}
	/// <summary>
	/// For each type, received packets are dropped both from the websocket and from every non-null
	/// player's own PacketReceiver.
	/// </summary>
	public void RemoveMovePackets()
	{
		var players = Singleton<InGameManager>.I.players;
		for( int idx = 0; idx < RemoveMovePacketTypes.Length; idx++ ) {
			Type type = RemoveMovePacketTypes[idx];
			Singleton<ValnetixWebSocket>.I.RemoveReceivedPacketOfType(type);
			for( int playerIdx = 0; playerIdx < players.Length; playerIdx++ ) {
				if( players[playerIdx] == null ) {
					continue;
				}
				PacketReceiver packetReceiver = players[playerIdx].PacketReceiver;
				packetReceiver.RemovePacketOfType(type);
			}
		}
	}

	public RoomStatus NowStatus { get; private set; } = RoomStatus.NONE;

	public RoomModel.Param RoomInfo { get; private set; } = new RoomModel.Param();
	
	public SlotInfo[] SlotList
	{
		get
		{
			return slotList;
		}
	}
	public ClientInfo[] ClientList
	{
		get
		{
			// A new four-element array is built on each read, holding the first four slots' client
			// infos, which may be null.
			ClientInfo[] ret = new ClientInfo[4];
			for (int i = 0; i < 4; ++i)
			{
				ret[i] = slotList[i].clientInfo;
			}
			return ret;
		}
	}
	public string CoopQuestToken { get; private set; }

	public void CreateRoom(int questId, Action<bool> onComplete, bool isEventQuest = false, bool isPublished = false)
	{
		// NowStatus is reset to NONE before the request coroutine starts; the outcome arrives
		// through onComplete.
		NowStatus = RoomStatus.NONE;
		StartCoroutine(RequestCoroutineCreateRoom(questId, isEventQuest, isPublished, onComplete));
	}
	
	public void CreateRoom(int questId, string partyNumber, RoomModel.SlotInfo.Status slotStatus, bool isEventQuest, bool isGuild, int userLobbyId, Action<bool> onComplete, bool isPublished = false)
	{
		NowStatus = RoomStatus.NONE;
		StartCoroutine(RequestCoroutineCreateRoom(questId, partyNumber, slotStatus, isEventQuest, isGuild, userLobbyId, isPublished, onComplete));
	}

	/// <summary>
	/// リマッチ用のRoomを作成する
	/// </summary>
	public void RematchCreateRoom<T>(T sendParam, Action<bool, string> onComplete) where T : RematchModel.SendParam
	{
		// Unlike the other room requests, NowStatus is not reset here.
		StartCoroutine(RequestCoroutineRematchCreateRoom(sendParam, onComplete));
	}

	public void RematchApply(string inviteCode, Action<bool> onComplete)
	{
		// NowStatus is reset before applying with the invite code.
		NowStatus = RoomStatus.NONE;
		StartCoroutine(RequestCoroutineRematchApply(inviteCode, onComplete));
	}
}
