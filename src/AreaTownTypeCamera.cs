/*
 * Drives a town map camera that orbits a point on the ground plane, in either a free view mode or
 * a walk mode that follows a character. Gesture events subscribed in OnEnable move m_moveMode
 * between idle, pan and pinch states. One-finger swipes shift m_dragEndPos, which
 * GetPolarCenterPos returns to the base class as the orbit centre, and pinches change the polar
 * distance. LateUpdate either lets the base class smooth toward that polar pose, places the camera
 * straight from it, or snaps or lerps to a selected location NPC's camera transform. Every input
 * handler is gated by IsCameraControll.
 */
using UnityEngine;

public class AreaTownTypeCamera : FieldCamera 
{
	enum ControlMode
	{
		View=0, 
		Walk, 
		Max, 
	}


	enum MoveMode
	{
		Idle=0, 
		MoveHorizontal, 
		ZoomInOut, 
		Max, 
	}

	private ControlMode	m_controlMode = ControlMode.View; //コントロールモード
	private MoveMode	m_moveMode=MoveMode.Idle; //移動モード

	/// <summary>
	/// Last screen point seen by the pan handlers; each swipe moves the camera from this point to
	/// the new end point.
	/// </summary>
	private Vector2		m_keepPosition = Vector2.zero;
	/// <summary>
	/// -1 means the next swipe event only records its index and does not move the camera.
	/// </summary>
	private int			m_swipeIndex = -1;	//スワイプのインデックス
	private Vector2 	keepSwipeVec = new Vector2 ();	//保存したスワイプベクトル

	private float		m_zoomTime;
	private Quaternion	m_prevCamerRotate = Quaternion.identity;
	private Vector3		m_prevCameraPos = Vector3.zero;

	private float		m_prevViewDistance;	//２Ｄ街の距離保存用

	/// <summary>
	/// Pan target on the ground plane, kept at y 0 by SetLookPosition and EndLookEvent;
	/// GetPolarCenterPos returns it as the orbit centre.
	/// </summary>
	[SerializeField]private Vector3		m_dragEndPos=Vector3.zero;

	/// <summary>
	/// Copy of m_dragEndPos taken at touch down, so OnTouchUp can tell a tap (little pan) from a
	/// drag.
	/// </summary>
	[SerializeField]private Vector3		m_tapStartPos=Vector3.zero;

	AreaExtendData.BasicParam.TownAreaParam m_cameraParam = new AreaExtendData.BasicParam.TownAreaParam();

	private UI_Area			m_uiArea;
	private bool IsEnableWalk
	{
		get;set;
	}

	private bool IsEnableMove
	{
		get;set;
	}

	private bool IsEnableZoom
	{
		get;set;
	}

	private bool IsWaitCamera
	{
		get;
		set;
	}

	public bool IsSpecialEffect
	{
		get;
		set;
	}

	/// <summary>
	/// ポーラー指定かどうか
	/// </summary>
	private bool IsPolarDirect
	{
		get;
		set;
	}


	private UI_AreaObject	m_areaObject;

	//街の初期化設定
	public void SetAreaInfo(UI_Area area)
	{
		// LateUpdate reads m_uiArea without a null check, so this must run before the first
		// LateUpdate unless IsWaitCamera is set.
		m_uiArea = area;
		m_cameraParam = m_uiArea.m_MapInfo.GetTownAreaParam;

		endFovY = m_cameraParam.ViewFoV;
		ApplyFovY();

		endPolar = new Polar(m_cameraParam.ViewDistance, m_cameraParam.ViewRotationV,m_cameraParam.ViewRotationH);
		minDistance = m_cameraParam.ViewDistanceMin;
		maxDistance = m_cameraParam.ViewDistanceMax;
	}
	//カメラ座標を直接設定
	public void SetLookPosition( Vector3 pos ){
		m_dragEndPos = pos;
		m_dragEndPos.y = 0;
		lookPosition = lookPositionEnd = m_dragEndPos;
	}
	void Awake()
	{
		IsPolarDirect = false;
		IsEnableMove = true;
		IsEnableZoom = true;
		IsEnableWalk = false;
		IsWaitCamera = false;
	}

