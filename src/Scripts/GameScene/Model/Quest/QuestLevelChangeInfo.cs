/*
 * Serializable data for one change target, holding its current level and an array of per-level
 * entries. Those entries keep their rates and initial values as strings.
 */
using System;

[Serializable]
public class QuestLevelChangeInfo
{
	public QuestLevelChangeInfo()
	{
	}

	public int changeTargetId;

	public int currentLevel;

	public QuestLevelChangeInfo.LevelInfo[] levelInfo;

	[Serializable]
	public class LevelInfo
	{
		public LevelInfo()
		{
		}

		public string enemyLevelRate;

		public string spRecoverRate;

		public string hpRecoverRate;

		public string initSp;

		public string scoreRate;
	}
}
