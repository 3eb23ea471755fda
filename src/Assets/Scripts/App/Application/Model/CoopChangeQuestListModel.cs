//======================================================================
// NAME : [coop]クエスト一覧表示 レスポンスモデル
// CNAME: CoopChangeQuestList
//======================================================================

//----------------------------------------------------------------------
// SUMMARY: クエスト一覧表示 レスポンスモデル
public class CoopChangeQuestListModel : BaseModel
{
	/// <summary>
	/// A compile-time constant, where several other models use an assignable static URL.
	/// </summary>
	public const string Path = "ajax/coop2/change-quest-list";

	//----------------------------------------------------------------------
	// SUMMARY: パラメータ
	public CoopQuestModel.Param result = new CoopQuestModel.Param();

	//----------------------------------------------------------------------
	// SUMMARY: POSTクラスオブジェクト
	public class SendParam
	{
		/// <summary>
		/// The request names only the lobby whose quest list should be returned. The response fills
		/// a CoopQuestModel.Param.
		/// </summary>
		public string	lobbyId;
	}
}
