/*
 * Sends a recovery flower's bud state as a packet that holds nothing but the flower's stage object
 * ID. ToPacket resolves the state's owner to that ID. ToState looks the ID up, casts the object to
 * FlowerSpRecovery, and wraps it in a new FlowerSpRecovery.FlowerStateBud with no other data.
 */
using UnityEngine;

[StatePacket(typeof(FlowerSpRecovery.FlowerStateBud), typeof(Converter))]
/// <summary>
/// 回復の花の状態(FlowerSpRecovery.FlowerStateBud) 送信用Model 
/// </summary>
public class Coop_Model_FlowerSpRecoveryBud : Coop_Model_StatePacket
{	
	public Coop_Model_FlowerSpRecoveryBud()
	{
		this.packet_type = PACKET_TYPE.FLOWER_SP_RECOVERY_BUD;
	}
	
	public class Converter : IStatePacketConverter
	{
		public Converter(){}
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_FlowerSpRecoveryBud tmpPacket = (Coop_Model_FlowerSpRecoveryBud)packet;
	        // An object under this ID that is not a FlowerSpRecovery makes this cast throw.
	        FlowerSpRecovery spFlowerSpRecovery = (FlowerSpRecovery)Singleton<StageManager>.I.GetStageObject(tmpPacket.dest_object_id);
	        FlowerSpRecovery.FlowerStateBud tmpState = new FlowerSpRecovery.FlowerStateBud(spFlowerSpRecovery);
	        return tmpState;
		}
	    public Coop_Model_StatePacket ToPacket(IState state)
	    {
	        FlowerSpRecovery.FlowerStateBud tmpState = (FlowerSpRecovery.FlowerStateBud)state;
	        Coop_Model_FlowerSpRecoveryBud tmpPacket = new Coop_Model_FlowerSpRecoveryBud();
	        tmpPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(tmpState.owner);
	        return tmpPacket;
	    }
	}
}
