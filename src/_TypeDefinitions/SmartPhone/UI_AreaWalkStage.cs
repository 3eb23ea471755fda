/*
 * Runs the 3D walk mode of an area map screen. It loads the area's field, location, event and
 * drop-item prefabs, spawns the player's leader unit as a walking character, and maps positions
 * between the 2D map and the 3D field. Setup must run first, and its coroutine builds the field
 * before the character because the character's placement and camera use the scale and extend data
 * that field loading reads. Open and Close switch the map's render-texture camera and the outline
 * sizes into walk settings and back, using values captured during setup. Location taps only act
 * while the stage is open and after a one-second cooldown that Update counts down.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class UI_AreaWalkStage : MonoBehaviour
{
    /// <summary>
    /// Seconds that must pass after Open, or after a location change, before another location tap
    /// is acted on. Update counts it down with UI delta time.
    /// </summary>
    private const float AREAWALK_TIME_CHANGE_LOCATION_WAIT = 1f;

    [SerializeField]
    private AreaWalkCamera cameraMain;

    /// <summary>
    /// Settings of the map's render-texture camera, captured in SetupImp so that Close can put them
    /// back after Open overrides them.
    /// </summary>
    private CameraClearFlags cameraRT_ClearFlagsOrg;
    private LayerMask cameraRT_LayerMaskOrg;

    /// <summary>
    /// Outline distance sizes from CameraManager, captured in SetupImp and restored by Close. The
    /// initializers only matter if Close runs before that capture.
    /// </summary>
    private float camera_OutlineMinOrg = 0.003f;
    private float camera_OutlineMaxOrg = 0.001f;
    private float cameraRT_nearOrg = 0.01f;
    private float cameraRT_farOrg = 4f;

    [SerializeField]
    private GameObject placeChara;
    [SerializeField]
    private GameObject placeField;

    /// <summary>
    /// isOpen gates location taps through isVallidChangeLocation. Open sets it and Close clears it.
    /// </summary>
    public bool isOpen = false;
    public bool isFirstZoomIn = true;

    private UI_Area uiArea;

    /// <summary>
    /// Invoked at the start of Close when non-null, and cleared in OnDestroy.
    /// </summary>
    private System.Action callbackClose;

    private Player area_walker;
    /// <summary>
    /// Filled by loadExtendData. It stays null when loading fails, which isEnableSunlight and
    /// CreateWalkLocation check for.
    /// </summary>
    private AreaExtendData.Param extendDataParam;

	/// <summary>
	/// Setup replaces sizeMap with the map texture width, and createField replaces scaleMap with
	/// the area's FieldScale. OffsetMapPos is 0 for a 1024-wide map and 512 for a 2048-wide one.
	/// </summary>
	private float sizeMap = 1024.0f;
private float scaleMap = 10.0f;
	private float ScaleMap { get { return scaleMap; } }
	private float OffsetMapPos { get { return sizeMap * 0.5f - 512.0f; } }

	public float timerWaitChangeLocation = AREAWALK_TIME_CHANGE_LOCATION_WAIT;


	/// <summary>
	/// Writes the walker's 3D position onto the map's 2D character marker, keeping the marker's own
	/// z so its depth does not change. It does nothing if either object is missing.
	/// </summary>
	public void SetCharaPos3Dto2D() {
		GameObject objCharaWalker = uiArea.m_MapInfo.m_CharacterAdjust;
		if( null != area_walker && null != objCharaWalker ) {
			objCharaWalker.transform.localPosition = cnvPos3Dto2D( area_walker.transform.localPosition, objCharaWalker.transform.localPosition.z );
		}
	}
	/// <summary>
	/// Moves the walker to the field point under the map's character marker. Open uses this so
	/// walking resumes from wherever the marker is.
	/// </summary>
	void SetCharaPos2Dto3D() {
		GameObject objCharaWalker = uiArea.m_MapInfo.m_CharacterAdjust;
		if( null != area_walker && null != objCharaWalker ) {
			area_walker.transform.localPosition = cnvPos2Dto3D( objCharaWalker.transform.localPosition );
		}
	}

	/// <summary>
	/// Converts a 2D map point to the 3D field by dividing by the scale and putting the
	/// offset-shifted map y onto field z. The returned height is always 0. With scale 10 and a 1024
	/// map, (100, 200) gives (10, 0, 20).
	/// </summary>
	Vector3 cnvPos2Dto3D( Vector3 pos2d ) {
		Vector3 ret = new Vector3(
			pos2d.x / ScaleMap,
			0,
			(pos2d.y + OffsetMapPos) / ScaleMap);
		return ret;
	}
	/// <summary>
	/// Inverse of cnvPos2Dto3D, with the caller's depth in z. With the same settings, (10, 0, 20)
	/// gives (100, 200, depth).
	/// </summary>
	Vector3 cnvPos3Dto2D( Vector3 pos3d, float depth ) {
		Vector3 ret = new Vector3(
			pos3d.x * ScaleMap,
			pos3d.z * ScaleMap - OffsetMapPos,
			depth);
		return ret;
	}
	/// <summary>
	/// Converts a direction or offset rather than a point, so no map offset is applied. At scale
	/// 10, (0, 0, -1) becomes (0, -10, 0).
	/// </summary>
	Vector3 cnvVec3Dto2D( Vector3 vec3d ) {
		Vector3 ret = new Vector3(
			vec3d.x * ScaleMap,
			vec3d.z * ScaleMap,
			0);
		return ret;
	}



    /// <summary>
    /// Parents this stage under the area UI with identity local scale and position, then starts the
    /// asynchronous build. The character adjust computed here uses the default scale, and
    /// createField overwrites it once the area's FieldScale is known.
    /// </summary>
    public void Setup( UI_Area in_uiArea, Action onComplete = null )
    {
        this.uiArea = in_uiArea;

		// The map width sets OffsetMapPos, so it must be assigned before any conversion runs.
		sizeMap = this.uiArea.m_MapInfo.m_Map.width;

		transform.parent = uiArea.transform;
        transform.localScale = Vector3.one;
        transform.localPosition = Vector3.zero;

		Vector3 charaPos2D_Adj = cnvVec3Dto2D( new Vector3( 0, 0, -1.0f ) );
		this.uiArea.m_MapInfo.m_TestCharaPosAdjust.x = charaPos2D_Adj.x;
		this.uiArea.m_MapInfo.m_TestCharaPosAdjust.y = charaPos2D_Adj.y;

        StartCoroutine( SetupImp( onComplete ) );
    }
    private IEnumerator SetupImp( Action onComplete )
    {
        // FrontalCollider stays on from here until the loading below has finished.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<CameraManager>.I.root3D = cameraMain.camera;

        // Order matters: createField loads extendDataParam and scaleMap, which createCharaUser
        // needs for placement and camera setup.
        yield return StartCoroutine( createField() );
        yield return StartCoroutine( createCharaUser() );

        // The current outline sizes are saved before being overwritten, so Close can restore them.
        camera_OutlineMinOrg = Singleton<CameraManager>.I.outlineMinDistanceSize;
        camera_OutlineMaxOrg = Singleton<CameraManager>.I.outlineMaxDistanceSize;
		Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = 0.001f;

		// Captured before Open changes these values, so Close can restore them.
		Camera cameraRT = uiArea.m_MapInfo.m_3DCameraRenderTexture;
		cameraRT_ClearFlagsOrg = cameraRT.clearFlags;
		cameraRT_LayerMaskOrg = (LayerMask)cameraRT.cullingMask;
		cameraRT_nearOrg = cameraRT.nearClipPlane;
		cameraRT_farOrg = cameraRT.farClipPlane;

        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

        // The stage stays hidden until Open, and onComplete runs after it is hidden.
        this.gameObject.SetActive(false);

        if( onComplete != null )
        {
            onComplete.Invoke();
        }

        yield return 0;
    }

    /// <summary>
    /// Reads the area's extend-data text asset and parses it into extendDataParam. A missing asset
    /// or a parse exception switches to the Fatal out-game scene and returns false, leaving
    /// extendDataParam unchanged.
    /// </summary>
    private bool loadExtendData() {
		TextAsset textAsset = null;
		string path = AreaExtendData.GetPath( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId );
		textAsset = Singleton<ResourceManager>.I.Load( path ) as TextAsset;
		if( textAsset == null )
		{
			SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			return false;
		}

		try
		{
			extendDataParam = JSONSerializer.Deserialize<AreaExtendData.Param>( textAsset.text );
		}
		catch( System.Exception )
		{
			//json error
			SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
			return false;
		}

		return true;
	}

    /// <summary>
    /// Collects every prefab path the field needs, loads them in one async batch, and applies the
    /// area's extend data. It then instantiates the field, one model per location, the event marker
    /// and one model per drop item, all under placeField. Area ids are padded to three digits, so
    /// area 7 reads from "Area/007/Prefabs/".
    /// </summary>
    private IEnumerator createField()
    {
		AreaModel.Param paramArea = Singleton<GlobalDataManager>.I.m_CurrentArea;

        const string pathModels = "Area/{0}/Prefabs/";

        int areaId = paramArea.areaId;

        string pathFieldModel = string.Format( pathModels+"{1}.prefab",
                                                areaId.ToString("000"),
                                                Singleton<GlobalDataManager>.I.m_CurrentArea.questList.walkFieldName );
        string pathLocationMarkNew = string.Format( pathModels+"mdl_location_mark_new.prefab", areaId.ToString("000") );
		string pathLocationMarkClr = string.Format( pathModels+"mdl_location_mark_cleared.prefab", areaId.ToString("000") );
		string pathLocationMarkClrQ = string.Format( pathModels+"mdl_location_mark_cleared_question.prefab", areaId.ToString("000") );
		string pathLocationMarkComp = string.Format( pathModels+"mdl_location_mark_complete.prefab", areaId.ToString("000") );

        // The four mark prefabs are loaded here but not instantiated in this method; they are
        // passed on to AreaWalkLocation.Open inside assets.
        List<string> paths = new List<string>();
        paths.Add( pathFieldModel );
        paths.Add( getPathWalkLocationEventModel() );
        paths.Add( pathLocationMarkNew );
        paths.Add( pathLocationMarkClr );
        paths.Add( pathLocationMarkClrQ );
		paths.Add( pathLocationMarkComp );
		paths.Add( AreaExtendData.GetPath( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId ) );

		// Locations and drop items may share a prefab, so each path is added only once.
		for( int iFor = 0; iFor < paramArea.questList.locations.Count; ++iFor )
        {
            string pathLocationModel = getPathWalkLocationModel( iFor );
            if( false == paths.Contains( pathLocationModel ) )
            {
                paths.Add( pathLocationModel );
            }
        }
		for( int iFor = 0; iFor < paramArea.questList.walkDropItems.Count; ++iFor )
		{
			string pathDropItemModel = getPathWalkDropItemModel( iFor );
			if( false == paths.Contains( pathDropItemModel ) )
			{
				paths.Add( pathDropItemModel );
			}
		}


        AssetsModel assets = null;
        yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( paths, this, delegate( AssetsModel a ) {
            assets = a;
        }));

		// When extend data fails to load, the default scale, colors and character adjust stay in
		// place and instantiation below still proceeds.
		if( this.loadExtendData() ) {
scaleMap = this.extendDataParam.walk_mode_param.FieldScale;
			Vector3 chrAdj = cnvVec3Dto2D( new Vector3( this.extendDataParam.walk_mode_param.CharaPosAdjustX, 0, this.extendDataParam.walk_mode_param.CharaPosAdjustZ ) );
			this.uiArea.m_MapInfo.m_TestCharaPosAdjust.x = chrAdj.x;
			this.uiArea.m_MapInfo.m_TestCharaPosAdjust.y = chrAdj.y;

			Color colorMul = Color.white;
			Color colorBg = Color.white;
			// Channels are stored as 0–255 values, and dividing by 255 gives Unity's 0–1 range:
			// 128 becomes about 0.502. Any other difficulty value uses the Normal set.
			switch( Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty ) {
			case AreaModel.Param.Difficulty.Normal:
			default:
				colorMul = new Color( this.extendDataParam.walk_mode_param.NrmEmvMulR / 255.0f, this.extendDataParam.walk_mode_param.NrmEmvMulG / 255.0f, this.extendDataParam.walk_mode_param.NrmEmvMulB / 255.0f );
				colorBg = new Color( this.extendDataParam.walk_mode_param.NrmEmvBgR / 255.0f, this.extendDataParam.walk_mode_param.NrmEmvBgG / 255.0f, this.extendDataParam.walk_mode_param.NrmEmvBgB / 255.0f );
				break;
			case AreaModel.Param.Difficulty.Hard:
				colorMul = new Color( this.extendDataParam.walk_mode_param.HrdEmvMulR / 255.0f, this.extendDataParam.walk_mode_param.HrdEmvMulG / 255.0f, this.extendDataParam.walk_mode_param.HrdEmvMulB / 255.0f );
				colorBg = new Color( this.extendDataParam.walk_mode_param.HrdEmvBgR / 255.0f, this.extendDataParam.walk_mode_param.HrdEmvBgG / 255.0f, this.extendDataParam.walk_mode_param.HrdEmvBgB / 255.0f );
				break;
			case AreaModel.Param.Difficulty.Nightmare:
				colorMul = new Color( this.extendDataParam.walk_mode_param.NgmEmvMulR / 255.0f, this.extendDataParam.walk_mode_param.NgmEmvMulG / 255.0f, this.extendDataParam.walk_mode_param.NgmEmvMulB / 255.0f );
				colorBg = new Color( this.extendDataParam.walk_mode_param.NgmEmvBgR / 255.0f, this.extendDataParam.walk_mode_param.NgmEmvBgG / 255.0f, this.extendDataParam.walk_mode_param.NgmEmvBgB / 255.0f );
				break;
			}
			// These are set as global shader properties, so every material that reads these names
			// picks them up.
			Shader.SetGlobalColor( "_BackGroundMulColor", colorMul );
			Shader.SetGlobalColor( "_HorizontalColor", colorBg );
		}


		{
			GameObject objModel = Instantiate( assets.results[ pathFieldModel ].asset ) as GameObject;
			if( null != objModel ) {
				objModel.transform.parent = placeField.transform;
				objModel.transform.localPosition = Vector3.zero;
				objModel.transform.localRotation = Quaternion.identity;
				objModel.transform.localScale = Vector3.one;
			}
		}


        // The index i here matches the index used when collecting paths, so
        // getPathWalkLocationModel yields the same results key.
        for( int iFor = 0; iFor < paramArea.questList.locations.Count; ++iFor )
        {
            CreateWalkLocation( iFor, assets );
        }
        CreateWalkLocationEvent( assets );
		for( int iFor = 0; iFor < paramArea.questList.walkDropItems.Count; ++iFor )
		{
			CreateWalkDropItem( iFor, assets );
		}

		yield return 0;
    }

/// <summary>
/// Returns the sunlight flag for the current difficulty. It returns true when extend data is absent
/// or the difficulty is none of the three.
/// </summary>
public bool isEnableSunlight() {
	if( extendDataParam != null ) {
		switch( Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty ) {
			case AreaModel.Param.Difficulty.Normal:
				return extendDataParam.walk_mode_param.NrmSunlight;
			case AreaModel.Param.Difficulty.Hard:
				return extendDataParam.walk_mode_param.HrdSunlight;
			case AreaModel.Param.Difficulty.Nightmare:
				return extendDataParam.walk_mode_param.NgmSunlight;
		}
	}
	return true;
}

    /// <summary>
    /// Chooses the location model in priority order: walkModelName, then iconName, then a generic
    /// secret or default model with a difficulty suffix. For example, a non-secret location in area
    /// 12 on Hard gives "Area/012/Prefabs/mdl_location_default_hard.prefab". The difficulty is read
    /// on each call, so it must not change between collecting paths and instantiating, or the
    /// lookup in assets.results misses.
    /// </summary>
    private string getPathWalkLocationModel( int idx )
    {
        AreaModel.Param paramArea = Singleton<GlobalDataManager>.I.m_CurrentArea;
        const string pathModels = "Area/{0}/Prefabs/";
        if( false == string.IsNullOrEmpty( paramArea.questList.locations[ idx ].walkModelName ) )
        {
            return string.Format( pathModels+"{1}.prefab", paramArea.areaId.ToString("000"), paramArea.questList.locations[ idx ].walkModelName );
        }
        else
        if( false == string.IsNullOrEmpty( paramArea.questList.locations[ idx ].iconName ) )
        {
            return string.Format( pathModels+"{1}.prefab", paramArea.areaId.ToString("000"), paramArea.questList.locations[ idx ].iconName );
        }
        else
        {
            string modelType = string.Empty;
            if( paramArea.questList.locations[idx].IsSecret() )
                modelType = "mdl_location_secret";
            else
                modelType = "mdl_location_default";

            string strDiff = string.Empty;
            switch( Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty )
            {
            case AreaModel.Param.Difficulty.Normal:
                break;
            case AreaModel.Param.Difficulty.Hard:
                strDiff = "_hard";
                break;
            case AreaModel.Param.Difficulty.Nightmare:
                strDiff = "_nightmare";
                break;
            }

            return string.Format( pathModels+"{1}"+strDiff+".prefab", paramArea.areaId.ToString("000"), modelType );
		}
    }
    private string getPathWalkLocationEventModel()
    {
        AreaModel.Param paramArea = Singleton<GlobalDataManager>.I.m_CurrentArea;
        const string pathModels = "Area/{0}/Prefabs/";
        return string.Format( pathModels+"mdl_location_event.prefab", paramArea.areaId.ToString("000") );
    }

    /// <summary>
    /// Places one location model at its map position converted to field coordinates and attaches an
    /// AreaWalkLocation. When the stage is open and the cooldown has run out, its callback restarts
    /// the cooldown, records the location as current and asks the area UI to switch to it.
    /// </summary>
    private void CreateWalkLocation( int idx, AssetsModel assets )
    {
        LocationModel.Param location = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.locations[ idx ];

		GameObject objModel = Instantiate( assets.results[ getPathWalkLocationModel( idx ) ].asset ) as GameObject;
		if( null != objModel ) {
			objModel.transform.parent = placeField.transform;
			objModel.transform.localPosition = cnvPos2Dto3D( new Vector3( location.Pos.x, location.Pos.y, 0 ) );
			objModel.transform.localRotation = Quaternion.identity;
			objModel.transform.localScale = Vector3.one;
		}
        AreaWalkLocation areaWalkLocation = objModel.AddComponent<AreaWalkLocation>();
        areaWalkLocation.Open( location, assets, () => {
            if( isVallidChangeLocation() ) {
                ResetTimerWaitChangeLocation();
                Singleton<GlobalDataManager>.I.m_CurrentLocation = location;
                uiArea.ChangePlaceWalkModeLocation(false);
            }
        });
		if( extendDataParam != null ) {
			areaWalkLocation.status_mark_rot_spd = extendDataParam.walk_mode_param.LocationStatusMarkRotSpd;
		}
    }
    /// <summary>
    /// Works like CreateWalkLocation but for the area's event icon. No location record is passed,
    /// and the change call passes true without setting a current location.
    /// </summary>
    private void CreateWalkLocationEvent( AssetsModel assets )
    {
        AreaModel.Param paramArea = Singleton<GlobalDataManager>.I.m_CurrentArea;

		GameObject objModel = Instantiate( assets.results[ getPathWalkLocationEventModel() ].asset ) as GameObject;
		if( null != objModel ) {
			objModel.transform.parent = placeField.transform;
			objModel.transform.localPosition = cnvPos2Dto3D( new Vector3( paramArea.eventIconPos.x, paramArea.eventIconPos.y, 0 ) );
			objModel.transform.localRotation = Quaternion.identity;
			objModel.transform.localScale = Vector3.one;
		}
        AreaWalkLocation areaWalkLocation = objModel.AddComponent<AreaWalkLocation>();
        areaWalkLocation.Open( null, assets, () => {
            if( isVallidChangeLocation() ) {
                ResetTimerWaitChangeLocation();
                uiArea.ChangePlaceWalkModeLocation(true);
            }
        });
    }

    /// <summary>
    /// Uses the item's own model name if one is set, otherwise the area's shared drop item box
    /// prefab.
    /// </summary>
    private string getPathWalkDropItemModel( int idx )
    {
        AreaModel.Param paramArea = Singleton<GlobalDataManager>.I.m_CurrentArea;
        const string pathModels = "Area/{0}/Prefabs/";
        if( false == string.IsNullOrEmpty( paramArea.questList.walkDropItems[ idx ].mdl ) )
        {
            return string.Format( pathModels+"{1}.prefab", paramArea.areaId.ToString("000"), paramArea.questList.walkDropItems[ idx ].mdl );
        }
        else
        {
            string modelType = "mdl_drop_item_box";
            return string.Format( pathModels+"{1}.prefab", paramArea.areaId.ToString("000"), modelType );
        }
    }
    /// <summary>
    /// Places one drop item, turned 180 degrees about Y after its rotation is reset. cnvPos2Dto3D
    /// does not read z, so posH has no effect on the position.
    /// </summary>
    private void CreateWalkDropItem( int idx, AssetsModel assets )
    {
        QuestListModel.Param.WalkDropItem drop_item = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.walkDropItems[ idx ];

		GameObject objModel = Instantiate( assets.results[ getPathWalkDropItemModel( idx ) ].asset ) as GameObject;
		if( null != objModel ) {
			objModel.transform.parent = placeField.transform;
			objModel.transform.localPosition = cnvPos2Dto3D( new Vector3( drop_item.posX, drop_item.posY, drop_item.posH ) );
			objModel.transform.localRotation = Quaternion.identity;
			objModel.transform.Rotate( 0.0f, 180.0f, 0.0f );
			objModel.transform.localScale = Vector3.one;
		}
        AreaWalkDropItem areaWalkDropItem = objModel.AddComponent<AreaWalkDropItem>();
        areaWalkDropItem.Open( drop_item, delegate () {

        });
    }


	/// <summary>
	/// Removes any previous walker, then spawns the current deck's hand leader unit on the Player
	/// layer under placeChara. Because cleanupCharaUser always nulls area_walker, the block below
	/// always runs. Placement reads the 2D marker and scaleMap, and camera setup reads
	/// extendDataParam, both of which come from createField. The walker is finally registered as
	/// CharacterManager's myChara.
	/// </summary>
	public IEnumerator createCharaUser()
	{
		cleanupCharaUser();

		if( null == this.area_walker ) {
			UnitModel.Param paramUnit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit;
			area_walker = Singleton<CharacterManager>.I.PopAreaWalkCharacter( paramUnit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer( "Player" ) );
			area_walker.gameObject.AddComponent<AreaWalkUserController>();
			area_walker.transform.parent = placeChara.transform;
			area_walker.transform.localRotation = Quaternion.Euler( 0, 180, 0 );
			area_walker.StatusColor = Color.white;
			area_walker.MoveSpeedCoefficient = 1.0f;

			this.SetCharaPos2Dto3D();

			cameraMain.SetupWalkMode( this.area_walker, this.extendDataParam );
			area_walker.MainCamera = cameraMain;

			CopyTransform cpyTrns = uiArea.m_MapInfo.m_3DCameraRenderTexture.gameObject.GetComponent<CopyTransform>();
			cameraMain.SetObjCameraRT( cpyTrns.gameObject );

			// The stick is created hidden, and Open shows it.
			GameObject virtualStick = Instantiate( Resources.Load( "Common/Prefabs/VirtualJoyStick" ) ) as GameObject;
			virtualStick.transform.parent = uiArea.transform;
			virtualStick.transform.localScale = Vector3.one;
			virtualStick.transform.localPosition = Vector3.zero;
			virtualStick.transform.localRotation = Quaternion.identity;

			AreaWalkUserController user = (AreaWalkUserController)area_walker.controller;
			user.virtualStick = virtualStick.GetComponent<VirtualStick>();
			user.virtualStick.SetVirtualStickDisp( false );
			user.mainCamera = cameraMain.camera;

		    Singleton<CharacterManager>.I.myChara = area_walker;
			Singleton<CharacterManager>.I.myChara.characterController.enabled = true;
		}

		yield return 0;
	}
	/// <summary>
	/// Destroys the virtual stick and restores the target's default shader. It then drops the
	/// target, destroys the walker and clears myChara. It does nothing when there is no walker.
	/// </summary>
	public void cleanupCharaUser()
	{
		if( null != this.area_walker ) {
			if( null != this.area_walker.controller ) {
				AreaWalkUserController user = (AreaWalkUserController)this.area_walker.controller;
				if( null != user  && null != user.virtualStick ) {
					Destroy( user.virtualStick.gameObject );
				}
			}
			if( null != this.area_walker.TargetObject ) {
				this.area_walker.TargetObject.SetupDefaultShader();
			}
			this.area_walker.LostTarget();
			Destroy( this.area_walker.gameObject );
			this.area_walker = null;
			Singleton<CharacterManager>.I.myChara = null;
		}
	}
    void OnDestroy()
    {
        callbackClose = null;
    }

    /// <summary>
    /// The timer only counts while it is positive, so it stops at or just below zero.
    /// </summary>
    public void Update()
    {
        if( timerWaitChangeLocation > 0.0f )
        {
            timerWaitChangeLocation -= Singleton<TimeManager>.I.DeltaTimeUI;
        }
    }
    /// <summary>
    /// Returns true only when the stage is open and the cooldown has expired.
    /// </summary>
    public bool isVallidChangeLocation()
    {
        if( false == isOpen )       { return false; }
        if( timerWaitChangeLocation > 0.0f ) { return false; }
        return true;
    }

    public void ResetTimerWaitChangeLocation()
    {
        this.timerWaitChangeLocation = AREAWALK_TIME_CHANGE_LOCATION_WAIT;
    }
    /// <summary>
    /// Re-enters walk mode. It shows the stage, re-registers the walker as myChara, moves it to the
    /// map marker, resets its camera and shows the virtual stick with a zeroed direction. The
    /// render-texture camera is switched to a 1–1200 clip range, a solid color clear and a culling
    /// mask of six layers, which Close restores. The cooldown restarts, so taps in the first second
    /// are ignored.
    /// </summary>
    public void Open()
    {
        this.gameObject.SetActive( true );

		if( null != this.area_walker ) {
			Singleton<CharacterManager>.I.myChara = area_walker;
			SetCharaPos2Dto3D();
	        area_walker.Idle();

			AreaWalkCamera awcam = Singleton<CameraManager>.I.root3D.GetComponent<AreaWalkCamera>();
			awcam.SetupWalkMode( this.area_walker, this.extendDataParam );
			AreaWalkUserController user = (AreaWalkUserController)area_walker.controller;
			if( null != user ) {
				user.virtualStick.SetVirtualStickDisp( true );
				user.virtualStick.HideMoveCircleForced();
				user.virtualStick.StickDirection = Vector2.zero;
				user.virtualStick.gameObject.SetActive( true );
			}
		}

		CopyTransform cpyTrns = uiArea.m_MapInfo.m_3DCameraRenderTexture.gameObject.GetComponent<CopyTransform>();
		cpyTrns.enabled = false;

		Camera cameraRT = uiArea.m_MapInfo.m_3DCameraRenderTexture;
		cameraRT.nearClipPlane = 1f;
		cameraRT.farClipPlane = 1200f;
		cameraRT.clearFlags = CameraClearFlags.SolidColor;
		cameraRT.cullingMask = 0;
		// & 0x1F keeps the shift in 0–31. A layer name that does not exist yields -1, which
		// becomes bit 31.
		cameraRT.cullingMask |= 1 << ( LayerMask.NameToLayer( "Default" ) & 0x1F );
		cameraRT.cullingMask |= 1 << ( LayerMask.NameToLayer( "Stage" ) & 0x1F );
		cameraRT.cullingMask |= 1 << ( LayerMask.NameToLayer( "StageObject" ) & 0x1F );
		cameraRT.cullingMask |= 1 << ( LayerMask.NameToLayer( "StageAction" ) & 0x1F );
		cameraRT.cullingMask |= 1 << ( LayerMask.NameToLayer( "Player" ) & 0x1F );
		cameraRT.cullingMask |= 1 << ( LayerMask.NameToLayer( "PlayerAction" ) & 0x1F );

		ResetTimerWaitChangeLocation();
        isOpen = true;
        isFirstZoomIn = false;
    }
    /// <summary>
    /// Undoes Open by restoring the outline sizes and render-texture camera settings captured in
    /// SetupImp. It also hides the stage and the stick and sets the walker idle. The walker itself
    /// is kept for the next Open.
    /// </summary>
    public void Close()
    {
        if( callbackClose != null )
        {
            callbackClose.Invoke();
        }

		Singleton<CameraManager>.I.outlineMinDistanceSize = camera_OutlineMinOrg;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = camera_OutlineMaxOrg;

		uiArea.m_MapInfo.m_3DCameraRenderTexture.clearFlags = cameraRT_ClearFlagsOrg;
		uiArea.m_MapInfo.m_3DCameraRenderTexture.cullingMask = cameraRT_LayerMaskOrg;
		uiArea.m_MapInfo.m_3DCameraRenderTexture.nearClipPlane = cameraRT_nearOrg;
		uiArea.m_MapInfo.m_3DCameraRenderTexture.farClipPlane = cameraRT_farOrg;

        this.gameObject.SetActive( false );
        if( null != area_walker ) {
			AreaWalkUserController user = (AreaWalkUserController)area_walker.controller;
			if( null != user ) {
				user.virtualStick.SetVirtualStickDisp( false );
				user.virtualStick.HideMoveCircleForced();
				user.virtualStick.StickDirection = Vector2.zero;
				user.virtualStick.gameObject.SetActive( false );
			}
			area_walker.Idle();
		}

        isOpen = false;
    }
	/// <summary>
	/// Shows or hides the stage and the stick together without changing isOpen.
	/// </summary>
	public void setDispEnable( bool isEnable ) {
		this.gameObject.SetActive( isEnable );

		if( null != area_walker ) {
			AreaWalkUserController user = (AreaWalkUserController)area_walker.controller;
			if( null != user ) {
				user.virtualStick.SetVirtualStickDisp( isEnable );
				user.virtualStick.HideMoveCircleForced();
				user.virtualStick.StickDirection = Vector2.zero;
				user.virtualStick.gameObject.SetActive( isEnable );
			}
		}
	}
	/// <summary>
	/// Keeps the stick object active but turns its display off. onChangePlaceWalkModeLocation
	/// deactivates the object instead.
	/// </summary>
	public void onCompleteToMap_WalkMode() {
		if( null != this.area_walker ) {
			Singleton<CharacterManager>.I.myChara = area_walker;
			AreaWalkUserController user = (AreaWalkUserController)area_walker.controller;
			if( null != user ) {
				user.virtualStick.SetVirtualStickDisp( false );
				user.virtualStick.HideMoveCircleForced();
				user.virtualStick.StickDirection = Vector2.zero;
				user.virtualStick.gameObject.SetActive( true );
			}
		}
	}
	public void onChangePlaceWalkModeLocation() {
		if( null != this.area_walker ) {
			Singleton<CharacterManager>.I.myChara = area_walker;
			AreaWalkUserController user = (AreaWalkUserController)area_walker.controller;
			if( null != user ) {
				user.virtualStick.SetVirtualStickDisp( false );
				user.virtualStick.HideMoveCircleForced();
				user.virtualStick.StickDirection = Vector2.zero;
				user.virtualStick.gameObject.SetActive( false );
			}
		}
	}

    void OnButton()
    {

    }

}
