/// <summary>
/// Maps the stage manager's stage-in state to a packet with no payload. ToPacket addresses it to
/// the fixed id 1001, and ToState builds the state on the StageManager singleton without looking at
/// that id.
/// </summary>
[StatePacketAttribute( typeof(StageManagerStateStageIn), typeof(Coop_Model_StageManagerStageIn.Converter) )]
public class Coop_Model_StageManagerStageIn : Coop_Model_StatePacket
{
	public Coop_Model_StageManagerStageIn() {packet_type = PACKET_TYPE.STAGEMANAGER_STAGE_IN;}

	public class Converter : IStatePacketConverter
	{
		public Converter() {}

		public IState ToState( Coop_Model_StatePacket packet )
		{
			var state = new StageManagerStateStageIn(Singleton<StageManager>.I);
			return state;
		}

		public Coop_Model_StatePacket ToPacket( IState state )
		{
			var model = new Coop_Model_StageManagerStageIn();
			model.dest_object_id = 1001;
			return model;
		}
	}
}
