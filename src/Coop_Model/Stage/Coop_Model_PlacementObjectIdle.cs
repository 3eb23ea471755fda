/*
 * Syncs a placement object's idle state with no payload beyond the target id. ToPacket records the
 * owner's stage object id from PlacementObject.PlacementObjectStateIdle. ToState casts the
 * looked-up stage object to PlacementObject and constructs a fresh idle state for it, so the
 * receiver starts from the state's own defaults.
 */
using System;
using UnityEngine;

/// <summary>
/// 設置オブジェクトの待機状態を表現する
/// </summary>
[StatePacketAttribute(typeof(PlacementObject.PlacementObjectStateIdle), typeof(Coop_Model_PlacementObjectIdle.Converter))]
public class Coop_Model_PlacementObjectIdle : Coop_Model_StatePacket
{

	public Coop_Model_PlacementObjectIdle()
	{
        packet_type = PACKET_TYPE.PLACEMENTOBJECT_IDLE;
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
			PlacementObject placementObject = (PlacementObject)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);

            PlacementObject.PlacementObjectStateIdle newState = new PlacementObject.PlacementObjectStateIdle(placementObject);
            return newState;

		}

		/// <summary>
		/// ステートからパケットへの変換
		/// </summary>
		/// <param name="state">ステート</param>
		/// <returns>変換されたパケット</returns>
		public Coop_Model_StatePacket ToPacket(IState state)
		{
            PlacementObject.PlacementObjectStateIdle idleState = (PlacementObject.PlacementObjectStateIdle)state;

            Coop_Model_PlacementObjectIdle newPacket = new Coop_Model_PlacementObjectIdle();
            // dest_object_id is the only value set here; the packet type comes from the
            // constructor.
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(idleState.owner);
            return newPacket;
		}
	}
}
