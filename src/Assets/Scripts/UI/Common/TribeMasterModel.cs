/// <summary>
/// 種族名リストパラメータ
/// </summary>
public class TribeMasterModel : BaseModel
{
	public class Param
	{
		/// <summary>
		/// Static, so one path value is shared by every Param instance rather than held per
		/// response.
		/// </summary>
		public static string path = string.Empty;
		public System.Collections.Generic.List<TribeParam> tribeArr = new System.Collections.Generic.List<TribeParam>();
	}

	public class TribeParam
	{
		public int id;
		public string name;
		public string shortName;
	}
}
