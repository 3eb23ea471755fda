/*
 * Carries a door's open state across the network, together with a flag saying whether a message
 * goes with it. ToPacket records the door's stage object ID and the flag. ToState looks the door
 * up by that ID, builds a new Door.DoorStateOpen for it, and then copies the flag.
 */
using UnityEngine;
using System;

/// <summary>
/// ドア開きのModel
/// </summary>
[StatePacket(typeof(Door.DoorStateOpen), typeof(Converter))]
public class Coop_Model_DoorOpen : Coop_Model_StatePacket
{
    public Coop_Model_DoorOpen()
    {
        packet_type = PACKET_TYPE.DOOR_OPEN;
    }

	/// <summary>
	/// メッセージ有無
	/// </summary>
	public bool wm;
	public bool WithMessage { get { return this.wm; } set { this.wm = value; } }

    /// <summary>
    /// Doorとのやり取り
    /// </summary>
    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_DoorOpen model = (Coop_Model_DoorOpen)packet;

            Door door = (Door)Singleton<StageManager>.I.GetStageObject(model.dest_object_id);
            Door.DoorStateOpen state = new Door.DoorStateOpen(door);
			// The constructor takes only the door, so the flag is set afterwards. Without this
			// line the sender's choice would be lost and the state would keep its own value.
			state.WithMessage = model.WithMessage;
            return state;
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            Door.DoorStateOpen dstate = (Door.DoorStateOpen)state;

            Coop_Model_DoorOpen model = new Coop_Model_DoorOpen();
			model.WithMessage = dstate.WithMessage;
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(dstate.owner);

            return model;
        }
    }
}
