/*
 * Makes a monster move away from the position of a target GameObject, which is read from a named
 * parameter, by a set distance and either running or not. Owners without a Monster component, or
 * with no parameter found, do nothing, and Finish is always called.
 */
using UnityEngine;
using System;
using AISystem;

namespace AISystem.Actions
{
	/// <summary>
	/// EnemyのAIで呼ばれる関数です
	/// 目標から距離をとる処理です。
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class EscapeFromTarget : BaseAction
	{
		[StoreParameter(true, typeof(GameObjectParameter))]
		public string target = null;
		public float distance = 3f;
		public bool isRun = true;
		
		public override void OnEnter()
		{
			// The direct cast throws InvalidCastException if the named parameter exists but is not
			// a GameObjectParameter.
			GameObjectParameter targetParameter = (GameObjectParameter)owner.GetParameter(target);

			Monster monster = owner.gameObject.GetComponent<Monster>();
			if(null != monster && null != targetParameter){
				monster.EscapeFromCertainPos(targetParameter.Value.transform.position,distance,isRun);
			}
			
			Finish();
		}
	}
}
