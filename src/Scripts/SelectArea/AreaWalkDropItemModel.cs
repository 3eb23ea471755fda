/*
 * Shapes for the walk drop item endpoint: SendParam names an area and an id, and result carries a
 * count, a list of rewards each given as type, id and amount, and a message. The list and message
 * start empty rather than null.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 探索ポイント情報決定クラス
/// </summary>
public class AreaWalkDropItemModel : BaseModel 
{
	public const string path = "ajax/area/walkdropitem";

	[Serializable]
	public class Param
	{
		public int presentNum;
		public List<Reward> retRewards = new List<Reward>();
		public string message = string.Empty;
	}

	public class SendParam
	{
		public int areaId;
		public int id;
	}

	[Serializable]
	public class Reward
	{
		public int rewardType;
		public int rewardId;
		public int rewardNum;
	}

	public Param result = new Param();
}
