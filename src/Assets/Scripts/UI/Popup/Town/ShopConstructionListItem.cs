/*
 * Represents one row of a construction list. Setup fills the labels from the building param and
 * its level info and sets the NEW mark. Every frame, Update loads the building image while the row
 * is inside its display range and unloads it once the row moves well outside, then refreshes the
 * construction time or complete label. Clicks either notify the owning list through a callback or
 * open a warning dialog. A tutorial finger object can be created, and it is destroyed when the
 * tutorial is disabled.
 */
using UnityEngine;
using System;

public class ShopConstructionListItem : ShopBuildListItemCommon
{
	// 建設所のアイテムリストのアイテム
	public ShopTownBuildingList.BuildingData BuildingData { get; private set; }
	
	/// <summary>
	/// Both values read activeInHierarchy, so they are false whenever the row or any of its parents
	/// is inactive.
	/// </summary>
	public bool IsDisplayLevel { get{ return levelInfoObject.activeInHierarchy; } }
	public bool IsNew{ get{ return newObject.activeInHierarchy; } }
	
	public int		KeepNum	{ get { return buildingKeepNum; } }
	int				buildingKeepNum;

	public TownModel.BuiltBuildingInfo BuiltBuilding { get; private set; }
	
	public ShopMenu.Category Category { get; private set; }
	public Refer.BuildingCategory BuildingCategory { get; private set; }
	
	[SerializeField]
	private GameObject newObject;
	
	[SerializeField]
	private UITexture imageTexture;
	
	[SerializeField]
	private UILabel itemTitle;
	
	[SerializeField]
	private UILabel itemDetail;
	
	[SerializeField]
	private UILabel buildLabel;
	
	[SerializeField]
	private GameObject levelInfoObject;
	
	[SerializeField]
	private UILabel prevLevelLabel;
	
	[SerializeField]
	private UILabel nextLevelLabel;
	
	[SerializeField]
	private UISprite spriteBG;
	
	[SerializeField]
	private UILabel timeLabel;
	
	[SerializeField]
	private UILabel completeLabel;
	
	private Action<GameObject>	onNotifyClick = null;		// 統括クラスへの通知コールバック
	private bool isValidLevel;
	private bool isValidBasement;
	private BuildingModel.BuildingInfo	buildingInfo = null;
	/// <summary>
	/// isDispTexture is true once the image is shown, and isDispTextureRequest while a load is
	/// pending; loadTexture does nothing while either is set.
	/// </summary>
	private bool isDispTexture = false;
	private bool isDispTextureRequest = false;
	
	public override void Setup(ShopTownBuildingList.BuildingData data, ShopMenu.Category category, Action<GameObject> onNotify)
	{
		BuildingData = data;
		Category = category;
		onNotifyClick = onNotify;

		// If no info exists for this level, buildingInfo stays null and no image is ever loaded.
		buildingInfo = data.param.GetBuildingInfoByLevel(data.info.bLevel);
		BuildingCategory = (Refer.BuildingCategory)data.param.category;

		// NEW is cleared first because the storage branch of UpdateNew can only turn the mark on.
		newObject.SetActive(false);
		UpdateNew();

		itemTitle.text = data.param.name;
		itemDetail.text = data.param.description;

		// 施設設置上限
		buildLabel.gameObject.SetActive(true);
		buildLabel.text = string.Format("{0}{1}", Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_MAX_LEVEL), data.param.GetMaxLevel());
		
		// レベル表示
		prevLevelLabel.text = (data.info.bLevel - 1).ToString();
		nextLevelLabel.text = (data.info.bLevel).ToString();

		// 施設画像
		imageTexture.gameObject.SetActive(false);
		imageTexture.mainTexture = null;
		
		// 工事中時間
		UpdateTimeLabel();
		
