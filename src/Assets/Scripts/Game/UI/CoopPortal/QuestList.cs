/*
 * Builds a vertical list of quest items for one difficulty and reports the chosen quest id through
 * a callback. Open clears the previous items, instantiates one prefab per quest from the top
 * height downward, with a separate prefab for talk quests, then shifts the items sideways and
 * starts their list animation. Spacing can grow with the height of regular items so taller entries
 * get more room. Talk and regular items share one list, and a click on either ends in the same
 * callback with that quest's id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace CoopPortal
{
	public class QuestList : MonoBehaviour
	{
		public delegate void OnSelectQuest(int questId);
		public delegate void OnSelectTalkQuest( int questId, string talkName);

		const string QuestItemAssetPath = "UI/Prefabs/Coop/QuestListItem";
		const string TalkItemAssetPath = "UI/Prefabs/UI_QuestListTalkItem";

		/// <summary>
		/// Gap added to a regular item's own height when spacing is adjusted.
		/// </summary>
		const int DefaultListItemMerginForMany = 18;

		//do		  :外部 Field
		//argument    :なし
		//return      :なし
		//annotation  :なし
		[SerializeField] private UnityEngine.Transform m_ItemRoot;
		/// <summary>
		/// Y position of the first item; each later item sits lower by the current spacing.
		/// </summary>
		[SerializeField] private float m_ListTopHeight = 260f;
		[SerializeField] private UI_QuestListItem.ViewMode m_ListViewMode = UI_QuestListItem.ViewMode.Name;

		[SerializeField] private bool m_IsShowCampaignIcon = true;
		[SerializeField] private bool m_IsShowStatus = true;

		[SerializeField] private Vector3 m_ItemScale = Vector3.one;

		//Listの間隔
		[SerializeField] private int m_DefaultListItemMergin = 165;

		//do		  :内部 Field
		//argument    :なし
		//return      :なし
		//annotation  :なし
		private List<UI_QuestListItem> m_ItemList = new List<UI_QuestListItem>();
		/// <summary>
		/// Set by Open; while it is null, clicks are ignored.
		/// </summary>
		private OnSelectQuest m_OnSelectQuest;

		//パラメータによってListの間隔を調整する
		[SerializeField] private bool	m_IsAdjustManyItem = true;

		//do		  :外部操作API
		//argument    :DifficultModel	難易度情報が入っているクラス
		//			  :OnSelectQuest	クエスト選択時の通知
		//return      :なし
		//annotation  :なし
		public void Open(DifficultModel difficult, OnSelectQuest onSelectQuest)
		{
			m_OnSelectQuest = onSelectQuest;
			// The view mode is reset to Name on every Open.
			m_ListViewMode = UI_QuestListItem.ViewMode.Name;

			ClearListItem();
			CreateList(difficult);
			PlayOpenAnimation();
		}

		public void Close()
		{
			ClearListItem();
		}

		private void CreateList(DifficultModel difficult)
		{
			// No quests: nothing is created and the panel scroll is left as it was.
			if (difficult.QuestCount <= 0 )
			{
				return;
			}

			//一旦上に上げて落とす
			float height =  m_ListTopHeight;

			// Spacing only grows: once a tall item raises it, every following item keeps at least
			// that gap.
			int listItemMergin = m_DefaultListItemMergin;
			//クエストアイテムの生成
			for (int i = 0; i < difficult.QuestCount; i++)
			{
				QuestModel quest = difficult.QuestList[i];

				// Talk quests use the talk item prefab and skip the campaign icon and spacing
				// adjustment.
				string itemAssetPath = quest.IsTalk ? TalkItemAssetPath : QuestItemAssetPath;

				//アイテムを生成して所定の位置に落とす
				GameObject listItemObject = Instantiate(Resources.Load(itemAssetPath)) as GameObject;
				listItemObject.transform.parent = m_ItemRoot.transform;
				listItemObject.transform.localPosition = Vector3.up * height;
				listItemObject.transform.localScale = m_ItemScale;

				if ( quest.IsTalk)
				{
					var talkObject = listItemObject.GetComponent<UI_QuestListTalkItem>();
					talkObject.Open(quest.Param, OnClickTalkItem);
					m_ItemList.Add(talkObject);
				}
				else
				{
					UI_QuestListItem listItem = listItemObject.GetComponent<UI_QuestListItem>();

					string iconName = quest.CampaignIconName;
					if( !string.IsNullOrEmpty(iconName) && m_IsShowCampaignIcon ) 
					{
						listItem.SetCampaignIconName(iconName);
					}
					listItem.Open(quest.Param, OnSelectQuestItem, m_IsShowStatus);
		
					//クエストアイテムリストに登録
					m_ItemList.Add(listItem);
					//5PVは名前+挑戦者追加で情報が増えたのでリストアイテムの間隔を追加する
					if (m_IsAdjustManyItem)
					{
						// Example: with the default 165, an item of height 160 gives 178, so the
						// gap below it and below later items becomes 178; a height of 140 gives
						// 158 and leaves the spacing unchanged.
						int nextListItemMergin = listItem.GetHeight() + DefaultListItemMerginForMany;

						if (nextListItemMergin > m_DefaultListItemMergin)
							listItemMergin = nextListItemMergin;
					}
				}
	
				//間隔を空ける
				height -= listItemMergin;
			}

			// Resets the panel scroll to zero so the new list starts at its top.
			Util.ClearPanelScroll(m_ItemRoot.GetComponent<UIPanel>(), Vector3.zero);
		}

		//do		  :セットされているクエスト情報を解除
		//argument    :なし
		//return      :なし
		//annotation  :なし
		private void ClearListItem()
		{
			//クエストの生成物を処分
			for (int i = 0; i < m_ItemList.Count; i++)
			{
				// DestroyImmediate removes old items within the same frame, before the new list is
				// created.
				GameObject obj = m_ItemList[i].gameObject;
				DestroyImmediate(obj);
			}

			m_ItemList.Clear();
		}

		//do		  :アニメーションで上がってくる
		//argument    :なし
		//return      :なし
		//annotation  :なし
		public void PlayOpenAnimation()
		{

			// Every item is offset 900 units along x, matching the 900 passed to ListAnimtion.
			Vector3 moveVec = new Vector3(900.0f, 0f, 0f);

			for (int i = 0; i < m_ItemList.Count; i++)
			{
				m_ItemList[i].transform.localPosition += moveVec;
			}

			// ついでにLinqを活用してみる
			List<GameObject> list = m_ItemList.Select(i => i.gameObject).ToList();

			UI_Util.ListAnimtion(list, 900.0f, 0.2f, 0f, 0.15f, null);
		}

		//do		  :クリックしたQuestItemを送る
		//argument    :イベント通知送信
		//return      :なし
		//annotation  :なし

		private void OnClickTalkItem( UI_QuestListTalkItem item ,string talkName )
		{
			// talkName is dropped; talk items are reported by quest id like any other item.
			OnSelectQuestItem(item);
		}

		private void OnSelectQuestItem(UI_QuestListItem item)
		{
			if (m_OnSelectQuest != null)
			{
				// Reports the quest id stored on the clicked item.
				m_OnSelectQuest(item.m_Quest.questId);
			}
		}

		public void ChangeQuestViewMode(UI_QuestListItem.ViewMode viewMode)
		{
			// Applies to every item in the list, talk items included.
			for (int i = 0; i < m_ItemList.Count; ++ i)
			{
				m_ItemList[ i ].ChangeViewMode(viewMode);
			}
		}
	}//class def

} //namespace end
