/*
 * Mirrors a monster's warp movement state, field by field, between MonsterStateWarp and a packet,
 * and also defines a separate position message. The converter copies seven values in each
 * direction: start and end animation names, warp distance, move speed, direction vector, move time
 * and the step-move flag. It also resolves the owner to dest_object_id through StageManager.
 * Coop_Model_MonsterWarpPostion is not a state packet and has no converter; it derives from
 * Coop_Model_Base and carries a position and a direction value.
 */
using System;
using UnityEngine;

/// <summary>
/// モンスターのスキルによる移動をするステートを表現する
/// </summary>
[StatePacketAttribute(typeof(MonsterStateWarp), typeof(Coop_Model_MonsterStateWarp.Converter))]
public class Coop_Model_MonsterStateWarp : Coop_Model_StatePacket
{
	/// <summary>開始アニメーション名 </summary>
    public string startAnimationName;

    /// <summary>終了アニメーション名 </summary>
    public string endAnimationName;

    /// <summary>ワープ距離 </summary>
    public float warpDistance;

    /// <summary>移動速度 </summary>
    public float moveSpeed;
    
    /// <summary>移動方向 </summary>
    public Vector3 moveDirection;
    
    /// <summary>移動時間 </summary>
    public float moveTime;
    
    /// <summary>ステップ移動かどうか </summary>
    public bool stepMove;

    public Coop_Model_MonsterStateWarp()
    {
        packet_type = PACKET_TYPE.MONSTER_WARP;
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
            Coop_Model_MonsterStateWarp warpPacket = (Coop_Model_MonsterStateWarp)packet;

            Monster monster = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
            MonsterStateWarp newState = new MonsterStateWarp(monster);


            // The values are written directly onto the state's public fields with no Setup call,
            // so the state receives them exactly as sent. Adding a field means updating both this
            // block and the matching block in ToPacket.
            newState.startAnimationName = warpPacket.startAnimationName;
            newState.endAnimationName = warpPacket.endAnimationName;
            newState.warpDistance = warpPacket.warpDistance;
            newState.moveSpeed = warpPacket.moveSpeed;
            newState.moveDirection = warpPacket.moveDirection;
            newState.moveTime = warpPacket.moveTime;
            newState.stepMove = warpPacket.stepMove;

            return newState;
		}

        /// <summary>
        /// ステートからパケットへの変換
        /// </summary>
        /// <param name="state">ステート</param>
        /// <returns>変換されたパケット</returns>
        public Coop_Model_StatePacket ToPacket(IState state)
        {
            MonsterStateWarp warpState = (MonsterStateWarp)state;

            Coop_Model_MonsterStateWarp newPacket = new Coop_Model_MonsterStateWarp();
            newPacket.startAnimationName = warpState.startAnimationName;
            newPacket.endAnimationName = warpState.endAnimationName;
            newPacket.warpDistance = warpState.warpDistance;
            newPacket.moveSpeed = warpState.moveSpeed;
            newPacket.moveDirection = warpState.moveDirection;
            newPacket.moveTime = warpState.moveTime;
            newPacket.stepMove = warpState.stepMove;
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(warpState.owner);
            return newPacket;
        }
    }


}


/// <summary>
/// モンスターのスキルによる移動終了時にモンスターの位置情報を利用するためのクラス
/// </summary>
public class Coop_Model_MonsterWarpPostion : Coop_Model_Base
{
    /// <summary>
    /// Position and direction are plain public fields that the sender fills in; the constructor
    /// only tags the packet type.
    /// </summary>
    public Vector3 position;
    public float direction;

    public Coop_Model_MonsterWarpPostion()
    {
        packet_type = PACKET_TYPE.MONSTER_WARP_POSITION;
    }
}
