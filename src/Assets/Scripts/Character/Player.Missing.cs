using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤー（各ピースが呼ぶが、どのピースにも無かったメンバー）
/// </summary>
public partial class Player : Character
{
	/// <summary> 武器ごとのアクションの番号（アクションID = weaponId * 10000 + 番号） </summary>
	public enum ActionID
	{
		/// <summary>
		/// The action ID is weaponId * 10000 + number, so with weaponId 3 the rolling action is 3 *
		/// 10000 + 10 = 30010.
		/// </summary>
		ROLLING = 10,	// 回避（既定設定の例 "ActionID=10" と同じ）
	}

	/// <summary> 武器・カードの拡張データ（武器側にあれば武器側を優先） </summary>
	public CardModel.Param.ExtendData GetExtendData()
	{
		if (unit == null)
		{
			return null;
		}
		// The weapon's data is used only when it is non-null; otherwise the card's data is used,
		// and null is returned if neither exists.
		if (unit.Weapon != null && unit.Weapon.extendData != null)
		{
			return unit.Weapon.extendData;
		}
		return unit.Card != null ? unit.Card.extendData : null;
	}

	/// <summary> 装備武器のスタイルID（-1:主武器未装備） </summary>
	public int GetStyleId()
	{
		// -1 is also returned when there is no unit.
		return unit != null ? unit.GetStyleId() : -1;
	}

	/// <summary> 有効なリーダースキル </summary>
	public InGameLeaderSkill GetValidLeaderSkill()
	{
		if (!Singleton<InGameManager>.IsValid())
		{
			return null;
		}
		return Singleton<InGameManager>.I.InGameLeaderSkill;
	}

	/// <summary> リボーンコンポーネント </summary>
	public CharacterRebornComponent Reborn { get { return reborn; } }

	/// <summary> リボーン処理中か </summary>
	public bool IsReborn()
	{
		return reborn != null && reborn.IsReborn;
	}

	/// <summary> リボーンできるようにする </summary>
	public void SetReborn()
	{
		// The component is added at most once; later calls keep the existing one.
		if (reborn == null)
		{
			reborn = gameObject.AddComponent<CharacterRebornComponent>();
		}
	}

	/// <summary> 射撃モード中か </summary>
	public bool IsSnipeMode()
	{
		return m_SnipeModeController != null && m_SnipeModeController.IsActive;
	}

	/// <summary> 射撃モードを終了 </summary>
	public void EndSnipeMode()
	{
		// EndControl is called only while snipe mode is active.
		if (IsSnipeMode())
		{
			m_SnipeModeController.EndControl();
		}
	}

	/// <summary> 設置砲台に乗って射撃モードを開始（操作中のキャラのみ） </summary>
	public void Mount(MountableCannon cannon)
	{
		UserController uc = controller as UserController;
		// Only a player driven by a UserController can mount. A call made while already in snipe
		// mode is ignored, so a second cannon cannot replace the first.
		if (uc == null || cannon == null || IsSnipeMode())
		{
			return;
		}
		// The controller is created on first use and reused for later mounts.
		if (m_SnipeModeController == null)
		{
			m_SnipeModeController = new SnipeModeController();
		}
		m_SnipeModeController.StartControl(uc, new MountableCannonSnipeMode(this, cannon));
	}

	/// <summary> ルーンドライブを用意する（カードのルーン情報と所持パッシブから） </summary>
	public void InitRuneDrive()
	{
		if (unit == null || unit.Card == null)
		{
			return;
		}
		// Any earlier controller is replaced. Init reads PassiveSkills, so it sees only the
		// passives present when this runs.
		runeDriveController = new RuneDriveController(this, unit.Card.RuneDriveInfo);
		runeDriveController.Init(PassiveSkills);
	}

	/// <summary> ルーンドライブのエネルギーを最大に戻す </summary>
	public void ResetRuneDriveEnergy()
	{
		if (runeDriveController != null)
		{
			runeDriveController.ResetEnergy();
		}
	}

	/// <summary> HPオーバーフローを強制終了 </summary>
	public void ForceEndOverFlowHP()
	{
		if (OverFlowHp != null && OverFlowHp.IsHpOverflow())
		{
			OverFlowHp.End();
		}
	}

