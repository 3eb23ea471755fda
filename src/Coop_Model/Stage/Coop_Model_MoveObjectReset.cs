/*
 * Syncs a moving stage object's reset state using nothing but the target id. ToPacket resolves the
 * owner to dest_object_id through StageManager. ToState finds the MoveObject for that id and
 * constructs a fresh MoveObject.MoveObjectStateReset.
 */
using System;
using UnityEngine;

/// <summary>
/// 移動オブジェクトの再生待ち状態（リセット状態）を表現する
/// </summary>
[StatePacketAttribute(typeof(MoveObject.MoveObjectStateReset), typeof(Coop_Model_MoveObjectReset.Converter))]
public class Coop_Model_MoveObjectReset : Coop_Model_StatePacket
{
	public Coop_Model_MoveObjectReset()
	{
        packet_type = PACKET_TYPE.MOVEOBJECT_RESET;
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
            // The lookup result is cast directly to MoveObject. A stage object of another type
            // makes the cast throw, and a null result reaches the state constructor as null.
            MoveObject moveObject = (MoveObject)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);

            MoveObject.MoveObjectStateReset newState = new MoveObject.MoveObjectStateReset(moveObject);
            return newState;
		}

		/// <summary>
		/// ステートからパケットへの変換
		/// </summary>
		/// <param name="state">ステート</param>
		/// <returns>変換されたパケット</returns>
		public Coop_Model_StatePacket ToPacket(IState state)
		{
            MoveObject.MoveObjectStateReset resetState = (MoveObject.MoveObjectStateReset)state;

            Coop_Model_MoveObjectReset newPacket = new Coop_Model_MoveObjectReset();
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(resetState.owner);
            return newPacket;
		}
	}
}
