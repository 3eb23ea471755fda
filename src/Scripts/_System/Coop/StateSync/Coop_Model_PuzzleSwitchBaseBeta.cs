/// <summary>
/// Pairs the puzzle switch base's Beta state with an id-only packet. ToPacket records the owning
/// switch's stage object id, and ToState resolves that id back to a PuzzleSwitchBase and builds a
/// new Beta state on it. No other field of the state is sent.
/// </summary>
[StatePacketAttribute(typeof(PuzzleSwitchBase.PuzzleSwitchBaseStateBeta), typeof(Coop_Model_PuzzleSwitchBaseBeta.Converter))]
public class Coop_Model_PuzzleSwitchBaseBeta : Coop_Model_StatePacket
{
	public Coop_Model_PuzzleSwitchBaseBeta()
	{
		packet_type = PACKET_TYPE.SWITCHBASE_BETA;
	}

	public class Converter : IStatePacketConverter
	{
		public Converter () {}

		public IState ToState( Coop_Model_StatePacket packet )
		{
			var switchBase = (PuzzleSwitchBase)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			var state = new PuzzleSwitchBase.PuzzleSwitchBaseStateBeta(switchBase);


			return state;
		}

		public Coop_Model_StatePacket ToPacket( IState state )
		{
			var playerStateStepIn = (PuzzleSwitchBase.PuzzleSwitchBaseStateBeta)state;
			var model = new Coop_Model_PuzzleSwitchBaseBeta();
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(playerStateStepIn.owner);

			return model;
		}
	}
}
