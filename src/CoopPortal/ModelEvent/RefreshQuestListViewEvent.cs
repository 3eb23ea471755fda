/*
 * Carries a difficulty model to model event receivers; ModelManager.RefreshQuestListView sends it
 * with the currently selected difficulty, which is null when none is selected.
 */
using UnityEngine;

namespace CoopPortal
{
	// <summary>
	// クエスト更新
	// </summary>
	public class RefreshQuestListViewEvent : ModelEventBase
	{
		public RefreshQuestListViewEvent( DifficultModel difficult )
		{
			this.Difficult = difficult;
		}

		// <summary>
		// ModelEventIdを返す
		// </summary>
		public override ModelEventId GetEventId()
		{
			return ModelEventId.RefreshQuestListView;
		}
		
		/// <summary>
		/// 難易度
		/// </summary>
		public DifficultModel Difficult{ get; private set; }
	}
}
