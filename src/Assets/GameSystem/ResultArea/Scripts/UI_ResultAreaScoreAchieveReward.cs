/*
 * Shows the rewards for an area score achievement as rows that slide in, then waits for an OK
 * press before sliding them out and closing. Open stores the rewards and the close callback and
 * starts IE_OpenImpl. That coroutine builds m_ListItemDataList from each reward category, turns it
 * into row objects in itemList, and closes at once when there are none. The last row's slide-in
 * reveals and enables the OK button. OnClickOK slides the rows out, and the last row's slide-out
 * calls Close, which hides the object and fires the callback once. ResetDelegateFunc tears all of
 * this down early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_ResultAreaScoreAchieveReward : MonoBehaviour
{
	public	UISprite	bg;
	public	UISprite	okButton;

	public	GameObject							m_ObjMenu;
	public	UIPanel								m_PanelMenuList;
	public	BoxCollider							m_BoxColliderMenu;
	/// <summary>
	/// Vertical spacing between rows, in the list panel's local units.
	/// </summary>
	private float menu_offset_y = 175f;
	/// <summary>
	/// Reward entries in display order, rebuilt on every Open.
	/// </summary>
	private List<UI_ResultRewardDialog.ListItemData>	m_ListItemDataList = new List<UI_ResultRewardDialog.ListItemData>();

	/// <summary>
	/// Close invokes this at most once per Open and then clears it.
	/// </summary>
	private System.Action					onCloseComplete;

	/// <summary>
	/// Row objects created by GenerateMenuItem, in the same order as m_ListItemDataList.
	/// </summary>
	private List<GameObject>			itemList = new List<GameObject>();

	public List<GameObject> ItemList
	{
		get
		{
			return itemList;
		}
	}

	private QuestCompleteModel.RewardInfo resultRewards = null;

	/// <summary>
	/// Activates the object first so that StartCoroutine can run on it. Both lists are cleared so
	/// GenerateMenuItem counts rows from zero.
	/// </summary>
	public void Open(QuestCompleteModel.RewardInfo in_rewards, System.Action onComplete)
	{
		gameObject.SetActive(true);
		
		onCloseComplete = onComplete;
		resultRewards = in_rewards;
		
		m_ListItemDataList.Clear();
		itemList.Clear();
		
		StartCoroutine(IE_OpenImpl());
	}
	
	private IEnumerator IE_OpenImpl()
	{
		// Keeps OK hidden and unclickable until m_OnCompleteResultRewardEntry scales it in after
		// the last row arrives.
		okButton.GetComponent<UIButtonMessage>().enabled = false;
		okButton.collider.enabled = false;
		okButton.transform.localScale = Vector3.zero;
		
		yield return StartCoroutine(addListItemData(resultRewards, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_SCORE_ACHIEVE_REWARD)));
		GenerateMenuItem();
		Util.SetLayerInChildren(transform, "SystemGUI");
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
		// With no rewards no row tween runs, so OK would never appear; closing here still fires
		// the callback.
		if(itemList.Count <= 0)
		{
			Close();
		}
	}
	
	/// <summary>
	/// Adds one entry per card, weapon, accessory, job item, item, fragment, stamp, emblem and
	/// ornament, in that category order. It then adds a single entry each for money, aether, soul
	/// and crystal when the amount is positive, whatever its size, and one entry per ticket
	/// element. Every entry carries the same message. Only ornaments make the coroutine wait,
	/// because their building master must load first.
	/// </summary>
	private IEnumerator addListItemData(QuestCompleteModel.RewardInfo rewardInfo, string message)
	{
		foreach (CardModel.Param getCard in rewardInfo.getCards)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.ToIconInfo(getCard);
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		foreach (WeaponModel.Param getWeapon in rewardInfo.getWeapons)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.ToIconInfo(getWeapon);
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		foreach (AccessoryModel.Param getAccessory in rewardInfo.getAccessories)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.ToIconInfoByNameId(getAccessory);
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		foreach (AdvancedJobItemModel.Item getAdvJobItem in rewardInfo.getAdvancedJobItems)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.ToIconInfo(getAdvJobItem);
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		foreach (ItemModel.Param getItem in rewardInfo.getItems)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.ToIconInfo(getItem);
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		foreach (ExBoardModel.Param getFragment in rewardInfo.getFragments)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.ToIconInfoByModelId(getFragment);
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		foreach (StampModel.StampReceiveParam getStamp in rewardInfo.getStamps)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.ToIconInfo(getStamp);
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		foreach (EmblemModel.Info getEmblem in rewardInfo.getEmblems)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.ToIconInfo(getEmblem);
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		foreach (BuildingModel.Param getOrnament in rewardInfo.getOrnaments)
		{
			yield return StartCoroutine(addOrnamentListItemData(getOrnament.bId, message));
		}
		
		if (rewardInfo.getMoney > 0)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.CreateGoldIconInfo();
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		if (rewardInfo.getAether > 0)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.CreateAetherIconInfo();
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		if (rewardInfo.getSoul > 0)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.CreateAetherIconInfo();
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		if (rewardInfo.getCrystal > 0)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.CreateCrystalIconInfo();
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		for (int i = 0; i < rewardInfo.getTicket.Count; ++i)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.iconInfo = UI_PresentIcon.CreateTicketIconInfo();
			data.message = message;
			m_ListItemDataList.Add(data);
		}
		
		yield break;
	}
	
	private IEnumerator addOrnamentListItemData(int bId, string message)
	{
		yield return StartCoroutine(TownManager.LoadBuildingMaster(bId, this));
		
		// Reads the master entry that was just loaded; the icon uses the model id of its level 1
		// entry.
		BuildingModel.Param buildingMaster = Singleton<GlobalDataManager>.I.buildingMaster[bId];
		BuildingModel.BuildingInfo buildingInfo = buildingMaster.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);
		
		UI_PresentIcon.IconInfo iconInfo = UI_PresentIcon.CreateBuildingIconInfo();
		iconInfo.idString = buildingInfo.GetModelId(0);
		
		UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
		data.iconInfo = iconInfo;
		data.message = message;
		m_ListItemDataList.Add(data);
	}
	
	// メニュー内視覚項目生成
	void GenerateMenuItem()
	{
		// Row i lands at y = 175·i − 450, starting 800 units to the right and sliding in over 0.5
		// s. Row 0 lands at −450 and row 2 at −100, so the rows stack upward.
		for(int i = 0; i < m_ListItemDataList.Count; i++)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultAreaScoreAchieveRewardListItem")) as GameObject;
			obj.transform.parent = m_PanelMenuList.transform;
			UI_ResultAreaScoreAchieveRewardListItem item = obj.GetComponent<UI_ResultAreaScoreAchieveRewardListItem>();
			item.transform.localScale = Vector3.one;
			Vector3 targetPos = Vector3.up * menu_offset_y * (float)itemList.Count + Vector3.up * -450f;
			item.transform.localPosition = targetPos + Vector3.right * 800;
			
			// itemList.Count equals i here because Open cleared itemList; only the final row's
			// tween reports completion, to m_OnCompleteResultRewardEntry.
			if(itemList.Count == m_ListItemDataList.Count - 1)
			{
				iTween.MoveTo(item.gameObject, iTween.Hash("position", targetPos, "islocal", true, "time", 0.5f, "oncomplete", "m_OnCompleteResultRewardEntry", "oncompletetarget", gameObject));
			}
			else
			{
				iTween.MoveTo(item.gameObject, iTween.Hash("position", targetPos, "islocal", true, "time", 0.5f));
			}
			item.SetItem(m_ListItemDataList[i]);
			Util.SetLayerInChildren(obj.transform, "SystemGUI");
			itemList.Add(obj);
		}
	}
	
	/// <summary>
	/// Called by name from the last row's tween. It scales OK in over 0.25 s and only then
	/// re-enables its message and collider, forcing the scale to exactly one.
	/// </summary>
	void m_OnCompleteResultRewardEntry()
	{
		iTween.ScaleTo(okButton.gameObject, iTween.Hash(
			"scale"    , Vector3.one,
			"time"     , 0.25f,
			"oncomplete"  , (System.Action)(() => {
			okButton.transform.localScale = Vector3.one;
			
			okButton.GetComponent<UIButtonMessage>().enabled = true;
			okButton.collider.enabled = true;
			okButton.GetComponent<UIButton>().UpdateColor(true, true);
		})
			));
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	private void OnCompleteTalkReadResultRemove()
	{
		Close();
	}
	
	/// <summary>
	/// activeInHierarchy is false whenever a parent is inactive, even if this object itself is
	/// active.
	/// </summary>
	public bool IsOpen()
	{
		return gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Hides the panel without destroying the rows; with isCallCompleteEvent false the callback is
	/// kept for a later Close.
	/// </summary>
	public void Close(bool isCallCompleteEvent = true)
	{
		this.gameObject.SetActive(false);
		
		if (isCallCompleteEvent && null != onCloseComplete)
		{
			onCloseComplete();
			onCloseComplete = null;
		}
		resultRewards = null;
	}
	
	/// <summary>
	/// Drops the callback so a later Close fires nothing, and stops and destroys every row. It then
	/// halts the OK tween and, through the argument-less iTween.Stop, every iTween tween in the
	/// scene.
	/// </summary>
	public void ResetDelegateFunc()
	{
		onCloseComplete = null;
		foreach(GameObject obj in itemList)
		{
			iTween.Stop(obj);
			Destroy(obj);
		}
		
		itemList.Clear();
		iTween.Stop(okButton.gameObject);
		iTween.Stop();
		
		if(Singleton<UIManager>.IsValid() && Singleton<UIManager>.I != null)
		{
			Singleton<UIManager>.I.CommonUI.downloadingInfoStopFlagSetTrue();
		}
	}
	
	/// <summary>
	/// Disables OK first so a second press cannot start another slide-out. Each row moves 800 units
	/// left from where it is now, and only the last row's completion calls Close through
	/// OnCompleteTalkReadResultRemove.
	/// </summary>
	private void OnClickOK(GameObject obj)
	{
		okButton.GetComponent<UIButtonMessage>().enabled = false;
		okButton.collider.enabled = false;
		
		int i = 0;
		foreach(GameObject target in itemList)
		{
			var targetPos = target.gameObject.transform.localPosition;
			++i;
			if(i == itemList.Count)
			{
				iTween.MoveTo(target, iTween.Hash("position", targetPos - Vector3.right * 800, "islocal", true, "time", 0.5f, "oncomplete", "OnCompleteTalkReadResultRemove", "oncompletetarget", gameObject));
			}
			else
			{
				iTween.MoveTo(target, iTween.Hash("position", targetPos - Vector3.right * 800, "islocal", true, "time", 0.5f));
			}
		}
		
		iTween.ScaleTo(okButton.gameObject, iTween.Hash("scale", Vector3.zero, "time", 0.5f
			));
	}
	
	/// <summary>
	/// Negative depths are ignored, and the call is skipped when there is no background.
	/// </summary>
	public void SetBGColliderDepth(int d)
	{
		if(bg != null && d > -1)
		{
			bg.depth = d;
		}
	}
	
	/// <summary>
	/// バックグラウンドの描画設定を切り替える
	/// </summary>
	/// <param name="enable">On/Off</param>
	public void SetEnableBG(bool enable)
	{
		if(bg != null)
		{
			bg.enabled = enable;
		}
	}
}
