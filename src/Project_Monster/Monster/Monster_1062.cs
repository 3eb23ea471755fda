using UnityEngine;

/// <summary>
/// モンスター：マンイーター 第3話/第4話ボス
/// </summary>
public class Monster_1062 : Monster_1061 
{	
	public Monster_1062()
	{
	}

	/// <summary>
	/// 通常時以外は専用モーションで歩く
	/// </summary>
	public override void PlayMotionWalk()
	{
		// Mode 0 uses the normal walk; any other mode uses motion 10.
		if(m_modeType == 0) {
			base.PlayMotionWalk();
		}
		else {
			currentAnimationName = GetMotionName(10);
			Motion.CrossFade(animation, currentAnimationName);
		}
	}

	/// <summary>
	/// アクション開始時のコールバック
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionStart(ActionSkillTable.Data skill)
	{
		base.OnActionStart(skill);
	}
	
	/// <summary>
	/// アクション終了時のコールバック
	/// </summary>
	/// <param name="skill">Skill.</param>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		base.OnActionEnd(skill);
	}
}
