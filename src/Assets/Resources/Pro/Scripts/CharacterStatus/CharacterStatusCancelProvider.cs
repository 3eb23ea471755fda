/*
 * Holds cancel flags for a status and ends that status on knockdown or on a hit. The flags come
 * from GetCancelTypeFromInt. Update checks for knockdown only on an original or standalone owner.
 * OnDamage ends the status on any hit when the Hit flag is set, and IsCancel reports the Normal
 * flag.
 */
using UnityEngine;

public class CharacterStatusCancelProvider
{
	public struct CancelType
	{
		public const int None = 0;
		public const int Normal = 1 << 0;
		public const int Hit = 1 << 1;
		public const int KnockDown = 1 << 2;
	}

	private CharacterStatus m_status;
	private int m_cancelType;

	public void Setup(CharacterStatus status, int cancelType)
	{
		m_status = status;
		m_cancelType = cancelType;

	}

	public static int GetCancelTypeFromInt(int num)
	{
		// Each decimal digit d sets bit d-1. For example, 23 gives KnockDown|Hit = 6, 1 gives
		// Normal, -1 gives Normal and 0 gives None.
		int type = (num == -1 ? CancelType.Normal : CancelType.None);
		for(; num > 0; num /= 10)
		{
			type |= (1 << (num % 10 - 1));
		}
		return type;
	}

	public bool IsCancel()
	{
		return ((m_cancelType & CancelType.Normal) != 0);
	}

	public void Update()
	{
		if(m_status == null || m_status.owner == null) { return; }
		
		// 自分を伴ってPartyMemberもUpdate通っちゃうので、回避.
		if(!m_status.owner.IsOriginal && !m_status.owner.IsStandalone) { return; }

		if((m_cancelType & CancelType.KnockDown) != 0 && m_status.owner.IsKnockDownState())
		{
			m_status.End();
		}
	}


	public void OnDamage(DamageData damageData)
	{
		if(m_status == null || m_status.owner == null) { return; }
		
		// Unlike Update, a hit ends the status on any copy of the owner, not only an original or
		// standalone one.
		if((m_cancelType & CancelType.Hit) != 0)
		{
			m_status.End();
		}
	}

}
