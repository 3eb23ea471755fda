/// <summary>
/// Moves a stage change between peers. ToPacket copies the stage id, event id, highest stage object
/// id and two timers out of the state. ToState writes them back into a new state on the
/// StageManager singleton. The id is fixed at 1001 and is not read on arrival.
/// </summary>
[StatePacketAttribute( typeof(StageManagerStateStageChange), typeof(Coop_Model_StageManagerStageChange.Converter) )]
public class Coop_Model_StageManagerStageChange : Coop_Model_StatePacket
{
	public Coop_Model_StageManagerStageChange() {packet_type = PACKET_TYPE.STAGEMANAGER_STAGE_CHANGE;}

	public int stageId;
	public int eventId;
	public float timeAttackRestTime;
	public float StageRemainingTime;
	/// <summary>
	/// Stays -1 when a packet is made directly and ToPacket never fills it from MaxStageObjectsId.
	/// </summary>
	public int maxStageObjectsId = -1;

	public class Converter : IStatePacketConverter
	{
		public Converter() {}

		public IState ToState( Coop_Model_StatePacket packet )
		{
            var model = (Coop_Model_StageManagerStageChange)packet;
			var state = new StageManagerStateStageChange(Singleton<StageManager>.I);
			state.StageId = model.stageId;
			state.EventId = model.eventId;
			state.MaxStageObjectsId = model.maxStageObjectsId;
			// timeAttackRestTime maps to QuestGameRestTime in both directions, so changing one
			// side's name or type means changing both converters.
			state.QuestGameRestTime = model.timeAttackRestTime;
			state.StageRemainingTime = model.StageRemainingTime;
			return state;
		}

		public Coop_Model_StatePacket ToPacket( IState state )
		{
            var sm_state_stage_change = (StageManagerStateStageChange)state;
			var model = new Coop_Model_StageManagerStageChange();
			model.stageId = sm_state_stage_change.StageId;
			model.eventId = sm_state_stage_change.EventId;
			model.maxStageObjectsId = sm_state_stage_change.MaxStageObjectsId;
			model.timeAttackRestTime = sm_state_stage_change.QuestGameRestTime;
			model.StageRemainingTime = sm_state_stage_change.StageRemainingTime;
			model.dest_object_id = 1001;
			
			return model;
		}
	}
}
