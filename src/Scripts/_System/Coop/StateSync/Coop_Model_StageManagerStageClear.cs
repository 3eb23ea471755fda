/// <summary>
/// Carries the result data of a stage clear. The fields are the simple flag, mission variety count,
/// rest time, cleared floor, destroyed enemy ids, raid boss damage and best praise data. ToPacket
/// copies each of them from the state, and ToState copies them into a new state on the StageManager
/// singleton. The short public fields are what the packet holds; the properties only read and write
/// them. The destination id is fixed at 1001.
/// </summary>
[StatePacketAttribute( typeof(StageManagerStateStageClear), typeof(Coop_Model_StageManagerStageClear.Converter) )]
public class Coop_Model_StageManagerStageClear : Coop_Model_StatePacket
{
	public Coop_Model_StageManagerStageClear() {packet_type = PACKET_TYPE.STAGEMANAGER_CLEAR;}

	public bool iss;
	public float tart;
	public int tacf;
	public int cmv;
    /// <summary>
    /// Only the array reference moves between state and packet, so a null stays null and both sides
    /// share one array until serialization.
    /// </summary>
    public int[] deids;
    public int rbtd;
    public QuestPlayingDataController.BestPraiseResultData bdata;

	public bool IsSimple {
		get { return iss; }
		set { iss = value; }
	}

	public float TimeAttackRestTime {
		get { return tart; }
		set { tart = value; }
	}

	public int TowerAttackClearFloor {
		get { return tacf; }
		set { tacf = value; }
	}

	public int CompMissionVariety {
		get { return cmv; }
		set { cmv = value; }
	}

    public int[] destroyEnemyIds {
        get { return deids; }
        set { deids = value; }
    }

    public int RaidBossTotalDamage {
        get { return rbtd; }
        set { rbtd = value; }
    }

    /// <summary>
    /// The properties are plain pass-throughs to the short fields. Serialization sees the public
    /// fields, so renaming a field changes the wire form.
    /// </summary>
    public QuestPlayingDataController.BestPraiseResultData BestData {
        get { return bdata; }
        set { bdata = value; }
    }

	public class Converter : IStatePacketConverter
	{
		public Converter() {}

		public IState ToState( Coop_Model_StatePacket packet )
		{
			var model = (Coop_Model_StageManagerStageClear)packet;
			var state = new StageManagerStateStageClear(Singleton<StageManager>.I);
			state.IsSimple = model.IsSimple;
			state.compMissionVariety = model.CompMissionVariety;

			state.questGameRestTime = model.TimeAttackRestTime;
			state.questGameClearFloor = model.TowerAttackClearFloor;
            state.destroyEnemyIds = model.destroyEnemyIds;
            state.raidBossTotalDamage = model.RaidBossTotalDamage;
            state.bestData = model.BestData;

			return state;
		}

		public Coop_Model_StatePacket ToPacket( IState state )
		{
			var sm_state_stage_clear = (StageManagerStateStageClear)state;
			var model = new Coop_Model_StageManagerStageClear();
			model.IsSimple = sm_state_stage_clear.IsSimple;
			model.CompMissionVariety = sm_state_stage_clear.compMissionVariety;

			model.TimeAttackRestTime = sm_state_stage_clear.questGameRestTime;
			model.TowerAttackClearFloor = sm_state_stage_clear.questGameClearFloor;
			// Set between other fields, but the order does not matter here. ToState does not read
			// it.
			model.dest_object_id = 1001;
            model.destroyEnemyIds = sm_state_stage_clear.destroyEnemyIds;
            model.RaidBossTotalDamage = sm_state_stage_clear.raidBossTotalDamage;
            model.BestData = sm_state_stage_clear.bestData;

			return model;
		}
	}
}
