/*
 * Shows one quest's location, title, clear condition, battle points and restriction inside the
 * co-op portal. Setup copies quest data into the labels, caches monster data for the monster info
 * button and then calls UpdateRestrict, which can also be called later by itself to re-check the
 * stored restriction against the player's current deck. The restriction goes to one of two labels
 * depending on whether the monster info button is visible, and turns the restricted color with an
 * alpha tween when the deck breaks it.
 */
using UnityEngine;

/// <summary>
/// CoopPortal内でQuest情報を表示する時作るオブジェクトクラス
/// </summary>
namespace CoopPortal
{
	public class QuestInfo : MonoBehaviour
	{
		[SerializeField]
		UILabel	m_LocationName;
		[SerializeField]
		UILabel m_Title;
		[SerializeField]
		UILabel m_ClearCondition;
		[SerializeField]
		UILabel m_Ristrict;
		[SerializeField]
		UILabel m_RistrictWithMonster;
		[SerializeField]
		UILabel m_BPLabel;
		[SerializeField]
		GameObject m_MonsterInfoButton;
		[SerializeField]
		public Color m_RestrictedLabelColor;			//NGのカラー
		[SerializeField]
		public Color m_DefaultLabelColor;				//OKのカラー

		/// <summary>
		/// Kept from Setup so UpdateRestrict can re-evaluate the restriction without the quest.
		/// </summary>
		private QuestRestrict	m_RestrictData;		//規制情報


		//do		  :クエスト情報をセットする
		//argument    :quest  情報を保持しているクラス
		//return      :なし
		//annotation  :なし
		public void Setup(QuestModel quest)
		{
			m_LocationName.text = quest.GetLocationName();
			m_BPLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_BATTLE_POINT), quest.Param.teamBp.ToString());
			m_Title.text = quest.Param.name;
			m_ClearCondition.text = quest.Param.clearRequirement;
			m_RestrictData = quest.Param.restrict;

			SetupMonsterInfo(quest);
			
			UpdateRestrict();
		}

		/// <summary>
		/// Copy of monster, restriction and reward data handed to the monster info list when the
		/// button is clicked.
		/// </summary>
		global::QuestModel.Param	m_MonsterInfoCache = new global::QuestModel.Param();
		/// <summary>
		/// The button is shown only when the quest has at least one monster entry; the reward list
		/// is replaced only when the quest has rewards.
		/// </summary>
		void SetupMonsterInfo(QuestModel quest) {
			if(m_MonsterInfoButton != null ) {

				m_MonsterInfoCache.monsterData.Clear();
				bool bTrial = quest != null && quest.Param.monsterData != null && quest.Param.monsterData.Count > 0;
				if (bTrial) {
					m_MonsterInfoButton.SetActive(true);
					m_MonsterInfoCache.monsterData.AddRange(quest.Param.monsterData);
				}
				else {
					m_MonsterInfoButton.SetActive(false);
				}

				m_MonsterInfoCache.restrict = quest.Param.restrict;

				if( quest.Param.HasRewardList) {
					m_MonsterInfoCache.rewardList.Clear();
					m_MonsterInfoCache.rewardList.AddRange(quest.Param.rewardList);
				}
				
			}
		}

		/// <summary>
		/// Uses activeInHierarchy, so a button under a hidden parent counts as inactive.
		/// </summary>
		bool IsMonsterBtnActive()
		{
			return m_MonsterInfoButton == null ? false : m_MonsterInfoButton.activeInHierarchy;
		}

		//do		  :規制情報を表示するラベルを選ぶ
		//argument    :なし
		//return      :UILabel 規制情報を表示するラベルを返す。
		//annotation  :なし
		UILabel GetRestrictLabel()
		{
			// With no alternate label, the plain restriction label is used.
			if( m_RistrictWithMonster == null )
			{
				m_Ristrict.gameObject.SetActive(true);
				return m_Ristrict;
			}

			// Only one of the two labels is left active, so the restriction never appears twice.
			if (IsMonsterBtnActive()) {
				m_RistrictWithMonster.gameObject.SetActive(true);
				m_Ristrict.gameObject.SetActive(false);
				return m_RistrictWithMonster;
			}
			else {
				m_RistrictWithMonster.gameObject.SetActive(false);
				m_Ristrict.gameObject.SetActive(true);
				return m_Ristrict;
			}
		}

		void ResetRestrict()
		{
			if( m_Ristrict != null)
			{
				m_Ristrict.text=string.Empty;
			}
			
			if( m_RistrictWithMonster != null)
			{
				m_RistrictWithMonster.text=string.Empty;
			}
		}

		//do		  :規制情報を更新
		//argument    :なし
		//return      :なし
		//annotation  :なし
		public void UpdateRestrict()
		{
			// Both labels are emptied first so the one not chosen keeps no stale text.
			ResetRestrict();
			
			UILabel ristrictLabel = GetRestrictLabel();

			// Empty restriction text leaves both labels blank and their colors unchanged.
			if (m_RestrictData != null && !string.IsNullOrEmpty(m_RestrictData.text))
			{
				ristrictLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), m_RestrictData.text);
				bool restricted = false;
				//テキスト色変え
				if( m_RestrictData != null)
				{
					// A deckNo past the end of the deck list leaves restricted false, so the
					// default color is used.
					int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;

					if( deckNo < Singleton<GlobalDataManager>.I.m_Player.decks.Count)
					{
						// Under Single2p only the deck's hand leader unit is checked; any other
						// game type checks the whole deck.
						global::DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.decks[deckNo];

						// ソロの場合はリーダー
						if( Singleton<CoopManager>.I.gameType == CoopManager.GameType.Single2p )
						{
							if( m_RestrictData.IsUnitRestricted(deck.HandLeaderUnit ,deck) )
							{
								restricted = true;
							}
						}
						// マルチの場合はデッキ全体
						else
						{
							if( m_RestrictData.IsDeckRestricted(deck) )
							{
								restricted = true;
							}
						}
					}
				}

				if( restricted )
				{
					ristrictLabel.color = m_RestrictedLabelColor;
					// The chosen label needs a TweenAlpha component; the tween runs only while the
					// deck is restricted.
					ristrictLabel.GetComponent<TweenAlpha>().enabled = true;
				}else
				{
					ristrictLabel.color = m_DefaultLabelColor;
					ristrictLabel.GetComponent<TweenAlpha>().enabled =false;
				}

			}

		}

		void OnClickMonsterInfo()
		{
			Singleton<OutGameManager>.I.Menu.OpenMonsterInfoList(m_MonsterInfoCache, Singleton<UIManager>.I.SystemGUIParent.transform, null, UI_MonsterInfoList.PageType.Monster);
		}
	}
}
