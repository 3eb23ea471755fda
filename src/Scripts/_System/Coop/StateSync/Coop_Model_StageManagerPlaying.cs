/// <summary>
/// Maps the stage manager's playing state to a packet with no payload. ToPacket sets the fixed id
/// 1001, and ToState ignores it and builds the state on the StageManager singleton.
/// </summary>
[StatePacketAttribute( typeof(StageManagerStatePlaying), typeof(Coop_Model_StageManagerPlaying.Converter) )]
public class Coop_Model_StageManagerPlaying : Coop_Model_StatePacket
{
	public Coop_Model_StageManagerPlaying() {packet_type = PACKET_TYPE.STAGEMANAGER_PLAYING;}

	public class Converter : IStatePacketConverter
	{
		public Converter() {}

		public IState ToState( Coop_Model_StatePacket packet )
		{
			var state = new StageManagerStatePlaying(Singleton<StageManager>.I);
			return state;
		}

		public Coop_Model_StatePacket ToPacket( IState state )
		{
			var model = new Coop_Model_StageManagerPlaying();
			model.dest_object_id = 1001;
			return model;
		}
	}
}
