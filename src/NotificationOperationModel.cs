/*
 * Builds analytics events for the news screens. A SendParam is created per opened news item and
 * records the player id and the start time. Each UpdateAnalyzeData call stamps an analyze id for
 * the action and the whole seconds elapsed since creation. The event type stays the click value.
 */
using UnityEngine;

public class NotificationOperationModel : BaseModel
{
    public const string URL = "ajax/web-analyze/send";

	// ANALYZE_IDは4つくらいあり
	private const string ANALYZE_ID_NEWS_OPEN = "NEWS_OPEN";
	private const string ANALYZE_ID_NEWS_OPEN_IMPORTANT = "NEWS_IMPORTANT";
	private const string ANALYZE_ID_NEWS_CLOSE			= "NEWS_CLOSE";
	private const string ANALYZE_ID_NEWS_BACK			= "NEWS_BACK";

	// EVENT_TYPEは1=クリック,2=表示時間　であるが2は未実装なので1固定
	private const int EVENT_TYPE_CLICK = 1;

	public enum AnalyzeType
	{
		NewsOpen,			// お知らせ一覧で項目をクリックした時
		NewsImportant,		// 重要なお知らせで項目をクリックした時
		NewsClose,			// お知らせ詳細を閉じた時(キープを含む)
		NewsBack,			// お知らせ詳細からお知らせ一覧(ヘッダーの×ボタン)に戻った時
	}

	public class SendParam
	{
		public string analyzeId = string.Empty;
		public int id;
		public int userId;
		public bool isClient = true;
		public int time;
		public int eventType = EVENT_TYPE_CLICK;

		private float m_startTime;

		/// <summary>
		/// Reads the player id from GlobalDataManager.I.m_Player.info.id and narrows it to int. It
		/// also stores Unity's Time.time as the start of the elapsed-time count.
		/// </summary>
		public SendParam(int _newsId)
		{
			this.id = _newsId;
			this.userId = (int)(GlobalDataManager.I.m_Player.info.id);
			eventType = EVENT_TYPE_CLICK;
			m_startTime = Time.time;
		}

		/// <summary>
		/// Maps the action to its analyze id string. A value outside the four cases leaves
		/// analyzeId unchanged but still updates time.
		/// </summary>
		public void UpdateAnalyzeData(AnalyzeType _analyzeType)
		{
			// TimeとanalyzeIdを更新
			switch(_analyzeType)
			{
				case AnalyzeType.NewsOpen:
					analyzeId = ANALYZE_ID_NEWS_OPEN;
					break;
				case AnalyzeType.NewsImportant:
					analyzeId = ANALYZE_ID_NEWS_OPEN_IMPORTANT;
					break;
				case AnalyzeType.NewsClose:
					analyzeId = ANALYZE_ID_NEWS_CLOSE;
					break;
				case AnalyzeType.NewsBack:
					analyzeId = ANALYZE_ID_NEWS_BACK;
					break;
			}

			// The int cast truncates: created at 10.2 s and updated at 15.9 s, time becomes 5.
			time = (int)(Time.time - m_startTime);
		}
	}
}
