/*
 * Packet with player, reviver and effect ids, an HP rate, and a list of user continue tokens. The
 * list is not created here, so it starts null.
 */
using System.Collections.Generic;


public class Coop_Model_RaysAction : Coop_Model_Base
{
	public int playerId;
	public int reviverId;
	public float hpRate;
	public int effectId;
	public List<QuestGenerateModel.UserContinueToken> userContinueTokens;

	// デフォルトコンストラクタ
	public Coop_Model_RaysAction()
	{
		packet_type = PACKET_TYPE.RAYS_ACTION;
	}
}
