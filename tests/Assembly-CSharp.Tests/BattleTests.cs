using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// The in-game battle: a quest's monster popped by CharacterManager, hits through StageObject.Damage / DamageData, death.
public class BattleTests : InGameBattleScene
{
	[Fact]
	public void PoppedMonsterTakesHitsAndDies()
	{
		Monster m = Pop(500, 10);
		Assert.IsType<LowMonster>(m);
		Assert.Contains(m, CharacterManager.I.characters);
		Assert.Equal(500, m.Hp);
		Assert.Equal(500, m.MaxHp);
		Assert.Equal(CharacterState.ID.Idle, m.StateContext.CurrentState.GetID());

		Assert.Equal(150, m.Damage(new DamageData(null, 120, 30)));
		Assert.Equal(350, m.Hp);
		Assert.False(m.IsDead());

		m.Damage(new DamageData(null, 1000, 0));
		Assert.Equal(0, m.Hp);
		Assert.True(m.IsDead());
		Assert.Equal(CharacterState.ID.Dead, m.StateContext.CurrentState.GetID());
	}

	// the effects loaded for the quest's party (UnitModel.GetEffectIds, from EffectManager.LoadQuestEffectBundles): a unit whose
	// card is not set yet adds none
	[Fact]
	public void UnitWithoutItsCardAddsNoEffectIds()
	{
		Assert.Empty(UnitModel.GetEffectIds(new System.Collections.Generic.List<UnitModel.Param> { null, new UnitModel.Param() }));
	}

	[Fact]
	public void HitsAreCappedByTheServerLimitsAndFallingOffKills()
	{
		GlobalDataManager.I.m_Player.info.damageLimitNormalToEnemy = (XorInt)100;
		GlobalDataManager.I.m_Player.info.damageLimitElementalToEnemy = (XorInt)10;
		Monster m = Pop(500, 10, 0, true);
		Assert.Equal(110, m.Damage(new DamageData(null, 120, 30)));
		Assert.Equal(390, m.Hp);

		for (int i = 0; i < 120 && m.Hp > 0; i++) EngineLoop.RunFrame();		// falls below StageObject.LOWER_LIMIT (then, dead, it is cleared)
		Assert.True(m.transform.position.y < StageObject.LOWER_LIMIT);
		Assert.Equal(0, m.Hp);
		Assert.True(m.IsDead());
	}

	// A jagger's jump: after its 0.25 s charge it moves at the speed that reaches the target in 0.3 s and stops there.
	[Fact]
	public void AJaggersJumpReachesItsTarget()
	{
		Monster m = Pop(500, 10);
		m.gameObject.AddComponent<Animation>();	// in the model's prefab
		JaggerStateJump jump = new JaggerStateJump(m);
		jump.Setup(new Vector3(6f, 0f, 0f), false);
		m.StateContext.SetState(jump);
		for (int i = 0; i < 60 && m.StateContext.CurrentState == jump; i++) EngineLoop.RunFrame();
		Assert.InRange(m.transform.position.x, 5f, 7f);
	}

	// the projectile weapons asked again once loaded and cached: nothing to load, the caller still told it is done
	[Fact]
	public void ProjectileWeaponDataAskedAgainOnceCachedCallsItsComplete()
	{
		const string path = "Data/ProjectileWeapon.json";
		GlobalDataManager.I.projectileWeapons.Add(new GlobalDataManager.ProjectileWeapon());
		System.IO.Directory.CreateDirectory(NetworkManager.CacheDirectory);
		NetworkManager.IsVersionCached(NetworkManager.GetRequestURL(path), NetworkManager.GetAssetVersion(path), out string file);
		bool kept = System.IO.File.Exists(file);
		if (!kept) System.IO.File.WriteAllBytes(file, new byte[0]);
		try
		{
			bool done = false;
			GlobalDataManager.I.LoadProjectileWeaponDataRequest(() => done = true);
			EngineLoop.RunFrame();
			Assert.True(done);
		}
		finally
		{
			if (!kept) System.IO.File.Delete(file);
		}
	}

