using System.Collections.Generic;

/// <summary>
/// トーナメント情報モデル
/// </summary>
public class VoteTournamentModel : BaseModel
{
	/// <summary>
	/// 要求先のURL
	/// </summary>
	public static readonly string URL = "ajax/ranking-tournament/top";

	/// <summary>
	/// Responseパラメータ
	/// </summary>
	public Param result;

	/// <summary>
	/// パラメータクラス
	/// </summary>
	public class Param
	{
		// 背景アセットファイル名
		public string bgAsset;
		public string tournamentUrl;
		public string tournamentAssetBasePath;		//!< 画像基本パス
		public string tournamentAssetPrefix;		//!< 画像接頭語
		public string tournamentVoteAssetPrefix;	//!< 投票演出で利用する画像接頭語
		public int voteId;											//!< 投票回数
		public int isEventVote;									//!< イベント投票か否か
		public string voteOperationText;				//!< 投票演出で表示する文字
		public List<VoteTournamentModel.SectionInfo> sectionList = new List<VoteTournamentModel.SectionInfo>(); // トーナメント情報リスト

		
		/// <summary>
		/// アセットパスを利用できるかどうか
		/// </summary>
		public bool IsAssetPathValid
		{
			get
			{
				// All three parts must be non-empty. The path getters below do not check this
				// themselves.
				return
					!string.IsNullOrEmpty( tournamentAssetBasePath )
					&& !string.IsNullOrEmpty( tournamentAssetPrefix )
					&& !string.IsNullOrEmpty( tournamentVoteAssetPrefix );
			}
		}

		/// <summary>
		/// 対戦演出のアセットパスを取得
		/// </summary>
		public string PerformanceAssetPath
		{
			get
			{
				// Joins the parts with no separator: base "A/" and prefix "B" give "A/B.prefab",
				// so the base path must end with its own slash.
				return string.Format( "{0}{1}{2}", tournamentAssetBasePath, tournamentAssetPrefix, ".prefab" );
			}
		}

		/// <summary>
		/// VSアイコンのアセットパスを取得
		/// </summary>
		public string VSIconPath
		{
			get
			{
				return string.Format( "{0}{1}{2}", tournamentAssetBasePath, tournamentAssetPrefix, "_VSIco.prefab" );
			}
		}

		/// <summary>
		/// トップ画面でリストパネルが流れてくる時のアニメーションファイルへのパスを取得
		/// </summary>
		public string ListAnimationAssetPath
		{
			get
			{
				// Uses the vote prefix, not the tournament prefix used by the two paths above.
				return string.Format( "{0}{1}{2}", tournamentAssetBasePath, tournamentVoteAssetPrefix, "_Event_List.anim" );
			}
		}

		/// <summary>
		/// イベント投票かどうかを取得
		/// </summary>
		public bool IsEventVote
		{
			get
			{
				// Only the exact value 1 counts as an event vote.
				return isEventVote == 1;
			}
		}
	}

	/// <summary>
	/// 投票情報
	/// </summary>
	public class SectionInfo
	{
		public int id;						// 投票ID
		public string sectionName;			// 投票名
		public VoteTournamentModel.TournamentInfo current = new VoteTournamentModel.TournamentInfo();	// 開催中投票情報
		public List<VoteTournamentModel.TournamentInfo> historyList = new List<VoteTournamentModel.TournamentInfo>(); // 過去投票情報

		public List<VoteTournamentModel.EntryInfo> entryList = new List<VoteTournamentModel.EntryInfo>(); // エントリー情報

		/// <summary>
		/// Returns the card of the first entry whose no matches, or null when none does.
		/// </summary>
		public CardModel.Param FindEntryChracter(int no)
		{
			for(int i = 0 ; i < entryList.Count ; ++i) {
				if(entryList[i].no == no) {
					return entryList[i].card;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// エントリー情報
	/// </summary>
	public class EntryInfo
	{
		public int no;
		public CardModel.Param card;
	}
	
	/// <summary>
	/// アニメーションデータの情報
	/// </summary>
	public class TournamentInfo
	{
		// ロード中など特に意味無い時使用
		public const int INVALID_ROUND = 0;

		/// <summary>
		/// ラウンド数。1: 最終決定戦この勝者が優勝 2: 準決勝 4: 準々決勝
		/// </summary>
		public int round;

		public string roundName;			// 名前 例：準決勝戦
		public int remainingNum;			// 残り日数

		// 対戦情報
		public List<MatchUpInfo> matchUpInfoList = new List<MatchUpInfo>();
		public List<int> voteNoList = new List<int>();	// 自分の投票したキャラNOリスト
	}

	/// <summary>
	/// 各トーナメントの情報
	/// </summary>
	public class MatchUpInfo : System.IComparable<VoteTournamentModel.MatchUpInfo>
	{
		/// <summary>
		/// ラウンド種別
		/// </summary>
		public enum RoundType : int
		{
			None		= 0,
			Final		 = 1,
			SemiFinal	= 2,
			ThirdPlace	= 3,
		}

		// ラウンド種別。1: 最終決戦 2..: 単純対戦数
		public int roundType;
		// 対戦名。例）進出戦　など
		public string vsNameTex;
		// 対戦名テクスチャ用マスク
		public string vsNameMaskTex;
		// 対戦情報
		public List<VoteTournamentModel.MatchUpCharaInfo> matchUpCharaInfoList = new List<VoteTournamentModel.MatchUpCharaInfo>();

		/// <summary>
		/// 比較
		/// </summary>
		public int CompareTo(VoteTournamentModel.MatchUpInfo dst)
		{
			// Equal round types compare as equal. None sorts first, and the rest sort by
			// descending roundType, so Final (1) comes last.
			if( dst.roundType == roundType )
			{
				return 0;
			}
			if( roundType == (int)RoundType.None )
			{
				return -1;
			}
			if( dst.roundType == (int)RoundType.None )
			{
				return 1;
			}
			// For example, this 2 and dst 1 gives 1 - 2 = -1, so round type 2 sorts before 1.
			return dst.roundType - roundType;
		}
	}

	/// <summary>
	/// 比較機能
	/// </summary>
	public class MatchUpInfoComparer : System.Collections.Generic.IComparer<VoteTournamentModel.MatchUpInfo>
	{
		/// <summary>
		/// 比較
		/// </summary>
		public int Compare( VoteTournamentModel.MatchUpInfo lhs, VoteTournamentModel.MatchUpInfo rhs )
		{
			// Passes straight through. A null lhs or rhs throws instead of being ordered.
			return lhs.CompareTo( rhs );
		}
	}

	/// <summary>
	/// 各キャラの情報
	/// </summary>
	public class MatchUpCharaInfo
	{
		public int votes;	// 得票數
		public int win;		// 勝者か
		public int no;		// キャラのグループNO

		/// <summary>
		/// 勝者かどうか
		/// </summary>
		public bool IsWin
		{
			get
			{
				// Only the exact value 1 means a win.
				return win == 1;
			}
		}
	}

	/// <summary>
	/// トーナメント送信用パラメータ
	/// </summary>
	public class PostParameter
	{
		public int lid;
	}
}
