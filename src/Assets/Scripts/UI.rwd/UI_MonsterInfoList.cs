/*
 * Builds and switches between two tabs of a quest info window: a scrolling list of monster cards
 * and a grid of reward icons. Open stores the quest and the close callback, then shows the
 * requested tab, and the tab buttons reach the same builders through OnButton. Each tab is built
 * once, guarded by m_IsCreateMonster and m_IsCreateReward, and later visits only toggle
 * visibility. Monster cards are UI_MonsterInfoListItem instances stacked top to bottom. Reward
 * icons load asynchronously through ResourceManager with this component as owner and are released
 * in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Message;
using UnityEngine;

public class UI_MonsterInfoList : MonoBehaviour
{
	public enum PageType
	{
		Monster,
		Reward
	}

	[SerializeField]
	private UIButton m_BtnMonsterTab;

	[SerializeField]
	private UIButton m_BtnRewardTab;

	[SerializeField]
	private UIButton m_BtnChange;

	[SerializeField]
	private UIPanel m_PanelParent;

	[SerializeField]
	private GameObject m_PanelRewardParent;

	[SerializeField]
	private UIPanel m_PanelReward;

	[SerializeField]
	private UILabel m_LabelNotInfo;

	[SerializeField]
	private UILabel m_LabelMonsterInfo;

	[SerializeField]
	private GameObject m_PlaceSpriteText;

	[SerializeField]
	private UIGridCustom m_RewardListRoot;

	[SerializeField]
	private GameObject m_LabelRewardInfoNoItem;

	private Action m_onClose;

	/// <summary>
	/// Cards created by CreateMonsterList, in quest order; DestroyMonsterList destroys and clears
	/// them.
	/// </summary>
	private List<UI_MonsterInfoListItem> m_monsterItems = new List<UI_MonsterInfoListItem>();

	/// <summary>
	/// Distinct keys from SetBlockData, rebuilt on each Open for monsters whose model cannot be
	/// created.
	/// </summary>
	private List<int> m_blockDataList = new List<int>();

	private QuestModel.Param m_questInfo;

	/// <summary>
	/// Set after the first monster build; later calls skip rebuilding, so the cards keep the quest
	/// from that first build.
	/// </summary>
	private bool m_IsCreateMonster;

	private bool m_IsCreateReward;

	/// <summary>
	/// Weak weapon values gathered from every card during the single monster build; the element
	/// list below is filled the same way.
	/// </summary>
	private List<int> m_weakWeaponTypeList = new List<int>();

	private List<int> m_weakElementTypeList = new List<int>();

	private Action m_OnDetailOpen;

	private Action m_OnDetailClose;

	public void AddListener(Action onDetailOpen, Action onDetailClose)
	{
		m_OnDetailOpen = onDetailOpen;
		m_OnDetailClose = onDetailClose;
	}

	private void Destroy()
	{
		DestroyMonsterList();
	}

	private void DestroyMonsterList()
	{
		for (int i = 0; i < m_monsterItems.Count; i++)
		{
			UI_MonsterInfoListItem item = m_monsterItems[i];
			// Unity's overloaded null test also skips items whose GameObject is already destroyed.
			if (item != null)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
		m_monsterItems.Clear();
	}

	public void Open(Action onClose, PageType pageType = PageType.Monster)
	{
		Open(Singleton<GlobalDataManager>.I.m_CurrentQuest, onClose, pageType);
	}

	public void Open(QuestModel.Param questData, Action onClose, PageType pageType = PageType.Monster)
	{
		m_onClose = onClose;
		m_questInfo = questData;
		// A null quest closes at once through onClose and leaves the UI untouched.
		if (m_questInfo == null)
		{
			if (m_onClose != null)
			{
				m_onClose();
			}
			return;
		}
		// Cleared first so reopening keeps no keys from an earlier quest; monsters with a
		// creatable model get cards instead of keys.
		m_blockDataList.Clear();
		List<QuestModel.Param.MonsterInfo> monsterData = m_questInfo.monsterData;
		for (int i = 0; i < monsterData.Count; i++)
		{
			QuestModel.Param.MonsterInfo monsterInfo = monsterData[i];
			if (monsterInfo != null && !Monster.IsCreateModel(monsterInfo.id))
			{
				SetBlockData(monsterInfo.id);
			}
		}
		if (pageType == PageType.Monster)
		{
			CreateMonsterList();
		}
		else
		{
			CreateRewardList();
		}
	}

	private void CreateMonsterList()
	{
		SetMonsterInfoUIEnable(enable: true);
		SetRewardInfoUIEnable(enable: false);
		if (m_IsCreateMonster)
		{
			// Already built: the marker follows the first card's current view, and the empty label
			// shows only when no card exists.
			m_PlaceSpriteText.gameObject.SetActive(m_monsterItems.Count() > 0 && m_monsterItems[0].IsIconView());
			m_LabelNotInfo.gameObject.SetActive(m_monsterItems.Count() <= 0);
			m_LabelNotInfo.text = Singleton<MessageManager>.I.GetMessage(Common_msg.MONSTER_INFO_NOT_MONSTER);
			return;
		}
		List<QuestModel.Param.MonsterInfo> monsterData = m_questInfo.monsterData;
		// Cards stack downward from y = 120 with an 8-unit gap; e.g. a card 196 high puts the next
		// one at 120 − 204 = −84.
		float posY = 120f;
		for (int i = 0; i < monsterData.Count; i++)
		{
			QuestModel.Param.MonsterInfo data = monsterData[i];
			// Skips null entries, monsters without a creatable model and ids that already have a
			// card, so a repeated monster shows once.
			if (data == null || !Monster.IsCreateModel(data.id))
			{
				continue;
			}
			if (m_monsterItems.Count > 0)
			{
				int index = m_monsterItems.FindIndex((UI_MonsterInfoListItem o) => o.MonsterId == data.id);
				if (index != -1)
				{
					continue;
				}
			}
			GameObject itemObject = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_MonsterInfoListItem")) as GameObject;
			itemObject.transform.parent = m_PanelParent.cachedTransform;
			itemObject.transform.localScale = Vector3.one;
			itemObject.transform.localPosition = new Vector3(-2f, posY, 0f);
			UI_MonsterInfoListItem item = itemObject.GetComponent<UI_MonsterInfoListItem>();
			item.gameObject.SetActive(value: true);
			item.Setup(data);
			Util.SetLayerInChildren(item.transform, "SystemGUI");
			m_monsterItems.Add(item);
			posY -= item.GetWindowSize() + 8f;
			m_weakWeaponTypeList.AddRange(item.GetWeakWeapon());
			m_weakElementTypeList.AddRange(item.GetWeakElement());
		}
		m_LabelNotInfo.gameObject.SetActive(m_monsterItems.Count() <= 0);
		m_LabelNotInfo.text = Singleton<MessageManager>.I.GetMessage(Common_msg.MONSTER_INFO_NOT_MONSTER);
		m_IsCreateMonster = true;
	}

	private void CreateRewardList()
	{
		SetMonsterInfoUIEnable(enable: false);
		SetRewardInfoUIEnable(enable: true);
		// The flag is set before the async load finishes, so later visits never request the icons
		// again; with no rewards the flag stays unset and the empty label is re-shown on each
		// visit.
		if (m_IsCreateReward)
		{
			return;
		}
		if (!m_questInfo.HasRewardList)
		{
			m_LabelRewardInfoNoItem.SetActive(value: true);
			return;
		}
		m_LabelRewardInfoNoItem.SetActive(value: false);
		int itemCount = m_questInfo.rewardList.Count;
		// paths[j] lines up with rewardList[j], so the callback can look up each loaded texture by
		// its path.
		List<string> paths = new List<string>(itemCount);
		for (int i = 0; i < itemCount; i++)
		{
			paths.Add(m_questInfo.rewardList[i].GetImagePath());
		}
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, delegate(AssetsModel asset)
		{
			// The component may be destroyed before loading ends; the null comparison stops the
			// callback in that case.
			if (!(this == null))
			{
				for (int j = 0; j < itemCount; j++)
				{
					Texture2D icon = asset.results[paths[j]].asset as Texture2D;
					UI_RewardItemQuestInfo rewardItem = UI_RewardItemQuestInfo.Create(m_RewardListRoot.transform);
					rewardItem.SetItem(m_questInfo.rewardList[j], icon);
				}
				m_RewardListRoot.Reposition();
			}
		}, true, false, true);
		m_IsCreateReward = true;
	}

	private void SetMonsterInfoUIEnable(bool enable)
	{
		m_PanelParent.gameObject.SetActive(enable);
		// The tab button for the page being shown is disabled; hiding a page re-enables its
		// button.
		m_BtnMonsterTab.isEnabled = !enable;
		m_BtnChange.gameObject.SetActive(enable);
		m_LabelMonsterInfo.gameObject.SetActive(enable);
		m_PlaceSpriteText.gameObject.SetActive(enable);
		if (enable)
		{
			// The scroll position is reset to Vector3.zero each time the tab is shown.
			Util.ClearPanelScroll(m_PanelParent, Vector3.zero);
		}
	}

	private void SetRewardInfoUIEnable(bool enable)
	{
		m_PanelRewardParent.gameObject.SetActive(enable);
		m_BtnRewardTab.isEnabled = !enable;
		if (enable)
		{
			Util.ClearPanelScroll(m_PanelReward, Vector3.zero);
		}
	}

	private void OnButton(GameObject buttonObj)
	{
		// Dispatches on the clicked object's name; any other name is ignored.
		switch (buttonObj.name)
		{
		case "Button Monster":
			CreateMonsterList();
			break;
		case "Button Reward":
			CreateRewardList();
			break;
		case "Button Close":
			if (m_onClose != null)
			{
				m_onClose();
			}
			break;
		case "Button Change":
			ChangeMonsterInfo();
			break;
		}
	}

	private void SetBlockData(int id)
	{
		// Packs digits of the id into one key: e.g. id 23456789 gives size 2 and sub id 2345678 %
		// 100 = 78, so the key is 2078.
		Monster.SizeType sizeType = (Monster.SizeType)(id / 10000000);
		int subId = (id / 10) % 100;
		int blockKey = (int)sizeType * 1000 + subId;
		if (!m_blockDataList.Contains(blockKey))
		{
			m_blockDataList.Add(blockKey);
		}
	}

	private void ChangeMonsterInfo()
	{
		// The marker ends up matching the first card's new view; if that card is null or there are
		// no cards, the marker is hidden.
		bool enable = false;
		for (int i = 0; i < m_monsterItems.Count(); i++)
		{
			UI_MonsterInfoListItem item = m_monsterItems[i];
			if (!(item == null))
			{
				item.ChangeView();
				if (i == 0)
				{
					enable = item.IsIconView();
				}
			}
		}
		m_PlaceSpriteText.gameObject.SetActive(enable);
	}

	private void OnDestroy()
	{
		// Releases loads requested with this component as owner, but only while the manager
		// singleton is still valid.
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
}