	// the trial quest's adventure attack, once per character: a tap while the character may not use it (moving outside the area) keeps the use
	[Fact]
	public void AdventureAttackTappedWhileMovingOutsideKeepsItsOncePerCharaUse()
	{
		GameObject go = new GameObject("Player");
		go.SetActive(false);
		go.transform.parent = m_Root.transform;
		Player me = go.AddComponent<Player>();
		me.unit = new UnitModel.Param { UcId = 7 };
		me.StateContext = new StateContext<Character> { CurrentState = (IState)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(PlayerStateMoveOutside)) };
		CharacterManager.I.myChara = me;
		GameObject buttonObj = new GameObject("UI_AdventureAttackButton");
		buttonObj.SetActive(false);
		buttonObj.transform.parent = m_Root.transform;
		UI_AdventureAttackButton button = buttonObj.AddComponent<UI_AdventureAttackButton>();
		UI_AdventureAttackButton.RecastController recast = new UI_AdventureAttackButton.RecastController.RecastOncePerChara();
		BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
		typeof(UI_AdventureAttackButton).GetField("m_recast", f).SetValue(button, recast);
		typeof(UI_AdventureAttackButton).GetField("m_attack", f).SetValue(button, new UI_AdventureAttackButton.AttackController.AttackPlayer());
		typeof(UI_AdventureAttackButton).GetField("m_hit", f).SetValue(button, new AttackTable.Data { attackId = AttackId });
		Assert.Equal(1f, recast.GetRecastPercent(me));
		typeof(UI_AdventureAttackButton).GetMethod("OnClickAdventureBtn", f).Invoke(button, new object[] { buttonObj });
		Assert.Equal(1f, recast.GetRecastPercent(me));
	}

	static int Hit(Monster m, int atk, AttackTable.HitData hit)
	{
		DamageData d = new DamageData();
		d.Setup(new AttackCollision.Attack { AttackValue = atk, TeamId = -1 }, null, -1, m.defence, hit, false, false, false);
		return d.DamageValue;
	}

	[Fact]
	public void DamageOfAHitFollowsItsValueTypeAndTheDefenceSteps()
	{
		Monster m = Pop(500, 100);
		m.defence.IsInvalidCritical = true;
		Assert.Equal(80, Hit(m, 200, new AttackTable.HitData { type = (int)Refer.ValueType.Value, value = 80 }));
		Assert.Equal(50, Hit(m, 200, new AttackTable.HitData { type = (int)Refer.ValueType.MaxHpRateFix, value = 10 }));
		m.Hp = 300;
		Assert.Equal(30, Hit(m, 200, new AttackTable.HitData { type = (int)Refer.ValueType.NowHpRateFix, value = 10 }));

		// rate: (atk - defence part) / 2 times 0.95..1.05; the defence part is def/2, then 65 + (def-130)/3.5, then 85 + (def-200)/5
		AttackTable.HitData rate = new AttackTable.HitData { type = (int)Refer.ValueType.Rate, value = 100 };
		Assert.InRange(Hit(m, 200, rate), 71, 79);		// 75
		m.defence.DefenseValue = 200;
		Assert.InRange(Hit(m, 200, rate), 54, 61);		// 57.5
		m.defence.DefenseValue = 300;
		Assert.InRange(Hit(m, 200, rate), 45, 50);		// 47.5
		m.defence.DefenseValue = 100;
		m.defence.IsInvalidCritical = false;
		m.defence.IsDeterminedCritical = true;			// a critical halves the defence part
		Assert.InRange(Hit(m, 200, rate), 83, 92);		// 87.5
	}

	// a bullet whose attack's next hit is its propagation (radius, count): the bullet hits with its own hit, the monsters
	// near the one it hit take the propagation's hit 0.3 s later
	[Fact]
	public void PropagationBulletHitsWithItsOwnHitAndSpreadsTheNextOne()
	{
		Monster hit = Pop(500, 10);
		Monster near = Pop(500, 10);
		Monster shooter = Pop(500, 10);
		near.transform.position = new Vector3(3f, 0f, 0f);
		shooter.transform.position = new Vector3(-20f, 0f, 0f);
		hit.gameObject.layer = near.gameObject.layer = LayerMask.NameToLayer("Monster");	// as their prefab
		AttackTable.Data a = new AttackTable.Data { attackId = AttackId };
		a.hitDatas.Add(new AttackTable.HitData { attackId = AttackId, orderId = 0, type = (int)Refer.ValueType.Value, value = 80, target = (int)Refer.AttackTarget.All });
		a.hitDatas.Add(new AttackTable.HitData { attackId = AttackId, orderId = 1, type = (int)Refer.ValueType.Value, value = 20, target = (int)Refer.AttackTarget.All, num0 = 5, num1 = 3 });
		AttackTable.Datas[AttackId] = a;
		m_Root.AddComponent<ProjectileWeaponManager>();
		m_Root.AddComponent<StageManager>();
		GlobalDataManager.ProjectileWeapon weapon = new GlobalDataManager.ProjectileWeapon { bid = 77003, pid = -1, sn = "PropagationBullet", lt = 5f };
		weapon.bs.Add(new GlobalDataManager.ProjectileWeapon.Burst { o = 9 });	// a burst with no hit of its own
		GlobalDataManager.I.projectileWeapons.Add(weapon);
		InGameManager.I.objectRoot = m_Root;		// the scene's root of the field's objects
		shooter.Shoot(a.hitDatas[0], 77003, 0f, Vector3.zero, Quaternion.identity, 100, 100, shooter.transform);	// with no prefab: made at the field's origin, on the monster
		EngineLoop.RunFrames(30);
		Assert.Equal(420, hit.Hp);
		Assert.Equal(480, near.Hp);
	}
}

