/*
 * Holds the current raid boss record and refreshes it from server data, notifying the view only
 * when a relevant field has changed. UpdateRaidBossData runs the comparison; on a difference it
 * swaps the stored record and sends an UpdateRaidBossStatusEvent through the owner. The Valid
 * checks let callers test for the record and its status or destroy-act sections before reading
 * them. NotifyDestroyActData clears the destroy-act section on the stored record itself.
 */
using System;
using CoopPortal;

namespace CoopPortal
{
	public class EventRaidBossData : ModelBase {
		private const string RaidIconAssetPath = "TexturesDL/CoopQuest/Raid/Icon/";
		private CoopQuestModel.RaidBoss m_raidBoss;
		
		public EventRaidBossData(ModelManager owner, CoopQuestModel.RaidBoss data)
		: base (owner) { 
			m_raidBoss = data; 
		}
		
		public CoopQuestModel.RaidBoss Data { 
			get{
				return m_raidBoss;
			}
		}

		public void UpdateRaidBossData(CoopQuestModel.RaidBoss data) {
			if (IsNeedToUpdateModel(data)) {
				m_raidBoss = data;
				// イベントを投げる
				SendEventToView(new UpdateRaidBossStatusEvent(this));
			}
		}

		// 返却用の情報のチェック
		public bool IsValidData() {
			return m_raidBoss != null;
		}

		// raidBossデータにraidBoss.statusが含まれているか
		public bool IsValidStatusData(){
			return (IsValidData() && m_raidBoss.status != null);
		}
		

		// raidBossデータにraidBoss.destroyActが含まれているか
		public bool IsValidDestroyActData(){
			return (IsValidData() && m_raidBoss.destroyAct != null);
		}

		// 更新の必要性対象はstatusとdestroyAct
		// 1. null等のエラー確認
		// 2. 内容に差分があればtrue
		private bool IsNeedToUpdateModel(CoopQuestModel.RaidBoss serverData) {
			if (m_raidBoss == null && serverData == null) {
				return false;
			}
			if ((m_raidBoss == null) != (serverData == null)) {
				return true;
			}

			//  NULLや0の場合のバリデーションを追加
			if (serverData.locationId > 0 &&
			    m_raidBoss.locationId != serverData.locationId) {
			    return true;
			}

			// 場所と画像が変われば無条件に更新
			if (! (m_raidBoss.campaignImg.Equals(serverData.campaignImg))) {
				return true;
			}

			// 差分更新する必要性があるか
			if (m_raidBoss.status == null) {
				if (serverData.status == null) {
					return false;
				}
				return true;
			} else {
				if (m_raidBoss.status.CompareNotEqualTo(serverData.status)) {
					return true;
				}
			}
						
			// 差分更新する必要性があるか
			if (m_raidBoss.destroyAct == null) {
				if (serverData.destroyAct == null) {
					return false;
				}
				return true;
			} else {
				if (m_raidBoss.destroyAct.CompareNotEqualTo(serverData.destroyAct)) {
					return true;
				}
			}
			return false;
		}

		// 通知の時刻を越えたのでdestroyActをnullにする。
		public void NotifyDestroyActData() {
			// Mutates the stored record in place, so IsValidDestroyActData becomes false. A later
			// server record that carries destroy-act data then compares as changed, unless both
			// status sections are null.
			m_raidBoss.destroyAct = null;
		}
		
	}
}
