/*
 * Runs the town screen's camera on top of FieldCamera. Gesture touch, swipe and pinch events
 * become pans of DragEndPos and zoom changes to endPolar, and the Setup*Mode methods switch
 * controlMode between editing, walking behind a character, looking at a building and following a
 * completed building. GetPolarCenterPos and GetCurrentModePolar give the base class the centre
 * point and polar for the current mode, unless IsPolarDirect makes LateUpdate place the camera at
 * once. Any change to DragEndPos or DistanceCache sets a dirty flag, and LateUpdate then writes
 * both into the common save data for the player's town basement. SetDefault, run from Start, reads
 * them back.
 */
using UnityEngine;

public class TownCamera : FieldCamera 
{
	public enum ControlMode
	{
		Edit = 0,
		Walk,
		Complete,
		BuildingLook,

		Max
	}

	public enum MoveMode
	{
		Idle = 0,
		MoveHorizontal,
		ZoomInOut,
		Walking,

		Max
	}

	/// <summary>
	/// Distances and angles that SetDefault, SetupEditMode and SetupCompleteMode reset the camera
	/// to.
	/// </summary>
	public static readonly float defaultDistance = 100;
	public static readonly float kMinDistance = 50;
	public static readonly float kMaxDistance = 400;	
	public static readonly float inBuildingEditMaxDistance = 100;
	public static readonly float defaultFoV = 20;
	public static readonly float defaultRotationV = 50;
	public static readonly float defaultRotationH = 45;
	/// <summary>
	/// Bounds on endPolar.h. GetMinRotateCameraH and GetMaxRotateCameraH use the first pair in Edit
	/// mode and the walk pair in every other mode.
	/// </summary>
	public static readonly float minRotationH = 15;
	public static readonly float maxRotationH = 75;
	public static readonly float minWalkRotationH = 20;
	public static readonly float maxWalkRotationH = 70;

	/// <summary>
	/// Polar that GetCurrentModePolar returns in Edit, Complete and BuildingLook modes. Only Apply
	/// copies endPolar into it.
	/// </summary>
	private Polar editPolar = new Polar();
	public Polar EditPolar 
	{
		get { return editPolar; }
		set { editPolar = value; }
	}

	public bool IsEnableWalk { get; set; }
	public bool IsEnableMove { get; set; }
	public bool IsEnableZoom { get; set; }
	public bool IsEnableComplete { get; set; }
	public bool IsWaitCamera { get; set; }

	/// <summary>
	/// World point the camera centres on in Edit and Complete modes. The setter marks the value for
	/// saving, so every pan, follow or load leads to a save on the next LateUpdate.
	/// </summary>
	[SerializeField] private Vector3 dragEndPos = Vector3.zero;
	public Vector3 DragEndPos 
	{
		get { return dragEndPos; }
		set 
		{
			dragEndPos = value;
			m_IsNeedSave = true;
		}
	}
	public bool IsPolarDirect { get; set; }
	/// <summary>
	/// While set, Update copies this transform's position into DragEndPos every frame, so the
	/// camera follows the building.
	/// </summary>
	private Transform targetBuilding = null;

	public ControlMode controlMode;
	public MoveMode moveMode;

	/// <summary>
	/// Screen point from which the next swipe pan is measured. A swipeIndex of -1 means no swipe
	/// has been accepted since the last touch-down.
	/// </summary>
	public Vector2 keepPosition = Vector2.zero;
	public int swipeIndex = -1;
	private Vector2 keepSwipeVec = new Vector2();

