/*
 * Handles a player character's death: it clears combat state, decides whether the body stays,
 * hides or hands control to another party member, and covers co-op, relay, rebirth and
 * all-playable modes. OnCompleteDead collects reasons to stop early in isInactive, and only falls
 * through to IsEnableChangePlayer and ChangePlayer when none apply. ChangePlayer and OnBuddyDead
 * use InGameManager and CoopManager singletons to spawn the replacement and re-point the other
 * members' leader. The rest are per-player overrides: movement speeds, colour tinting, style and
 * rolling ids, charge mode with its network sync, and skill callbacks that take loosely typed
 * object[] arguments and spawn or retune bullets.
 */
using System.Collections.Generic;
using UnityEngine;

///<summary>
///プレイヤー情報クラス
///</summary>
public partial class Player : Character
{
#region METHODS
	///<summary>
	/// 代役なしの死亡時処理
	///</summary>
	public override void OnCompleteDead()
	{
		// Combat counters, buffs, the HP bar, carried items and gauges are reset before any early
		// return below, so every death path starts from a cleared state.
		this.killCount = 0;
		this.invalidChangeRecastTimer = 0f;
		ClearPassiveSkillBuff();

		if(this.hpBar != null) {
			this.hpBar.DispOff();
		}

		if(this.isCarrying()) {
			this.RemoveCarrying();
		} else if(this.IsCarryingStyleChange()) {
			this.RemoveCarryingStyleChange();
		}

		if(this.gaugeAttackAction != null) {
			this.gaugeAttackAction.Reset();
		}

		if(burstSkillGaugeController != null) {
			burstSkillGaugeController.ResetGauge();
		}

		RemoveShieldDisable();

		bool isInactive = false;

		// 手動操作でない場合
		if (this.controller == null) {
			// A character without a controller can never be handed over, so the switch-player path
			// at the end is skipped.
			isInactive = true;
		}

		// 砲台化の解除
		ClearPuppet();
		// Restored after ClearPuppet so the character can be targeted again after a revival.
		IsTargetable = true;

		// AI-driven characters stop here; only those with stageEnemyData also run the base death
		// handling.
		if (this.controller != null && this.controller.IsUser() == false) {
			if (this.stageEnemyData != null) {
				// DropItem
				base.OnCompleteDead();
			}
			isInactive = true;
		}

		// CO-OP時にyou loseは判定しない
		bool isCoopMember = Singleton<CoopManager>.IsValid() &&
							Singleton<CoopManager>.I.IsCoop4;
		// In four-player co-op the CoopManager owns the defeat decision, so the local game-over
		// path is not run.
		if (isCoopMember) {
			Singleton<CoopManager>.I.OnCoopCharacterDeath(this);
			isInactive = true;
		}

		// 死亡したキャラが現在操作中のキャラでない場合
		if (Singleton<CharacterManager>.I.myChara != this) {
			isInactive = true;
		}

		// In two-player co-op, the owner of this slot either keeps the dead character for a
		// respawn or switches to a party member; anyone else's allied character is handled as a
		// buddy.
		if (Singleton<CoopManager>.I.IsCoop2p) {
			// 自分のキャラ
			if (Singleton<CoopManager>.I.IsMyChara(this.PlayerSlotNo)) {
				// 前回ロビーでリスポーンが有効の場合は、次のクリア・失敗チェック時まで操作キャラを入れ替えない
				bool resporn = false;
				if (Singleton<InGameManager>.IsValid()) {
					if (Singleton<InGameManager>.I.IsReborn && IsEnemy() == false) {
						if (Singleton<GlobalDataManager>.IsValid()) {
							if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest != null) {
								// A rebirth-enabled quest whose respawnType is not FINISH keeps
								// this character until the next clear or fail check.
								if (Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.respawnType != (int)QuestGenerateModel.Param.RespawnType.FINISH) {
									resporn = true;
								}
							}
						}
					}
				}

				if (resporn == false) {
					Player changedPlayer = ChangePlayer(Singleton<InGameManager>.I.partyMembers);
					// No living party member is left to take over, so the whole party counts as
					// dead.
					if (changedPlayer == null) {
						Singleton<CoopManager>.I.OnCoopPartyDeath();
					}
					else if (Singleton<CoopManager>.I.CheckCoopQuestFailed() == false) {
						this.gameObject.SetActive(false);
						// The replacement exists but cannot act, which is also treated as a party
						// wipe.
						if (changedPlayer.IsPredactionUnableAct()) {
							Singleton<CoopManager>.I.OnCoopPartyDeath();
						}
					}
				}
				isInactive = true;
			}
			// 自分のキャラでない味方キャラ
			else if (!IsEnemy())
			{
				OnBuddyDead();
				isInactive = true;
			}
		}

