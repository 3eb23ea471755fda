/*
 * Request and response shapes for the open-location quest call: SendParam is posted to URL, and
 * Param holds the decoded result.
 */
using UnityEngine;

public class QuestOpenLocationModel : BaseModel {

	[System.Serializable]
	public class Param {
		public string modeOpenMsg;
		public bool viewOpen;
		public int viewMode;
		public int viewWarpId;
	}
	public Param result = new Param();


	[System.Serializable]
	public class SendParam {
		public int lid;
		public int warpId;
		public int hard;
	};

	public static string URL = "ajax/quest/open-location";
}
