/*
 * Packet with player and reviver ids and a continue token list that starts as null, tagged
 * CONTINUE.
 */
using System.Collections.Generic;

public class Coop_Model_Continue : Coop_Model_Base 
{
	public int playerId;
	public int reviverId;
	public List<QuestGenerateModel.UserContinueToken> userContinueTokens = null;

	public Coop_Model_Continue()
	{
		packet_type = PACKET_TYPE.CONTINUE;
	}
}
