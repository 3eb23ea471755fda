/*
 * Adds a BlockParam to the owner that lists status kinds to block, read from the hit entries that
 * follow this one in the same attack, and removes it again in PreDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterStatusBlockParam : CharacterStatus
{
	private BlockParam m_blockParam = new BlockParam();

	public override void Setup( Character owner, AttackTable.HitData hit )
	{
		statusId = (int)Refer.Status.BlockParam;

		// 無効化するStatusを登録しておく.
		if(AttackTable.Datas.ContainsKey(hit.attackId))
		{
			var list = new List<Refer.Status>(hit.num2);
			var srcList = AttackTable.Datas[hit.attackId].hitDatas;

			// Reads the next num2 hit entries, taking each entry's num0 as a status. For example,
			// orderId 2 and num2 3 read entries 3 to 5. If that range runs past the list, the list
			// stays empty.
			int x = hit.orderId + 1;
			int length = x + hit.num2;
			if(x < length && length <= Util.Size(srcList))
			{
				for(; x < length; ++x)
				{
					list.Add((Refer.Status)srcList[x].num0);
				}
			}
			m_blockParam.Setup(owner, list.ToArray());
		}
		// The BlockParam is added even when the attack id is not in the table, in which case its
		// own Setup was never called.
		owner.BlockParams.Add(m_blockParam);
		
		base.Setup( owner, hit, hit.num0);
	}
	public override void PreDestroy()
	{
		owner.BlockParams.Remove(m_blockParam);
		// The end effect num0 + 1 plays only when the timer has run out, not when the status is
		// removed early.
		if(hit.num0 > 0 && timer <= 0f)
		{
			CharacterUtility.PlayEffectSimple(owner, hit.num0 + 1);
		}
	}
	public override bool IsBad() { return false; }
	public override bool IsCancel() { return false; }
}
