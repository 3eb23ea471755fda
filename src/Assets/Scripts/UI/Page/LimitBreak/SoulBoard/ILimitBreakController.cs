/*
 * Limit break screen contract: Setup opens it for a unit; Close hides it, Destroy removes it.
 */
using System.Collections.Generic;

namespace SoulBoard
{
	/// <summary>
	/// 限界突破画面の操作
	/// </summary>
	public interface ILimitBreakController
	{
		/// <summary>対象ユニットと突破コストで開く</summary>
		void Setup(UnitModel.Param unit, List<SkillTreeListModel.ExceedCost> exceedCosts);

		void Close();

		void Destroy();
	}
}
