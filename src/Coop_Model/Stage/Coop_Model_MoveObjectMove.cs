/*
 * Converts a moving stage object's move state to and from a packet that holds its movement
 * direction. ToPacket copies MoveDir from MoveObject.MoveObjectStateMove and records the owner's
 * id. ToState looks the MoveObject up by dest_object_id, builds a new move state and assigns the
 * direction.
 */
using System;
using UnityEngine;

/// <summary>
/// 移動オブジェクトの移動状態を表現する
/// </summary>
[StatePacketAttribute(typeof(MoveObject.MoveObjectStateMove), typeof(Coop_Model_MoveObjectMove.Converter))]
public class Coop_Model_MoveObjectMove : Coop_Model_StatePacket
{
    /// <summary>
    /// This short-named field backs MoveDir; both converter directions read and write it through
    /// the property.
    /// </summary>
    public Vector3 mvd;

    public Coop_Model_MoveObjectMove()
    {
        packet_type = PACKET_TYPE.MOVEOBJECT_MOVE;
    }

    public Vector3 MoveDir
    {
        get { return mvd; }
        set { mvd = value; }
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
            Coop_Model_MoveObjectMove movePacket = (Coop_Model_MoveObjectMove)packet;
            
            MoveObject moveObject = (MoveObject)Singleton<StageManager>.I.GetStageObject(movePacket.dest_object_id);
            MoveObject.MoveObjectStateMove newState = new MoveObject.MoveObjectStateMove(moveObject);
            
            // The direction is set after construction, so the sent value replaces whatever the new
            // state held before.
            newState.MoveDir = movePacket.MoveDir;
            return newState;

		}

		/// <summary>
		/// ステートからパケットへの変換
		/// </summary>
		/// <param name="state">ステート</param>
		/// <returns>変換されたパケット</returns>
		public Coop_Model_StatePacket ToPacket(IState state)
		{
            MoveObject.MoveObjectStateMove moveState = (MoveObject.MoveObjectStateMove)state;

            Coop_Model_MoveObjectMove newPacket = new Coop_Model_MoveObjectMove();
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(moveState.owner);
            newPacket.MoveDir = moveState.MoveDir;
            return newPacket;
		}
	}
}
