/*
 * Builds the portal's cooperative mission list: one banner per normal mission and one per event
 * mission, stacked vertically, each tagged with a status that sums up its quests. Open creates the
 * banners, and Close or OnDestroy destroys them. Portal must be set before Open, because the
 * layout and the statuses both read Portal.CoopQuest. Tapping a banner stores the chosen location
 * in GlobalDataManager, animates the visible banners forward, then hands the mission to Portal.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_PortalMissionListMenu : MonoBehaviour
{
	/// <summary>
	/// オーナー
	/// </summary>
	public GameObject Owner { get; set; }

	/// <summary>
	/// ポータルコントローラー
	/// </summary>
	public UI_Portal_Old Portal { get; set; }


	// SerializeField
	//---------------------------------------------------------------------------------------

	/// <summary>
	/// マルチリスト無し
	/// </summary>
	[SerializeField]
	GameObject				m_CoopDisable;

	[SerializeField]
	UILabel m_dummyLabel;


	//! @name Variable.
	//---------------------------------------------------------------------------------------
	List<GameObject> itemList = new List<GameObject>();

	/// <summary>
	/// ListItem取得（タブ作成用）
	/// </summary>
	public List<GameObject> ItemList { get { return itemList; } }


	// @name Script event.
	//---------------------------------------------------------------------------------------

	/// <summary>
	/// Open
	/// </summary>
	public void Open()
	{
		CreateListItem();
	}

	/// <summary>
	/// Close
	/// </summary>
	public void Close()
	{
		DestroyListItem();
	}

	// @name Called when unity event.
	//---------------------------------------------------------------------------------------

	/// <summary>
	/// This function is called when the MonoBehaviour will be destroyed.
	/// </summary>
	void OnDestroy()
	{
		Close();
	}

	//! @name CreateListItem
	//---------------------------------------------------------------------------------------
	/// <summary>
	/// リストアイテムの作成
	/// </summary>
	void CreateListItem()
	{
		//マルチプレイのリストが無い場合uiを表示
		bool ret = Portal.CoopQuest.coopLists.Count + Portal.CoopQuest.coopEventLists.Count > 0;
		// The no-list notice shows only when both the normal and the event lists are empty.
		m_CoopDisable.SetActive(! ret);
		

		// Normal missions come first, then event missions, and this order is the top-to-bottom
		// order on screen.
		foreach(CoopQuestModel.Mission model in Portal.CoopQuest.coopLists) {
			GameObject go = GenerateMissionBanner(model);
			itemList.Add(go);
		}

		foreach(CoopQuestModel.EventMission model in Portal.CoopQuest.coopEventLists) {
			GameObject go = GenerateMissionEventBanner(model);
			itemList.Add(go);
		}

		int option = itemList.Count > 5 ? 180 : 180;

		float offset;
		// offset is the y of the first row, with rows 180 apart. Two or fewer rows start at -180.
		// Otherwise the top rises 180 per row beyond three, e.g. 4 rows give offset 180 and rows
		// at 180, 0, -180, -360.
		if (itemList.Count <= 2) {
			offset = -180;
		}
		else {
			offset = (itemList.Count-3) * option;
		}

		// The first row is capped at 300, or at 345 when publishListOpen is false, e.g. 6 rows
		// compute 540 and are clamped to 300.
		float limit = 300;
		//戻るボタンがある
		if(Portal.CoopQuest.publishListOpen == false){
			limit = 345;
		}

		if (offset >= limit) {
			offset = limit;
		}

		for (int i = 0; i < itemList.Count; ++i) {
			itemList[i].transform.localPosition = Vector3.up * (offset - (option * i));
		}
	}

	/// <summary>
	/// ミッションマルチバナー生成
	/// </summary>
	/// <returns></returns>
	GameObject GenerateMissionBanner(CoopQuestModel.Mission mission)
	{
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Portal/UI_PortalMissionListItem")) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		UI_PortalMissionListItem chapterListItem = obj.GetComponent<UI_PortalMissionListItem>();
		// Passing this menu's GameObject makes it the button message target, so taps arrive at
		// OnClickMissionItem below.
		chapterListItem.Setup(mission, gameObject);
		chapterListItem.SetQuestStatus(GetQuestStatus(mission.locationId));
		chapterListItem.BeginLoadStampPrefab(mission);

		return obj;
	}

	/// <summary>
	/// ミッションマルチバナー生成
	/// </summary>
	/// <returns></returns>
	GameObject GenerateMissionEventBanner(CoopQuestModel.EventMission eventMission)
	{
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Portal/UI_PortalEventLocationListItem")) as GameObject;
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;

		// The event-location banner is reused, so the event mission is copied into the
		// LocationEventModel.Param that banner displays.
		LocationEventModel.Param param = new LocationEventModel.Param 
		{
			locationId = eventMission.locationId,
			name = eventMission.name,
			bannerImg = eventMission.bannerImg,
			limitTimeInfo = eventMission.limitTimeInfo
		};

		UI_PortalEventLocationListItem item = obj.GetComponent<UI_PortalEventLocationListItem>();
		// On tap, FrontalCollider is raised and the location is recorded. After the Event_In
		// transition, FrontalCollider is lowered and the original eventMission is passed to
		// Portal.
		item.Open(param, delegate(LocationEventModel.Param ret) {
	
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

			// カレントロケーション情報出しとく
			Singleton<GlobalDataManager>.I.m_CurrentLocation = ret;

			// 難易度選択へ
			this.MoveToPortalQuestView(UI_PortalCounter.Anim.Event_In,()=> {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				Portal.OnSelectCoopEventMission ( eventMission );

			});
		
		});

		item.SetBoostCampaignIcon( eventMission.gameType );
		item.SetQuestStatus(GetQuestStatus(eventMission.locationId));
		item.BeginLoadStampPrefab( eventMission );
		return obj;
	}

	/// <summary>
	/// ミッション ステータス
	/// </summary>
	/// <param name="locationid">ロケーションID</param>
	QuestModel.Param.Status GetQuestStatus(int locationid){
		// A quest belongs to a banner when its listId equals the banner's locationId. Any new
		// quest gives New, which wins over cleared. Otherwise ClearedComplete needs at least one
		// quest, with every quest cleared completely or halfway. E.g. 3 quests all cleared and
		// none new give ClearedComplete, and no matching quests give Normal.
		var result = QuestModel.Param.Status.Normal;
		var quest = Portal.CoopQuest.coopQuests.FindAll(q => q.listId == locationid);
		var newQuest = quest.FindAll(q => Singleton<GlobalDataManager>.I.m_CommonSaveData.IsCheckCoopQuestNew(q));
		var clearQuest = quest.FindAll(q => q.QuestStatus == QuestModel.Param.Status.ClearedComplete || q.QuestStatus == QuestModel.Param.Status.ClearedHalfway);
		
		if (newQuest.Count > 0) {
			result = QuestModel.Param.Status.New;
		} else if (clearQuest.Count() == quest.Count() && quest.Count() != 0) {
			result = QuestModel.Param.Status.ClearedComplete;
		}
		return result;
	}

	/// <summary>
	/// ListItem破棄
	/// </summary>
	void DestroyListItem()
	{
		// The list is emptied after destroying, so a second call, such as OnDestroy after Close,
		// finds nothing to destroy.
		foreach(GameObject item in itemList) {
			Destroy(item);
		}
		itemList.Clear();
	}

	/// <summary>
	/// ミッションアイテムをタップした時の挙動
	/// </summary>
	void OnClickMissionItem(GameObject obj)
	{
		// obj is the tapped button, and its parent must carry the banner component holding the
		// MissionData set in Setup.
		UI_PortalMissionListItem item = obj.transform.parent.GetComponent<UI_PortalMissionListItem>();

		// クエストデータ取得
		CoopQuestModel.Mission mission = item.MissionData;

		// カレントロケーション情報出しとく
		Singleton<GlobalDataManager>.I.m_CurrentLocation = new LocationModel.Param
		{
			locationId = mission.locationId,
			name = mission.name,
		};


		//-----------------------------------------
		// 画面遷移
		//-----------------------------------------

		// 難易度選択へ
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		// FrontalCollider stays raised until the transition ends and Portal has received the
		// mission.
		this.MoveToPortalQuestView(UI_PortalCounter.Anim.Normal_In,()=> {
			Portal.OnSelectCoopMission(mission);
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

		});


	}

	/// <summary>
	/// Moveshows the portal quest view.
	/// </summary>
	void MoveToPortalQuestView(UI_PortalCounter.Anim animMode, System.Action OnAnimationComplete){

		// Only banners whose world y lies in [-1.03, 0.95) are handed to the top-info animation,
		// which leaves out rows scrolled outside that band.
		List<GameObject> itemsList = new List<GameObject>();
		foreach(GameObject item in itemList) {
			if(-1.03 <= item.transform.position.y){
				if(item.transform.position.y < 0.95){
					itemsList.Add (item);
				}
			}
		}

		Portal.m_TopInfo.m_ListItems = itemsList.ToList ();

		// When the forward animation ends, the handed-over banners are cleared, then the counter
		// animation plays with Portal's fade-in and the caller's completion callback.
		Portal.m_TopInfo.AnimateToForward ( () =>
		{
			Portal.m_TopInfo.m_ListItems.Clear();
			Portal.PortalCount.Play(animMode, Portal.OnFadeInBlackBG, OnAnimationComplete);
		} );
	}
}
