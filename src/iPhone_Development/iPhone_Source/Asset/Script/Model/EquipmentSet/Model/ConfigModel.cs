/*
 * Screen settings taken from the initialization data, with slot counts defaulting to two
 * accessories and four ex boards.
 */
namespace EquipmentSet
{
	public class ConfigModel : ObservableModelBase<ConfigModel>
	{
		public int accessoryNum = 2;

		public int exBoardSlotNum = 4;

		public bool isExBoardReleased;

		public bool isFooterVisible;

		public bool isHeaderVisible;

		public ConfigModel(InitializeParameter initParam)
		{
			// Released only when both the player flag and the unit card's slot flag are true.
			isExBoardReleased = (initParam.masterData.player.info.IsOpenExBoard && initParam.unit.Card.IsOpenExBoardSlot);
			isFooterVisible = initParam.isFooterVisible;
			isHeaderVisible = initParam.isHeaderVisible;
		}
	}
}
