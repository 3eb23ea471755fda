/*
 * Buffers received co-op packets in a list. AddDeleteQueue only queues a packet, and the queued
 * packets are removed from the list at the next Update or an explicit EraseUsedPacket call.
 * RemovePacketOfType removes packets at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// マルチプレイクエストで受信したパケットを保持するのに使用します
[System.Serializable]
public class PacketReceiver : MonoBehaviour {
	[SerializeField] List<Coop_Model_Base> m_packets = new List<Coop_Model_Base> ();

	/// 削除予約キュー
	[SerializeField] public Queue<Coop_Model_Base> m_reserved_delete = new Queue<Coop_Model_Base> ();

	/// <summary>
	/// Returns the live list, so additions through it are seen by later removals.
	/// </summary>
	public List<Coop_Model_Base> packets { get {
			return m_packets;
		} }

	public void Set (Coop_Model_Base packet) {
		packets.Add (packet);
	}

	/// <summary>
	/// 指定されたパケットの削除予約を行う。
	/// </summary>
	/// <param name="model">Model.</param>
	public void AddDeleteQueue (Coop_Model_Base model) {
		m_reserved_delete.Enqueue (model);
	}

	void Update () {
		EraseUsedPacket();
	}

	public void EraseUsedPacket () {
		// 削除予約
		foreach (var model in m_reserved_delete) {
			// Remove drops only the first matching entry, and a queued packet no longer in the
			// list is ignored.
			m_packets.Remove (model);
		}

		m_reserved_delete.Clear();
	}

	/// パケットの全削除。
	/// 特に理由が無い限りはAwake時にしか使用しないでください
	public void EraseAllPackets () {
		m_packets.Clear();
		m_reserved_delete.Clear();
	}

	/// <summary>
	/// 処理する予定だったパケット(ヒットパケットなど)を未処理のまま消すのに使用します、
	/// パケットの記録が消えるのは避けてください。消さなくてもゲームは進行します。
	/// </summary>
	/// <param name="removeType">Remove type.</param>
	public void RemovePacketOfType (System.Type removeType) {
		for (int i = 0; i < m_packets.Count; ) {
			// Exact type match: packets of subclasses of removeType are kept.
			if (m_packets[i].GetType() == removeType) {
				m_packets.RemoveAt(i);
			} else {
				i++;
			}
		}
	}
}
