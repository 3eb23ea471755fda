/*
 * Checks how element and weapon resistance values are capped, sorted and split into weak points
 * (below zero) and resistances (above zero), with zero counting as neither.
 */
using Xunit;

// AttributeBlock (ElementBlock.cs) and WeaponAttributeBlock: element / weapon resistances and weak points.
public class AttributeBlockTests
{
	[Fact]
	public void ElementWeakPointsSortLowestFirst()
	{
		AttributeBlock b = new AttributeBlock();
		b.FireBlock = 150;
		b.WaterBlock = -20;
		b.ThunderBlock = 10;
		b.DarkBlock = 10;
		b.LightBlock = 0;
		// The setter caps 150 at Max.
		Assert.Equal(AttributeBlock.Max, b.FireBlock);

		// ties keep fire, water, thunder, dark, light order
		int[] order = b.GetLowBlock().ConvertAll(p => p.elemType).ToArray();
		// Water -20, light 0, thunder and dark 10, fire Max, so the element ids come out 2, 5, 3,
		// 4, 1.
		Assert.Equal(new[] { 2, 5, 3, 4, 1 }, order);
		Assert.Equal(new[] { 2 }, b.GetWeakPointList().ToArray());
		Assert.Equal(new[] { 1, 3, 4 }, b.GetResistanceList().ToArray());
		Assert.False(b.IsAllResistance());
	}

	[Fact]
	public void WeaponBlockOfOtherAttributesIsTheMonsterBlock()
	{
		WeaponAttributeBlock w = new WeaponAttributeBlock { SlashBlock = 10, BeatBlock = -5, StabBlock = 0, MagicBlock = 3, MonsterBlock = -1 };
		Assert.Equal(-1, w.BlockValue(Refer.WeaponAttribute.Monster));
		// None has no field of its own, so it reads the Monster value.
		Assert.Equal(-1, w.BlockValue(Refer.WeaponAttribute.None));
		Assert.Equal(new[] { (int)Refer.WeaponAttribute.Beat, (int)Refer.WeaponAttribute.Monster }, w.GetWeakPointList().ToArray());
	}
}
