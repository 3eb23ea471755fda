using UnityEngine;

/// <summary>
/// 軍人ランクの基礎クラス
/// </summary>
public class UI_SoldierRankBase : MonoBehaviour 
{
	/// <summary>
	/// 軍人ランクの種類
	/// </summary>
	public enum SoldierRankType
	{
		Type01,	//!< 伍長
		Type02,	//!< 軍曹
		Type03,	//!< 少尉
		Type04,	//!< 中尉
		MAX,
	}

	/******************************************
		OtherInfo変数
	*******************************************/
	protected QuestListModel.AreaEventButtonInfo m_AreaEventButtonInfo = null;

	/******************************************
		評価タグ変数
	*******************************************/
	protected readonly string SOLDIER_RANK_TEXTTOP		= "階級：";							//!< ランク向けテキストの挿入
	/// <summary>
	/// These are the inclusive upper bounds of targetRank for each type: 1-3 Type01, 4-6 Type02,
	/// 7-8 Type03, 9 Type04. There is one entry per type before MAX.
	/// </summary>
	protected readonly int[] SOLDIER_RANK_BORDER		= new int[]{ 3, 6, 8, 9	};	//!< ランクの境目

	/// <summary>
	/// 軍人ランク種類の獲得
	/// </summary>
	protected SoldierRankType GetSoldierRankType( int nowRank )
	{
		// Ranks of zero or below fall into Type01, and ranks above 9 fall through to Type01 as
		// well.
		for( int i = 0; i < (int)SoldierRankType.MAX; i++ )
		{
			//総数が1つ前のTypeで回り切っている場合
			if( i >= SOLDIER_RANK_BORDER.Length ){ return SoldierRankType.Type01; }

			//境界は満たしているか
			if( nowRank <= SOLDIER_RANK_BORDER[ i ] )
			{
				return (SoldierRankType)i;
			}
		}

		return SoldierRankType.Type01;
	}

	/// <summary>
	/// 配列に分けられた文字列をそれぞれ各変数に格納する
	/// </summary>
	/// <param name='data'>
	/// 対象文字列
	/// </param>
	protected virtual void ParseSoldierRankInfoValue( string data )
	{
		// Blocks are split out on braces. For example, "{a:1,b:2}" gives "", "a:1,b:2", "". Pieces
		// shorter than 2 characters are skipped, and each block's comma-separated entries go to
		// SetDataValue.
		string[] words = data.Split( new char[]{ '{', '}' } );

		for( int i = 0; i < words.Length; i++ )
		{
			//幅がない文字か
			if( 2 > words[ i ].Length ){ continue; }

			//辞書型の配列に分割
			string[] subWords = words[ i ].Split( new char[]{ ',' } );
			SetDataValue( subWords );
		}
	}

	/// <summary>
	/// イベント情報の設定
	/// </summary>
	/// <param name='values'></param>
	protected virtual void SetDataValue( string[] values ){}
}
