/// <summary>
/// トーナメント投票処理でサーバに渡す内容のモデル
/// </summary>
public class VoteTournamentExecModel : BaseModel
{
	/// <summary>
	/// 要求先のURL
	/// </summary>
	public static readonly string URL = "ajax/ranking-tournament/ticket-exe-vote";

	/// <summary>
	/// Responseパラメータ
	/// </summary>
	public Param result;

	/// <summary>
	/// パラメータクラス
	/// </summary>
	public class Param
	{
		/// <summary>
		/// The reply carries one TournamentInfo and may be null if it is omitted.
		/// </summary>
		public VoteTournamentModel.TournamentInfo current;
	}

	/// <summary>
	/// トーナメント送信用パラメータ
	/// </summary>
	public class PostParameter
	{
		/// <summary>
		/// Voting request. Its meaning depends on values the server defines for each field.
		/// </summary>
		public int useNum;
		public int voteId;
		public int no;
		public int section;
	}
}
