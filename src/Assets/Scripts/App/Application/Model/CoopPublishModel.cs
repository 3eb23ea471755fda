//======================================================================
// NAME : [coop]討伐発行
// CNAME: CoopPublish
//======================================================================

//----------------------------------------------------------------------
// SUMMARY: [coop]討伐発行
public class CoopPublishModel : BaseModel
{
	/// <summary>
	/// Publish endpoint shared by both request shapes below.
	/// </summary>
	public static string URL = "ajax/coop2/publish";

	/// <summary>
	/// Starts as an empty Param. Its publishInfo is null until filled.
	/// </summary>
	public Param result = new Param();

	public class Param
	{
		public RoomModel.PublishInfo publishInfo;
		public int afterSlotNum;
	}

	/// <summary>
	/// Plain publish request. gameType is a property over gt.
	/// </summary>
	public class CoopPublish
	{
		public string	lobbyId;
		public bool		isMutualFollow;
		public int		gt;
		/// <summary>
		/// Reading or setting gameType touches the same gt field, so the two names never diverge.
		/// </summary>
		public int		gameType { get { return this.gt; } set { this.gt = value; } }
	}

	/// <summary>
	/// Same as CoopPublish, plus a filterTag value.
	/// </summary>
	public class CoopPublishWithFilter
	{
		public string	lobbyId;
		public bool		isMutualFollow;
		public int		filterTag;
		public int      gt;
		public int      gameType { get { return this.gt; } set { this.gt = value; } }
	}
}
