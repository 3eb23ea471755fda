/// <summary>
/// Pairs the puzzle switch base's Gamma state with an id-only packet. ToPacket stores the stage
/// object id of the state's owner, and ToState casts the object found by that id to
/// PuzzleSwitchBase and wraps it in a new Gamma state. Nothing else is carried.
/// </summary>
[StatePacketAttribute(typeof(PuzzleSwitchBase.PuzzleSwitchBaseStateGamma), typeof(Coop_Model_PuzzleSwitchBaseGamma.Converter))]
public class Coop_Model_PuzzleSwitchBaseGamma : Coop_Model_StatePacket
{
	public Coop_Model_PuzzleSwitchBaseGamma()
	{
		packet_type = PACKET_TYPE.SWITCHBASE_GAMMA;
	}

	public class Converter : IStatePacketConverter
	{
		public Converter () {}

		public IState ToState( Coop_Model_StatePacket packet )
		{
			var switchBase = (PuzzleSwitchBase)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			var state = new PuzzleSwitchBase.PuzzleSwitchBaseStateGamma(switchBase);


			return state;
		}

		public Coop_Model_StatePacket ToPacket( IState state )
		{
			var playerStateStepIn = (PuzzleSwitchBase.PuzzleSwitchBaseStateGamma)state;
			var model = new Coop_Model_PuzzleSwitchBaseGamma();
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(playerStateStepIn.owner);

			return model;
		}
	}
}
