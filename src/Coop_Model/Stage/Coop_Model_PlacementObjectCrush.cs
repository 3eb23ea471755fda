/*
 * Converts a placement object's crushed state to and from a packet carrying only the target's
 * stage object id. ToPacket resolves the owner through StageManager. ToState first fetches the
 * stage object as a plain StageObject, then casts it to PlacementObject and constructs
 * PlacementObject.PlacementObjectStateCrush for it.
 */
using System;
using UnityEngine;

/// <summary>
/// 設置オブジェクトの壊された時の状態（退場まで）を表現する
/// </summary>
[StatePacketAttribute(typeof(PlacementObject.PlacementObjectStateCrush), typeof(Coop_Model_PlacementObjectCrush.Converter))]
public class Coop_Model_PlacementObjectCrush : Coop_Model_StatePacket
{

	public Coop_Model_PlacementObjectCrush()
	{
        packet_type = PACKET_TYPE.PLACEMENTOBJECT_CRUSH;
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
            
			StageObject stageObject = Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			// The cast happens as a separate step after the lookup. It throws if the id belongs to
			// a stage object that is not a PlacementObject, and a null lookup result passes
			// through as null.
			PlacementObject ownerObject = (PlacementObject)stageObject;


			PlacementObject.PlacementObjectStateCrush newState = new PlacementObject.PlacementObjectStateCrush(ownerObject);
            return newState;

		}
        /// <summary>
        /// ステートからパケットへの変換
        /// </summary>
        /// <param name="state">ステート</param>
        /// <returns>変換されたパケット</returns>
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            PlacementObject.PlacementObjectStateCrush crushState = (PlacementObject.PlacementObjectStateCrush)state;

    
                Coop_Model_PlacementObjectCrush newPacket = new Coop_Model_PlacementObjectCrush();
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(crushState.owner);
            return newPacket;
        }
    }
}
