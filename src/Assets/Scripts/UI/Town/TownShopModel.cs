/*
 * Response of the shoplist call: result holds only a list of integer bIds.
 */
using System.Collections.Generic;

/// <summary>
/// タウン：ショップ一覧
/// </summary>
public class TownShopModel : BaseModel
{
	public static string path = "ajax/city/shoplist";

	public Param result = new Param();

	public class Param
	{
		public List<int> bIds = new List<int>();
	}
}
