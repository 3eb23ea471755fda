/*
 * Syncs a moving stage object's idle state, which carries no data of its own. ToPacket stores only
 * the owner's stage object id. ToState resolves that id back to a MoveObject and constructs the
 * nested MoveObject.MoveObjectStateIdle for it.
 */
using System;
using UnityEngine;

/// <summary>
/// 移動オブジェクトの待機状態を表現する
/// </summary>
[StatePacketAttribute(typeof(MoveObject.MoveObjectStateIdle), typeof(Coop_Model_MoveObjectIdle.Converter))]
public class Coop_Model_MoveObjectIdle : Coop_Model_StatePacket
{

	public Coop_Model_MoveObjectIdle()
	{
        packet_type = PACKET_TYPE.MOVEOBJECT_IDLE;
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
            MoveObject moveObject = (MoveObject)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            // The state type is nested inside MoveObject, which is why both the attribute and this
            // constructor use the qualified name.
            MoveObject.MoveObjectStateIdle newState = new MoveObject.MoveObjectStateIdle(moveObject);


            return newState;
		}
        /// <summary>
        /// ステートからパケットへの変換
        /// </summary>
        /// <param name="state">ステート</param>
        /// <returns>変換されたパケット</returns>
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            MoveObject.MoveObjectStateIdle idleState = (MoveObject.MoveObjectStateIdle)state;

            Coop_Model_MoveObjectIdle newPacket = new Coop_Model_MoveObjectIdle();
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(idleState.owner);

            return newPacket;
        }
    }
}
