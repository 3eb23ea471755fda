/*
 * Converts a monster's down state to and from a network packet whose only payload is the down
 * duration. ToPacket copies DownTime from the state and resolves the owner into dest_object_id.
 * ToState looks the monster up by that id and passes the duration straight into the
 * MonsterStateDown constructor, with no separate Setup call.
 */
using System;
using UnityEngine;


/// <summary>
/// モンスターダウンステートを表現する
/// </summary>
[StatePacketAttribute(typeof(MonsterStateDown), typeof(Coop_Model_MonsterDown.Converter))]
public class Coop_Model_MonsterDown : Coop_Model_StatePacket
{
    /// <summary>
    /// This short-named field backs the DownTime property. Both converter directions go through the
    /// property, so the two always hold the same value.
    /// </summary>
    public float dt;

    /// <summary>
    /// ダウン時間
    /// </summary>
    public float DownTime
    {
        get { return dt; }
        set { dt = value; }
    }


	public Coop_Model_MonsterDown()
	{
        packet_type = PACKET_TYPE.MONSTER_DOWN;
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
            Coop_Model_MonsterDown downPacket = (Coop_Model_MonsterDown)packet;

            Monster monster = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            MonsterStateDown newState = new MonsterStateDown(monster, downPacket.DownTime);


            return newState;
		}
        /// <summary>
        /// ステートからパケットへの変換
        /// </summary>
        /// <param name="state">ステート</param>
        /// <returns>変換されたパケット</returns>
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            MonsterStateDown downState = (MonsterStateDown)state;

            Coop_Model_MonsterDown newPacket = new Coop_Model_MonsterDown();
            newPacket.DownTime = downState.DownTime;
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(downState.owner);

            return newPacket;
        }
    }
}