	/// <summary> スロットのスキルをクールタイムに入れる </summary>
	public void SetSkillCoolTime(int slotNo)
	{
		ActionSkillTable.Data data = GetActionSkillData(slotNo, GetActionSkillStatusSlot(slotNo));
		// Skills with a recast time of zero or less never enter cool time.
		if (data == null || data.skillRecastTime <= 0f)
		{
			return;
		}
		// The timer value comes from the table recast time after passing through GetSkillCoolTime.
		skillRecastTimer[slotNo] = GetSkillCoolTime(data.skillRecastTime);
		enableSkillCoolTime[slotNo] = true;
	}
	/// <summary> 石像（分身スタンド）状態 </summary>
	protected CharacterStatusShadowCloneStand GetStandStatus()
	{
		// Returns the first status found, in STAND_STATUS order.
		for (int i = 0; i < STAND_STATUS.Length; ++i)
		{
			CharacterStatusShadowCloneStand status = GetStatus(STAND_STATUS[i]) as CharacterStatusShadowCloneStand;
			if (status != null)
			{
				return status;
			}
		}
		return null;
	}

	// ---------------------------------------------
	// リザーブプレイヤー（控えキャラの独立した実体）
	// ---------------------------------------------

	/// <summary> 使用中のリザーブがいるか </summary>
	protected bool enableReservePlayer()
	{
		// Only the first slot in the in-use list is checked.
		return currentReserveAnimSlotList.Count > 0 && enableReservePlayer(currentReserveAnimSlotList[0]);
	}

	/// <summary> 指定スロットのリザーブが生成済みか </summary>
	protected bool enableReservePlayer(int slot)
	{
		// The bounds check makes an out-of-range slot return false instead of throwing.
		return 0 <= slot && slot < reservePlayers.Length && reservePlayers[slot] != null;
	}

	/// <summary> 控えにいる（フィールドに出ていない）味方プレイヤーを探す </summary>
	protected Player GetReservePlayer(List<int> excludeSlots = null)
	{
		if (!Singleton<CharacterManager>.IsValid())
		{
			return null;
		}
		List<Character> players = Singleton<CharacterManager>.I.GetPlayers();
		for (int i = 0; i < players.Count; ++i)
		{
			Player p = players[i] as Player;
			// Skips self, enemies, and players whose IsOriginal differs from this player's.
			if (p == null || p == this || p.IsEnemy() || p.IsOriginal != IsOriginal)
			{
				continue;
			}
			if (excludeSlots != null && excludeSlots.Contains(p.PlayerSlotNo))
			{
				continue;
			}
			// Players active in the hierarchy are on the field. The first inactive match in
			// GetPlayers order is returned.
			if (p.gameObject.activeInHierarchy)
			{
				continue;
			}
			return p;
		}
		return null;
	}

	/// <summary> 直前まで操作していたプレイヤー </summary>
	protected Player GetReserveLastOperatedPlayer()
	{
		if (!Singleton<InGameManager>.IsValid())
		{
			return null;
		}
		Player last = Singleton<InGameManager>.I.LastOperatedPlayer;
		// Returns null when the last operated player is this one.
		return last != this ? last : null;
	}

	/// <summary> リザーブの実体を作る（作成済みならそのまま） </summary>
	protected void CreateReservePlayer(int slot, Player target)
	{
		// A reserve already created in this slot is kept, and a null target is ignored.
		if (enableReservePlayer(slot) || target == null)
		{
			return;
		}
		ReservePlayerAnim reserve = new ReservePlayerAnim();
		reserve.CreatePlayerObject(this, target);
		// A weapon is copied only when the target has both a unit and a weapon.
		if (target.unit != null && target.unit.Weapon != null)
		{
			reserve.CreateWeapon(target.unit.Weapon);
		}
		reservePlayers[slot] = reserve;
	}

	/// <summary> リザーブの位置（offset）と向き（range: Y軸回転角）を設定 </summary>
	protected void SetReservePlayerPosAndRotate(int slot, Vector3 offset, float range)
	{
		if (enableReservePlayer(slot))
		{
			reservePlayers[slot].SetPosAndRotate(offset, range);
		}
	}

