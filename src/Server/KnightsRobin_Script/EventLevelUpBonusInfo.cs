using System.Collections.Generic;

/// <summary>
/// Event の LevelUpBonus 情報。
/// </summary>
public class EventLevelUpBonusInfo
{
	/// <summary>
	/// StartAsset
	/// </summary>
	public string startAsset;
	
	/// <summary>
	/// Event の LevelUpBonusId
	/// </summary>
	public int bonusId;
	
	/// <summary>
	/// 過去のポイント
	/// </summary>
	public int beforePoint;

	/// <summary>
	/// 過去のレベル
	/// </summary>
	public int beforeLevel;

	/// <summary>
	/// 現在のポイント
	/// </summary>
	public int nowPoint;
	
	/// <summary>
	/// 現在のレベル
	/// </summary>
	public int nowLevel;

	/// <summary>
	/// 説明リンク
	/// </summary>
	public string linkUrl;

	/// <summary>
	/// レベルリスト
	/// </summary>
	public List<EventLevelUpBonusRewardMaster> levelList;

	/// <summary>
	/// もともと受け取っているレベル報酬。
	/// </summary>
	public List<EventLevelUpBonusReward> levelUpRewards;
	
	/// <summary>
	/// 次のレベルの報酬Asset
	/// </summary>
	public string CurrentLevelRewardAssetPath
	{
		get
		{
			if (levelList == null) {
				return string.Empty;
			}
			for (var i = 0; i < levelList.Count; i++) {
				// Looks up the entry for nowLevel + 1. It returns empty when levelList is null or
				// no such level exists.
				if (levelList[i].level == nowLevel + 1) {
					return levelList[i].rewardAsset;
				}
			}
			return string.Empty;
		}
	}
	
	/// <summary>
	/// 最大レベル。
	/// </summary>
	public int MaxLevel
	{
		get
		{
			if (levelList == null) {
				return 1;
			}
			
			// Floored at 1, so an empty list gives 1.
			var maxLevel = 1;
			for (var i = 0; i < levelList.Count; i++) {
				if (levelList[i].level > maxLevel) {
					maxLevel = levelList[i].level;
				}
			}
			return maxLevel;
		}
	}
	
	/// <summary>
	/// 最大レベルの必要ポイント。
	/// </summary>
	public int MaxLevelPoint
	{
		get 
		{
			if (levelList == null) {
				return 0;
			}

			// Takes the point of the highest level above 1. With levels 1:0, 2:100 and 3:250 this
			// gives 250; a list with only level 1 gives 0. When levels tie, the first one wins.
			var maxLevel = 1;
			var point = 0;
			for (var i = 0; i < levelList.Count; i++) {
				if (levelList[i].level > maxLevel) {
					maxLevel = levelList[i].level;
					point = levelList[i].point;
				}
			}
			return point;
		}
	}
	
