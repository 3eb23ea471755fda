/*
 * The request sends one user building ID, and the result returns the updated user status and the
 * money added.
 */
using UnityEngine;

public class TownGetGoldModel : BaseModel {
	public class Param {
		public UserStatusModel.Param userStatus;
		/** 追加されたお金 */
		public int addMoney;	
	}
	public Param result = new Param ();

	public class RequestGetGold {
		public static string path = "ajax/city/money";
		public int ubId;
	}

}
