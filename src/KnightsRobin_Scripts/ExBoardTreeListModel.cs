/*
 * Holds the server reply for an EX board tree. It contains a Board with four fixed slots, each
 * with its equipped fragment and skill tree. It also holds per-slot lists of the items and soul
 * needed to open a slot. Slot indexes 0 to 3 line up with UnitExBoardModel.Slot, and lookups
 * outside that range give false or null.
 */
using System.Collections.Generic;

public class ExBoardTreeListModel : BaseModel
{

	[System.Serializable]
	public class SlotOpenItem
	{
		/// <summary>
		/// items returns the itemCost list itself, so a change made through either name affects the
		/// same list.
		/// </summary>
		public List<ItemModel.Param> items {get{ return itemCost; }}

		public List<ItemModel.Param> itemCost = new List<ItemModel.Param>();

		public int setId;
		public int slotNo;
		public int soul;
	}

	/// <summary>
	/// 盤
	/// </summary>
	[System.Serializable]
	public class Board
	{
		[System.Serializable]
		public class Slot
		{
			/// <summary>
			/// A slot holds a board when its fragment's EqUcId is nonzero; the default fragment has
			/// eqUcId "0", so a new Slot reports false.
			/// </summary>
			public bool isExBoard{get{ return !(userFragment.EqUcId == 0ul); }}
			
			public ExBoardModel.Param userFragment = new ExBoardModel.Param();
			public List<SkillTreeListModel.Skill> skillTree = new List<SkillTreeListModel.Skill>();
			public int skillCnt;
		}

		public Slot slot1 = new Slot();
		public Slot slot2 = new Slot();
		public Slot slot3 = new Slot();
		public Slot slot4 = new Slot();
		
		public bool isExBoardInSlot(int slot)
		{
			if (slot < 4) {
				if (slot == 0) {
					return slot1.isExBoard;
				}
				else if (slot == 1) {
					return slot2.isExBoard;
				}
				else if (slot == 2) {
					return slot3.isExBoard;
				}
				else if (slot == 3) {
					return slot4.isExBoard;
				}
			}
			return false;
		}

		public Slot getExBoardInfo(int slot)
		{
			if (slot < 4) {
				if (slot == 0) {	
					return slot1;
				}
				else if (slot == 1) {	
					return slot2;
				}
				else if (slot == 2) {	
					return slot3;
				}
				else if (slot == 3) {	
					return slot4;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// 受信
	/// </summary>
	[System.Serializable]
	public class Param
	{
		public Board board = new Board();
		public CardModel.Param userCard = new CardModel.Param();
		
		public List<SlotOpenItem> slotOpenItem1 = new List<SlotOpenItem>();
		public List<SlotOpenItem> slotOpenItem2 = new List<SlotOpenItem>();
		public List<SlotOpenItem> slotOpenItem3 = new List<SlotOpenItem>();
		public List<SlotOpenItem> slotOpenItem4 = new List<SlotOpenItem>();
		
		public SlotOpenItem getSlotOpenItem(int index)
		{
			switch(index)
			{
				case 0: //UnitExBoardModel.Slot.Slot1
					// Only the first entry of each slot's list is used: an empty list throws
					// ArgumentOutOfRangeException, and an index outside 0 to 3 returns null.
					return slotOpenItem1[0];
				case 1: //UnitExBoardModel.Slot.Slot2
					return slotOpenItem2[0];
				case 2: //UnitExBoardModel.Slot.Slot3
					return slotOpenItem3[0];
				case 3: //UnitExBoardModel.Slot.Slot4
					return slotOpenItem4[0];
			}
			return null;
		}
	}
	
	public static string URL = "ajax/fragment/tree";
	public Param result = new Param();
}

public class ExBoardTreeListSendParam
{
	public string ucId = string.Empty;
}