	/// <summary>
	/// Plays the animation only on a reserve already created in this slot; otherwise nothing
	/// happens.
	/// </summary>
	protected void SelectReservePlayerPlayAnim(string animName, int slot)
	{
		if (enableReservePlayer(slot))
		{
			reservePlayers[slot].PlayAnimation(animName);
		}
	}

	/// <summary> 使用中の全リザーブにモーションを再生させる </summary>
	protected void ReservePlayerPlayAnime(string motionName)
	{
		for (int i = 0; i < currentReserveAnimSlotList.Count; ++i)
		{
			SelectReservePlayerPlayAnim(motionName, currentReserveAnimSlotList[i]);
		}
	}

	/// <summary>
	/// Does nothing when the slot has no reserve created.
	/// </summary>
	protected void PlayEffectSelectReservePlayer(int slot, int effectType, string effectName)
	{
		if (enableReservePlayer(slot))
		{
			reservePlayers[slot].PlayEffect(effectType, effectName);
		}
	}

	// ---------------------------------------------
	// 忍耐（HPが一定割合以上なら致死ダメージでもHP1で耐える）
	// ---------------------------------------------

	/// <summary> パッシブによる忍耐があるか </summary>
	private bool m_HasPassivePatience;
	/// <summary> パッシブによる忍耐の発動参照HP割合 </summary>
	private float m_PatienceRate;

	/// <summary> パッシブの忍耐を反映 </summary>
	private void ApplyPatience(PassiveSkill passive)
	{
		if (passive == null || !passive.HasPatience)
		{
			return;
		}
		m_HasPassivePatience = true;
		// Max keeps the highest rate across passives; rates of 0.3 and 0.5 give 0.5 in either
		// order.
		m_PatienceRate = Mathf.Max(m_PatienceRate, passive.PatienceRate);
		HasPatience = true;
		UpdatePatienceHp();
	}

	/// <summary> 忍耐が発動するHPを最大HPから計算しなおす </summary>
	private void UpdatePatienceHp()
	{
		// Example: MaxHp 1000 with rate 0.5 gives PatienceHp 500 after Util.Ftoi. This must run
		// again whenever MaxHp changes.
		PatienceHp = Util.Ftoi(MaxHp * m_PatienceRate);
	}

	/// <summary> チャージ中に死なない効果が働いているか </summary>
	private bool CheckChargeDamageDead()
	{
		// A chargeMode of -1 is treated as not charging.
		return EnableChargeDamageDead && chargeMode != -1;
	}

	/// <summary> チャージ中はチャージ用の割合で忍耐を働かせ、それ以外はパッシブの忍耐に戻す </summary>
	private void UpdateChargeDamageDead()
	{
		if (CheckChargeDamageDead())
		{
			HasPatience = true;
			// While charging, the charge rate replaces the passive threshold. When charging ends,
			// the branch below restores the passive flag and threshold, so HasPatience becomes
			// false if no passive gave patience.
			PatienceHp = Util.Ftoi(MaxHp * ChargePatienceRate);
			return;
		}
		HasPatience = m_HasPassivePatience;
		UpdatePatienceHp();
	}

	// ---------------------------------------------
	// 常時効果のパッシブ
	// ---------------------------------------------

	/// <summary> 定期的なバーストゲージ回復パッシブのタイマーを進める </summary>
	private void UpdateBurstGaugePassive()
	{
		// Each entry advances its own timer and receives this player.
		for (int i = 0; i < m_AutoAddBurstGaugeDatas.Count; ++i)
		{
			m_AutoAddBurstGaugeDatas[i].UpdateTimer(this);
		}
	}

	/// <summary> 常駐バフ：効果が切れていたら掛けなおす（本体のみ、掛けなおしは同期される） </summary>
	private void UpdateResidentBuff()
	{
		// Nothing is done when there is no resident buff, when the player is dead, or for a copy
		// that is neither standalone nor original. Only the owning side reapplies the buff.
		if (OnResidentBuff == null || IsDead() || !(IsStandalone || IsOriginal))
		{
			return;
		}
		List<PassiveSkillBuffParam.BuffParam> buffs = OnResidentBuff.GetBuffParam();
		for (int i = 0; i < buffs.Count; ++i)
		{
			// One missing status restarts the whole buff through OnBuffStart and returns, so there
			// is at most one restart per call.
			if (GetStatus((Refer.Status)buffs[i].effect) == null)
			{
				OnResidentBuff.OnBuffStart();
				return;
			}
		}
	}

