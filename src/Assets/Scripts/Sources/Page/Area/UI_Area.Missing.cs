using System;
using UnityEngine;

/// <summary>
/// エリア（ピースが使うが、どのピースにも無かったメンバー）
/// </summary>
public partial class UI_Area : UIController
{
	/// <summary>
	/// マップ上のロケーションのオブジェクトを探す
	/// </summary>
	GameObject FindLocationObject(int locationId)
	{
		UI_AreaLocation location = m_AreaLocations.Find(o => o != null && o.LocationParam != null && o.LocationParam.locationId == locationId);
		return location != null ? location.gameObject : null;
	}

	/// <summary>
	/// ロケーションのクエスト一覧（m_LocationInfo.m_Quests）を作り直す
	/// </summary>
	void UpdateQuestList()
	{
		foreach (var item in m_LocationInfo.m_QuestListItems)
		{
			Destroy(item.gameObject);
		}
		m_LocationInfo.m_QuestListItems.Clear();
		Util.ClearPanelScroll(m_LocationInfo.m_QuestList, Vector3.zero);

		if (m_LocationInfo.m_Quests == null)
		{
			return;
		}

		// 左揃えのY座標
		Vector3 yOffsetVec = Vector3.up * 142;
		for (int i = 0; i < m_LocationInfo.m_Quests.Count; i++)
		{
			QuestModel.Param quest = m_LocationInfo.m_Quests[i];
			int height;
			if (!String.IsNullOrEmpty(quest.beforeTalkEventName))
			{
				// 事前会話があるクエストの事前会話表示
				GameObject questListTalk = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_QuestListTalkItem"));
				questListTalk.transform.parent = m_LocationInfo.m_QuestList.transform;
				questListTalk.transform.localPosition = yOffsetVec;
				questListTalk.transform.localScale = Vector3.one;
				var questListTalkItem = questListTalk.GetComponent<UI_QuestListTalkItem>();
				questListTalkItem.Open(quest, quest.talkEventName, UI_QuestListItem.ItemType.BeforeTalk, OnClickTalkItem);
				m_LocationInfo.m_QuestListItems.Add(questListTalkItem);

				int diffrentHeight = Math.Max(0, questListTalkItem.GetHeight() - ListItemTalkHeight);
				if (diffrentHeight > 0)
				{
					questListTalk.transform.AddLocalPositionY(-diffrentHeight);
				}
				height = ListItemSpace + 160 + diffrentHeight;
			}
			else
			{
				GameObject questListObject = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_QuestListItem"));
				questListObject.transform.parent = m_LocationInfo.m_QuestList.transform;
				questListObject.transform.localPosition = yOffsetVec;
				questListObject.transform.localScale = Vector3.one;
				UI_QuestListItem questList = questListObject.GetComponent<UI_QuestListItem>();
				questList.Open(quest, String.Empty, (item) => {
					// クエスト開始
					GlobalDataManager.I.m_CurrentQuest = item.m_Quest;
					m_CurrentQuestCode = item.m_QuestCode;
					if (GlobalDataManager.I.IsFourStar()) {
						ChangePlace(Place.FourStar);
					} else {
						ChangePlace(Place.Friend);
					}
				});
				questList.SetLockedQuest(false);
				m_LocationInfo.m_QuestListItems.Add(questList);
				height = ListItemSpace + questList.GetHeight();
			}
			yOffsetVec += Vector3.down * height;
		}
	}

	/// <summary>
	/// 歩きモードでロケーション（m_CurrentLocation）に入る。isEvent ならイベント選択へ
	/// </summary>
	public void ChangePlaceWalkModeLocation(bool isEvent)
	{
		if (isEvent)
		{
			ChangePlace(Place.EventSelect);
			return;
		}
		m_IsEventMode = false;
		m_LocationInfo.m_Quests = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests;
		ChangePlace(Place.Location, null, false);
	}
}
