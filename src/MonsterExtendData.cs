using System.Collections.Generic;

/// <summary>
/// モンスター追加DATA
/// </summary>
public class MonsterExtendData : BaseModel
{
	/// <summary>
	/// 説明
	/// </summary>
	public class Param
	{
		public int	quiz_list_size;							// クイズの最大数
		public List<MonsterExtendData.QuizParam> quiz_list = new List<MonsterExtendData.QuizParam>();		// クイズの一覧

		/// <summary>
		/// 作成
		/// </summary>
		public Param()
		{
		}

		/// <summary>
		/// データへのパス
		/// </summary>
		public static string path = string.Empty;
	}

	/// <summary>
	/// クイズのパラメーター
	/// </summary>
	public class QuizParam
	{
		public int type;					// クイズの形式 1.SEを出すか 2.ボイスを出すか
		public string question = string.Empty;			// 問題文
		public int answer;				// 答え （0:BAD、1:GOOD）
		public string reply = string.Empty;				// 答え 
		public string subEvent = string.Empty;			// 内部イベントのパス

		/// <summary>
		/// 作成
		/// </summary>
		public QuizParam()
		{
		}
	}

	/// <summary>
	/// データ情報へのパスを取得.
	/// </summary>
	/// <returns>規定の位置へのパス</returns>
	public static string GetQuizDataPath(int in_ID)
	{
		// Pads the id to eight digits: 123 gives "Data/Monster/exd_quiz_00000123.json", and -5
		// gives "exd_quiz_-00000005.json".
		return "Data/Monster/exd_quiz_" + in_ID.ToString("00000000") + ".json";
	}



	/// <summary>
	/// 説明
	/// </summary>
	public MonsterExtendData()
	{
	}
}
