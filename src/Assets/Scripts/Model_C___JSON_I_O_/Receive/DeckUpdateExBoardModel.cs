/*
 * Response for updating the board fragments on a card. It returns the cards and items as they are
 * after the change, along with the fragments, the board state and the user status.
 */
using System;
using System.Collections.Generic;

public class DeckUpdateExBoardModel : BaseModel
{
	[Serializable]
	public class Param
	{
		/// <summary>
		/// Holds the cards as they are after the update, so callers can replace their cached
		/// copies.
		/// </summary>
		public List<CardModel.Param> afterCards = new List<CardModel.Param>();
		public List<ItemModel.Param> afterItems = new List<ItemModel.Param>();
		public List<ExBoardModel.Param> fragments = new List<ExBoardModel.Param>();
		public ExBoardTreeListModel.Board board = new ExBoardTreeListModel.Board();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
	}

	public DeckUpdateExBoardModel.Param result = new DeckUpdateExBoardModel.Param();

	public static string URL = "ajax/deck/updatefragment";
}
