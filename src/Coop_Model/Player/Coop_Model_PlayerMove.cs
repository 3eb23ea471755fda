/*
 * Transfers the player's movement state by packing direction, speed, position and the
 * skill-waiting flag into a packet, then rebuilding PlayerStateMove from it. ToPacket builds
 * nothing and returns null when the StageManager singleton is not valid; otherwise it copies the
 * four values and resolves the owner id. ToState chooses between two Setup overloads depending on
 * whether a position arrived.
 */
using System;
using UnityEngine;

/// <summary>
/// プレイヤーの移動ステートを表現する
/// </summary>
[StatePacketAttribute(typeof(PlayerStateMove), typeof(Coop_Model_PlayerMove.Converter))]
public class Coop_Model_PlayerMove : Coop_Model_StatePacket
{
    /// <summary>移動方向 </summary>
    public Vector3 direction;
    /// <summary>移動速度 </summary>
    public float speed;
    /// <summary>スキル発動の待機状態かどうか</summary>
    public bool isSkillWaiting;
    /// <summary>プレイヤー位置 </summary>
    public Vector3 pos = Vector3.zero;

	public Coop_Model_PlayerMove()
	{
        packet_type = PACKET_TYPE.PLAYER_MOVE;
	}

    /// <summary>移動方向 </summary>
    public Vector3 Direction
    {
        get { return direction; }
        set { direction = value; }
    }

    /// <summary>移動速度 </summary>
    public float Speed
    {
        get { return speed; }
        set { speed = value; }
    }

    /// <summary>プレイヤー位置 </summary>
    public Vector3 Position
    {
        get { return pos; }
        set { pos = value; }
    }

    /// <summary>スキル発動の待機状態かどうか</summary>
    public bool IsSkillWaiting
    {
        get { return isSkillWaiting; }
        set { isSkillWaiting = value; }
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
			Coop_Model_PlayerMove movePacket = (Coop_Model_PlayerMove)packet;
            

			Player player = (Player)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			PlayerStateMove newState = new PlayerStateMove(player);

            //必ずプレイヤーポジションは送付されてるはずなので、それ以外は旧仕様のライブラリ利用とする
            if(movePacket.Position != Vector3.zero)
            {
                // A non-zero position selects the four-argument Setup. A packet whose pos was left
                // at its Vector3.zero default takes the three-argument Setup, which has no
                // position. A player standing exactly at the origin also compares equal to zero,
                // so that case takes the second path as well.
                newState.Setup(movePacket.Speed, movePacket.Direction, movePacket.Position, movePacket.IsSkillWaiting);
            }
            else
            {
    			//移動ステートのセットアップを行う
			    newState.Setup(movePacket.Speed, movePacket.Direction, movePacket.IsSkillWaiting);
            }
            return newState;
		}

		/// <summary>
		/// ステートからパケットへの変換
		/// </summary>
		/// <param name="state">ステート</param>
		/// <returns>変換されたパケット</returns>
		public Coop_Model_StatePacket ToPacket(IState state)
		{
            // This returns null before any cast or allocation when StageManager is not valid, so
            // callers of ToPacket must handle a null packet.
            if (!Singleton<StageManager>.IsValid()) return null;

            PlayerStateMove moveState = (PlayerStateMove)state;
			
			Coop_Model_PlayerMove newPacket = new Coop_Model_PlayerMove();
			
			newPacket.Direction = moveState.Direction;
			newPacket.Speed = moveState.Speed;
			newPacket.Position = moveState.PlayerPosition;
            newPacket.IsSkillWaiting = moveState.IsSkillWaiting;
            newPacket.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(moveState.owner);
			return newPacket;
        }
    }
}
