/*
 * Models in the Friend namespace for player follow limits and friend lists. Their type names
 * FriendModel and FriendInfo repeat global ones. Inside namespace Friend those names resolve to
 * these types, so List<FriendInfo> here holds Friend.FriendInfo entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Friend
{
	public class PlayerModel : BaseModel
	{
		public class Param
		{
			public List<PlayerInfo> player_info;
		}

		/// <summary>
		/// Unlike the other models, result starts as null.
		/// </summary>
		public Param result;
	}

	[SerializeField]
	public class PlayerInfo
	{
		public int MaxFollowingNumber;

		public int MaxFollowerNumber;

		public int NowFollowingNumber;

		public int NowFollowerNumberl;
	}

	public class FriendModel : BaseModel
	{
		public class Param
		{
			public List<FriendInfo> friendinfo;
		}

		/// <summary>
		/// The data is held in param, not in a result field.
		/// </summary>
		public Param param = new Param();
	}

	[SerializeField]
	public class FriendInfo
	{
		public int lerder_chara;

		public int lerder_type;

		public string name;

		public int user_level;

		public int follow_mutual;

		public int follow_check;

		public string message;

		public int user_id;

		public int lerder_chara_hp;

		public int lerder_chara_attack;

		public int cheerable_check;

		public int anime;

		public int bunkei;

		public int rikei;

		public int seikatsu;

		public int sports;

		public int geinou;
	}
}
