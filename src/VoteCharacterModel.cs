using System.Collections.Generic;

/// <summary>
/// モデル
/// </summary>
public class VoteCharacterModel : BaseModel
{
	/// <summary>
	/// URL
	/// </summary>
	public static string URL = "ajax/ranking/ballot";

	/// <summary>
	/// Response
	/// </summary>
	public VoteCharacterModel.Param result;

	/// <summary>
	/// パラメータ
	/// </summary>
	public class Param
	{
		public int status;
		public int level;
		public int remainingNum;
		public int hasTicketNum;
		/// <summary>
		/// The rank list starts empty rather than null. Unlike most models here, result itself is
		/// not pre-allocated.
		/// </summary>
		public List<VoteTopModel.VoteRankInfo> rank = new List<VoteTopModel.VoteRankInfo>();
	}

	/// <summary>
	/// 投票送信パラメータ
	/// </summary>
	public class PostParameter
	{
		/// <summary>
		/// Voting request. Mode chooses normal or ticket voting, as its note describes.
		/// </summary>
		public int locationId;
		public int mode;	// 1:通常, 2:チケット
		public int section;
		public int npcUserId;
		public int ticketNum;
	}
}
