using System.Collections.Generic;

namespace GambleQuestModel
{
	/// <summary>
	/// Top.
	/// トップ情報取得処理
	/// </summary>
	public class Top : BaseModel
	{	
		/// <summary>
		/// Relative endpoint path, used together with SendParam below.
		/// </summary>
		public static readonly string URL = "ajax/gamble-board/top";

		public class SendParam
		{
			public int questId;
		}

		/// <summary>
		/// Not pre-created, so it stays null until assigned.
		/// </summary>
		public Param result;

		public class Param
		{
			public GambleInfo gambleInfo;
			public QuestRestrict questRestrict;
			public string[] handicapTexts;
			public int enemyLevel;
			public List<QuestModel.Param.MonsterInfo> monsterList;
			public int[] strongFlags;
			public string dialogText;
		}
	}

	/// <summary>
	/// Retire.
	/// クエスト終了情報
	/// </summary>
	public class Retire : BaseModel
	{	
		public static readonly string URL = "ajax/gamble-board/retire";

		public class SendParam
		{
			public int questId;
		}

		/// <summary>
		/// Not pre-created, so it stays null until assigned.
		/// </summary>
		public Param result;

		public class Param
		{
			public GambleInfo gambleInfo;
		}
	}

	/// <summary>
	/// Complete.
	/// クエスト終了後に使用する演出情報
	/// </summary>
	public class Complete : BaseModel
	{	
		/// <summary>
		/// The name of the challenge.
		/// </summary>	
		public string challengeName;
		
		/// <summary>
		/// true:挑戦成功後の演出 false:挑戦失敗後の演出
		/// </summary>
		public bool isWin;
		
		/// <summary>
		/// CompleteScene直前の報酬
		/// </summary>
		public int beforeReward;

		/// <summary>
		/// CompleteScene直後の報酬.
		/// </summary>	
		public int afterReward;
		
		/// <summary>
		/// The reward rate.
		/// 挑戦成功における倍率(1.1などが入る)
		/// </summary>	
		public string rewardRate;

		/// <summary>
		/// The challenge count.
		/// チャレンジ回数
		/// </summary>	
		public int challengeCount;
	}

	/// <summary>
	/// Gamble info.
	/// </summary>
	public class GambleInfo
	{
		/// <summary>
		/// Phases step by ten. The three finish outcomes sit together at 40 to 42, and status is
		/// stored as a raw int.
		/// </summary>
		public enum Status
		{
			STATUS_UNDEFINED      = 0,
			STATUS_REFRESHED      = 10,
			STATUS_READY          = 20,
			STATUS_START          = 30,
			STATUS_FINISH_LOSE    = 40,
			STATUS_FINISH_COMPLETE= 41,
			STATUS_FINISH_ILLEGAL = 42,
		}
		/// <summary>
		/// Casts the raw status int and checks it against the three finish values, so lose,
		/// complete and illegal all count as finished.
		/// </summary>
		public bool isFinished { get { return ((Status) status).In(Status.STATUS_FINISH_LOSE, Status.STATUS_FINISH_COMPLETE, Status.STATUS_FINISH_ILLEGAL); } }
		
		/// <summary>
		/// クエストの進行状態
		/// </summary>
		public int status;
		
		/// <summary>
		/// パーティがダメージを受けていない場合の報酬
		/// </summary>
		public int currentReward;
		
		/// <summary>
		/// パーティがダメージを受けていない場合の報酬
		/// </summary>
		public int nextReward;
		
		/// <summary>
		/// 成功すると次の報酬が何倍になるか「1.1」のように示す
		/// </summary>
		public string nextRewardRate;

		/// <summary>
		/// The challenge count.
		/// </summary>	
		public int challengeCount;

		/// <summary>
		/// 次の挑戦名
		/// </summary>
		public string challengeName;

		/// <summary>
		/// True:報酬を座って帰る
		/// </summary>
		public bool isFinalChallenge;

		/// <summary>
		/// 次の挑戦で出現可能な難易度
		/// </summary>
		public int[] difficulties;

		public string url;

		/// <summary>
		/// クエスト名.
		/// </summary>	
		public string name;

		/// <summary>
		/// 退却日時の文字列.
		/// </summary>	
		public string endAt;
	}
}
