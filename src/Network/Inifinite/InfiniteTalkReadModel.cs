/// <summary>
/// Describes the talk-read request by script code; result and its reward start as empty instances,
/// while talkScriptInfo stays null until assigned.
/// </summary>
public class InfiniteTalkReadModel : BaseModel
{
	public class Param
	{
		public InfiniteTopModel.InfiniteTalkInfo talkScriptInfo;

		public QuestCompleteModel.SubMissionReward.ClearIds.Info reward = new QuestCompleteModel.SubMissionReward.ClearIds.Info();
	}

	public static string URL = "ajax/dungeon/talkread";

	public InfiniteTalkReadModel.Param result = new InfiniteTalkReadModel.Param();

	public class InfiniteTalkReadPostParameter
	{
		public string scriptCd;
	}
}