	// ---------------------------------------------
	// 控えの属性を借りるスキル（effect 221 : num0 = 控えのスロット番号）
	// ---------------------------------------------

	/// <summary> 指定スロットの味方プレイヤー </summary>
	private Player FindReserver(int slotNo)
	{
		if (!Singleton<CharacterManager>.IsValid())
		{
			return null;
		}
		List<Character> players = Singleton<CharacterManager>.I.GetPlayers();
		for (int i = 0; i < players.Count; ++i)
		{
			Player p = players[i] as Player;
			// Returns the first non-enemy player other than self in that slot. Unlike
			// GetReservePlayer, it checks neither whether the player is active nor IsOriginal.
			if (p != null && p != this && p.PlayerSlotNo == slotNo && !p.IsEnemy())
			{
				return p;
			}
		}
		return null;
	}

	/// <summary> 控えの属性（-1:控えがいない） </summary>
	public int GetReserverElement(int slotNo)
	{
		Player reserver = FindReserver(slotNo);
		return reserver != null ? (int)reserver.GetElement(null, false) : -1;
	}

	/// <summary> 控えの属性攻撃力を加えた属性攻撃力 </summary>
	public int GetReserverElementAttack(int slotNo, int addAttack)
	{
		Player reserver = FindReserver(slotNo);
		if (reserver == null)
		{
			// With no reserver, addAttack is returned unchanged; with one, 100 plus a reserver
			// element attack of 40 gives 140.
			return addAttack;
		}
		return addAttack + reserver.GetElementAttack(new AttackTable.HitData(), false);
	}

	/// <summary> 攻撃判定の生成時：攻撃に写すパラメータ（チャージ段階などによる上昇）をその時点の値に更新する </summary>
	public void OnCreateAttackCollision(AttackTable.HitData hit)
	{
		// hit is not used; the call only recomputes parameters at collision-creation time.
		UpdateParameter();
	}

	/// <summary> SPの条件判定（valueType: 値 or 割合(%)） </summary>
	public bool CheckSpCondition(float spValue, AISystem.ValueType valueType, AISystem.FloatComparer comparer)
	{
		// Value mode compares SP truncated to an int; otherwise it compares a percentage. For
		// example, SpRate 0.25 becomes 25, and with Less and spValue 30 the result is true. An
		// unhandled comparer falls through to false.
		float sp = (valueType == AISystem.ValueType.Value) ? (float)(int)Sp : SpRate * 100.0f;
		switch (comparer)
		{
			case AISystem.FloatComparer.Greater:		return sp > spValue;
			case AISystem.FloatComparer.Less:			return sp < spValue;
			case AISystem.FloatComparer.GreaterEqual:	return sp >= spValue;
			case AISystem.FloatComparer.LessEqual:		return sp <= spValue;
		}
		return false;
	}

	/// <summary> スキルのエフェクトを自分から見た位置（offset）に自分の向きで出す </summary>
	protected void PlaySkillVFX(int effectId, Vector3 offset)
	{
		// An effectId of zero or less plays nothing.
		if (effectId <= 0 || !Singleton<EffectManager>.IsValid())
		{
			return;
		}
		// offset is in local space, so (0, 0, 1) places the effect one unit in front of the
		// player, facing the same way.
		Singleton<EffectManager>.I.Create(effectId, myTransform.TransformPoint(offset), myTransform.rotation);
	}

	// ---------------------------------------------
	// 引っ張り攻撃（タップ範囲攻撃）
	// ---------------------------------------------

	/// <summary> 引っ張り攻撃を終了してコンポーネントを外す </summary>
	protected void EndTapAreaAttack()
	{
		if (tapAreaAttack == null)
		{
			return;
		}
		// EndAttack runs before the component is destroyed. The field is cleared at once because
		// Destroy takes effect at the end of the frame.
		tapAreaAttack.EndAttack();
		Destroy(tapAreaAttack);
		tapAreaAttack = null;
	}

