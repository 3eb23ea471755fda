/*
 * Converts a moving stage object's wait state, which carries both its movement direction and its
 * current position. ToPacket copies MoveDir and CurrentPos from MoveObject.MoveObjectStateWait and
 * records the owner id. ToState rebuilds the state for the MoveObject found by dest_object_id and
 * assigns both vectors back.
 */
using System;
using UnityEngine;

/// <summary>
/// 移動オブジェクトの待機状態を表現する
/// </summary>
[StatePacketAttribute(typeof(MoveObject.MoveObjectStateWait), typeof(Coop_Model_MoveObjectWait.Converter))]
public class Coop_Model_MoveObjectWait : Coop_Model_StatePacket
{
    /// <summary>
    /// The fields mvd and cp back MoveDir and CurrentPos; the converter uses only the properties.
    /// </summary>
    public Vector3 mvd;
    public Vector3 cp;
	public Coop_Model_MoveObjectWait()
	{
        packet_type = PACKET_TYPE.MOVEOBJECT_WAIT;
	}

    public Vector3 MoveDir
    {
        get { return mvd; }
        set { mvd = value; }
    } 

    public Vector3 CurrentPos
    {
        get { return cp; }
        set { cp = value; }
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
            Coop_Model_MoveObjectWait waitPacket = (Coop_Model_MoveObjectWait)packet;
            MoveObject moveObject = (MoveObject)Singleton<StageManager>.I.GetStageObject(waitPacket.dest_object_id);
            MoveObject.MoveObjectStateWait newState = new MoveObject.MoveObjectStateWait(moveObject);
            newState.MoveDir = waitPacket.MoveDir;
            // Both vectors are copied onto the new state without any checks, so a zero direction
            // or zero position arrives as zero.
            newState.CurrentPos = waitPacket.CurrentPos;
            return newState;
		}

		/// <summary>
		/// ステートからパケットへの変換
		/// </summary>
		/// <param name="state">ステート</param>
		/// <returns>変換されたパケット</returns>
		public Coop_Model_StatePacket ToPacket(IState state)
		{
            MoveObject.MoveObjectStateWait waitState = (MoveObject.MoveObjectStateWait)state;

            Coop_Model_MoveObjectWait newPacket = new Coop_Model_MoveObjectWait();
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(waitState.owner);
            newPacket.MoveDir = waitState.MoveDir;
            newPacket.CurrentPos = waitState.CurrentPos;
            return newPacket;
		}
	}
}
