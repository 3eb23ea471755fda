/*
 * RequestAwake sends a ucId. The result holds the card, walk-card info, an ActionDetail reused
 * from the greet model, a paid point count, an item list and advanced job item data. The items
 * list and the advanced job item object start non-null, while the other references default to
 * null.
 */
using UnityEngine;
using System.Collections.Generic;

/** モデル */
public class TownCitizenAwakeModel : BaseModel {

	public class Param {
		/** カード情報 */
		public CardModel.Param card;
		/** 持ち歩きカード情報 */
		public TownModel.WalkCardInfo walkCard;
		/** 台詞詳細情報 */
		public TownCitizenGreetModel.ActionDetail actionDetail;
		/** エボリューションでもらった課金ポイントの数 */
		public int presentNum;
		/** エボリューションでもらったアイテムのリスト */
		public List<ItemModel.Param> items = new List<ItemModel.Param> ();
		/** 上級職系ジョブチェンジアイテム情報 */
		public AdvancedJobItemModel.Param advancedJobItemInfo = new AdvancedJobItemModel.Param ();
	}
	/** 結果 */
	public Param result = new Param ();

	public class RequestAwake {
		public static string path = "ajax/city/evolution";
		public string ucId = null;
	}

}