		levelInfoObject.SetActive(true);
	}
	
	void UpdateTimeLabel()
	{
		// With no info, the labels are left as they are.
		if (BuildingData.info == null)
		{
			return;
		}
		
		// SetActive is called only when the state differs, since this runs every frame from
		// Update.
		if (BuildingData.info.IsConstructionCompleted())
		{
			if(timeLabel.gameObject.activeSelf)
			{
				timeLabel.gameObject.SetActive(false);
			}
			if(!completeLabel.gameObject.activeSelf)
			{
				completeLabel.gameObject.SetActive(true);
			}
		}
		else
		{
			if(!timeLabel.gameObject.activeSelf)
			{
				timeLabel.gameObject.SetActive(true);
			}
			if(completeLabel.gameObject.activeSelf)
			{
				completeLabel.gameObject.SetActive(false);
			}
		}
		
		if(!timeLabel.gameObject.activeSelf)
		{
			return;
		}
		
		// Remaining time is the parsed buildRestTime minus the time elapsed since updatedTime. For
		// example, "01:00:00" with an update 10 minutes ago gives 50 minutes.
		TimeSpan constructionTimeSpan = TimeSpan.Parse(BuildingData.info.buildRestTime);
		TimeSpan remainingConstructionTimeSpan = constructionTimeSpan - new TimeSpan( (DateTime.Now.Ticks - BuildingData.info.updatedTime.Ticks) );
		timeLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CUNSTRUCTION_CELL_TIME1) + Environment.NewLine +
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_CUNSTRUCTION_CELL_TIME2) + "  " + TownManager.GetRemainingTimeString(remainingConstructionTimeSpan);
	}
	
	// 画像読み込み
	private void loadTexture(){
		if (isDispTextureRequest || isDispTexture)
		{
			return;
		}
		// Set before the async load starts so that Update does not start a second load on the next
		// frame.
		isDispTextureRequest = true;
		if (buildingInfo != null)
		{
			// 古いアセットをアンロード
			Singleton<ResourceManager>.I.Unload(buildingInfo.GetImagePath(0), this);
			
			StartCoroutine( Singleton<ResourceManager>.I.LoadAsync(
				buildingInfo.GetImagePath(0),	// 施設の割り当て画像
				this,      // Delete when this item is deleted
				// 画像読み込み完了時
				asset => {
					// Cleared even when the asset is null, so a failed load can be retried on a
					// later frame.
					isDispTextureRequest = false;
					if (asset == null) return;
					Texture2D texture = asset.asset as Texture2D;
					
					if (imageTexture != null) {
						isDispTexture = true;
						imageTexture.mainTexture = texture;
						imageTexture.gameObject.SetActive(true);
					}
				},
				true, false, true, false
			));
		}
	}
	
	// 画像アンロード
	private void unloadTexture(){
		if (imageTexture != null)
		{
			imageTexture.gameObject.SetActive(false);
			imageTexture.mainTexture = null;
		}
		// The asset is released only if an image was actually shown, and only while the
		// ResourceManager singleton reports itself valid.
		if (isDispTexture && buildingInfo != null && Singleton<ResourceManager>.IsValid()) {
			// 拠点画像アセットをアンロード
			Singleton<ResourceManager>.I.Unload(buildingInfo.GetImagePath(0), this);
		}
		isDispTexture = false;
	}

	public void UpdateNew(){
		// Outside Storage, NEW depends on whether the building's save name has been marked read;
		// an empty name never shows NEW.
		if(Category != ShopMenu.Category.Storage)
		{
			var name = UI_BuildingConfirm.GetBuildingItemSaveName(BuildingData.info.bId);
			if(string.IsNullOrEmpty(name))
			{
				newObject.SetActive(false);
				return;
			}
			
			bool isRead = GlobalDataManager.I.m_CommonSaveData.read.IsTownBuilding(name);
			if(!isRead)
			{
				newObject.SetActive(true);
			}
			else
			{
				newObject.SetActive(false);
			}
	}
		else
		{
			int haveNum = Singleton<TownManager>.I.GetBuildingCount(BuildingData.info.bId);
			int readNum = GlobalDataManager.I.m_CommonSaveData.GetTownBuildingHaveNum(BuildingData.info.bId);
			if(readNum < 0)
			{
				readNum = 0;
			}
			// A count owned above the recorded count (negative treated as 0) shows NEW and stores
			// the new count. For example, owning 3 with 1 recorded stores 3, so the next call sees
			// 3 against 3 and does nothing.
			if(haveNum > readNum)
			{
				GlobalDataManager.I.m_CommonSaveData.SetTownBuildingHaveNum(BuildingData.info.bId, haveNum);
				newObject.SetActive(true);
			}
		}
	}

	public void ShowNewObject(bool isNew)
	{
		newObject.SetActive(isNew);
	}

	void Update() {
		// 画像の読みこみ
		var preload = spriteBG.height * 2;
		// Loading needs dispClear < posY < dispLimit, while unloading needs a further 2 * bg
		// height margin. With a bg height of 100 and a range of 200 to -200, a row loads between
		// -200 and 300 and unloads above 500 or below -400.
		var dispLimit = dispPosMax + spriteBG.height*1;
		var dispClear = dispPosMin - spriteBG.height*0;
		
		float posY;
		// Adds the parent's local y to the row's own local y, so scrolling of the parent moves
		// posY.
		posY = transform.parent.localPosition.y + transform.localPosition.y;
		if (isDispTexture) {
			if (posY > dispLimit + preload || posY < dispClear - preload) {
				unloadTexture();
			}
		} else {
			// 表示
			if (posY < dispLimit && posY > dispClear) {
				loadTexture();
			}
		}
		UpdateTimeLabel();
	}
	
	// [NGUI] 関数名から、Buttonが選択された時に自動的に呼び出される関数と判断される模様
	public bool isEnabled { get{ return enabled;} set{ enabled = value;} }	// 使わないが警告が出るので
	
	private void OnButtonBuild()
	{
		if (onNotifyClick != null)
		{
			// The row's own GameObject is passed, letting the receiver identify which row was
			// clicked.
			onNotifyClick(gameObject);
		}
	}
	
	// ビルドボタン押下不可
	private void OnButtonWarning()
	{
		// Messages are chosen in priority order: tutorial lock first, then an invalid basement,
		// then isValidLevel true gives the keep-count warning, and anything else gives the level
		// warning.
		if (isTutorial)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED), null);
		}
		else if (!isValidBasement)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_BUILD_INVALID_BASEMENT), null);
		}
		else if (isValidLevel)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_BUILD_NUM_NOT_KEEP), null);
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_BUILD_LEVEL), null);
		}
	}
	
	// チュートリアルの設定
	private UI_Finger	m_Finger = null;

	private UI_Finger CreateFinger(GameObject parent)
	{
		// Any existing finger is destroyed first, so at most one exists per row.
		DestroyFinger();
		
		GameObject fingerObj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		fingerObj.transform.parent = parent.transform;
		fingerObj.transform.localScale = Vector3.one;
		fingerObj.transform.localPosition = Vector3.zero;
		m_Finger = fingerObj.GetComponent<UI_Finger>();
		return m_Finger;
	}
	
	// 指の削除
	private void DestroyFinger()
	{
		if (m_Finger != null)
		{
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}
	
	public override void SetTutorialEnable(bool bEnable)
	{
		base.SetTutorialEnable(bEnable);
		
		if (!bEnable)
		{
			// 無効化されたら指を削除
			DestroyFinger();
		}
	}
	
	void OnDestroy()
	{
		// Releases the image asset held with this row as owner when the row is destroyed.
		unloadTexture();
	}
}