	//カメラ座標に変更があった時用の座標保証
	protected override void LateUpdate()
	{
		if (IsWaitCamera)
		{
			return;
		}

		// At a location, the NPC for the current location id is looked up once; if TryGetValue
		// finds none, m_areaObject stays null and the lookup repeats next frame.
		if ( m_uiArea.CurrentPlace == UI_Area.Place.Location ){
			//場所施設のNpcIDが指定されていて該当するNpcが見つかったら
			if ( m_uiArea.HasLocationNpc && m_areaObject == null) {
				LocationModel.Param Location = GlobalDataManager.I.m_CurrentLocation;
				m_uiArea.LocationNpcs.TryGetValue( Location.locationId, out m_areaObject );

				// The pose before the snap is saved so EndLocationNpcCamera can put the camera
				// back when the map is shown again.
				m_prevCameraPos = transform.position;
				m_prevCamerRotate = transform.rotation;
				SetLocationNpcCamera();
			}
		}
		else if ( m_areaObject != null && m_uiArea.CurrentPlace == UI_Area.Place.Map && !IsZoomTime() ){

			EndLocationNpcCamera();
		}


		if ( m_areaObject != null ){
			if (IsZoomTime())
			{
				m_zoomTime += TimeManager.I.DeltaTime3D;
				// Vector3.Lerp clamps the ratio to 0..1; with ZoomNpcTime 0.5 and 0.25 s elapsed
				// the camera is halfway to the NPC camera.
				float ratio = m_zoomTime / m_cameraParam.ZoomNpcTime;

				Transform cameraTransform = m_areaObject.GetCameraTransform();

				transform.position = Vector3.Lerp( m_prevCameraPos, cameraTransform.position, ratio );
				Vector3 lookAt = Vector3.Lerp( lookPosition, cameraTransform.position, ratio );
				transform.rotation = Quaternion.LookRotation( lookAt - transform.position, Vector3.up );
			}
		}
		else
		{
			//ポラーダイレクトの場合
			if (IsPolarDirect)
			{
				CameraManager.I.CameraDist = GetCurrentModePolar().d;
				transform.position = lookPosition + GetPolarPos();
				Vector3 lookAtPos = lookPosition - transform.position;
				// LookRotation on a zero vector is skipped so the rotation stays valid when the
				// camera sits on the look point.
				if (lookAtPos.sqrMagnitude > 0)
				{
					transform.rotation = Util.LookRotation(lookAtPos);
				}
				camera.fieldOfView = Mathf.Lerp( camera.fieldOfView, endFovY, fovYLerpTime );

				camera.ResetProjectionMatrix();
				SetObliqueness(camera, obliqueness.x, obliqueness.y);
				SetCameraClipPlane(CameraManager.I.CameraDist);
			}
			else
			{
				base.LateUpdate();
				SetCameraClipPlane(CameraManager.I.CameraDist );
			}
		}
	}

	//指定された場所NPCにズームする
	public void ZoomLocationNpc( UI_AreaObject areObject, System.Action onComplete )
	{
		if ( areObject == null ){
			return ;
		}
		// Setting m_areaObject makes IsCameraControll return false, so input is blocked for the
		// whole zoom.
		m_areaObject = areObject;

		m_prevCameraPos = transform.position;
		m_prevCamerRotate = transform.rotation;
		// Resetting m_zoomTime to 0 makes IsZoomTime true, so LateUpdate lerps toward the NPC
		// until the fade callback snaps it there.
		m_zoomTime = 0;

		TransitionManager.I.FadeInAndOut( 0f, m_cameraParam.ZoomNpcTime,()=>{
			SetLocationNpcCamera();
			Util.SafeInvoke( onComplete );
		}
       );
	}

	//場所NPCのカメラ情報をセット
	private void SetLocationNpcCamera()
	{
		if ( m_areaObject == null ){
			return ;
		}
		Transform cameraTransform = m_areaObject.GetCameraTransform();
		transform.position = cameraTransform.position;
		transform.rotation = cameraTransform.rotation;
		// The NPC camera transform's scale carries near clip in x, far clip in y and field of view
		// in z.
		Vector3 info = cameraTransform.localScale;
		camera.nearClipPlane = info.x;
		camera.farClipPlane = info.y;
		camera.fieldOfView = info.z;

		m_areaObject.SetSelect( true );
		// Marks the zoom as finished, so LateUpdate stops lerping and the camera holds this pose.
		m_zoomTime = m_cameraParam.ZoomNpcTime;
	}

	/// <summary>
	/// ズーム演出セット中か
	/// </summary>
	private bool  IsZoomTime()
	{
		// True only between ZoomLocationNpc resetting m_zoomTime to 0 and the fade callback or the
		// accumulated time reaching ZoomNpcTime.
		return m_zoomTime < m_cameraParam.ZoomNpcTime;
	}
		//場所Npcの演出終了
	private void EndLocationNpcCamera()
	{
		if ( m_areaObject == null ){
			return ;
		}
		endFovY = m_cameraParam.ViewFoV;
		ApplyFovY();
		transform.position = m_prevCameraPos;
		transform.rotation = m_prevCamerRotate;

		m_areaObject.SetSelect( false );
		m_areaObject = null;
	}

