/*
 * Syncs a two-stage pitfall's complete-break state, which carries no data besides the target id.
 * ToPacket records the owner's stage object id. ToState finds the PitfallAtTwice by that id and
 * constructs PitfallAtTwice.PitfallAtTwiceStateCompBreak for it. The half-break packet has the
 * same shape, with its own packet type and state type.
 */
using System;
using UnityEngine;

/// <summary>
/// 完全破壊による２段階落とし穴（ダメージ床）を表現する
/// </summary>
[StatePacketAttribute(typeof(PitfallAtTwice.PitfallAtTwiceStateCompBreak), typeof(Coop_Model_PitfallAtTwiceCompBreak.Converter))]
public class Coop_Model_PitfallAtTwiceCompBreak : Coop_Model_StatePacket
{

	public Coop_Model_PitfallAtTwiceCompBreak()
	{
		packet_type = PACKET_TYPE.PITFALL_AT_TWICE_COMPBREAK;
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
			Coop_Model_PitfallAtTwiceCompBreak compBreakPacket = (Coop_Model_PitfallAtTwiceCompBreak)packet;
            
			PitfallAtTwice pitfallAtTwice = (PitfallAtTwice)Singleton<StageManager>.I.GetStageObject(compBreakPacket.dest_object_id);
			PitfallAtTwice.PitfallAtTwiceStateCompBreak newState = new PitfallAtTwice.PitfallAtTwiceStateCompBreak(pitfallAtTwice);

			return newState;

		}

		/// <summary>
		/// ステートからパケットへの変換
		/// </summary>
		/// <param name="state">ステート</param>
		/// <returns>変換されたパケット</returns>
		public Coop_Model_StatePacket ToPacket(IState state)
		{
			PitfallAtTwice.PitfallAtTwiceStateCompBreak compBreakState = (PitfallAtTwice.PitfallAtTwiceStateCompBreak)state;

			// The variable named newState holds the outgoing packet, not a state; dest_object_id
			// is the only value filled in.
			Coop_Model_PitfallAtTwiceCompBreak newState = new Coop_Model_PitfallAtTwiceCompBreak();
			newState.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(compBreakState.owner);
			return newState;
		}
	}

}
