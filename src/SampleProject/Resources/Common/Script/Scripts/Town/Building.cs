/*
 * Drives one placeable town structure. It runs a small state machine (idle, construction,
 * completion), builds and recolours a 3D model from a prefab, keeps the building on a grid field,
 * and shows screen-space widgets: a construction gauge, a production icon and notification
 * balloons. Awake creates the gauge and enters Idle. Update and LateUpdate then tick the state,
 * the production display, the balloons, the eased position and the gauge placement every frame. A
 * move session runs from OnMoving, through gesture-driven SetPosition calls, to OnMovingEnd, which
 * rebuilds the model from a saved clone and sends a placement request through TownManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class Building : StageObject
{
	public const int BUILD_TICKET_ENABLE_COUNT = 1;
	/// <summary>
	/// IsProhibitUseBuildTimeShortenTicket compares against this level: a building still in startup
	/// at this level or below cannot use the shortening ticket.
	/// </summary>
	public const int BUILD_TICKET_DISABLE_USE_LEVEL = 1;
	/// <summary>
	/// UpdateProgressObjectTransform multiplies this by progressOffset (down * 0.2), which gives an
	/// offset of 10 world units upward from the model position for the gauge anchor.
	/// </summary>
	protected const float	progressHeight = -50f;							//ゲージ表示高さ
	/// <summary>
	/// UpdateProduction picks one of these as the icon threshold. When the storage cap is 50 or
	/// less, the icon appears from 10 upward; for any larger cap it appears only from 50.
	/// </summary>
	private const int SHOW_PRODUCTION_ICON_VAL_MIN = 10;
	private const int SHOW_PRODUCTION_ICON_VAL_MAX = 50;

	/// <summary>
	/// ビルディング状態
	/// </summary>
	public enum State
	{
		/// <summary>
		/// The code casts StateContext.CurrentState.GetID() to this enum and compares the result
		/// with these members, so each value must equal the ID that its state object reports.
		/// </summary>
		Idle = 0,		// 何も無く停止入力待受状態
		Construction,	// 建設状態
		ConstructionComplete,	// 建設完了状態
		Selecting,		// 選択中
		Destroy,		// 削除状態
		Max
	}

	/// <summary>
	/// Data.bId and Info.bId are cast to this enum for comparison, so each member must hold its
	/// building's master ID. Casting an ID that has no member here yields an unnamed value, not
	/// Unknown.
	/// </summary>
	public enum Type{
		FloorCityBases			= 000,
		Restaurant				= 001,
		Spa						= 002,
		Inn						= 003,
		Armory					= 004,
		Shop					= 005,
		SwordLaboratory			= 006,
		GlobeLaboratory			= 007,
		SpearLaboratory			= 008,
		AxeLaboratory			= 009,
		BowLaboratory			= 010,
		RodLaboratory			= 011,
		SwordTrainingCenter		= 012,
		GlobeTrainingCenter		= 013,
		SpearTrainingCenter		= 014,
		AxeTrainingCenter		= 015,
		BowTrainingCenter		= 016,
		MagicTrainingCenter		= 017,
		GoldMine				= 018,
		Bank					= 019,
		House					= 022,
		Obstacle				= 023,
		SoleMine				= 024,
		MissionBoard			= 042,
		ExploreEntrance			= 043,
		Museum					= 045,
		BasementEntrance		= 046,
		BasementCityBases		= 047,
		ExploreBoard			= 048,
		MuseumBasement			= 098,
		MuseumProjecter			= 099,
		MuseumExit				= 100,
		Gallery					= 112,
		GalleryBasementNext		= 113,
		GalleryBasementPre		= 114,
		JukeBox					= 126,
		EvolveTree				= 128,
		AlbumBuilding			= 142,
		Projector				= 153,
		AlbumBuilding2_unuse	= 154,
		AlbumBuilding2			= 155,
		EquipmentWarehouse		= 157,
		JewelGenerator			= 158,
		ExplorationNote			= 175,
		AlbumBuilding3			= 193,
		CharaAlbum1				= 2114,
		CharaAlbum2				= 2115,
		CharaAlbum3				= 2116,
		TradingCardAlbum		= 11470000,
		
		Unknown					= -1
	}

	/// <summary>
	/// OnMoving sets this and OnMovingEnd reads it to choose which server request to send. None
	/// means no move session is active, and the touch handlers and the LateUpdate footprint
	/// colouring do nothing unless the mode is something else.
	/// </summary>
	public enum MoveMode
	{
		None,
		ConstructMove,			// 建設時移動
		ConstructCrystalMove,	// 水晶屋への建設時移動
		BuildingMove,			// 建物移動
		StorageMove,			// 倉庫引っ越し
	}

	/// <summary>
	/// These shaders are assigned in the inspector. selectAreaShader paints the footprint quads.
	/// The building shaders are swapped onto materials by name pattern when the model is created,
	/// moved or recoloured.
	/// </summary>
	[SerializeField]
	protected Shader	selectAreaShader = null;
	[SerializeField]
	protected Shader	defaultBuildingShader = null;
	[SerializeField]
	protected Shader	selectBuildingShader = null;
	[SerializeField]
	protected Shader	shadowBuildingShader = null;

	/// <summary>
	/// Holds the result of comparing the stored amount with capacity. ChengeSaving turns it into
	/// the visibility of the model's accumulation child objects.
	/// </summary>
	enum AccumulateType
	{
		None,
		Half,
		Full,
	}

	//=========
	//== データ
	//=========
	public int Level{ get; set; } //街レベル
	/// <summary>
	/// The footprint is measured in grid cells. Each cell spans 2 world units, which is why the
	/// code so often uses GridX * 2 and GridZ * 2.
	/// </summary>
	public int GridX{ get; set; } // 施設の横幅
	public int GridZ{ get; set; } // 施設の縦幅
	/// <summary>
	/// SetPosition stores these cell indexes, and GetFieldPosition converts them to world
	/// coordinates.
	/// </summary>
	public int PosX{ get; set; } // 基板X位置
	public int PosZ{ get; set; } // 基盤Z位置
	public int useCarpenterNum{ get; set; }	// 建築した職人数(通信終了後は、設定前の数値になっている)
	/// <summary>
	/// Holds the last amount computed by UpdateProduction. UpdateProduction re-evaluates the icon
	/// and visuals only when a fresh value differs from this one. GetProductionEffect refuses to
	/// collect while it is zero or less.
	/// </summary>
	public int ProductionValue{ get; set; } // 収集額表示

	public MoveMode MoveStateMode{get{ return moveStateMode; }}

	/// <summary>
	/// Stays None outside a move session. OnMovingEnd resets it only after it has chosen its branch
	/// from this value.
	/// </summary>
	MoveMode moveStateMode = Building.MoveMode.None;

	/// <summary>
	/// OnMoving saves the cell here so that a cancelled move can snap back in OnMovingEnd.
	/// </summary>
	int prevMovePosX = 0;
	int prevMovePosZ = 0;
	/// <summary>
	/// The coloured footprint quad shown during a move. LateUpdate repaints it green or red each
	/// frame from TownManager.IsEnablePlacement.
	/// </summary>
	GameObject moveRectArea = null;
	/// <summary>
	/// Holds the difference between the building origin and the touched ground point at touch-down.
	/// OnTouch adds it back, so the building keeps its grip offset instead of jumping its origin
	/// under the finger.
	/// </summary>
	Vector3 moveOffsetPos = Vector3.zero;
	bool isMoveDragging = false;
	/// <summary>
	/// positionLT is the target world position written by SetPosition. UpdatePosition snaps it to
	/// even coordinates, copies it to positionEnd and eases the transform toward it.
	/// </summary>
	Vector3 positionLT = Vector3.zero;
	Vector3 positionEnd = Vector3.zero;
	/// <summary>
	/// rotationY eases toward rotationYEnd through Mathf.LerpAngle in every UpdatePosition call,
	/// whether or not a move is active.
	/// </summary>
	public float rotationY = 0;
	public float rotationYEnd = 0;

	/// <summary>
	/// OnMovingEnd takes its construction-placement branch when this is true. While it is true,
	/// GetProductionValue counts only the two construction states, IsConstruction returns true and
	/// the gauge follows the model.
	/// </summary>
	public bool isStartup = false;//起動しているか？
	/// <summary>
	/// Set while CoroutineCreateModelObject waits for its prefab. OnSelect and both multi-storage
	/// handlers return early while it is true.
	/// </summary>
	bool isCreateModel = false;

	/// <summary>
	/// AddCharacter fills this list. ReleaseCarpenters sends every entry back and then clears it.
	/// </summary>
	List<Character> characters = new List<Character>();//探索中キャラ
	public List<Character> Characters{ get{ return characters; } }

	protected GameObject modelObject = null;
	public GameObject ModelObject {
		get{ return this.modelObject; }
	}
	protected Vector3 progressOffset = Vector3.down * 0.2f;
	public GameObject ProgressObject {
		get;
		private set;
	}
	public UISlider ProgressSlider {
		get;
		private set;
	}
	public UILabel ProgressLabel {
		get;
		private set;
	}

	/// <summary>
	/// These UI objects are parented under the FieldPanel, not under the building, so destroying
	/// the building does not remove them and OnDestroy destroys each one explicitly.
	/// </summary>
	protected GameObject productionValueIconObject = null;
	protected ProductionValueIcon productionValueIcon = null;
	protected GameObject townMissionBalloonObject = null;
	protected TownMissionBalloon townMissionBalloon = null;
	protected GameObject exploreBalloonObject = null;			// エクスプローラー
	protected ExploreBalloon exploreBalloon = null;				// エクスプローラー
	protected GameObject tradeBalloonObject = null;				// 交易所
	protected TradeBalloon tradeBalloon = null;					// 交易所
	protected TownBalloonBase balloonBase = null;				// 共通風船ベース

	protected GameObject townAddValueObject = null;
	protected UI_TownAddValue townAddValue = null;

	/// <summary>
	/// Info is the per-instance record for this building (status, spend time, models). Data is the
	/// shared master row (category, resource type, per-level entries).
	/// </summary>
	public TownModel.BuiltBuildingInfo Info{ get; set; } // 建物情報
	public BuildingModel.Param Data{ get; set; } // マスター情報

	Refer.TownDirectionType	directionType;
	public Refer.TownDirectionType DirectionType{
		get{
			return directionType;
		}
		set{
			directionType = value;
		}
	}
	bool		_isUpdateDirectionType = false;
	public bool IsUpdateDirectionType {
		get{
			return _isUpdateDirectionType;
		}
		set{
			_isUpdateDirectionType = value;
		}
	}
	public TownMasterModel.UnionInfo UnionInfo{ get; set; } // 合成情報
	public TownMasterModel.TradeShopInfo trade_shop_info{ get; set; } // 交易所情報

	public System.DateTime ConstructStartTime { get; set; } // 建物作成開始時間

	/// <summary>
	/// GetProductionValue measures elapsed time from this point and adds it to Info.spendTime.
	/// ResetProductionTime sets it to now.
	/// </summary>
	public System.DateTime ProductionStartTime { get; set; }

	public string balloonTexturePath{get; set;}

	Logo completeLogo = null;
	/// <summary>
	/// Besides gating drag placement, this makes UpdatePosition move the transform and hides the
	/// trade and common balloons.
	/// </summary>
	bool isMoving = false;//動かし中か？

	/// <summary>
	/// Set back to true on each OnSelect. It is cleared when the CommonAction branch plays a voice
	/// or motion.
	/// </summary>
	public bool isPlaySelectSE = true;
	/// <summary>
	/// OnSelectMultiStorage creates the storage panel and its footprint quad, and
	/// OffSelectMultiStorage removes them.
	/// </summary>
	GameObject m_townStorageCheckObj = null;
	UI_TownStorageCheck m_townStorageCheck = null;
	GameObject m_storageRectArea = null;
	/// <summary>
	/// An inactive clone of the model, taken at the start of a move before the selection shader is
	/// applied. OnMovingEnd rebuilds the model from it with the original materials.
	/// </summary>
	GameObject tempModelObject = null;

	/// <summary>
	/// The gauge is built only when a UIManager exists, so without one ProgressObject stays null
	/// and SwitchProgressObjectActive returns early. The state machine is always created and
	/// entered in Idle.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if(Singleton<UIManager>.IsValid()){
			this.ProgressObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_ConstructionGauge")) as GameObject;
			this.ProgressObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
			this.ProgressObject.transform.localScale = Vector3.one;
			this.ProgressSlider = this.ProgressObject.GetComponent<UISlider>();
			this.ProgressSlider.value = 0f;
			this.ProgressLabel = this.ProgressObject.transform.Find("Label").GetComponent<UILabel>();
			this.ProgressObject.SetActive(false);
		}
	
		this.StateContext = new StateContext<Building>();
		this.StateContext.SetState(new BuildingStateIdle(this), true);
	}

	/// <summary>
	/// Gestures are unhooked first so a dying building stops receiving static touch callbacks. Then
	/// every UI object created under the FieldPanel is destroyed, because those objects are not
	/// children of this GameObject.
	/// </summary>
	protected override void OnDestroy ()
	{
		if(Singleton<TownManager>.IsValid()){
			Singleton<TownManager>.I.ResetArrows();
			Singleton<TownManager>.I.SetArrowsEnable(false);
		}
		// Gesture events are static, so a handler left subscribed would keep calling into this
		// destroyed component.
		this.ClearGesture();
		this.DestroyModelObject();
		if (null != this.ProgressObject)
		{
			Destroy(this.ProgressObject);
			this.ProgressObject = null;
		}

		if (null != this.productionValueIconObject)
		{
			Destroy(this.productionValueIconObject);
			this.productionValueIconObject = null;
		}


		if (null != this.townAddValueObject)
		{
			Destroy(this.townAddValueObject);
			this.townAddValueObject = null;
		}

		if(null != townMissionBalloonObject)
		{
			Destroy(townMissionBalloonObject);
			townMissionBalloonObject = null;
		}

		if(null != exploreBalloonObject)
		{
			Destroy(exploreBalloonObject);
			exploreBalloonObject = null;
		}

		if(null != tradeBalloonObject)
		{
			Destroy(tradeBalloonObject);
			tradeBalloon = null;
		}

		if (null != balloonBase) {
			Destroy(balloonBase.gameObject);
			balloonBase = null;
		}

		this.OffSelectMultiStorage();

		if(null != moveRectArea){
			Destroy(moveRectArea);
			moveRectArea = null;
		}

		base.OnDestroy();
	}

	protected override void Start ()
	{
		base.Start();

	}

	/// <summary>
	/// The frame order is: the base update (category 5 only), the state tick, the production
	/// display once a model exists, each balloon that was created, and finally position easing.
	/// </summary>
	protected override void Update ()
	{
		// base.Update runs only when Data is set and its category equals 5. Everything after this
		// block runs whether or not Data is set.
		if(Data!=null)
		{
			if(Data.category == 5)	//建物以外は更新しない
				base.Update();
		}

		if (null != this.StateContext) {
			this.StateContext.Update();
		}
		
		if(this.modelObject != null)
		{
			// Only resource types 1 and 2 run UpdateProduction. A model exists only after
			// CreateModelObject has read Data.resourceType, so Data is set whenever this line is
			// reached.
			if(Data.resourceType == 1 || Data.resourceType == 2)
				this.UpdateProduction();
		}

		if(null != this.townMissionBalloon)
		{
			this.UpdateTownMissionBalloon();
		}

		if(null != exploreBalloon)
		{
			UpdateExploreBalloon();
		}

		if(null != tradeBalloon)
		{
			UpdateTradeBalloon();
		}

		if (null != balloonBase) {
			UpdateCommonBalloon();
		}

		// A rate of 0.8 covers 80 percent of the remaining distance each frame; from 10 units away
		// the gap shrinks to 2, then 0.4. With force false the transform moves only while a move
		// is active.
		UpdatePosition(0.8f, false);
	}

	protected override void LateUpdate()
	{
		if(Data!=null)
		{
			if(Data.category == 5)	//建物以外は更新しない
				base.LateUpdate();
		}


		// The footprint is repainted each late frame so its colour follows the latest drag
		// position: green where TownManager allows placement, red elsewhere.
		if (Building.MoveMode.None != this.moveStateMode && null != this.moveRectArea) {
			if (true == Singleton<TownManager>.I.IsEnablePlacement(this)) {
				this.moveRectArea.renderer.material.color = Color.green;
			} else {
				this.moveRectArea.renderer.material.color = Color.red;
			}
		}

		// The gauge is placed in LateUpdate, after this frame's state and position updates, and
		// only while the building is in startup.
		if (null != this.modelObject && this.isStartup)
		{
			this.UpdateProgressObjectTransform();
		}


	}

	/// <summary>
	/// Projects the model's anchor point through the 3D camera into viewport space, then back out
	/// through the 2D UI camera, so the gauge sits over the building on screen.
	/// </summary>
	protected void UpdateProgressObjectTransform()
	{
		TownCamera cameraControl = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
		Polar	mode_polar = cameraControl.GetCurrentModePolar();
		// Beyond half the maximum camera distance, the gauge shrinks in inverse proportion to
		// distance. At d equal to the full kMaxDistance the scale is kMaxDistance / 2 /
		// kMaxDistance = 0.5.
		if(TownCamera.kMaxDistance / 2f < mode_polar.d) {
			float	scale = TownCamera.kMaxDistance / 2f / mode_polar.d;
			this.ProgressObject.transform.localScale = new Vector3(scale, scale);
		}
		else {
			this.ProgressObject.transform.localScale = Vector3.one;
		}
		Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(this.transform.position + this.modelObject.transform.localPosition + (this.progressOffset * progressHeight));
		// A point behind the 3D camera gets a negative viewport z. Its x and y are negated before
		// the 2D conversion.
		if (0f > pos.z)
		{
			pos.x *= -1;
			pos.y *= -1;
		}
		pos = Singleton<CameraManager>.I.root2D.camera.ViewportToWorldPoint(pos);
		// z is zeroed so the gauge lies on the UI plane instead of at the depth the 2D camera
		// conversion produced.
		pos.z = 0f;
		this.ProgressObject.transform.position = pos;
	}

	public void SwitchProgressObjectActive(bool _isActive)
	{
		// The second condition evaluates as (true == activeInHierarchy) == _isActive. It therefore
		// returns when the gauge already has the requested state, and also returns when no gauge
		// was created.
		if (null == this.ProgressObject	||
			true == this.ProgressObject.activeInHierarchy == _isActive) {
			return ;
		}
		this.ProgressObject.SetActive(_isActive);
	}

	/// <summary>
	/// A nonzero currentModelNo selects the alternate model the player switched to, taken from
	/// Info.models. Otherwise the model comes from the master entry for the current level. Both
	/// paths pass the ship theme order so that a themed variant can be chosen.
	/// </summary>
	public string GetModelId()
	{
		BuildingModel.BuildingInfo tempParam;

		string modelNo;

		if(Info.currentModelNo != 0)
		{
			TownModel.ChangeModel model =  Info.models.Find(
				delegate(TownModel.ChangeModel a) {
				return (a.modelChangeNo == Info.currentModelNo);
			});

			modelNo = BuildingModel.BuildingInfo.GetModelId(model.modelId, model.themeTimeIds, Singleton<TownManager>.I.Data.shipThemeOrder);
		}
		else
		{
			tempParam = Data.cityBuildlingLevelMasterArr.Find(
				delegate(BuildingModel.BuildingInfo o) {
					return (o.bLevel == Level);
				});
			modelNo = tempParam.GetModelId(Singleton<TownManager>.I.Data.shipThemeOrder);
		}
		return modelNo;
	}

	/// <summary>
	/// The prefab is loaded synchronously, and a prefab that cannot be loaded throws an exception
	/// rather than leaving the building without a model.
	/// </summary>
	public void CreateModelObject(string path, bool useDirection)
	{
		// リソースロード
		var prefab = (Singleton<ResourceManager>.I.Load(Singleton<TownManager>.I.GetPrefabPath(path)) as GameObject);
		if (null == prefab) {
			throw new System.Exception();
		}
		this.CreateModelObject(prefab, useDirection);
	}

	public void CreateModelObjectAsync(string path, bool useDirection, System.Action<GameObject> onComplete = null)
	{
		StartCoroutine(this.CoroutineCreateModelObject(path, useDirection, onComplete));
	}

	/// <summary>
	/// isCreateModel stays true until the load callback runs, which blocks selection in the
	/// meantime. If TownManager is gone or suspended when the prefab arrives, no model is built and
	/// onComplete is not called.
	/// </summary>
	public IEnumerator CoroutineCreateModelObject(string path, bool useDirection, System.Action<GameObject> onComplete = null)
	{
		isCreateModel = true;
		yield return StartCoroutine(Singleton<TownManager>.I.LoadAsyncPrefab(path, (System.Action<GameObject>)(prefab =>{
			if (null == prefab)
			{
				throw new System.Exception();
			}

			// The callback can run after the town has been torn down or suspended, so the
			// singleton is checked again here before anything is instantiated.
			if(false == Singleton<TownManager>.IsValid() ||
			   true == Singleton<TownManager>.I.IsSuspend)
			{
				isCreateModel = false;
				return;
			}

			this.CreateModelObject(prefab, useDirection);
			isCreateModel = false;

			if(onComplete != null)
			{
				onComplete(this.modelObject);
			}
			return;

		})));
		yield break;
	}

	/// <summary>
	/// Money and Soul producers get a production icon and a floating add-value label. Both are
	/// created once and reused across later model rebuilds; any other resource type destroys them.
	/// The old model is destroyed before the new one is started, so only one model is ever parented
	/// here.
	/// </summary>
	private void CreateModelObject(GameObject prefab, bool useDirection)
	{
		//収集物専用アイコン
		Refer.BuildingResourceType type = (Refer.BuildingResourceType)this.Data.resourceType;
		
		if (type == Refer.BuildingResourceType.Money ||
		    type == Refer.BuildingResourceType.Soul)
		{
			if (null == this.productionValueIconObject)
			{
				this.productionValueIconObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_ProductionValueIcon")) as GameObject;
				this.productionValueIconObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
				this.productionValueIconObject.transform.localScale = Vector3.one;
				this.productionValueIcon = this.productionValueIconObject.GetComponent<ProductionValueIcon>();
				
				if(type == Refer.BuildingResourceType.Soul)
				{
					this.productionValueIcon.SetSoulIcon();
				}
				else
				{
					this.productionValueIcon.SetGoldIcon();
				}
				this.productionValueIconObject.SetActive(false);
			}
			
			if (null == this.townAddValueObject)
			{
				this.townAddValueObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownAddValue")) as GameObject;
				this.townAddValueObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
				this.townAddValueObject.transform.localPosition = Vector3.zero;
				this.townAddValueObject.transform.localScale = Vector3.one;
				this.townAddValueObject.transform.localRotation = Quaternion.identity;
				this.townAddValue = this.townAddValueObject.GetComponent<UI_TownAddValue>();
				this.townAddValueObject.SetActive(false);
			}
		}
		else
		{
			if (null != this.productionValueIconObject)
			{
				Destroy(this.productionValueIconObject);
				this.productionValueIconObject = null;
			}
			
			if (null != this.townAddValueObject)
			{
				Destroy(this.townAddValueObject);
				this.townAddValueObject = null;
			}
		}
			
		// 生成済みモデル破棄
		this.DestroyModelObject();

		// The new model is built in a coroutine so that a tweening prefab can be stopped and given
		// a frame before it is cloned.
		StartCoroutine(this.CreateModelObjectAfter(prefab, useDirection));
	}

	private IEnumerator CreateModelObjectAfter(GameObject prefab, bool useDirection)
	{
		// Half the footprint in world units equals GridX. A 3 by 2 building gets its model at
		// local (3, 0, 2), centred on a footprint whose corner is the transform origin.
		float halfGridX = this.GridX * 2 * 0.5f;
		float halfGridZ = this.GridZ * 2 * 0.5f;

		// モーション停止
		if (null != prefab.GetComponent<iTween>()) {
			// Stopping the tween and waiting for the end of the frame keeps a mid-animation scale
			// or position from being copied into the instance.
			iTween.Stop(prefab);
			yield return new WaitForEndOfFrame();
		}

		// モデル生成
		this.modelObject = (GameObject)Object.Instantiate(prefab);
		this.modelObject.transform.parent = this.transform;
		this.modelObject.transform.position = Vector3.zero;
		this.modelObject.transform.localPosition = new Vector3(halfGridX, 0f, halfGridZ);
		this.modelObject.transform.localScale = Vector3.one;
		this.modelObject.transform.localRotation = Quaternion.identity;

		// インスタンス生成した際の後処理を行う
		this.OnInstantiateModel();

		if (true == useDirection)
		{
			// モデルオブジェクトの回転処理
			this.RotateModelObject();
		}

		// Shaders are set on sharedMaterials, which changes the material assets and so affects
		// every renderer that uses them. Shadow materials are tested first because names
		// containing 'bld_mat_sha_' also contain 'bld_mat_'.
		foreach (Renderer r in this.GetComponentsInChildren<Renderer>())
		{
			foreach (Material m in r.sharedMaterials)
			{
				if (-1 != m.name.IndexOf("bld_mat_sha_"))
				{
					m.shader = this.shadowBuildingShader;
				}
				else if (-1 != m.name.IndexOf("bld_mat_") ||
					-1 != m.name.IndexOf("deco_") ||
					(m.name.StartsWith("bld_") && m.name.EndsWith("_opa")))
				{
					m.shader = this.defaultBuildingShader;
				}
			}
		}

		int themeOrder = Singleton<TownManager>.I.Data.shipThemeOrder;
		// The town colour is applied unless the prefab is the variant for the current theme. With
		// themeOrder 3, a prefab named 'x_3' stays white while 'x' is tinted; themeOrder 0 always
		// tints.
		bool isChangeColor = themeOrder == 0 || !prefab.name.EndsWith("_" + themeOrder);

		// メタリック
		Shader metalicShader = Shader.Find("Custom/Building/Metalic");
		foreach (Renderer r in this.modelObject.GetComponentsInChildren<Renderer>())
		{
			foreach (Material m in r.sharedMaterials)
			{
				// A metallic decoration falls back to the default shader tinted with the town
				// colour only when tinting applies and the metallic shader is disabled. Otherwise
				// it gets the metallic shader with a white base colour.
				if (metalicShader != null &&  m.name.StartsWith("decometalic_") && m.name.EndsWith("_mat")) {
					if(isChangeColor && !Singleton<TownManager>.I.Data.enableMetalicShader){
						m.shader = this.defaultBuildingShader;
						m.SetColor("_Color", Singleton<TownManager>.I.buildingColor);
					}else{
						// 一旦オリジナルシェーダをアタッチし、カスタムカラーに含まれるシェーダパラメータを設定する
						m.shader = metalicShader;
						m.SetColor("_Color" , Color.white);
					}
				}
				
				// Body, decoration and vertex-colour materials receive the town colour, or white
				// for a theme-matched prefab, so that the shader's own colour shows unchanged.
				if (-1 != m.name.IndexOf("bld_mat_") ||
				    -1 != m.name.IndexOf("deco_") ||
				    -1 != m.name.IndexOf("Vcolor_") ||
				   (m.name.StartsWith("bld_") && m.name.EndsWith("_opa")))
				{
					if(isChangeColor){
						m.SetColor("_Color", Singleton<TownManager>.I.buildingColor);
					}else{
						m.SetColor("_Color", Color.white);
					}
				}
			}
		}
				// Every child, including the new model, is put back on the StageObject layer. This
				// undoes the 3DEffectFront layer that OnMovingAfter assigns during a move.
				foreach (Transform t in this.transform.GetComponentsInChildren<Transform>())
				{
					t.gameObject.layer = LayerMask.NameToLayer("StageObject");
				}
	}

	/// <summary>
	/// Returns without effect when no model exists, so it can be called before any model was built
	/// and during teardown.
	/// </summary>
	public void DestroyModelObject()
	{
		if (null == this.modelObject)
		{
			return;
		}

		Destroy(this.modelObject);
		this.modelObject = null;
	}

	/// <summary>
	/// A hook for subclasses. It is called after the model is instantiated and positioned, but
	/// before rotation and shader setup.
	/// </summary>
	public virtual void OnInstantiateModel()
	{
	}

	/// <summary>
	/// Maps direction types Type0 to Type3 to 0, 90, 180 and 270 degrees about Y. Any other value
	/// leaves the current rotation unchanged.
	/// </summary>
	public void RotateModelObject()
	{
		if (null == this.modelObject)
		{
			return;
		}

		switch (this.directionType)
		{
			case Refer.TownDirectionType.Type0:
				this.modelObject.transform.localRotation = Quaternion.identity;
				break;
			case Refer.TownDirectionType.Type1:
				this.modelObject.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
				break;
			case Refer.TownDirectionType.Type2:
				this.modelObject.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
				break;
			case Refer.TownDirectionType.Type3:
				this.modelObject.transform.localRotation = Quaternion.Euler(0f, 270f, 0f);
				break;
		}
	}

	public void UpdatePosition(float rate, bool force)
	{

		// Rotation easing runs before the early return, so it continues even when the building is
		// not being moved.
		if(rotationY != rotationYEnd)
		{
			rotationY = Mathf.LerpAngle(rotationY,rotationYEnd,rate);
		}

		// Outside a move session, and without force, the transform is left alone. SetPosition with
		// bLerp false sets the transform directly instead.
		if (false == force && false == this.isMoving)
		{
			return;
		}

		// Snaps the target to even world coordinates with ceil, halve, floor and double. x = 3.2
		// becomes 4, 2, 2, 4; x = 5 becomes 5, 2.5, 2, 4; x = -3 becomes -3, -1.5, -2, -4.
		this.positionLT = new Vector3(Mathf.Floor(Mathf.Ceil(this.positionLT.x) * 0.5f), 0f, Mathf.Floor(Mathf.Ceil(this.positionLT.z) * 0.5f)) * 2f;
		this.positionEnd = this.positionLT;

		// Lerp covers the fraction rate of the remaining gap on each call. With rate 1 the
		// building lands on the target at once.
		this.transform.position = Vector3.Lerp(this.transform.position, this.positionEnd, rate);
	}

	/// <summary>
	/// Every material except those whose names contain '_sha_' gets the unlit mobile shader that
	/// supports lightmaps, which Shader.Find looks up by name.
	/// </summary>
	public override void SetupDefaultShader()
	{
		foreach (Renderer r in this.GetComponentsInChildren<Renderer>())
		{
			foreach (Material m in r.sharedMaterials)
			{
				if (-1 != m.name.IndexOf("_sha_")) continue;
				m.shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
			}
		}
	}

	/// <summary>
	/// Every material except those whose names contain '_sha_' gets CharacterManager's outline
	/// shader with a white outline colour.
	/// </summary>
	public override void SetupTargetShader()
	{
		foreach (Renderer r in this.GetComponentsInChildren<Renderer>())
		{
			foreach (Material m in r.sharedMaterials)
			{
				if (-1 != m.name.IndexOf("_sha_")) continue;
				m.shader = Singleton<CharacterManager>.I.outlineShader;
				m.SetColor("_OutlineColor", Color.white);
			}
		}
	}

	#region State
	private void SetState(BuildingStateBase state)
	{
		this.StateContext.SetState(state, true);
	}

	/// <summary>
	/// 建設開始.
	/// </summary>
	public void OnConstruction(bool isWorking = false)
	{
		// A repeat call returns here, so an active construction state is not replaced by a fresh
		// one.
		if (this.StateContext.CurrentState is BuildingStateConstruction)
		{
			return;
		}


		BuildingStateConstruction bsc = new BuildingStateConstruction(this);
		// IsWorking is set on the new state object before it is installed.
		bsc.IsWorking = isWorking;

		this.SetState(bsc);

		Singleton<TownManager>.I.RefreshTownInfo();
	}

	/// <summary>
	/// 建設完了.
	/// </summary>
	public void OnConstructionComplete(bool bNow = false)
	{
		if (this.StateContext.CurrentState is BuildingStateConstructionComplete)
		{
			return;
		}

		BuildingStateConstructionComplete bscc = new BuildingStateConstructionComplete(this);
		this.SetState(bscc);
		
		Singleton<TownManager>.I.RefreshTownInfo();
		
		// Carpenters are sent back only after the completion state is installed and town info has
		// been refreshed.
		this.ReleaseCarpenters();

		// bNow marks the completion state as skipped and immediately runs its selection handler.
		if (bNow)
		{
			bscc.Skip = true;
			bscc.OnSelect();
		}
	}

	/// <summary>
	/// Each carpenter's controller is cast to TownCarpenterController and told to return to the
	/// city base. The list is then cleared so the same characters are not released twice.
	/// </summary>
	public void ReleaseCarpenters()
	{
		int _charactersCnt = this.Characters.Count;

		if (_charactersCnt < 1)
		{
			return;
		}

		for (int i = 0; i < _charactersCnt; ++i)
		{
			// An explicit cast, so a controller of another type throws an exception; a null
			// controller is skipped.
			TownCarpenterController _carpenterController = (TownCarpenterController)this.Characters[i].controller;
			if (null != _carpenterController)
			{
				_carpenterController.ReturnBackCityBase();
			}
		}
		
		this.ClearCharacters();
	}
	
	/// <summary>
	/// 選択時の処理を実行します.
	/// </summary>
	public void OnSelect()
	{
		// Selection is ignored while a model is loading, since the scale tween below needs
		// ModelObject.
		if(isCreateModel)
			return;

		this.isPlaySelectSE = true;

		// Only a built building, judged by its status and the town's room max number, whose level
		// entry has the CommonAction category plays a random voice and a one-shot motion. Only
		// that branch clears isPlaySelectSE.
		if (null != this.Info &&
			true == BuiltBuildingModel.IsBuilt((BuiltBuildingModel.Status)this.Info.status, Singleton<GlobalDataManager>.I.m_Player.town.roomMaxNo))
		{
			BuildingModel.BuildingInfo info = this.GetBuildingInfo();
			switch ((Refer.TownBuildingAction)info.assetCategory)
			{
				case Refer.TownBuildingAction.CommonAction:
					if(m_VoiceList.Count>0)
					{
						m_AudioSource.Stop();
						Singleton<SoundManager>.I.PlayVoice(m_VoiceList[UnityEngine.Random.Range(0, m_VoiceList.Count)],m_AudioSource);
					}
					if(m_MotionList.Count>0)
					{
						// Stopping by name before restarting cancels a motion still in progress,
						// so rapid taps restart the sequence instead of stacking coroutines.
						StopCoroutine("OneshotAnimationRoutine");
						StartCoroutine("OneshotAnimationRoutine");
					}
					this.isPlaySelectSE = false;
					break;
			}
		}
		// The model drops to 0.9 scale and springs back to 1 over 0.5 seconds with easeOutBack.
		this.ModelObject.transform.localScale = Vector3.one * 0.9f;
		iTween.ScaleTo(ModelObject.gameObject,iTween.Hash("scale",Vector3.one,"time",0.5f,"islocal",true,"easetype",iTween.EaseType.easeOutBack));
		
		// What selection does beyond this feedback is decided by the current state object.
		BuildingStateBase state = (BuildingStateBase)this.StateContext.CurrentState;
		state.OnSelect();

	}

	
	/// <summary>
	/// マルチストレージ施設表示.
	/// </summary>
	public void OnSelectMultiStorage()
	{
		// Creates the storage check panel and a green footprint quad that matches the model's
		// rotation. It does not check whether a panel already exists, so OffSelectMultiStorage is
		// expected to run between two calls.
		if(isCreateModel)
			return;

		this.isPlaySelectSE = true;

		this.m_townStorageCheckObj = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownStorageCheck")) as GameObject;
		this.m_townStorageCheckObj.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
		this.m_townStorageCheckObj.transform.localScale = Vector3.one;
		this.m_townStorageCheck = this.m_townStorageCheckObj.GetComponent<UI_TownStorageCheck>();
		this.m_townStorageCheckObj.SetActive(false);
		
		this.m_townStorageCheck.SetUp(this);
		this.m_townStorageCheck.Show(true);


		float halfGridX = this.GridX * 2 * 0.5f;
		float halfGridZ = this.GridZ * 2 * 0.5f;
		
		this.m_storageRectArea = (GameObject)Instantiate(Resources.Load("Common/Prefabs/RectArea"));
		this.m_storageRectArea.transform.parent = this.transform;
		// A scale of GridX * 2 by GridZ * 2 covers the footprint in world units. The local
		// position at half that size centres the quad, and y 0.1 lifts it just above the ground.
		this.m_storageRectArea.transform.localScale = new Vector3(this.GridX * 2, 1f, this.GridZ * 2);
		this.m_storageRectArea.transform.localRotation = this.modelObject.transform.localRotation;
		this.m_storageRectArea.transform.localPosition = new Vector3(halfGridX, 0.1f, halfGridZ);
		this.m_storageRectArea.renderer.material = this.m_storageRectArea.renderer.sharedMaterials[0];
		this.m_storageRectArea.renderer.material.shader = this.selectAreaShader;
		this.m_storageRectArea.renderer.material.color = Color.green;
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0.0f);
	}

	/// <summary>
	/// マルチストレージ施設非表示.
	/// </summary>
	public void OffSelectMultiStorage(bool isSe = false)
	{
		// Returns early while a model is loading, as OnSelectMultiStorage does; this applies to
		// the call from OnDestroy as well.
		if(isCreateModel)
			return;

		if (null != this.m_storageRectArea)
		{
			Destroy(this.m_storageRectArea);
			this.m_storageRectArea = null;
		}
		
		if(isSe)
			Singleton<SoundManager>.I.Play(SoundManager.SE.cancel_a, false, 0.0f);

		// After Destroy, Unity's overloaded null check reports this field as null, so a later call
		// skips it.
		if(this.m_townStorageCheckObj != null)
			Destroy (this.m_townStorageCheckObj);

	}

		/// <summary>
		/// Plays IDLE, waits one frame, then plays a random motion from m_MotionList. It ends at
		/// once when no Animator exists among the children.
		/// </summary>
		IEnumerator OneshotAnimationRoutine()
		{
				var animator = this.gameObject.GetComponentInChildren<Animator>();
				if (animator == null) yield break;
				animator.Play("IDLE");
				yield return 0; // 1フレーム待つ

				// Random.Range with int bounds excludes the upper bound, so indexes 0 to Count - 1
				// can come up. OnSelect starts this routine only when the list is non-empty.
				animator.Play(this.m_MotionList[UnityEngine.Random.Range(0, m_MotionList.Count)]);
		}



	/// <summary>
	/// 選択解除時の処理を実行します.
	/// </summary>
	public void OnUnselect()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.cancel_a, false, 0.0f);

		// An open move session counts as a cancel. selectType is set to Cancel before OnMovingEnd
		// runs, so the building returns to its saved cell or is discarded instead of sending a
		// request.
		if (Building.MoveMode.None != this.moveStateMode)
		{
			Singleton<TownManager>.I.MoveMenu.selectType = BuildingMoveMenu.SelectType.Cancel;
			this.OnMovingEnd();
		}

		BuildingStateBase state = (BuildingStateBase)this.StateContext.CurrentState;
		state.OnUnselect();
	}

	public void OnIdle()
	{
		this.SetState(new BuildingStateIdle(this));
	}

	#endregion

	#region private
	
	private void SetupGesture()
	{
		// In this file only OnMovingAfter subscribes, and ClearGesture must pair with it, because
		// static events keep the handler and this object reachable.
		Gesture.onTouchE += this.OnTouch;
		Gesture.onTouchDownE += this.OnTouchDown;
		Gesture.onTouchUpE += this.OnTouchUp;
	}
	
	private void ClearGesture()
	{
		Gesture.onTouchE -= this.OnTouch;
		Gesture.onTouchDownE -= this.OnTouchDown;
		Gesture.onTouchUpE -= this.OnTouchUp;
	}
	#endregion

	#region Event
	/// <summary>
	/// 移動開始.
	/// </summary>
	public void OnMoving(MoveMode mode)
	{
		// Starts a move session: it saves the current cell, shows the arrows, slides the main menu
		// out, opens the move menu and creates the footprint quad. The shader swap and gesture
		// hookup follow in OnMovingAfter.
		this.isMoving = true;
		this.moveStateMode = mode;

		this.prevMovePosX = PosX;
		this.prevMovePosZ = PosZ;

		float halfGridX = this.GridX * 2 * 0.5f;
		float halfGridZ = this.GridZ * 2 * 0.5f;

		// The arrows are anchored to this transform and offset by half the footprint, so they
		// surround the centred model.
		Singleton<TownManager>.I.SetArrows(this.gameObject.transform, halfGridX, halfGridZ);
		Singleton<TownManager>.I.SetArrowsEnable(true);

		// OnMovingEnd closes the move menu and resets the arrows; it does not bring the main menu
		// back.
		Singleton<TownManager>.I.MainMenu.ScreenOut(0.5f);
		Singleton<TownManager>.I.MoveMenu.Open(this);

		this.moveRectArea = (GameObject)Instantiate(Resources.Load("Common/Prefabs/RectArea"));
		this.moveRectArea.transform.parent = this.transform;
		this.moveRectArea.transform.localScale = new Vector3(this.GridX * 2, 1f, this.GridZ * 2);
		this.moveRectArea.transform.localRotation = this.modelObject.transform.localRotation;
		this.moveRectArea.transform.localPosition = new Vector3(halfGridX, 0.1f, halfGridZ);
		this.moveRectArea.renderer.material = this.moveRectArea.renderer.sharedMaterials[0];
		this.moveRectArea.renderer.material.shader = this.selectAreaShader;

		// The rest of the setup runs as a coroutine so that it can wait a frame when the model is
		// tweening.
		StartCoroutine(this.OnMovingAfter());
	}

	/// <summary>
	/// The move setup is finished here, after any tween on the model has been stopped, because the
	/// clone taken below must not capture mid-animation values.
	/// </summary>
	private IEnumerator OnMovingAfter()
	{
		if (null != this.modelObject.GetComponent<iTween>()) {
			iTween.Stop(this.modelObject);
			yield return new WaitForEndOfFrame();
		}

		// The clone is taken before the selection shader is applied and is kept inactive. Replace
		// strips every '(Clone)' suffix, so the clone's name equals the prefab name again and the
		// theme check in CreateModelObjectAfter keeps working.
		this.tempModelObject = Object.Instantiate(this.modelObject) as GameObject;
		this.tempModelObject.name = this.tempModelObject.name.Replace("(Clone)", string.Empty);
		this.tempModelObject.SetActive(false);

		foreach (Renderer r in this.GetComponentsInChildren<Renderer>())
		{
			// The materials getter returns per-renderer copies, so the selection shader affects
			// only this building and not the shared assets.
			foreach (Material m in r.materials)
			{
				if (-1 != m.name.IndexOf("bld_mat_sha_")) continue;
				if (-1 != m.name.IndexOf("bld_mat_") || -1 != m.name.IndexOf("deco_"))
				{
					m.shader = this.selectBuildingShader;
				}

			}
		}

		// The whole building moves to the 3DEffectFront layer for the duration of the move.
		// CreateModelObjectAfter and OnMovingEnd restore StageObject.
		foreach (Transform t in this.transform.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = LayerMask.NameToLayer("3DEffectFront");
		}

		// Touch handling begins only after this coroutine has completed the setup above.
		this.SetupGesture();
	}

	/// <summary>
	/// 移動終了.
	/// </summary>
	public void OnMovingEnd()
	{
		// Ends a move session. It always tears down the arrows, menu, footprint and gestures, and
		// rebuilds the model from the saved clone. It then either sends a request or reverts,
		// depending on selectType and whether this is a new construction.
		this.isMoving = false;
		this.ClearGesture();

		if (null != this.moveRectArea)
		{
			Destroy(this.moveRectArea);
			this.moveRectArea = null;
		}
		
		Singleton<TownManager>.I.ResetArrows();
		Singleton<TownManager>.I.SetArrowsEnable(false);
		// Deselects the building in TownManager before the move menu closes.
		Singleton<TownManager>.I.CancelSelectBuilding(null, true);
		Singleton<TownManager>.I.MoveMenu.Close();

		// The saved clone serves as the prefab for a fresh model that replaces the one with
		// selection materials. It is activated because an instance of an inactive object would
		// also be inactive, and it is destroyed once used.
		this.tempModelObject.SetActive(true);

		this.CreateModelObject(this.tempModelObject, true);
		Object.Destroy(this.tempModelObject);

		foreach (Transform t in this.transform.GetComponentsInChildren<Transform>())
		{
			t.gameObject.layer = LayerMask.NameToLayer("StageObject");
		}

		bool bEffect = true;

		// A new construction (isStartup in Idle) is either confirmed or discarded with
		// DestroyConstructBuilding. When confirmed, it sends a storage-move, crystal-construct or
		// normal construct request according to moveStateMode. An existing building either sends a
		// move request or snaps back to its saved cell.
		if (true == this.isStartup &&
			(int)Building.State.Idle == this.StateContext.CurrentState.GetID())
		{
			// ここでサーバー送信
			
			if (BuildingMoveMenu.SelectType.Decide == Singleton<TownManager>.I.MoveMenu.selectType)
			{
				Singleton<TownManager>.I.ClearConstructBuilding();

				if (Building.MoveMode.StorageMove == this.moveStateMode)
				{
					// Storage and crystal moves clear isStartup before sending their request; a
					// plain construction leaves it set.
					this.isStartup = false;
					Singleton<TownManager>.I.RequestServerMoveBuilding(this, true);
				}
				else if (Building.MoveMode.ConstructCrystalMove == this.moveStateMode)
				{
					this.isStartup = false;
					this.PlayCompleteEffect();
					Singleton<TownManager>.I.RequestServerConstructCrystalBuilding(this);
				}
				else
				{
					Singleton<TownManager>.I.RequestServerConstructBuilding(this);
				}
			}
			else
			{
				Singleton<TownManager>.I.DestroyConstructBuilding();
				bEffect = false;
			}
		}
		else
		{
			if (BuildingMoveMenu.SelectType.Decide == Singleton<TownManager>.I.MoveMenu.selectType)
			{
				// ここでサーバー送信
				Singleton<TownManager>.I.RequestServerMoveBuilding(this, false);
			}
			else
			{
				this.SetPosition(this.prevMovePosX, this.prevMovePosZ, false);
				bEffect = false;
			}
		}

		// The mode is reset only after every branch above has read it.
		this.moveStateMode = Building.MoveMode.None;

		if (true == bEffect)
		{
			var effect = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.SetBuilding, this.transform);
			if (null != effect)
			{
				effect.Parent = this.ModelObject.transform;
				effect.Position = this.ModelObject.transform.position;
				// The effect spans four times the building's world size. A 3 by 2 building gets an
				// effect 24 by 16 wide and 2 high.
				effect.LocalScale = new Vector3(this.GridX * 2 * 4, 2.0f,this.GridZ * 2 * 4);
				effect.PlayDefault();
			}
		}

	}

	/// <summary>
	/// ビルディング位置を取得し座標を決定する.
	/// </summary>
	private bool GetBuildingPosition(Vector3 pos, BuildingModel.Param info, out int retPosX, out int retPosZ)
	{

		//xposの座標を計算
		retPosX = (int)(((Mathf.Ceil(pos.x + Singleton<GlobalDataManager>.I.townMaster.fieldXMax / 2 * 2)) + 1) / 2);
		// The world position is converted to a cell, mirroring GetFieldPosition. With fieldXMax 40
		// and x = -7.5: ceil(-7.5 + 40) = 33, (33 + 1) / 2 = 17, and cell 17 maps back to (17 - 1
		// - 20) * 2 = -8. Integer division makes an odd 41 behave like 40.
		retPosZ = (int)(((Mathf.Ceil(pos.z + Singleton<GlobalDataManager>.I.townMaster.fieldZMax / 2 * 2)) + 1) / 2);
		
		// First the cell is clamped to 0..fieldMax - 1 on each axis; the stricter valid-rect clamp
		// follows in AdjustValidPiecePosition.
		if (0 > retPosX)
		{
			retPosX = 0;
		}

		if (Singleton<GlobalDataManager>.I.townMaster.fieldXMax <= retPosX)
		{
			retPosX = Singleton<GlobalDataManager>.I.townMaster.fieldXMax - 1;
		}

		if (0 > retPosZ)
		{
			retPosZ = 0;
		}
		
		if (Singleton<GlobalDataManager>.I.townMaster.fieldZMax <= retPosZ)
		{
			retPosZ = Singleton<GlobalDataManager>.I.townMaster.fieldZMax - 1;
		}
		
		// The result of the valid-area adjustment decides whether SetPosition(Vector3) moves the
		// building at all.
		return this.AdjustValidPiecePosition(info, ref retPosX, ref retPosZ);
	}
	
	/// <summary>
	/// 設置可能な位置の範囲内に補正を掛ける.
	/// </summary>
	/// <returns><c>true</c>, if valid piece position was adjusted, <c>false</c> otherwise.</returns>
	/// <param name="info">Info.</param>
	/// <param name="refPosX">Reference position x.</param>
	/// <param name="refPosZ">Reference position z.</param>
	private bool AdjustValidPiecePosition(BuildingModel.Param info, ref int refPosX, ref int refPosZ)
	{
		// 拠点の有効領域内に補正
		Rect r = Singleton<TownManager>.I.FieldValidRect;
		// The comparisons use strict inequalities, so a value equal to a bound of FieldValidRect,
		// including xMax or yMax, is kept.
		if (r.x > refPosX)
		{
			refPosX = (int)r.x;
		}
		if (r.xMax < refPosX)
		{
			refPosX = (int)r.xMax;
		}
		if (r.y > refPosZ)
		{
			refPosZ = (int)r.y;
		}
		if (r.yMax < refPosZ)
		{
			refPosZ = (int)r.yMax;
		}
		
		int min;
		int max;
		
		// 選択位置Zで取得し配置可能であるか確認する
		if (false == Singleton<TownManager>.I.GetPieceValidRangeX(refPosZ, out min, out max))
		{
			// The row at refPosZ supplies the allowed x span. False means no placement exists on
			// that row, and the caller leaves the building where it was.
			return false;
		}
		// X補正
		if (min > refPosX)
		{
			refPosX = min;
		}
		else if (max < refPosX + info.gridX)
		{
			// x is pulled up to min, or pulled back so that the far edge ends at max. With min 4,
			// max 20 and gridX 3, x = 19 becomes 18 and occupies cells 18 to 20.
			refPosX = max + 1 - info.gridX;
		}
		// 配置可能な範囲で取得し補正を行う
		if (false == Singleton<TownManager>.I.GetPieceValidRengeZ(refPosX, out min, out max))
		{
			// The z span is looked up at the corrected x, so the x correction must come first.
			return false;
		}
		// Z補正
		if (min > refPosZ)
		{
			// A z below min is set to min - gridZ. A far edge past max is then pulled back so the
			// last occupied row is max, in the same way as for x.
			refPosZ = min - info.gridZ;
		}
		if (max < refPosZ + info.gridZ)
		{
			refPosZ = max + 1 - info.gridZ;
		}
		
		return true;
	}

	//配置変更
	public void SetPosition(int posX, int posZ, bool bLerp = true)
	{
		// The cell indexes are stored even when the world target has not changed.
		this.PosX = posX;
		this.PosZ = posZ;
		
		Vector3 pos = GetFieldPosition(posX, posZ);
		// Returning when the target is unchanged keeps the move sound from replaying on every drag
		// event inside the same cell.
		if (this.positionLT == pos)
		{
			return;
		}
		this.positionLT = pos;

		// With bLerp, the transform is left for UpdatePosition to ease toward positionLT, which
		// happens only during a move. Without bLerp, the building jumps there silently.
		if (true == bLerp)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.trans, false, 0f);
		}
		else
		{
			this.transform.position = this.positionLT;
		}
	}

	/// <summary>
	/// Converts a cell index to world coordinates at 2 units per cell, centred on the field. With
	/// fieldXMax 40, cell 21 maps to (21 - 1 - 20) * 2 = 0, and cell 1 maps to -40.
	/// </summary>
	public static Vector3 GetFieldPosition(int posX, int posZ)
	{
		// 基盤上の位置を取得する
		int _posXPer2 = (posX - 1 - (Singleton<GlobalDataManager>.I.townMaster.fieldXMax / 2)) * 2;
		int _posZPer2 = (posZ - 1 - (Singleton<GlobalDataManager>.I.townMaster.fieldZMax / 2)) * 2;
		
		// 左上のセル中央位置を中心位置に補正し格納する
		return new Vector3(_posXPer2, 0, _posZPer2);
	}

	//配置変更
	public void SetPosition(Vector3 pos, bool bLerp = true)
	{
		// The world position is turned into a clamped, valid cell. If none exists on that row or
		// column, the call does nothing.
		int retPosX, retPosZ;
		if (true == this.GetBuildingPosition(pos, this.Data, out retPosX, out retPosZ))
		{
			this.SetPosition(retPosX, retPosZ, bLerp);
		}
	}

	/// <summary>
	/// Sets the select.
	/// </summary>
	/// <param name="enable">If set to <c>true</c> enable.</param>
	public void SetSelect(bool enable)
	{
		if (!Application.isPlaying) return;
	}

	/// <summary>
	/// Toggles every renderer under the building, including the model and any footprint quads,
	/// without deactivating any GameObject.
	/// </summary>
	public void SetVisible(bool is_visible)
	{
		foreach (Renderer r in this.GetComponentsInChildren<Renderer>())
		{
			r.enabled = is_visible;
		}
	}

	/// <summary>
	/// タッチダウンイベント.
	/// </summary>
	public void OnTouchDown(Vector2 screen_pos)
	{
		// A drag starts only during a move session, when the touch ray hits the Stage layer inside
		// the building's current world footprint. Any other touch-down clears isMoveDragging.
		if (Building.MoveMode.None != this.moveStateMode)
		{
			Vector3 world_pos = Vector3.zero;
			if (true == Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(screen_pos, ref world_pos, (1 << LayerMask.NameToLayer("Stage"))))
			{
				// 範囲内であればドラッグ許可対象とする
				if (true == TownManager.IsInside(new Rect(world_pos.x, world_pos.z, 0.1f, 0.1f), this.GetFieldRect()))
				{
					this.isMoveDragging = true;
					// The offset from the hit point to the origin is kept so that OnTouch
					// preserves where the finger grabbed the building.
					this.moveOffsetPos = this.transform.position - world_pos;
					
					TownCamera cameraControl = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
					// Camera pan and zoom are frozen so that the gesture moves the building and
					// not the view; OnTouchUp restores them.
					cameraControl.IsEnableMove = false;
					cameraControl.IsEnableZoom = false;
					
					return;
				}
			}
		}
		
		// Touches outside the footprint or outside a move session reach this line.
		this.isMoveDragging = false;
	}
	
	/// <summary>
	/// Every touch-up in a move session ends any drag and restores camera pan and zoom.
	/// </summary>
	private void OnTouchUp(Vector2 screen_pos)
	{
		if (Building.MoveMode.None != this.moveStateMode)
		{
			// Releasing a drag in BuildingMove mode at an allowed spot confirms the move at once,
			// as if Decide had been pressed. Construction modes still wait for the move menu.
			if (Building.MoveMode.BuildingMove == this.moveStateMode && true == isMoveDragging)
			{
				if (true == Singleton<TownManager>.I.IsEnablePlacement(this))
				{
					Singleton<TownManager>.I.MoveMenu.selectType = BuildingMoveMenu.SelectType.Decide;
					this.OnMovingEnd();
				}
			}
			
			this.isMoveDragging = false;
			
			TownCamera cameraControl = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
			cameraControl.IsEnableMove = true;
			cameraControl.IsEnableZoom = true;
		}
	}

	/// <summary>
	/// Each drag event places the building at the ground hit point plus the touch-down offset, and
	/// SetPosition snaps that to a valid cell.
	/// </summary>
	private void OnTouch(Vector2 screen_pos)
	{
		if (Building.MoveMode.None != this.moveStateMode && this.isMoveDragging)
		{
			Vector3 world_pos = Vector3.zero;
			if (true == Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(screen_pos, ref world_pos, (1 << LayerMask.NameToLayer("Stage"))))
			{
				this.SetPosition(world_pos + this.moveOffsetPos, true);
			}
		}
	}
	#endregion

	/// <summary>
	/// キャラクターリスト追加
	/// </summary>
	/// <param name="chara">Chara.</param>
	public void AddCharacter(Character chara)
	{
		this.characters.Add(chara);
	}

	/// <summary>
	/// キャラクタークリア
	/// </summary>
	public void ClearCharacters()
	{
		this.characters.Clear();
	}

	/// <summary>
	/// Returns a point in front of the model along the building's forward axis, half a cell beyond
	/// the footprint edge. With GridZ 2 it lies (2 + 1) * 2 * 0.5 = 3 units from the model centre.
	/// </summary>
	public virtual Vector3 GetFrontPosition()
	{
		return this.ModelObject.transform.position + this.transform.rotation * (Vector3.forward * (this.GridZ + 1) * 2.0f * 0.5f);
	}

	/// <summary>
	/// 領域内のランダムな角付近の座標を返します. 
	/// </summary>
	/// <returns>The random corner position.</returns>
	public Vector3 GetRandomCornerPosition()
	{
		// Picks one of eight points: the four corners and four edge midpoints of a footprint-sized
		// rectangle centred on the transform position and rotated with the transform.
		int width = this.GridX * 2;
		int height = this.GridZ * 2;

		Vector3[] poss = {
			new Vector3(-width * 0.5f, 0f, -height * 0.5f),
			new Vector3(-width * 0.5f, 0f, 0f),
			new Vector3(-width * 0.5f, 0f, height * 0.5f),
			new Vector3(0f, 0f, -height * 0.5f),
			new Vector3(0f, 0f, height * 0.5f),
			new Vector3(width * 0.5f, 0f, -height * 0.5f),
			new Vector3(width * 0.5f, 0f, 0f),
			new Vector3(width * 0.5f, 0f, height * 0.5f),
		};

		return this.transform.position+ this.transform.rotation * poss[Random.Range(0, poss.Length)];
	}

	/// <summary>
	/// Returns the footprint in cell units at the stored cell. Type1 and Type3 swap width and
	/// depth, matching the 90 and 270 degree rotations in RotateModelObject.
	/// </summary>
	public Rect GetRect()
	{
		float x = GridX;
		float y = GridZ;
		
		switch(directionType)
		{
			case Refer.TownDirectionType.Type1:
			case Refer.TownDirectionType.Type3:
			x = GridZ;
			y = GridX;
			break;
		}
		return new Rect(PosX,PosZ,x,y);
	}

	/// <summary>
	/// このビルディングが配置されている基盤情報の範囲を返します.
	/// </summary>
	public Rect GetFieldRect()
	{

		// The same footprint in world units at 2 per cell, anchored at the transform's x and z.
		// OnTouchDown and OnDrawGizmos use it.
		float x = GridX * 2;
		float y = GridZ * 2;

		switch(directionType)
		{
		case Refer.TownDirectionType.Type1:
		case Refer.TownDirectionType.Type3:
			x = GridZ * 2;
			y = GridX * 2;
			break;
		}
		Vector3 p = this.transform.position;

		return new Rect(p.x,this.transform.position.z,x,y);
	}

	/// <summary>
	/// Returns the master entry whose bLevel equals Level, or null when that level has no entry.
	/// </summary>
	public BuildingModel.BuildingInfo GetBuildingInfo()
	{
		var tempParam = Data.cityBuildlingLevelMasterArr.Find(
			delegate(BuildingModel.BuildingInfo o) {
				return (o.bLevel == Level);
			});
		return tempParam;
	}

	/// <summary>
	/// Draws the world footprint from GetFieldRect as a yellow outline in the editor scene view.
	/// </summary>
	protected override void OnDrawGizmos()
	{
		Rect r = this.GetFieldRect();
		
		Gizmos.color = Color.yellow;
		Gizmos.DrawLine(new Vector3(r.x, 0f, r.y), new Vector3(r.x, 0f, r.y + r.height));
		Gizmos.DrawLine(new Vector3(r.x, 0f, r.y + r.height), new Vector3(r.x + r.width, 0f, r.y + r.height));
		Gizmos.DrawLine(new Vector3(r.x + r.width, 0f, r.y + r.height), new Vector3(r.x + r.width, 0f, r.y));
		Gizmos.DrawLine(new Vector3(r.x + r.width, 0f, r.y), new Vector3(r.x, 0f, r.y));

		base.OnDrawGizmos();
	}

	/// <summary>
	/// True while the production icon is shown. UpdateProduction turns it on only once the icon
	/// threshold is reached.
	/// </summary>
	public bool IsAccumulateProduction()
	{
		return (null != this.productionValueIcon) && (true == this.productionValueIcon.IsShow());
	}

	/// <summary>
	/// Runs every frame for resource types 1 and 2. Apart from the hide paths, it does nothing
	/// further unless the computed amount differs from the cached ProductionValue.
	/// </summary>
	private void UpdateProduction()
	{
		//マルチストレージ倉庫モードの時は表示しない
		if(Singleton<TownManager>.I.isMultiStorageMode)
		{
			// Zeroing the cache makes the next frame after multi-storage mode count as a change,
			// so the icons are re-evaluated.
			ProductionValue = 0;
			this.productionValueIcon.Show(false);
			return;
		}

		int nowValue, maxValue;

		if (false == this.GetProductionValue(out nowValue, out maxValue))
		{
			this.productionValueIcon.Show(false);
			return;
		}

		// No change means the icon and the accumulation visuals keep their last state.
		if (ProductionValue == nowValue)
		{
			return;
		}
		
		// 変化が見つかった
		ProductionValue = nowValue;

		// The icon shows only in Idle. ProductionValue has already been updated, so after a return
		// to Idle the icon stays hidden until the amount changes again.
		if((int)Building.State.Idle != this.StateContext.CurrentState.GetID())
		{
			this.productionValueIcon.Show(false);
			return;
		}

		// With maxValue 40 the icon threshold is 10; with maxValue 200 it is 50.
		int minProduction = (maxValue <= SHOW_PRODUCTION_ICON_VAL_MAX ? SHOW_PRODUCTION_ICON_VAL_MIN : SHOW_PRODUCTION_ICON_VAL_MAX);

		if (default(TownManager.PlayingMode) != Singleton<TownManager>.I.NowPlayingMode)
		{
			//夜会中は出さない
			this.productionValueIcon.Show(false);
		}
		else if (minProduction <= this.ProductionValue)
		{
			this.productionValueIcon.Show(true, this);
		}
		else
		{
			this.productionValueIcon.Show(false);
		}

		//倉庫容量 8割以上でフル(よだれ) 表示下限以上でハーフ(よだれ)
		AccumulateType type;

		// Full starts at 80 percent of capacity, Half at the icon threshold. With maxValue 200,
		// 160 or more is Full and 50 to 159 is Half. These visuals update even while the icon is
		// hidden by the playing mode.
		if(maxValue*0.8f <= this.ProductionValue){
			type = AccumulateType.Full;
		} else if(minProduction <= this.ProductionValue){
			type = AccumulateType.Half;
		} else {
			type = AccumulateType.None;
		}

		this.ChengeSaving (type);
	}

	/// <summary>
	/// 収集物を受け取ります。フルじゃなくても受け取ることができます
	/// </summary>
	public void PickingProductionValue()
	{
		this.RequestGetProductionValue();
	}

	/// <summary>
	/// Only the Bank case is handled, using the player's gold against its level's moneyMax. Every
	/// other building type returns without touching the visuals.
	/// </summary>
	private void UpdateStorage(){

		if (null == this.Info)
		{
			return;
		}

		BuildingModel.BuildingInfo tempBuildInfo = null;
		int maxValue;
		int nowValue;
		AccumulateType type;

		// The building kind is taken from Info.bId here, while most other checks in this file use
		// Data.bId.
		Building.Type buildType  = (Building.Type)this.Info.bId;
		switch(buildType){
				case Building.Type.Bank:
						tempBuildInfo = this.Data.cityBuildlingLevelMasterArr.Find(delegate(BuildingModel.BuildingInfo o)
						{
								return (o.bLevel == this.Level);
						});
		
						if (null == tempBuildInfo)
						{
								return;
						}
			
						maxValue = tempBuildInfo.moneyMax;
						nowValue = Singleton<GlobalDataManager>.I.m_Player.status.gold;
						type = AccumulateType.None;
						// Half starts at 50 percent of moneyMax, Full at 80. With moneyMax 10000,
						// gold of 6000 is Half and 8000 is Full.
						if(maxValue*0.8f <= nowValue)
						{
								type = AccumulateType.Full;
						} else if(maxValue*0.5f <= nowValue)
						{
								type = AccumulateType.Half;
						}
				break;
				default:
				return;
		}

		ChengeSaving(type);
	}

	/// <summary>
	/// Shows or hides accumulation pieces by substring match on child names, so a name such as
	/// 'deco_gold_0100_a' also counts.
	/// </summary>
	private void ChengeSaving(AccumulateType type){

		//半分の時はeather_0000_soul_0000_gold_0000を表示、それ以外非表示にする
		//満タンの時はeather_0100_soul_0100_gold_0100を表示、それ以外非表示にする
		Transform[] TransformList= this.GetComponentsInChildren<Transform>(true);
		
		string tempStr;
		
		// Inactive children are included, because pieces hidden earlier must be found to be shown
		// again.
		foreach(Transform tempTransform in TransformList){
			
			tempStr = tempTransform.gameObject.name;
			
			if(
				tempStr.Contains("eather_0000") ||
				tempStr.Contains("gold_0000") ||
				tempStr.Contains("soul_0000")
				)
			{
				
				if(type == AccumulateType.Half ){
					tempTransform.gameObject.SetActive(true);
				} else {
					tempTransform.gameObject.SetActive(false);
				}
			}
			
			if(
				tempStr.Contains("eather_0100") ||
				tempStr.Contains("gold_0100") ||
				tempStr.Contains("soul_0100")
				)
			{
				
				if(type == AccumulateType.Full ){
					tempTransform.gameObject.SetActive(true);
				} else {
					tempTransform.gameObject.SetActive(false);
				}
				
			}
		}
	}

	/// <summary>
	/// The amount is (server spend time + time since ProductionStartTime) × rate, floored and
	/// capped at the level's maximum. Every false return leaves both outputs at 0.
	/// </summary>
	public bool GetProductionValue(out int nowValue, out int maxValue)
	{
		nowValue = 0;
		maxValue = 0;

		//建設中（通常　ハウジング）は有効
		if (true == isStartup)
		{
			// During startup, only the two construction states produce; otherwise only Idle
			// produces.
			if (Building.State.Construction != (Building.State)this.StateContext.CurrentState.GetID() &&
			    Building.State.ConstructionComplete != (Building.State)this.StateContext.CurrentState.GetID())
			{
				return false;
			}
		}
		else
		{
			if ((int)Building.State.Idle != this.StateContext.CurrentState.GetID())
			{
				return false;
			}
		}

		if (null == this.Info)
		{
			return false;
		}
		
		//建築中とか、トレード中とかは処理中・・・
		if (2 == this.Info.status)
		{
			return false;
		}
		//収集物にアイコンはたしません。
		if (Data.resourceType == 0)
		{
			return false;
		}

		// The level entry is cached and looked up again only when Level changes, because this runs
		// every frame.
		if (null == this.m_buildingInfoCache || this.Level != this.m_buildingInfoCache.bLevel)
		{
			this.m_buildingInfoCache = this.Data.cityBuildlingLevelMasterArr.Find(delegate(BuildingModel.BuildingInfo o) { return (o.bLevel == Level); });
		}
		BuildingModel.BuildingInfo info = this.m_buildingInfoCache;
		if (null == info)
		{
			return false;
		}

		// production is an amount per second, since it is multiplied by elapsed seconds below.
		float production = 0f;
		
		switch ((Refer.BuildingResourceType)this.Data.resourceType)
		{
			case Refer.BuildingResourceType.Money:
			if (0f >= info.addMoney)
			{
				return false;
			}
			if (0 >= info.addMoneyMax)
			{
				return false;
			}

			production = info.addMoney;
			maxValue = info.addMoneyMax;
			break;

			case Refer.BuildingResourceType.Soul:
			if (0f >= info.addSoul)
			{
				return false;
			}
			if (0 >= info.addSoulMax)
			{
				return false;
			}

			production = info.addSoul;
			maxValue = info.addSoulMax;
			break;

			default:
			return false;
		}

		// An empty spendTime means nothing is stored yet. GetProductionEffect sets it empty after
		// a collection, so the amount reads 0 until spendTime is set again.
		if (string.IsNullOrEmpty(this.Info.spendTime))
		{
			nowValue = 0;
		}
		else
		{
			string key = this.Info.spendTime;
			// TimeSpan.Parse runs only when the string changes. The cache starts as
			// TimeSpan.Zero's text paired with a zero span, so that value never needs parsing.
			if (this.m_spendTimeStringCache != key) {
				this.m_spendTimeStringCache = key;
				this.m_spendTimeSpanCache = System.TimeSpan.Parse (key);
			}
			System.TimeSpan totalSpan = this.m_spendTimeSpanCache;
			
			System.DateTime now = TownManager.GetNowDateTime();

			// A start time later than now gives a negative span, which adds nothing.
			System.TimeSpan additiveSpan = new System.TimeSpan(now.Ticks - this.ProductionStartTime.Ticks);
			if (0 < additiveSpan.TotalSeconds)
			{
				totalSpan += additiveSpan;
			}

			// Worked example: spendTime '00:10:00' is 600 seconds; with 60 seconds since the start
			// and a rate of 0.5, floor(660 × 0.5) = 330.
			nowValue = Mathf.FloorToInt((float)totalSpan.TotalSeconds * production);
		}

		// With a cap of 300, the 330 above is reported as 300.
		if (maxValue < nowValue)
		{
			nowValue = maxValue;
		}
		
		return true;
	}

	/// <summary>
	/// Places the completion effect at the 'town_scalePivot' child when one exists, otherwise at
	/// the model root, scaled to twice the world footprint.
	/// </summary>
	public void PlayCompleteEffect()
	{
		Transform target = this.ModelObject.transform.FindChild("town_scalePivot");
		if (null == target)
		{
			target = this.ModelObject.transform;
		}
		
		EffectController effect  = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.CompleteBuilding, this.ModelObject.transform);
		if (null != effect)
		{
			effect.transform.parent = this.ModelObject.transform;
			effect.transform.position = target.position;
			effect.transform.localScale = new Vector3(this.GridX * 2 * 2, 4.0f,this.GridZ * 2 * 2);
			effect.PlayDefault();
		}

		// The pivot is flattened to a y scale of 0 and then grows back to full height over 0.5
		// seconds with easeOutBack.
		target.localScale = new Vector3(1f, 0f, 1f);
		iTween.ScaleTo(target.gameObject,iTween.Hash("scale",Vector3.one,"time",0.5f,"islocal",true,"easetype",iTween.EaseType.easeOutBack));
	}

	/// <summary>
	/// Restarts accumulation at zero. The start time becomes now and spendTime becomes
	/// TimeSpan.Zero's text, which the parse cache already holds. Info must be set.
	/// </summary>
	public void ResetProductionTime()
	{
		this.ProductionStartTime = TownManager.GetNowDateTime();
		this.ProductionValue = 0;
		this.Info.spendTime = System.TimeSpan.Zero.ToString();
	}

	/// <summary>
	/// Plays the local collection feedback: sound, a floating amount for 4 seconds, hidden icon and
	/// accumulation pieces, and an effect. It then empties spendTime and returns true. It returns
	/// false with no feedback when the building is non-producing or no amount is cached.
	/// </summary>
	public bool GetProductionEffect()
	{
		//自然な流れでは上がるであろう数値になっているはず
		if (0 >= this.ProductionValue)
		{
			// With no cached amount, RequestGetProductionValue also sends nothing.
			return false;
		}

		BuildingModel.BuildingInfo info = this.Data.cityBuildlingLevelMasterArr.Find(delegate(BuildingModel.BuildingInfo o) { return (o.bLevel == Level); });
		if (null == info)
		{
			return false;
		}

		Refer.BuildingResourceType resourceType = (Refer.BuildingResourceType)this.Data.resourceType;

		if(resourceType == Refer.BuildingResourceType.Money ||
		   resourceType == Refer.BuildingResourceType.Soul)
		{
			if (resourceType == Refer.BuildingResourceType.Money)
			{
				if (0f >= info.addMoney)
				{
					return false;
				}
				if (0 >= info.addMoneyMax)
				{
					return false;
				}
			}
			else if (resourceType == Refer.BuildingResourceType.Soul)
			{
				if (0f >= info.addSoul)
				{
					return false;
				}
				if (0 >= info.addSoulMax)
				{
					return false;
				}
			}

			Singleton<SoundManager>.I.Play(SoundManager.SE.sell,false,0.0f);
			
			// The floating amount uses one colour for soul and another for gold.
			townAddValue.Show(ModelObject,ProductionValue,
			                  	resourceType == Refer.BuildingResourceType.Soul ?
			                  	new Color(0.17f,0.66f,0.88f) :
			                  	new Color(1f,1f,0.36f)
											,4.0f);

			this.productionValueIcon.Show(false);
			
			
			// The gold and soul accumulation pieces of both sizes are hidden directly, without
			// going through ChengeSaving.
			Transform[] TransformList= this.GetComponentsInChildren<Transform>(true);
			
			foreach(Transform tempTransform in TransformList){
				if(
					tempTransform.gameObject.name.Contains("gold_0000") ||
					tempTransform.gameObject.name.Contains("soul_0000")
					)
				{
					tempTransform.gameObject.SetActive(false);
				}
				
				if(
					tempTransform.gameObject.name.Contains("gold_0100") ||
					tempTransform.gameObject.name.Contains("soul_0100")
					)
				{
					tempTransform.gameObject.SetActive(false);
				}
				
			}
			
			
			var effect = Singleton<EffectManager>.I.Create(
				resourceType == Refer.BuildingResourceType.Soul ? EffectManager.OutGameEffect.GetSoul : EffectManager.OutGameEffect.GetGold
				, this.transform);
			if (null != effect)
			{
				effect.Parent = this.ModelObject.transform;
				effect.Position = this.ModelObject.transform.position;
				effect.PlayDefault();
			}

			// With spendTime empty, GetProductionValue reports 0 and the icon stays hidden until
			// new spend time arrives.
			this.Info.spendTime = string.Empty;
			return true;
		}

		return false;
	}
	/// <summary>
	/// The server request goes out only when the local feedback ran, so an empty or non-producing
	/// building sends nothing.
	/// </summary>
	public void RequestGetProductionValue()
	{
		if (this.GetProductionEffect())
		{
			Singleton<TownManager>.I.RequestGetGoldValue(this);
		}
	}

	public bool IsTownMissionBoard()
	{
		bool isMission = false;
		// 42 is the ID held by Type.MissionBoard.
		if(this.Data.bId == 42)
			isMission = true;
		return isMission;
	}

	/// <summary>
	/// Returns at once for any building other than the mission board. Multi-storage mode and any
	/// playing mode other than the enum default hide the balloon.
	/// </summary>
	private void UpdateTownMissionBalloon()
	{
		if(!IsTownMissionBoard())
			return;

		if(Singleton<TownManager>.I.isMultiStorageMode)
		{
			this.townMissionBalloon.Show(false);
			return;
		}

		if(default(TownManager.PlayingMode) != Singleton<TownManager>.I.NowPlayingMode)
		{
			this.townMissionBalloon.Show(false);
			return;
		}

		// The balloon shows when the player status has an open town mission or a cleared one.
		if(Singleton<GlobalDataManager>.I.m_Player.status.hasTownMission == 1 || 
		   Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionClear == 1 ||
		   Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionClear == 1)
		{
			this.townMissionBalloon.Show(true, this);
		}
		else
		{
			this.townMissionBalloon.Show(false);
		}
	}

	/// <summary>
	/// At most one of the mission, explore and common balloons is created, in that order of
	/// priority. After that, the evolve tree and album buildings get a sprite balloon assigned to
	/// balloonBase, and a trade shop also gets a trade balloon.
	/// </summary>
	public virtual void CreateNotificationBalloon()
	{
		if (!Singleton<UIManager>.IsValid())
		{
			return;
		}
		
		if(IsTownMissionBoard())
		{
			townMissionBalloonObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownMissionBalloon")) as GameObject;
			townMissionBalloonObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
			townMissionBalloonObject.transform.localScale = Vector3.one;
			this.townMissionBalloon = townMissionBalloonObject.GetComponent<TownMissionBalloon>();
			this.townMissionBalloonObject.SetActive(false);
		}else if(this.IsExploreEntrance())
		{
			this.exploreBalloonObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_ExploreBalloon")) as GameObject;
			this.exploreBalloonObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
			this.exploreBalloonObject.transform.localScale = Vector3.one;
			this.exploreBalloon = this.exploreBalloonObject.GetComponent<ExploreBalloon>();
			this.exploreBalloonObject.SetActive(false);
			// ExploreEntrance (43) gets a balloon offset of 11 and ExploreBoard (48) an offset of
			// 3.
			if(this.Data.bId == 43){
				this.exploreBalloon.SetUp(this,11f);
			}else if(this.Data.bId == 48){
				this.exploreBalloon.SetUp(this,3f);
			}

		}else if (HasBalloonImage()) {
			GameObject balloonBaseObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownCommonBalloon")) as GameObject;
			balloonBaseObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
			balloonBaseObject.transform.localScale = Vector3.one;
			this.balloonBase = balloonBaseObject.GetComponent<TownBalloonBase>();
			this.balloonBase.SetUp(this, 3f);
			this.balloonBase.OnPressed = OnPressedBalloon;
		}

		// タグからスプライトを差し込む
		if(IsEvolveTree()){
			// The sprite balloons use fixed sprite names, scales and offsets per kind;
			// AlbumBuilding3 gets its own sprite.
			SetBalloonSprite ("icn_awakening", new Vector3(0.7f, 0.7f, 0.7f), 7f);
		}else if (IsAlbumBuilding()) {
			bool isHouse3 = IsBuildingType (Building.Type.AlbumBuilding3);
			SetBalloonSprite (isHouse3 ? "icn_house3_album" : "icn_album", new Vector3(0.6f, 0.7f, 1f), 5f);
		}else if(this.IsTradeShop()){
			tradeBalloonObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TradeBalloon")) as GameObject;
			tradeBalloonObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
			tradeBalloonObject.transform.localScale = Vector3.one;
			tradeBalloon = tradeBalloonObject.GetComponent<TradeBalloon>();
			tradeBalloonObject.SetActive(false);
			// The trade balloon offset is 7 when every shop trade list is open, and 3 otherwise.
			float offset = Singleton<TownManager>.I.Data.isOpenShopTradeListAll ? 7f : 3f;
			tradeBalloon.SetUp(this,offset);

		}
	}

	/// <summary>
	/// Sends a balloon tap to the matching TownManager screen according to the building kind. The
	/// first matching check wins, and kinds that match none do nothing.
	/// </summary>
	protected virtual void OnPressedBalloon(Building b) {

			if (b.IsJukeBox()) {
				Singleton<TownManager>.I.OpenJukeBoxUI ();
			} else if (b.IsEvolveTree()) {
				Singleton<TownManager>.I.OpenTownEvolMenu();
			} else if (b.IsAlbumBuilding()) {
				Singleton<TownManager>.I.OpenAlbumMenu (b.Data.bId);
			} else if (b.IsProjector()) {
				Singleton<TownManager>.I.OpenMuseumUI ();
			} else if (b.IsCharaAlbumBuilding()) {
				Singleton<TownManager>.I.OpenCharaAlbumUI (b.Data.bId);
			} else if (b.IsExplorationNoteBuilding()) {
				Singleton<TownManager>.I.OpenWebView(b);
			}else if(b.IsTradingCardAlbumBuilding()){
				Singleton<TownManager>.I.OpenTradingCardAlbumUI();
			}

	}

	/// <summary>
	/// Creates a common balloon, assigns it to balloonBase and sets its sprite and tap handler, as
	/// the image branch of CreateNotificationBalloon does.
	/// </summary>
	void SetBalloonSprite(string spriteName, Vector3 scale, float offset)
	{
		GameObject balloonBaseObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownCommonBalloon")) as GameObject;
		balloonBaseObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
		balloonBaseObject.transform.localScale = Vector3.one;
		this.balloonBase = balloonBaseObject.GetComponent<TownBalloonBase>();
		this.balloonBase.SetUp(this, offset);
		this.balloonBase.SetSprite(spriteName, scale, null);
		this.balloonBase.OnPressed = OnPressedBalloon;
	}

	/// <summary>
	/// When TownManager's basement value is 2, no image balloon is used; otherwise any non-empty
	/// balloonImg counts.
	/// </summary>
	bool HasBalloonImage() {
		if (Singleton<TownManager>.IsValid () && Singleton<TownManager>.I.Data.basement == 2) {
			return false;
		}
		return !string.IsNullOrEmpty (Data.balloonImg);
	}

	/// <summary>
	/// UpdateCommonBalloon skips buildings that have neither an image nor one of these sprite
	/// kinds.
	/// </summary>
	bool HasBalloonSprite() {
		return IsEvolveTree () || IsAlbumBuilding () || IsProjector() || IsTradingCardAlbumBuilding ();
	}
	//合成
	public bool IsComposeEnable()
	{
		// Composition requires union to be enabled for the town and union info on this building.
		if (0 == Singleton<GlobalDataManager>.I.m_Player.town.enableUnion) 
		{
			return false;
		}

		if (null == UnionInfo)
		{
			return false;
		}

		// The building must also have no master entry for Level + 1, so composition is offered
		// only at the last defined level.
		BuildingModel.BuildingInfo info = Data.cityBuildlingLevelMasterArr.Find(delegate(BuildingModel.BuildingInfo o) {
			return (o.bLevel == Level + 1); 
		});
		
		if (null!=info)
		{
			return false;
		}

		return true;
	}
	// 次のレベル行きがあるか、そして最大レベルに満たないならば建築ボード「レベル上げ」ボタンを許可する
	public bool EnableLevelUp()
	{
		if (null == Data)
		{
			return false;
		}

		// Level-up needs the master levelup flag equal to 1 and a level below the master maximum.
		int maxLevel = Data.GetMaxLevel();
		return (1 == Data.levelup && this.Level < maxLevel);
	}

	// 交易所が設置できるか
	public bool IsTradeShop(){
		// When every shop trade list is open, only bId 1 (Type.Restaurant's ID) counts as a trade
		// shop.
		if (Singleton<TownManager>.I.Data.isOpenShopTradeListAll) {
			return Data.bId == 1;
		}
		// Otherwise the building needs trade info that allows trading at the device's local time
		// (DateTime.Now).
		if(trade_shop_info != null && trade_shop_info.EnableOpenTrade(System.DateTime.Now)){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns false when TownManager or its data is missing.
	/// </summary>
	public bool HasTradeItem(int bId) {
		if (!Singleton<TownManager>.IsValid ()) return false;
		if (Singleton<TownManager>.I.Data == null)return false;

		if (Singleton<TownManager>.I.Data.isOpenShopTradeListAll) {
			return Data.bId == 1;
		
		}
		// Outside list-all mode, the result is whether the given building ID is among the town's
		// open trade building IDs.
		return Singleton<TownManager>.I.Data.openTradeBuildingIds.Contains(bId);
	}

	//建物アクション情報を更新
	public void UpdateBuildingActionInfo()
	{
		// Parses the level's comma-separated assetName. '[se]' tokens name voices, and '[an]'
		// tokens are motion names that are added at once. For '[se]01,[an]WAVE', the voice path
		// for '01' is requested and 'WAVE' is stored.
		m_VoiceList.Clear();
		m_MotionList.Clear();

		if (null != this.Data)
		{
			BuildingModel.BuildingInfo info = this.GetBuildingInfo();

			if (null!= info && info.assetName != null && info.assetName != string.Empty)
			{
				string[] args = info.assetName.Split(',');
				m_VoiceList.Clear();
				for (int i = 0; i < args.Length; ++i)
				{
					//[se]のボイス番号を取得
					if (args[i].Contains("[se]"))
					{
						if (null == m_AudioSource)
						{
									m_AudioSource = gameObject.AddComponent<AudioSource>();
						}
						var path = info.GetVoicePath(Data.bId,args[i].Replace("[se]", string.Empty));
						// path is declared inside the loop, so each callback captures its own
						// value. A voice joins m_VoiceList only after its asset has loaded, so
						// OnSelect cannot pick it earlier.
						Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
						{
							m_VoiceList.Add(path);
						});
					}
					//[an]のモーション番号を取得
					else if (args[i].Contains("[an]"))
					{
							// The motion name is stored without its tag, ready for Animator.Play
							// in OneshotAnimationRoutine.
							m_MotionList.Add(args[i].Replace("[an]", string.Empty));
					}
				}
			}
		}
	}

		/// <summary>
		/// 建物アクション情報を更新
		/// </summary>
		public static IEnumerator UpdateBuildingActionInfo(TownManager owner,List<Building> buildings)
		{
				// The batch form for many buildings. Voice paths are added to each list
				// immediately, collected into one list, registered with the owner's setup download
				// list, and loaded together in one coroutine on TownManager.
				List<string> voicePaths = new List<string>();
				foreach (Building building in buildings)
				{
						building.m_VoiceList.Clear();
						building.m_MotionList.Clear();
						if (null != building.Data)
						{
								BuildingModel.BuildingInfo info = building.GetBuildingInfo();

								if (null!= info && info.assetName != null && info.assetName != string.Empty)
								{
										string[] args = info.assetName.Split(',');
										for (int i = 0; i < args.Length; ++i)
										{
											//　[se]のボイス番号を取得
											if (args[i].Contains("[se]"))
											{
												if (null == building.m_AudioSource)
												{
													building.m_AudioSource = building.gameObject.AddComponent<AudioSource>();
												}
												var path = info.GetVoicePath(building.Data.bId, args[i].Replace("[se]", string.Empty));
												// Added before loading, unlike in the instance
												// method, because the batch load below covers every
												// path before the town is used.
												building.m_VoiceList.Add(path);
												voicePaths.Add(path); //< ボイスマップのダウンロードリストへ
											}
											// [an]のモーション番号を取得
											else if (args[i].Contains("[an]"))
											{
												building.m_MotionList.Add(args[i].Replace("[an]", string.Empty));
											}
										}
								}
						}
				}
				// Nothing is registered or loaded when no building declares a voice.
				if (voicePaths.Count > 0)
				{
						if(owner != null)
						{
							owner.AddSetupAsyncDownloadRequestHashList(voicePaths);
						}
						yield return Singleton<TownManager>.I.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(voicePaths, Singleton<TownManager>.I));
				}
		}
	/// <summary>
	/// The cache pair for GetProductionValue. It starts as TimeSpan.Zero's text paired with a zero
	/// span, which matches the value ResetProductionTime writes.
	/// </summary>
	string m_spendTimeStringCache = System.TimeSpan.Zero.ToString();
	System.TimeSpan m_spendTimeSpanCache = System.TimeSpan.Zero;
	/// <summary>
	/// Voice paths and motion names parsed from the level's assetName. OnSelect picks from each at
	/// random and skips an empty list.
	/// </summary>
	List<string> m_VoiceList = new List<string>() ;
	List<string> m_MotionList = new List<string>() ;
	
	/// <summary>
	/// Added on demand the first time a voice token is parsed. OnSelect stops it before each new
	/// voice so that clips do not overlap.
	/// </summary>
	AudioSource m_AudioSource;

	/// <summary>
	/// The level entry that GetProductionValue reuses until Level changes.
	/// </summary>
	BuildingModel.BuildingInfo m_buildingInfoCache = null;

	public bool IsExploreEntrance(){
		bool isExplore = false;
		// 43 and 48 are the IDs held by Type.ExploreEntrance and Type.ExploreBoard.
		if (this.Data.bId == 43 || this.Data.bId == 48){
			isExplore = true;
		}
		return isExplore;
	}

	/// <summary>
	/// ビルディングメニューの初期化(UI_TownのBuildingMenuのみに必要な初期化).
	/// </summary>
	public virtual void SetDefaultBuildingMenu()
	{
		// Sets up the building menu's buttons and label from this building's data. It does nothing
		// when no TownManager or BuildingMenu exists.
		if ((null == Singleton<TownManager>.I) ||
		    (null == Singleton<TownManager>.I.BuildingMenu))
		{
			return;
		}
		
		BuildingMenu menu = Singleton<TownManager>.I.BuildingMenu;
		// When level-up is possible, composition takes precedence: a composable building gets the
		// label and level-up state of a max-level building.
		if (true == this.EnableLevelUp())
		{
			menu.SetBuildingNameLabel(this.GetLevelLabelName(false == this.IsComposeEnable()));
			menu.SetLevelUpButton(false == this.IsComposeEnable());
		}
		else
		{
			menu.SetBuildingNameLabel(this.GetLevelLabelName(false));
			menu.SetLevelUpButton(false);
		}
		
		
		menu.SetActionButton(!(0 == this.Data.actionMode));
		menu.SetInfoButton(!(null == this.Info));
		menu.SetMoveButton(!(0 == this.Data.move));
		menu.SetRotateButton(this.IsRotatable());
		menu.SetComposeButton(this.IsComposeEnable());
		//時間変更は都市拠点と、都市拠点2種類のみ押せる
		menu.SetChangetimeButton(
			(menu.isCityBase(this.Data.bId) && 
			 Singleton<TownManager>.I.Data.IsVariation)
			);

		menu.SetTradeShopButton(IsTradeShop());
		menu.SetChangeModelButton(IsEnableChangeButton());
		menu.SetWebviewButton(this.Info != null && null != this.Info.webviewButton);
	}
	// 博物館？
	public bool IsMuseum()
	{
		return (Type.Museum == (Type)this.Data.bId);
	}
	//　博物館（地下）
	public bool IsBasementEntrance()
	{
		return (Type.BasementEntrance == (Type)this.Data.bId);
	}
	//　下宿
	public bool IsGallery()
	{
		return (Type.Gallery == (Type)this.Data.bId);
	}
	//　下宿（地下へ）
	public bool IsGallerBasementNext()
	{
		return (Type.GalleryBasementNext == (Type)this.Data.bId);
	}
	//　下宿（戻る）
	public bool IsGalleryBasementPre()
	{
		return (Type.GalleryBasementPre == (Type)this.Data.bId);
	}
	//　ジュークボックス?
	public bool IsJukeBox()
	{
		return (Type.JukeBox == (Type)this.Data.bId);
	}
	//　外空エリア? 進化ツリー
	public bool IsEvolveTree()
	{
		return Type.EvolveTree == (Type)this.Data.bId;
	}
	/// <summary>
	/// Covers all four album IDs, including AlbumBuilding2_unuse.
	/// </summary>
	public bool IsAlbumBuilding(){
		return Type.AlbumBuilding == (Type)this.Data.bId || Type.AlbumBuilding2_unuse == (Type)this.Data.bId || Type.AlbumBuilding2 == (Type)this.Data.bId || Type.AlbumBuilding3 == (Type)this.Data.bId;
	}

	public bool IsProjector()
	{
		return Type.Projector == (Type)this.Data.bId;
	}

	public bool IsJewelGenerator()
	{
		return Type.JewelGenerator == (Type)this.Data.bId;
	}
	public bool IsCharaAlbumBuilding()
	{
		// The three character album IDs are the ones OnPressedBalloon passes to OpenCharaAlbumUI.
		return Type.CharaAlbum1 == (Type)this.Data.bId || Type.CharaAlbum2 == (Type)this.Data.bId || Type.CharaAlbum3 == (Type)this.Data.bId;
	}
	public bool IsTradingCardAlbumBuilding()
	{
		return Type.TradingCardAlbum == (Type)this.Data.bId;
	}
	//　探索

	public bool IsExplorationNoteBuilding(){
		return Type.ExplorationNote == (Type)this.Data.bId;
	}

	/// <summary>
	/// A general comparison of Data.bId against any Type member, used for AlbumBuilding3 in
	/// CreateNotificationBalloon.
	/// </summary>
	public bool IsBuildingType(Type type){
		return type == (Type)this.Data.bId;
	}

	/// <summary>
	/// Returns at once for any building other than the two explore buildings.
	/// </summary>
	private void UpdateExploreBalloon()
	{
		if(!IsExploreEntrance())
			return;
		
		if(Singleton<TownManager>.I.isMultiStorageMode)
		{
			this.exploreBalloon.Show(false);
			return;
		}
		
		if(!Singleton<TownManager>.IsValid())
			return;
		
		if(default(TownManager.PlayingMode) != Singleton<TownManager>.I.NowPlayingMode || Singleton<TownManager>.I.IsWalkingMode)
		{
			this.exploreBalloon.Show(false);
			return;
		}
		
		// With nothing hiding it, the balloon follows the town's explore notice flag.
		this.exploreBalloon.Show(Singleton<TownManager>.I.Data.exploreNoticeFlg);
	}


	/// <summary>
	/// Starts from visible and lets each blocking condition switch it off, so the order of the
	/// checks does not matter.
	/// </summary>
	private void UpdateTradeBalloon()
	{
		// The balloon gives way to a visible production icon, movement, construction,
		// multi-storage mode, a playing mode other than the default, and walking mode.
		bool isActive = true;
		if(!Singleton<TownManager>.IsValid())
			return;

		//交易所ではない
		if(!IsTradeShop())
			isActive = false;
		//交易所だがではない
		if(this.Info == null || !HasTradeItem(this.Info.bId))
			isActive = false;
		//マルチストレージ中
		if(Singleton<TownManager>.I.isMultiStorageMode)
			isActive = false;
		//夜会中
		if(default(TownManager.PlayingMode) != Singleton<TownManager>.I.NowPlayingMode || Singleton<TownManager>.I.IsWalkingMode)
			isActive = false;
		//溜まったお金インジケーターが出ている
		if(null != this.productionValueIconObject && this.productionValueIconObject.gameObject.activeSelf)
			isActive = false;
		//移動中
		if(isMoving)
			isActive = false;

		//建設中
		if(	this.StateContext == null ||
			this.StateContext.CurrentState == null ||
			(int)Building.State.Construction == this.StateContext.CurrentState.GetID() ||
			(int)Building.State.ConstructionComplete == this.StateContext.CurrentState.GetID())
			isActive = false;

		// Show is called every frame with the final result.
		if(isActive)
			tradeBalloon.Show(true);
		else
			tradeBalloon.Show(false);
	}

	/// <summary>
	/// Hides the balloon during async setup, multi-storage mode, a playing mode other than the
	/// default, walking mode or movement. During construction it leaves the balloon as it was;
	/// otherwise it reactivates a hidden balloon.
	/// </summary>
	private void UpdateCommonBalloon()
	{
		if(!Singleton<TownManager>.IsValid())
			return;
		
		// バルーンも定義されてなければ早期リターン
		if(!HasBalloonImage() && !HasBalloonSprite())
			return;
		
		// Hidden while TownManager is still setting buildings up asynchronously.
		if(Singleton<TownManager>.I.IsSetupASyncBuilding)
		{
			this.balloonBase.gameObject.SetActive(false);
			return;
		}
		
		//マルチストレージ中
		if(Singleton<TownManager>.I.isMultiStorageMode)
		{
			this.balloonBase.gameObject.SetActive(false);
			return;
		}
		
		//夜会中
		if(default(TownManager.PlayingMode) != Singleton<TownManager>.I.NowPlayingMode || Singleton<TownManager>.I.IsWalkingMode)
		{
			this.balloonBase.gameObject.SetActive(false);
			return;
		}
		
		//移動中
		if(isMoving)
		{
			this.balloonBase.gameObject.SetActive(false);
			return;
		}
		
		//建設中
		if(	this.StateContext == null ||
			this.StateContext.CurrentState == null ||
			(int)Building.State.Construction == this.StateContext.CurrentState.GetID() ||
			(int)Building.State.ConstructionComplete == this.StateContext.CurrentState.GetID())
			return;
		
		// Reactivates the balloon only when it is hidden, through the virtual method below, which
		// subclasses may override.
		if(this.balloonBase.gameObject.activeSelf == false)
			this.SetActiveBalloonBase();
	}

	/// <summary>
	/// The default behaviour simply activates the common balloon object.
	/// </summary>
	public virtual void SetActiveBalloonBase()
	{
		this.balloonBase.gameObject.SetActive(true);
	}

	//指定色・指定部位(最初のmaterialとすべてのmaterial)を塗りつぶし
	public void ChangeColor(Color color)
	{
		// Like the first shader pass in CreateModelObjectAfter, but tints with the given colour.
		// Shadow materials get the shadow shader and no tint. It changes shared materials, so
		// other renderers using them change too.
		foreach (Renderer r in this.GetComponentsInChildren<Renderer>())
		{
			foreach (Material m in r.sharedMaterials)
			{
				if (-1 != m.name.IndexOf("bld_mat_sha_"))
				{
					m.shader = this.shadowBuildingShader;
				}
				else if (-1 != m.name.IndexOf("bld_mat_") ||
					-1 != m.name.IndexOf("deco_"))
				{
					m.shader = this.defaultBuildingShader;
					m.SetColor("_Color", color);
				}
			}
		}
	}

	/// <summary>
	/// The level-up state is taken from EnableLevelUp.
	/// </summary>
	public string GetLevelLabelName()
	{
		return this.GetLevelLabelName(this.EnableLevelUp());
	}

	/// <summary>
	/// Chooses the label in priority order. A building without level-up shows its level or max
	/// against the master maximum. A single-level building shows only its name. A startup building
	/// shows its level with a constructing tag. Otherwise enableLevelUp chooses between level and
	/// max.
	/// </summary>
	public string GetLevelLabelName(bool enableLevelUp)
	{
		string buildingName;

		// 最大レベルを取得（マスタ不整合等の理由により未登録レベルが取得された際はサーバー側に故障解除依頼が送られます）
		if (0 == this.Data.levelup)
		{
			int maxLevel = this.Data.GetMaxLevel();
			if (this.Level < maxLevel)
			{
				buildingName = string.Format("{0}({1}{2})", this.Data.name, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), this.Level);
			}
			else
			{
				buildingName = string.Format("{0}({1})", this.Data.name, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.LV_MAX));
			}
		}
		else if (false == this.HasMultiLevel())
		{
			buildingName = this.Data.name;
		}
		else if (true == this.isStartup)
		{
			buildingName = string.Format("{0}({1}{2} {3})", this.Data.name, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), this.Level, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_CONSTRUCTING));
		}
		else if (true == enableLevelUp)
		{
			buildingName = string.Format("{0}({1}{2})", this.Data.name, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV), this.Level);
		}
		else
		{
			buildingName = string.Format("{0}({1})", this.Data.name, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.LV_MAX));
		}

		return buildingName;
	}

	/// <summary>
	/// レベルという概念があるか
	/// </summary>
	public bool HasMultiLevel()
	{
		if (null == this.Data)
		{
			return false;
		}
		
		return this.Data.HasMultiLevel();
	}

	/// <summary>
	/// 回転を行う対象か取得
	/// </summary>
	/// <returns></returns>
	public bool IsRotatable()
	{
		if (null == this.Data)
		{
			return false;
		}
		
		// 装飾カテゴリの場合は、回転を行う対象が定義されている
		if (this.Data.Category == Refer.BuildingCategory.Decoration)
		{
			return true;
		}
		
		// 建物カテゴリだが アドバンスパーティの石像 or 装飾品の場合は回転を行う対象が定義されている
		if (this.Data.SubCategory == Refer.BuildingSubCategory.Statue ||
		    this.Data.SubCategory == Refer.BuildingSubCategory.Decoration)
		{
			return true;
		}
		
		return false;
	}


	/// <summary>
	/// 建物のアクション.
	/// </summary>
	public virtual void BuildingAction()
	{
		Singleton<TownManager>.I.OnAction(this);
	}

	/// <summary>
	/// 各建物毎の補正が必要な場合はオーバーライドして返す
	/// </summary>
	/// <returns></returns>
	public virtual Vector3 GetMoveCameraPos(){
		return new Vector3(0,0,0);
	}

	/// <summary>
	/// 履歴変更ボタンの可否(履歴変更数が0の建物は出ないようにする ）
	/// </summary>
	public bool IsEnableChangeButton(){
		// Info must be set. One or more alternate models enable the button.
		if(this.Info.models.Count >= 1){
			return true;
		}else{
			return false;
		}
	}

	#region コンストラクト系
	//// <summary>
	/// 建設中、建設完了にに更なる状態を新規作成する場合は引数に設定して下さい
	public bool IsConstruction()
	{
		// True during startup or in either construction state. StateContext and its current state
		// must exist.
		bool isConstruction = false;
		//起動中は何かしらの建設中
		isConstruction |= this.isStartup;
		
		// 建設中
		isConstruction |= (int)Building.State.Construction == this.StateContext.CurrentState.GetID();
		// 建設完了
		isConstruction |= (int)Building.State.ConstructionComplete == this.StateContext.CurrentState.GetID();

		return isConstruction;
	}

	public bool IsStateConstruction()
	{
		return (int)Building.State.Construction == this.StateContext.CurrentState.GetID();
	}

	public bool IsStateConstructionComplete()
	{
		return (int)Building.State.ConstructionComplete == this.StateContext.CurrentState.GetID();
	}

	/// <summary>
	/// ビルディング一括建設用メソッド
	///  条件として　ステートが2以外でコールしないでください。
	/// </summary>
	public void ConstructionBundleComplete()
	{
		// Does nothing unless the current state is ConstructionComplete, so calling it for other
		// buildings in a batch has no effect.
		if (this.IsStateConstructionComplete())
		{
			((BuildingStateConstructionComplete)this.StateContext.CurrentState).Complete(true);
		}
	}
	/// <summary>
	/// ビルディング上棟指定条件を満たすのかをかえします
	/// </summary>
	public string GetConstructionCompleteTalkFileName()
	{
		// Returns the first '[ta]' token of the level's assetName, without its tag, but only when
		// assetCategory is 1; otherwise it returns an empty string.
		string fileName = string.Empty;
		BuildingModel.BuildingInfo tempBuildInfo = this.Data.cityBuildlingLevelMasterArr.Find(delegate(BuildingModel.BuildingInfo o) {
			return (o.bLevel == this.Level);
		});

		// ここでアクションを取得し呼び出し
		if (null != tempBuildInfo
			&& tempBuildInfo.assetCategory == 1
			&& !string.IsNullOrEmpty(tempBuildInfo.assetName)
			)
		{
			// For 'a,[ta]talk01,[ta]b' the loop stops at the first match and returns 'talk01'.
			string[] args = tempBuildInfo.assetName.Split(',');
			for (int k = 0; k < args.Length; ++k)
			{
				//[ta]のテーブル名を取得
				if (args[k].Contains("[ta]"))
				{
					fileName = args[k].Replace("[ta]", string.Empty);
					break;
				}
			}
		}
		return fileName;
	}
	#endregion

	#region 交易所チュートリアル
	public bool HasTradeShopTutorial () {
		// Needs trade info at level 1 whose trading is open at TownManager's current time and
		// which names an asset.
		return trade_shop_info != null && this.Level == 1 && trade_shop_info.EnableOpenTrade(TownManager.GetNowDateTime()) && !string.IsNullOrEmpty(trade_shop_info.assetName);
	}
	#endregion

	/// <summary>
	/// Empty hooks for subclasses.
	/// </summary>
	public virtual void OnBuiltSingle()
	{
	}
	public virtual void OnMultipleCreated()
	{
	}

	/// <summary>
	/// 建設時短縮チケットを使用可能？
	/// </summary>
	/// <returns>使用できる場合はtrue, 使用できない場合はfalse</returns>
	public bool IsEnableUseBuildTimeShortenTicket()
	{
		// Usable when not prohibited and the uses so far are below the per-building maximum. With
		// a maximum of 2, counts 0 and 1 allow it and 2 does not.
		if (this.IsProhibitUseBuildTimeShortenTicket() ||
		    this.Info == null) return false;

		return (this.Info.sTicketUseCount < this.Data.sTicketMaxUseCount);
	}

	/// <summary>
	/// 建設時短縮チケットを使用禁止？
	/// </summary>
	/// <returns>使用できない場合はtrue, 使用できる場合はfalse</returns>
	public bool IsProhibitUseBuildTimeShortenTicket()
	{
		// Missing data or instance info prohibits use.
		if (this.Data == null || this.Info == null)
		{
			return true;
		}
		//建築中（プロパティでチケット１使用済みしか見れない）
		if (this.isStartup && this.Info.bLevel <= BUILD_TICKET_DISABLE_USE_LEVEL)
		{
			return true;
		}

		// 使用回数を持っていない場合は使用不可
		if (this.Data.sTicketMaxUseCount < 1)
		{
			// A maximum below 1 means this building never accepts the ticket.
			return true;
		}

		return false;
	}
}
