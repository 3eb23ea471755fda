/*
 * Syncs the player's launched-upward damage reaction, a state that carries no data beyond its
 * target. ToPacket records only the owner's stage object id. ToState looks the player up by that
 * id and builds a fresh PlayerStateDamageUpper, so the receiver starts the reaction with the
 * state's own defaults.
 */
using System;
using UnityEngine;

/// <summary>
/// プレイヤーの打ち上げ反応ステートを表現する
/// </summary>
[StatePacketAttribute(typeof(PlayerStateDamageUpper), typeof(Coop_Model_PlayerDamageUpper.Converter))]
public class Coop_Model_PlayerDamageUpper : Coop_Model_StatePacket
{
    
	public Coop_Model_PlayerDamageUpper()
	{
        packet_type = PACKET_TYPE.PLAYER_DAMAGE_UPPER;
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

			Player player = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			PlayerStateDamageUpper newState = new PlayerStateDamageUpper(player);

            return newState;
		}
        /// <summary>
        /// ステートからパケットへの変換
        /// </summary>
        /// <param name="state">ステート</param>
        /// <returns>変換されたパケット</returns>
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            // The cast is needed only to reach the owner; no state fields are read because the
            // packet has none.
            PlayerStateDamageUpper upperState = (PlayerStateDamageUpper)state;

            Coop_Model_PlayerDamageUpper newPacket = new Coop_Model_PlayerDamageUpper();
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(upperState.owner);
         
            return newPacket;
        }
    }
}
