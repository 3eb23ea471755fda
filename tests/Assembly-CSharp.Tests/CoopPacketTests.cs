using Xunit;

// PacketUtils: builds co-op packets with their type and the object they are sent to.
public class CoopPacketTests
{
	[Fact]
	public void PacketForCoopManagerSurvivesTheWire()
	{
		Coop_Model_Rematch packet = PacketUtils.CreatePacketAddressedToCoopManager<Coop_Model_Rematch>(PACKET_TYPE.REMACTH);
		packet.InviteCode = "AB12";
		// The coop manager's id, 1000, is what the round trip below reads back.
		Assert.Equal((int)Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID, packet.dest_object_id);

		// Serialized and read back, so the type, the destination and the code all have to survive
		// the JSON.
		Coop_Model_Rematch back = JSONSerializer.Deserialize<Coop_Model_Rematch>(packet.Serialize<Coop_Model_Rematch>());
		Assert.Equal(PACKET_TYPE.REMACTH, back.packet_type);
		Assert.Equal(1000, back.dest_object_id);
		Assert.Equal("AB12", back.InviteCode);
	}
}
