/*
 * Sends a monster's forced move to a destination as a state packet. ToPacket copies the state's
 * Position and Speed plus the owner's stage object id. ToState rebuilds a MonsterStateForceMove,
 * using those same two values, for the character found by dest_object_id.
 */
using UnityEngine;

/// <summary>
/// プレイヤーとモンスターで位置が違う場合に同じ位置になるような移動をさせるステートを表現する
/// </summary>
[StatePacketAttribute(typeof(MonsterStateForceMove), typeof(Coop_Model_MonsterStateForceMove.Converter))]
public class Coop_Model_MonsterStateForceMove : Coop_Model_StatePacket
{
	/// <summary>移動先</summary>
	public Vector3 position;
	/// <summary>移動速度</summary>
	public float speed;

	public Coop_Model_MonsterStateForceMove()
	{
		packet_type = PACKET_TYPE.MONSTER_STATE_FORCE_MOVE;
	}

	/// <summary>
	/// パケットからステートへの変換を行う実装クラス
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_MonsterStateForceMove model = (Coop_Model_MonsterStateForceMove)packet;
			// The cast is to Character rather than Monster, so any Character subclass passes here.
			Character chara = (Character)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new MonsterStateForceMove(chara, model.position, model.speed);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MonsterStateForceMove moveState = (MonsterStateForceMove)state;
			Coop_Model_MonsterStateForceMove model = new Coop_Model_MonsterStateForceMove();
			model.position = moveState.Position;
			model.speed = moveState.Speed;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(moveState.owner);
			return model;
		}
	}
}
