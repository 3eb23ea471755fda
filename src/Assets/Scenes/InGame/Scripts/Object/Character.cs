/*
 * Routes HP heals, spirit-HP heals, spirit-HP damage and spirit-HP distribution from one character
 * to the right set of characters, depending on whether play is network-synchronized. When
 * CoopManager.IsSynchronize is set, RegenHeal, SpHeal, SpRegenHeal, SpDamage and SpDistribute
 * build a Coop_Model_* packet addressed by this object's stage id. The original or standalone copy
 * broadcasts that packet and applies its own part locally, while a mirror copy only forwards the
 * packet to the host. In two-player coop (IsCoop2p), each of these then calls its matching
 * *Reserves method, which spreads the effect over reserve members on the local player's side and
 * the buddy player's side. Without synchronization, the local character spreads friend-targeted
 * effects over CharacterManager.GetFriends(), and any other character applies the effect at most
 * to itself. Party regen effects are gated by IsPartyRegenAll or IsPartySpRegenAll.
 */
using UnityEngine;

public partial class Character : StageObject
{
	/// <summary>
	/// 回復予約
	/// </summary>
	/// <param name="healData"></param>
	protected void HealReserves(HealData healData)
	{
		// The buddy is looked up by slot number. The two blocks below compare this character
		// against the buddy and against the local character independently, so a character matching
		// both runs both loops.
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
		if(this == buddyPlayer)
		{
			if(healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				// On the buddy's side, IsEnableReserveHeal decides per member, with the buddy as
				// the reference. The damage-number font is forced off for these heals.
				foreach(Character member in Singleton<InGameManager>.I.buddyMembers)
				{
					if(!IsEnableReserveHeal(member, buddyPlayer))	continue;

					member.EvaluateHeal(healData.HealValue, false, healData.IsForceHeal, healData.IsOverFlowHeal, 
						healData.IsTargetOfHpOverflow, healData.HitData, healData.Healer, healData.isStopRecoveryLimiter);
				}
			}
		}
		
		if(this == characterManager.myChara)
		{
			if(healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				// On the local side the same filter runs over partyMembers, still with the buddy
				// as the reference, and the font flag from healData is honored.
				foreach(Character member in Singleton<InGameManager>.I.partyMembers)
				{
					if(!IsEnableReserveHeal(member, buddyPlayer))	continue;

					member.EvaluateHeal(healData.HealValue, healData.IsDrawFont, healData.IsForceHeal, healData.IsOverFlowHeal, 
						healData.IsTargetOfHpOverflow, healData.HitData, healData.Healer, healData.isStopRecoveryLimiter);
				}
			}
		}
	}
	
