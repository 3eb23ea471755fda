/// <summary>
/// コープイベント処理オブジェクト
/// </summary>
public class CoopEventDispatcher : UnityEngine.MonoBehaviour
{
	private StageObject owner;

	void OnEnable()
	{
		this.owner = this.GetComponent<StageObject>();
	}

	void Start()
	{
		return;
	}

	void Update()
	{
		//! NOTE: どうやらプレイヤーが死んでいるときにも更新を行うっぽい
		if (!Singleton<StageManager>.IsValid() || !Singleton<StageManager>.I.IsUserControlable())
		{
			if (this.owner.IsDead())
			{
				foreach(var model in this.owner.PacketReceiver.packets)
				{
					switch(model.packet_type)
					{
						//! NOTE: 死んでいるときに受け取るパケットの誘導を行う
						case PACKET_TYPE.CHARACTER_DEAD:
						case PACKET_TYPE.CHARACTER_DAMAGE:
						case PACKET_TYPE.CHARACTER_DAMAGE_BLAST:
						case PACKET_TYPE.CHARACTER_DAMAGE_UPPER:
						case PACKET_TYPE.PLAYER_DAMAGE_BLAST:
						case PACKET_TYPE.PLAYER_DAMAGE_UPPER:
						case PACKET_TYPE.DAMAGE:
							this.owner.PacketReceiver.AddDeleteQueue(model);
							break;
					}
				}
				// Deletion is queued through AddDeleteQueue during the loop and applied here
				// afterwards, so the packets collection is not altered while it is being
				// enumerated.
				this.owner.PacketReceiver.EraseUsedPacket();
			}
			return;
		}
	
		// A packet is removed only when the stage check passes and HandleCoopEvent returns true;
		// otherwise it stays queued and is offered again next frame.
		foreach(var model in this.owner.PacketReceiver.packets)
		{
			//! ステージ内にいる場合はイベントを処理する
			if (Singleton<CoopManager>.I.IsInStage() && 
				this.owner.HandleCoopEvent(model))
			{
				this.owner.PacketReceiver.AddDeleteQueue(model);
			}
		}
		this.owner.PacketReceiver.EraseUsedPacket();
	}
}
