/*
 * Groups the result of adding a carpenter (available count, crystals held, crystals needed) with a
 * request holding its path and the current carpenter and crystal values.
 */
using UnityEngine;

public class TownCarpenterModel : BaseModel {
	public class Param {
		/** 追加可能な職人の数 */
		public int carpenterNum;
		/** 現在の所持クリスタル数 */
		public int crystal;
		/** 職人追加に必要なクリスタル数 */
		public int crystalForCarpenter;
	}
	public Param result = new Param ();

	public class RequestAddCarpenter {
		public static string path = "ajax/city/carpenter";
		public int nowCarpenterNum;
		public int nowCrystal;
	}

}
