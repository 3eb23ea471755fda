using UnityEngine;

namespace CoopPortal
{
public class QuestListItem : UI_QuestListItem
	{
		//do		  :モード切替
		//argument    :Mode	切り替えるモード
		//return      :なし
		//annotation  :なし
		public override void ChangeViewMode(UI_QuestListItem.ViewMode mode)
		{
			m_CurrentViewMode = mode;
			//名前モードの時のみバトルポイントを表示する
			m_LabelBattlePoint.gameObject.SetActive(mode == ViewMode.Name);

			//名前の置き別オブジェクト解除
			m_PageMainMissionDetail.gameObject.SetActive(mode == UI_QuestListItem.ViewMode.Name);

			//報酬情報の置き別オブジェクト
			m_PageRewardInfo.gameObject.SetActive(mode == UI_QuestListItem.ViewMode.RewardInfo);

			//名前(クエスト名、バトルポイントのカテゴリ)用オブジェクト
			m_PageName.gameObject.SetActive(mode == UI_QuestListItem.ViewMode.Name);

			bool topInfoActive = (mode != UI_QuestListItem.ViewMode.RewardInfo);

			//補助アイコンの切り替え
			if (m_TopInfoRoot.activeSelf != topInfoActive) {
				m_TopInfoRoot.SetActive(topInfoActive);
			}

			// Fit weapon icons show only when the item needs them and the top info is visible.
			m_FitWeaponIconRoot.SetActive(m_IsNeedFitWeaponIcons ? topInfoActive : false);

			//更新処理
			//報酬情報の非表示 の表示時
			if (mode == UI_QuestListItem.ViewMode.RewardInfo
			     && m_Quest.HasRewardList )
			{
				//報酬を設定する
				SetupRewardItem(m_Quest.rewardList);
			}
		}

	} //class def
}// namespace end
