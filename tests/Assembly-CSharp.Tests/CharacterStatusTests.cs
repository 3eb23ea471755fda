/*
 * Tests how a monster or player is given a CharacterStatus through an attack table entry that
 * Character.SetupStatus reads, or through the scene's Afflict helper, and how the status then
 * behaves. The monster's poison resistance and its defence's IsPreventStatusAilments flag decide
 * whether an ailment is given at all. Timed statuses are driven frame by frame through EngineLoop
 * until they end. Giving a status again returns the same instance, refreshing its time or its
 * spawned children. Each test writes its table under AttackId in the static AttackTable.Datas.
 */
using UnityEngine;
using Xunit;

// CharacterStatus on a monster: given through Character.SetupStatus, blocked by its resistances, ticking and running out.
public class CharacterStatusTests : InGameBattleScene
{
	[Fact]
	public void PoisonNeedsAnOpenResistanceThenTicksUntilItRunsOut()
	{
		Monster m = Pop(500, 10, 0);
		Assert.Null(Afflict(m, Refer.Status.Poison, 70, 25));		// poison resistance 0: immune
		// Setting a block value alone is not enough: while IsPreventStatusAilments is true the
		// poison is still refused.
		m.defence.StatusAilmentsBlock.SetBlockValue(Refer.AbnormalState.Poison, 100);
		m.defence.IsPreventStatusAilments = true;
		Assert.Null(Afflict(m, Refer.Status.Poison, 70, 25));
		Assert.False(m.HaveBadStatus());

		m.defence.IsPreventStatusAilments = false;
		CharacterStatus poison = Afflict(m, Refer.Status.Poison, 70, 25);	// 7 a second for 2.5 s
		Assert.IsType<CharacterStatusPoison>(poison);
		Assert.Same(poison, m.GetStatus(Refer.Status.Poison));
		Assert.True(poison.IsBad());
		Assert.True(m.HaveBadStatus());

		// At 60 frames a second, 140 frames is about 2.33 s, so two ticks of 7 have landed: 500 -
		// 14 = 486.
		EngineLoop.RunFrames(140);
		Assert.Equal(486, m.Hp);
		Assert.Same(poison, m.GetStatus(Refer.Status.Poison));
		// 20 more frames reach about 2.67 s, past the 2.5 s duration, so the status is removed
		// with no third tick.
		EngineLoop.RunFrames(20);
		Assert.Null(m.GetStatus(Refer.Status.Poison));
		Assert.False(m.HaveBadStatus());
		Assert.Equal(486, m.Hp);
	}

	[Fact]
	public void MultiBuffKeepsTheOtherStatusesWhenOneOfItsBuffsIsNotGiven()
	{
		Monster m = Pop(500, 10, 0);	// poison resistance 0: the multi buff's poison is not given
		CharacterStatus up = Afflict(m, Refer.Status.AtkUp, 300, 50);
		AttackTable.Data a = new AttackTable.Data { attackId = AttackId };
		// The MultiBuff row's num2 of 2 goes with the two rows after it, which become
		// ContainedBuffs[0] and ContainedBuffs[1] in that order.
		a.hitDatas.Add(new AttackTable.HitData { attackId = AttackId, orderId = 0, effect = (int)Refer.Status.MultiBuff, num1 = 50, num2 = 2 });
		a.hitDatas.Add(new AttackTable.HitData { attackId = AttackId, effect = (int)Refer.Status.Poison, type = (int)Refer.ValueType.Rate10, num0 = 70, num1 = 25 });
		a.hitDatas.Add(new AttackTable.HitData { attackId = AttackId, effect = (int)Refer.Status.DefUp, type = (int)Refer.ValueType.Rate10, num0 = 200, num1 = 50 });
		AttackTable.Datas[AttackId] = a;
		// SetupStatus is called with no attacker and the AttackId row, as an attack hit would be.
		CharacterStatusMultiBuff multi = Assert.IsType<CharacterStatusMultiBuff>(m.SetupStatus(null, 0f, AttackId, 0, false, -1));
		// The refused poison leaves a null slot rather than shifting DefUp down to index 0.
		Assert.Null(multi.ContainedBuffs[0]);
		Assert.IsType<CharacterStatusDefUp>(multi.ContainedBuffs[1]);
		Assert.Same(up, m.GetStatus(Refer.Status.AtkUp));
		Assert.Same(multi, m.GetStatus(Refer.Status.MultiBuff));
		Assert.True(multi.OnActionSkillFinish(null));	// the buff not given is passed over
	}

	[Fact]
	public void DefUpOnAPlayerAddsItsBonusForTheCardsAttribute()
	{
		GameObject go = new GameObject("Player");
		go.transform.parent = m_Root.transform;
		Player p = go.AddComponent<Player>();
		// The card's elementType of 3 is the attribute the row's statVal bonus is paid for.
		p.unit = new UnitModel.Param { Card = new CardModel.Param { elementType = 3, tribeType1 = 5 } };
		AttackTable.Data a = new AttackTable.Data { attackId = AttackId };
		a.hitDatas.Add(new AttackTable.HitData { attackId = AttackId, effect = (int)Refer.Status.DefUp, type = (int)Refer.ValueType.Rate10,
			num0 = 200, num1 = 50, statVal1 = 300, statVal2 = 30 });	// +30 for attribute 3
		AttackTable.Datas[AttackId] = a;
		CharacterStatus up = p.SetupStatus(null, 0f, AttackId, 0, false, -1);
		Assert.IsType<CharacterStatusDefUp>(up);
		// The rate is compared to three decimal places, so float rounding does not fail the test.
		Assert.Equal(0.5f, up.GetRate(), 3);
	}

