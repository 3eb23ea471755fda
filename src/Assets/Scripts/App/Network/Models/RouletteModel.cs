/*
 * Builds prefab paths for roulette assets and holds the roulette reply: the wheel's id, the hit id
 * and the sections with their rewards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ルーレット情報
public class RouletteModel : BaseModel
{
	public static string GetRewardModelPath(QuestCompleteModel.SubMissionReward.ClearIds.Info reward)
	{
		// Placeholders are filled from rewardType and rewardId, giving
		// Roulette/Models/reward_{rewardType}_{rewardId}.prefab.
		return string.Format("Roulette/Models/reward_{0}_{1}.prefab", reward.rewardType, reward.rewardId);
	}

	/// <summary>
	/// For id 2 this gives Roulette/Models/roulette_back_2.prefab; the next method gives
	/// roulette_2.prefab.
	/// </summary>
	public static string GetRouletteBackModelPath(int id) { return string.Format("Roulette/Models/roulette_back_{0}.prefab", id); }
	public static string GetRouletteModelPath(int id) { return string.Format("Roulette/Models/roulette_{0}.prefab", id); }
	[Serializable]
	public class Param
	{
		public int hitId;
		public int id;
		public List<RouletteModel.Section> sections = new List<RouletteModel.Section>();
	}

	public class Section
	{
		public int id;
		public QuestCompleteModel.SubMissionReward.ClearIds.Info reward;
		public RouletteModel.Section.Type type;
		/// <summary>
		/// Read by number: 0 is NORMAL and 1 is BIG_HIT.
		/// </summary>
		public enum Type
		{
			NORMAL,
			BIG_HIT,
		}
	}
}
