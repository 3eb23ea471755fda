/*
 * Syncs a two-stage pitfall's half-break state using only the target id. ToPacket resolves the
 * owner to dest_object_id. ToState constructs PitfallAtTwice.PitfallAtTwiceStateHalfBreak for the
 * PitfallAtTwice found under that id. Apart from its packet type and state type, it matches the
 * complete-break packet.
 */
using System;
using UnityEngine;

/// <summary>
/// 半壊による２段階落とし穴（ダメージ床）を表現する
/// </summary>
[StatePacketAttribute(typeof(PitfallAtTwice.PitfallAtTwiceStateHalfBreak), typeof(Coop_Model_PitfallAtTwiceHalfBreak.Converter))]
public class Coop_Model_PitfallAtTwiceHalfBreak : Coop_Model_StatePacket
{

	public Coop_Model_PitfallAtTwiceHalfBreak()
	{
		// There are no payload fields, so this tag and dest_object_id are the only values this
		// packet sets.
		packet_type = PACKET_TYPE.PITFALL_AT_TWICE_HALFBREAK;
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
			Coop_Model_PitfallAtTwiceHalfBreak halfBreakPacket = (Coop_Model_PitfallAtTwiceHalfBreak)packet;

			PitfallAtTwice pitfallAtTwice = (PitfallAtTwice)Singleton<StageManager>.I.GetStageObject(halfBreakPacket.dest_object_id);
			PitfallAtTwice.PitfallAtTwiceStateHalfBreak newState = new PitfallAtTwice.PitfallAtTwiceStateHalfBreak(pitfallAtTwice);

			return newState;

		}

		/// <summary>
		/// ステートからパケットへの変換
		/// </summary>
		/// <param name="state">ステート</param>
		/// <returns>変換されたパケット</returns>
		public Coop_Model_StatePacket ToPacket(IState state)
		{
            PitfallAtTwice.PitfallAtTwiceStateHalfBreak halfBreakState = (PitfallAtTwice.PitfallAtTwiceStateHalfBreak)state;

			// As in the complete-break converter, the variable named newState is the outgoing
			// packet.
			Coop_Model_PitfallAtTwiceHalfBreak newState = new Coop_Model_PitfallAtTwiceHalfBreak();
            newState.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(halfBreakState.owner);
			return newState;
		}
	}

}
