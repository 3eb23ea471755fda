/*
 * Lists the set's ex boards in a grid. Initialize creates one row per board and repositions the
 * grid. Refresh later fills each row by index, so the set passed in must hold at least as many
 * boards as the one used at initialization.
 */
using UnityEngine;

namespace EquipmentSet
{
	public class ExBoardContentView : ContentViewBase
	{
		[SerializeField]
		private UIGrid m_grid;

		private ExBoardListViewComponent[] m_listComponents;

		public static ExBoardContentView Create(Transform parent)
		{
			return UI_Util.CreateUI<ExBoardContentView>(parent, Defines.GetUIPrefabPath("ExBoardContentView"));
		}

		public override void Initialize(SetDataModel data)
		{
			ExBoardData[] exBoards = data.ExBoardSet.exBoards;
			int num = Util.Size(exBoards);
			this.m_listComponents = new ExBoardListViewComponent[num];
			for (int i = 0; i < num; i++)
			{
				this.m_listComponents[i] = ExBoardListViewComponent.Create(this.m_grid.transform);
			}
			this.m_grid.Reposition();
		}

		public override void Refresh(SetDataModel setData)
		{
			int i = 0;
			int num = Util.Size(this.m_listComponents);
			while (i < num)
			{
				this.m_listComponents[i].Refresh(setData.ExBoardSet.exBoards[i]);
				i++;
			}
		}
	}
}
