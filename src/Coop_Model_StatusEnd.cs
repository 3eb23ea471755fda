/*
 * Packet marking the end of a status, carrying the status as an int and the stage manager's
 * current state id.
 */
using Message;

public class Coop_Model_StatusEnd : Coop_Model_Base {
	public Coop_Model_StatusEnd() : base()
	{
		packet_type = PACKET_TYPE.STATUS_END;
	}

	public Coop_Model_StatusEnd(int status) : base()
	{
		packet_type = PACKET_TYPE.STATUS_END;
		sts = status;
		// Each link is checked so the packet can be built with no stage manager, context or state;
		// in that case StageState stays 0.
		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext != null && Singleton<StageManager>.I.StateContext.CurrentState != null)
		{
			StageState = Singleton<StageManager>.I.StateContext.CurrentState.GetID();
		}
	}

	public int sts;
	public Refer.Status Status { get {return (Refer.Status)sts;} }
	public int ss;
	public int StageState { get {return ss;} set{ss = value;} }
}
