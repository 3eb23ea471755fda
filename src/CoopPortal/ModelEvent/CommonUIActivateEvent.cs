/*
 * Describes header and footer activity changes for model event receivers. SetActive records a
 * part's state and marks that part as changed in m_change. TryGetActive returns true and copies
 * the state only for parts marked that way. IsReset and IsReflect are fixed at construction.
 */
namespace CoopPortal
{
	// <summary>
	// 共通UIのアクティブ変更
	// </summary>
	public class CommonUIActivateEvent : ModelEventBase
	{
		[System.FlagsAttribute]
		public enum Type
		{
			None = 0,
			Header = 1 << 0,
			Footer = 1 << 1,
		}
		
		public CommonUIActivateEvent()
		{
			this.IsReset = false;
			this.IsReflect = false;
		}
		public CommonUIActivateEvent( bool isReset, bool isReflect )
		{
			this.IsReset = isReset;
			this.IsReflect = isReflect;
		}
		public override ModelEventId GetEventId()
		{
			return ModelEventId.CommonUIActivate;
		}

		// <summary>
		// アクティブ指定をリセットしているか
		// </summary>
		public bool IsReset { get; private set; }
		
		// <summary>
		// 設定を反映するか
		// </summary>
		public bool IsReflect { get; private set; }
		
		// <summary>
		// アクティブ設定を設定/取得する
		// </summary>
		private Type m_change;
		
		private bool m_headerActive;
		private bool m_footerActive;

		public bool TryGetActive( Type type, ref bool active )
		{
			// A combined value like Header | Footer passes this test when both bits are set, but
			// it matches no case, so true comes back with active unchanged.
			bool ret = (m_change & type) == type;
			if( ret )
			{
				switch( type )
				{
					case Type.Header:
					{
						active = m_headerActive;
					}
					break;
					case Type.Footer:
					{
						active = m_footerActive;
					}
					break;
				}
			}
			return ret;
		}
		
		public void SetActive( Type type, bool active )
		{
			m_change |= type;
			
			switch( type )
			{
				case Type.Header:
				{
					m_headerActive = active;
				}
				break;
				case Type.Footer:
				{
					m_footerActive = active;
				}
				break;
			}
		}
	}
}
