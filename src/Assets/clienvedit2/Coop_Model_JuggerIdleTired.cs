/*
 * Carries the jagger's tired idle state, entered after an attack, as a packet holding the elapsed
 * time and the character's stage object ID. ToPacket reads elapsedTime off JaggerStateIdleTired.
 * ToState looks the character up, builds a new state for it, and writes the same elapsed time
 * back.
 */
using UnityEngine;

/// <summary>
/// キャラクターの状態送信用Model 攻撃で疲れ中のIdle
/// </summary>
[StatePacket(typeof(JaggerStateIdleTired), typeof(Converter))]
public class Coop_Model_JaggerIdleTired : Coop_Model_StatePacket
{
    public Coop_Model_JaggerIdleTired()
    {
        packet_type = PACKET_TYPE.JAGGER_IDLE_TIRED;
    }

	/// <summary>
	/// Sent so that the rebuilt state holds the same elapsed time the sender's state had when
	/// ToPacket ran. The constructor in ToState does not take it.
	/// </summary>
	public float et;
	public float ElapsedTime { get { return this.et; } set { this.et = value; } }

    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_JaggerIdleTired model = (Coop_Model_JaggerIdleTired)packet;
            Character character = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            JaggerStateIdleTired state = new JaggerStateIdleTired(character);
			state.elapsedTime = model.ElapsedTime;
            return state;
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            JaggerStateIdleTired cstate = (JaggerStateIdleTired)state;
            Coop_Model_JaggerIdleTired model = new Coop_Model_JaggerIdleTired();

			model.ElapsedTime = cstate.elapsedTime; 
            // ID
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(cstate.owner);

            return model;
        }
    }
}
