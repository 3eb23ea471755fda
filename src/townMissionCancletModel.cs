/*
 * The request sends one user building ID, and the result returns user status and the money added.
 */
using UnityEngine;

public class TownCancelModel : BaseModel {
	public class Param {
		public UserStatusModel.Param userStatus;
		/** 追加されたお金 */
		public int addMoney;	
	}
	public Param result = new Param ();

	public class RequestCancel {
		public static string path = "ajax/city/cancel";
		public int ubId;
	}

}
