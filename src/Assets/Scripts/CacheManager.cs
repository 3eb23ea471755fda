/*
 * Singleton for data that must outlive one screen; currentBattle holds per-unit caches for the
 * battle in progress.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 画面をまたいで使うデータのキャッシュ
/// </summary>
public class CacheManager : Singleton<CacheManager>
{
	/// <summary>バトル1回分のキャッシュ</summary>
	public class BattleCache
	{
		public List<BattleUnitDataCache> unitCaches = new List<BattleUnitDataCache>();	// 出撃ユニットごとのデータ
	}

	/// <summary>今のバトルのキャッシュ</summary>
	public BattleCache currentBattle = new BattleCache();
}
