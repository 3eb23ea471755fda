/*
 * Holds one page of friend info along with the total page count and an int favorite flag. The
 * request carries only the page number to fetch.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TownFriendModel : BaseModel {
	
	[Serializable]
	public class Param {
		/// <summary>
		/// フレンド総ページ数
		/// </summary>
		public int pageNumMax;

		/// <summary>
		/// お気に入り制限が開放されているかどうか。
		/// </summary>
		public int favoriteOpen;
		
		/// <summary>
		/// フレンド情報リスト
		/// </summary>
		public List<FriendInfo> friendInfoList = new List<FriendInfo> ();

		/// <summary>
		/// お気に入り制限が開放されているかどうか。
		/// </summary>
		public bool IsFavoriteOpen { 
			get { 
				// Only exactly 1 counts as open, so 0, 2 or any other value reads as closed.
				return favoriteOpen == 1;
			}
		}

	}
	public Param result = new Param ();

	public class RequestFriendList {
		public static string path = "ajax/city/friendlist";
		
		public int page;
	}

}
