/*
 * Sends the king crab's knock-down state as a packet that holds nothing but the crab's stage
 * object ID. ToPacket resolves the state's owner to that ID. ToState looks the ID up as a
 * Monster_2000 and wraps it in a new KingCrabStateKnockDown.
 */
using UnityEngine;

/// <summary>
/// ノックダウン
/// </summary>
[StatePacket(typeof(KingCrabStateKnockDown), typeof(Converter))]
public class Coop_Model_KingCrabStateKnockDown : Coop_Model_StatePacket
{
    public Coop_Model_KingCrabStateKnockDown()
    {
        packet_type = PACKET_TYPE.KINGCRAB_KNOCK_DOWN;
    }

    /// <summary>
    /// ノックダウンとのやり取り
    /// </summary>
    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
			// No cast to the packet's own type is needed, because only the base dest_object_id is
			// read.
			Monster_2000 tmpBomMonster = (Monster_2000)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			KingCrabStateKnockDown tmpBomState = new KingCrabStateKnockDown(tmpBomMonster);
            return tmpBomState;
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            KingCrabStateKnockDown tmpBombState = (KingCrabStateKnockDown)state;
            Coop_Model_KingCrabStateKnockDown tmpBomModel = new Coop_Model_KingCrabStateKnockDown();
            tmpBomModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(tmpBombState.owner);
            return tmpBomModel;
        }
    }
}