	/// <summary>
	/// Dirty flag. The two property setters set it, and SaveTownCameraData clears it only after a
	/// successful write.
	/// </summary>
	private bool m_IsNeedSave = false;
	private float m_DistanceCache = 0;
	public float DistanceCache 
	{
		get { return m_DistanceCache; }
		private set 
		{ 
			m_DistanceCache = value;
			m_IsNeedSave = true;
		}
	}
	/// <summary>
	/// Reads the player's town basement index. It returns false and leaves type as Unknown when the
	/// manager, player or town is missing, or when the index is outside 0 to 3.
	/// </summary>
	private bool TryGetTownBasement(out TownModel.BasementType type)
	{
		type = TownModel.BasementType.Unknown;
		if (!Singleton<GlobalDataManager>.IsValid()) { return false; }
		if (Singleton<GlobalDataManager>.I.m_Player == null) { return false; }
		if (Singleton<GlobalDataManager>.I.m_Player.town == null) { return false; }
		int i = Singleton<GlobalDataManager>.I.m_Player.town.basement;
		if (i < 0) { return false; }
		if (i >= 4) { return false; }
		type = (TownModel.BasementType)i;
		return true;
	}
	/// <summary>
	/// Writes only when something changed, saving is enabled in config and a basement is found. It
	/// creates a new entry when none exists yet. If any check fails the flag stays set, so
	/// LateUpdate tries again every frame.
	/// </summary>
	private void SaveTownCameraData()
	{
		if (!m_IsNeedSave) { return; }
		if (!Singleton<GlobalDataManager>.I.m_Config.isTownSaveCameraPos) { return; }
		TownModel.BasementType type;
		if (!TryGetTownBasement(out type)) { return; }

		var data = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetTownCameraSaveData(type);
		if (data == null)
		{
			data = new GlobalDataManager.CommonSaveData.TownCameraSaveData(type);
		}
		data.dragEndPos = DragEndPos;
		data.distance = DistanceCache;
		Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownCameraSaveData(type, data);

		m_IsNeedSave = false;
	}
	/// <summary>
	/// With no saved entry, distance and position reset to their defaults and endPolar.d keeps its
	/// current value. With an entry, the distance goes through SetDistance, which clamps it, while
	/// the cache keeps the stored value. Either way the setters mark the data dirty, so it is
	/// written back on the next LateUpdate.
	/// </summary>
	public void LoadTownCameraData()
	{
		if (!Singleton<GlobalDataManager>.I.m_Config.isTownSaveCameraPos) { return; }
		TownModel.BasementType type;
		if (!TryGetTownBasement(out type)) { return; }
		var data = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetTownCameraSaveData(type);
		if (data == null)
		{
			DistanceCache = defaultDistance;
			DragEndPos = Vector3.zero;
			return;
		}
		DistanceCache = data.distance;
		SetDistance(DistanceCache);
		DragEndPos = data.dragEndPos;
	}

	/// <summary>
	/// Initial input flags: panning and zooming allowed, walking off, not waiting.
	/// </summary>
	public void Awake()
	{
		IsPolarDirect = false;
		IsEnableMove = true;
		IsEnableZoom = true;
		IsEnableWalk = false;
		IsWaitCamera = false;
	}

	void Start()
	{
		SetDefault();
	}

	/// <summary>
	/// Update runs before LateUpdate, so the followed building's position is already in DragEndPos
	/// when the camera is placed.
	/// </summary>
	void Update()
	{
		if(null != targetBuilding)
		{
			DragEndPos = targetBuilding.position;
		}
	}

	/// <summary>
	/// The FoV is set and applied first. The default polar then seeds both endPolar and a Clone in
	/// editPolar, and saved data is loaded last so it can override the distance and position.
	/// </summary>
	public void SetDefault()
	{
		endFovY = defaultFoV;
		ApplyFovY();

		endPolar = new Polar(defaultDistance, defaultRotationV, defaultRotationH);
		editPolar = (Polar)this.endPolar.Clone();

		LoadTownCameraData();
	}

