/*
 * Forces a rolling slash in a given direction: it turns instantly, then plays enemy skill 6, or a
 * fixed action path when that skill is not in the table.
 */
using UnityEngine;

public class Monster_1066 : Monster_1057 
{
	public Monster_1066()
	{
	}

	/// <summary>
	/// 強制切り裂きローリング
	/// </summary>
	/// <param name="direction">移動方向</param>
	public override void ForceRolling(Vector3 direction)
	{
		TargetRotate = Util.LookRotation( direction );
		transform.rotation = TargetRotate;
		
		int skill_no = GetEnemySkillId(6);
		CharacterStateAction action;
		if(ActionSkillTable.Datas.ContainsKey(skill_no)) {
			action = Skill(skill_no);
		}
		else {
			// フォールバック
			string path = "act_11066101";
			action = PlayActionPath(path);
		}
		// Marks the action as rolling and turns off thinking while it plays.
		action.IsRolling = true;
		action.isThinkingValid = false;
	}
}
