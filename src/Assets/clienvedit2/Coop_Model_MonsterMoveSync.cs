/*
 * Syncs a monster's move state together with its orientation. Beyond the MonsterMove timing fields
 * it also carries the current rotation and a target rotation. ToPacket copies MovingTime,
 * StartCheckY, Rotation and TargetRotate off MonsterStateMoveSync and adds the owner's stage
 * object ID. ToState resolves that ID to a Monster and sets the same four properties on a new
 * state.
 */
using UnityEngine;
using System;

/// <summary>
/// モンスターの状態送信用Model 移動
/// </summary>
[StatePacket(typeof(MonsterStateMoveSync), typeof(Converter))]
public class Coop_Model_MonsterMoveSync : Coop_Model_StatePacket
{
    public Coop_Model_MonsterMoveSync()
    {
        packet_type = PACKET_TYPE.MONSTER_MOVESYNC;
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

	/// <summary>
	/// 角度
	/// </summary>
	public Quaternion rotation;
	/// <summary>
	/// Quaternion is a struct, so values are copied. A field that is never set stays at the
	/// all-zero Quaternion, which is not the identity rotation.
	/// </summary>
	public Quaternion Rotation { get { return this.rotation; } set { this.rotation = value; } }

	/// <summary>
	/// 目標角度
	/// </summary>
	public Quaternion targetRotate;
	public Quaternion TargetRotate { get { return this.targetRotate; } set { this.targetRotate = value; } }

    public class Converter : IStatePacketConverter
    {
        public Converter() { }
        public IState ToState(Coop_Model_StatePacket packet)
        {
            Coop_Model_MonsterMoveSync model = (Coop_Model_MonsterMoveSync)packet;
			Monster monsterBase = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			
			// パラメータ設定
			MonsterStateMoveSync state = new MonsterStateMoveSync(monsterBase);
			state.MovingTime = model.MovingTime;
			state.StartCheckY = model.StartCheckY;
			// Setting the four properties one by one keeps ToState the mirror of ToPacket. A field
			// added to only one side would keep its default after a round trip.
			state.Rotation = model.Rotation;
			state.TargetRotate = model.TargetRotate;
            return state;
        }
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            MonsterStateMoveSync cstate = (MonsterStateMoveSync)state;
            Coop_Model_MonsterMoveSync model = new Coop_Model_MonsterMoveSync();
			
			model.MovingTime = cstate.MovingTime;
			model.StartCheckY = cstate.StartCheckY;
			model.Rotation = cstate.Rotation;
			model.TargetRotate = cstate.TargetRotate;
			
            // ID
            model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(cstate.owner);

            return model;
        }
    }
}