	/// <summary>
	/// While IsWaitCamera is set the camera does not move, but pending changes are still saved.
	/// </summary>
	protected override void LateUpdate()
	{
		if(IsWaitCamera)
		{
			SaveTownCameraData();
			return;
		}
		if(IsPolarDirect)
		{
			// 補完しないで直接適用する
			Singleton<CameraManager>.I.CameraDist = GetCurrentModePolar().d;
			// The camera sits at the look point plus the polar offset. Rotation is only set for a
			// non-zero direction, because a zero vector has no facing. The FoV still eases toward
			// endFovY.
			transform.position = lookPosition + GetPolarPos();
			var dir = lookPosition - transform.position;
			if(dir.sqrMagnitude > 0f){
				transform.rotation = Util.LookRotation(dir);
			}
			camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, endFovY, fovYLerpTime);
			// The projection is rebuilt from the new fieldOfView before the obliqueness is
			// applied.
			camera.ResetProjectionMatrix();

			SetObliqueness(camera, obliqueness.x, obliqueness.y);
			SetCameraClipPlane(Singleton<CameraManager>.I.CameraDist);
		}
		else
		{
			base.LateUpdate();
			SetCameraClipPlane(Singleton<CameraManager>.I.CameraDist);
		}

		SaveTownCameraData();
	}

	/// <summary>
	/// The far plane is 20 times the distance, kept within 10 to 3000, and the near plane is the
	/// distance minus 800, never below 2. For distance 100: far 2000, near -700, which becomes 2.
	/// For distance 400, far 8000 is clamped to 3000. The near plane rises above 2 only past a
	/// distance of 802.
	/// </summary>
	private void SetCameraClipPlane(float distance)
	{
		camera.farClipPlane = distance * 20f;
		camera.farClipPlane = Mathf.Clamp(camera.farClipPlane, 10f, 3000f);
		camera.nearClipPlane = distance - 800f;
		if(2f >= camera.nearClipPlane)
		{
			camera.nearClipPlane = 2f;
		}
	}

	/// <summary>
	/// Subscribes the same handlers that OnDisable removes. The swipe-end event is routed to
	/// OnSwiping too, so the final swipe point also pans.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		Gesture.onTouchE += OnTouch;
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;
		Gesture.onSwipingE += OnSwiping;
		Gesture.onSwipeEndE += OnSwiping;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Gesture.onTouchE -= OnTouch;
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onTouchUpE -= OnTouchUp;
		Gesture.onSwipingE -= OnSwiping;
		Gesture.onSwipeEndE -= OnSwiping;
	}

	/// <summary>
	/// Switches between panning and pinching as the touch count changes. Going back from zoom to
	/// one finger reseeds keepPosition and swipeIndex, so the pan does not jump from an old point.
	/// </summary>
	private void OnTouch(Vector2 pos)
	{
		if(Singleton<TownManager>.I.IsRegulateCamera) { return; }
		if(moveMode == MoveMode.ZoomInOut)
		{
			if (1 == Input.touchCount)
			{
				keepPosition = pos;
				moveMode = MoveMode.MoveHorizontal;
				swipeIndex = -1;
			}
		}
		else if (moveMode == MoveMode.MoveHorizontal)
		{
			if (2 == Input.touchCount)
			{
				moveMode = MoveMode.ZoomInOut;
			}
		}
	}

	/// <summary>
	/// Returns to Idle only once every finger has lifted.
	/// </summary>
	private void OnTouchUp(Vector2 pos)
	{
		if(Singleton<TownManager>.I.IsRegulateCamera) { return; }
		if (Input.touchCount == 0)
		{
			moveMode = MoveMode.Idle;
		}
	}


	/// <summary>
	/// One finger starts a pan from this point. Any further finger switches to pinch zoom, which
	/// stops swipe panning.
	/// </summary>
	private void OnTouchDown(Vector2 pos)
	{
		if(Singleton<TownManager>.I.IsRegulateCamera) { return; }
		if (Input.touchCount == 1)
		{
			keepPosition = pos;
			moveMode = MoveMode.MoveHorizontal;
			swipeIndex = -1;
		}
		else if (Input.touchCount > 1)
		{
			moveMode = MoveMode.ZoomInOut;
			keepSwipeVec = pos;
		}
	}

	/// <summary>
	/// The first event of a new swipe index only records the index, so the pan is measured from the
	/// touch-down point. Movement that TownManager.IsInside places within a 16x16 box around the
	/// swipe start is ignored. After that, keepPosition moves to each end point, so every event
	/// pans only by the step since the last one.
	/// </summary>
	public void OnSwiping(SwipeInfo sw)
	{
		if(Singleton<TownManager>.I.IsRegulateCamera) { return; }
		if (moveMode != MoveMode.MoveHorizontal) { return; }
        
		if (swipeIndex != sw.index)
		{
			swipeIndex = sw.index;
			return;
		}

		var prev = new Rect(sw.startPoint.x - 8, sw.startPoint.y - 8, 16, 16);
		var next = new Rect(sw.endPoint.x, sw.endPoint.y, 0.1f, 0.1f);
		if(TownManager.IsInside(prev, next)) { return; }

		MoveAtDrag(keepPosition, sw.endPoint);
		keepPosition = sw.endPoint;
	}

	/// <summary>
	/// Pans only for the first finger's drag (index 0), from pos to pos plus delta.
	/// </summary>
	public void OnDragging(DragInfo dg)
	{
		if(Singleton<TownManager>.I.IsRegulateCamera) { return; }
		if (dg.index == 0)
		{
			MoveAtDrag(dg.pos, dg.pos + dg.delta);
		}
	}

	/// <summary>
	/// In walk mode the base pinch handling applies. Otherwise the pinch magnitude becomes a
	/// distance change through ZoomInOut.
	/// </summary>
	protected override void OnPinch(PinchInfo pi)
	{
		if(Singleton<TownManager>.I.IsRegulateCamera) { return; }
		if(IsEnableWalk)
		{
			base.OnPinch(pi);
		}
		else
		{
			ZoomInOut(pi.magnitude);
		}
	}

	protected override ConfigModel.Param.CameraRotateType GetCameraRotateType()
	{
		return ConfigModel.Param.CameraRotateType.None;
	}

	float GetMinRotateCameraH()
	{
		if (controlMode == ControlMode.Edit)
		{
			return minRotationH;
		}
		else
		{
			return minWalkRotationH;
		}
	}
	float GetMaxRotateCameraH()
	{
		if (controlMode == ControlMode.Edit)
		{
			return maxRotationH;
		}
		else
		{
			return maxWalkRotationH;
		}
	}
	/// <summary>
	/// Applies the base rotation, then clamps to the current mode's bounds. For example, 80 in Edit
	/// mode becomes 75, and in Walk mode it becomes 70.
	/// </summary>
	protected override void RotateCameraH(float omega)
	{
		if(Singleton<TownManager>.I.IsRegulateCamera) { return; }
		base.RotateCameraH (omega);
		this.endPolar.h = Mathf.Clamp(this.endPolar.h, GetMinRotateCameraH(), GetMaxRotateCameraH());
	}

	public void SetRotateH(float h)
	{
		endPolar.h = Mathf.Clamp(h, GetMinRotateCameraH(), GetMaxRotateCameraH());
	}

	/// <summary>
	/// Clamps to minDistance through maxDistance, which SetupEditMode sets to 50 and either 100 or
	/// 400. For example, 450 becomes 400. With isCache the clamped value is also stored for saving.
	/// </summary>
	public void SetDistance(float d, bool isCache = false)
	{
		endPolar.d = Mathf.Clamp(d, minDistance, maxDistance);
		if (isCache) { DistanceCache = endPolar.d; }
	}

	/// <summary>
	/// Pans by casting both screen points onto the Stage layer and moving DragEndPos against the
	/// ground-space drag, so the ground follows the finger. Results are clamped to the field rect,
	/// whose y bounds apply to world z. For example, a drag of (3,0,-2) from (10,0,10) gives
	/// (7,0,12), then the clamp. If either ray misses, nothing changes.
	/// </summary>
	public void MoveAtDrag(Vector2 start_pos_2d, Vector2 end_pos_2d)
	{
		if(!IsEnableMove) 
		{ 
			return; 
		}
		
		if(Singleton<TownManager>.I.IsRegulateCamera) 
		{ 
			return; 
		}
		// When TownManager is not regulating the UI, a pointer over a UI object or a UI collider
		// hit blocks the pan, so taps on UI do not move the camera.
		if (!Singleton<TownManager>.I.IsRegulateUI)
		{
			if (null != UICamera.hoveredObject)
			{
				return;
			}
			if(null != UICamera.lastHit.collider)
			{
				return;
			}
		}

	    var rect = Singleton<TownManager>.I.GetFieldRect();
	    var start_pos_3d = Vector3.zero;
		var end_pos_3d = Vector3.zero;
        var dragvec = Vector3.zero;
		if(Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(start_pos_2d, ref start_pos_3d, 1 << LayerMask.NameToLayer("Stage")) &&
		   Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(end_pos_2d, ref end_pos_3d, 1 << LayerMask.NameToLayer("Stage")))
		{
			Singleton<TownManager>.I.ClearTapTargetBuilding();
			end_pos_3d -= start_pos_3d;
			dragvec = DragEndPos - end_pos_3d;
			if (rect.xMin > dragvec.x) { dragvec.x = rect.xMin; }
			if (rect.yMin > dragvec.z) { dragvec.z = rect.yMin; }
			if (rect.xMax < dragvec.x) { dragvec.x = rect.xMax; }
			if (rect.yMax < dragvec.z) { dragvec.z = rect.yMax; }
			DragEndPos = dragvec;
		}
	}


	/// <summary>
	/// The pinch magnitude is scaled by 14 and by the frame's 3D delta time before being added to
	/// the distance. For example, magnitude 1 with delta 0.016 adds 0.224. SetDistance then clamps
	/// the result and caches it for saving.
	/// </summary>
	private void ZoomInOut(float direction)
	{
		if(!IsEnableZoom) { return; }
		if(Singleton<TownManager>.I.IsRegulateCamera) { return; }
		if (!Singleton<TownManager>.I.IsRegulateUI)
		{
			if (null != UICamera.hoveredObject)
			{
				return;
			}
			if(null != UICamera.lastHit.collider)
			{
				return;
			}
		}
		direction *= 14;
		SetDistance(endPolar.d + direction * Singleton<TimeManager>.I.DeltaTime3D, true);
	}

	/// <summary>
	/// Drops every follow target and centres on lookat_pos without easing. Angles reset to their
	/// defaults, and the zoom range is 50 to 100 inside a building or 50 to 400 outside. endPolar.d
	/// is not reset, so the clip planes come from the current distance.
	/// </summary>
	public void SetupEditMode(Vector3 lookat_pos, bool inBuilding = false)
	{
		controlMode = ControlMode.Edit;
		this.lookTarget = null;
		this.TargetCharacter = null;
		this.targetBuilding = null; 
		this.zoomLerpTime = defaultZoomLerpTime;
		this.lookPosition = this.lookPositionEnd = lookat_pos;
		this.endFovY = 20;	//ここのFOVは固定でよい（キャラと建物が小さく見える）
		this.endPolar.v = defaultRotationV;
		this.endPolar.h = defaultRotationH;

		minDistance = kMinDistance;
		maxDistance = (inBuilding) ? inBuildingEditMaxDistance : kMaxDistance;

		this.IsEnableMove = true;
		this.IsEnableZoom = true;
		this.IsEnableWalk = false;
		SetCameraClipPlane(this.endPolar.d);
	}
	/// <summary>
	/// Hands the camera to the base class's character-follow setup, keeping the edit view's
	/// horizontal angle. It turns off panning and zooming and turns walking on, and the clip planes
	/// come from lookPolar.d.
	/// </summary>
	public void SetupWalkMode(Character target_character)
	{
		controlMode = ControlMode.Walk;
		this.targetBuilding = null;
		this.zoomLerpTime = defaultZoomLerpTime;

		this.Init(target_character, this.editPolar.h, 53f, 7.05f, 4.7f, 9.4f);
		this.endFovY = 60;	//ここのFOVは固定でよい（キャラと建物が小さく見える）
		this.IsEnableMove = false;
		this.IsEnableZoom = false;
		this.IsEnableWalk = true;
		this.IsEnableComplete = false;
		SetCameraClipPlane(this.lookPolar.d);
	}

	/// <summary>
	/// Only switches the mode and input flags and stops following a building. Look position and
	/// polars stay as they are, and GetCurrentModePolar then returns editPolar.
	/// </summary>
	public void SetupBuildingTargetMode(Building target_character)
	{
		controlMode = ControlMode.BuildingLook;
		this.targetBuilding = null;
		this.IsEnableMove = true;
		this.IsEnableZoom = true;
		this.IsEnableWalk = false;
	}

	/// <summary>
	/// Follows the building's model, or its town_scalePivot child when one exists. Update keeps
	/// DragEndPos on that transform. Zoom easing uses posLerpTime, and the polar and FoV return to
	/// their defaults.
	/// </summary>
	public void SetupCompleteMode(Building target)
	{
		controlMode = ControlMode.Complete;
		lookTarget = null;
		TargetCharacter = null;
		targetBuilding = target.ModelObject.transform;
		zoomLerpTime = posLerpTime;
		var pivot = target.ModelObject.transform.FindChild("town_scalePivot");
		if(null != pivot)
		{
			targetBuilding = pivot;
		}
		DragEndPos = targetBuilding.position;
		endFovY = defaultFoV;
		endPolar.d = defaultDistance;
		endPolar.v = defaultRotationV;
		endPolar.h = defaultRotationH;
	}

	/// <summary>
	/// A TargetCharacter takes priority. A Building on it centres the camera on its model, and any
	/// other character centres 0.4 above its position. Both results are written into DragEndPos,
	/// which marks it for saving. Edit and Complete modes use DragEndPos, and every other mode uses
	/// the base centre.
	/// </summary>
	protected override Vector3 GetPolarCenterPos()
	{

		if (null != TargetCharacter)
		{
			// 建物が対象になったら
			Building building = TargetCharacter.GetComponent<Building>();
			if (null != building)
			{
				var pos = building.ModelObject.transform.position;
				DragEndPos = pos;
			}
			else
			{
				DragEndPos = Vector3.up * 0.4f + TargetCharacter.transform.position;
			}
			return DragEndPos;
		}
		
		if(controlMode == ControlMode.Edit
		  || controlMode == ControlMode.Complete)
		{
			return DragEndPos;
		}

		return base.GetPolarCenterPos();
	}

	/// <summary>
	/// Walk mode uses the base polar, and every other mode listed here uses editPolar.
	/// </summary>
	public override Polar GetCurrentModePolar()
	{
		if (controlMode == ControlMode.Edit
		  || controlMode == ControlMode.Complete || controlMode == ControlMode.BuildingLook)
		{
			return editPolar;
		}

		return base.GetCurrentModePolar();
	}

	/// <summary>
	/// Copies the eased target polar into editPolar and snaps the look position to DragEndPos
	/// without interpolation, then applies the FoV.
	/// </summary>
	public void Apply()
	{
		editPolar.d = this.endPolar.d;
		editPolar.h = this.endPolar.h;
		editPolar.v = this.endPolar.v;
		lookPositionEnd = DragEndPos;
		lookPosition = lookPositionEnd;
		ApplyFovY();
	}
}