		//複活チェック
		bool isSpecialRespawn = false;
		if(Singleton<InGameManager>.IsValid())
		{
			if(Singleton<InGameManager>.I.IsReborn && IsEnemy() == false)
			{
				// SetReborn starts the revival sequence, so the character must not be hidden or
				// replaced.
				this.SetReborn();
				isSpecialRespawn = true;
				isInactive = true;
			}
		}

		// IsActiveOffInDead is a one-shot flag: it is read and then cleared, so it only affects
		// this death.
		bool isActiveOffInDead = IsActiveOffInDead;
		IsActiveOffInDead = false;

		if (isInactive) {
			// 撃破時に非アクティブ
			if (isActiveOffInDead) {
				this.gameObject.SetActive(false);
			}
			return;
		}

		// 他の味方に切り替え
		if (IsEnableChangePlayer()) {
			// SearchAliveFriends provides the candidates; a null result means no one could take
			// over.
			Character changedPlayer = ChangePlayer(Singleton<CharacterManager>.I.SearchAliveFriends());
			if (changedPlayer == null) {
				if(Singleton<CharacterManager>.IsValid() && Singleton<CharacterManager>.I.myChara == this)
				{
					// 複活演出中の場合は、操作するキャラがいなくなっても画面を表示するようにする.
					if(isSpecialRespawn == true)
					{
						return;
					}
					if(Singleton<InGameManager>.IsValid()) {
						// When no one is left, the dead player is kept as LastPlayingPlayer and
						// myChara is cleared, so nothing is controlled.
						Singleton<InGameManager>.I.LastPlayingPlayer = this;
					}
					Singleton<CharacterManager>.I.myChara = null;
				}
			}
		}

