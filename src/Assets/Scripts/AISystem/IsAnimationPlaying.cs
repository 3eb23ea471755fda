/*
 * Checks, through the owner's Animation component, whether the named animation is playing. equals
 * chooses whether playing or not playing passes.
 */
namespace AISystem
{
	using System;

	
	/// <summary>
	/// 指定アニメが再生中かどうかを返す
	/// 
	///    <param name="layer">
	///    レイヤ番号
	///    </param>
	/// 
	///    <param name="animationName">
	///    アニメ名
	///    </param>
	///    
	///    <param name="equals">
	///    チェック条件. trueならアニメが再生中のときOK. falseなら再生中でないときOK.
	///    </param>
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class IsAnimationPlaying : BaseCondition
	{
		public int	layer;
		public String animationName;
		public Boolean  equals;
		private UnityEngine.Animation	animaton;
		
		public override void OnEnter() 
		{ 
			Character character = ((UnityEngine.Component)owner).gameObject.GetComponent<Character>();
			if (character != null) {
				animaton = character.GetComponent<UnityEngine.Animation>();
			}
		}
		
		
		public override bool Validate()
		{
			// Without a Character or an Animation component, nothing counts as playing, so only
			// equals false passes.
			if (animaton == null) {
				return !equals;
			}
			else {
				return animaton.IsPlaying(animationName) == equals;
			}
		}
	}
}
