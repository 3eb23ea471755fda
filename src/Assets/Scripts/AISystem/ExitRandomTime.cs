/*
 * Fixes an exit time in OnEnter as the current game time plus a random wait drawn between a
 * minimum and a maximum. Validate passes once game time moves past that point.
 */
namespace AISystem
{
	using System;
	using UnityEngine;
	
	/// <summary>
	/// Becomes valid after a random wait time taken from the AI settings.
	/// 
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class ExitRandomTime : BaseCondition
	{
		private float exitTime;
		
		public override void OnEnter() 
		{
			GameObject gameObject = ((UnityEngine.Component)this.owner).gameObject;
			Character component = gameObject.GetComponent<Character>();
			float min = 0.0f;
			float max = 0.0f;
			
			// The range comes from the playable AI controller's current AI info, or from the
			// shared friend AI info. For any other character, or a playable AI without that
			// controller, both bounds stay 0.
			if (component.IsPlayableAI)
			{
				Player player = component as Player;
				PlayableAIController controller = player.controller as PlayableAIController;
				
				if (controller != null) {
					min = controller.CurrentAIInfo.waitMinSec;
					max = controller.CurrentAIInfo.waitMaxSec;
				}
			}
			else if (component.controller is FriendAIController)
			{
				min = FriendAIController.friendAIInfo.waitMinSec;
				max = FriendAIController.friendAIInfo.waitMaxSec;
			}
			
			MinMax minMax = new MinMax(min, max);
			this.exitTime = UnityEngine.Time.time + minMax.GetRandom();
		}
		
		public override bool Validate()
		{
			return UnityEngine.Time.time > this.exitTime;
		}
	}
}
