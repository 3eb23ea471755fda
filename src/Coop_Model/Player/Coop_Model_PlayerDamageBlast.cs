/*
 * Converts the player's blown-away damage state to and from a packet whose only payload is the
 * knockback velocity. ToPacket reads Velocity from PlayerStateDamageBlast and resolves the owner
 * to dest_object_id. ToState finds the player by that id, constructs a new state and assigns the
 * velocity.
 */
using System;
using UnityEngine;

/// <summary>
/// プレイヤーの吹き飛ばされるステートを表現する
/// </summary>
[StatePacketAttribute(typeof(PlayerStateDamageBlast), typeof(Coop_Model_PlayerDamageBlast.Converter))]
public class Coop_Model_PlayerDamageBlast : Coop_Model_StatePacket
{
    /// <summary>吹き飛び反応の速度 </summary>
    public Vector3 v;

    /// <summary>
    /// 吹き飛び反応の速度
    /// </summary>
    public Vector3 Velocity
    {
        get { return v; }
        set { v = value; }
    }


	public Coop_Model_PlayerDamageBlast()
	{
        packet_type = PACKET_TYPE.PLAYER_DAMAGE_BLAST;
	}

    /// <summary>
    /// パケットからステートへの変換を行う実装クラス
    /// </summary>
    public class Converter : IStatePacketConverter
	{
		/// <summary>
		/// パケットからステートへの変換
		/// </summary>
		/// <param name="packet">パケット</param>
		/// <returns>変換されたステート</returns>
		public IState ToState(Coop_Model_StatePacket packet)
		{
            Coop_Model_PlayerDamageBlast blastPacket = (Coop_Model_PlayerDamageBlast)packet;

			// The direct cast throws if the id resolves to a stage object that is not a Player.
			Player player = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			PlayerStateDamageBlast newState = new PlayerStateDamageBlast(player);

            // The velocity is assigned after construction. Because Vector3 is a struct, the state
            // gets its own copy of the value.
            newState.Velocity = blastPacket.Velocity;
            return newState;
		}
        /// <summary>
        /// ステートからパケットへの変換
        /// </summary>
        /// <param name="state">ステート</param>
        /// <returns>変換されたパケット</returns>
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            PlayerStateDamageBlast blastState = (PlayerStateDamageBlast)state;

            Coop_Model_PlayerDamageBlast newPacket = new Coop_Model_PlayerDamageBlast();
            newPacket.Velocity = blastState.Velocity;
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(blastState.owner);

            return newPacket;
        }
    }
}
