// 協力クエストのデッキ更新
public class CoopUpdateDeck : BaseModel
{
	/// <summary>
	/// Declares only this path; every other member comes from BaseModel.
	/// </summary>
	public static string URL = "ajax/coop/updatedeck";
}
