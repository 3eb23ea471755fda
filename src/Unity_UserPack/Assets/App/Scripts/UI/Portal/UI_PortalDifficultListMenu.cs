/*
 * Builds the list of difficulty rows for one cooperative mission. CreateListItem groups the
 * portal's coop quests at the mission's location by difficulty and works out each row's counts,
 * status and campaign tag. It then instantiates one row prefab per difficulty and wires the row's
 * tap to the portal's difficulty selection. Open rebuilds the list from scratch and hands the rows
 * to the portal's difficulty info for its intro animation, so Portal must be set before Open.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Message;

public class UI_PortalDifficultListMenu : MonoBehaviour
{
    #region SerializeField

	[SerializeField] private float itemBaseHeight;

	[SerializeField] private GameObject itemRoot;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private GameObject titleBG;

	#endregion

	#region Properties 

	public GameObject Owner { get; set; }

	public UI_Portal_Old Portal { get; set; }

	#endregion

	#region Variables
	/// <summary>
	/// Rows created by CreateListItem; this menu owns them, and Close or OnDestroy destroys them.
	/// </summary>
	List<GameObject> itemList = new List<GameObject>();
	#endregion

	#region Public

	public void Open(CoopQuestModel.Mission mission)
	{
		Close();

		if(titleBG != null)
		{
			titleBG.gameObject.SetActive(true);
		}

		titleLabel.text = mission.name;

		CreateListItem(mission);
		// The rows are lent to the animator only for the animation, and its list is cleared again
		// when the animation completes.
		Portal.m_DifficultInfo.m_ListItems.AddRange(itemList);

		Portal.m_DifficultInfo.AnimateFromBackWard(() =>
		{
			Portal.m_DifficultInfo.m_ListItems.Clear();
		});
	}

	public void Close()
	{
		DestroyListItem();

		if(titleBG != null)
		{
			titleBG.gameObject.SetActive(false);
		}
	}

	#endregion

	#region Private/Protected

	private void OnDestroy()
	{
		Close();
	}
	
	private void CreateListItem(CoopQuestModel.Mission mission)
	{
		CoopQuestModel.Param questModel = Portal.CoopQuest;
		List<CoopQuestModel.Quest> homeCoopQuestList = questModel.coopQuests.FindAll(o => o.listId == mission.locationId);
		List<int> difficultList = new List<int>();
		int tmpWeight = -1;
		int tmpCampaignIconId = -1;

		foreach (CoopQuestModel.Quest quest in homeCoopQuestList)
		{
			if (difficultList.Contains(quest.difficulty) == false)
			{
				difficultList.Add(quest.difficulty);
			}
		}

        // Highest difficulty value first.
        difficultList.Sort((int x, int y) => {
            return y - x;
        });

		float baseY = itemBaseHeight;
		foreach(int difficulty in difficultList)
		{
			// 難易度別にクエスト結果表示
			var questsByDifficult = homeCoopQuestList.Where(q => q.difficulty == difficulty);
			int totalNum = mission.GetTotalQuestNumInDifficulty(difficulty);
			// Talk quests never count as cleared, and totalNum comes from the mission, so a row is
			// complete only when non-talk clears reach that total.
			int clearedNum = questsByDifficult.Count(q => (q.QuestStatus == QuestModel.Param.Status.ClearedHalfway || q.QuestStatus == QuestModel.Param.Status.ClearedComplete) && q.IsTalk == false);
			int newNum = questsByDifficult.Count(q => Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckCoopQuestNew(q));
			QuestModel.Param.Status status = QuestModel.Param.Status.Normal;

			// クエスト情報のイベント判定
			tmpWeight = -1;
			// Among quests with a weight above -1, the first one holding the largest weight
			// supplies the campaign icon id.
			foreach (CoopQuestModel.Quest quest in questsByDifficult)
			{
				if (quest.campaignIconWeight <= tmpWeight)
				{
					continue;
				}
				if (tmpWeight < quest.campaignIconWeight)
				{
					tmpWeight = quest.campaignIconWeight;
					tmpCampaignIconId = quest.campaignIconId;
				}
			}

			// New takes precedence over complete; otherwise the row stays Normal.
			if(newNum > 0)
			{
				status = QuestModel.Param.Status.New;
			}
			else if(totalNum == clearedNum)
			{
				status = QuestModel.Param.Status.ClearedComplete;
			}

			GameObject listItem = Instantiate(Resources.Load("UI/Prefabs/UI_PortalDifficultListItem")) as GameObject;
			listItem.transform.parent = itemRoot.transform;
			// Rows start at itemBaseHeight and step down 190 units each: with a base of 200, three
			// rows sit at 200, 10 and -180.
			listItem.transform.localPosition = Vector3.up * baseY;
			listItem.transform.localScale = Vector3.one;
			UI_PortalDifficultListItem listItemScript = listItem.GetComponent<UI_PortalDifficultListItem>();

            // クエスト情報のイベントタグのテクスチャ取得
            if (questModel.campaignIconNames != null && questModel.coopEventLists.Count != 0)
            {
                for (int i = 0; i < questModel.coopEventLists.Count; i++)
                {
					// The id indexes campaignIconNames, so only ids within its range set an icon.
					if (0 <= tmpCampaignIconId && tmpCampaignIconId < questModel.campaignIconNames.Count)
					{
						listItemScript.SetCampaignIconName(questModel.campaignIconNames[tmpCampaignIconId]);
                    }
                }
            }

			listItemScript.Setup(difficulty, status, totalNum, clearedNum);
			listItemScript.m_OnButton = (UI_PortalDifficultListItem item) =>
			{
				Portal.OnSelectDifficulty(item.Difficulty);
			};

			itemList.Add(listItem);
			baseY -= 190.0f;
		}

		Util.ClearPanelScroll(itemRoot.GetComponent<UIPanel>(), Vector3.zero);
	}

	private void DestroyListItem()
	{
		foreach(GameObject item in itemList)
		{
			Destroy(item);
		}

		itemList.Clear();
	}

	#endregion
}
