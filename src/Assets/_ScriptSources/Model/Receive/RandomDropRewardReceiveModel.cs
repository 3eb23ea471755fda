/*
 * Defines the random-drop reward receive call: SendParam names the reward type, drop group and
 * reward id posted to its URL, all zero until set, and ReceiveParam decodes the returned user
 * status, decks and accessories.
 */
using System;
using System.Collections.Generic;

namespace RandomDropRewardModel
{	
	namespace Receive
	{    
		public class SendParam
		{
			public SendParam()
			{
				rewardType = 0;
				randomDropGroupId = 0;
				rewardId = 0;
			}
			public static string URL = "ajax/random-drop-reward/receive";
			public int rewardType;               
			public int randomDropGroupId;        
			public int rewardId;                 
		}
		
		public class ReceiveParam : BaseModel
		{
			[Serializable]
			public class Param
			{
				public Param()
				{
					decks = new List<DeckModel.Param>();
					accessories = new List<AccessoryModel.Param>();
				}
				public UserStatusModel.Param userStatus = new UserStatusModel.Param();
				public List<DeckModel.Param> decks;
				public List<AccessoryModel.Param> accessories;
			}
			/// <summary>
			/// Has no initializer, so it is null until assigned.
			/// </summary>
			public Param result;
		}
	}
}
