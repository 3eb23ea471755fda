/*
 * Debug skill-setting model holding its request path plus lists of action skills and attacks, both
 * starting empty.
 */
using System.Collections.Generic;
using UnityEngine;

// デバッグ用: スキル設定
public class DebugSkillModel : BaseModel
{
	// リクエストURL保存用変数
	public static string URL = "ajax/debug/skill";

	public List<QuestGenerateModel.ActionSkill> actionSkills = new List<QuestGenerateModel.ActionSkill> ();

	public List<QuestGenerateModel.Attack> attacks = new List<QuestGenerateModel.Attack> ();
}
