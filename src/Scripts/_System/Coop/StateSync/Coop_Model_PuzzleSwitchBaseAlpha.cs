/// <summary>
/// Pairs the puzzle switch base's Alpha state with a packet that holds nothing but the switch's
/// stage object id. ToState builds a fresh Alpha state on the object found by that id, so no other
/// state data crosses the link, and the receiver starts the state from its own defaults.
/// </summary>
[StatePacketAttribute(typeof(PuzzleSwitchBase.PuzzleSwitchBaseStateAlpha), typeof(Coop_Model_PuzzleSwitchBaseAlpha.Converter))]
public class Coop_Model_PuzzleSwitchBaseAlpha : Coop_Model_StatePacket
{
	public Coop_Model_PuzzleSwitchBaseAlpha()
	{
		packet_type = PACKET_TYPE.SWITCHBASE_ALPHA;
	}

	public class Converter : IStatePacketConverter
	{
		public Converter () {}

		public IState ToState( Coop_Model_StatePacket packet )
		{
			var switchBase = (PuzzleSwitchBase)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			var state = new PuzzleSwitchBase.PuzzleSwitchBaseStateAlpha(switchBase);
			
			
			return state;
		}

		public Coop_Model_StatePacket ToPacket( IState state )
		{
			var playerStateStepIn = (PuzzleSwitchBase.PuzzleSwitchBaseStateAlpha)state;
			var model = new Coop_Model_PuzzleSwitchBaseAlpha();
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(playerStateStepIn.owner);
			
			return model;
		}
	}
}
