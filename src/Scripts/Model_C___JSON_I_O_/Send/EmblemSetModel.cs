/// <summary>
/// Request and response for choosing the user's displayed emblem.
/// </summary>
public class EmblemSetModel : BaseModel
{
	public class Param
	{
		public EmblemModel.Info userSetEmblem;
	}
	
	public class PostData
	{
		public int emblemId;
	}
	
	public EmblemSetModel.Param result;
	
	public static readonly string URL = "ajax/emblem/update-select-emblem";
}
