/*
 * RequestCost sends a ucId to its path. The result wraps an EvolveCost holding a ucId and an
 * evolve data list, and both the EvolveCost and that list default to null.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownCharacterEvolveCost : BaseModel {

	public class Param {
		public EvolveCost evolveCost = null;
	}
	public Param result = new Param();

	public class EvolveCost {
		public string ucId = string.Empty;
		public List<TownModel.EvolveData> evolveDataList = null;
	}

	public class RequestCost {
		public static string path = "ajax/city/evolvecost";
		public string ucId = null;
	}
}
