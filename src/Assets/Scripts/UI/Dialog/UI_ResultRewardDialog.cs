/*
 * Shows quest-result rewards as pages of list items that slide in from the right and out to the
 * left. Reward data is first flattened into m_ListItemDataList through the addListItemData
 * overloads, which wait on building-master loads for ornaments. OpenAnimation then takes the next
 * page of up to m_ListItemMax entries and advances m_CurrentListItemIndex. The OK button either
 * shows the next page or closes the dialog. SlideInItems runs the completion callback once the
 * final page has settled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_ResultRewardDialog : MonoBehaviour {
    /// <summary>
    /// リストアイテムの表示データ
    /// </summary>
    public class ListItemData
    {
        public string message = string.Empty;
        public string ticketImg = string.Empty;
        public UI_PresentIcon.IconInfo iconInfo = new UI_PresentIcon.IconInfo();
    }

    [SerializeField] private UIButton m_ButtonOK = null;
    [SerializeField] private GameObject m_ButtonObject = null;

    /// <summary>
    /// Page size; Open raises it to 5 in infinite or event-tower play, which also changes the slot
    /// layout in SlideInItems.
    /// </summary>
    private int m_ListItemMax = 4;

    /// <summary>
    /// Index of the next unshown entry in m_ListItemDataList; when it equals the count, the page on
    /// screen is the last.
    /// </summary>
    private int m_CurrentListItemIndex = 0;
    /// <summary>
    /// Extra upward shift applied to the whole page so a five-item page fits on screen.
    /// </summary>
    private float m_ListItemYTopOffset = 0.0f;

    private List<UI_ResultRewardListItem> m_RewardListItemList = new List<UI_ResultRewardListItem>();

    private List<ListItemData> m_ListItemDataList = new List<ListItemData>();

    /// <summary>
    /// Receives isRetry, isRematch and the total number of reward entries; Close clears it before
    /// invoking so it runs at most once.
    /// </summary>
    private Action<bool, bool, int> m_CloseHandle = null;
    private Action m_CompleteHandle = null;
    private QuestCompleteModel.ResultReward m_RewardsData = null;

    public void Open(
        QuestCompleteModel.ResultReward rewards,
        Action onOpenStart,
        Action onOpenComplete,
        Action<bool, bool, int> onClose)
    {
        gameObject.SetActive(true);

		// Infinite and event-tower modes show five rows per page, starting 200 units higher than
		// the default four-row layout.
		if( Singleton<InGameManager>.IsValid() ) {
			if( Singleton<InGameManager>.I.IsInfinite || Singleton<InGameManager>.I.IsEventTower ) {
				// 一度にでる数 5つ
				m_ListItemMax = 5;
				m_ListItemYTopOffset = 200.0f;
			}
		}
		

        
        StartCoroutine(IE_OpenImpl(rewards, onOpenStart, onOpenComplete, onClose));
    }

    /// <summary>
    /// Sub-mission rewards give one entry each, except building rewards, which go through the
    /// ornament path so their master data is loaded first.
    /// </summary>
    IEnumerator addListItemData(QuestCompleteModel.SubMissionReward.ClearIds.Info rewardInfo, string message)
    {
        if (rewardInfo.RewardType == QuestCompleteModel.RewardTypeIndex.Building)
        {
            yield return StartCoroutine(addOrnamentListItemData(rewardInfo.rewardId, message));
            yield break;
        }

        ListItemData data = new ListItemData();
        data.iconInfo = UI_PresentIcon.ToIconInfo(rewardInfo);
        data.message = message;
        m_ListItemDataList.Add(data);
    }

    /// <summary>
    /// Adds one entry per reward object, in this fixed order: cards, weapons, items, accessories,
    /// advanced job items, fragments, ornaments, then currencies, then tickets. Three cards and 500
    /// gold, for example, give four entries.
    /// </summary>
    IEnumerator addListItemData(QuestCompleteModel.RewardInfo rewardInfo, string message)
    {
        foreach (CardModel.Param getCard in rewardInfo.getCards)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.ToIconInfo(getCard);
            data.message = message;
            m_ListItemDataList.Add(data);
        }

        foreach (WeaponModel.Param getWeapon in rewardInfo.getWeapons)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.ToIconInfo(getWeapon);
            data.message = message;
            m_ListItemDataList.Add(data);
        }

        foreach (ItemModel.Param getItem in rewardInfo.getItems)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.ToIconInfo(getItem);
            data.message = message;
            m_ListItemDataList.Add(data);
        }

        foreach (AccessoryModel.Param getAccessory in rewardInfo.getAccessories)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.ToIconInfoByNameId(getAccessory);
            data.message = message;
            m_ListItemDataList.Add(data);
        }

        foreach (AdvancedJobItemModel.Item getAdvItem in rewardInfo.getAdvancedJobItems)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.ToIconInfo(getAdvItem);
            data.message = message;
            m_ListItemDataList.Add(data);
        }

        foreach (var getFragment in rewardInfo.getFragments)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.ToIconInfo(getFragment);
            data.message = message;
            m_ListItemDataList.Add(data);
        }

        // Each ornament is awaited in turn, so entries keep reward order even though master
        // loading is asynchronous.
        foreach (BuildingModel.Param getOrnament in rewardInfo.getOrnaments)
        {
            yield return StartCoroutine(addOrnamentListItemData(getOrnament.bId, message));
        }

        // Currencies add one entry each when positive; the amount itself does not go into the icon
        // info here.
        if (rewardInfo.getMoney > 0)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.CreateGoldIconInfo();
            data.message = message;
            m_ListItemDataList.Add(data);
        }

        if (rewardInfo.getAether > 0)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.CreateAetherIconInfo();
            data.message = message;
            m_ListItemDataList.Add(data);
        }

        if (rewardInfo.getSoul > 0)
        {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.CreateAetherIconInfo();
            data.message = message;
            m_ListItemDataList.Add(data);
        }

        if (rewardInfo.getCrystal > 0) {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.CreateCrystalIconInfo();
            data.message = message;
            m_ListItemDataList.Add(data);
        }

        // Each ticket gets its own entry. The ticket's own message is preferred, with "<BR>"
        // turned into a line break and ticket.name filling {0}. Otherwise the common vote-ticket
        // message is used.
        foreach ( var ticket in rewardInfo.getTicket) {
            ListItemData data = new ListItemData();
            data.iconInfo = UI_PresentIcon.CreateTicketIconInfo();
            if ( string.IsNullOrEmpty(ticket.message) == false) {
                data.message = String.Format( ticket.message.Replace("<BR>",Environment.NewLine), ticket.name);
            }
            else {
                data.message = String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REWARD_VOTE_TICKET), ticket.name);
            }
            data.ticketImg = ticket.img;
            m_ListItemDataList.Add(data);
        }
    }

    /// <summary>
    /// Waits for the building master to load before reading it, because the indexer below expects
    /// the entry for bId to exist. The icon uses the level-1 record's first model id.
    /// </summary>
    IEnumerator addOrnamentListItemData(int bId, string message)
    {
        yield return StartCoroutine(TownManager.LoadBuildingMaster(bId, this));

        var buildingMaster = Singleton<GlobalDataManager>.I.buildingMaster[bId];
        var buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);

        UI_PresentIcon.IconInfo iconInfo = UI_PresentIcon.CreateBuildingIconInfo();
        iconInfo.idString = buildingInfo.GetModelId(0);

        ListItemData data = new ListItemData();
        data.iconInfo = iconInfo;
        data.message = message;
        m_ListItemDataList.Add(data);
    }

    /// <summary>
    /// Builds the next page, starting the old rows sliding out while the new ones are created off
    /// screen at x = 860. With 6 entries and a page size of 4, the first call shows entries 0–3 and
    /// the second shows 4–5 with isLast true.
    /// </summary>
    IEnumerator OpenAnimation()
    {
        int count = 0;
        List<UI_ResultRewardListItem> oldItemList = m_RewardListItemList;

        m_RewardListItemList = new List<UI_ResultRewardListItem>();
        while (m_CurrentListItemIndex < m_ListItemDataList.Count && count < m_ListItemMax)
        {
            ListItemData listItemData = m_ListItemDataList[m_CurrentListItemIndex];

            GameObject itemObject = Instantiate(Resources.Load("UI/Prefabs/UI_ResultRewardListItem")) as GameObject;
            itemObject.transform.parent = transform;
            itemObject.transform.localPosition = Vector3.right * 860;
            itemObject.transform.localScale = Vector3.one;

            UI_ResultRewardListItem item = itemObject.GetComponent<UI_ResultRewardListItem>();
            item.SetItem(listItemData);
            m_RewardListItemList.Add(item);

            ++m_CurrentListItemIndex;
            ++count;
        }

        // Not awaited, so the old rows animate alone for 0.5 s before the new rows start; the
        // first page waits 0 s.
        StartCoroutine(SlideOutItems(oldItemList, false));
        yield return new WaitForSeconds(oldItemList.Count > 0 ? 0.5f : 0);
        // The button pop-in animation only runs for the first page, when there were no old rows.
        yield return StartCoroutine(SlideInItems(m_RewardListItemList, oldItemList.Count == 0, m_CurrentListItemIndex == m_ListItemDataList.Count));
    }

    /// <summary>
    /// Keeps the OK button disabled while rows move, so a press cannot start an overlapping page.
    /// </summary>
    IEnumerator SlideInItems(List<UI_ResultRewardListItem> items,bool buttonAnim, bool isLast)
    {
        m_ButtonOK.collider.enabled = false;
        m_ButtonOK.isEnabled = false;

        Vector3 itemDrawOffset = Vector3.up * 190;
        // Rows are centred around y = 0, 190 units apart. With 4 rows they sit at y = 285, 95, −95
        // and −285; with 5 rows and the 200 offset they run from 580 down to −180.
        Vector3 firstItemPosition = itemDrawOffset * (m_ListItemMax - 1) * 0.5f;
        firstItemPosition.y += m_ListItemYTopOffset;

        float moveTime = 0.25f;
        float delayTime = 0.125f;
        int i = 0;

        int count = 0;
        foreach (UI_ResultRewardListItem item in items)
        {
            // MoveFrom places each row at its slot, then animates it in from 860 to the right,
            // staggered 0.125 s per row.
            item.transform.localPosition = firstItemPosition - itemDrawOffset * i;
            Vector3 pos = item.transform.localPosition + Vector3.right * 860;
            iTween.MoveFrom(item.gameObject, iTween.Hash("position", pos, "time", moveTime, "delay", delayTime * i, "islocal", true, "easetype", iTween.EaseType.easeInBack,
                "oncomplete", new Action(()=>
                {
                    // Each finished tween decrements the counter; the loop below waits until every
                    // row has arrived.
                    --count;
                })));
            ++i;
            ++count;
        }

        // The OK button is hidden on the last page, since there is no further page for it to open.
        m_ButtonOK.gameObject.SetActive(!isLast);
        if ( buttonAnim ) {
            m_ButtonObject.SetActive(true);
            // Places the button 150 units below the lowest row of this page and scales it up after
            // the last row's delay.
            m_ButtonObject.transform.localPosition = firstItemPosition - itemDrawOffset * (i-1) - Vector3.up * 150f;
            iTween.ScaleFrom(m_ButtonObject.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "delay", delayTime * i, "islocal", true, "easetype", iTween.EaseType.easeInSine));
        }
        while (count > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        m_ButtonOK.collider.enabled = true;
        m_ButtonOK.isEnabled = true;

        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);

        // Only after the final page: show the advanced-job-item result when reward data is
        // present, then signal completion.
        if ( isLast == true ) {
            if( m_RewardsData != null ){
                yield return StartCoroutine( UI_Result._ResultAdvancedJobItem( m_RewardsData ) );
            }
            Util.SafeInvoke(m_CompleteHandle);
        }
    }

    /// <summary>
    /// Moves each row 860 units left from where it is, staggered like SlideInItems; with
    /// buttonAnim, it also shrinks the button to zero.
    /// </summary>
    IEnumerator SlideOutItems(List<UI_ResultRewardListItem> items, bool buttonAnim)
    {
        int i = 0;
        int count = 0;

        float moveTime = 0.25f;
        float delayTime = 0.125f;

        foreach (UI_ResultRewardListItem item in items)
        {
            Vector3 pos = item.transform.localPosition + Vector3.left * 860;
            iTween.MoveTo(item.gameObject, iTween.Hash("position", pos, "time", moveTime, "delay", delayTime * i, "islocal", true, "easetype", iTween.EaseType.easeInBack, "oncomplete",
                new Action( () =>
                {
                    --count;
                })));
            ++i;
            ++count;
        }

        if ( buttonAnim ) {
            m_ButtonObject.SetActive(true);
            iTween.ScaleTo(m_ButtonObject.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.25f, "delay", delayTime * i, "islocal", true, "easetype", iTween.EaseType.easeInSine));
        }

        while (count > 0)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Starts the slide-out without waiting for it, then empties the list so later paging starts
    /// fresh. The close callback runs at once, while rows are still moving.
    /// </summary>
    public void Close(bool isRetry, bool isRematch = false)
    {
        m_ButtonOK.collider.enabled = false;
        m_ButtonOK.isEnabled = false;

        StartCoroutine(SlideOutItems(m_RewardListItemList, true));

        m_RewardListItemList = new List<UI_ResultRewardListItem>();
       
        if (m_CloseHandle != null)
        {
            Action<bool, bool, int> action = m_CloseHandle;
            m_CloseHandle = null;
            int rewardCount = m_ListItemDataList.Count;
            action(isRetry, isRematch, rewardCount);
        }
    }

    public void OnButton(GameObject buttonObj)
    {
        switch (buttonObj.name)
        {
            // Shows the next page while entries remain; once all have been shown, pressing OK
            // closes the dialog without retry.
            case "Button OK":
                if (m_CurrentListItemIndex < m_ListItemDataList.Count)
                {
                    StartCoroutine(OpenAnimation());
                }
                else
                {
                    Close(false);
                }
                break;
            default:
                break;
        }
    }
}
