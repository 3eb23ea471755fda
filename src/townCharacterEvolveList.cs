/*
 * The result holds a list of entries that each carry only a ucId string. The list starts empty
 * rather than null, and RequestList carries just a path.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownCharacterEvolveList : BaseModel {

	public class Param {
		public List<EvolveCardModel> evolveCardArr = new List<EvolveCardModel>();	
	}
	public Param result = new Param();

	public class EvolveCardModel {
		public string ucId = string.Empty;
	}

	public class RequestList {
		public static string path = "ajax/city/evolveidlist";
	}
}
