/*
 * Unit tests that drive StatusEffectEnhancer and RejectBurstParam directly, with no scene, and
 * read back their sums, caps, phases and resets.
 */
using System.Collections.Generic;
using Xunit;

// StatusEffectEnhancer and RejectBurstParam: battle values that add up, cap and step through phases.
public class BattleParamTests
{
	/// <summary>
	/// Builds one enhancer entry: the status it raises, the slot index, the amount added and its
	/// cap.
	/// </summary>
	static StatusEffectEnhancer.Param P(int status, int index, int add, int max)
	{
		return new StatusEffectEnhancer.Param { status = status, index = index, addValue = add, maxValue = max };
	}

	[Fact]
	public void EnhancerAddsUpAndKeepsTheLowestCap()
	{
		StatusEffectEnhancer e = new StatusEffectEnhancer();
		e.ApplyParam(P(1, 0, 30, 100));
		e.ApplyParam(P(1, 0, 20, 80));
		// Adds to one status and slot are summed: 10 + 30 + 20 = 60, while 40 + 50 = 90 is held at
		// 80, the lower of the two caps.
		Assert.Equal(60, e.GetEnhancedValue(1, 10, 0));
		Assert.Equal(80, e.GetEnhancedValue(1, 40, 0));

		e.ApplyParam(P(2, 1, -50, 100));
		Assert.Equal(0, e.GetEnhancedValue(2, 20, 1));		// never below zero
		Assert.Equal(20, e.GetEnhancedValue(2, 20, 0));		// other slot untouched
		Assert.Equal(20, e.GetEnhancedValue(3, 20, 0));		// unknown status
		Assert.False(e.HasEnhancementValue(3));
	}

	[Fact]
	public void RejectBurstStoresDamageUntilActivatedAndResetsOnEnd()
	{
		RejectBurstParam r = new RejectBurstParam(new List<RejectBurstParam.PhaseParam> {
			new RejectBurstParam.PhaseParam { damageMax = 0, damageRate = 1f },
			new RejectBurstParam.PhaseParam { damageMax = 100, damageRate = 2f },
			new RejectBurstParam.PhaseParam { damageMax = 300, damageRate = 4f },
		});
		// 150 passes phase 1's threshold of 100 but not phase 2's 300, so the phase is 1, while
		// the rate stays 0 until Setup.
		r.AddDamage(150);
		Assert.Equal(1, r.GetCurrentPhase());
		Assert.Equal(0f, r.GetDamageRate());	// not active yet

		r.Setup();
		r.AddDamage(100);						// ignored while active
		Assert.Equal(1f, r.GetDamageRate(), 3);	// 2 * 150 / 300

		r.End();
		Assert.Equal(0, r.GetCurrentPhase());
		r.AddDamage(100);
		r.AddDamage(500);
		Assert.Equal(2, r.GetCurrentPhase());
		Assert.True(r.IsAccumulationMaxDamage());
	}
}
