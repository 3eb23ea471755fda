/*
 * Converts a carryable object's carried state to a packet and back through the nested Converter
 * named in the StatePacket attribute. Besides the object's stage object id, it carries the
 * touching player's id, which is copied straight between state and packet in both directions.
 */
using UnityEngine;
using Message;

[StatePacket(typeof(CarryableObjectBase.CarryableObjectCarried), typeof(Converter))]
public class Coop_Model_CarryableObjectCarried : Coop_Model_StatePacket {
	public Coop_Model_CarryableObjectCarried() : base()
	{
		packet_type = PACKET_TYPE.CARRYABLE_OBJECT_CARRIED;
	}

	/// <summary>
	/// Backing field for touchPlayerId; because it is private, it is reached only through the
	/// property.
	/// </summary>
	private int tpi;
	public int touchPlayerId  { get {return tpi;} set{tpi = value;}}

	public new class Converter : IStatePacketConverter {
		public Converter()
		{ }

		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_CarryableObjectCarried _packet = (Coop_Model_CarryableObjectCarried)packet;
			// The hard cast throws if the id resolves to a non-null object of another type.
			CarryableObjectBase carryableObject = (CarryableObjectBase)Singleton<StageManager>.I.GetStageObject(_packet.dest_object_id);
			CarryableObjectBase.CarryableObjectCarried state = new CarryableObjectBase.CarryableObjectCarried(carryableObject);
			state.touchPlayerId = _packet.touchPlayerId;
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			CarryableObjectBase.CarryableObjectCarried _state = (CarryableObjectBase.CarryableObjectCarried)state;
			var packet = new Coop_Model_CarryableObjectCarried();
			packet.touchPlayerId = _state.touchPlayerId;
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( _state.owner );
			return packet;
		}
	}
}
