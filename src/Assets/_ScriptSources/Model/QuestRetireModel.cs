/*
 * Models retiring from a quest: QuestRetireSendParam is built from an in-game result, and the
 * reply fills Param with items and user status. URL switches to the co-op endpoint while co-op is
 * active.
 */
using System.Collections.Generic;

/// @brief クエストリタイアModel
public class QuestRetireModel : BaseModel
{
	[System.Serializable]
	public class Param
	{
		public List<ItemModel.Param>		items = null;
		public UserStatusModel.Param		userStatus = new UserStatusModel.Param();
	}

	public Param result = new Param();

	public static string URL
	{
		get
		{
			if (Singleton<CoopManager>.I.IsCoop)
				return "ajax/coop2/retire";
			return "ajax/quest/retire";
		}
	}
}

/// @brief クエストリタイア送信パラメータ
public class QuestRetireSendParam {
	public string					qt = string.Empty;
	public int						gt;
	public List<int>				destroyEnemyIds = new List<int>();
	public List<int>				checkEnemyIds = new List<int>();
	public int						connection;

	public QuestRetireSendParam( InGameManager.Result result) {
		// Copies only the value of each destroyed-enemy entry; qt, gt and checkEnemyIds are not
		// set here.
		destroyEnemyIds = new List<int>(result.destroyEnemyIds.ConvertAll(val => val.value));

		// connection is filled only when CoopManager is valid and in co-op; otherwise it stays 0.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
			connection = Singleton<CoopManager>.I.GetResultConnection();
	}
}
