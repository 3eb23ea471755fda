/*
 * Response model for the explore start endpoint. Its result groups the cards, user explores and
 * decks the server returns, and each list starts out empty rather than null.
 */
using System.Collections.Generic;

public class ExploreStartModel : BaseModel
{
	public class Param
	{
		public List<CardModel.Param> cards = new List<CardModel.Param>();

		public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();

		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
	}

	public static string URL = "ajax/explore/start";

	public Param result = new Param();
}
