/*
 * Sends a monster's move toward attack range as a state packet. ToPacket copies the state's Vector
 * and Time plus the owner's stage object id. ToState rebuilds a MonsterStateVectorMove from those
 * two values for the character found by dest_object_id.
 */
using UnityEngine;

/// <summary>
/// モンスターが攻撃の規定距離まで移動するステートを表現する
/// </summary>
[StatePacketAttribute(typeof(MonsterStateVectorMove), typeof(Coop_Model_MonsterStateVectorMove.Converter))]
public class Coop_Model_MonsterStateVectorMove : Coop_Model_StatePacket
{
	/// <summary>移動ベクトル(向きと速さ)</summary>
	public Vector3 vector;
	/// <summary>移動時間</summary>
	public float time;

	public Coop_Model_MonsterStateVectorMove()
	{
		packet_type = PACKET_TYPE.MONSTER_STATE_VECTOR_MOVE;
	}

	/// <summary>
	/// パケットからステートへの変換を行う実装クラス
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_MonsterStateVectorMove model = (Coop_Model_MonsterStateVectorMove)packet;
			Character chara = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			// The cast is to Character, so any Character subclass is accepted as the target.
			return new MonsterStateVectorMove(chara, model.vector, model.time);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MonsterStateVectorMove moveState = (MonsterStateVectorMove)state;
			Coop_Model_MonsterStateVectorMove model = new Coop_Model_MonsterStateVectorMove();
			model.vector = moveState.Vector;
			model.time = moveState.Time;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(moveState.owner);
			return model;
		}
	}
}