	// ---------------------------------------------
	// 周囲のバフの複製
	// ---------------------------------------------

	/// <summary> 複製対象のステータスを追加（0:なし、290以上はバフ以外） </summary>
	protected void AddCopiableBuff(List<Refer.Status> statuses, int statusNo)
	{
		// Only IDs 1 to 289 are accepted, and duplicates are skipped; for example 0 and 300 are
		// rejected.
		if (0 < statusNo && statusNo < 290 && !statuses.Contains((Refer.Status)statusNo))
		{
			statuses.Add((Refer.Status)statusNo);
		}
	}

	/// <summary> ステータスごとに、キャラクター達の中で最も効果値の高いものを集める </summary>
	protected List<CharacterStatus> FindAllPeakBuffFromCharacters(List<Character> characters, List<Refer.Status> statuses)
	{
		List<CharacterStatus> peaks = new List<CharacterStatus>();
		for (int i = 0; i < statuses.Count; ++i)
		{
			CharacterStatus peak = null;
			for (int j = 0; j < characters.Count; ++j)
			{
				CharacterStatus s = characters[j].GetStatus(statuses[i]);
				if (s == null || s.hit == null)
				{
					continue;
				}
				// The higher hit.value wins, and ties go to the longer timer; two values of 20
				// with timers 5 and 8 keep the one at 8. A status no character holds adds no
				// entry, so the result can be shorter than statuses and not aligned with it by
				// index.
				if (peak == null || peak.hit.value < s.hit.value || (peak.hit.value == s.hit.value && peak.timer < s.timer))
				{
					peak = s;
				}
			}
			if (peak != null)
			{
				peaks.Add(peak);
			}
		}
		return peaks;
	}

	/// <summary> 各キャラクターのステータスを上書きする（buffTime:効果時間） </summary>
	protected void OverrideMultiStatusToCharacters(List<AttackTable.HitData> hitDatas, List<Character> characters, float upRate, float buffTime)
	{
		for (int i = 0; i < hitDatas.Count; ++i)
		{
			for (int j = 0; j < characters.Count; ++j)
			{
				// Every hit data is applied to every character, with this player as the source.
				characters[j].OverrideStatus(this, hitDatas[i], upRate, buffTime);
			}
		}
	}

	/// <summary> リザーブのアニメーションを終了し、使用リストを空にする </summary>
	protected void EndAnimateReservePlayer()
	{
		// Clearing the list makes enableReservePlayer() report false afterwards.
		HideReservePlayer();
		currentReserveAnimSlotList.Clear();
	}

	// ---------------------------------------------
	// 他のクラスから呼ばれる判定
	// ---------------------------------------------

	/// <summary> 召喚モンスターの位置から撃つ弾の撃ち方（SummonsMonsterPositionShoot の args[0]） </summary>
	public enum eSummonsMonsterShootType
	{
		NO_CLIENT,	// 自分はクライアントにならない（値は src/ から不明）
	}

	/// <summary> 地面に立っているか（飛行中・打ち上げや飛翔ダウン・ワープ中でない） </summary>
	public bool IsStandOnGround()
	{
		// Flying rules out standing before the state is looked at.
		if (IsFlying())
		{
			return false;
		}
		if (StateContext == null || StateContext.CurrentState == null)
		{
			// A player with no state context or no current state counts as standing.
			return true;
		}
		// Each listed state counts as off the ground.
		switch (StateContext.CurrentState.GetID())
		{
			case CharacterState.ID.DamageBlast:
			case CharacterState.ID.DamageUpper:
			case CharacterState.ID.ExtremeKnockDown:
			case CharacterState.ID.Warp:
			case CharacterState.ID.CannonWarp:
			case CharacterState.ID.JumpWarp:
			case CharacterState.ID.JetCannon:
			case CharacterState.ID.FookShootMove:
				return false;
		}
		return true;
	}

