/*
 * Holds the vote ranking top screen response. Param carries the banner names, counts, candidates
 * and rank list. Its lookups scan those lists for an npc id, and its path helpers put banner names
 * into one asset folder format. Each Has method checks that a banner name is present, and the
 * matching Get method builds its path.
 */
using System.Collections.Generic;

/// <summary>
/// モデル
/// </summary>
public class VoteTopModel : BaseModel
{
	/// <summary>
	/// URL
	/// </summary>
	public static string URL = "ajax/ranking/top";

	/// <summary>
	/// Response
	/// </summary>
	public VoteTopModel.Param result;

	/// <summary>
	/// パラメータ
	/// </summary>
	public class Param
	{
		/// <summary>
		/// Every banner path is built from this format, e.g. a name "abc" becomes
		/// "TexturesDL/Vote/abc".
		/// </summary>
		private const string ASSET_PATH_FORMAT = "TexturesDL/Vote/{0}";	//!< アセットのパスのフォーマット
	
		public string bgAsset;
		public string logoTex;
		public string votingLogoTex;
		public string primeLogoTex;
		public string helpUrl;
		public string limitData;
		public string collectDate;
		public int remainingNum;
		public int hasTicketNum;
		public List<VoteTopModel.VoteCandicateInfo> candidates = new List<VoteTopModel.VoteCandicateInfo>();
		public List<VoteTopModel.VoteRankInfo> rank = new List<VoteTopModel.VoteRankInfo>();
		/// <summary>
		/// Defaults to 16 when the response leaves it out.
		/// </summary>
		public int boarder = 16;
		public List<int> topNpcIds = new List<int>();

		/// <summary>
		/// Linear scan that returns the first entry whose npcUserId matches, or null when there is
		/// no match or the list is empty.
		/// </summary>
		public VoteTopModel.VoteRankInfo GetRankInfo(int npcId)
		{
			for( int cnt=0 ; cnt<rank.Count ; ++cnt )
			{
				VoteTopModel.VoteRankInfo rankInfo = rank[cnt];
				if( rankInfo.npcUserId == npcId )
				{
					return rankInfo;
				}
			}
			
			return null;
		}

		/// <summary>
		/// Linear scan on candidate.userInfo.id that returns the first match or null. Every
		/// candidate it reaches needs userInfo set, because a null one throws before the scan goes
		/// on.
		/// </summary>
		public VoteTopModel.VoteCandicateInfo GetCandicateInfo(int npcId)
		{
			for( int cnt=0 ; cnt<candidates.Count ; ++cnt )
			{
				VoteTopModel.VoteCandicateInfo candidate = candidates[cnt];
				if( candidate.userInfo.id == npcId )
				{
					return candidate;
				}
			}

			return null;
		}

		/// <summary>
		/// 終了時（結果発表時）のバナーを持っているか否か
		/// </summary>
		public bool HasFinishBanner()
		{
			return !string.IsNullOrEmpty( logoTex );
		}

		/// <summary>
		/// 終了時（結果発表時）のバナーのパスを取得
		/// </summary>
		public string GetFinishBannerPath()
		{
			// string.Format turns a null name into an empty one, giving just the folder path, so
			// call HasFinishBanner first.
			return string.Format( ASSET_PATH_FORMAT, logoTex );
		}

		/// <summary>
		/// 開催時のバナーのパスを取得
		/// </summary>
		public string GetVotingBannerPath()
		{
			// Pair with HasVotingBanner; an empty name gives just the folder path.
			return string.Format( ASSET_PATH_FORMAT, votingLogoTex );
		}
		
		/// <summary>
		/// 開催中のバナーを持っているか否か
		/// </summary>
		public bool HasVotingBanner()
		{
			return !string.IsNullOrEmpty( votingLogoTex );
		}

		/// <summary>
		/// プライズ補正文字列を持っているか否か
		/// </summary>
		public bool HasPrimeLogoTex()
		{
			return !string.IsNullOrEmpty( primeLogoTex );
		}

		/// <summary>
		/// プライズ補正文字列のパスを取得
		/// </summary>
		public string GetPrimeLogoTexPath()
		{
			// Pair with HasPrimeLogoTex; an empty name gives just the folder path.
			return string.Format( ASSET_PATH_FORMAT, primeLogoTex );
		}
	}


	/// <summary>
	/// 順位毎候補者情報
	/// </summary>
	public class VoteRankInfo
	{
		public int npcUserId;
		public int rank;
		public int voteNum;
		public int voteMyNum;
	}


	/// <summary>
	/// 候補者情報
	/// </summary>
	public class VoteCandicateInfo
	{
		public VoteTopModel.VoteUserInfo userInfo;
		public VoteTopModel.VoteUserStatus userStatus;
		public bool following;
		public bool follower;
		public bool adventureFlag;
		public VoteTopModel.VoteEquipmentInfo equipment;
		public CardModel.Param card;
		public WeaponModel.Param weapon;
		public bool[] fragments;
		public int fls;
	}


	/// <summary>
	/// ユーザー情報
	/// </summary>
	public class VoteUserInfo
	{
		public int id;
		public string name;
		public string comment;
		public string lastLogin;
	}


	/// <summary>
	/// ユーザーステータス情報
	/// </summary>
	public class VoteUserStatus
	{
		public int level;
	}


	/// <summary>
	/// 装備情報
	/// </summary>
	public class VoteEquipmentInfo
	{
		public string ueid;
		public string ucid;
		public string uwid;
		public string uaid;
	}


	/// <summary>
	/// 上位ランキング送信用パラメータ
	/// </summary>
	public class PostParameter
	{
		public int locationId;
		public int mode;
		public int section;
	}
}
