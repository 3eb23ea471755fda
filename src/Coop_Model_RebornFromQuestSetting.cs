using System.Collections.Generic;

/// <summary>
/// クエスト設定による1回限りの復活（ワープ後にバリアを張る時など）の同期
/// </summary>
public class Coop_Model_RebornFromQuestSetting : Coop_Model_Base
{
	/// <summary>
	/// Packet naming the revived player and the effect. Its continue tokens stay null unless the
	/// sender fills them in.
	/// </summary>
	public int playerId;
	public int effectId;
	public List<QuestGenerateModel.UserContinueToken> userContinueTokens = null;

	public Coop_Model_RebornFromQuestSetting()
	{
		packet_type = PACKET_TYPE.REBORN_FROM_QUEST_SETTING;
	}
}
