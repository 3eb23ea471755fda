/*
 * Request body for the skill tree list, naming the equipped spirit stone by an id string that is
 * empty by default.
 */
using UnityEngine;

public class SkillTreeListSendParam
{
	// 装備精霊石
	public string ucId = string.Empty;
}
