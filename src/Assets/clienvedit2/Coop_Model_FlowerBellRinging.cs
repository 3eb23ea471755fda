/*
 * Sends a flower bell's ringing state as a packet that holds nothing but the bell's stage object
 * ID. ToPacket resolves the state's owner to that ID. ToState looks the ID up, casts the object to
 * FlowerBell, and wraps it in a new FlowerBell.FlowerBellRingingState with no other data.
 */
using UnityEngine;

[StatePacket(typeof(FlowerBell.FlowerBellRingingState), typeof(Converter))]
/// <summary>
/// 花の状態(FlowerBell.FlowerBellRingingState) 送信用Model
/// </summary>
public class Coop_Model_FlowerBellRinging : Coop_Model_StatePacket
{	
	public Coop_Model_FlowerBellRinging()
	{
		this.packet_type = PACKET_TYPE.FLOWER_BELL_RINGING;
	}
	
	public class Converter : IStatePacketConverter
	{
		public Converter(){}
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_FlowerBellRinging tmpPacket = (Coop_Model_FlowerBellRinging)packet;
	        // An object under this ID that is not a FlowerBell makes this cast throw.
	        FlowerBell flowerBell = (FlowerBell)Singleton<StageManager>.I.GetStageObject(tmpPacket.dest_object_id);
	        FlowerBell.FlowerBellRingingState tmpState = new FlowerBell.FlowerBellRingingState(flowerBell);
	        return tmpState;
		}
	    public Coop_Model_StatePacket ToPacket(IState state)
	    {
	        FlowerBell.FlowerBellRingingState tmpState = (FlowerBell.FlowerBellRingingState)state;
	        Coop_Model_FlowerBellRinging tmpPacket = new Coop_Model_FlowerBellRinging();
	        tmpPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(tmpState.owner);
	        return tmpPacket;
	    }
	}
}
