/*
 * Drives one row of the shop's building list. One Setup overload fills the row for a building that
 * can still be built, checking the build cap, basement and player level. The other fills it for an
 * already built or stored building, checking only the basement. Update streams the row's thumbnail
 * in and out by its vertical position, with a wider margin for unloading than for loading. The
 * build button forwards the row's GameObject to the callback given to Setup. The warning button
 * explains why building is blocked, and tutorial mode locks every row but one.
 */
using UnityEngine;


public class ShopBuildingListItem : MonoBehaviour
{
	int buildingId;
	int buildingLevel;
	int acquisitionOrder;
	int buildingKeepNum;
	[SerializeField]GameObject			disableSprite;
	[SerializeField]UIButton			buildButton;
	[SerializeField]			private		GameObject						newObject;
	[SerializeField]			private		UITexture						imageTexture;
	[SerializeField]			private		UILabel							itemTitle;
	[SerializeField]			private		UILabel							itemDetail;
	[SerializeField]			private		UILabel							buildLabel;
	[SerializeField]			private		UILabel							buildNum;
	[SerializeField]			private		UILabel							levelLabel;
	[SerializeField]			private		UILabel							lavelValueLabel;
	[SerializeField]			private		GameObject						objLevelMaxBG;
    [SerializeField]			private		UISprite						spriteBG;

	private System.Action<GameObject>		onNotifyClick;
	private bool							isValidLevel;
	private bool							isValidBasement;
	/// <summary>
	/// Vertical window, in the parent's local space, in which the thumbnail is loaded; the list can
	/// replace it through DispPosMax and DispPosMin.
	/// </summary>
	private float							dispPosMax = 225;
	private float							dispPosMin = -675;
	private BuildingModel.BuildingInfo		buildingInfo;
	/// <summary>
	/// isDispTexture means a texture is on screen and isDispTextureRequest means a load is in
	/// flight; either one makes loadTexture return early.
	/// </summary>
	private bool							isDispTexture		= false;
	private bool							isDispTextureRequest= false;

	private UI_Finger						m_Finger			= null;
	private bool							isTutorial			= false;

	public int BuildingId{ get { return this.buildingId; } }
	public int BuildingLevel{ get { return this.buildingLevel; } }
	public int AcquisitionOrder{ get { return this.acquisitionOrder; } }
	public bool IsNew{ get { return this.newObject.activeInHierarchy; } }
	public int KeepNum{ get { return this.buildingKeepNum; } }
	public TownModel.BuiltBuildingInfo BuiltBuilding{ get; private set; }
	public ShopMenu.Category Category { get; private set; }
	public Refer.BuildingCategory BuildingCategory { get; private set; }
	public float DispPosMax{ get { return this.dispPosMax; } set { this.dispPosMax = value; }}
	public float DispPosMin{ get { return this.dispPosMin; } set { this.dispPosMin = value; }}

	public void Setup( int id, ShopMenu.Category category, System.Action<GameObject> onNotify )
	{
		buildingId	= id;
		Category	= category;
		onNotifyClick	= onNotify;
		
		// The thumbnail uses level-1 data, because a building not yet built is shown at its first
		// level.
		BuildingModel.Param building = Singleton<GlobalDataManager>.I.buildingMaster[buildingId];
		buildingInfo = building.cityBuildlingLevelMasterArr.Find(o => o.bLevel == 1);
		TownMasterModel.Buildable newBuilding = Singleton<TownManager>.I.GetActiveBuildableInfo(id);
		TownMasterModel.Buildable lowerBuilding = Singleton<TownManager>.I.GetLowerBuildableInfo(id);
		BuildingCategory = (Refer.BuildingCategory)building.category;
		int nBuildNum = Singleton<TownManager>.I.GetBuildingCount(this.buildingId);

		newObject.SetActive( false );
		this.UpdateNew();
		itemTitle.text	 = building.name;
		itemDetail.text	 = building.description;
		buildLabel.gameObject.SetActive( true );
		buildNum.gameObject.SetActive( true );
		buildLabel.text	 = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_BUILD_COUNT );	
		buildNum.text	 = nBuildNum + "/" + newBuilding.bNum;		
		imageTexture.gameObject.SetActive (false);
		imageTexture.mainTexture = null;
		
		bool isValidBuild = true;

