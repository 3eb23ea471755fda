/// <summary>
/// Syncs a stone golem entering its angry state. ToPacket copies the angry time and action name
/// from the state and the golem's stage object id. ToState resolves the id to a Character and
/// passes both values to Setup on a new state.
/// </summary>
[StatePacketAttribute( typeof(StoneGolemStateGetAngry), typeof(Coop_Model_StoneGolemGetAngry.Converter) )]
public class Coop_Model_StoneGolemGetAngry : Coop_Model_StatePacket
{
	public Coop_Model_StoneGolemGetAngry() { packet_type = PACKET_TYPE.STONEGOLEM_GET_ANGRY; }

	public float at;
	/// <summary>
	/// Used only if a packet is built without ToPacket. ToPacket always overwrites it with the
	/// state's ActionName.
	/// </summary>
	public string an = "act_12001011";

	public float AngryTime {
		get { return at; }
		set { at = value; }
	}
	public string ActionName {
		get { return an; }
		set { an = value; }
	}

	public class Converter : IStatePacketConverter
	{
		public Converter () {}

		public IState ToState( Coop_Model_StatePacket packet )
		{
			var model = (Coop_Model_StoneGolemGetAngry)packet;
			var character = (Character)Singleton<StageManager>.I.GetStageObject( packet.dest_object_id );
			var state = new StoneGolemStateGetAngry(character);
			state.Setup(model.AngryTime,model.ActionName);

			return state;
		}

		public Coop_Model_StatePacket ToPacket( IState state )
		{
			var golemGetAngry = (StoneGolemStateGetAngry)state;
			var model = new Coop_Model_StoneGolemGetAngry();
			model.AngryTime = golemGetAngry.AngryTime;
            model.ActionName = golemGetAngry.ActionName;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( golemGetAngry.owner );

			return model;
		}
	}
}
