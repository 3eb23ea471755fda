/*
 * Shows one building as a row in the shop's level-up list, with its name, description, maximum
 * level, current and next level, a "new" mark and a greyed-out cover when the next level cannot be
 * afforded. Setup fills the labels and hides the image, and Update then loads or unloads the
 * building image each frame, depending on whether the row sits inside the list's visible band.
 * loadTexture and unloadTexture share the two texture flags, which keep one request in flight and
 * one texture held at a time. A click on the build button is passed to the owner's callback with
 * this row's GameObject. In tutorial mode, only the building whose bId is 18 stays touchable and
 * gets a pointer.
 */
using System;
using UnityEngine;

public class ShopLevelUpListItem : ShopBuildListItemCommon {

	private int buildingKeepNum;
	
	[SerializeField] UIButton		buildButton;
	[SerializeField] GameObject		newObject;
	[SerializeField] UITexture		imageTexture;
	[SerializeField] UILabel		itemTitle;
	[SerializeField] UILabel		itemDetail;
	[SerializeField] UILabel		buildLabel;
	
	[SerializeField] GameObject		levelInfoObject;
	[SerializeField] UILabel		prevLevelLabel;
	[SerializeField] UILabel		nextLevelLabel;

	[SerializeField] UISprite		spriteBG;
	[SerializeField] GameObject		disableSprite;
	
	
	public ShopTownBuildingList.BuildingData BuildingData {
		get;
		private set;
	}

	public bool IsDisplayLevel		{ get { return levelInfoObject.activeInHierarchy; } }
	public bool IsNew				{ get { return newObject.activeInHierarchy; } }
	public int KeepNum				{ get { return buildingKeepNum; } }

	public TownModel.BuiltBuildingInfo BuiltBuilding	{ get; private set; }
	public ShopMenu.Category Category					{ get; private set; }
	public Refer.BuildingCategory BuildingCategory		{ get; private set; }
	
	/// <summary>
	/// Set by Setup and called by OnButtonBuild with this row's GameObject; when it is null, clicks
	/// do nothing.
	/// </summary>
	private System.Action<GameObject> onNotifyClick = null;

	private bool isValidLevel;
	private bool isValidBasement;
	
	/// <summary>
	/// Level data for the building's current level, used to find the image path; when it is null,
	/// no image is ever requested.
	/// </summary>
	private BuildingModel.BuildingInfo buildingInfo = null;
	
	/// <summary>
	/// isDispTexture is true while a loaded texture is shown, and isDispTextureRequest is true
	/// while an async load is pending; loadTexture refuses to start while either is set.
	/// </summary>
	private bool isDispTexture = false;
	private bool isDispTextureRequest = false;

	//===================================================================================
	private UI_Finger m_Finger;

	//===================================================================================
	public override void Setup( ShopTownBuildingList.BuildingData data, ShopMenu.Category category, Action<GameObject> onNotify ) {
		BuildingData = data;
		Category = category;
		onNotifyClick = onNotify;

		// Looks up the entry for the level the building has now, not the next level.
		buildingInfo = data.param.GetBuildingInfoByLevel(data.info.bLevel);

		BuildingCategory = (Refer.BuildingCategory)data.param.category;
		
		// Cleared first because the Storage branch of UpdateNew only ever turns the mark on, never
		// off.
		newObject.SetActive(false);
		UpdateNew();
		
		itemTitle.text = data.param.name;
		itemDetail.text = data.param.description;
		
		buildLabel.gameObject.SetActive(true);
		// The label ends up as the localized max-level text with the number appended, e.g. the
		// message followed by "10" when GetMaxLevel returns 10.
		buildLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_MAX_LEVEL);
		buildLabel.text += data.param.GetMaxLevel().ToString();

		prevLevelLabel.text = data.info.bLevel.ToString();
		nextLevelLabel.text = (data.info.bLevel +1).ToString();


		// Hidden and emptied here; Update loads the image only once the row scrolls into view.
		imageTexture.gameObject.SetActive(false);
		imageTexture.mainTexture = null;
		levelInfoObject.SetActive(true);

