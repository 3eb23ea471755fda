/*
 * Shows the guild-ranking part of a quest result: the points gained, progress toward the next
 * cumulative reward, and a list of reward rows. Open takes a GuildRankingReward, fills the labels
 * and slider, and places one icon for the next reward. If there are ranking rewards, it starts
 * CreateRankingRewardList as a coroutine. That coroutine flattens each reward's cards, weapons,
 * items, accessories, ornaments and currencies into ListItemData entries through addListItemData,
 * then creates one row prefab per entry under the panel. OnClickOkButton runs m_OnComplete once
 * and then clears it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_ResultGuildRanking : MonoBehaviour
{
    [SerializeField]
    private GameObject m_ContentObj;
    [SerializeField]
    private UIPanel m_RankingRewardList;
    [SerializeField]
    private UILabel m_NoItemLabel;

    [SerializeField]
    private UILabel m_GetPointLabel;
    [SerializeField]
    private GameObject m_NextTotalRewardIconBgObj;
    [SerializeField]
    private UILabel m_NextTotalPointLabel;
    [SerializeField]
    private UISlider m_NextTotalRewardSlider;

    public Action m_OnComplete;

    /// <summary>
    /// Data for one row: the icon, the count drawn with the icon, and the message text. The count
    /// is left at 0 for cards, weapons, accessories and ornaments. Every entry built from the same
    /// reward shares the same message.
    /// </summary>
    public class ListItemData
    {
        public int num;
        public UI_PresentIcon.IconInfo iconInfo = new UI_PresentIcon.IconInfo();
        public string message = string.Empty;
    }

    /// <summary>
    /// Filled by addListItemData and addOrnamentListItemData in reward order;
    /// CreateRankingRewardList builds one row per entry, in this order.
    /// </summary>
    private List<ListItemData> m_ListItemDataList = new List<ListItemData>();
    /// <summary>
    /// Rows now on screen, kept so DestroyRankingListItem can remove them before the list is
    /// rebuilt.
    /// </summary>
    private List<UI_ResultGuildRankingListItem> m_GuildRankingListItems = new List<UI_ResultGuildRankingListItem>();
    public QuestCompleteModel.GuildRankingReward m_GuildRankingReward = new QuestCompleteModel.GuildRankingReward();
    void Awake()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }

    public void Open(QuestCompleteModel.GuildRankingReward guildRankingReward)
    {
        m_GuildRankingReward = guildRankingReward;

        // Points earned in this quest; for example, beforePoint 1200 and afterPoint 1450 show 250.
        var point = m_GuildRankingReward.afterPoint - m_GuildRankingReward.beforePoint;
        m_GetPointLabel.text = point.ToString();

        // The next-reward icon is parented under its background slot with zero offset and unit
        // scale, so it sits exactly in that slot.
        var _rewordIcon = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
        _rewordIcon.transform.parent = m_NextTotalRewardIconBgObj.transform;
        _rewordIcon.transform.localPosition = Vector3.zero;
        _rewordIcon.transform.localScale = Vector3.one;
        var _item = new GlobalDataManager.Item();
        var _icon = _rewordIcon.GetComponent<UI_TownMissionIcon>();

        // A nonzero boxRarity shows a summary box icon that carries the whole reward list.
        // Otherwise only the first reward is shown. With no rewards at all, the icon is left
        // unset.
        if (m_GuildRankingReward.nextTotalReward.boxRarity != 0)
        {
            _icon.setSumIcon(m_GuildRankingReward.nextTotalReward.boxRarity);
            _icon.setDialogInfo(string.Empty, string.Empty, m_GuildRankingReward.nextTotalReward.rewards);
        }
        else if (0 < m_GuildRankingReward.nextTotalReward.rewards.Count)
        {
            _item = m_GuildRankingReward.nextTotalReward.rewards[0];
            _icon.setIcon(_item);
        }

        // A zero target skips the division; for example, currentPoint 30 of point 120 shows
        // "30/120" with the slider at 0.25. With a zero target, the label keeps its earlier text
        // and the slider is set to 0.
        if (m_GuildRankingReward.nextTotalReward.point != 0)
        {
            m_NextTotalPointLabel.text = m_GuildRankingReward.nextTotalReward.currentPoint.ToString() + "/" + m_GuildRankingReward.nextTotalReward.point.ToString();
            m_NextTotalRewardSlider.value = (float)m_GuildRankingReward.nextTotalReward.currentPoint / (float)m_GuildRankingReward.nextTotalReward.point;
        }
        else
        {
            m_NextTotalRewardSlider.value = 0f;
        }

        // The empty-state label shows only when there are no ranking rewards; otherwise the rows
        // are built over the following frames.
        if (0 < m_GuildRankingReward.totalGuildRankingRewards.Count)
        {
            m_NoItemLabel.gameObject.SetActive(false);
            StartCoroutine(CreateRankingRewardList());
        }
        else
        {
            m_NoItemLabel.gameObject.SetActive(true);
        }

        // The content scales up from zero over 0.3 seconds; the completion callback does nothing.
        iTween.ScaleFrom(m_ContentObj, iTween.Hash("y", 0f, "x", 0f, "time", .3f, "islocal", true, "easetype", iTween.EaseType.easeInOutBounce, "oncomplete", (Action<Vector3>)(v =>
        {
        })));
    }

    /// <summary>
    /// Destroys every row object and empties the tracking list. The null check skips rows Unity has
    /// already destroyed, because Unity's overloaded == reports destroyed objects as null.
    /// </summary>
    public void DestroyRankingListItem()
    {
        m_GuildRankingListItems.ForEach(x => {
            if(x != null)
            {
                GameObject.Destroy(x.gameObject);
            }
        });

        m_GuildRankingListItems.Clear();
    }

    IEnumerator CreateRankingRewardList()
    {
        // Old rows are removed first, so a second run does not stack new rows on top of the old
        // ones.
        DestroyRankingListItem();

        int rewardIndex = 0;
        // rewardsPoints is paired with totalGuildRankingRewards by index. A reward with no
        // matching point uses the generic message; otherwise its point is formatted into the
        // points message.
        foreach (var reward in m_GuildRankingReward.totalGuildRankingRewards)
        {
            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_GUILD_RANKING_TOTAL);
            if(rewardIndex < m_GuildRankingReward.rewardsPoints.Count)
            {
                int point = m_GuildRankingReward.rewardsPoints[rewardIndex];
                message = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_GUILD_RANKING_TOTAL_POINT), point);
            }
            // Each reward is awaited in turn so its entries stay in reward order, since ornament
            // entries wait for master data before they are added.
            yield return StartCoroutine(addListItemData(reward, message));
            rewardIndex++;
        }

        int index = 0;
        foreach (ListItemData listItemData in m_ListItemDataList)
        {
            GameObject itemObject = Instantiate(Resources.Load("UI/Prefabs/UI_ResultGuildRankingListItem")) as GameObject;
            itemObject.transform.parent = m_RankingRewardList.transform;
            itemObject.transform.localScale = Vector3.one;
            // Rows stack downward 170 units apart, starting 130 above the origin: index 0 at y
            // 130, index 1 at -40, index 2 at -210.
            itemObject.transform.localPosition = Vector3.up * 130 + Vector3.down * 170 * index;
            UI_ResultGuildRankingListItem item = itemObject.GetComponent<UI_ResultGuildRankingListItem>();
            item.SetItem(listItemData);
            m_GuildRankingListItems.Add(item);

            index++;
        }

    }

    /// <summary>
    /// Adds entries for one reward in a fixed order: cards, weapons, items, accessories, ornaments,
    /// then gold, crystal and soul (getAether), each currency only when it is above zero. Only
    /// items and currencies set num.
    /// </summary>
    IEnumerator addListItemData(QuestCompleteModel.RewardInfo rewardInfo, string message)
    {
        foreach (CardModel.Param getCard in rewardInfo.getCards)
        {
            ListItemData addListItemData = new ListItemData();
            addListItemData.iconInfo = UI_PresentIcon.ToIconInfo(getCard);
            addListItemData.message = message;

            m_ListItemDataList.Add(addListItemData);
        }

        foreach (WeaponModel.Param getWeapon in rewardInfo.getWeapons)
        {
            ListItemData addListItemData = new ListItemData();
            addListItemData.iconInfo = UI_PresentIcon.ToIconInfo(getWeapon);
            addListItemData.message = message;

            m_ListItemDataList.Add(addListItemData);
		}

        foreach (ItemModel.Param getItem in rewardInfo.getItems)
        {
            ListItemData addListItemData = new ListItemData();
            addListItemData.iconInfo = UI_PresentIcon.ToIconInfo(getItem);
            addListItemData.message = message;
            addListItemData.num = getItem.num;

            m_ListItemDataList.Add(addListItemData);
		}

        foreach (AccessoryModel.Param getAccessory in rewardInfo.getAccessories)
        {
            ListItemData addListItemData = new ListItemData();
            addListItemData.iconInfo = UI_PresentIcon.ToIconInfo(getAccessory);
            addListItemData.message = message;

            m_ListItemDataList.Add(addListItemData);
        }
        foreach (BuildingModel.Param getOrnament in rewardInfo.getOrnaments)
        {
            // Each ornament is awaited before the next, so its entry lands in its place in the
            // list.
            yield return StartCoroutine(addOrnamentListItemData(getOrnament.bId, message));
        }


        if (rewardInfo.getMoney > 0)
        {
            ListItemData addListItemData = new ListItemData();
            addListItemData.iconInfo = UI_PresentIcon.CreateGoldIconInfo();
            addListItemData.message = message;
            addListItemData.num = rewardInfo.getMoney;

            m_ListItemDataList.Add(addListItemData);
        }
        if (rewardInfo.getCrystal > 0)
        {
            ListItemData addListItemData = new ListItemData();
            addListItemData.iconInfo = UI_PresentIcon.CreateCrystalIconInfo();
            addListItemData.message = message;
            addListItemData.num = rewardInfo.getCrystal;

            m_ListItemDataList.Add(addListItemData);
        }
        if (rewardInfo.getAether > 0)
        {
            ListItemData addListItemData = new ListItemData();
            addListItemData.iconInfo = UI_PresentIcon.CreateSoulIconInfo();
            addListItemData.message = message;
            addListItemData.num = rewardInfo.getAether;

            m_ListItemDataList.Add(addListItemData);
        }
    }

    IEnumerator addOrnamentListItemData(int bId, string message)
    {
        // Town master data is loaded before the lookup. The building is found by bId, and the
        // modelId of its level-1 entry becomes the icon's idString.
        yield return StartCoroutine(TownManager.LoadTownMasterImpl(this));

        //マスターを参照する
        BuildingModel.Param buildingMaster = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == bId);
        BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);

        UI_PresentIcon.IconInfo iconInfo = UI_PresentIcon.CreateBuildingIconInfo();
        iconInfo.idString = buildingInfo.modelId;
        ListItemData addListItemData = new ListItemData();
        addListItemData.iconInfo = iconInfo;
        addListItemData.message = message;

        m_ListItemDataList.Add(addListItemData);
    }

    public void OnClickOkButton()
    {
        // The callback runs at most once for each assignment, because the field is cleared right
        // after.
        if (m_OnComplete != null)
        {
            m_OnComplete();
        }
        m_OnComplete = null;
    }
}
