/*
 * Defines two requests, greet and talk-event end, that each send a ucId string to their own path.
 * Their shared result shape holds the card, an ActionDetail, a point count, a max-level unlock
 * flag and an achievement list that starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

/** モデル */
public class TownCitizenGreetModel : BaseModel {

	public class Param {
		/** カード情報 */
		public CardModel.Param card;
		/** 台詞詳細情報 */
		public ActionDetail actionDetail;
		/** エボリューションでもらった課金ポイントの数 */
		public int presentNum;
		/** アイドル進化条件レベルMAX開放チェック */
		public bool lvMaxUnlocked;
		/** 条件が達成された実績一覧 */
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param> ();
	}
	/** 結果 */
	public Param result = new Param ();

	public class RequestGreet {
		public static string path = "ajax/city/greet";

		/** ユーザーカードID */
		public string ucId = null;
	}

	/// <summary>
	/// Same ucId field shape as RequestGreet, but it carries its own separate path.
	/// </summary>
	public class RequestTalkEventEnd {
		public static string path = "ajax/city/endtalkevent";

		/** ユーザーカードID */
		public string ucId = null;
	}

	/// <summary>
	/// 挨拶（セリフ）詳細
	/// いまのところ表情のみ
	/// </summary>
	public class ActionDetail {
		/** 表情アクション */
		public string description;
	}
}
