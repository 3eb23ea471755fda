/// <summary>
/// Maps the stage manager's continue state to a packet that carries no data. ToPacket always
/// addresses it to the fixed id 1001. ToState never reads that id and builds the state on the
/// StageManager singleton.
/// </summary>
[StatePacketAttribute( typeof(StageManagerStateContinue), typeof(Coop_Model_StageManagerContinue.Converter) )]
public class Coop_Model_StageManagerContinue : Coop_Model_StatePacket
{
	public Coop_Model_StageManagerContinue() {packet_type = PACKET_TYPE.STAGEMANAGER_CONTINUE;}

	public class Converter : IStatePacketConverter
	{
		public Converter() {}

		public IState ToState( Coop_Model_StatePacket packet )
		{
			var state = new StageManagerStateContinue(Singleton<StageManager>.I);
			return state;
		}

		public Coop_Model_StatePacket ToPacket( IState state )
		{
			var model = new Coop_Model_StageManagerContinue();
			model.dest_object_id = 1001;
			return model;
		}
	}
}
