/*
 * Models a horn body region that, while a weak flag is set, takes damage against a second defence
 * profile instead of its own. SetWeakDefence toggles the flag and a marker effect.
 * SetupWeakDefence builds the profile once, from this region's own defence plus block values from
 * a related stage enemy's table entry. UpdateParameter keeps the defence values of the two
 * profiles equal.
 */
using UnityEngine;
using System.Collections.Generic;

public class Monster_2043 : Monster_Behigon.BodyRegion
{
	/// <summary>
	/// Changed only by SetWeakDefence; it takes effect only after SetupWeakDefence has built
	/// weakDefence.
	/// </summary>
	private bool isWeekDefence = false;
	private StageObject.Defence weakDefence;

    protected override void Awake()
    {
        base.Awake();
        myType = Monster_Behigon.eClusterIdType.B_Horn;
    }

	/// <summary>
	/// The effect is stopped first on every call, so passing false removes it and passing true
	/// plays exactly one.
	/// </summary>
	public void SetWeakDefence( bool enable )
	{
		isWeekDefence = enable;
		
		// エフェクトつける
		StopEffect( Effect.BehemothHornWeakMaker );
		if ( enable )
		{
			PlayEffect( Effect.BehemothHornWeakMaker, string.Empty, Vector3.zero );
		}
	}

	/// <summary>
	/// Either path passes false for the back-attack argument.
	/// </summary>
	protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
	{
		if (!isWeekDefence || weakDefence == null)
		{
        	return base.CreateDamageData(hitObj, ac, false);
		}

        DamageData data = ac.CreateDamageData(this.weakDefence, false);
        data.HitObjName = hitObj.name;
		return data;
	}

	
	/// <summary>
	/// Unlike the breast region, no head region is required here; any failed check returns without
	/// building, so a later call may retry.
	/// </summary>
	public void SetupWeakDefence()
	{
		if ( weakDefence != null )
		{
			return;
		}
		
		if ( stageEnemyData == null )
		{
			return;
		}
		
		if ( parentMonster == null )
		{
			return;
		}
		
		// The first stage whose enemy list holds this region's entry is searched.
		InGameManager.Stage stage = null;
		foreach ( KeyValuePair<int, InGameManager.Stage> pair in Singleton<InGameManager>.I.stages )
		{
			if ( pair.Value.enemies.Contains( stageEnemyData ) )
			{
				stage = pair.Value;
				break;
			}
		}
		
		if ( stage == null )
		{
			return;
		}
		
		// Selects the entry with the same group, a clusterId three higher and an appear value of
		// 6.
		InGameManager.Enemy enemy = stage.enemies.Find( (InGameManager.Enemy o) =>
		{
			return o.data.group == this.stageEnemyData.data.group
				&& o.data.clusterId == this.stageEnemyData.data.clusterId + 3
				&& o.data.appear == 6;	// 出現カウント系ではなく、直接指定
		});
		if ( enemy == null )
		{
			return;
		}
		
		MonsterTable.Data slaveData = MonsterTable.Datas[ (int) enemy.param.monsterId ];
		if ( slaveData == null )
		{
			return;
		}

		// Its weapon, element and debuff blocks come from the related table entry; its defence
		// identity, value, element immunity and ailment blocks come from this region.
		this.weakDefence = new StageObject.Defence();
		this.weakDefence.defencer = this.defence.defencer;
        this.weakDefence.DefenseValue = this.defence.DefenseValue;

        this.weakDefence.WeaponAttributeBlock.SlashBlock = slaveData.slashBlock;
        this.weakDefence.WeaponAttributeBlock.BeatBlock = slaveData.beatBlock;
        this.weakDefence.WeaponAttributeBlock.StabBlock = slaveData.stabBlock;
        this.weakDefence.WeaponAttributeBlock.MagicBlock = slaveData.magicBlock;
        this.weakDefence.WeaponAttributeBlock.MonsterBlock = slaveData.monsterBlock;

        this.weakDefence.AttributeBlock.FireBlock = slaveData.fireBlock;
        this.weakDefence.AttributeBlock.WaterBlock = slaveData.waterBlock;
        this.weakDefence.AttributeBlock.ThunderBlock = slaveData.thunderBlock;
        this.weakDefence.AttributeBlock.DarkBlock = slaveData.darkBlock;
        this.weakDefence.AttributeBlock.LightBlock = slaveData.lightBlock;

        this.weakDefence.ElementInvalid.IsFireInvalid = this.defence.ElementInvalid.IsFireInvalid;
        this.weakDefence.ElementInvalid.IsWaterInvalid = this.defence.ElementInvalid.IsWaterInvalid;
        this.weakDefence.ElementInvalid.IsThunderInvalid = this.defence.ElementInvalid.IsThunderInvalid;

        this.weakDefence.StatusAilmentsBlock.Copy( this.defence.StatusAilmentsBlock );

        this.weakDefence.StatusDebuffBlock.atkDown       = slaveData.atkDown;
        this.weakDefence.StatusDebuffBlock.defDown       = slaveData.defDown;
        this.weakDefence.StatusDebuffBlock.allElementDown = slaveData.elementDown;
        this.weakDefence.StatusDebuffBlock.sprDown       = slaveData.sprDown;
        this.weakDefence.StatusDebuffBlock.allStatusDown = slaveData.statusDown;
        this.weakDefence.StatusDebuffBlock.paramDown     = slaveData.paramDown;
        this.weakDefence.StatusDebuffBlock.weakBlockDown   = slaveData.weakDown;
	}
	
	/// <summary>
	/// Keeps the weak profile's defence value equal to the region's value after each refresh.
	/// </summary>
	protected override void UpdateParameter()
	{
		base.UpdateParameter();
		
		if ( weakDefence != null )
		{
			weakDefence.DefenseValue = defence.DefenseValue;
		}
	}
}
