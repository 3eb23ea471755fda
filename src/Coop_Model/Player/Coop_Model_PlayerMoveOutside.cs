/*
 * Sends a player's jump out of the area as a state packet that carries only the target point.
 * ToPacket copies TargetPoint and the owner's stage object id; ToState rebuilds a
 * PlayerStateMoveOutside for the Player found by dest_object_id.
 */
using UnityEngine;

/// <summary>
/// プレイヤーのエリア外への移動(飛び出し)ステートを表現する
/// </summary>
[StatePacketAttribute(typeof(PlayerStateMoveOutside), typeof(Coop_Model_PlayerMoveOutside.Converter))]
public class Coop_Model_PlayerMoveOutside : Coop_Model_StatePacket
{
	/// <summary>飛び先</summary>
	public Vector3 targetPoint;

	public Coop_Model_PlayerMoveOutside()
	{
		packet_type = PACKET_TYPE.PLAYER_MOVE_OUTSIDE;
	}

	/// <summary>
	/// パケットからステートへの変換を行う実装クラス
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_PlayerMoveOutside model = (Coop_Model_PlayerMoveOutside)packet;
			// The cast to Player throws if the id names any other kind of object.
			Player player = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new PlayerStateMoveOutside(player, model.targetPoint);
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			PlayerStateMoveOutside outsideState = (PlayerStateMoveOutside)state;
			Coop_Model_PlayerMoveOutside model = new Coop_Model_PlayerMoveOutside();
			model.targetPoint = outsideState.TargetPoint;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(outsideState.owner);
			return model;
		}
	}
}
