/*
 * Serializable comeback-bonus record holding an effect asset name, a day count, period and notice
 * texts, and the list of granted bonuses.
 */
using System;
using System.Collections.Generic;

public partial class DailyBonusModel
{
	// 復帰ボーナス
	[Serializable]
	public class ComeBackBonus
	{
		public string eventName = string.Empty;		// 演出アセットの名前
		public int count;							// 復帰までの日数
		public string term = string.Empty;			// 期間表示
		public string attention = string.Empty;		// 注意書き
		public List<PresentModel.Param> getBonus = new List<PresentModel.Param>();	// 受け取ったボーナス
	}
}
