/*
 * Counts per kind keyed by string; getAllCount adds every value, returning 0 when empty.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 未達成実績数（種類ごとの件数）
/// </summary>
[Serializable]
public class AchievementCount : Dictionary<string, int>
{
	/// <summary>全種類の合計</summary>
	public int getAllCount()
	{
		int count = 0;
		foreach (int n in Values)
		{
			count += n;
		}
		return count;
	}
}
