//======================================================================
// NAME : [coop]クエスト変更 モデル
// CNAME: CoopChangeQuest
//======================================================================

//----------------------------------------------------------------------
// SUMMARY: [coop]クエスト変更 レスポンスモデル
public class CoopChangeQuestModel : BaseModel
{
	/// <summary>
	/// This class declares only the endpoint path and the request shape, with no result field of
	/// its own.
	/// </summary>
	public const string Path = "ajax/coop2/change-quest";

	//----------------------------------------------------------------------
	// SUMMARY: POSTクラスオブジェクト
	public class SendParam
	{
		/// <summary>
		/// Identifies the lobby together with the questId it should switch to.
		/// </summary>
		public string	lobbyId;
		public int		questId;
	}
}
