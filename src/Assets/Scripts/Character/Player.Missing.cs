using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤー（各ピースが呼ぶが、どのピースにも無かったメンバー）
/// </summary>
public partial class Player : Character
{
	/// <summary> 武器・カードの拡張データ（武器側にあれば武器側を優先） </summary>
	public CardModel.Param.ExtendData GetExtendData()
	{
		if (unit == null)
		{
			return null;
		}
		if (unit.Weapon != null && unit.Weapon.extendData != null)
		{
			return unit.Weapon.extendData;
		}
		return unit.Card != null ? unit.Card.extendData : null;
	}

	/// <summary> 装備武器のスタイルID（-1:主武器未装備） </summary>
	public int GetStyleId()
	{
		if (unit == null)
		{
			return -1;
		}
		if (unit.Weapon != null)
		{
			return unit.Weapon.styleId;
		}
		return unit.Card != null ? unit.Card.styleId : -1;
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
		if (IsSnipeMode())
		{
			m_SnipeModeController.EndControl();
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
		if (data == null || data.skillRecastTime <= 0f)
		{
			return;
		}
		skillRecastTimer[slotNo] = GetSkillCoolTime(data.skillRecastTime);
		enableSkillCoolTime[slotNo] = true;
	}
	/// <summary> 石像（分身スタンド）状態 </summary>
	protected CharacterStatusShadowCloneStand GetStandStatus()
	{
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
		return currentReserveAnimSlotList.Count > 0 && enableReservePlayer(currentReserveAnimSlotList[0]);
	}

	/// <summary> 指定スロットのリザーブが生成済みか </summary>
	protected bool enableReservePlayer(int slot)
	{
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
			if (p == null || p == this || p.IsEnemy() || p.IsOriginal != IsOriginal)
			{
				continue;
			}
			if (excludeSlots != null && excludeSlots.Contains(p.PlayerSlotNo))
			{
				continue;
			}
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
		return last != this ? last : null;
	}

	/// <summary> リザーブの実体を作る（作成済みならそのまま） </summary>
	protected void CreateReservePlayer(int slot, Player target)
	{
		if (enableReservePlayer(slot) || target == null)
		{
			return;
		}
		ReservePlayerAnim reserve = new ReservePlayerAnim();
		reserve.CreatePlayerObject(this, target);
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

	protected void PlayEffectSelectReservePlayer(int slot, int effectType, string effectName)
	{
		if (enableReservePlayer(slot))
		{
			reservePlayers[slot].PlayEffect(effectType, effectName);
		}
	}

	/// <summary> リザーブのアニメーションを終了し、使用リストを空にする </summary>
	protected void EndAnimateReservePlayer()
	{
		HideReservePlayer();
		currentReserveAnimSlotList.Clear();
	}
}
