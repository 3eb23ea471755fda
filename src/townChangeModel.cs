/*
 * Holds a path string and a result whose only field is a boolean defaulting to false.
 */
using UnityEngine;

public class TownChangeModel : BaseModel {
	public static string URL = "ajax/city/changemodel";

	public class Param {
		public bool chenged = false;
	}

	public Param result = new Param();

}