		// At or over the build cap, the count turns red and building is blocked.
		if (newBuilding.bNum <= nBuildNum) {
			buildNum.color = Color.red;
			isValidBuild = false;
		} 
		if (!building.CanBuild (Singleton<TownManager>.I.Data.basement)) {
			isValidBuild = false;
			this.isValidBasement = false;
		} else {
			this.isValidBasement = true;
		}
		this.levelLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_NEED_LEVEL );
		this.lavelValueLabel.text = lowerBuilding.level.ToString();
		// When the required level is above the player's, the count is shown against one fewer
		// slot. For example, bNum 3 with 1 built shows 1/2, and bNum 1 shows ---.
		if (lowerBuilding.level > Singleton<GlobalDataManager>.I.m_Player.status.level) {
			isValidBuild = false;
			this.isValidLevel = false;
			this.levelLabel.color = Color.red;
			this.lavelValueLabel.color = Color.red;
			int cnt = newBuilding.bNum - 1;
			if (cnt <= 0) {
				this.buildNum.text = "---";
			} else {
				this.buildNum.text = nBuildNum.ToString() + "/" + cnt.ToString();
			}
		} else {
			this.isValidLevel	 = true;
			this.levelLabel.color = Color.white;
			this.lavelValueLabel.color = Color.white;
		}
	
		// The button is enabled only if the cap, basement and level checks all passed.
		if (isValidBuild) {
            disableSprite.gameObject.SetActive (false);
			this.buildButton.collider.enabled = this.buildButton.enabled = true;
		} else {
			disableSprite.gameObject.SetActive (true);
			this.buildButton.collider.enabled = this.buildButton.enabled = false;
		}
	}

	public void Setup( TownModel.BuiltBuildingInfo built, ShopMenu.Category category, int acquisitionOrder, System.Action<GameObject> onNotify )
	{
		buildingId		= built.bId;
		buildingLevel	= built.bLevel;
		BuiltBuilding	= built;
		this.acquisitionOrder	= acquisitionOrder;
		Category		= category;
		onNotifyClick	= onNotify;

		// Storage rows start with one kept copy; AddKeepNum changes the figure afterwards.
		if ( Category == ShopMenu.Category.Storage ){
			buildingKeepNum = 1;
		}
		else{
			buildingKeepNum = 0;
		}

		BuildingModel.Param building = Singleton<GlobalDataManager>.I.buildingMaster[built.bId];
		this.buildingInfo = building.cityBuildlingLevelMasterArr.Find(o => o.bLevel == built.bLevel);
		BuildingCategory	= (Refer.BuildingCategory)building.category;

		this.newObject.SetActive( false );
		this.UpdateNew();
		this.itemTitle.text	= building.name;
		this.itemDetail.text = building.description;

		imageTexture.gameObject.SetActive (false);
		imageTexture.mainTexture = null;
		buildLabel.gameObject.SetActive( true );
		buildNum.gameObject.SetActive( true );
		buildLabel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_BUILD_STOCK );
		buildNum.text = this.buildingKeepNum.ToString ();
		levelLabel.text	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_LV );
		lavelValueLabel.text = built.bLevel.ToString();
		this.lavelValueLabel.color = Color.white;
		// At max level, the MAX text is appended to the level number and the max background is
		// shown.
		if (building.IsMaxLevel (built.bLevel)) {
			this.lavelValueLabel.text += Singleton<MessageManager>.I.GetMessage (Message.Common_msg.CMN_MAX);
			this.objLevelMaxBG.SetActive (true);
		}
		// Built rows are gated only by the basement check, not by count or level.
		isValidBasement = building.CanBuild(Singleton<TownManager>.I.Data.basement);

		if (this.isValidBasement) {
			disableSprite.gameObject.SetActive (false);
			this.buildButton.collider.enabled = this.buildButton.enabled = true;
		} else {
			disableSprite.gameObject.SetActive (true);
			this.buildButton.collider.enabled = this.buildButton.enabled = false;
		}
	}
	private void loadTexture(){

		if (isDispTextureRequest || isDispTexture) return;
		
		this.isDispTextureRequest = true;
		if (buildingInfo != null) {
			// Any earlier hold on the same image for this owner is released before the new async
			// load starts.
			Singleton<ResourceManager>.I.Unload( buildingInfo.GetImagePath(0), this);
			StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( buildingInfo.GetImagePath(0), this,
			                                                       (AssetModel asset) =>{
				// The request flag is cleared before the null check, so a failed load leaves both
				// flags false and the next Update in range tries again.
				this.isDispTextureRequest = false;
				if (asset == null) return;
				Texture2D tex = asset.asset as Texture2D;
				if (this.imageTexture != null) {
					isDispTexture = true;
					this.imageTexture.mainTexture = tex;
					imageTexture.gameObject.SetActive (true);
				}
			})
			);
		}
	}
	private void unloadTexture(){

		if (this.imageTexture != null) {
			imageTexture.gameObject.SetActive (false);
			imageTexture.mainTexture = null;
		}
		// The image is released only if a texture was actually shown; an unfinished request is
		// left to its callback.
		if (isDispTexture && buildingInfo != null) {

			Singleton<ResourceManager>.I.Unload (buildingInfo.GetImagePath (0), this);
		} 
		isDispTexture = false;
	}

	public void AddKeepNum( int keepNumAdd )
	{
		// A negative amount lowers the count; the label is refreshed straight away.
		this.buildingKeepNum += keepNumAdd;
		this.buildNum.text = this.buildingKeepNum.ToString();
	}

	public void UpdateNew()
	{
		// Non-storage rows show the new marker while the save data has no record of the building's
		// save name; an empty save name hides it.
		if( this.Category != ShopMenu.Category.Storage ) {
			string building = UI_BuildingConfirm.GetBuildingItemSaveName( buildingId );
			if( string.IsNullOrEmpty( building ) == true ){
				this.newObject.SetActive( false );
			}
			else if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTownBuilding( building ) == false ) {
				this.newObject.SetActive( true );
			}
			else {
				this.newObject.SetActive( false );
			}
		}
		else {
			// Storage rows compare the current count with the saved count, with negatives treated
			// as 0. A rise saves the new count and shows the marker; otherwise the marker stays as
			// Setup set it.
			int nBuildNum = Singleton<TownManager>.I.GetBuildingCount( buildingId );
			int nBuildNumSave = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetTownBuildingHaveNum( buildingId );
			if ( nBuildNumSave< 0 ){
				nBuildNumSave = 0;
			}
			if ( nBuildNum > nBuildNumSave ){
				Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum( buildingId, nBuildNum );
				this.newObject.SetActive( true );
			}
		}
	}

	public void ShowNewObject(bool isNew)
	{
		this.newObject.SetActive( isNew );
	}

	void Update()
	{
        // The row loads when its combined Y lies strictly inside (dispPosMin, dispPosMax +
        // height), and unloads only once Y is more than 2 * height outside that range. For
        // example, height 100 with the defaults loads inside (-675, 325) and unloads above 525 or
        // below -875, so small scrolls do not reload.
        float tyouseiHeight = this.spriteBG.height * 2;
		float curPosMax = dispPosMax + spriteBG.height * 1;
		float curPosMin = dispPosMin - spriteBG.height * 0;
		float posY = 0;
		posY = this.transform.parent.localPosition.y + this.transform.localPosition.y;

		if( isDispTexture ) {
			if( posY > curPosMax+tyouseiHeight  || posY < curPosMin-tyouseiHeight  ){
				unloadTexture();
			}
		}
		else {
			if( posY < curPosMax  && posY > curPosMin){
				loadTexture();
			
			}
		}
	}

    /// <summary>
    /// Toggles the component; while it is disabled Update stops, so the thumbnail is neither loaded
    /// nor unloaded.
    /// </summary>
    public bool isEnabled
    {
        get { return this.enabled; }
        set { this.enabled = value; }
    }


	void OnButtonBuild()
	{
		// Hands the row's own GameObject to the list so it can tell which row was pressed.
		if( this.onNotifyClick != null ) { this.onNotifyClick( this.gameObject ); }
	}
	void OnButtonWarning()
	{
		// Reasons are checked in order: tutorial lock, then basement, then the build cap when the
		// level is fine, otherwise the level requirement.
		if (isTutorial) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
			                                           Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MENU_WARN_LOCKED));
			
		} else	if (!this.isValidBasement) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
			                                           Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_WARNING_BUILD_INVALID_BASEMENT));
		} else if (this.isValidLevel) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
			                                           Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_WARNING_BUILD_NUM_NOT_KEEP ));
		} else {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
			                                           Singleton<MessageManager>.I.GetMessage( Message.Common_msg.TOWN_WARNING_BUILD_LEVEL ));
		}
	}
	
	private UI_Finger CreateFinger( GameObject parent )
	{
		DestroyFinger();
		// Any earlier finger is destroyed first, then the prefab is parented to the button with
		// unit scale and zero offset.
		GameObject resObj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/UI_Finger"));
		resObj.transform.parent			= parent.transform;
		resObj.transform.localScale		= Vector3.one;
		resObj.transform.localPosition	= Vector3.zero;
		m_Finger = resObj.GetComponent<UI_Finger>();
		return m_Finger;
	}
	
	// ------------------------------------------------------------------------------------------
	private void DestroyFinger()
	{
		if( m_Finger != null ) {
			Destroy( m_Finger.gameObject );
			m_Finger = null;
		}
	}
	
	// ------------------------------------------------------------------------------------------
	public void SetTutorialEnable( bool bEnable )
	{
		//----------------------
		// チュートリアル中はボタン
		// の入力を制限しなければならない
		isTutorial = bEnable;
		// Only the row with buildingId 18 stays usable and gets the pointer finger; every other
		// row is locked. Turning the tutorial off only removes the finger and leaves the buttons
		// as they were.
		if( bEnable == true ) {
			if( buildingId == 18 ) {
				CreateFinger(buildButton.gameObject);
			}
			else {
				DestroyFinger();
				newObject.SetActive( false );
				disableSprite.gameObject.SetActive (true);
				this.buildButton.collider.enabled = this.buildButton.enabled = false;
			}
		}
		else {
			DestroyFinger();
		}
	}
	// ------------------------------------------------------------------------------------------
}
