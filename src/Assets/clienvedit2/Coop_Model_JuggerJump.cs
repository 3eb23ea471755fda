/*
 * Carries a jagger jump across the network: the target position, a rotate flag, the animation name
 * and the jumper's stage object ID. ToPacket copies the first three from JaggerStateJump. ToState
 * builds a new state and passes the position and flag through Setup. It replaces the state's
 * animation name only when the packet holds a non-empty one.
 */
using UnityEngine;

/// <summary>
/// キャラクターの状態送信用Model　ジャンプ
/// </summary>
[StatePacket(typeof(JaggerStateJump), typeof(Converter))]
public class Coop_Model_JaggerJump : Coop_Model_StatePacket
{
    public Coop_Model_JaggerJump()
    {
        packet_type = PACKET_TYPE.JAGGER_JUMP;
    }

	/// <summary>
	/// 目的地 Position
	/// </summary>
	public Vector3 tp;
	public Vector3 TargetPosition { get { return this.tp; } set { this.tp = value; } }
	
	/// <summary>
	/// 回転する？
	/// </summary>
	public bool ir;
	public bool IsRotate { get { return this.ir; } set { this.ir = value; } }
	
	/// <summary>
	/// Animation名
	/// </summary>
	public string an = "anm_11000005";
	/// <summary>
	/// A new model starts with this default. ToPacket always overwrites it with the state's own
	/// name, which may be null or empty.
	/// </summary>
	public string AnimationName { get { return this.an; } set { this.an = value; } }

    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_JaggerJump model = (Coop_Model_JaggerJump)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            JaggerStateJump state = new JaggerStateJump(character);
			state.Setup(model.TargetPosition, model.IsRotate);
			// Null or empty names are skipped, so the state keeps whatever animationName its
			// constructor or Setup left. For example, a packet sent with an empty name leaves the
			// receiver's own value in place.
			if(!string.IsNullOrEmpty(model.AnimationName)) {
				state.animationName = model.AnimationName;
			}
            return state;
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            JaggerStateJump cstate = (JaggerStateJump)state;
            Coop_Model_JaggerJump model = new Coop_Model_JaggerJump();

			// Target Position
			model.TargetPosition = cstate.TargetPosition;
			
			// Is Rotate
			model.IsRotate = cstate.IsRotate;
			
			// Animation Name
			model.AnimationName = cstate.animationName;
			
            // ID
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(cstate.owner);

            return model;
        }
    }
}
