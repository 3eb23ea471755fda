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
}
