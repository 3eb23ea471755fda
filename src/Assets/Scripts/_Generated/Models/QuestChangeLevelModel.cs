/*
 * Model for the quest level-change path; its serializable Param result declares no fields.
 */
using System;

public class QuestChangeLevelModel : BaseModel
{
	public QuestChangeLevelModel()
	{
	}

	public static readonly string URL = "ajax/quest/change-level";

	public QuestChangeLevelModel.Param result = new QuestChangeLevelModel.Param();

	[Serializable]
	public class Param
	{
	}
}
