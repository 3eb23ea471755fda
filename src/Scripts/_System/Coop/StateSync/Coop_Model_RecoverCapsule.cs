/// <summary>
/// Syncs a recovery capsule entering its player-in state. The packet holds two stage object ids:
/// the capsule in dest_object_id and the entering character in pid. ToState resolves both through
/// StageManager and rebuilds the state from them.
/// </summary>
[StatePacketAttribute(typeof(RecoverCapsule.CapsuleStatePlayerIn), typeof(Coop_Model_RecoverCapsule.Converter))]
public class Coop_Model_RecoverCapsule : Coop_Model_StatePacket
{
	public Coop_Model_RecoverCapsule() { packet_type = PACKET_TYPE.RECOVER_CAPSULE; }

	public int pid;

	public int PlayerId {
		get { return pid; }
		set { pid = value; }
	}

	public class Converter : IStatePacketConverter
	{
		public Converter () {}

		public IState ToState( Coop_Model_StatePacket packet )
		{
			var model = (Coop_Model_RecoverCapsule)packet;
			var capsule = (RecoverCapsule)Singleton<StageManager>.I.GetStageObject( packet.dest_object_id );
			// pid was filled by GetStageObjectId, so it resolves through the same lookup as the
			// capsule. Here it is cast to Character, not Player.
			var player = (Character)Singleton<StageManager>.I.GetStageObject(model.PlayerId);
			var state = new RecoverCapsule.CapsuleStatePlayerIn(capsule,player);

			return state;
		}

		public Coop_Model_StatePacket ToPacket( IState state )
		{
			var capsuleStatePlayerIn = (RecoverCapsule.CapsuleStatePlayerIn)state;
			var model = new Coop_Model_RecoverCapsule();
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId( capsuleStatePlayerIn.owner );

			var player = capsuleStatePlayerIn.Player;
			model.PlayerId = Singleton<StageManager>.I.GetStageObjectId(player);
			
			return model;
		}
	}
}
