/*
 * Carries a lock flag and a unit model to model event receivers under
 * ModelEventId.ChangeUnitSoulBoradLock; the constructor sets both values once and they cannot
 * change afterward.
 */
namespace CoopPortal
{
	// <summary>
	// ユニットソールボードのロック表示変更イベント
	// </summary>
	public class ChangeUnitSoulBoradLockEvent : ModelEventBase
	{
		public ChangeUnitSoulBoradLockEvent( bool isLock, UnitModel unit )
		{
			this.IsLock = isLock;
			this.Unit	= unit;
		}

		// <summary>
		// ModelEventIdを返す
		// </summary>
		public override ModelEventId GetEventId()
		{
			return ModelEventId.ChangeUnitSoulBoradLock;
		}

		/// <summary>
		/// ロックするか
		/// </summary>
		public bool IsLock { get; private set; }
		public UnitModel Unit { get; private set; }
	}
}