// The managers the Common and InGame scenes hold, with the player data the server gave before the quest.
public abstract class InGameBattleScene : IDisposable
{
	internal const int MonsterId = 1230;	// small size, no own Monster_0123 script: a LowMonster
	internal const int AttackId = 900;
	protected readonly GameObject m_Root = new GameObject("InGame");
	readonly System.Collections.Generic.List<Monster> m_Popped = new System.Collections.Generic.List<Monster>();

	protected InGameBattleScene()
	{
		m_Root.SetActive(false);
		m_Root.AddComponent<NetworkManager>();
		GlobalDataManager gdm = m_Root.AddComponent<GlobalDataManager>();
		foreach (Type t in new[] { typeof(ResourceManager), typeof(TimeManager), typeof(SoundManager), typeof(CachedObjectManager),
			typeof(EffectManager), typeof(ValnetixWebSocket), typeof(CoopManager), typeof(CharacterManager) })
			m_Root.AddComponent(t);
		InGameManager igm = m_Root.AddComponent<InGameManager>();
		gdm.m_CurrentGeneratedQuest = new QuestGenerateModel.Param();
		gdm.m_CurrentArea = new AreaModel.Param();
		GameObject ui = new GameObject("UI_InGame");	// the in-game UI without its damage font factory
		ui.SetActive(false);
		ui.transform.parent = m_Root.transform;
		typeof(InGameManager).GetProperty("InGameUI").SetValue(igm, ui.AddComponent<UI_InGame>());
		m_Root.SetActive(true);
		// after the manager's Awake: on a device with no save yet it starts a new player (GlobalDataManager.CreateSaveData)
		gdm.m_Player.decks.Add(new DeckModel.Param());
		gdm.m_Player.status = new UserStatusModel.Param();
		gdm.m_Player.info = new UserInfoModel.Param();
		gdm.m_Config.volumeSe = 0f;		// SE off (no sound bundle)
		EngineLoop.RunFrame();
	}

	public void Dispose()
	{
		MonsterTable.Datas.Remove(MonsterId);
		AttackTable.Datas.Remove(AttackId);
		UnityEngine.Object.Destroy(m_Root);
		foreach (Monster m in m_Popped) if (m) UnityEngine.Object.Destroy(m.gameObject);	// popped at the scene's top
		EngineLoop.RunFrame();
	}

	// the quest's monster table row and enemy, its prefab downloaded, popped as EnemySpawnPoint does
	protected Monster Pop(int hp, int def, int poisonBlock = 0, bool gravity = false)
	{
		MonsterTable.Datas[MonsterId] = new MonsterTable.Data { monsterId = MonsterId, modelId = MonsterId, poison = poisonBlock };
		string path = AssetModel.Monster.GetAssetPath(MonsterId);
		typeof(ResourceManager).GetMethod("AddAsset", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(ResourceManager.I,
			new object[] { path, new AssetModel { asset = Resources.Load(path) }, m_Root });
		QuestGenerateModel.Stage.EnemyParam param = new QuestGenerateModel.Stage.EnemyParam {
			monsterId = (XorInt)MonsterId, hp = (XorInt)hp, atk = (XorInt)50, def = (XorInt)def, ai = (XorInt)(-1), scale = 1f };
		InGameManager.Enemy enemy = new InGameManager.Enemy(param, new QuestGenerateModel.Stage.Enemy { id = 1 });
		Monster m = (Monster)CharacterManager.I.PopEnemyMonsterCharacter(enemy, Vector3.zero, Quaternion.identity);
		m_Popped.Add(m);
		m.statusTransform = m.transform;	// set in the prefab
		m.IsGravity = gravity;				// no ground here
		EngineLoop.RunFrame();
		return m;
	}

	// a hit of the attack table carrying a status (value and seconds in tenths), given as Character.SetupStatus gives it
	protected static CharacterStatus Afflict(Character c, Refer.Status status, int value10, int seconds10)
	{
		AttackTable.Data a = new AttackTable.Data { attackId = AttackId };
		a.hitDatas.Add(new AttackTable.HitData { attackId = AttackId, effect = (int)status, type = (int)Refer.ValueType.Rate10, num0 = value10, num1 = seconds10 });
		AttackTable.Datas[AttackId] = a;
		return c.SetupStatus(null, 0f, AttackId, 0, false, -1);
	}
}
