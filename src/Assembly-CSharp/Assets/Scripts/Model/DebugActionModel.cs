/*
 * Debug action-setting model holding its request path, one action skill and an attack list that
 * starts empty.
 */
using System.Collections.Generic;

// デバッグ用: 行動設定
public class DebugActionModel : BaseModel
{
	// リクエストURL保存用変数
	public static string URL = "ajax/debug/action";

	public QuestGenerateModel.ActionSkill actionSkill; 
	public List<QuestGenerateModel.Attack> attacks = new List<QuestGenerateModel.Attack>();
}
