/*
 * Sends a monster's caution idle state as a packet holding idle time, speed, two flags and the
 * monster's stage object ID. ToPacket copies the four values off MonsterStateCautionIdle. ToState
 * looks the monster up and passes all four straight into the new state's constructor, so nothing
 * is set afterwards.
 */
using UnityEngine;

/// <summary>
/// モンスターの状態送信用Model 単純停止
/// </summary>
[StatePacket(typeof(MonsterStateCautionIdle), typeof(Converter))]
public class Coop_Model_MonsterCautionIdle : Coop_Model_StatePacket
{
    public Coop_Model_MonsterCautionIdle()
    {
        packet_type = PACKET_TYPE.MONSTER_CAUTION_IDLE;
    }

	/// <summary>
	/// 停止時間
	/// </summary>
	public float it;
	public float IdleTime { get { return this.it; } set { this.it = value; } }

	/// <summary>
	/// 移動スピード
	/// </summary>
	public float sp;
	public float Speed { get { return this.sp; } set { this.sp = value; } }

	/// <summary>
	/// 回転Flag
	/// </summary>
	public bool ir;
	/// <summary>
	/// IsRight and IsRotationSlerp are both bools and reach the constructor by position. Swapping
	/// them in that call would still compile but would exchange the two flags.
	/// </summary>
	public bool IsRight { get { return this.ir; } set { this.ir = value; } }

	/// <summary>
	/// 回転Flag
	/// </summary>
	public bool irs;
	public bool IsRotationSlerp { get { return this.irs; } set { this.irs = value; } }

    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_MonsterCautionIdle model = (Coop_Model_MonsterCautionIdle)packet;
			Monster monsterBase = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			
			// パラメータ設定
			MonsterStateCautionIdle state = new MonsterStateCautionIdle(monsterBase, model.IdleTime, model.Speed, model.IsRight, model.IsRotationSlerp);
            return state;
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            MonsterStateCautionIdle cstate = (MonsterStateCautionIdle)state;
            Coop_Model_MonsterCautionIdle model = new Coop_Model_MonsterCautionIdle();
			
			// These four values must line up with the four constructor arguments in ToState, or a
			// round trip would not give back the same state.
			model.IdleTime = cstate.IdleTime;
			model.Speed = cstate.Speed;
			model.IsRight = cstate.IsRight;
			model.IsRotationSlerp = cstate.IsRotationSlerp;
			
            // ID
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(cstate.owner);

            return model;
        }
    }
}
