/*
 * Two tests attach GetHP, IsBadStatus and CheckState conditions to an AIRuntimeController on a
 * spawned monster, call OnEnter on each, then check Validate as damage and poison change that
 * monster. The second test shows that a condition naming the AI parameter "Target" validates only
 * once the parameter holds an object and OnEnter runs again.
 */
using AISystem;
using Xunit;

// AI transition conditions (AISystem GetHP, IsBadStatus, CheckState) read on the monster they run on through a fight.
public class AIConditionTests : InGameBattleScene
{
	[Fact]
	public void ConditionsFollowTheMonsterThroughAFight()
	{
		Monster m = Pop(400, 10, 100);
		AIRuntimeController ai = m.gameObject.AddComponent<AIRuntimeController>();
		// Rate compares the percent of HP left. 300 of 400 is 75, which is not under 50; 150 is
		// 37.5, so the condition turns true.
		GetHP belowHalf = new GetHP { comparer = FloatComparer.Less, valueType = ValueType.Rate, value = 50 };
		GetHP from300 = new GetHP { who = "Owner", comparer = FloatComparer.GreaterEqual, valueType = ValueType.Value, value = 300 };
		IsBadStatus healthy = new IsBadStatus { equals = false };
		CheckState dead = new CheckState { state = Character.StateID.Dead };
		foreach (BaseCondition c in new BaseCondition[] { belowHalf, from300, healthy, dead })
		{
			c.owner = ai;
			c.OnEnter();
		}
		Assert.False(belowHalf.Validate());
		Assert.True(from300.Validate());
		Assert.True(healthy.Validate());
		Assert.False(dead.Validate());

		m.Damage(new DamageData(null, 100, 0));		// 300 (75 %)
		Assert.False(belowHalf.Validate());
		Assert.True(from300.Validate());
		m.Damage(new DamageData(null, 150, 0));		// 150 (37.5 %)
		Assert.True(belowHalf.Validate());
		Assert.False(from300.Validate());

		Afflict(m, Refer.Status.Poison, 10, 100);
		Assert.False(healthy.Validate());
		// The 500 damage is more than the 150 left, so the monster reaches the Dead state.
		m.Damage(new DamageData(null, 500, 0));
		Assert.True(dead.Validate());
	}

	[Fact]
	public void ConditionOnATargetNotYetFoundWaitsForIt()
	{
		Monster m = Pop(400, 10, 100);
		AIRuntimeController ai = m.gameObject.AddComponent<AIRuntimeController>();
		ai.controller = UnityEngine.ScriptableObject.CreateInstance<AIController>();
		GameObjectParameter target = UnityEngine.ScriptableObject.CreateInstance<GameObjectParameter>();
		target.name = "Target";
		ai.controller.parameters.Add(target);
		CheckState idle = new CheckState { who = "Target", state = Character.StateID.Idle, owner = ai };

		idle.OnEnter();		// no target yet
		Assert.False(idle.Validate());

		target.Value = m.gameObject;
		// OnEnter is called again after the parameter is set, and Validate is checked only after
		// that call.
		idle.OnEnter();
		Assert.True(idle.Validate());
	}
}
