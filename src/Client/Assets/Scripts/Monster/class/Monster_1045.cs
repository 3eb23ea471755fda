/*
 * Variant of Monster_1000 that disables UpdateFanrir, takes its stealth-walk and jump motions from
 * fixed motion-list entries, and turns hit mode back on after every action.
 */
using UnityEngine;

/// <summary>
/// Monster_1000の派生モンスター
/// </summary>
public class Monster_1045 : Monster_1000
{
	/// <summary>
	/// 何もしない
	/// </summary>
	protected override void UpdateFanrir()
	{
		// NOP
	}

	/// <summary>
	/// 忍び歩きモーション名取得
	/// </summary>
	protected override string GetWalkStealthily(bool isRight)
	{
		return GetMotionNameWithMotionList((isRight) ? 9 : 10);
	}

	protected override string GetJaggerStateJumpAnimationName()
	{
		return GetMotionNameWithMotionList(5);
	}

	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		SetHitMode(true);
		base.OnActionEnd(skill);
	}
}
