/*
 * Reports a room-creation stage, Begin, End or Failed, with the join mode it was for. The shorter
 * constructor sets Error to Error.None, so receivers can read Error whichever constructor built
 * the event.
 */
using App.Network;

namespace CoopPortal
{
	// <summary>
	// ルーム作成結果
	// </summary>
	public class CreateRoomStatusEvent : ModelEventBase
	{
		public enum StatusType
		{
			Begin,
			End,
			Failed,
		}
		
		public CreateRoomStatusEvent( StatusType status, PortalModel.JoinMode joinMode )
		{
			this.Status = status;
			this.JoinMode = joinMode;
			this.Error = App.Network.Error.None;
		}
		
		public CreateRoomStatusEvent( StatusType status, PortalModel.JoinMode joinMode, Error error )
		{
			this.Status = status;
			this.JoinMode = joinMode;
			this.Error = error;
		}
		
		public override ModelEventId GetEventId()
		{
			return ModelEventId.CreateRoomStatus;
		}
		
		public StatusType Status{ get; private set; }
		public Error Error{ get; private set; }
		public PortalModel.JoinMode JoinMode{ get; private set; }
	}
}