		// AllPlayableMode中はゲームオーバーにはならないので、キャラ操作をAIに任せて継続する
		if(Singleton<InGameManager>.I.IsAllPlayableModeAI() == true)
		{
			// In all-playable AI mode the object stays active and only the UserController
			// component is destroyed.
			UserController uc = this.controller as UserController;
			if(uc != null) {
				Destroy(uc);
			}
			return;
		}
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Returns true only for a dead, non-enemy player whose object is active in the hierarchy and
	/// who is neither returning nor already being reborn.
	/// </summary>
	public bool IsEnableRevival()
	{
		if (IsAlive()) {
			return false;
		}
		if (IsEnemy()) {
			return false;
		}
		if (!this.gameObject.activeInHierarchy) {
			return false;
		}
		if (IsReturning) {
			return false;
		}
		if (IsReborn()) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// 死亡時のプレイヤー入れ替え可能か
	/// </summary>
	/// <returns></returns>
	private bool IsEnableChangePlayer()
	{
		// Player switching is refused in relay mode, while the current state is Damaged, and in
		// all-playable mode when an all-playable controller exists.
		if (!Singleton<InGameManager>.IsValid()) {
			return false;
		}

		if (Singleton<InGameManager>.I.IsRelay) {
			return false;
		}
		if (this.StateContext != null)
		{
			if (this.StateContext.CurrentState != null)
			{
				if (this.StateContext.CurrentState.GetID() == CharacterState.ID.Damaged)
				{
					return false;
				}
			}
		}
		if (Singleton<InGameManager>.I.IsAllPlayableMode() && Singleton<InGameManager>.I.GetAllPlayableController())
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// プレイヤー切り替え
	/// </summary>
	/// <param name="friends"></param>
	/// <param name="isCheckInvalidChange"></param>
	/// <returns></returns>
	private Player ChangePlayer(List<Player> friends, bool isCheckInvalidChange = false, bool isActive = true)
	{
		// The first living non-self entry is kept as a fallback, and the loop stops at the first
		// living entry without IsInvalidChange. With [self, A (invalid), B], B is chosen; with
		// [self, A (invalid)], A is chosen.
		Player friend = null;
		foreach (var player in friends)
		{
			if (player == this) {
				continue;
			}
			if (player.IsAlive() == false) {
				continue;
			}

			if (friend == null) {
				friend = player;
			}

			if (player.IsInvalidChange) {
				// プレイヤー入れ替え無効
				continue;
			}
			else {
				friend = player;
				break;
			}
		}
		if (friend != null) {
			// With isCheckInvalidChange set, a fallback that forbids switching makes the whole
			// call return null.
			if (isCheckInvalidChange && friend.IsInvalidChange) {
				// プレイヤー入れ替え無効
				return null;
			}
			foreach (var character in friends)
			{
				if (character == friend)
				{
					// The chosen friend is spawned through AppearPlayer with a no-damage timer of
					// 2. Every other list entry, the dead caller included, gets
					// ChangeLeader(friend).
					int slotNo = Singleton<InGameManager>.I.GetPlayerSlotNo(friend);

					InGameManager.AppearPlayerInfo info = new InGameManager.AppearPlayerInfo ();
					info.SetNoDamageTimer (2);
					Singleton<InGameManager>.I.AppearPlayer(slotNo, info);
					// The change is sent to the partner only in synchronized two-player co-op;
					// isActive is passed through unchanged.
					if(CoopManager.IsSynchronize && Singleton<CoopManager>.I.IsCoop2p)
					{
						Singleton<CoopManager>.I.OnCoopCharacterChange(slotNo, isActive);
					}
				}
				else
				{
					character.ChangeLeader(friend);
				}
			}
		}

		return friend;
	}

	///<summary>
	///バディの死亡処理
	///</summary>
	private void OnBuddyDead()
	{
		// シングルプレイ時だけ、バディが死亡した場合は後続のキャラを退避させながらバディにする
		if (Singleton<CoopManager>.I.IsSinglePlayer ()) {
			// The commander is the player in the current character slot and becomes the leader of
			// the remaining buddies.
			var commander = Singleton<InGameManager>.I.players [Singleton<InGameManager>.I.CurrentCharacterSlotNo];

			var buddy = (Character)null;
			var buddyMembers = Singleton<InGameManager>.I.buddyMembers;
			if (buddyMembers.Count > 0) {
				int cnt = 0;
				// Dead or unable buddies are skipped without counting, so cnt == 0 picks the first
				// usable buddy even if earlier entries were skipped.
				foreach (Player player in buddyMembers) {
					// 味方が死亡中（自ら死亡しているケース or 敵に倒されているケース）または回避不能なら先に進める(お迎えにはいかない)
					if (player.IsAlive () == false || player.IsPredactionUnableAct()) {
						continue;
					}

					if (cnt == 0) {
						buddy = player;
						if (Singleton<InGameManager> .IsValid ()) {
							var character = buddy as Player;
							int slotNo = Singleton<InGameManager> .I.GetPlayerSlotNo (character);
							// An existing FriendAIController is reused and one is added only when
							// missing. It becomes the buddy's controller, and the buddy runs in
							// STANDALONE co-op mode.
							FriendAIController ai = character.gameObject.GetComponent<FriendAIController> ();
							if (null == ai) {
								ai = character.gameObject.AddComponent<FriendAIController> ();
							}
							ai.owner = buddy;
							ai.SetupAIController(character.EquipWeapon.type, 0);

							character.controller = ai;
							character.CoopMode = StageObject.CoopModeType.STANDALONE;

							// CoopManager records the new buddy's slot and unit so later code can
							// find it.
							Singleton<CoopManager>.I.buddyPlayerSlotNo = slotNo;
							Singleton<CoopManager>.I.buddyPlayer = Singleton<InGameManager>.I.players[slotNo].unit;

							// The new buddy appears where this character died, then plays the
							// appear animation, the UI effect and any quest event hook.
							character.transform.position = this.transform.position;

							Singleton<InGameManager> .I.PlayAppearAnimation (character);

							Singleton<InGameManager> .I.InGameUI.PlayAppearBuddyChara (character);

							// 救出イベント
							if (Singleton<InGameManager> .I.QuestTypeEventController != null) {
								Singleton<InGameManager> .I.QuestTypeEventController.OnAppearPlayer (character);
							}

							this.gameObject.SetActive (false);
						}
					}
					// Each usable buddy, including the one just chosen, is placed under the
					// commander.
					player.ChangeLeader (commander);
					cnt++;
				}
			}
		}

		if (Singleton<CoopManager>.I.CheckCoopQuestFailed())
		{
			return;
		}
	}

	public override void SetMulColor(Color color)
	{
		// Stealth and ghost players ignore the requested multiply colour and refresh their stealth
		// shader instead.
		if(IsStealth() == true || IsGhost == true)
		{
			UpdateStealthShader();
			return;
		}
		base.SetMulColor(color);
	}

	public override void SetAddColor(Color color)
	{
		base.SetAddColor(color);
		// 武器もいじる
		if(this.EquipWeapon != null)
		{
			if(this.EquipWeapon.model != null)
			{
				// The same _AddColor is applied to the renderers of both weapon models, so the
				// weapon flashes with the body. Reading Renderer.material gives each renderer its
				// own material instance.
				for(int i = 0; i < Util.Size(this.EquipWeapon.renderers); i++)
				{
					Renderer renderer = this.EquipWeapon.renderers[i];
					renderer.material.SetColor("_AddColor", color);
				}
			}
			
			if(this.EquipWeapon.model2 != null)
			{
				for(int i = 0; i < Util.Size(this.EquipWeapon.renderers2); i++)
				{
					Renderer renderer = this.EquipWeapon.renderers2[i];
					renderer.material.SetColor("_AddColor", color);
				}
			}
		}
	}

	#region PlayerFunc

	/// カメラアニメ再生
	public void PlayCameraAnime(string path)
	{
		// The resource at path is instantiated under this character, and a CameraAnimePlayer added
		// through CameraManager plays it.
		GameObject obj = (GameObject)Object.Instantiate(Resources.Load(path));
		obj.transform.parent = this.myTransform;
		CameraAnimePlayer player = Singleton<CameraManager>.I.CameraAnimationAddComponentWithRoot3D<CameraAnimePlayer>();
		player .SetAnim( obj );
		player .Play();
	}


	/// 武器のTrail表示切り替え
	protected void OAWeaponTrail(bool is_visible)
	{
		if (EquipWeapon != null) {
			EquipWeapon.SetTrailActive(is_visible);
		}
	}

	public Transform GetFootTransform(bool is_right)
	{
		// is_right picks footR, otherwise footL; both are read without a null check.
		return (is_right)? footR.transform : footL.transform;
	}

	public Vector3 GetFootPos(bool is_right)
	{
		return GetFootTransform (is_right).position;
	}
	#endregion

	#region Common
	public override float GetOperableRushSpeed()
	{
		// Rush speed is BeforeSetSpeed scaled by the same move and carrying coefficients as the
		// other speed getters.
		return BeforeSetSpeed * MoveSpeedCoefficient * CarryingSpeedCoefficient;
	}

	public override float GetWalkSpeed()
	{
		float speed = DefaultWalkSpeed;
		// Priority order: the card's default data for the current weapon subtype, then the global
		// walkSpeed table at weaponId - 1 (weaponId 3 reads index 2), then DefaultWalkSpeed.
		if (this.unit != null && this.unit.Card != null) {
			// カード固有の値を優先する
			CardModel.Param.DefaultData def = this.unit.Card.GetDefaultData(this.CurrentWeaponSubType);
			if (def != null) {
				speed = def.walkSpeed;
			}
			else {
				int index = this.unit.Card.weaponId - 1;
				// The table is used only when it has more entries than the index; otherwise the
				// default speed stays.
				if (Singleton<GlobalDataManager>.I.m_Player.info.walkSpeed.Count > index) {
					speed = Singleton<GlobalDataManager>.I.m_Player.info.walkSpeed[index];
				}
			}
		}
		return speed * MoveSpeedCoefficient * CarryingSpeedCoefficient;
	}

	public override float GetRunSpeed()
	{
		float speed = DefaultRunSpeed;
		// Ghosts take runSpeed from GhostRawCard and are also scaled by GhostSpeedCoefficient. If
		// that card has no data for the subtype, the normal path below is used without the ghost
		// factor.
		if (IsGhost) {
			CardModel.Param.DefaultData def = GhostRawCard.GetDefaultData(this.CurrentWeaponSubType);
			if (def != null) {
				speed = def.runSpeed;
				return speed * MoveSpeedCoefficient * CarryingSpeedCoefficient * GhostSpeedCoefficient;
			}
		}

		if (this.unit != null && this.unit.Card != null) {
			// カード固有の値を優先する
			CardModel.Param.DefaultData def = this.unit.Card.GetDefaultData(this.CurrentWeaponSubType);
			if (def != null) {
				speed = def.runSpeed;
			} else {
				int index = this.unit.Card.weaponId - 1;
				if (Singleton<GlobalDataManager>.I.m_Player.info.runSpeed.Count > index) {
					speed = Singleton<GlobalDataManager>.I.m_Player.info.runSpeed [index];
				}
			}
		}
		return speed * MoveSpeedCoefficient * CarryingSpeedCoefficient;
	}

	/// ダッシュスピード取得
	public override float GetDashSpeed()
	{
		float speed = 0.0f;

		// Dashing is disabled in the Town scene, and a card with no default data for the subtype
		// also gives 0.
		if (Singleton<OutGameManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Town) {
			return 0f;
		}

		// パラメータから取得
		if (this.unit != null && this.unit.Card != null) {
			CardModel.Param.DefaultData def = this.unit.Card.GetDefaultData(this.CurrentWeaponSubType);
			if (def != null) {
				speed = def.dashSpeed;
			}
		}
		return speed * MoveSpeedCoefficient * CarryingSpeedCoefficient;
	}
	#endregion

	#region Skill
	protected void MeteorStrike(object[] args)
	{
		// args[0] is the hit data index and args[1] the bullet time. The spawn point starts 2
		// units in front of the player.
		int hitIndex = (int)args[0];
		float time = (float)args[1];
		var pos = myTransform.position + myTransform.rotation * (Vector3.forward * 2f);

		// ターゲットがいるなら、そこに落とす
		if (TargetObject != null) {
			// A target's weak point is preferred, then its own position.
			var target = TargetObject.GetWeakPointTransform (null);
			if (target != null) {
				pos = target.position;
			} else {
				pos = TargetObject.myTransform.position;
			}
		}
		// とりあえず上から降って来させる
		pos += Vector3.up * 5.0f;
		int skillId = -1;
		if(this.StateContext != null)
		{
			if(this.StateContext.CurrentState != null)
			{
				var state = this.StateContext.CurrentState as CharacterStateAction;
				if(state != null) {
					// The skill id comes from the current action state, or -1 outside one, and is
					// stamped on the bullet's attack collision.
					skillId = state.SkillId;
				}
			}
		}

		var atk = this.GetAttackValue(this.currentAttack.hitDatas[hitIndex]);
		var bulletController = Shoot(this.currentAttack.hitDatas[hitIndex], 17, time, pos, Util.LookRotation(Vector3.down), atk, this.Hit, myTransform, false, 0f, 10f);
		if(bulletController.attackCollision != null) {
			bulletController.attackCollision.skillId = skillId;
		}
	}
	/// 弾を雨のように降らせる
	/// args[2]... BulletType
	protected void DropBullet(object[] args)
	{
		int hitIndex = (int)args[0];
		float time = (float)args[1];
		int bulletType = (int)args[2];
		float dropDist = 5f;
		int dropDirectionType = (int)Refer.DropDirectionType.UPPER;
		float dropDirectionAngle = 0f;
		int bulletId = -1;
		// args[3] to args[6] are read only when the array has at least 7 elements, and args[8]
		// only with at least 9; otherwise the defaults above apply.
		if (6 < args.Length) {
			dropDist = (float)args [3];
			dropDirectionType = (int)args [4];
			dropDirectionAngle = (float)args [5];
			bulletId = (int)args [6];
		}
		//主に敵ボスが使用 地面に落とす専用フラグ
		bool isDropInGround = false;
		if (8 < args.Length) {
			isDropInGround = (bool)args [8];
		}

		var pos = myTransform.position + myTransform.rotation * (Vector3.forward * 2f);

		// ターゲットがいるなら、そこに落とす
		if (TargetObject != null) {
			var target = TargetObject.GetWeakPointTransform (null);
			if (target != null) {
				pos = target.position;
			} else {
				pos = TargetObject.myTransform.position;
			}
		}

		//地面に降らす時は０
		if (isDropInGround) {
			// Ground drops measure dropDist from y = 0 instead of from the target's height.
			pos.y = 0;
		}
		pos += Vector3.up * dropDist;

		int skillId = -1;
		if (this.StateContext != null) {
			if (this.StateContext.CurrentState != null) {
				var state = this.StateContext.CurrentState as CharacterStateAction;
				if (state != null) {
					skillId = state.SkillId;
				}
				// チャージモード
				if (7 < args.Length) {
					int chargeMode = (int)args [7];
					PlayerStateAction stateAction = state as PlayerStateAction;
					if (chargeMode != (int)Refer.ChargeMode.NONE && stateAction != null) {
						if (chargeMode != stateAction.ActionChargeMode) {
							return;
						}
					}
				}
			}
		}

		var atk = this.GetAttackValue(this.currentAttack.hitDatas[hitIndex]);
		Quaternion direction = Util.LookRotation (Vector3.down);
		// The downward rotation gets a yaw taken from this player or the target, optionally turned
		// by 180, and then dropDirectionAngle. SELF_DIR with a player yaw of 90 and an angle of 30
		// adds 120 degrees.
		switch (dropDirectionType) {
		case (int)Refer.DropDirectionType.SELF_DIR:
			direction.eulerAngles = direction.eulerAngles + Vector3.up * myTransform.localEulerAngles.y;
			break;
		case (int)Refer.DropDirectionType.REVERSE_SELF_DIR:
			direction.eulerAngles = direction.eulerAngles + Vector3.up * (myTransform.localEulerAngles.y + 180);
			break;
		case (int)Refer.DropDirectionType.TARGET_DIR:
			// Target-based directions keep the plain downward rotation when there is no target.
			if (TargetObject != null) {
				direction.eulerAngles = direction.eulerAngles + Vector3.up * TargetObject.myTransform.localEulerAngles.y;
			}
			break;
		case (int)Refer.DropDirectionType.REVERSE_TARGET_DIR:
			if (TargetObject != null) {
				direction.eulerAngles = direction.eulerAngles + Vector3.up * (TargetObject.myTransform.localEulerAngles.y + 180);
			}
			break;
		}
		direction.eulerAngles += Vector3.up * dropDirectionAngle;
		var bulletController = Shoot(this.currentAttack.hitDatas[hitIndex], bulletType, time, pos, direction, atk, this.Hit, myTransform, false, 0f, 10f);
		if (bulletController.attackCollision != null) {
			bulletController.attackCollision.skillId = skillId;
		}
		// Only a non-negative bulletId is stored, so ChangeBulletBurstIds can find this bullet
		// later.
		if (0 <= bulletId) {
			bulletController.bulletId = bulletId;
		}
	}
	/// 連鎖可能な弾の、次の弾を設定する
	/// args[0] ... 連鎖対象となる弾丸ID
	/// args[1] ... 連鎖予定の弾丸IDs
	protected void ChangeBulletBurstIds(object[] args)
	{
		if (bullets == null) {
			return;
		}
		// args[0] is the bullet to change, args[1] a comma-separated id list and args[2] whether
		// to burst at once.
		int bulletId = (int)args[0];
		string bulletIdsStr = (string)args[1];
        bool burst  = (bool)args[2];

		// 弾IDが実際に無効な場合は無視
		if (bulletId < 0) {
			return;
		}

		BulletController target = null;
		// The first live bullet whose bulletId matches is used; entries without a BulletController
		// are skipped.
		foreach (GameObject bullet in bullets) {
			BulletController bulletController = bullet.GetComponent<BulletController> ();
			if (bulletController == null) {
				continue;
			}
			if (bulletController.bulletId == bulletId) {
				target = bulletController;
				break;
			}
		}
		// 対象の弾が既に破棄されている場合は、何もしない
		if (target == null || target.IsBursted) {
			return;
		}
		
		List<int> burstIds = new List<int> ();
		if (!string.IsNullOrEmpty (bulletIdsStr)) {
			// "3,5,x" gives [3, 5], since entries that fail int.TryParse are dropped.
			string[] bulletIds = bulletIdsStr.Split (new char[]{ ',' });
			foreach (var bulletIdStr in bulletIds) {
				int id;
				if (int.TryParse (bulletIdStr, out id)) {
					burstIds.Add (id);
				}
			}
		}

		// An empty or fully unparseable list sets burstIndexs to null rather than an empty list.
		target.burstIndexs = burstIds.Count <= 0 ? null : burstIds;
        if (burst)
        {
            target.Burst(null);
        }
	}
	protected void ChangeBulletBurstIdsForCharge(object[] args)
	{
		PlayerStateAction stateAction = this.StateContext.CurrentState as PlayerStateAction;
		if(stateAction == null) {
			return;
		}

		int bulletId = (int)args[0];
		string bulletIdsStr = (string)args[1];
        bool burst  = (bool)args[2];
		int actionChargeMode = (int)args[3];

		// When the current ActionChargeMode has reached args[3], args[4] replaces the id list.
		// With args[3] = 2, charge mode 2 or 3 uses args[4] and mode 1 keeps args[1].
		if(actionChargeMode <= stateAction.ActionChargeMode) {
			bulletIdsStr = (string)args[4];
		}

		ChangeBulletBurstIds(new object[]{ bulletId, bulletIdsStr, burst });
	}

	protected void ShootHoveringBullet(object[] args)
	{
		// The shot comes from the generic Shoot(args); args[6] sets the distance only when the
		// result is a HoveringBulletController.
		var bulletController = Shoot (args);
		var hoveringController = bulletController as HoveringBulletController;
		if (hoveringController == null) {
			return;
		}
		hoveringController.defaultDistance = (float)args[6];
	}

	/// <summary>
	/// チャージの値依存で発射する弾を分ける
	/// args[0] : id = 対象の弾を判定する
	/// args[1] : type = 弾を何にするか
	/// args[2] : time = 時間
	/// args[3] : AttackRange = 攻撃範囲
	/// args[4] : Eff_Name = エフェクト名
	/// args[5] : Offset = エフェクト発生位置オフセット
	/// args[6] : IsAttackAllPlayer = プレイヤー全員に当てる
	/// args[7] : ChargeValue = 1以上
	/// args[8] : isChargeSame = この設定と合致するならtrue,不一致ならfalse
	/// </summary>
	public void ShootDependOnCharge(object[] args)
	{
		PlayerStateAction stateAction = this.StateContext.CurrentState as PlayerStateAction;
		if(stateAction == null) {
			return;
		}

		int id = (int)args[0];
		int type = (int)args[1];
		float time = (float)args[2];
		float AttackRange = (float)args[3];
		string Eff_Name = (string)args[4];
		Vector3 Offset = (Vector3)args[5];

		bool IsAttackAllPlayer = false;
		if(6 < args.Length) {
			// args[6] counts only when it is a boxed bool; any other value leaves
			// IsAttackAllPlayer false.
			bool? isNullable = args[6] as bool?;
			if(isNullable != null) {
				IsAttackAllPlayer = (bool)isNullable;
			}
		}

		// args[7] is 1-based and ActionChargeMode is compared 0-based. With args[7] = 2, the
		// same-condition case fires only at mode 1, and otherwise at mode 1 or higher.
		int chargeValue = (int)args[7] - 1;
		bool isSameCondition = (bool)args[8];

		if(isSameCondition) {
			if(chargeValue == stateAction.ActionChargeMode) {
				Shoot(id, type, time, AttackRange, Eff_Name, Offset, IsAttackAllPlayer);
			}
		}
		else {
			if(chargeValue <= stateAction.ActionChargeMode) {
				Shoot(id, type, time, AttackRange, Eff_Name, Offset, IsAttackAllPlayer);
			}
		}
	}

	/// <summary>
	/// 命中時に対象へ接近する位置
	/// </summary>
	public Vector3 PursuitOnHitPosition
	{
		get {
			return pursuitOnHitPosition;
		}
	}
	/// <summary>
	/// 命中時に対象へ接近する挙動をONにして、Shootを行う
	/// </summary>
	public void ShootAndPursuit(object[] args)
	{
		int id = (int)args[0];
		int type = (int)args[1];
		float time = (float)args[2];
		float AttackRange = (float)args[3];
		string Eff_Name = (string)args[4];
		Vector3 Offset = (Vector3)args[5];
		bool IsAttackAllPlayer = false;
		if(6 < args.Length) {
			bool? isNullable = args[6] as bool?;
			if(isNullable != null) {
				IsAttackAllPlayer = (bool)isNullable;
			}
		}
		// The flag is set before Shoot so the returned controller is already marked to wait for
		// the pursuit-on-hit behaviour.
		isWaitPursuitOnHit = true;
		pursuitOnHitBulletController = Shoot(id, type, time, AttackRange, Eff_Name, Offset, IsAttackAllPlayer);
	}

	/// <summary>
	/// スキル後のSPパーセンテージに依存して全員にあたる攻撃を発射する
	/// args[0] = 攻撃範囲内ですべてのプレイヤーへ攻撃するか
	/// args[1] = isMore (true == 指定値以上)
	/// args[2] = 指定値
	/// </summary>
	public void AttackInsideAreaDependOnSP(object[] args)
	{
		PlayerStateAction stateAction = this.StateContext.CurrentState as PlayerStateAction;
		if(stateAction == null) {
			return;
		}

		int arg0 = (int)args[0];
		bool isMore = (bool)args[1];
		int spValue = (int)args[2];
		// SP before the skill as an integer percentage: 45 SP of MaxSp 200 gives 4500 / 200 = 22.
		// isMore fires at or above args[2], otherwise at or below it.
		int sp = stateAction.SpBeforeSkill * 100 / (int)MaxSp;
		if(isMore) {
			if(spValue <= sp) {
				AttackInsideArea_Impl(arg0, false);
			}
		}
		else {
			if(sp <= spValue) {
				AttackInsideArea_Impl(arg0, false);
			}
		}
	}

	/// <summary>
	/// 現在のHPパーセンテージに依存して全員にあたる攻撃を発射する
	/// args[0] = 攻撃範囲内ですべてのプレイヤーへ攻撃するか
	/// args[1] = isMore (true == 指定値以上)
	/// args[2] = 指定値
	/// </summary>
	public void AttackInsideAreaDependOnHP(object[] args)
	{
		int arg0 = (int)args[0];
		bool isMore = (bool)args[1];
		int hpValue = (int)args[2];
		// Current HP as a truncated percentage: 333 of 1000 gives 33. The threshold compares the
		// same way as the SP variant.
		int hp = this.Hp * 100 / MaxHp;
		if(isMore) {
			if(hpValue <= hp) {
				AttackInsideArea_Impl(arg0, false);
			}
		}
		else {
			if(hp <= hpValue) {
				AttackInsideArea_Impl(arg0, false);
			}
		}
	}
	#endregion

	public int ConsumedHP(float val)
	{
		// val is a percentage of MaxHp: 25 with MaxHp 1000 consumes 250, converted by Util.Ftoi,
		// and that amount is returned.
		float percent = val / 100.0f;
		int consumedHp = Util.Ftoi (MaxHp * percent);
		ConsumedHpFixedValue (consumedHp);
		return consumedHp;
	}

	public void ConsumedHpFixedValue(int _val)
	{
		DamageData data = new DamageData();
		data.DamageValue = _val;
		data.ElementDamageValue = 0;
		// The self-inflicted HP cost is absolute damage with no element damage, no hit sound and
		// the ToUser font colour.
		data.IsAbsoluteDamage = true;
		data.HitSE = SoundManager.SE.None;
		data.FontColorType = DamageFontBase.ColorType.ToUser;

		Damage(data);
	}

	public override int GetNormalAttackSkillIndex(int skillId)
	{
		return base.GetNormalAttackSkillIndex(skillId);
	}

	public void GetPrevChangeData(int prevIndex, out int no, out int level)
	{
		no = WeaponTypeOrbChangeNo;
		level = WeaponTypeOrbLevel;
		// Each step back lowers level first, then the change number once level is 0, and stops at
		// 0/0. From no 2, level 1, three steps go to 2/0, then 1/0, then 0/0.
		for(int i = 0; i < prevIndex; i++) {
			if(0 < level) {
				level--;
			}
			else if(0 < no) {
				no--;
			}
			else {
				break;
			}
		}
	}

	public int GetWeaponTypeOrbLevel()
	{
		return this.WeaponTypeOrbLevel;
	}

	public int GetWeaponTypeOrbChangeNo()
	{
		return this.WeaponTypeOrbChangeNo;
	}

	public override int GetStyleType(int prevIndex = 0)
	{
		// With an orb changer the style encodes the change number and level: no 2, level 3 gives
		// 23; level 0 gives just no, and 0/0 gives 0.
		if(IsChangingChanger() == true) {
			int no, level;
			GetPrevChangeData(prevIndex, out no, out level);
			if(no == 0 && level == 0) {
				return 0;
			}
			else if(level == 0) {
				return no;
			}
			else {
				return no * 10 + level;
			}
		}
		else {
			// Without a changer only the current style exists, so earlier indices give 0.
			if(prevIndex > 0) {
				return 0;
			}
			
			// ブレイクギア
			if(GetStatus(Refer.Status.CarryingStyleChange) != null) {
				// Status effects are checked in a fixed order, and the first match decides the
				// style.
				return GetStatus(Refer.Status.CarryingStyleChange).GetStyleType();
			}
			// アタックギア
			else if(GetStatus(Refer.Status.ChangeNormalAttack) != null || GetStatus(Refer.Status.Transform) != null || GetStatus(Refer.Status.ModeChange) != null) {
				// モードチェンジアタックの見た目はバトルマリルと同じにする
				return 1;
			}
			// バトルギア
			else if(GetStatus(Refer.Status.SuperParamUp) != null) {
				return GetStatus(Refer.Status.SuperParamUp).GetStyleType(); 
			}
			// 神様に祝福された武器（グレンダール）
			else if(IsHoldingWeaponBerserker()) {
				return 1;
			}
			
			return 0;
		}
	}

	public override int GetNormalAttackSkillId(int index)
	{
		return GetNormalAttackSkillIdFromType(index);
	}

	public override int GetSpecialAttackSkillIndex(int skillId)
	{
		return base.GetSpecialAttackSkillIndex(skillId);
	}

	public override int GetRollingSkillId()
	{
		// The extended card data overrides rolling when its field for the current changer state is
		// non-zero.
		CardModel.Param.ExtendData extend = GetExtendData();
		if(extend != null) {
			// 専用武器状態 && オーブ切替済
			if(IsChangingChanger() == true && extend.skill.rollingOrbChanged != 0)
			{
				return extend.skill.rollingOrbChanged;
			}
			// ワールドモード || オーブ未切替
			else if(IsChangingChanger() == false && extend.skill.rolling != 0) {
				return extend.skill.rolling;
			}
		}

		if (rollingActionId != 0) {
			// The id is built from weaponId * 10000 plus an action id: weaponId 3 with
			// rollingActionId 12 gives 30012.
			return unit.Card.weaponId * 10000 + rollingActionId;
		} else {
			// デフォルト設定ＩＤが指定されていれば優先（ギアを考慮できるように処理を追加)
			int def = unit.Card.GetDefaultData(Refer.DefaultSettingAction.rolling, this.CurrentWeaponSubType);
			// A non-negative default setting for rolling and the current subtype is returned as it
			// is; otherwise the generic ROLLING action id is used.
			if(0 <= def) {
				return def;	// この返却値は例えばActionID=10 or SkillID=0000などが返ってくる想定
			}

			return (unit.Card.weaponId * 10000 + (int)ActionID.ROLLING);
		}
	}

	public bool IsJustDodgeAttack(int skillId)
	{
		// The None state id never counts, so it is not matched against a Counter id that resolves
		// to the same value.
		if(skillId == (int)CharacterState.ID.None) {
			return false;
		}
		return skillId == GetSpecialAttackSkillIdFromType(Refer.SpecialActionType.Counter);
	}

	#region charge

	/// <summary>
	/// チャージ攻撃モードを設定する.
	/// </summary>
	public void SetChargeAttackMode(bool isEnable, int mode = 0, bool isSync = true, bool inSkill = false, int maxCount = 1)
	{
		// 無効化
		if (isEnable == false)
		{
			// -1 in both fields marks charge mode as off, and the charge effect is removed.
			chargeMode = -1;
			chargeMaxCount = -1;
			DeleteChargeEffect();
		}
		// 有効化
		else
		{
			chargeMode = mode;
            chargeMaxCount = maxCount;
			if(inSkill == false) {
				// The idle charge motion is skipped when charging starts inside a skill, so the
				// skill animation is not replaced.
				PlayMotionIdleCharge();
			}
			CreateChargeEffect((int)mode, maxCount);
		}

		// チャージ状態のリアルタイム同期
		if (CoopManager.IsSynchronize)
		{
			// Only living characters broadcast; callers pass isSync false to change the charge
			// state locally without sending a packet.
			if (isSync)
			{
				if (IsDead() == false)
				{
					Coop_Model_Charge charge = new Coop_Model_Charge();
					charge.isEnable = isEnable;
					charge.mode = mode;
					charge.max = maxCount;
					charge.InSkill = inSkill;
					charge.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(charge);
				}
			}
		}
	}

	#endregion
#endregion
}
