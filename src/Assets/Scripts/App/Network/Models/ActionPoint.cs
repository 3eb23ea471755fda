/*
 * Groups the action point recovery types: a send body naming a location and item ids, a response
 * with user status, items and action point info, and recovery item records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 行動ポイント
public class ActionPoint
{
	// 行動ポイント回復
	public class RecoveryModel : BaseModel
	{
		public Param result = new Param();

		public class SendParam
		{
			public int locationId;
			public List<int> useItemIdList = new List<int>();
		}

		[Serializable]
		public class Param
		{
			public UserStatusModel.Param userStatus;
			public List<ItemModel.Param> items = new List<ItemModel.Param>();
			public LocationModel.ActionPointParam userActionPointInfo;
		}
	}
	// 行動ポイント回復手段
	public class RecoveryItemModel
	{
		public int id;
		public int requirementId;
		public int requirementNum;
		public int requirementType;
	}
}
