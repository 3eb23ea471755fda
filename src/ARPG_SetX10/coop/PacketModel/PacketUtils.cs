/*
 * Builds packets of a given model type with the type tag and destination id set. The coop manager
 * variant uses destination 1000.
 */
using UnityEngine;

public static class PacketUtils
{
	public static T CreatePacket<T>(PACKET_TYPE packetType, int destinationId) where T : Coop_Model_Base, new()
	{
		T packet = new T();
		// This overwrites the tag the model's constructor set, so the argument wins even when it
		// differs.
		packet.packet_type = packetType;
		packet.dest_object_id = destinationId;
		return packet;
	}

	public static T CreatePacketAddressedToCoopManager<T>(PACKET_TYPE packetType) where T : Coop_Model_Base, new()
	{
		return CreatePacket<T>(packetType, 1000);
	}
}
