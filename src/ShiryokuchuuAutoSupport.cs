/*
 * Conditions for an automatic support skill, each implementing IAutoSupportCondition. Setup reads
 * table data once, UpdatePlayers stores the owner (and, for buff copying, the supporting player),
 * and IsValid decides whether support should fire. Every IsValid returns false when the owner is
 * null or dead. The conditions test the owner's target for bad or debuff statuses, the owner for
 * missing team statuses or for SP or HP at or below a percentage, or the owner for buffs that the
 * supporting player lacks.
 */
using UnityEngine;
using System.Collections.Generic;

// 状態異常にかかっている
public class AutoSupportConditionBadStatusTarget : IAutoSupportCondition
{
	private Player m_ownerPlayer;

	public void Setup(ActionSkillTable.Data.AutoSupportInfo autoSupportInfo, List<int> attackIdList)
	{

	}
	/// <summary>
	/// supportPlayer is ignored; only the owner is stored.
	/// </summary>
	public void UpdatePlayers(Player ownerPlayer, Player supportPlayer)
	{
		m_ownerPlayer = ownerPlayer;
		return;
	}
	public bool IsValid()
	{
		if( m_ownerPlayer == null || m_ownerPlayer.IsDead() ){
			return false;
		}

		// A missing target and a dead target both fail.
		if( m_ownerPlayer.TargetObject == null || m_ownerPlayer.TargetObject.IsDead() ){
			return false;
		}

		// A target that is not a Character also fails, because the as-cast gives null.
		Character chara = m_ownerPlayer.TargetObject as Character;
		if( chara != null && chara.HaveBadStatus() ){
			return true;
		}
		
		return false;
		
	}
}

// 弱化状態にかかっている
public class AutoSupportConditionDebuffStatusTarget : IAutoSupportCondition
{
	private Player m_ownerPlayer;
	
	public void Setup(ActionSkillTable.Data.AutoSupportInfo autoSupportInfo, List<int> attackIdList)
	{
		
	}
	public void UpdatePlayers(Player ownerPlayer, Player supportPlayer)
	{
		m_ownerPlayer = ownerPlayer;
		return;
	}
	public bool IsValid()
	{
		if( m_ownerPlayer == null || m_ownerPlayer.IsDead() ){
			return false;
		}
		
		if( m_ownerPlayer.TargetObject == null || m_ownerPlayer.TargetObject.IsDead() ){
			return false;
		}
		
		Character chara = m_ownerPlayer.TargetObject as Character;
		if( chara != null && chara.HaveDebuffStatus() ){
			return true;
		}
		
		return false;
		
	}
}

// 条件なし
public class AutoSupportConditionNone : IAutoSupportCondition
{
	public void Setup(ActionSkillTable.Data.AutoSupportInfo autoSupportInfo, List<int> attackIdList)
	{
		
	}
	public void UpdatePlayers(Player ownerPlayer, Player supportPlayer)
	{
		
	}
	public bool IsValid()
	{
		// Never valid, so this condition never triggers support.
		return false;
	}
}

// 同影響効果状態にない
public class AutoSupportConditionSameBuffCount : IAutoSupportCondition
{
	private Player m_ownerPlayer;
	private List<int> conditionValueList;
	
	public void UpdatePlayers(Player ownerPlayer, Player supportPlayer)
	{
		m_ownerPlayer = ownerPlayer;
		return;
	}
	public void Setup(ActionSkillTable.Data.AutoSupportInfo autoSupportInfo, List<int> attackIdList)
	{
		conditionValueList = new List<int>();
		// Only the first attack id is read, so attackIdList must hold at least one entry.
		List<AttackTable.HitData> hitDatas = AttackTable.Datas[attackIdList[0]].hitDatas;
		for (int i = 0; i < hitDatas.Count; i++)
		{
			AttackTable.HitData data = hitDatas[i];
			// Only hits aimed at friends or at everyone are kept; other hits are skipped by
			// continue.
			switch ((Refer.AttackTarget)data.target)
			{
			case Refer.AttackTarget.All:
			case Refer.AttackTarget.Friend:
			case Refer.AttackTarget.FriendWithoutMyself:
			case Refer.AttackTarget.AllWithoutMyself:
			case Refer.AttackTarget.FriendAndReservesWithoutMyself:
				break;
			default:
				continue;
			}
			Refer.Status status = (Refer.Status)data.effect;
			// Heal statuses, SP heal, status recovery and multi-status hits are left out, so only
			// the remaining statuses are checked.
			if (InGameUtility.IsHealStatus(status) || status == Refer.Status.SpHeal || status == Refer.Status.StatusRecovery || status == Refer.Status.MultiStatusAffect)
			{
				continue;
			}
			conditionValueList.Add((int)status);
		}
	}
	public bool IsValid()
	{
		if( m_ownerPlayer == null || m_ownerPlayer.IsDead() ){
			return false;
		}

		// Valid as soon as one listed status is missing on the owner; with an empty list it never
		// triggers.
		for(int buffStatusIndex = 0; buffStatusIndex < conditionValueList.Count; buffStatusIndex++) {
			Refer.Status buffStatus = (Refer.Status)conditionValueList[buffStatusIndex];
			// 影響効果状態にかかっていない場合はある
			if(m_ownerPlayer.GetStatus(buffStatus) == null) {
				return true;
			}
		}
		
		return false;
	}
}

