/*
 * Sends a monster's move state as a packet holding two values, MovingTime and StartCheckY, plus
 * the monster's stage object ID. ToPacket copies both off MonsterStateMove. ToState looks the
 * monster up, builds a new state with only the monster, and then sets the same two properties.
 */
using UnityEngine;
using System;

/// <summary>
/// モンスターの状態送信用Model 移動
/// </summary>
[StatePacket(typeof(MonsterStateMove), typeof(Converter))]
public class Coop_Model_MonsterMove : Coop_Model_StatePacket
{
    public Coop_Model_MonsterMove()
    {
        packet_type = PACKET_TYPE.MONSTER_MOVE;
    }

	/// <summary>
	/// Moveからcheckまでの時間
	/// </summary>
	public float movingTime;
	public float MovingTime { get { return this.movingTime; } set { this.movingTime = value; } }

	/// <summary>
	/// Yチェック開始position
	/// </summary>
	public float startCheckY;
	public float StartCheckY { get { return this.startCheckY; } set { this.startCheckY = value; } }

    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_MonsterMove model = (Coop_Model_MonsterMove)packet;
			Monster monsterBase = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			
			// パラメータ設定
			MonsterStateMove state = new MonsterStateMove(monsterBase);
			// Both values are set after construction because the constructor takes only the
			// monster. Without these lines the rebuilt state would keep its own values.
			state.MovingTime = model.MovingTime;
			state.StartCheckY = model.StartCheckY;
            return state;
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            MonsterStateMove cstate = (MonsterStateMove)state;
            Coop_Model_MonsterMove model = new Coop_Model_MonsterMove();
			
			model.MovingTime = cstate.MovingTime;
			model.StartCheckY = cstate.StartCheckY;
			
            // ID
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(cstate.owner);

            return model;
        }
    }
}