	[Fact]
	public void BuffIsNotBadAndGivingItAgainRestartsItsTime()
	{
		Monster m = Pop(500, 10, 0);
		CharacterStatus up = Afflict(m, Refer.Status.AtkUp, 300, 50);	// no resistance asked for a buff
		Assert.IsType<CharacterStatusAtkUp>(up);
		Assert.False(up.IsBad());
		Assert.False(m.HaveBadStatus());

		// 180 frames is 3 s of the 5 s buff; giving it again returns the same component and
		// restarts its 5 s.
		EngineLoop.RunFrames(180);
		Assert.Same(up, Afflict(m, Refer.Status.AtkUp, 300, 50));
		EngineLoop.RunFrames(180);		// 6 s after the first: alive on the second's time
		Assert.Same(up, m.GetStatus(Refer.Status.AtkUp));
		// 150 more frames reach 8.5 s after the first give, past the restarted end at 8 s, and the
		// component is removed.
		EngineLoop.RunFrames(150);
		Assert.Null(m.GetStatus(Refer.Status.AtkUp));
		Assert.Empty(m.GetComponents<CharacterStatus>());
	}

	// the orbiting mines given again with fewer: the mines over the new count go too
	[Fact]
	public void ShadowCloneRoundGivenAgainWithFewerMinesLeavesNoneOver()
	{
		Monster m = Pop(500, 10, 0);
		m.stageEnemyData = new InGameManager.Enemy(new QuestGenerateModel.Stage.EnemyParam { scale = 1f }, new QuestGenerateModel.Stage.Enemy());	// as EnemySpawnPoint sets it
		string path = AssetModel.Effect.GetAssetPath(1);	// the mine's effect, downloaded
		// The non-public ResourceManager.AddAsset is called by reflection so the mine effect
		// counts as loaded without a download.
		typeof(ResourceManager).GetMethod("AddAsset", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(ResourceManager.I,
			new object[] { path, new AssetModel { asset = Resources.Load(path) }, m_Root });
		AttackTable.Data a = new AttackTable.Data { attackId = AttackId };
		a.hitDatas.Add(new AttackTable.HitData { attackId = AttackId, effect = (int)Refer.Status.ShadowCloneRound, num0 = 1, num1 = 50, num2 = 4, value = 100 });
		a.hitDatas.Add(new AttackTable.HitData { attackId = AttackId, orderId = 1 });
		AttackTable.Datas[AttackId] = a;
		CharacterStatus round = m.SetupStatus(null, 0f, AttackId, 0, false, -1);
		Assert.IsType<CharacterStatusShadowCloneRound>(round);
		// One frame lets the status spawn its ShadowCloneRound children.
		EngineLoop.RunFrame();
		Assert.Equal(4, m.GetComponentsInChildren<ShadowCloneRound>().Length);
		// The table row is changed in place, so the next SetupStatus reads a count of 2.
		a.hitDatas[0].num2 = 2;
		Assert.Same(round, m.SetupStatus(null, 0f, AttackId, 0, false, -1));
		// The frame lets Unity finish destroying the surplus mines before they are counted.
		EngineLoop.RunFrame();
		Assert.Equal(2, m.GetComponentsInChildren<ShadowCloneRound>().Length);
	}

	// the same for the chasing clones, their own DestroyMine
	[Fact]
	public void ShadowCloneChaseGivenAgainWithFewerClonesLeavesNoneOver()
	{
		Monster m = Pop(500, 10, 0);
		m.stageEnemyData = new InGameManager.Enemy(new QuestGenerateModel.Stage.EnemyParam { scale = 1f }, new QuestGenerateModel.Stage.Enemy());
		string path = AssetModel.Effect.GetAssetPath(1);
		typeof(ResourceManager).GetMethod("AddAsset", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(ResourceManager.I,
			new object[] { path, new AssetModel { asset = Resources.Load(path) }, m_Root });
		// The chase clones need a ProjectileWeaponManager and a projectile weapon whose bid
		// matches the row's value of 77001.
		m_Root.AddComponent<ProjectileWeaponManager>();
		GlobalDataManager.I.projectileWeapons.Add(new GlobalDataManager.ProjectileWeapon { bid = 77001 });
		AttackTable.Data a = new AttackTable.Data { attackId = AttackId };
		a.hitDatas.Add(new AttackTable.HitData { attackId = AttackId, effect = (int)Refer.Status.ShadowCloneChase, num0 = 1, num1 = 50, num2 = 50, statVal1 = 4, value = 77001 });
		a.hitDatas.Add(new AttackTable.HitData { attackId = AttackId, orderId = 1 });
		AttackTable.Datas[AttackId] = a;
		CharacterStatus chase = m.SetupStatus(null, 0f, AttackId, 0, false, -1);
		Assert.IsType<CharacterStatusShadowCloneChase>(chase);
		EngineLoop.RunFrame();
		Assert.Equal(4, m.GetComponentsInChildren<ShadowCloneChase>().Length);
		// For the chase status the clone count is statVal1, not num2 as for the round mines.
		a.hitDatas[0].statVal1 = 2;
		Assert.Same(chase, m.SetupStatus(null, 0f, AttackId, 0, false, -1));
		EngineLoop.RunFrame();
		Assert.Equal(2, m.GetComponentsInChildren<ShadowCloneChase>().Length);
	}
}