// Spがしきい値以下である
public class AutoSupportConditionSpLower : IAutoSupportCondition
{
	private Player m_ownerPlayer;
	private ActionSkillTable.Data.AutoSupportInfo m_autoSupportInfo;
	
	public void Setup(ActionSkillTable.Data.AutoSupportInfo autoSupportInfo, List<int> attackIdList)
	{
		m_autoSupportInfo = autoSupportInfo;
	}
	public void UpdatePlayers(Player ownerPlayer, Player supportPlayer)
	{
		m_ownerPlayer = ownerPlayer;
	}
	public bool IsValid()
	{
		if( m_ownerPlayer == null || m_ownerPlayer.IsDead() ){
			return false;
		}

		// SpRate is scaled to a percentage: 0.25 becomes 25, which passes when conditionValue is
		// 30.
		if( m_ownerPlayer.SpRate*100 <= m_autoSupportInfo.conditionValue ){
			return true;
		}
		
		return false;
	}
}

// HPがしきい値以下である
public class AutoSupportConditionHpLower : IAutoSupportCondition
{
	private Player m_ownerPlayer;
	private ActionSkillTable.Data.AutoSupportInfo m_autoSupportInfo;

	public void Setup(ActionSkillTable.Data.AutoSupportInfo autoSupportInfo, List<int> attackIdList)
	{
		m_autoSupportInfo = autoSupportInfo;
	}
	public void UpdatePlayers(Player ownerPlayer, Player supportPlayer)
	{
		m_ownerPlayer = ownerPlayer;
	}
	public bool IsValid()
	{
		if( m_ownerPlayer == null || m_ownerPlayer.IsDead() ){
			return false;
		}

		// A value equal to the threshold still passes: HpRate 0.5 with conditionValue 50 is valid.
		if( m_ownerPlayer.HpRate*100 <= m_autoSupportInfo.conditionValue ){
			return true;
		}
				
		return false;
	}
}

public class AutoSupportConditionBuffCopy : IAutoSupportCondition
{
	private Player m_ownerPlayer;
	private Player m_supportPlayer;
	private List<Refer.Status> m_copiableBuffList;

	public void UpdatePlayers(Player ownerPlayer, Player supportPlayer)
	{
		m_ownerPlayer = ownerPlayer;
		m_supportPlayer = supportPlayer;
	}
	public void Setup(ActionSkillTable.Data.AutoSupportInfo autoSupportInfo, List<int> attackIdList)
	{
		m_copiableBuffList = new List<Refer.Status>();
		// Starts from the basic enhance statuses and may add up to three more from the attack
		// data.
		m_copiableBuffList.AddRange(Character.BASIC_ENHANCE_STATUSES);

		// 発動者の影響効果状態を確認
		AttackTable.HitData hitData = null;
		foreach( AttackTable.HitData data in AttackTable.Datas[attackIdList[0]].hitDatas ){
			// Only the first hit with effect 262 is used; without one, the list stays the basic
			// set.
			if( data.effect == 262 ){
				hitData = data;
				break;
			}
		}

		if( hitData == null ){
			return;
		}

		// Each of num0, num1 and num2 is added only when it lies between 1 and 289; zero and
		// larger values are skipped.
		if( 0 < hitData.num0 && hitData.num0 < 290 ){
			m_copiableBuffList.Add( (Refer.Status)hitData.num0 );
		}

		if( 0 < hitData.num1 && hitData.num1 < 290 ){
			m_copiableBuffList.Add( (Refer.Status)hitData.num1 );
		}

		if( 0 < hitData.num2 && hitData.num2 < 290 ){
			m_copiableBuffList.Add( (Refer.Status)hitData.num2 );
		}
	}
	public bool IsValid()
	{
		if( m_ownerPlayer == null || m_ownerPlayer.IsDead() ){
			return false;
		}

		// The condition is not met while the owner is playing a skill.
		if( m_ownerPlayer.IsSkillPlaying ){
			return false;
		}

		// A DebuffHealEnhanceBlock status on the supporting player blocks the copy entirely.
		CharacterStatus charaStatus = m_supportPlayer.GetStatus(Refer.Status.DebuffHealEnhanceBlock);
		if( charaStatus != null ){
			return false;
		}

		List<Refer.Status> statusList = m_copiableBuffList;

		// Valid when some copiable status is on the owner but not yet on the supporting player.
		for( int statusIndex = 0; statusIndex < Util.Size(statusList); statusIndex++ ){
			if( m_ownerPlayer.GetStatus(statusList[statusIndex]) != null &&
				m_supportPlayer.GetStatus(statusList[statusIndex]) == null ){
				return true;
			}
		}
		
		return false;
	}
}
