/*
 * Holds the reply after an advanced job reset: the card, the decks and the user status.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 上級職リセット
public class ResetAdvancedJobModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public CardModel.Param card;
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
		public UserStatusModel.Param userStatus;
	}
}
