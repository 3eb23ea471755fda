/*
 * Holds the guild data that the other guild responses share: level, membership limits, rank rules,
 * ranking points, flag settings, country and master user. It also defines the accept type enum.
 */
using System;


public class GuildInfoModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int id;
		public string name;
		public int level;
		public int exp;
		public string description;
		public int acceptType;
		public int needRank;
		public int country;
		public int flagColor;
		public int flagDesign;
		public int flagAccessory;
		public int memberCount;
		public int maxMemberCount;
		public int minRank;
		public int isActive;
		public int currentRanking;
		public int currentRankingPoint;
		public int previousRanking;
		public int previousRankingPoint;
		public CountryInfoModel countryInfo;
		public UserGuildInfoModel.Param masterUser;

		public bool IsValid
		{
			get
			{
				// A default Param has id 0, so the empty guildInfo placeholders in the other
				// responses read as invalid.
				if( this.id > 0 && !string.IsNullOrEmpty(name) )
				{
					return true;
				}
				return false;
			}
		}
	}

	// 参加条件タイプ
	public enum GuildAcceptType
	{
		/// <summary>
		/// These are numbered 0, 1 and 2 in declaration order.
		/// </summary>
		Public,
		Approve,
		Private
	}
}