	/// <summary>
	/// HP回復 + 回復予約
	/// </summary>
	/// <param name="healData"></param>
	/// <param name="healReserves"></param>
	public void RegenHeal(HealData healData, bool healReserves = false)
	{
		// In synchronized play, healReserves is only stored in the packet model here; nothing else
		// in this method reads it.
		if(CoopManager.IsSynchronize)
		{
			// 回復実行
			var model = new Coop_Model_Heal(healData, healReserves);
			// The packet is addressed to this character through its stage object id.
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			// Only the original or standalone copy heals locally, and only while this character
			// holds the all-party regen status. The packet goes out before the local heals.
			if(this.IsOriginal || this.IsStandalone)
			{
				// 自分、もしくはスタンドアロン
			
				// +HPリジェネ適用キャラ二人に送信
				// 1キャラのリジェネイベントで送信
				if(IsPartyRegenAll())
				{
					// toHost is false, so the packet is broadcast. SendHealPacket drops it if this
					// character cannot heal.
					SendHealPacket(model, false);
				
					// 自身のHP回復
					this.EvaluateHeal(healData.HealValue, healData.IsDrawFont, false, 
						false, false, null, healData.Healer, false);
				
					// キャラマネージャの出撃済みメンバー内で
					// リジェネを持っていたら、そのキャラも回復。		
					foreach(Character chara in Singleton<CharacterManager>.I.GetActiveUsingCharas())
					{
						// Other active characters are healed only if they also hold the all-party
						// regen status. The forced, overflow and limiter flags stay off and no hit
						// data is passed.
						if(!chara.IsPartyRegenAll())	continue;
					
						// リジェネ適用キャラの回復を行う
						chara.EvaluateHeal(healData.HealValue, healData.IsDrawFont, false, 
							false, false, null, healData.Healer, false);
					}
				}
			}
			else if(this.IsMirror)
			{
				// A mirror heals nothing locally. It only forwards the packet to the host, still
				// gated on its own regen status.
				if(IsPartyRegenAll())
				{
					// ミラーキャラから本家へ
					SendHealPacket(model, true);
				}
			}
			
			// 回復予約
			if(Singleton<CoopManager>.I.IsCoop2p)
			{
				// 回復予約
				this.RegenHealReserves(healData);
			
				// 2pで1pの時だけ有効
				if(Singleton<CoopManager>.I.IsSinglePlayer())
				{
					// In two-player coop the reserve heals run first. Then, if IsSinglePlayer
					// reports true, the buddy player heals itself when it holds the regen status.
					Player coopPlayer2p = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
					if(coopPlayer2p.IsPartyRegenAll())
					{
						// 自身のHP回復
						coopPlayer2p.EvaluateHeal(healData.HealValue, healData.IsDrawFont, false, 
							false, false, null, healData.Healer, false);
					}
				}
			}
			// 1p(2人協力プレイ時のみ)
			else if(Singleton<CoopManager>.I.IsCoop)
			{
				// This branch covers coop that is not IsCoop2p. With more than one player, only
				// the host heals friends, and it does so through Heal rather than EvaluateHeal.
				if(!Singleton<CoopManager>.I.IsSinglePlayer())
				{
					// 仲間に対する回復は1p側(ホスト側)で行う
					if(Singleton<CoopManager>.I.IsHostPlayer())
					{
						foreach(Character chara in Singleton<CharacterManager>.I.GetFriends())
						{
							if(chara.IsDead())			continue;

							// Only friends whose controller is a FriendAIController qualify. Any
							// other controller type is skipped, even when the friend has the regen
							// status.
							if(chara.controller as FriendAIController != null && chara.IsPartyRegenAll())
							{
								chara.Heal(healData);
							}
						}
					}
				}
				else
				{
					// コンティニュー時の味方の回復
					foreach(Character chara in Singleton<CharacterManager>.I.GetFriends())
					{
						// In the single-player coop case, every living friend other than the local
						// character that holds the regen status is healed.
						if(chara == Singleton<CharacterManager>.I.myChara)	continue;
						if(chara.IsDead())			continue;
						
						if(chara.IsPartyRegenAll())
						{
							// リジェネ適用キャラの回復を行う
							chara.Heal(healData);
						}
					}
				}
			}
		}
		else
		{
			// In unsynchronized play, the local character heals itself for Myself or Friend and
			// heals the other friends for Friend or FriendWithoutMyself, so Friend reaches both
			// blocks. Any other character heals itself with no target or status check.
			if(this == characterManager.myChara)
			{
				if
				(
					  healData.TargetType == Refer.AttackTarget.Myself 
					||healData.TargetType == Refer.AttackTarget.Friend
				)
				{
					// The self heal still needs this character's own all-party regen status.
					if(IsPartyRegenAll())
					{
						// 自身のHP回復
						this.EvaluateHeal(healData.HealValue, healData.IsDrawFont, false, 
							false, false, null, healData.Healer, false);
					}
				}
				
				if
				(
					  healData.TargetType == Refer.AttackTarget.Friend
					||healData.TargetType == Refer.AttackTarget.FriendWithoutMyself
				)
				{
					// The local character is skipped here because it was handled by the self-heal
					// block above.
					foreach(Character chara in Singleton<CharacterManager>.I.GetFriends())
					{
						if(chara == characterManager.myChara)	continue;
					
						if(chara.IsPartyRegenAll())
						{
							// リジェネ適用キャラの回復を行う
							chara.EvaluateHeal(healData.HealValue, healData.IsDrawFont, false, 
								false, false, null, healData.Healer, false);
						}
					}
				}
			}
			else 
			{
				// リジェネキャラクター(マイキャラ分異常ステータスリジェネ対応のため移動)
				this.EvaluateHeal(healData.HealValue, healData.IsDrawFont, false, 
					false, false, null, healData.Healer, false);
			}
		}
	}
	
