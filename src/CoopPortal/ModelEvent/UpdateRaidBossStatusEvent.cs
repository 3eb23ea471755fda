/*
 * Wraps one raid boss data object for model event receivers; the constructor sets it once, null
 * included, and RaidBoss only reads it back.
 */
using UnityEngine;

namespace CoopPortal
{
	// <summary>
	// レイドボス情報取得イベント
	// </summary>
	public class UpdateRaidBossStatusEvent : ModelEventBase
	{
		private EventRaidBossData m_RaidBoss = null;
		
		public UpdateRaidBossStatusEvent( EventRaidBossData raidBoss ) { this.m_RaidBoss = raidBoss; }
		
		public EventRaidBossData RaidBoss { get { return m_RaidBoss; } }

		// <summary>
		// ModelEventIdを返す
		// </summary>
		public override ModelEventId GetEventId()
		{
			return ModelEventId.UpdateRaidBossStatus;
		}
	}
}
