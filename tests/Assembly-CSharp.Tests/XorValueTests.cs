using System.Collections.Generic;
using UnityEngine;
using Xunit;

// XorInt / XorFloat / sInt: values kept masked in memory that count like plain numbers; IntKeyDictionary.
public class XorValueTests
{
	[Fact]
	public void MaskedValuesCountLikePlainOnes()
	{
		XorInt hp = 100;
		hp -= 30;
		hp++;
		Assert.Equal(71, (int)hp);
		// Equality compares the values, not the masks.
		Assert.Equal(new XorInt(71), hp);
		Assert.True(hp.CompareTo(new XorInt(70)) > 0);

		XorFloat rate = 1.5f;
		rate *= 2f;
		Assert.Equal(3f, (float)rate);

		sInt gold = new sInt(-7);
		gold.n += 10;
		Assert.Equal(3, gold.n);

		// JSON sees them as plain numbers, also when the server sends strings
		Assert.Equal("71", JSONSerializer.Serialize(hp));
		Assert.Equal(12, (int)JSONSerializer.Deserialize<XorInt>("\"12\""));
		Assert.Equal(2.5f, (float)JSONSerializer.Deserialize<XorFloat>("2.5"));
	}

	[Fact]
	public void IntKeyDictionaryChangesStructsInPlace()
	{
		IntKeyDictionary<Vector3> d = new IntKeyDictionary<Vector3>(4);
		d.Add(7, Vector3.zero);
		// Setting a field of the returned struct compiles only if the indexer returns a reference,
		// so the write lands in the stored entry.
		d[7].x = 5f;
		Assert.Equal(5f, d[7].x);

		Vector3 v;
		Assert.False(d.TryGetValue(8, out v));
		// A missing key throws rather than yielding a default entry.
		Assert.Throws<KeyNotFoundException>(() => d[8].x);
	}
}
