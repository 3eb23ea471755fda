/// <summary>
/// モンスターの死亡時アクションのステートを表現する
/// </summary>
[StatePacketAttribute(typeof(MonsterStateDeathAction), typeof(Coop_Model_MonsterStateDeathAction.Converter))]
public class Coop_Model_MonsterStateDeathAction : Coop_Model_StatePacket
{
	public Coop_Model_MonsterStateDeathAction()
	{
		packet_type = PACKET_TYPE.MONSTER_DEATHACTION;
	}

	/// <summary>
	/// パケットからステートへの変換を行う実装クラス
	/// </summary>
	public class Converter : IStatePacketConverter
	{
		/// <summary>
		/// The packet has no payload, so the receiver needs only the target. dest_object_id must
		/// name a Monster, because the explicit cast throws for any other object type.
		/// </summary>
		public IState ToState(Coop_Model_StatePacket packet)
		{
			Monster monster = (Monster)Singleton<StageManager>.I.GetStageObject(packet.dest_object_id);
			return new MonsterStateDeathAction(monster);
		}

		/// <summary>
		/// Only the owner's stage object id is written; the constructor has already set the packet
		/// type.
		/// </summary>
		public Coop_Model_StatePacket ToPacket(IState state)
		{
			MonsterStateDeathAction deathState = (MonsterStateDeathAction)state;
			Coop_Model_MonsterStateDeathAction model = new Coop_Model_MonsterStateDeathAction();
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(deathState.owner);
			return model;
		}
	}
}
