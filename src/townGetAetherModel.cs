/*
 * The result reports added aether, defaulting to 0, and the request carries a single int id.
 */
using UnityEngine;

public class TownGetAetherModel : BaseModel {
	public class Param {
		/** 追加されたエーテル */
		public int addAether = 0;
	}
	public Param result = new Param ();

	public class RequestGetGold {
		public static string path = "ajax/city/aether";
		public int id;
	}

}
