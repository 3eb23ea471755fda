/*
 * Applies coop network packets to a character and keeps its combat-side state: hate toward other
 * stage objects, attack-up flash colours, just-dodge and pursuit timers, and stealth shaders.
 * HandleCoopEvent switches on the packet type and either changes the transform, target and hate
 * map directly or hands the decoded data to status, heal, damage, bullet and status-component
 * methods. Hate is written through AddHate, which goes to AddHateToHateMap and then
 * IsEnableAddHateMap, and UpdateHate decays it once per call. The pursuit setters start
 * SetupAttackUpFlash, whose tween calls OnUpdateAttackUpColor and so SetAddColor.
 * SetupStealthShader records each material's first shader in materialShaderMap, and
 * UpdateStealthShader later reuses that map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Character : StageObject {
	/// <summary>
	/// Handled packet types return true, PUMPKINBOM_CRUSH and BULLET_SHOOT_SYNC return their
	/// helper's result, and any other type goes to StageObject.HandleCoopEvent.
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch(model.packet_type) {
		case PACKET_TYPE.POSITION:
			// By default the received yaw goes straight onto the transform. Warp, standby-warp and
			// capsule states keep this default through the empty branch. The ballista state sets
			// only TargetRotate instead, so the body is turned by that state and not snapped.
			bool isApplyRotation = true;
			bool isApplyTargetRotation = false;

			if(this.StateContext != null) {
				IState state = this.StateContext.CurrentState;

				if( state is CharacterStateWarp || 
					state is CharacterStateStandbyWarp || 
					state is CharacterStateInCapsule) {
				} else if( state is CharacterStateMountableBallista ) {
					isApplyRotation = false;
					isApplyTargetRotation = true;
				}
			}

			// direction is a yaw in degrees about world up; for example 90 turns forward (0,0,1)
			// into (1,0,0).
			Coop_Model_Position position = (Coop_Model_Position)model;
			this.myTransform.position = position.position;
			if(isApplyRotation)
				this.myTransform.rotation = Quaternion.AngleAxis(position.direction, Vector3.up);
			if(isApplyTargetRotation)
				this.TargetRotate = Quaternion.AngleAxis(position.direction, Vector3.up);
			// Only the IsOriginal copy broadcasts the model again, so non-original receivers do
			// not echo it back.
			if(IsOriginal) 
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, model.GetType());
			break;
		case PACKET_TYPE.STATUS:
			Coop_Model_Status status = (Coop_Model_Status)model;
			StatusData statusData = status.ConvertToStatusData();

			// The dead check runs after conversion, so packets for a dead character are decoded
			// but have no effect.
			if(IsDead()) {
				break;
			}

			// hitEffect stays -1 unless AttackId is found in AttackTable and HitId indexes a
			// non-null hit entry; -1 then takes the default branch.
			int hitEffect = -1;
			AttackTable.HitData hitData = null;
			AttackTable.Data statusAttackData;
			if(AttackTable.Datas.TryGetValue(statusData.AttackId, out statusAttackData) && statusAttackData != null &&
				statusData.HitId >= 0 && statusData.HitId < statusAttackData.hitDatas.Count)
			{
				hitData = statusAttackData.hitDatas[statusData.HitId];
				if(hitData != null)
				hitEffect = hitData.effect;
			}

			switch( hitEffect ) {
			case 27: // Quest017_1 リカバリーの特殊処理
				// The IsOriginal side applies the full recovery. Other sides only evaluate it, and
				// in 2-player coop they also keep the recovery as a reserve.
				if(IsOriginal)
					StatusRecovery(statusData);
				else {
					EvaluateStatusRecovery(statusData);
					if(Singleton<CoopManager>.I.IsCoop2p)
						StatusRecoveryReserves(statusData);
				}
				break;

			case 169: // Quest90_12 「パル」「ヴィエラ」専用 スキル条件で参照するパワーアップ計算になるものの、戦闘中変化させない（スキルアップも含む）
				// Effect 169 goes through the power-up-invalidating variants, split the same way
				// between original and non-original.
				if(IsOriginal)
					StatusInvalidPowerUp(statusData);
				else
					EvaluateStatusInvalidPowerUp(statusData);
				break;

			default:
				// Every other effect, including the -1 fallback, takes the normal Status or
				// EvaluateStatusData path.
				if(IsOriginal)
					Status(statusData);
				else
					EvaluateStatusData(statusData);
				break;
			}
			break;
		case PACKET_TYPE.TARGET:
			Coop_Model_Target target = (Coop_Model_Target)model;
			// The target id is resolved through StageManager, and whatever it returns is passed on
			// unchanged.
			StageObject targetObject = Singleton<StageManager>.I.GetStageObject(target.TargetObjectId);
			SetTargetObjectImpl(targetObject);
			if(IsOriginal)
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, model.GetType());
			break;
		case PACKET_TYPE.HATE:
			Coop_Model_Hate hate = (Coop_Model_Hate)model;
			// The received map replaces the hates reference as a whole; it is not merged with
			// existing entries.
			hates = hate.HateMap;
			if(IsOriginal)
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, model.GetType());
			break;
		case PACKET_TYPE.HEAL:
			Coop_Model_Heal heal = (Coop_Model_Heal)model;
			HealData healData = heal.ConvertToHealData();

			if(IsDead()) {
				break;
			}

			if(IsOriginal) {
				Heal(healData);
			} else {
				// Non-original sides unpack every HealData field into EvaluateHeal. In 2-player
				// coop they also record a reserve, but only when the packet's HealReserves flag is
				// set.
				EvaluateHeal(healData.HealValue, healData.IsDrawFont, healData.IsForceHeal, healData.IsOverFlowHeal, healData.IsTargetOfHpOverflow, healData.HitData, healData.Healer, healData.isStopRecoveryLimiter);
				if(Singleton<CoopManager>.I.IsCoop2p && heal.HealReserves)
					HealReserves(healData);

				// Each active character from GetActiveUsingCharas(this) whose IsPartyRegenAll is
				// true also gets the same heal evaluated on itself.
				foreach (Character chara in Singleton<CharacterManager>.I.GetActiveUsingCharas(this)) {
					if(chara.IsPartyRegenAll()) {
						chara.EvaluateHeal(healData.HealValue, healData.IsDrawFont, healData.IsForceHeal, healData.IsOverFlowHeal, healData.IsTargetOfHpOverflow, healData.HitData, healData.Healer, healData.isStopRecoveryLimiter);
					}
				}
			}
			break;
		
		case PACKET_TYPE.LEVELUP_BULLET:
		case PACKET_TYPE.CHARACTER_STATUS_LEVELUP_ATTACK_RECT:
		{
			// Both packet types share this path: statusId is cast to Refer.Status, and the
			// matching status component, if present, handles the event itself.
			Coop_Model_CharacterStatusEvent param = model as Coop_Model_CharacterStatusEvent;
			if( param != null ) {
				var status2 = this.GetStatus( (Refer.Status)param.statusId );
				if( status2 != null ) {
					status2.OnCoopEvent( param );
				}
			}
			break;
		}
		case PACKET_TYPE.TERRAIN_EFFECT:
		{
			Coop_Model_TerrainEffect param = model as Coop_Model_TerrainEffect;
			CharacterStatusTerrainEffect terrainEffect = this.GetStatus( Refer.Status.TerrainEffect ) as CharacterStatusTerrainEffect;
			// The terrain effect is applied only when the packet priority is strictly higher than
			// the current one. With current priority 3, a packet with 3 is ignored and a packet
			// with 4 is applied.
			if( param != null && terrainEffect != null && param.PriorityId > Singleton<InGameManager>.I.terrainEffectData.PriorityId )
			{
				AttackTable.Data terrainAttackData;
				// OrderId must index the attack's hitDatas before it is used as a hit entry.
				if( AttackTable.Datas.TryGetValue( param.AtkId, out terrainAttackData ) && terrainAttackData != null &&
					param.OrderId >= 0 && param.OrderId < terrainAttackData.hitDatas.Count )
				{
					AttackTable.HitData terrainHitData = terrainAttackData.hitDatas[param.OrderId];
					terrainEffect.SetTerrainEffect( this, terrainHitData, param.PriorityId );
				}
			}
			break;
		}
		case PACKET_TYPE.HPRATE_DAMAGE:
		{
			Coop_Model_HpRateDamage param = model as Coop_Model_HpRateDamage;
			DamageData data = param.ConvertToDamageData( this );
			if( param != null )
			{
				// The host applies the HP-rate damage in full. Other players evaluate it, or, when
				// the data is not HP-rate damage, set up the hit effect and play a normal damage
				// action with hit data 0.
				if ( Singleton<CoopManager>.I.IsHostPlayer() ) {
					HpRateDamage(data);
				} else {
					if (data.IsHpRateDamage) {
						EvaluateHpRateDamage(data);
					} else {
						data.SetupHitEffect();
						DamageAction(data.Attacker, data.GetHitData(0), data);
					}
				}
			}
			break;
		}

		case PACKET_TYPE.SHADOW_CLONE_ROUND_CRUSH:
		{
			Coop_Model_ShadowCloneRoundCrush param = model as Coop_Model_ShadowCloneRoundCrush;
			// The shadow-clone cases look for the status component on this GameObject and do
			// nothing when it is absent.
			CharacterStatusShadowCloneRound status_shadowCloneRound = GetComponent<CharacterStatusShadowCloneRound>();
			if( status_shadowCloneRound != null )
				status_shadowCloneRound.DestroyMine( param.bodyId, param.isBurst, param.isChase, true );
			break;
		}

		case PACKET_TYPE.SHADOW_CLONE_CRUSH:
		{
			Coop_Model_ShadowCloneCrush param = model as Coop_Model_ShadowCloneCrush;
			CharacterStatusShadowClone status_shadowClone = GetComponent<CharacterStatusShadowClone>();
			if( status_shadowClone != null )
				status_shadowClone.DestroyShadowClone( param.bodyId );
			break;
		}

		case PACKET_TYPE.SHADOW_CLONE_FUNNEL_CRUSH:
		{
			Coop_Model_ShadowCloneFunnelCrush param = model as Coop_Model_ShadowCloneFunnelCrush;
			CharacterStatusShadowCloneFunnel status_shadow_clone_funnel = GetComponent<CharacterStatusShadowCloneFunnel>();
			if( status_shadow_clone_funnel != null ) {
				status_shadow_clone_funnel.DestroyShadowClone( param.bodyId );
			} else {
				// When no funnel component exists, the down-clear variant is tried. The assignment
				// shows that it can be used as a CharacterStatusShadowCloneFunnel.
				status_shadow_clone_funnel = GetComponent<CharacterStatusShadowCloneFunnelDownClear>();
				if( status_shadow_clone_funnel != null ) {
					status_shadow_clone_funnel.DestroyShadowClone( param.bodyId );
				}
			}
			break;
		}

		case PACKET_TYPE.SHADOW_CLONE_STAND_CRUSH:
		{
			Coop_Model_ShadowCloneStandCrush param = model as Coop_Model_ShadowCloneStandCrush;
			CharacterStatusShadowCloneStand status_shadowCloneStand = GetComponent<CharacterStatusShadowCloneStand>();
			// The stand clone stores the packet with ReservePacket instead of handling it at once.
			if( status_shadowCloneStand != null )
				status_shadowCloneStand.ReservePacket( param );
			break;
		}

		case PACKET_TYPE.PUMPKINBOM_CRUSH:
			return this.HandleCoopEvent_PUMPKINBOM_CRUSH( model );

		case PACKET_TYPE.STATUS_END:
		{
			var param = model as Coop_Model_StatusEnd;
			var status2 = this.GetStatus( param.Status );
			if( status2 != null )
				status2.End( param );
			break;
		}

		case PACKET_TYPE.WEAPON_SUB_TYPE:
		{
			var param = model as Coop_Model_WeaponSubType;
			if( param != null ) {
				// playEffect chooses between the effect and plain sub-weapon change. Both calls
				// pass false as the second argument.
				if( param.playEffect )
					this.ChaingeSubWeaponTypePlayEffect( param.wst, false, param.level );
				else
					this.ChaingeSubWeaponType( param.wst, false, param.level );
			}
			break;
		}
		case PACKET_TYPE.BULLET_SHOOT_SYNC:
			return this.HandleCoopEvent_BULLET_SHOOT_SYNC( model );

		case PACKET_TYPE.ACTION_SKILL_MOVE:
			Coop_Model_ActionSkillMove param_skillMove = (Coop_Model_ActionSkillMove)model;
			// The conversion call applies the move to this character itself; it returns nothing
			// that is used.
			param_skillMove.ConvertToActionSkillMoveData( this );
			break;
			
		case PACKET_TYPE.DEFENCE_CHANGE_BARRIER_DAMAGE:
		{
			var param = model as Coop_Model_DefenceChangeBarrierDamage;
			if( param != null )
			{
				var barrier = this.GetDefenceChangeDamageBarrier();
				if( barrier != null )
					barrier.AddDamage( param.DAMAGE, false, param.IsWeak );
			}
			break;
		}

		case PACKET_TYPE.SPECIAL_ACTION_BUFF:
		{
			var param = model as Coop_Model_CharacterStatusEvent;
			if( param != null ) {
				var status2 = this.GetStatus( (Refer.Status)param.statusId );
				if( status2 != null ) {
					status2.OnCoopEvent( param );
				}
			}
			break;
		}

		case PACKET_TYPE.COUNTDOWN_DEATH:
		{
			var param = model as Coop_Model_CountDownDeath;
			if( param != null ) {
				var canDeath = param.CanDeath;
				// CanDeath from the packet is passed to ForceDeath as it is.
				this.ForceDeath(canDeath);
			}
			break;
		}

		case PACKET_TYPE.POP_ENEMY:
		{
			// Only the host spawns. The spawn transform comes from the stage object named by
			// transId, and nothing spawns if that object is not found.
			if( Singleton<CoopManager>.I.IsHostPlayer() ) {
				var param = model as Coop_Model_PopEnemy;
				if( param != null ) {
					var trans = Singleton<StageManager>.I.GetStageObject(param.transId);
					if( trans != null ) {
						this.PopEnemyFromAttack(param.key, trans.myTransform); 
					}
				}
			}
			break;
		}

		case PACKET_TYPE.PLAYER_MOVE_OUTSIDE_SYNC:
		{
			// The sync is applied only while the current state id is Player.StateID.MoveOutside.
			// Speed, position and yaw are copied, and TargetRotate is matched so the state does
			// not turn the body away again.
			if( Util.IsValid( this.StateContext ) && this.StateContext.CurrentState.GetID() == (int)Player.StateID.MoveOutside ) {
				var param = model as Coop_Model_PlayerMoveOutsideSync;
				if( param != null ) {
					this.MoveSpeed = param.velocity;
					this.myTransform.position = param.position;
					this.myTransform.rotation = Quaternion.AngleAxis(param.direction, Vector3.up);
					// MoveDirection is read after the rotation is set, so it follows the new
					// heading.
					this.MoveDirection = this.myTransform.forward;
					this.TargetRotate = Quaternion.AngleAxis(param.direction, Vector3.up);
				}
			}
			break;
		}

		case PACKET_TYPE.SKIPACTION:
		{
			var param = model as Coop_Model_SkipAction;
			// Only type 0 is handled: it finishes an active revenge attack. Other types fall
			// through with no effect.
			switch(param.type) {
			case 0:
				if( this.IsActiveRevengeAttack() ) {
					m_revengeAttack.PlayFinishAttack();
				}
				break;
			}
			break;
		}

		default:
			return base.HandleCoopEvent(model);
		}

		return true;
	}

	/// <summary>
	/// Scans bullets for a PumpkinBomb whose weaponData.burretId matches bulletId and whose Id
	/// matches bodyId. The first match bursts, no match is ignored, and true is always returned.
	/// </summary>
	private bool HandleCoopEvent_PUMPKINBOM_CRUSH( Coop_Model_Base model )
	{
		var param = model as Coop_Model_PumpkinBomCrush;
		PumpkinBomb bomb = null;
		for( int i = 0 ; i < this.bullets.Count ; ++i ) {
			var b = this.bullets[i];
			var b2 = b.GetComponent<PumpkinBomb>();
			if( b2 == null || b2.weaponData.burretId != param.bulletId )
				continue;
			if( b2.Id == param.bodyId ) {
				bomb = b2;
				break;
			}
		}
		if( bomb != null )
			bomb.Burst();
		return true;
	}

	/// <summary>
	/// Runs only for a Player. It first removes one bomb by id if asked, then recreates the synced
	/// shot locally.
	/// </summary>
	private bool HandleCoopEvent_BULLET_SHOOT_SYNC( Coop_Model_Base model )
	{
		var param = model as Coop_Model_BulletShootSync;

		var player = this as Player;
		if( player == null ) {
			return true;
		}

		// 削除
		if( param.DeleteId > -1 ) {
			for( int i = 0 ; i < this.bullets.Count ; ++i ) {
				var go = bullets[i];
				var mod = go.GetComponent<PumpkinBomb>();
				if( mod != null && mod.Id == param.DeleteId ) {
					bullets.RemoveAt( i );
					UnityEngine.Object.Destroy( mod.gameObject );
					break;
				}
			}
		}

		ActionSkillTable.Data actionSkillData;
		if ( ActionSkillTable.Datas.TryGetValue(param.skillId, out actionSkillData)) {
			// Only the skill's first attack id is used, and hitId must index that attack's
			// hitDatas.
			int id = actionSkillData.attackIds[0];
			AttackTable.Data attackData;
			if( AttackTable.Datas.TryGetValue( id, out attackData ) && attackData != null) {
				if( param.hitId >= 0 && attackData.hitDatas.Count > param.hitId ) {
					// The shot is made through the StageObject signature, then tagged with the
					// skill id. A PumpkinBomb result also checks its bullet count against BodyId.
					var bullet = ((StageObject)player).Shoot( attackData.hitDatas[param.hitId], param.bulletType, 0, param.position, 0, param.attackValue, player.Hit, null );
					bullet.SkillId = param.skillId;
					var bomb = bullet as PumpkinBomb;
					if( bomb != null ) {
						bomb.CheckBulletCount( param.BodyId );
					}
				}
			}
		}
		return true;
	}

	public bool IsPlaying() {
		return Motion.IsPlaying(animation, currentAnimationName);
	}

	/// <summary>
	/// A missing current state counts as unable to die. Predation and the Resurrection state are
	/// checked before the base rule.
	/// </summary>
	protected override bool CurrentStateCanDie() {
		IState state = this.StateContext.CurrentState;
		if (state == null) return false;

		// 捕食中・蘇生中は死亡させない.

		StateID stateId = (StateID)state.GetID();
		return !this.IsPredation() && stateId != StateID.Resurrection && base.CurrentStateCanDie();
	}

	/// <summary> プレイヤーが復活した時に通知を行う. </summary>
	public void NotifyPlayerRevive( StageObject player, StageObject reviver )
	{
		// AnyRevive is raised only when it has subscribers.
		if( AnyRevive != null ) { AnyRevive(player, reviver); }
	}

	public bool IsResurrection()
	{
		// A missing context or current state gives false instead of a type test on nothing.
		if ( this.StateContext == null ) return false;
		if ( this.StateContext.CurrentState == null ) return false;
		return this.StateContext.CurrentState is CharacterStateResurrection;
	}

	/// <summary>
	/// Does nothing outside play mode. Renderer.material gives each renderer its own material
	/// instance, so the tint does not reach shared materials.
	/// </summary>
	public virtual void SetMulColor(Color color) {
		if (!Application.isPlaying) return;

		for (int i = 0; i < toonRenderers.Count; ++i) {
			Renderer r = toonRenderers[i];
			if (r != null) r.material.SetColor("_Color", color);
		}
		return;
	}

	/// <summary>
	/// Same rules as SetMulColor, but for the _AddColor property that the attack-up flash drives.
	/// </summary>
	public virtual void SetAddColor(Color color)
	{
		if (!Application.isPlaying) return;
		
		foreach(Renderer r in toonRenderers)
		{
			r.material.SetColor("_AddColor", color);
		}
		return;
	}

	/// <summary>
	/// True only when the skill id is a key in ActionSkillTable and its entry is not null.
	/// </summary>
	protected bool IsValidSkill(int skillId) {
		if (!ActionSkillTable.Datas.ContainsKey(skillId)) {
			return false;
		}

		ActionSkillTable.Data data = ActionSkillTable.Datas[skillId];
		if (data == null) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Decays each entry's Volatilization by the 3D delta time and clamps it at 0; Accumulation is
	/// left unchanged. For example, 0.5 with delta 0.2 becomes 0.3, then 0.1, then 0.
	/// </summary>
	public void UpdateHate() {
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;

		deleteList.Clear();

		// The index moves only when nothing was removed, so RemoveAt never skips the next entry.
		for (int i = 0; i < HateMap.Count;) {
			var key = HateMap[i];
			// Entries whose object is null or dead are removed here.
			if (key.Key == null || key.Key.IsDead()) {
				HateMap.RemoveAt(i);
				continue;
			}
			
			var character = key.Key;
			// Objects inactive in the hierarchy keep their entry, but their hate does not decay.
			if ( !character.gameObject.activeInHierarchy ) {
				i++;
				continue;
			}

			if (key.Value.Volatilization > 0f) {
				key.Value.Volatilization -= deltaTime;
				if (0f > key.Value.Volatilization) {
					key.Value.Volatilization = 0f;
				}
			}
			i++;
		}
	}

	public virtual bool IsAddHateOnDamage() {
		return true;
	}

	public void AddHate(StageObject chara, float volatilization, float accumulation) {

		Player chara_player = chara as Player;
		// A party-slot player that this character treats as an enemy spreads hate to the whole
		// team. Any other source gets hate only for itself.
		if( chara_player != null && this.IsPartyChara( chara_player.PlayerSlotNo ) && this.IsMatchedRerationShip( chara_player, Relationship.Type.Enemy ) ) {
			if( Singleton<CoopManager>.I.IsCoop2p ) {
				// 対象がこちらのキャラクターの場合はパーティ全体に付与する.
				List<Player> members;
				// In 2-player coop the list is the party when the slot is this client's own, and
				// the buddy list otherwise.
				if( Singleton<CoopManager>.I.IsMyChara( chara_player.PlayerSlotNo ) )
					members = Singleton<InGameManager>.I.partyMembers;
				else
					members = Singleton<InGameManager>.I.buddyMembers;

				foreach( var player in members ) {
					if (player != null && player.IsAlive() && this.IsMatchedRerationShip(player, Relationship.Type.Enemy)) {
						AddHateToHateMap( player, volatilization, accumulation );
					}
				}
			} else {
				// Outside 2-player coop, the first four entries of InGameManager.players are used.
				for( int i = 0 ; i < 4 ; ++i ) {
					// Each member must be non-null, alive and also an enemy to this character, so
					// the source's allies who are not enemies get nothing.
					var player = Singleton<InGameManager>.I.players[i];
					if (player != null && player.IsAlive() && this.IsMatchedRerationShip(player, Relationship.Type.Enemy)) {
						AddHateToHateMap( player, volatilization, accumulation );
					}
				}
			}
		} else {
			AddHateToHateMap (chara, volatilization, accumulation);
		}
	}

	/// <summary>
	/// Adds values to an existing entry, or starts a fresh Hate for a new object. For example, an
	/// entry at 2 and 5 given 1 and 3 becomes 3 and 8.
	/// </summary>
	protected void AddHateToHateMap (StageObject chara, float volatilization, float accumulation) {
		// 自分自身には付与しない.
		if ( chara == this ) return;

		if ( !this.IsEnableAddHateMap( chara ) ) {
			return;
		}

		// Entries are found by key, so as long as only this method adds entries, each object has
		// at most one entry.
		HateWrapper found = HateMap.Find(h => h.Key == chara);
		if (found == null) {
			Hate hate = new Hate();
			hate.Volatilization += volatilization;
			hate.Accumulation += accumulation;
			HateMap.Add(new HateWrapper(chara, hate));
		} else {
			found.Value.Volatilization += volatilization;
			found.Value.Accumulation += accumulation;
		}
	}

	/// <summary>
	/// Objects that are not Characters always accept hate; Characters are refused while in the
	/// three states checked below.
	/// </summary>
	protected virtual bool IsEnableAddHateMap ( StageObject chara ) {
		var character = chara as Character;
		if( character != null ) {
			if( character.GetStatus( Refer.Status.Stealth ) != null ) {
				return false;	// ステルス中
			}
			if ( character.IsPredactionUnableAct() ) { // ゴースト状態
				return false;
			}
			if( character.IsAutoSupportSkillActive ) {
				return false;	// 臨時支援中
			}
		}
		return true;
	}

	/// <summary> プレイヤーリストに参加しているキャラクター? </summary>
	public bool IsPartyChara( int playerSlotNo )
	{
		// In 2-player coop any slot of 0 or more counts; otherwise only slots 0 to 3 count. Slot 5
		// gives true in 2-player coop and false otherwise.
		if( Singleton<CoopManager>.I.IsCoop2p && 0 <= playerSlotNo ) {
			return true;
		}
		return 0 <= playerSlotNo && playerSlotNo < 4;
	}

	public override HealData CreateHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, int skillId, StageObject target, bool isAddActionSkillUpRate = true, bool isOverFlowHeal = false, bool isTargetOfHpOverflow = false)
	{
		// upRate is added to this character's own heal-up rate, and the flat heal-up value is
		// passed separately.
		float fixedUpRate = GetHealUpRate() + upRate;
		int healValue = GetHealUpValue();

		HealData healData = new HealData(AttackValue, hit, this, 0, isDrawFont, fixedUpRate, healValue,
										false, isOverFlowHeal, isTargetOfHpOverflow, target);		

		return healData;
	}

	public override SpHealData CreateSpHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, StageObject attacker, int skillId, bool isAddActionSkillUpRate = true)
	{			
		// The SP heal, SP damage and burst-gauge builders below all start from this character's
		// AttackValue and pass the remaining arguments through.
		SpHealData healData = new SpHealData(AttackValue, hit, upRate, isDrawFont, attacker, false);		
		return healData;
	}
	public override SpDamageData CreateSpDamageData(AttackTable.HitData hit, float upRate, bool isDrawFont, Vector3 attackerPosition)
	{			
		SpDamageData damageData = new SpDamageData(AttackValue, hit, upRate, isDrawFont, attackerPosition);		
		return damageData;
	}

	public override BurstGaugeHealData CreateBurstGaugeHealData(AttackTable.HitData hit, float upRate, StageObject attacker, int skillId, bool isAddActionSkillUpRate = true)
	{			
		BurstGaugeHealData healData = new BurstGaugeHealData(AttackValue, hit, upRate, attacker);		
		return healData;
	}

	public virtual void SetHitMode(bool bHit) { }
	public virtual bool IsHitMode() { return true; }

	/// <summary>
	/// True exactly when stageEnemyData is set.
	/// </summary>
	public virtual bool IsEnemy() { if(stageEnemyData!=null) return true; return false; }

	/// <summary> 呼び出されていない親から生成されるボス扱いのキャラクターを入れるために使用する. </summary>
	public bool IsEnemyWithoutSummon() { return this.IsEnemy() && !this.IsUsing; }

	public virtual bool IsDisplayMinimap() { return true; }

	public void SetJustTouchTime(bool isEnable)
	{
		// The collider is used only when a Counter special-attack skill exists (id 0 or more);
		// otherwise it is hidden.
		int skillId = GetSpecialAttackSkillIdFromType(Refer.SpecialActionType.Counter);
		if (isEnable && skillId >= 0) {	//ジャスト連携対応
			// The collider is loaded and set up once, parented under InGameManager. Later calls
			// only show it and move it.
			if (m_JustDodgeCollider == null) {
				UnityEngine.Object prefab = Resources.Load("Character/Prefabs/JustDodgeCollider");
				GameObject obj = Instantiate(prefab) as GameObject;
				m_JustDodgeCollider = obj.GetComponent<JustDodgeCollider>();
				m_JustDodgeCollider.onTriggerEnter = OnEnterJustDodge;
				m_JustDodgeCollider.transform.parent = Singleton<InGameManager>.I.transform;
				m_JustDodgeCollider.transform.localScale = Vector3.one;
				// The size-up rate widens only X and Z; a rate of 0.5 turns scale (1,1,1) into
				// (1.5,1,1.5).
				if (JustDodgeColliderSizeUpRate > 0f) {
					Vector3 justScale = m_JustDodgeCollider.transform.localScale;
					justScale.x += justScale.x * JustDodgeColliderSizeUpRate;
					justScale.z += justScale.z * JustDodgeColliderSizeUpRate;
					m_JustDodgeCollider.transform.localScale = justScale;
				}
			}

			if (m_JustDodgeCollider != null) {
				m_JustDodgeCollider.gameObject.SetActive(true);
//	ドッジ判定はモーション中立ち止まって行うので現在位置固定で良し
				m_JustDodgeCollider.transform.position = transform.position;
			}
		} else {
			if (m_JustDodgeCollider != null) {
				m_JustDodgeCollider.gameObject.SetActive(false);
			}
		}
	}
	public void SetJustTouchAttack(bool isEnable)
	{
		// The bool form always asks for the effect and sound along with the timer.
		object[] args = new object[] {isEnable, true};
		SetJustTouchAttack(args);
	}
	public void SetJustTouchAttack(object[] args)
	{
		// Both slots are unboxed as bool, so the array must hold two bools. A false enable returns
		// at once without clearing a running timer.
		bool isEnable = (bool)args[0];
		bool isEffectEnable = (bool)args[1];
		if (!isEnable) return;

		// The pursuit timer is reset to its full limit, not extended.
		JustTouchPursuitTime = justTouchPursuitLimit;

		if(isEffectEnable) {
			SetupAttackUpFlash(JustTouchPursuitTime);

			Singleton<SoundManager>.I.PlaySplitSE(SoundManager.DirectActionSe.se_as_00030193_1);
			EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.Pursuit, this.myTransform);
			if (effect != null) {
				effect.Parent = this.myTransform;
			}
			Singleton<InGameManager>.I.InGameUI.RequestJustTouchAttackMark(this.statusTransform);
		}
	}
	public void SetMovePursuitAttack(int stage)
	{
		// Stage 6 and above are ignored. Otherwise that stage's timer is refilled from
		// movePursuitLimit, and the flash lasts as long as the timer.
		if(stage >= 6) return;

		MovePursuitTime[stage] = movePursuitLimit[stage];

		SetupAttackUpFlash(MovePursuitTime[stage]);

		Singleton<SoundManager>.I.PlaySplitSE(SoundManager.DirectActionSe.se_as_00030193_1);
		EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.DoubleSwordPursuit, this.myTransform);
		if (effect != null) {
			effect.Parent = this.myTransform;
		}
		Singleton<InGameManager>.I.InGameUI.RequestJustTouchAttackMark(this.statusTransform);
	}

	public void SetCounterPursuitAttack(int stage) {	//ジャスト連携対応
		// Stage 2 and above are ignored. Otherwise this works like the move pursuit but reads
		// counterPursuitLimit.
		if(stage >= 2) return;

		CounterPursuitTime[stage] = counterPursuitLimit[stage];

		SetupAttackUpFlash(CounterPursuitTime[stage]);

		Singleton<SoundManager>.I.PlaySplitSE(SoundManager.DirectActionSe.se_as_00030193_1);

		EffectController effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.DoubleSwordPursuit, this.myTransform);
		if (effect != null) {
			effect.Parent = this.myTransform;
		}
		Singleton<InGameManager>.I.InGameUI.RequestJustTouchAttackMark(this.statusTransform);
	}
	
	public void SetupAttackUpFlash(float time) {
		// The hit flash tween is stopped first so it does not overwrite _AddColor. The value then
		// eases from 1 to 0 over the timer, calling OnUpdateAttackUpColor on each update.
		iTween.StopByName(gameObject, "HitFlash");
		SetAddColor(attackUpFlashColor);
		iTween.ValueTo(gameObject, iTween.Hash("name", "AttackUpFlash", "from", 1f, "to", 0f, "time", time, "easetype", iTween.EaseType.easeInQuad, "onupdate", "OnUpdateAttackUpColor"));
	}

	private void OnUpdateAttackUpColor(float value) {
		// Value 1 gives attackFlashColor and 0 gives black, so the tint fades out with the tween;
		// 0.5 gives the midpoint.
		SetAddColor(Color.Lerp(Color.black, attackFlashColor, value));
	}

	public virtual bool IsShowNameBossAppear() { return true; }
	public virtual bool IsShowBossAppearLogo() { return true; }

	public override bool IsStealth() {
		// An active Stealth status is enough; otherwise the base rule decides.
		if (null != GetStatus(Refer.Status.Stealth)) {
			return true;
		}
		return base.IsStealth();
	}

	/// <summary>
	/// Effects and placement objects are detached so the renderer searches miss them, then
	/// reattached at the end to their saved parents. All mesh and skinned materials except shadow
	/// materials get the stealth shader.
	/// </summary>
	public override void SetupStealthShader() {
		SetStealthColor();

		EffectController[] effects = GetComponentsInChildren<EffectController>(true);
		//親子関係を外しておけば次のステルス時のシェーダw参照の際に除外されずに済む
		//StealthUpdaterのエフェクトはステルス開始からのみしか適用対象にしない方針
		Transform[] effect_parentTransform = new Transform[effects.Length];
		for( int j=0; j<effects.Length; j++ ) {
			effect_parentTransform[j] = effects[j].myTransform.parent;
			effects[j].myTransform.parent = null;
		}

		PlacementObject[] placementObjects = GetComponentsInChildren<PlacementObject>(true);
		//親子関係を外しておけば次のステルス時のシェーダw参照の際に除外されずに済む
		//StealthUpdaterのエフェクトはステルス開始からのみしか適用対象にしない方針
		Transform[] placement_parentTransform = new Transform[placementObjects.Length];
		for( int k=0; k<placement_parentTransform.Length; k++ ) {
			placement_parentTransform[k] = placementObjects[k].myTransform.parent;
			placementObjects[k].myTransform.parent = null;
		}

		MeshRenderer[] renders = GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer render in renders) {
			if(Singleton<GraphicsManager>.I.IsShadowMaterial(render.material)) {
				continue;
			}
			foreach (Material mate in render.materials) {
				// Only the first shader seen is recorded. A later call would otherwise store the
				// stealth shader as the original.
				if(!materialShaderMap.ContainsKey(mate)) {
					materialShaderMap[mate] = mate.shader;
				}
				SetStealthShader(mate);
			}
			// The flag is set as soon as any non-shadow MeshRenderer is processed; skinned meshes
			// alone do not set it.
			IsActiveStealthShader = true;	//ステルスシェーダが適応された
		}
		SkinnedMeshRenderer[] skins = GetComponentsInChildren<SkinnedMeshRenderer>(true);
		foreach (SkinnedMeshRenderer skin in skins) {
			if(Singleton<GraphicsManager>.I.IsShadowMaterial(skin.material)) {
				continue;
			}
			// Skinned meshes whose object name contains ignore_stealth keep their shader and are
			// not recorded.
			if(skin.gameObject.name.IndexOf("ignore_stealth") != -1) continue;

			if(!materialShaderMap.ContainsKey(skin.material)) {
				materialShaderMap[skin.material] = skin.material.shader;
			}
			SetStealthShader(skin.material);
		}
		for (int k=0; k<placement_parentTransform.Length; k++) {
			placementObjects[k].myTransform.parent = placement_parentTransform[k];
		}
		for( int j=0; j<effects.Length; j++ ) {
			effects[j].myTransform.parent = effect_parentTransform[j];
		}
	}

	/// <summary>
	/// The ghost shader takes priority. Next, materials with noOutLine in their name get the
	/// outline-less stealth shader, and all others get the standard stealth shader with a faded
	/// outline.
	/// </summary>
	void SetStealthShader(Material material) {
		if(IsGhost) {
			material.shader = Singleton<CharacterManager>.I.ghostShader;
			material.SetColor("_Color", StealthMainColor);
			material.SetColor("_MulColor", GhostMulColor);
		} else if(material.name.Contains("noOutLine")) {
			// The outline-less shader is looked up by name on every call.
			Shader new_shader = Shader.Find("Custom/Character/StealthWithoutOutLine");
			material.shader = new_shader;
			material.SetColor("_Color", StealthMainColor);
		} else {
			material.shader = Singleton<CharacterManager>.I.stealthShader;
			material.SetColor("_Color", StealthMainColor);
			// The outline keeps its RGB, and only its alpha becomes StealthOutlineAlpha.
			Color color = material.GetColor("_OutlineColor");
			color.a = StealthOutlineAlpha;
			material.SetColor("_OutlineColor", color);
		}
	}
	/// <summary>
	/// Refreshes the colour, then reapplies the shader to every material recorded by
	/// SetupStealthShader; nothing is changed if none were recorded.
	/// </summary>
	protected void UpdateStealthShader() {
		SetStealthColor();
		foreach (Material material in materialShaderMap.Keys) {
			SetStealthShader(material);
		}
	}

	private void SetStealthColor() {
		Color temp = StatusColor;
		// StatusColor keeps its RGB, and its alpha is replaced by StealthMainColorAlpha.
		temp.a = StealthMainColorAlpha;
		StealthMainColor = temp;
	}
}
