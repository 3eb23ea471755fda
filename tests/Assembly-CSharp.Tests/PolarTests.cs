/*
 * Checks that Polar turns a position into spherical values and back, and that Lerp wraps the
 * horizontal angle.
 */
using UnityEngine;
using Xunit;

// Polar: the camera's spherical coordinates (distance, vertical and horizontal angle).
public class PolarTests
{
	[Fact]
	public void FromPositionGivesItBack()
	{
		// Chosen so the distance is whole: sqrt(9 + 16 + 144) = 13.
		Vector3 pos = new Vector3(3f, -4f, 12f);
		Polar p = new Polar(pos);
		Assert.Equal(13f, p.d, 3);
		Vector3 back = p.GetPos();
		Assert.Equal(pos.x, back.x, 3);
		Assert.Equal(pos.y, back.y, 3);
		Assert.Equal(pos.z, back.z, 3);
	}

	[Fact]
	public void LerpTurnsTheShortWayAcrossZero()
	{
		Polar a = new Polar(10f, 90f, 350f);
		Polar b = new Polar(20f, 90f, 10f);
		Polar mid = Polar.Lerp(a, b, 0.5f);
		Assert.Equal(15f, mid.d, 3);
		// 350 to 10 the short way is 20 degrees, so halfway is 0; Repeat accepts 0 or 360.
		Assert.Equal(0f, Mathf.Repeat(mid.h, 360f), 3);
	}
}