		// The cover is shown when resources are short for level bLevel+1, e.g. a level 3 building
		// is checked against the level 4 cost.
		disableSprite.gameObject.SetActive(!data.param.HasEnoughLevelUpResource(data.info.bLevel+1));
		
	}

	//===================================================================================
	private void loadTexture() {
		
		if (isDispTextureRequest || isDispTexture) {
			return;
		}
		isDispTextureRequest = true;
		if (buildingInfo != null) {
			// Drops any reference this owner still holds on the same path before asking for it
			// again.
			Singleton<ResourceManager>.I.Unload( buildingInfo.GetImagePath(0), this);
			StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(buildingInfo.GetImagePath(0), this, (AssetModel asset) => {
				// Cleared even when the asset is null, so that a later Update can try the load
				// again.
				isDispTextureRequest = false;
				if( asset == null ) {
					return;
				}
				Texture2D tex = asset.asset as Texture2D;
				// The row may have lost its texture widget by the time the async load returns, so
				// the texture is only shown if the widget still exists.
				if (imageTexture != null) {
					isDispTexture = true;
					imageTexture.mainTexture = tex;
					imageTexture.gameObject.SetActive(true);
				}
			}, true, false, true ));
		}
	}
	
	private void unloadTexture() {
		if (imageTexture != null) {
			imageTexture.gameObject.SetActive(false);
			
			imageTexture.mainTexture = null;
		}
		// Only releases the resource when a texture was actually shown, so an unload does not run
		// for a load that never finished.
		if (isDispTexture && buildingInfo != null) {
			Singleton<ResourceManager>.I.Unload( buildingInfo.GetImagePath(0), this);
		}
		isDispTexture = false;
	}

	//===================================================================================
	public void UpdateNew(){
	    // For shop categories, the mark shows until the save data records this building's key as
	    // built; the build menu writes that same key on the first click.
	    if (Category != ShopMenu.Category.Storage) {
			var building_data = BuildingData;
		    string saveKey = UI_BuildingConfirm.GetBuildingItemSaveName(building_data.param.bId);
		    if (string.IsNullOrEmpty(saveKey)) {
			    newObject.SetActive(false);
		    } else {
			    if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding(saveKey)) {
				    newObject.SetActive(true);
			    } else {
			        newObject.SetActive(false);
			    }
		    }
		} else {
		    // Storage compares how many of this building exist now with the saved count; a
		    // negative saved count is treated as 0.
		    int creatednum = Singleton<TownManager>.I.GetBuildingCount(BuildingData.param.bId);
		    int savenum = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetTownBuildingHaveNum(BuildingData.param.bId);
		    if (savenum < 0) {
		        savenum = 0;
		    }
		    // Example: saved 2 and created 3 stores 3 and shows the mark, and a later call sees 3
		    // against 3 and leaves the mark as it is.
		    if (savenum < creatednum) {
		        Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(BuildingData.param.bId, creatednum);
		        newObject.SetActive(true);
			}
		}
	}

	//===================================================================================
	public void ShowNewObject( bool isNew ) {
		newObject.SetActive(isNew);
	}

	//===================================================================================
	void Update() {
		// Visible band in the parent's local space: loading happens strictly between dispPosMin
		// and dispPosMax plus one row height, and unloading only after moving a further two row
		// heights out, so a row at the edge does not flicker. Example: height 100, dispPosMax 500
		// and dispPosMin -500 load for -500 < y < 600 and unload when y > 800 or y < -700.
		float imageSize = spriteBG.height * 2;
		
		float threshold = dispPosMax + spriteBG.height * 1;
		float threshold2 = dispPosMin - spriteBG.height * 0;
		
		// The row's position is its own local y plus the scrolling parent's local y.
		float y = transform.parent.localPosition.y + transform.localPosition.y;
		if (isDispTexture) {
			if (threshold + imageSize < y || threshold2 - imageSize > y) {
				unloadTexture();
			}
		} else {
			if (threshold > y && threshold2 < y) {
				loadTexture();
			}
		}
	}


	//===================================================================================
	public bool isEnabled{ get{ return enabled; } set{ enabled = value; } }

	//===================================================================================
	private void OnButtonBuild(){

		if (onNotifyClick != null) {
			onNotifyClick(gameObject);
		}

	}

	//===================================================================================
	private void OnButtonWarning() {
		// The checks run in order of precedence: tutorial lock, then basement, then the keep
		// count, and finally the level warning.
		if (isTutorial) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED), null);
		} else if (!isValidBasement) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_BUILD_INVALID_BASEMENT), null);
		} else if (isValidLevel) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_BUILD_NUM_NOT_KEEP), null);
		} else {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_WARNING_BUILD_LEVEL), null);
		}
	}

	//===================================================================================
	//チュートリアル矢印
	private UI_Finger CreateFinger(GameObject parent)
	{
		// Removes any earlier pointer first, so each row holds at most one.
		DestroyFinger();
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		obj.transform.parent = parent.transform;

		// Reset after parenting so that the pointer sits exactly on the button at unit scale.
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		m_Finger = obj.GetComponent<UI_Finger>();

		return m_Finger;
	}
	
	private void DestroyFinger()
	{
		if (m_Finger != null){
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}

	//===================================================================================
	//チュートリアル用
	public override void SetTutorialEnable( bool bEnable ){

		base.SetTutorialEnable(bEnable);

		if (bEnable){
			// 指定IDの施設のみタッチさせる
			if (BuildingData.param.bId == 18){ 
				CreateFinger(buildButton.gameObject);
 			} else {
 				DestroyFinger();
				//グレーアウト
				newObject.SetActive(false);
				// Turning off both the collider and the button stops touches as well as the
				// button's own handling.
				buildButton.collider.enabled	= false;
				buildButton.enabled				= false;
			}
		} else {
			DestroyFinger();
		}
	}

	//===================================================================================
	//===================================================================================
	private void OnDestroy() {

		// Releases the image resource held by this row when the row is destroyed.
		unloadTexture();
	}

	
}
