/// <summary>
/// 捕食されて行動できない状態の同期
/// </summary>
public class Coop_Model_CharacterPredationUnableAct : Coop_Model_Base
{
	/// <summary>捕食したキャラのオブジェクトID</summary>
	public int predatorId = -1;
	/// <summary>エフェクトID</summary>
	public int effectId;

	/// <summary>
	/// A new packet has predatorId -1 and effectId 0; the constructor sets only the packet type.
	/// </summary>
	public Coop_Model_CharacterPredationUnableAct()
	{
		packet_type = PACKET_TYPE.CHARACTER_PREDATION_UNABLE_ACT;
	}
}