	/// <summary>
	/// HP回復予約。MRではなく、2pCoopプレイ時の2p側に対する回復予約。
	/// </summary>
	/// <param name="healData"></param>
	protected void RegenHealReserves(HealData healData)
	{
		// 回復予約対象かどうか判定
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
		
			
		// Only the local character fans out reserve heals. For any other character the buddy
		// lookup above happens and nothing follows.
		if(this == characterManager.myChara)
		{
			if
			(
				  healData.TargetType == Refer.AttackTarget.Friend
				||healData.TargetType == Refer.AttackTarget.FriendWithoutMyself
			)
			{
				// 1pの仲間キャラ情報からリジェネキャラクターを検索
				foreach(Character chara in Singleton<InGameManager>.I.partyMembers)
				{
					// Both the local character and the buddy player are excluded. For example,
					// with a party of local, buddy and two reserves where one reserve has the
					// regen status, only that reserve is healed.
					if(chara == characterManager.myChara)	continue;
					if(chara == buddyPlayer)				continue;
					
					if(chara.IsPartyRegenAll())
					{
						// リジェネ適用キャラの回復を行う
						chara.Heal(healData, false, false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// 回復パケット送信
	/// </summary>
	/// <param name="model"></param>
	public void SendHealPacket(Coop_Model_Heal model, bool toHost)
	{
		// The gate is this sender's own CanHeal state, checked before either send path.
		if(!CanHeal())
		{
			return;
		}
		
		// RegenHeal passes true from a mirror copy and false from the original or standalone copy.
		if(toHost)
		{
			Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Heal>(model);
		}
		else
		{
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Heal>(model);
		}
	}
	
	/// <summary>
	/// ヒール値の計算
	/// </summary>
	/// <param name="healValue">回復量</param>
	/// <param name="isDrawFont">フォント表示フラグ</param>
	protected override int EvaluateHeal (int healValue, bool isDrawFont, bool isForceHeal = false, 
		bool isOverFlowHeal = false, bool isTargetOfHpOverflow = false, AttackTable.HitData hit = null, StageObject healer = null, bool isStopRecoveryLimiter = false)
	{	
		// 回復不可能な状況
		if(!CanHeal())
		{
			// Returns 0 before AnyHeal is raised, so listeners get no notification while healing
			// is blocked.
			return 0;
		}

		// HPヒール回復量
		if(this.AnyHeal != null && healer != null)
		{
			// AnyHeal receives the requested healValue with the overflow flag false, before
			// base.EvaluateHeal runs, so it is not the value the base returns. It fires only when
			// both a subscriber and a healer exist.
			this.AnyHeal(this, healer, healValue, false);
		}
		
		return base.EvaluateHeal( healValue, isDrawFont, isForceHeal, isOverFlowHeal, isTargetOfHpOverflow, hit, healer, isStopRecoveryLimiter);
	}

	/// <summary>
	/// Reports an overflow heal through the same AnyHeal event with the overflow flag true, under
	/// the same subscriber-and-healer rule.
	/// </summary>
	protected void OnOverflowHeal(int healValue, StageObject healer)
	{
		// HPヒール回復量
		if (this.AnyHeal != null && healer != null)
		{
			this.AnyHeal(this, healer, healValue, true);
		}
	}

	// リジェネを持っているかどうか
	private bool IsPartyRegenAll()
	{
		// The status must exist, be a CharacterStatusPartyRegen and have IsAll set. A missing
		// status or a different type yields false.
		CharacterStatusPartyRegen charaStatus = GetStatus(Refer.Status.PartyRegen) as CharacterStatusPartyRegen;
		return charaStatus != null && charaStatus.IsAll;
	}

	/// <summary>
	/// スピリットHP回復
	/// </summary>
	/// <param name="spHealData">SPヒールデータ</param>
	/// <param name="healReserves"> 回復予約</param>	
	/// <param name="coopReserves"> 2pの時にこのフラグで回復予約制御</param>								
	public void SpHeal(SpHealData spHealData, bool healReserves = false, bool coopReserves = true, bool forceEvaluate = false)
	{	
		// Unlike RegenHeal, no regen status gates this broadcast. The original or standalone copy
		// always sends, then applies the SP heal to itself based on attacker and target type.
		if(CoopManager.IsSynchronize)
		{
			// 回復実行
			Coop_Model_SpHeal model = new Coop_Model_SpHeal(spHealData, healReserves);
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
		
			if(this.IsOriginal || this.IsStandalone)
			{
				// 自分、もしくはスタンドアロン
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SpHeal>(model);

				// 自分へのSPヒール回復判定
				if(spHealData.Attacker == this)
				{
					// When this character cast the heal, only Myself and Friend apply to itself.
					if(spHealData.TargetType == Refer.AttackTarget.Myself 
						|| spHealData.TargetType == Refer.AttackTarget.Friend)
					{
						EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont, spHealData.IsForceHeal, spHealData.HitData, spHealData.isStopRecoveryLimiter);
					}
				}
				else
				{
					// When another character cast it, Friend and both WithoutMyself variants
					// apply, but Myself does not. For example, an ally casting FriendWithoutMyself
					// heals this character, while this character casting it heals nothing here.
					if(spHealData.TargetType == Refer.AttackTarget.Friend 
						|| spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself
						|| spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
					{
						EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont, spHealData.IsForceHeal, spHealData.HitData, spHealData.isStopRecoveryLimiter);
					}
				}
			}
			else if(this.IsMirror)
			{				
				// ミラーキャラから本家へ
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_SpHeal>(model);
			}
			
			if(Singleton<CoopManager>.I.IsCoop2p)
			{
				// coopReserves lets a caller suppress the reserve fan-out. SpRegenHealReserves
				// passes false.
				if(coopReserves == true)
				{
					// 回復予約
					SpHealReserves(spHealData);
				}
			}
		}
		else
		{
			// An attacker that is not a Character becomes null before the IsHelper check.
			Character charaAttacker = spHealData.Attacker as Character;
			if(Singleton<CharacterManager>.I.IsHelper(charaAttacker))
			{
				// 自身のSP回復
				if(this == characterManager.myChara)
				{
					// SPヒール回復量
					if( 
							spHealData.TargetType == Refer.AttackTarget.Friend
						||	spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself
						|| 	spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
					{	
						// This loop does not exclude the local character itself. Helpers and
						// friends with an active auto support skill are the only skips.
						foreach(Character chara in Singleton<CharacterManager>.I.GetFriends())
						{
							// 対象が助っ人の場合はスキップ
							if(characterManager.CheckHelper(chara))	continue;
							
							// オートスキルは上書きしない
							if(chara.IsAutoSupportSkillActive) continue;

							// リジェネキャラクター
							chara.EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont, spHealData.IsForceHeal, spHealData.HitData, spHealData.isStopRecoveryLimiter);
						}
					}
				}
				else
				{
					// SPヒール回復量
					if(
						spHealData.TargetType == Refer.AttackTarget.Myself 
						|| spHealData.TargetType == Refer.AttackTarget.Friend)
					{
						// A non-local character applies a helper's heal to itself only for Myself
						// or Friend.
						EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont, spHealData.IsForceHeal, spHealData.HitData, spHealData.isStopRecoveryLimiter);
					}
				}
			}
			else
			{
				// 助っ人以外(通常スキル)
				if(this == characterManager.myChara)
				{
					// SPヒール回復量
					// 自身のSP回復
					if(
						spHealData.TargetType == Refer.AttackTarget.Myself 
						|| spHealData.TargetType == Refer.AttackTarget.Friend)
					{
						// For a normal skill, the local character heals itself for Myself or
						// Friend, then runs the friend loop for Friend and both WithoutMyself
						// variants, so Friend reaches both.
						EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont, spHealData.IsForceHeal, spHealData.HitData, spHealData.isStopRecoveryLimiter);
					}
				
					if(
						  	spHealData.TargetType == Refer.AttackTarget.Friend
						||	spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself
						||	spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
					{	
						// Each friend is filtered by CheckReserve against the local character, and
						// that filter applies only while IsValid reports true.
						foreach(Character chara in Singleton<CharacterManager>.I.GetFriends())
						{
							// すでにマネージャー削除されている場合は、スキップ
							if(Singleton<CharacterManager>.IsValid() && !Singleton<CharacterManager>.I.CheckReserve(characterManager.myChara, chara))	continue;
						
							// リジェネキャラクター
							chara.EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont, spHealData.IsForceHeal, spHealData.HitData, spHealData.isStopRecoveryLimiter);
						}
					}
				}
				else 
				{
					// forceEvaluate makes a non-local character take the heal even for a target
					// type outside the listed friendly ones, such as Enemy.
					if(
						spHealData.TargetType == Refer.AttackTarget.Myself 
						|| spHealData.TargetType == Refer.AttackTarget.Friend
						|| spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself
						|| spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself
						|| forceEvaluate)
					{	
						// リジェネキャラクター(マイキャラ分のリジェネ対応のため移動)
						EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont, spHealData.IsForceHeal, spHealData.HitData, spHealData.isStopRecoveryLimiter);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// スピリットHP回復予約。MRではなく、2pCoopプレイ時の2p側に対する回復予約。
	/// </summary>
	/// <param name="spHealData"></param>
	protected void SpHealReserves(SpHealData spHealData)
	{
		// 回復予約対象かどうか判定
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
		
		// Uses the same two-sided fan-out as HealReserves, but FriendAndReservesWithoutMyself also
		// qualifies. Buddy-side members get no font, while local-side members use IsDrawFont.
		if(this == buddyPlayer)
		{
			if
			(
				  spHealData.TargetType == Refer.AttackTarget.Friend
				||spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself
				||spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself
			)
			{	
				foreach(Character member in Singleton<InGameManager>.I.buddyMembers)
				{
					if(!IsEnableReserveHeal(member, buddyPlayer))	continue;

					member.EvaluateSpHeal(spHealData.HealValue, false, spHealData.IsForceHeal, spHealData.HitData, spHealData.isStopRecoveryLimiter);
				}
			}
		}
		
		// 1pの時
		if(this == characterManager.myChara)
		{
			if
			(
				  spHealData.TargetType == Refer.AttackTarget.Friend
				||spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself
				||spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself
			)
			{	
				foreach(Character member in Singleton<InGameManager>.I.partyMembers)
				{
					if(!IsEnableReserveHeal(member, buddyPlayer))	continue;

					member.EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont, spHealData.IsForceHeal, spHealData.HitData, spHealData.isStopRecoveryLimiter);
				}
			}
		}
	}
	
	/// <summary>
	/// スピリットHP回復＋予約
	/// </summary>
	/// <param name="healData"></param>
	/// <param name="healReserves"></param>
	public void SpRegenHeal(SpHealData healData, bool healReserves = false)
	{
		// Follows the same shape as RegenHeal for spirit HP, gated on IsPartySpRegenAll. The local
		// SP heal passes only the value, the font flag and a false force flag.
		if(CoopManager.IsSynchronize)
		{
			// 回復実行
			var model = new Coop_Model_SpHeal(healData, healReserves);
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			
			// The broadcast comes before the local heal, and neither happens unless the spirit
			// regen status is present.
			if(this.IsOriginal || this.IsStandalone)
			{
				// 自分、もしくはスタンドアロン
				if(IsPartySpRegenAll())
				{
					// 自身のSPヒール回復量
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SpHeal>(model);
					EvaluateSpHeal(healData.HealValue, healData.IsDrawFont, false);
				}
			}
			else if(this.IsMirror)
			{
				if(IsPartySpRegenAll())
				{
					// ミラーキャラから本家へ
					Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_SpHeal>(model);
				}
			}
			
			if(Singleton<CoopManager>.I.IsCoop2p)
			{
				// Reserve fan-out runs first. SpRegenHealReserves calls SpHeal on members with
				// coopReserves false.
				SpRegenHealReserves(healData);
				
				// 2pプレイの時
				if(Singleton<CoopManager>.I.IsSinglePlayer())
				{
					// Same buddy rule as in RegenHeal, checked against the buddy's spirit regen
					// status.
					Player coopPlayer2p = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
					if(coopPlayer2p.IsPartySpRegenAll())
					{
						coopPlayer2p.EvaluateSpHeal(healData.HealValue, healData.IsDrawFont, false);
					}
				}
			}
			// マイキャラ担当側の処理
			else if(Singleton<CoopManager>.I.IsCoop)
			{
				if(!Singleton<CoopManager>.I.IsSinglePlayer())
				{
					if(Singleton<CoopManager>.I.IsHostPlayer())
					{
						// Friends are healed through SpHeal rather than EvaluateSpHeal, so each
						// one runs SpHeal's synchronized path, including its own broadcast when
						// that friend is an original or standalone copy.
						foreach(Character chara in Singleton<CharacterManager>.I.GetFriends())
						{
							if(chara.IsDead())			continue;

							if(chara.controller as FriendAIController != null && chara.IsPartySpRegenAll())
							{
								chara.SpHeal(healData, false);
							}
						}
					}
				}
				else
				{
					// コンティニュー時の味方の回復
					foreach(Character chara in Singleton<CharacterManager>.I.GetFriends())
					{
						if(chara == Singleton<CharacterManager>.I.myChara)	continue;
						if(chara.IsDead())			continue;
						
						if(chara.IsPartySpRegenAll())
						{
							// リジェネ適用キャラの回復を行う
							chara.SpHeal(healData, false);
						}
					}
				}
			}
		}
		else
		{
			// Unsynchronized handling matches RegenHeal: self for Myself or Friend with the
			// status, other status holders for Friend or FriendWithoutMyself, and an unconditional
			// self heal for non-local characters.
			if(this == characterManager.myChara)
			{
				if
				(
					  healData.TargetType == Refer.AttackTarget.Myself 
					||healData.TargetType == Refer.AttackTarget.Friend
				)
				{
					if(IsPartySpRegenAll())
					{
						// 自身のSPヒール回復量
						EvaluateSpHeal(healData.HealValue, healData.IsDrawFont, false);
					}
				}
				
				if
				(
					  healData.TargetType == Refer.AttackTarget.Friend
					||healData.TargetType == Refer.AttackTarget.FriendWithoutMyself
				)
				{
					foreach(Character chara in Singleton<CharacterManager>.I.GetFriends())
					{
						if(chara == characterManager.myChara)	continue;

						if(chara.IsPartySpRegenAll())
						{
							// リジェネ適用キャラの回復を行う
							chara.EvaluateSpHeal(healData.HealValue, healData.IsDrawFont, false);
						}				
					}
				}
			}
			else 
			{
				// リジェネキャラクター(マイキャラ分異常ステータスリジェネ対応のため移動)
				EvaluateSpHeal(healData.HealValue, healData.IsDrawFont, false);
			}
		}
	}
	
	/// <summary>
	/// Only the local character acts. Each party member other than itself and the buddy that holds
	/// the spirit regen status gets a full SpHeal with healReserves and coopReserves false.
	/// </summary>
	protected void SpRegenHealReserves(SpHealData healData)
	{
		// 回復予約対象かどうか判定
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
			
		// 1pの時
		if(this == characterManager.myChara)
		{
			if
			(
				  healData.TargetType == Refer.AttackTarget.Friend
				||healData.TargetType == Refer.AttackTarget.FriendWithoutMyself
			)
			{
				// 1pの場合は、味方パーティメンバー全体にスピリットHPリジェネ適用キャラクターを回復する。
				// 回復予約対象の2pの場合は除く
				foreach(Character chara in Singleton<InGameManager>.I.partyMembers)
				{
					if(chara == characterManager.myChara)	continue;
					if(chara == buddyPlayer)				continue;
					
					if(chara.IsPartySpRegenAll())
					{
						// リジェネ適用キャラの回復を行う
						chara.SpHeal(healData, false, false);
					}
				}
			}
		}
	}
	
	// スピリットリジェネを持っているかどうか
	private bool IsPartySpRegenAll()
	{
		// Same rule as IsPartyRegenAll, using the PartySPRegen status and its IsAll flag.
		CharacterStatusSpPartyRegen charaStatus = GetStatus(Refer.Status.PartySPRegen) as CharacterStatusSpPartyRegen;
		return charaStatus != null && charaStatus.IsAll;
	}
	
	/// <summary>
	/// スピリットHPダメージ
	/// </summary>
	public void SpDamage(SpDamageData spDamageData)
	{
		// Forwards with damageReserves false.
		SpDamage(spDamageData, false);
	}
	
	/// <summary>
	/// スピリットHPダメージ + 2pのダメージを与える
	/// </summary>
	public void SpDamage(SpDamageData spDamageData, bool damageReserves)
	{
		if(CoopManager.IsSynchronize)
		{
			var model = new Coop_Model_SpDamage(spDamageData, damageReserves);
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
		
			// The original or standalone copy broadcasts, then applies the damage to itself with
			// no target-type check.
			if(this.IsOriginal || this.IsStandalone)
			{
				// 自分、もしくはスタンドアロン
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SpDamage>(model);
				
				EvaluateSpDamage(spDamageData);
			}
			else if(this.IsMirror)
			{			
				// ミラーキャラから本家へ
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_SpDamage>(model);
			}
			
			// Reserve damage runs in two-player coop whether this copy is original, standalone or
			// mirror.
			if(Singleton<CoopManager>.I.IsCoop2p)
			{
				// ダメージ予約
				SpDamageReserves(spDamageData);
			}
		}
		else
		{
			// Unsynchronized play goes through SpDamageStandAlone.
			SpDamageStandAlone(spDamageData);
		}
	}
	
	protected void SpDamageStandAlone(SpDamageData spDamageData)
	{
		// Enemy is also accepted for the self case, so Enemy-targeted SP damage from the local
		// character lands on itself. Any other character takes the damage itself unconditionally.
		if(this == characterManager.myChara)
		{
			if
			(
				  spDamageData.TargetType == Refer.AttackTarget.Myself 
				||spDamageData.TargetType == Refer.AttackTarget.Friend
				||spDamageData.TargetType == Refer.AttackTarget.Enemy
			)
			{
				EvaluateSpDamage(spDamageData);
			}
		
			if
			(
				  spDamageData.TargetType == Refer.AttackTarget.Friend
				||spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself
			)
			{
				// The friend loop skips the local character and helpers.
				foreach(Character chara in Singleton<CharacterManager>.I.GetFriends())
				{
					if(chara == characterManager.myChara)	continue;
					// 対象が助っ人の場合はスキップ
					if(characterManager.CheckHelper(chara))	continue;
				
					chara.EvaluateSpDamage(spDamageData);
				}
			}
		}
		else
		{
			// 助っ人の自爆ダメージ
			EvaluateSpDamage(spDamageData);
		}
	}
	
	protected void SpDamageReserves(SpDamageData spDamageData)
	{
		// 回復予約対象かどうか判定
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
		
		// Buddy-side members take damage through the value-and-position overload with the font
		// off. Local-side members get the full data object. Both loops skip the local character
		// and the buddy.
		if(this == buddyPlayer)
		{
			if
			(
				  spDamageData.TargetType == Refer.AttackTarget.Friend
				||spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself
			)
			{	
				foreach(Character chara in Singleton<InGameManager>.I.buddyMembers)
				{
					if(chara == characterManager.myChara)	continue;
					if(chara == buddyPlayer)				continue;
					
					chara.EvaluateSpDamage(spDamageData.DamageValue, false, spDamageData.AttackerPosition);
				}
			}
		}
		
		// 1pの時
		if(this == characterManager.myChara)
		{
			if
			(
				  spDamageData.TargetType == Refer.AttackTarget.Friend
				||spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself
			)
			{	
				// 自分と、予約対象2pを除いて、味方パーティメンバー全体にダメージ
				foreach(Character chara in Singleton<InGameManager>.I.partyMembers)
				{
					if(chara == characterManager.myChara)	continue;
					if(chara == buddyPlayer)				continue;
					
					chara.EvaluateSpDamage(spDamageData);
				}
			}
		}
	}
	
	public void SpDistribute(SpDamageData spDamageData, int slotNo)
	{
		// Forwards with damageReserves false.
		SpDistribute(spDamageData, false, slotNo);
	}
	
	/// <summary>
	/// スピリットHP配布 + 2pのダメージを与える
	/// </summary>
	public void SpDistribute(SpDamageData spDamageData, bool damageReserves, int slotNo)
	{
		// The attacker is the player at slotNo, not this character. An empty slot returns before
		// any packet is built or sent.
		Player attacker = Singleton<InGameManager>.I.players[slotNo];
		if(attacker == null)	return;
		
		if(CoopManager.IsSynchronize)
		{
			var model = new Coop_Model_SpDistribute(spDamageData, damageReserves, slotNo);
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
		
			if(this.IsOriginal || this.IsStandalone)
			{
				// 自分、もしくはスタンドアロン
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SpDistribute>(model);
				
				// The distribution is evaluated on the attacker player, while the packet is
				// addressed to this character.
				attacker.EvaluateSpDistribute(spDamageData.DamageValue, spDamageData.IsDrawFont);
			}
			else if(this.IsMirror)
			{			
				// ミラーキャラから本家へ
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_SpDistribute>(model);
			}
			
			if(Singleton<CoopManager>.I.IsCoop2p)
			{
				// ダメージ予約
				SpDistributeReserves(spDamageData);
			}
		}
		else
		{
			// In unsynchronized play, the local character applies the self part to the attacker
			// and the friend part to each friend except itself and helpers. Any other character
			// applies it to itself.
			if(this == characterManager.myChara)
			{
				if
				(
					  spDamageData.TargetType == Refer.AttackTarget.Myself 
					||spDamageData.TargetType == Refer.AttackTarget.Friend
					||spDamageData.TargetType == Refer.AttackTarget.Enemy
				)
				{
					attacker.EvaluateSpDistribute(spDamageData.DamageValue, spDamageData.IsDrawFont);
				}
			
				if
				(
					  spDamageData.TargetType == Refer.AttackTarget.Friend
					||spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself
				)
				{
					foreach(Character chara in Singleton<CharacterManager>.I.GetFriends())
					{
						if(chara == characterManager.myChara)	continue;
						// 対象が助っ人の場合はスキップ
						if(characterManager.CheckHelper(chara))	continue;
					
						chara.EvaluateSpDistribute(spDamageData.DamageValue, spDamageData.IsDrawFont);
					}
				}
			}
			else
			{
				EvaluateSpDistribute(spDamageData.DamageValue, spDamageData.IsDrawFont);
			}
		}
	}
	
	protected void SpDistributeReserves(SpDamageData spDamageData)
	{
		// 回復予約対象かどうか判定
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
		
		// Same two-sided structure as SpDamageReserves. Buddy-side members get the font off, and
		// both loops skip the local character and the buddy.
		if(this == buddyPlayer)
		{
			if
			(
				  spDamageData.TargetType == Refer.AttackTarget.Friend
				||spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself
			)
			{	
				foreach(Character chara in Singleton<InGameManager>.I.buddyMembers)
				{
					if(chara == characterManager.myChara)	continue;
					if(chara == buddyPlayer)				continue;
					
					chara.EvaluateSpDistribute(spDamageData.DamageValue, false);
				}
			}
		}
		
		// 1pの時
		if(this == characterManager.myChara)
		{
			if
			(
				  spDamageData.TargetType == Refer.AttackTarget.Friend
				||spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself
			)
			{	
				// 自分と、予約対象2pを除いて、味方パーティメンバー全体に配布
				foreach(Character chara in Singleton<InGameManager>.I.partyMembers)
				{
					if(chara == characterManager.myChara)	continue;
					if(chara == buddyPlayer)				continue;
					
					chara.EvaluateSpDistribute(spDamageData.DamageValue, spDamageData.IsDrawFont);
				}
			}
		}
	}

}
