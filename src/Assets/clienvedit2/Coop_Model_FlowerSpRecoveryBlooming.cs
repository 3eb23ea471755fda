/*
 * Sends a recovery flower's blooming state as a packet holding the flower's stage object ID and a
 * maximum SP value. ToPacket copies MaxSp off FlowerSpRecovery.FlowerStateBlooming and resolves
 * its owner to an ID. ToState looks that ID up, builds a new blooming state for the flower, and
 * copies MaxSp back.
 */
using UnityEngine;

[StatePacket(typeof(FlowerSpRecovery.FlowerStateBlooming), typeof(Converter))]
/// <summary>
/// 回復の花の状態(FlowerSpRecovery.FlowerStateBlooming) 送信用Model 
/// </summary>
public class Coop_Model_FlowerSpRecoveryBlooming : Coop_Model_StatePacket
{	
	public Coop_Model_FlowerSpRecoveryBlooming()
	{
		this.packet_type = PACKET_TYPE.FLOWER_SP_RECOVERY_BLOOMING;
	}
	
	/// <summary>
	/// 最大Spゲージ量
	/// </summary>
	public int msp;
	/// <summary>
	/// MaxSp is the only payload besides the ID. Both conversions copy it one to one, so a value
	/// written by ToPacket comes back unchanged through ToState.
	/// </summary>
	public int MaxSp { get { return this.msp; } set { this.msp = value; } }
	
	public class Converter : IStatePacketConverter
	{
		public Converter(){}
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_FlowerSpRecoveryBlooming tmpPacket = (Coop_Model_FlowerSpRecoveryBlooming)packet;
	        FlowerSpRecovery spFlowerSpRecovery = (FlowerSpRecovery)Singleton<StageManager>.I.GetStageObject(tmpPacket.dest_object_id);
	        FlowerSpRecovery.FlowerStateBlooming tmpState = new FlowerSpRecovery.FlowerStateBlooming(spFlowerSpRecovery);
			// Set after construction, because the constructor takes only the flower.
			tmpState.MaxSp = tmpPacket.MaxSp;
	        return tmpState;
		}
	    public Coop_Model_StatePacket ToPacket(IState state)
	    {
	        FlowerSpRecovery.FlowerStateBlooming tmpState = (FlowerSpRecovery.FlowerStateBlooming)state;
	        Coop_Model_FlowerSpRecoveryBlooming tmpPacket = new Coop_Model_FlowerSpRecoveryBlooming();
	        tmpPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(tmpState.owner);
			tmpPacket.MaxSp = tmpState.MaxSp;
	        return tmpPacket;
	    }
	}
}
