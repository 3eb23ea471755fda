/*
 * Two requests share one result holding user status. One sends a list of user building IDs, which
 * starts empty, and the other sends no fields and uses its own path.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownGetGoldsModel : BaseModel {
	public class Param {
		/** ユーザ情報 */
		public UserStatusModel.Param userStatus;
	}
	public Param result = new Param ();

	public class RequestGetGolds {
		public static string path = "ajax/city/bulkmoneys";
		public List<int> ubIds = new List<int> ();
	}

	public class RequestGetGoldsAll {
		public static string path = "ajax/city/bulk-moneys-all";
	}
}
