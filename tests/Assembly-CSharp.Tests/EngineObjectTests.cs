using UnityEngine;
using Xunit;

// Singleton<T> registration through the engine loop, and CachedObjectManager lending pooled objects.
public class EngineObjectTests
{
	[Fact]
	public void SingletonFollowsTheLiveInstance()
	{
		TitleScreenTests.ClearScene();	// no manager left by another test
		GameObject a = new GameObject("a");
		CachedObjectManager first = a.AddComponent<CachedObjectManager>();
		Assert.Same(first, CachedObjectManager.I);
		GameObject b = new GameObject("b");
		CachedObjectManager second = b.AddComponent<CachedObjectManager>();
		// The latest one added becomes I.
		Assert.Same(second, CachedObjectManager.I);

		Object.Destroy(a);
		EngineLoop.RunFrame();
		Assert.Same(second, CachedObjectManager.I);	// the old one leaves the new one registered

		Object.Destroy(b);
		Assert.True(CachedObjectManager.IsValid());	// gone only at the end of the frame
		EngineLoop.RunFrame();
		Assert.False(CachedObjectManager.IsValid());
		// Cast to object, so the reference itself is checked and not the engine's null comparison.
		Assert.Null((object)CachedObjectManager.I);
	}

	[Fact]
	public void ReleasedObjectIsLentAgainOnce()
	{
		GameObject host = new GameObject("pool");
		CachedObjectManager pool = host.AddComponent<CachedObjectManager>();
		GameObject bullet = new GameObject("bullet");
		pool.PreCacheObject(bullet, 2);
		Assert.Equal(2, host.transform.childCount);
		// One of the two pooled copies is destroyed without the pool knowing.
		Object.DestroyImmediate(host.transform.GetChild(0).gameObject);

		CachedObject a = pool.BorrowObject(bullet);
		Assert.True(a.IsUsing && a.gameObject.activeSelf);
		a.Release();
		a.Release();	// a second return is ignored
		Assert.False(a.gameObject.activeSelf);

		CachedObject b = pool.BorrowObject(bullet);
		CachedObject c = pool.BorrowObject(bullet);	// the destroyed one is skipped, a new one made
		Assert.Same(a, b);
		Assert.NotSame(b, c);
		// The engine's bool conversion: c is alive, not destroyed.
		Assert.True(c);
		// Named after its prefab, with no clone suffix.
		Assert.Equal("bullet", c.name);

		Object.Destroy(host);
		Object.Destroy(bullet);
		EngineLoop.RunFrame();
	}
}
