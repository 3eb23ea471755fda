/*
 * Defines the sell-all call for random-drop rewards: SendParam posts a reward type and a drop
 * group id to its URL, and ReceiveParam decodes the updated user status, decks and accessories.
 */
using System;
using System.Collections.Generic;

namespace RandomDropRewardModel
{	
	namespace Sell
	{    
		public class SendParam
		{
			public SendParam()
			{
				rewardType = 0;
				randomDropGroupId = 0;
			}
			public static string URL = "ajax/random-drop-reward/sell-all";
			public int rewardType;               // const RandomDropRewardSell::TYPE_XXX (0～1)アイテム獲得の場合は、const RandomDropRewardSellItem::TYPE_XXX
			public int randomDropGroupId;        // 対象の「random_drop_group.id」
		}
		
		public class ReceiveParam : BaseModel
		{
			[Serializable]
			public class Param
			{
				public Param()
				{
					accessories = new List<AccessoryModel.Param>();
				}
				public UserStatusModel.Param userStatus = new UserStatusModel.Param();
				public List<DeckModel.Param> decks = new List<DeckModel.Param>();
				public List<AccessoryModel.Param> accessories;
			}
			/// <summary>
			/// Has no initializer, so it is null until assigned.
			/// </summary>
			public Param result;
		}
	}
}