	/// <summary>
	/// Example: distance 100 gives far 2000 and near -700, raised to 0.1; distance 1000 gives far
	/// 20000, clamped to 3000, and near 200.
	/// </summary>
	private void SetCameraClipPlane(float distance)
	{
			camera.farClipPlane = distance * 20;
		camera.farClipPlane = Mathf.Clamp( camera.farClipPlane, 10.0f, 3000.0f );
		camera.nearClipPlane = distance - 800;
		if (0.1f >= camera.nearClipPlane)
		{
			camera.nearClipPlane = 0.1f;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		Gesture.onTouchE		+= OnTouch;
		
		Gesture.onTouchDownE	+= OnTouchDown;
		Gesture.onTouchUpE		+= OnTouchUp;
		
		Gesture.onSwipingE		+= OnSwiping;
		// Swipe end uses the same handler, so the last movement of a swipe is applied too.
		Gesture.onSwipeEndE		+= OnSwiping;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		Gesture.onTouchE		-= OnTouch;
		
		Gesture.onTouchDownE	-= OnTouchDown;
		Gesture.onTouchUpE		-= OnTouchUp;
		
		Gesture.onSwipingE		-= OnSwiping;
		Gesture.onSwipeEndE		-= OnSwiping;
	}

	private void OnTouch(Vector2 pos)
	{
		if (!IsCameraControll())
		{
			return;
		}
		// Lifting to one finger during a pinch resumes panning from that finger's position.
		if (m_moveMode == MoveMode.ZoomInOut) {//ズーム中は指が一本の時だけ位置ずらし
			if( Input.touchCount == 1 ){
				m_keepPosition = pos;
				m_moveMode = MoveMode.MoveHorizontal;
				m_swipeIndex = -1;
			}
		}
		else if ( m_moveMode == MoveMode.MoveHorizontal && Input.touchCount == 2 ){
			m_moveMode = MoveMode.ZoomInOut;
		}
	}
	
	private void OnTouchUp(Vector2 pos)
	{
		if (!IsCameraControll())
		{
			return;
		}

		// A tap hits objects only outside pinch and walk mode, and only when the pan target moved
		// under 0.5 units since touch down.
		if ( m_moveMode != MoveMode.ZoomInOut ){
			if (!IsEnableWalk)
			{
				if ( Vector3.Distance( m_dragEndPos, m_tapStartPos ) < 0.5f ){
				
					Ray ray = this.camera.ScreenPointToRay(pos);
					RaycastHit hit;
					if (Physics.Raycast(ray, out hit)) {
						
						// 当たったオブジェクトに処理を任せる.
						GameObject hitObj = hit.collider.gameObject;
						// GetComponentInParent lets a collider on any child of an area object
						// count as a hit on that object.
						UI_AreaObject obj = hitObj.transform.GetComponentInParent<UI_AreaObject>();

						if ( obj != null && IsTabableAreaObject( obj.Model ) ) {
					        obj.OnTap();
					    }
					}
				}
			}
		}

		// The mode returns to idle only after every finger has lifted, so lifting one finger of a
		// pinch keeps the state.
		if ( Input.touchCount == 0 ){
			m_moveMode = MoveMode.Idle;
		}
	}

	/// タップ対象ならtrue
	private bool IsTabableAreaObject( QuestListModel.ModelPosition param){
		// Objects with no type, or the NoTouchLocation type, ignore taps.
		if ( param.type == "NoTouchLocation" || string.IsNullOrEmpty( param.type ) ){
			return false;
		}
		return true;
	}

	private void OnTouchDown(Vector2 pos)
	{
		if (!IsCameraControll())
		{
			return;
		}
		// Snapshot taken before any drag, used by OnTouchUp's tap check.
		m_tapStartPos = m_dragEndPos;

		if ( Input.touchCount == 1 ){

			m_keepPosition = pos;
			m_moveMode = MoveMode.MoveHorizontal;
			m_swipeIndex = -1;

		}
		else if ( Input.touchCount > 1 ){
			m_moveMode = MoveMode.ZoomInOut;
			keepSwipeVec = pos;

		}
	}
	
	public void OnSwiping(SwipeInfo sw)
	{
		if (!IsCameraControll())
		{
			// While input is blocked the last point is still tracked, so the first pan after the
			// block does not jump.
			m_keepPosition = sw.endPoint;
			return ;
		}

		if (m_moveMode != MoveMode.MoveHorizontal ){
			return ;
		}
		// The first event of a new swipe only records its index, so the pan starts from the point
		// stored at touch down.
		if( m_swipeIndex != sw.index ){//最初のスワイプなら
			m_swipeIndex = sw.index;
			return ;
		}
		//小さい動きならスルー
		if ( TownManager.IsInside( new Rect( sw.startPoint.x - 8, sw.startPoint.y - 8, 16,16 ), new Rect( sw.endPoint.x, sw.endPoint.y, 0.1f,0.1f ) ) ){
			return ;
		}
		MoveAtDrag( m_keepPosition, sw.endPoint);

		m_keepPosition = sw.endPoint;
	}

	public void OnDragging(DragInfo dg)
	{
		if (!IsCameraControll())
		{
			return;
		}
		//１本指でのドラッグの場合
		if (dg.index == 0){
			// The delta is added to the current point to give the end point for MoveAtDrag.
			MoveAtDrag(dg.pos, dg.pos + dg.delta);
		}
	}
	
	protected override void OnPinch(PinchInfo pi)
	{
		if (!IsCameraControll())
		{
			return;
		}
		if (IsEnableWalk)
		{
			// Walk mode hands pinches to the base class; view mode turns them into a distance
			// change.
			base.OnPinch( pi );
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

	/// <summary>
	/// カメラの水平角度の最小を取得する
	/// </summary>
    float GetMinRotateCameraH()
	{
		if (m_controlMode == ControlMode.View)
		{
			return m_cameraParam.ViewRotationMinH;
		}
		return m_cameraParam.PlayerRotationMinH;
	}

	/// <summary>
	/// カメラの水平角度の最大を取得する
	/// </summary>
	/// <returns></returns>
	float GetMaxRotateCameraH()
	{
		if (m_controlMode == ControlMode.View)
		{
			return m_cameraParam.ViewRotationMaxH;
		}
		return m_cameraParam.PlayerRotationMaxH;
	}

	protected override void RotateCameraH(float omega)
	{
		if (!IsCameraControll())
		{
			return;
		}
		base.RotateCameraH(omega);
		// After the base rotation, the horizontal angle is clamped to the range for the current
		// control mode.
		endPolar.h = Mathf.Clamp( endPolar.h, GetMinRotateCameraH(), GetMaxRotateCameraH() );
	}

	/// <summary>
	/// ２Ｄ上でも幅制限付きなので、距離制限を外部より操作して、内部で割合を計算する
	/// </summary>
	/// <param name="d"></param>
	private void SetDistance( float d )
	{
		// Every distance change from a pinch passes through here, so it stays within the current
		// mode's min and max.
		endPolar.d = Mathf.Clamp( d, minDistance, maxDistance );
	}

	//ドラッグ処理
	public void MoveAtDrag(Vector2 start_pos_2d, Vector2 end_pos_2d){
		if (!IsEnableMove)
		{
			return ;
		}
		if (!IsCameraControll())
		{
			return;
		}
		float w = m_cameraParam.FieldRectW;
		float h = m_cameraParam.FieldRectH;
		// The limit rectangle is centred on the origin, so with FieldRectW 50 the pan x stays in
		// -50..50; its y range limits world z.
		Rect limit_rect = new Rect( -w * 2 * 0.5f, -h * 2 * 0.5f, w * 2, h * 2 );

		Vector3 hitPos3_start = Vector3.zero;
		Vector3 hitPos3_end = Vector3.zero;

		Vector3 resultPos = Vector3.zero;
		// Both screen points are cast onto the Stage layer; if either ray misses, the pan target
		// does not move.
		if( CameraManager.I.Get3DHitPositionAtRayCastfromScreen( start_pos_2d, ref hitPos3_start, ( 1 << LayerMask.NameToLayer( "Stage" ) ) ) 
		   && CameraManager.I.Get3DHitPositionAtRayCastfromScreen( end_pos_2d, ref hitPos3_end, ( 1 << LayerMask.NameToLayer( "Stage" ) ) ) ){
			hitPos3_end -= hitPos3_start;
			// Subtracting the ground movement of the finger moves the target the other way, so the
			// ground seems to follow the finger.
			resultPos = m_dragEndPos - hitPos3_end;
		
		// 左右移動幅制限.
		if ( limit_rect.xMin > resultPos.x ) { 
			resultPos.x = limit_rect.xMin;
		} 
		if ( limit_rect.yMin > resultPos.z ) { 
			resultPos.z = limit_rect.yMin;
		} 
		
		if ( limit_rect.xMax < resultPos.x ) { 
			resultPos.x = limit_rect.xMax;
		} 
		if ( limit_rect.yMax < resultPos.z ) { 
			resultPos.z = limit_rect.yMax;
		}


			m_dragEndPos = resultPos;

		}
	}

		//ズーム処理
	private void ZoomInOut(float direction)
	{
		if (!IsEnableZoom)
		{
			return;
		}
		if (!IsCameraControll())
		{
			return;
		}
		direction *= m_cameraParam.ZoomSpeedRate;
		// The pinch amount is scaled by ZoomSpeedRate and the frame time, so the zoom speed does
		// not depend on frame rate.
		SetDistance(endPolar.d + direction * TimeManager.I.DeltaTime3D);
	}



	/// ビューモードセットアップ
	public void SetupViewMode(Vector3 lookat_pos){
		
		m_controlMode = ControlMode.View;

		// Restores the distance saved by SetupWalkMode; before any walk mode it holds the field's
		// default of 0.
		endDistance = m_prevViewDistance;
		
		minDistance = m_cameraParam.ViewDistanceMin;
		maxDistance = m_cameraParam.ViewDistanceMax;
		
		endFovY = m_cameraParam.ViewFoV;
		ApplyFovY();
		
		lookTarget = null;
		TargetCharacter = null;
		
		zoomLerpTime = FieldCamera.defaultZoomLerpTime;
		endPolar.d = m_prevViewDistance;
		endPolar.v = m_cameraParam.ViewRotationV; 
		endPolar.h = m_cameraParam.ViewRotationH;
		
		IsEnableMove = true;
		IsEnableZoom = true;
		IsEnableWalk = false;
	}
	
	public void SetupWalkMode(Character target_character){ 
		if ( m_uiArea == null ){
			return ;
		}
		m_controlMode = ControlMode.Walk;

		zoomLerpTime = posLerpTime;
		
		// 現在のカメラ状態を保存
		m_prevViewDistance = endPolar.d;
		
		endFovY = m_cameraParam.PlayerFov;
		ApplyFovY();
		
		IsEnableMove = false;
		IsEnableZoom = false;
		IsEnableWalk = true;
		
		TargetCharacter = target_character;
		lookPositionEnd = target_character.transform.position;
		
		endPolar.d = m_cameraParam.PlayerDistance;
		endPolar.v = m_cameraParam.PlayerRotationV; 
		endPolar.h = m_cameraParam.PlayerRotationH;
		minDistance = m_cameraParam.PlayerDistanceMin;
		maxDistance = m_cameraParam.PlayerDistanceMax;
	}

	/// <summary>
	/// 演出イベント開始
	/// </summary>
	public void StartLookEvent( Vector3 lookPos, float lerpRate )
	{
		// A lerpRate of 0.5 halves posLerpTime; EndLookEvent puts back the default.
		posLerpTime = defaultPosLerpTime * lerpRate;
		lookPositionEnd = m_dragEndPos = lookPos;
		// IsSpecialEffect blocks all input through IsCameraControll until EndLookEvent.
		IsSpecialEffect = true;
		
	}
	/// <summary>
	/// 演出イベント終了
	/// </summary>
	public void EndLookEvent()
	{
		posLerpTime = defaultPosLerpTime;
		
		// Drops the event's height so panning resumes on the ground plane.
		m_dragEndPos.y = 0;
		IsSpecialEffect = false;
	}
	/// <summary>
	/// 2Ｄカメラの中心位置
	/// </summary>
	protected override Vector3 GetPolarCenterPos()
	{
		// A target character comes first, then a selected area object; the chosen position is
		// written to m_dragEndPos, so panning later resumes from it.
		if ( null != TargetCharacter )
		{
			m_dragEndPos = TargetCharacter.transform.position;
		}
		else if( m_areaObject != null )
		{
			m_dragEndPos = m_areaObject.transform.position;
		}
		return m_dragEndPos;
	}

	/// <summary>
	/// Input is allowed only on the map, with no NPC selected, no wait or look event, no roulette
	/// or menu UI, and no UI collider under the last touch.
	/// </summary>
	private bool IsCameraControll()
	{
		if ( m_uiArea == null )
		{
			return false;
		}

		if ( m_uiArea.CurrentPlace != UI_Area.Place.Map )
		{
			return false;
		}

		if ( m_areaObject != null )
		{
			return false;
		}

		if (IsWaitCamera || IsSpecialEffect)
		{
			return false;
		}

		//ルーレット中はスルー
		if (OutGameManager.IsValid())
        {
            if (OutGameManager.I.IsPlayingRoulette() || OutGameManager.I.Menu.HasAnyUI())
			{
				return false;
			}
		}

		//UiのTophit出来てるときはむり
		if (UICamera.lastHit.collider != null)
		{
			return false;
		}

		return true;
	}
}
