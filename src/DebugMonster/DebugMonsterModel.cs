/*
 * Response model for the debug monster request at URL, holding a monster list.
 */
using System.Collections.Generic;

public class DebugMonsterModel : BaseModel
{
	public static string URL = "ajax/debug/monster";

	public List<QuestGenerateModel.Monster> monsters = new List<QuestGenerateModel.Monster>();
}