	/// <summary>
	/// 次のレベルの必要ポイント。
	/// </summary>
	public int NextLevelPoint
	{
		get
		{
			if (levelList == null) {
				return 0;
			}

			for (var i = 0; i < levelList.Count; i++) {
				if (levelList[i].level == nowLevel + 1) {
					return levelList[i].point;
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// 現在最大レベルかどうか。 True なら最大。
	/// </summary>
	public bool IsNowLevelMax
	{
		get
		{
			// Compares points, not levels. When MaxLevelPoint is 0, any nowPoint of 0 or more
			// counts as max.
			if (nowPoint >= MaxLevelPoint) {
					return true;
				}
			return false;
		}	
	}
	
	/// <summary>
	///  進行度。 NowPoint の 0.0..1.0
	/// </summary>
	public float Progress
	{
		get 
		{
			if (levelList == null) {
				return 0.0f;
			}

			// 満タン時は常に1とする.
			if(IsNowLevelMax)
			{
				return 1.0f;
			}
			return this.GetRatio(nowLevel, nowPoint);
		}	
	}	

	/// <summary>
	/// レベルからポイントを確認。
	/// </summary>
	public int GetLevelPoint(int lv)
	{
		if (levelList == null) {
			return 0;
		}
		// An unknown level returns 0, the same as a level whose point is 0.
		for (var i = 0; i < levelList.Count; i++) {
			if (levelList[i].level == lv) {
				return levelList[i].point;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// レベル開始時のポイントと現在のポイントと次レベル開始時のポイントから
	/// レベル ~ 次レベル間でどれくらいポイントを獲得しているか (0 to 1)
	/// </summary>
	public float GetRatio(int level, int point)
	{
		if (levelList == null) {
			return 0.0f;
		}

		// A level missing from the list counts as point 0. Example: level 2 at 100, level 3 at
		// 250, point 160 gives (160 − 100) / 150 = 0.4.
		var nextPoint = 0;
		var nowLevelPoint = 0;
		for (var i = 0; i < levelList.Count; i++) {
			// レベルX の 開始時のポイント
			if (levelList[i].level == level) {
				nowLevelPoint = levelList[i].point;
			}
			// レベルX+1 の 開始時のポイント
			if (levelList[i].level == level+1) {
				nextPoint = levelList[i].point;
			}
		}

		var maxPoint = nextPoint - nowLevelPoint; 
		var ratio = 0.0f;
		// A zero span gives 0 and avoids a division by zero.
		if (maxPoint != 0) {
			// レベルX の 開始時のポイントと現在のポイントの差 /（レベルX の 開始時のポイントとレベルX+1 の 開始時のポイントの差)
			ratio = (float)(point - nowLevelPoint) / (float)maxPoint;
		}
		// Only the upper bound is clamped. A point below the level's start point gives a negative
		// ratio.
		if (ratio > 1.0f) {
			return 1.0f;
		}
		return ratio;
	}

	/// <summary>
	/// 最新報酬の取得
	/// </summary>
	/// <returns>The maximum level up bonus reward.</returns>
	public EventLevelUpBonusReward GetLastLevelUpBonusReward()
	{
		// Returns the reward with the highest level; on a tie the first one wins. It returns null
		// when the list is null or empty.
		EventLevelUpBonusReward lastLevelUpBonusReward = null;
		if (levelUpRewards == null || levelUpRewards.Count == 0) {
			return null;
		}

		for(var i = 0; i < levelUpRewards.Count; i++)
		{
			var rewardInfo = levelUpRewards[i];
			if(lastLevelUpBonusReward != null)
			{
				if(lastLevelUpBonusReward.level < rewardInfo.level)
				{
					lastLevelUpBonusReward = rewardInfo;
				}
			}
			else
			{
				lastLevelUpBonusReward = rewardInfo;
			}
		}
		return lastLevelUpBonusReward;
	}
}

/// <summary>
/// Event の LevelReward マスター debug 表示用。
/// </summary>
public class EventLevelUpBonusRewardMaster
{
	/// <summary>
	/// レベル
	/// </summary>
	public int level;

	/// <summary>
	/// ポイント
	/// </summary>
	public int point;

	/// <summary>
	/// Asset パス＋アセット名
	/// </summary>
	public string rewardAsset;
}

/// <summary>
/// QuestComplete報酬 debug 表示用。
/// </summary>
public class EventLevelUpBonusReward : QuestCompleteModel.RewardInfo
{
	public enum RewardType
	{
		None,
		Crystal,
		Item,
		Weapon
	}

	/// <summary>
	/// レベル。
	/// </summary>
	public int level;

	public RewardType GetRewardType()
	{
		// Priority is crystal, then weapon, then item. getWeapons and getItems must be non-null,
		// or Count throws.
		if(getCrystal > 0)
		{
			return RewardType.Crystal;
		}
		else if (getWeapons.Count > 0) 
		{
			return RewardType.Weapon;
		}
		else if (getItems.Count > 0) 
		{
			return RewardType.Item;
		}
		return RewardType.None;
	}
}
