/// <summary>
/// Carries a player's step-in state across the coop link. ToPacket copies the owner's transform
/// forward vector and the owner's stage object id into the packet. ToState looks the player up by
/// dest_object_id and rebuilds the state with the sent direction. The attribute pairs the state
/// type with this converter, so the base class can route in both directions.
/// </summary>
[StatePacketAttribute( typeof(PlayerStateStepIn), typeof(Coop_Model_PlayerStepIn.Converter) )]
public class Coop_Model_PlayerStepIn : Coop_Model_StatePacket
{
	public Coop_Model_PlayerStepIn() { packet_type = PACKET_TYPE.PLAYER_SETP_IN; }

	public UnityEngine.Vector3 forward;

	public UnityEngine.Vector3 Forward {
		get { return forward; }
		set { forward = value; }
	}

	public class Converter : IStatePacketConverter
	{
		public Converter () {}

		public IState ToState( Coop_Model_StatePacket packet )
		{
			// The casts throw InvalidCastException if the packet is not this type or the id
			// resolves to something other than a Player.
			var model = (Coop_Model_PlayerStepIn)packet;
			var player = (Player)Singleton<StageManager>.I.GetStageObject( packet.dest_object_id );
			var state = new PlayerStateStepIn(player);
			state.Forward = model.Forward;

			return state;
		}

		public Coop_Model_StatePacket ToPacket( IState state )
		{
			var player_state_step_in = (PlayerStateStepIn)state;
			var model = new Coop_Model_PlayerStepIn();
			model.Forward = player_state_step_in.owner.myTransform.forward;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( player_state_step_in.owner );
			
			return model;
		}
	}
}
