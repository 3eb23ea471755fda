/*
 * Runs a boss that switches its defence data by id at run time and can gain or lose a status
 * block. It adds its "Root" transform as a shadow and reports a fixed set of three barrier effect
 * ids.
 */
using UnityEngine;

public class Monster_2146 : BossMonster
{
	private static readonly string[] execActionObjectName = new string[11]
	{
		"SetTargetable",
		"SetHitMode",
		"SetNodeActive",
		"Visible",
		"SetupRotateSpeed",
		"SetupDefenceDataParam",
		"SetStatusBlock",
		"RemoveStatusBlock",
		"EndBarrierSafely",
		"BGM\u518d\u751f\uff08\u540c\u30ad\u30e3\u30e9\u3067\u505c\u6b62\u53ef\u80fd\uff09",
		"BGM\u505c\u6b62\uff08\u540c\u30ad\u30e3\u30e9\u3067\u505c\u6b62\u53ef\u80fd\uff09"
	};

	public override string[] ForceExecActionObjectName()
	{
		return execActionObjectName;
	}

	protected override void SetupShadow()
	{
		Transform rootTransform = SearchTransform("Root");
		if (rootTransform != null)
		{
			shadows.Add(rootTransform.gameObject);
		}
		base.SetupShadow(1.25f);
	}

	public override int[] GetBarrierEffectIds()
	{
		return new int[3]
		{
			1950,
			1951,
			1952
		};
	}

	public override MonsterTable.Data GetMonsterData()
	{
		DefenceDataParam defenceDataParam = GetDefenceDataParam(defenceDataParamCurrentKey);
		if (defenceDataParam != null)
		{
			return defenceDataParam.MonsterData;
		}
		return base.GetMonsterData();
	}

	/// <summary>
	/// Sets the current key first, so GetMonsterData reads the new entry when the defence values
	/// are recreated. The key and cluster id are the same number.
	/// </summary>
	private void SetupDefenceDataParam(int id)
	{
		int clusterID = id;
		SetDefenceDataParamCurrentKey(id);
		SetupDefenceDataParam(id, clusterID);
		defence = Character.CreateDefenceParam(this, GetMonsterData(), stageEnemyData);
	}

	/// <summary>
	/// Expects two boxed ints in args, copied to num0 and num1 of a block hit applied to this
	/// monster.
	/// </summary>
	protected void AddStatusBlock(object[] args)
	{
		QuestGenerateModel.Attack.HitInfo hitInfo = new QuestGenerateModel.Attack.HitInfo();
		hitInfo.effect = 245;
		hitInfo.num0 = (int)args[0];
		hitInfo.num1 = (int)args[1];
		QuestGenerateModel.Attack.HitInfo blockHitInfo = hitInfo;
		AttackTable.HitData hitData = new AttackTable.HitData(blockHitInfo);
		CharacterStatus characterStatus = SetupStatusImpl(this, hitData);
		AddStatus(characterStatus);
	}

	protected void RemoveStatusBlock()
	{
		// Ends the running block status before removing it. Does nothing when none is active.
		CharacterStatus status = GetStatus(Refer.Status.StatusBlock);
		if (status != null)
		{
			status.End();
			RemoveStatus(Refer.Status.StatusBlock);
		}
	}
}
