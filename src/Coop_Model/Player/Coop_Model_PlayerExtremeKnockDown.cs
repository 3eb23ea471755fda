/*
 * Sends a player's extreme knock-down state as a packet. ToPacket copies Velocity, Timer and
 * EffectId plus the owner's stage object id. ToState finds the Player by dest_object_id, creates a
 * PlayerStateExtremeKnockDown for it and sets the same three values before returning it.
 */
using UnityEngine;

/// <summary>
/// プレイヤーの究極の技用ダウンステートを表現する
/// </summary>
[StatePacketAttribute(typeof(PlayerStateExtremeKnockDown), typeof(Coop_Model_PlayerExtremeKnockDown.Converter))]
public class Coop_Model_PlayerExtremeKnockDown : Coop_Model_StatePacket
{
	/// <summary>吹き飛ぶ速度</summary>
	public Vector3 velocity;
	/// <summary>ダウン時間</summary>
	public float timer;
	/// <summary>爆発エフェクトID</summary>
	public int effectId;

	public Coop_Model_PlayerExtremeKnockDown()
	{
		packet_type = PACKET_TYPE.PLAYER_EXTREME_KNOCK_DOWN;
	}

	/// <summary>
	/// パケットからステートへの変換を行う実装クラス
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Coop_Model_PlayerExtremeKnockDown model = (Coop_Model_PlayerExtremeKnockDown)packet;
			// The explicit cast to Player throws InvalidCastException if dest_object_id names a
			// non-player object.
			Player player = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			PlayerStateExtremeKnockDown state = new PlayerStateExtremeKnockDown(player);
			state.Velocity = model.velocity;
			state.Timer = model.timer;
			state.EffectId = model.effectId;
			return state;
		}

		public Coop_Model_StatePacket ToPacket(IState state)
		{
			PlayerStateExtremeKnockDown downState = (PlayerStateExtremeKnockDown)state;
			Coop_Model_PlayerExtremeKnockDown model = new Coop_Model_PlayerExtremeKnockDown();
			model.velocity = downState.Velocity;
			model.timer = downState.Timer;
			model.effectId = downState.EffectId;
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(downState.owner);
			return model;
		}
	}
}