	/// <summary> ステージイベントに触れて発動させられるか（ゴースト・死亡中は不可） </summary>
	public bool IsValidStageEvent()
	{
		return !IsGhost && !IsDead();
	}

	/// <summary> カリスマスキルの条件付きパッシブ（無ければ null） </summary>
	public PassiveSkillStatusRateCondition GetCharismaPassiveSkill()
	{
		// Returns the first condition marked as a charisma skill.
		for (int i = 0; i < passiveSkillStatusRateConditions.Count; ++i)
		{
			if (passiveSkillStatusRateConditions[i].IsCharismaSkill)
			{
				return passiveSkillStatusRateConditions[i];
			}
		}
		return null;
	}

	/// <summary> 武器の乗算色を変える（本体の StatusColor に合わせる時など） </summary>
	public void SetWeaponColor(Color color)
	{
		if (EquipWeapon == null)
		{
			return;
		}
		// model and model2 each have their own renderer list. Reading Renderer.material gives each
		// renderer its own material instance, so shared material assets are not recolored.
		if (EquipWeapon.model != null)
		{
			for (int i = 0; i < EquipWeapon.renderers.Count; ++i)
			{
				EquipWeapon.renderers[i].material.SetColor("_Color", color);
			}
		}
		if (EquipWeapon.model2 != null)
		{
			for (int i = 0; i < EquipWeapon.renderers2.Count; ++i)
			{
				EquipWeapon.renderers2[i].material.SetColor("_Color", color);
			}
		}
	}

	/// <summary> 「忌憚なき真実」のアクションスキル終了時: 発動時に上書きしたチャージ段階を発動前に戻す </summary>
	private void MentalConcentrationLv2FinishCallBack()
	{
		// Restores the value saved in m_prevChargeMode, so this relies on that value having been
		// saved when the skill fired.
		chargeMode = m_prevChargeMode;
	}

	/// <summary> 通常攻撃のコンボを続ける（スキル発動でリセットされた段を直前の段に戻す） </summary>
	public void NormalAttackComboContinue()
	{
		UserController uc = controller as UserController;
		if (uc != null)
		{
			// Restores the combo step kept in tmpNormalAttackIndex.
			uc.NormalAttackIndex = uc.tmpNormalAttackIndex;
		}
	}

	/// <summary> 友情コンボ（PumpkinBombFriendshipCombo の弾）を撃つアクションスキルを持つか </summary>
	public bool HasFriendshipCombo()
	{
		if (!Singleton<GlobalDataManager>.IsValid() || !Singleton<CharacterManager>.IsValid())
		{
			return false;
		}

		// 友情コンボ弾のプレハブID
		List<int> comboPrefabIds = new List<int>();
		// Collects the prefab IDs of projectile weapons whose script name matches
		// PumpkinBombFriendshipCombo.
		foreach (GlobalDataManager.ProjectileWeapon pw in Singleton<GlobalDataManager>.I.projectileWeapons)
		{
			if (pw.scriptName == typeof(PumpkinBombFriendshipCombo).Name)
			{
				comboPrefabIds.Add(pw.prefabId);
			}
		}
		if (comboPrefabIds.Count == 0)
		{
			return false;
		}

		// For each slot, the action skill leads to its attacks, each attack to its action table,
		// and the table to its bullet prefab IDs. The method returns true at the first match, and
		// IDs missing from the tables are skipped.
		for (int slot = 0; slot < (int)ActionSkillTable.Slot.MAX; ++slot)
		{
			int skillId = GetSlotActionSkillId(slot);
			if (!ActionSkillTable.Datas.ContainsKey(skillId))
			{
				continue;
			}
			foreach (int atkId in ActionSkillTable.Datas[skillId].attackIds)
			{
				if (!AttackTable.Datas.ContainsKey(atkId))
				{
					continue;
				}
				// A loaded action that is not an ActionObjectTable yields null and is skipped.
				ActionObjectTable table = Singleton<CharacterManager>.I.LoadAction(AttackTable.Datas[atkId].actionId) as ActionObjectTable;
				if (table != null && table.GetBulletPrefabIds().Exists(id => comboPrefabIds.Contains(id)))
				{
					return true;
				}
			}
		}
		return false;
	}
}
