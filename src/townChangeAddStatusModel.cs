/*
 * Pairs a Post that sends the isAddStatusKeepBuilding int with a Response. The Response returns
 * that flag with user status, an added-parameter block and a card list that starts empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class TownChangeAddStatusModel : BaseModel {
	
	public static readonly string URL = "ajax/city/change-add-status-option";
	public Response result = new Response ();

	public class Response {
		public int isAddStatusKeepBuilding = 0;

		public UserStatusModel.Param userStatus;
		public UserStatusModel.AddParameter addParameter;

		public List<CardModel.Param> cards = new List<CardModel.Param> ();
	}

	public class Post {
		public int isAddStatusKeepBuilding = 0;
	}

}
