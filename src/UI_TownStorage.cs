/*
 * Shows the town storage dialog. Open picks the current area (0 ground, 1 basement, 3 gallery) and
 * requests that area's storable buildings from the server. It then loads their building master
 * data and filters, sorts and pages them into list items built from a prefab. Items build a
 * selection through SetCheckedUbidList, capped by the server's limit, and Button OK sends that
 * selection in one storage request and redraws from the returned list. Sort order, sort type,
 * filter types and the max-level flags live in global save and config data; the filter panel's
 * close callback writes them back and redraws. Close tells the Open callback whether anything was
 * stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UI_TownStorage : MonoBehaviour
{
	
	//	ダイアログ
	[SerializeField] private GameObject dialogObject;
	[SerializeField] private UIButton m_ButtonPageP;			// 次ページ
	[SerializeField] private UIButton m_ButtonPageM;			// 前ページ
	[SerializeField] private GameObject m_ListRoot;				// リストの親
	[SerializeField] private UIButton m_ButtonFloor;			// 地上ボタン
	[SerializeField] private UIButton m_ButtonBasement;			// 地下ボタン
	[SerializeField] private UIButton m_ButtonGallery;			// ギャラリーボタン
	[SerializeField] private UILabel m_errorLabel;				// エラー表示
	[SerializeField] private UILabel m_LabelFloor;				// ボタン表示：地上
	[SerializeField] private UILabel m_LabelBasement;			// ボタン表示：地下
	[SerializeField] private UILabel m_LabelGallery;			// ボタン表示：ギャラリー
	[SerializeField] private UIGridCustom m_TabGrid;			//	タブのGridカスタム
	[SerializeField] private UI_Pager m_Pager;					//	ページャー

	[SerializeField] private GameObject m_DirectButton;			//	チュートリアルの特大のボタン

	[SerializeField] private Transform m_filterParent;			// フィルターを格納するレイヤー
	private UI_ShopBuildingListFilter m_filterUI;				// フィルターUI

	/// <summary>
	/// Both this and m_multipleKeepLimit are overwritten by each list response, so their initial
	/// values of 10 only hold until the first reply arrives.
	/// </summary>
	private int m_listNumPerPage    = 10;					// 1ページあたりのリストの表示数
	public int	m_multipleKeepLimit	= 10;					// 一度に保管できる数
	/// <summary>
	/// Replaced from each list response; the Basement and Gallery buttons use these to choose
	/// between switching area and showing a not-open dialog.
	/// </summary>
	public bool m_hasBasement		= true;					// 地下があるか 
	public bool m_hasGallery		= false;				// ギャラリーがあるか 
	/// <summary>
	/// Area id sent as basementId: 0 ground, 1 basement, 3 gallery. It drives the list request, the
	/// storage request and which tab is disabled.
	/// </summary>
	int m_currentBasement = 0;

	// アクションとか
	Action<bool> completeCallback;

	// リスト系
	private List<TownStorableListModel.TownStorableInfo>	m_userCityStorableArr	= new List<TownStorableListModel.TownStorableInfo>();	// 横にスクロールするリスト
	private bool				m_isUpdate = false;							// 町の更新が必要かどうか
	private List<TownStorableListModel.TownStorableInfo>	m_viewList				= new List<TownStorableListModel.TownStorableInfo>();	// 実際に表示するリスト
	/// <summary>
	/// Live item instances for the current page; ClearItem destroys and empties them before each
	/// redraw, and resetScrollView animates them in.
	/// </summary>
	private List<UI_TownStorageListItem>					m_TownStorageItems		= new List<UI_TownStorageListItem>();	// プールしているアイテム

	// 上限までの保管するもののList
	public List<TownStorableListModel.TownStorableInfo> m_checkedInfoList = new List<TownStorableListModel.TownStorableInfo>();

	// UIフィルター
	protected System.Action<ConfigModel.Param.SortTypeBuilding, ConfigModel.Param.SortOrder, List<ConfigModel.Param.FilterTypeBuilding>, bool[]> m_OnFilterClose = null;

	//	フィルターの種類
	protected List<ConfigModel.Param.FilterTypeBuilding> FilterTypes {
		// Backed by shared save data, so changes outlive this dialog and are read by
		// FilteringBlock on every redraw.
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.buildingStorageFilterTypes_v2; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.buildingStorageFilterTypes_v2 = value; }
	}

	// 降順昇順
	protected ConfigModel.Param.SortOrder SortOrder {
		get {return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.buildingOrder;}
		set {Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.buildingOrder = value;}
	}

	// ソートの種類
	protected ConfigModel.Param.SortTypeBuilding SortType {
		get {return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.buildingType;}
		set {Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.buildingType = value;}
	}

	// MAXのみ表示
	bool IsShowMaxLevelOnly {
		get { return Singleton<GlobalDataManager>.I.m_Config.isShowMaxLevelOnly; }
		set { Singleton<GlobalDataManager>.I.m_Config.isShowMaxLevelOnly = value; }
	}

	// MAX以外表示
	bool IsShowWithoutMaxLevel {
		get { return Singleton<GlobalDataManager>.I.m_Config.isShowWithoutMaxLevel; }
		set { Singleton<GlobalDataManager>.I.m_Config.isShowWithoutMaxLevel = value; }
	}

	/// <summary>
	/// チュートリアル用.
	/// </summary>
	public void SetupHelpView()
	{
		m_DirectButton.SetActive(false); // buttonを消すボタンは消しておく

		//	全部Layerを変更していく
		SetLayerHelpView(gameObject);
	}
	/// <summary>
	/// The filter panel is created by SetupFilterUI under m_filterParent rather than under this
	/// object, so it needs its own call, and m_filterUI must already exist.
	/// </summary>
	public void SetHelpLayerToFilter()
	{
		SetLayerHelpView(m_filterUI.gameObject);
	}
	private void SetLayerHelpView(GameObject obj)
	{
		// Passing true includes inactive children, so hidden parts such as the error label also
		// switch layer.
		foreach (Transform t in obj.GetComponentsInChildren<Transform>(true)) {
			t.gameObject.layer = LayerMask.NameToLayer("SystemGUI");
		}
	}

	public void Open(Action<bool> onComplete)
	{

		// The area is only taken from the town's current area when the town scene is active;
		// otherwise the previous m_currentBasement is kept.
		if(Singleton<TownManager>.IsValid() && Singleton<OutGameManager>.I.GetCurrentScene () ==  OutGameManager.Scene.Town ){
			switch(Singleton<GlobalDataManager>.I.m_CurrentBasementType){
				case TownModel.BasementType.Basement:   //      地下
					m_currentBasement = 1;
					break;
				case TownModel.BasementType.Gallery:   //      ギャラリー 
					m_currentBasement = 3;
					break;
				default:   //      地上
					m_currentBasement = 0;
					break;
			}
		}


		// Kept until Close, which invokes it once and then clears it.
		completeCallback = onComplete;
		m_TabGrid.gameObject.SetActive (false);
		m_LabelFloor.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_FLOOR);
		m_LabelBasement.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_BASEMENT);
		m_LabelGallery.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_STORAGE_BUTTON_GALLERY);
		m_errorLabel.gameObject.SetActive (false);
		gameObject.SetActive(true);
		// Reset on each opening so Close reports only storage done during this session.
		m_isUpdate = false;

		// The list request completes asynchronously, while the filter panel is created right away.
		SetupTownStorageList();
		SetupFilterUI();
	}

	/// <summary>
	/// 開く時にタウンストレージのリストを作る
	/// </summary>
	private void SetupTownStorageList()
	{
		RequestTownStorageList ();
		SetUpBasementButton ();
	}

	/// <summary>
	/// チェックリストの情報を下記仕様に基づき格納する
	/// 複数保管リストに指定されたアイテムが含まれている場合リストから削除し、含まれていない場合リストに追加する
	/// </summary>
	/// <returns><c>false</c>, if the keep limit would be exceeded, <c>true</c> otherwise.</returns>
	/// <param name="info">Storable information.</param>
	/// <param name="isAdd">If set to <c>true</c> is add.</param>
	public bool SetCheckedUbidList(TownStorableListModel.TownStorableInfo info,bool isAdd)
	{
		// falseの場合チェックボタンをできなくする
		bool isContain = true;

		// リクエストする用のリストにアイテムの情報を格納する
		if (isAdd) {
			// Example with limit 10: with 10 already checked, adding an eleventh gives 10 < 11, so
			// it is refused and false is returned. Duplicates and removals return true.
			if (! IsContainCheckedInfo(info)) {

				//　追加した場合リクエスト制限リストを超えるか
				if (m_multipleKeepLimit < m_checkedInfoList.Count + 1) {

					// 超える場合は保管できないように
					isContain = false;
				}
				else
				{
					m_checkedInfoList.Add (info);
				} 
			}
		} else {
			if (IsContainCheckedInfo(info)) {
				m_checkedInfoList.Remove (info);

			} 
		}

		return isContain;
	}
	
	/// <summary>
	/// 地上、地下、ギャラリーのボタンのアクティブの有無
	/// </summary>
	private void SetUpBasementButton(){
		// All three tabs are enabled first so that only the tab for the current area ends up
		// disabled; an unmatched area value leaves all three enabled.
		m_ButtonFloor.collider.enabled = m_ButtonFloor.isEnabled = m_ButtonBasement.collider.enabled = m_ButtonBasement.isEnabled = m_ButtonGallery.collider.enabled = m_ButtonGallery.isEnabled = true;
		switch (m_currentBasement) {
		case 0: // 地上
			m_ButtonFloor.collider.enabled = m_ButtonFloor.isEnabled = false;
			break;
		case 1:
			m_ButtonBasement.collider.enabled = m_ButtonBasement.isEnabled = false; // 地下
			break;
		case 3: // ギャラリー
			m_ButtonGallery.collider.enabled = m_ButtonGallery.isEnabled = false;
			break;
		}

	}

	/// <summary>
	/// タウンストレージのリストをリクエストする
	/// </summary>
	private void RequestTownStorageList()
	{
		// Blocks screen input while the request is in flight; the callback lifts it before
		// handling either success or error.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		var param = new TownStorableListModel.RequestTownStorableList();
		param.basementId = m_currentBasement;

		Singleton<NetworkManager>.I.Request<TownStorableListModel.RequestTownStorableList, TownStorableListModel>(TownStorableListModel.path, param, ret =>{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			var error = ret.Error;
			if(error != App.Network.Error.OK)
			{
				// Choosing Yes resends the request for the current area; any other choice moves to
				// the fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
					if(sel == Dialog.Result.Yes)
					{
						RequestTownStorageList();
						return;
					}
					
					//	ネットワーク切断
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				});
				return;
			}

			// Page size, keep limit and area availability all come from the server on every load.
			m_listNumPerPage	= ret.result.listNumPerPage;
			m_multipleKeepLimit = ret.result.multipleKeepLimit;
			m_userCityStorableArr	= ret.result.userCityStorableArr;

			
			m_hasBasement = ret.result.hasBasement;
			m_hasGallery = ret.result.hasGallery;
			StartCoroutine(RequestTownStorageList_End());
		}, string.Empty);
	
	}

	private IEnumerator RequestTownStorageList_End()
	{
		m_TabGrid.gameObject.SetActive (true);
		m_TabGrid.Reposition ();
		// Waits for the building master so entries have buildingModelParam before UpdateView
		// filters and sorts on it.
		yield return StartCoroutine(SetUserCityStorableArr());
		UpdateView();
	}

	// 必要なデータを設定、BuildingのパラメータをまとめてUserCityStorableArrに設定する
	IEnumerator SetUserCityStorableArr()
	{
		List<int> bids = new List<int> ();
		for (int i = 0; i < m_userCityStorableArr.Count; i++) {
			TownStorableListModel.TownStorableInfo info = m_userCityStorableArr [i];
			bids.Add (info.bId);

		}

		// The callback runs once master data for the collected bIds is loaded; entries whose bId
		// is absent from the master are skipped and keep their existing buildingModelParam.
		yield return StartCoroutine(TownManager.LoadBuildingMaster (bids,this,() => {
			for (int i = 0; i < m_userCityStorableArr.Count; i++) {
				TownStorableListModel.TownStorableInfo info = m_userCityStorableArr [i];
				if (!Singleton<GlobalDataManager>.I.buildingMaster.ContainsKey (info.bId)) {
					continue;
				}
				BuildingModel.Param building =  Singleton<GlobalDataManager>.I.buildingMaster [info.bId];
				// A level of 0 or below is stored as 1 in the shared entry, so level sorting and
				// the max-level filters see at least 1.
				if (0 >= info.bLevel) {
					info.bLevel = 1;
				} 
				info.buildingModelParam = building;
			}

		}));



	}

	/// <summary>
	/// リストを作る
	/// </summary>
	void UpdateView()
	{
		// クリア
		ClearItem();

		// フィルタやソートを行ったデータを取得
		m_viewList = SetSortFilter(m_userCityStorableArr);

		// Runs after m_viewList is rebuilt, because it checks both the full server list and the
		// filtered page.
		UpdateErrorString ();

		for (int listcount = 0; listcount < m_viewList.Count; listcount++) {
			TownStorableListModel.TownStorableInfo info = m_viewList[listcount];

			// Itemを表示するよう配置
			GameObject item = Instantiate( Resources.Load( "UI/Prefabs/Town/UI_TownStorageListItem") )as GameObject;

			item.transform.parent = m_ListRoot.transform;
			item.transform.localScale = Vector3.one;
			// 下向き並びなので、初めの一個分を下げて、以後そこから追加していく
			item.transform.localPosition = Vector3.down * 250 + Vector3.down * 180 * listcount;

			UI_TownStorageListItem script = item.GetComponent<UI_TownStorageListItem> ();

			m_TownStorageItems.Add (script);

			script.Open (this, info);
		}


		// Started after all items exist so the scroll reset and slide-in cover the whole page.
		StartCoroutine (resetScrollView());

	}

	private IEnumerator resetScrollView(){
		// Waits until the end of the frame so the scroll view resets against the newly parented
		// items.
		yield return new WaitForEndOfFrame ();
		m_ListRoot.GetComponent<UIScrollView>().ResetPosition();
		yield return null;
		for (int i = 0; i < m_TownStorageItems.Count; i++) {
			// Stops any earlier "open" tween on the item before pushing it 960 units right of its
			// resting x.
			iTween.StopByName (m_TownStorageItems [i].gameObject,"open");
			m_TownStorageItems [i].transform.localPosition += Vector3.right * 960;
		}
		yield return null;
		for (int i = 0; i < m_TownStorageItems.Count; i++) {
			// Each item tweens back to x 0 over 0.2 seconds after a delay of 0.2 + 0.1 × index, so
			// the item at index 2 starts at 0.4 seconds and arrives at 0.6.
			MoveToInItem(m_TownStorageItems[i].gameObject,i);
		}
	}
	// アイテムを開く時の
	private void MoveToInItem(GameObject obj,int i){
		iTween.MoveTo(obj,iTween.Hash("name", "open",  "x",0f ,"islocal",true,"time", 0.2f , "delay", (0.2f + 0.1f * i), "easetype", iTween.EaseType.linear,
		                              "oncomplete",(Action)(() => {
			// Refreshes nested panels once the item has reached its place.
			UIPanel[]list = obj.gameObject.GetComponentsInChildren<UIPanel> ();
			foreach(UIPanel p in list){
				p.Refresh ();
			}
		})));
	}

	// エラーメッセージ表示
	private void UpdateErrorString()
	{

		// An empty server list gets the no-item message; a nonempty list that filters down to
		// nothing on the current page gets the no-building message.
		if (m_userCityStorableArr.Count == 0) {
			m_errorLabel.gameObject.SetActive (true);
			m_errorLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_STORAGE_NO_ITEM);
		} else if (m_viewList.Count == 0) {
			m_errorLabel.gameObject.SetActive (true);
			m_errorLabel.text = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_SHOP_NO_BUILDING);
		} else {
			m_errorLabel.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// ソートフィルターの適用.
	/// </summary>
	private List<TownStorableListModel.TownStorableInfo> SetSortFilter(List<TownStorableListModel.TownStorableInfo> userCityStorableArr)
	{

		// データとして残しておくリスト
		List<TownStorableListModel.TownStorableInfo> showInfos = new List<TownStorableListModel.TownStorableInfo> ();

		// 処理用リスト
		List<TownStorableListModel.TownStorableInfo> selectedModels = new List<TownStorableListModel.TownStorableInfo> ();
		

		// リストからフィルタを指定に修正して格納
		foreach (TownStorableListModel.TownStorableInfo param in userCityStorableArr) {

			// フィルタ条件に合致しているかどうか
			if(! FilteringBlock(param.buildingModelParam,param.bLevel)){
				//合致しているので追加
				selectedModels.Add (param);
			}
		}

		// ソート
		if (selectedModels.Count() >= 1) {
			// Passed by ref because SortItemList replaces the list with a new sorted one rather
			// than sorting in place.
			SortItemList (ref selectedModels, SortType, SortOrder);
		}

		int ItemCount = selectedModels.Count();
		// The pager receives the filtered count and keeps its current page; the loop then copies
		// entries from its StartIndex up to CurrentPageMax.
		m_Pager.Setup (ItemCount,m_listNumPerPage, m_Pager.CurrentPage,OnChangePage);

		for (int i = m_Pager.StartIndex; i < m_Pager.CurrentPageMax; i++) {

			TownStorableListModel.TownStorableInfo param =selectedModels[i];
			showInfos.Add (param);
		}

		// 終わったらリスト解放
		selectedModels.Clear();

		return showInfos;

	}

	//	ページ更新
	private void OnChangePage(int page)
	{
		// Page changes redraw the whole list, which reapplies the filter and sort and recreates
		// the items.
		UpdateView();
	}

	/// <summary>
	/// ソートフィルターUIのセットアップ
	/// </summary>
	private void SetupFilterUI()
	{
		// The panel is created once and reused across later Open calls.
		if (m_filterUI != null)
			return;

		GameObject filterObj = Instantiate(UI_ShopBuildingListFilter.LoadPrefab()) as GameObject;
		m_filterUI = filterObj.GetComponent<UI_ShopBuildingListFilter>();

		m_filterUI.transform.parent = m_filterParent;
		m_filterUI.transform.ResetTransform();
		
		m_filterUI.gameObject.SetActive (false);

		// configs carries the max-level-only flag at index 0 and the without-max-level flag at
		// index 1.
		m_OnFilterClose = (sortType, sortOrder, filters, configs) => {
			m_filterUI.gameObject.SetActive (false);

			var isShowMaxLevelOnly = configs [0];
			var isShowWithoutMaxLevel = configs [1];

			// If nothing changed, the panel just hides, with no redraw and no page reset.
			if (SortType       == sortType
				&& SortOrder      == sortOrder
				&& FilterTypes.SequenceEqual (filters)
				&& IsShowMaxLevelOnly == isShowMaxLevelOnly
				&& IsShowWithoutMaxLevel == isShowWithoutMaxLevel) {
				return;
			} else {
				SortType       = sortType;
				SortOrder      = sortOrder;
				FilterTypes    = filters;
				IsShowMaxLevelOnly = isShowMaxLevelOnly;
				IsShowWithoutMaxLevel = isShowWithoutMaxLevel;

				if (m_Pager != null) {
					// A changed filter or sort returns to page 1 before redrawing, so the new
					// result starts from its first page.
					m_Pager.SetPage (1, false);
				}

				UpdateView();
			}
		};
	}

	// ソートを適用
	private void SortItemList(ref List<TownStorableListModel.TownStorableInfo> list, ConfigModel.Param.SortTypeBuilding sortType, ConfigModel.Param.SortOrder sortOrder)
	{
		// Unknown sort types map to null, leaving the list in server order.
		var sortFunc = SortTypeToSortFunc(sortType);

		if (sortFunc == null)
			return;

		// OrderBy and OrderByDescending are stable, so entries with equal keys keep their server
		// order.
		if (sortOrder == ConfigModel.Param.SortOrder.Asc) {
			list = list.OrderBy(sortFunc).ToList();
		} else {
			list = list.OrderByDescending(sortFunc).ToList();
		}
	}

	protected Func<TownStorableListModel.TownStorableInfo, int> SortTypeToSortFunc(ConfigModel.Param.SortTypeBuilding s)
	{
		switch (s) {
		case ConfigModel.Param.SortTypeBuilding.SortId:
			return i => i.bId;
		case ConfigModel.Param.SortTypeBuilding.Acquisition:
			return i => i.ubId;
		case ConfigModel.Param.SortTypeBuilding.Level:
			return i => i.bLevel;
		case ConfigModel.Param.SortTypeBuilding.Stock:
			return i => i.buildingModelParam.keep;
		}

		return null;
	}

	void ClearItem()
	{
		foreach(UI_TownStorageListItem n in m_TownStorageItems)
		{
			Destroy(n.gameObject);
		}
		m_TownStorageItems.Clear ();
	}


	/// <summary>
	/// this block whether to adapt the filter.
	/// 今表示しようとしているアイテムがフィルタリングに適合しているかどうか
	/// </summary>
	/// <returns><c>true</c>, if filtering block was blocked, <c>false</c> otherwise.</returns>
	/// <param name="paramBuilding">Parameter building.</param>
	/// <param name="bLevel"> Getする時のBuildingのLevel</param>
	protected bool FilteringBlock(BuildingModel .Param paramBuilding,int bLevel)
	{
		// An entry without building master data is never blocked.
		if (paramBuilding != null) {



			// Any single filter that blocks the building hides it.
			foreach (var filter in FilterTypes) {
				if (filter.FilteringBlock (paramBuilding)) {
					return true;
				}
			}

			// With both max-level flags on, every entry with building data is hidden: this check
			// hides non-max levels and the next hides max levels.
			if (IsShowMaxLevelOnly) {
				if (!paramBuilding.IsMaxLevel (bLevel)){
					return true;
				}
			}

			if (IsShowWithoutMaxLevel) {
				if (paramBuilding.IsMaxLevel (bLevel)) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	///	複数保管リクエスト
	/// </summary>
	private void RequestMultipleStorage()
	{
		// Set before the request is sent. Close passes this flag to the Open callback, and the
		// Close button reloads the town scene when it is true.
		m_isUpdate = true;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		var param = new TownStorageModel.RequestMultipleStorageBuilding ();
		// Sends the ubIds of every checked entry together with the current area.
		param.ubId = (from o in m_checkedInfoList
		             select o.ubId).ToList ();
		param.basementId = m_currentBasement;

		Singleton<NetworkManager>.I.Request <TownStorageModel.RequestMultipleStorageBuilding, TownStorageModel>(TownStorageModel.RequestMultipleStorageBuilding.path, param, ret =>{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			var error = ret.Error;
			if(error != App.Network.Error.OK)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
					if(sel == Dialog.Result.Yes)
					{
						//再送信
						RequestTownStorageList();
						return;
					}
					
					//	ネットワーク切断
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				});
				return;
			}


			// ParameterChange
			Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
			Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.result.addParameter;

			//　新しいリストに更新
			m_userCityStorableArr	= ret.result.userCityStorableArr;
			if(Singleton<TownManager>.IsValid())
			{
				foreach(CardModel.Param c in ret.result.cards){
					Singleton<TownManager>.I.SyncCardInfo(c);
				}


				
				List<Building> repopList = new List<Building> ();

				// Reads the checked list before it is cleared below. Buildings found in the town
				// are collected for PostMultipleStorage; those not found go to AddKeepInfoList
				// with their bId, level and ubId.
				for (int i = 0; i < m_checkedInfoList.Count; i++) {
					int ubid = m_checkedInfoList[i].ubId;

					Building building =	Singleton<TownManager>.I.Buildings.Find (o => o.Info.ubId == ubid);
					if (building != null) {
						repopList.Add (building);
					}else {
						Singleton<TownManager>.I.AddKeepInfoList(m_checkedInfoList[i].bId,	m_checkedInfoList[i].bLevel,	m_checkedInfoList[i].ubId);
					}
				}



				if (repopList.Count > 0) {
					Singleton<TownManager>.I.PostMultipleStorage (repopList);	//	建物をセットアップする
				}
			}
		
			//　チェックをクリア
			m_checkedInfoList.Clear ();

			// Returns to page 1 because the stored buildings leave the list.
			m_Pager.SetPage (1,false);
			Singleton<SoundManager>.I.Play(SoundManager.SE.storage, false, 0);
			StartCoroutine(RequestTownStorageList_End());
		}, string.Empty);
	}

	/// <summary>
	///	閉じる
	/// </summary>
	public void Close()
	{
		this.dialogObject.transform.localScale = Vector3.one;
		gameObject.SetActive(false);

		if (completeCallback != null) {
			completeCallback (m_isUpdate);
		}
		// Cleared so a second Close does not call back again.
		completeCallback = null;
		
	}

	/// <summary>
	///  ボタンに関する処理
	/// </summary>
	public void OnButton(GameObject buttonObj)
	{
		switch(buttonObj.name)
		{
			case "Button Close":
				Close();
			// The town scene is reloaded after storage unless the current area is the museum
			// portal; by this point Close has already hidden the dialog and run the callback.
			if(m_isUpdate && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Town  && Singleton<GlobalDataManager>.I.m_CurrentBasementType != TownModel.BasementType.MuseumPortal ){

					//	更新が必要な場合はタウンに再読込してもらう必要がある
					SceneManager.ChangeOutGame (OutGameManager.Scene.Town);
				}
				break;

			case "Button Filter":
				// フィルタを開く
				m_filterUI.gameObject.SetActive (true);
				m_filterUI.IsHideStockSortButton = true;
				// The panel reports back through m_OnFilterClose, which exists only after
				// SetupFilterUI has run in Open.
				m_filterUI.Open(SortType, SortOrder, FilterTypes, m_OnFilterClose);
				break;

			case "Button Floor": // 表示ボタン切り替えで再リクエストする

				// The page resets only when moving to a different area; SetupTownStorageList then
				// re-requests the list and updates which tab is disabled.
				if(m_currentBasement != 0){
				m_Pager.SetPage (1,false);
				}
				m_currentBasement = 0;
				SetupTownStorageList();
				break;

			case "Button Basement":
				
				// m_hasBasement comes from the last list response, so before the first reply it
				// holds its inspector default.
				if(m_hasBasement)	//	地下があるなら
				{
					if(m_currentBasement != 1){
					m_Pager.SetPage (1,false);
					}
					m_currentBasement = 1;
					SetupTownStorageList();
					
				} else {	//	地下が未解放
					
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_BASEMENT_NOT_OPEN), (Dialog.Result sel) => {
					});
				}
				break;

			case "Button Gallery":
				
			if(m_hasGallery)	//	ギャラリーがあるなら
				{
					if(m_currentBasement != 3){
						m_Pager.SetPage (1,false);
					}
					m_currentBasement = 3;
					SetupTownStorageList();
					
				} else {	//	ギャラリーが未解放
					
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_GALLERY_UNOPEN), (Dialog.Result sel) => {
					});
				}
				break;

			case "Button OK":
				// チェックしているものが無ければ確認用ダイアログを出す
				if (m_checkedInfoList.Count == 0) {
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_STORAGE_NO_SELECTED), (Dialog.Result sel) => {
					});
				} else { // ある場合は確認ダイアログを出す
					var dialogMessge = Singleton<MessageManager>.I.GetMessage (Message.Common_msg.TOWN_STORAGE_MULTI_CONFIRM);
					Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, dialogMessge, (Dialog.Result r) => {
							if (r == Dialog.Result.Yes) {
							// Only a Yes on the confirmation sends the storage request.
							RequestMultipleStorage ();
							}
					});
				}
				break;
		case "Button Direct": // 直接buttonを押されたときと等しい処理
			Close();
			Singleton<TownManager>.I.ScreenOutForStorage(0.5f);
			break;



		}
		
	}

	/// <summary>
	///  保管リストにすでに入っているかどうか
	/// </summary>
	/// <returns><c>true</c>, if store was contained, <c>false</c> otherwise.</returns>
	/// <param name="info">Storable information.</param>
	public bool IsContainCheckedInfo(TownStorableListModel.TownStorableInfo info){

		if (m_checkedInfoList == null) {
			return false;
		}
		// Membership is judged by ubId, not by object identity.
		int[] checkedLi = (from o in m_checkedInfoList
		                   select o.ubId).ToArray();

		return checkedLi.Contains (info.ubId);
	}

}
