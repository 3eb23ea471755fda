/*
 * Drives an orbiting 3D camera in LateUpdate: a polar offset (distance d, vertical v and
 * horizontal h in degrees) eases toward endPolar and is added to a smoothed look position, then
 * the transform, field of view, shake and projection obliqueness are applied. Input reaches
 * endPolar indirectly: a pinch sets a per-frame zoom speed that GetZoomValue consumes, a rotate
 * gesture turns endPolar.h, and lock-on targets widen the distance and pull the heading.
 * ForcedPolar and ReturnPolarFromForced override the orbit with eased blends, while snipe mode
 * hands the whole frame to an external updater. Init must run before use so the polars, distance
 * limits and the RotateHLimit centre are set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class FieldCamera : MonoBehaviour
{
	/// <summary>
	/// The position, zoom and FOV values are used as Mathf.Lerp fractions applied each frame, not
	/// as seconds; the two rotate values are smoothing times passed to SmoothDampAngle.
	/// </summary>
	public static readonly float defaultPosLerpTime = 0.25f; // カメラ注視座標の補完間隔.
	public static readonly float defaultRotateHLerpTime = 0.5f; // カメラ回転のＨ方向補完間隔.
	public static readonly float defaultRotateVLerpTime = 0.5f; // カメラ回転のＶ方向補完間隔.
	public static readonly float defaultZoomLerpTime = 0.1f; // カメラ距離の補完間隔.
	public static readonly float defaultFovYLerpTime = 0.1f; // カメラFOVYの補完間隔.

	public static readonly float defaultSlideRate = 0.4f; // 既定のスライドレート
	
	public static readonly float nearWeaponZoomPower = 5f; // 近距離交戦土のズーム作用力. 未使用.
	public static readonly float farWeaponZoomPower = 8f; // 長距離交戦土のズーム作用力.
	
	public float posLerpTime = defaultPosLerpTime;
	public float rotateHLeapTime = defaultRotateHLerpTime;
	public float rotateVLeapTime = defaultRotateVLerpTime;
	public float zoomLerpTime = defaultZoomLerpTime;
	public float fovYLerpTime = defaultFovYLerpTime;

	/// <summary>
	/// Goal for the look point; lookPosition closes posLerpTime of the gap each frame, so 0.25
	/// covers a quarter of the remaining distance.
	/// </summary>
	[HideInInspector] public Vector3 lookPositionEnd = Vector3.zero;
	[HideInInspector] public Vector3 lookPosition = Vector3.zero;

	public Vector3 lookOffset = Vector3.zero; // カメラの注視座標のオフセット.

	/// <summary>
	/// Orbit rendered this frame; each non-snipe LateUpdate reassigns it from GetCurrentModePolar,
	/// then eases it toward endPolar.
	/// </summary>
	private Polar polar = new Polar();
	protected Polar highPolar = new Polar();
	protected Polar lookPolar = new Polar();
	/// <summary>
	/// Goal orbit written by input, lock-on and ChangePolar.
	/// </summary>
	public Polar endPolar = new Polar();
	/// <summary>
	/// Snapshot taken by Init; its h is the centre of the RotateHLimit clamp.
	/// </summary>
	private Polar defaultPolar = new Polar();

	/// <summary>
	/// Written into the projection matrix's off-centre terms by SetObliqueness at the end of each
	/// frame.
	/// </summary>
	public Vector2 obliqueness = Vector2.zero;// 射撃モード時のカメラの傾き.
	private Vector2 keepSwipe;
	
	public FieldCamera.LookMode lookMode = FieldCamera.LookMode.PolarCenter; // アイムポイント定義.
	
	private bool m_IsSnipeMode = false; // 射撃モードであるかどうか.

	private ISnipeCameraUpdater m_SnipeCameraUpdater; // 射撃モードコールバックインタフェース.
	
	public bool IsSnipeMode // 射撃モードであるかどうか.
	{
		get {return m_IsSnipeMode;}
		private set
		{
			m_IsSnipeMode = value;
			// Entering snipe mode zeroes the tilt, so no obliqueness from normal play carries
			// over.
			if (m_IsSnipeMode) obliqueness = Vector2.zero;
		}
	}

	public bool IsOnPinch { get; set; } // カメラがPinch中であるかどうか.

	private StageObject targetCharacter = null; // ポーラー座標原点計算に使用するキャラ.

	public StageObject TargetCharacter // ポーラー座標原点計算に使用するキャラ.
	{
		get { return targetCharacter; }
		set { targetCharacter = value; }
	}

	public bool isOnMountablePlacementObjFixCameraDesableForced = false;// カメラ固定無効化
	public bool isOnMountablePlacementObjFixCameraEnableForced = false; // カメラ固定化

	public float endDistance = 0.0f;
	public float minDistance; // カメラの最近接距離.
	public float maxDistance; // カメラの最大外挿距離.
	public bool isIgnoreShake = false;//カメラの揺れを無視する

	/// <summary>
	/// Set by OnPinch and cleared near the end of each LateUpdate that gets that far, so a pinch
	/// moves the zoom only on frames where it is reported.
	/// </summary>
	private float moveZoomSpeed = 0;
	private float dragInfoDeltaX = 0;
	private float dragInfoDeltaY = 0;
	private float dragInfoDeltaXInfo = 0;
	private float dragInfoDeltaYInfo = 0;
	
	/// <summary>
	/// OnClickCameraModeChange steps through these in order; Max only marks the wrap point.
	/// </summary>
	private enum Mode 
	{
		HighAngle,
		Controll,
		DoubleTap,
		Max
	}
	
	private enum State
	{
		Idle,
		ModeChange,
		Max
	}
	
	private Mode mode = Mode.HighAngle;
	private State state = State.Idle;
	/// <summary>
	/// Counts up in 3D time during ModeChange and also serves as the blend factor in
	/// GetCurrentModePolar.
	/// </summary>
	private float modeChangeTimer = 0.0f;
	
	public StageObject lookTarget = null;
	
	private float currentVelH = 0.0f;
	private float currentVelV = 0.0f;
	
	/// <summary>
	/// shakeTime is the full duration, used for attenuation, and shakeTimer is the time left.
	/// </summary>
	private float shakeTime = 0.0f;
	private float shakeTimer = 0.0f;
	private Vector3 shakeDistance = Vector3.zero;
	private bool isPositive = false;
	private bool isAttenuation = false;
	private bool isShakeLock = false; // 振動が終わるまで上書きさせない

	/// <summary>
	/// isForced turns on the ForcedPolar blend; isForcedReturn reverses it, and the forced state
	/// ends once the return finishes.
	/// </summary>
	private bool isForced = false;
	private bool isForcedReturn = false;
	private Polar forcedPolar = new Polar();
	private bool isChange = false; // 現在なんか設定されているか.

	public StageObject ForcedLookTarget = null;
	
	private float forcedLerpTime = 0.0f;
	private float forcedLerpTimer = 0.0f;

	public static readonly float defaultFovY = 60f; // 既定の画角(endFovY の初期値).
	public float endFovY = defaultFovY;
	/// <summary>
	/// Subtracted from the zoom goal; LateUpdate decays it by 4 units per second of 3D time.
	/// </summary>
	public float hitAttractionDistance = 0; // 引き寄せる距離.
	public bool isAutoZoomOutForTarget = true;
	public float targetSlideRate = defaultSlideRate;
	public float targetSlideRateEnd = defaultSlideRate;
	public bool isVerticalAvoidance = false;

	// 必ず注目するターゲットがいる場合.
	public bool IsForceLookTarget = false;
	public StageObject ForceLookTargetObject = null;
	
	public float zoomOutPower = FieldCamera.farWeaponZoomPower;
	public bool IsForceCameraZoome = false;
	public float ForceCameraZoome = 0;
	
	/// <summary>
	/// Zero or less means no limit; otherwise horizontal goals are clamped to defaultPolar.h plus
	/// or minus this value.
	/// </summary>
	private float rotateHLimit = 0;

	public float RotateHLimit
	{
		get { return rotateHLimit; }
		set { rotateHLimit = value; }
	}

	public float ForceRotateHLeapTime = FieldCamera.defaultRotateHLerpTime;

	public bool IsForced {
		get {
			return  isForced;
		}
	}

	public bool IsSlideValid { get; set; } // スライドしても良い状況かどうか.

	public bool IsInvalidSkillProduction { get; set; }

	/// <summary>
	/// Holds starting angles until Init supplies real ones. An eventMask of 0 stops the camera
	/// sending mouse events to any layer.
	/// </summary>
	private void Awake()
	{
		IsSlideValid = true;
		isVerticalAvoidance = false;
		
		polar.v = 70.0f;
		polar.h = 120.0f;
		lookPolar.v = 90.0f;
		camera.backgroundColor = Color.black;

		IsForceLookTarget = false;
		ForceLookTargetObject = null;
		IsInvalidSkillProduction = false;
		camera.eventMask = 0;
	}
	
	/// <summary>
	/// Subscribes here and unsubscribes in OnDisable, so a disabled camera ignores gestures.
	/// </summary>
	protected virtual void OnEnable ()
	{
		Gesture.onPinchE += OnPinch;
		Gesture.onRotateE += OnRotate;
	}
	
	protected virtual void OnDisable ()
	{
		Gesture.onPinchE -= OnPinch;
		Gesture.onRotateE -= OnRotate;
	}
	
	private void Update()
	{
		// Keeps minDistance no greater than maxDistance, so the Mathf.Clamp calls in LateUpdate
		// get an ordered range.
		if (this.minDistance > this.maxDistance) {
			this.minDistance = this.maxDistance;
		}
	}

	/// <summary>
	/// On a fixed-camera stage it reports None, so lock-on ignores the user's rotation setting.
	/// </summary>
	protected virtual ConfigModel.Param.CameraRotateType GetCameraRotateType() {
		if (IsCameraFixStage()) {
			return ConfigModel.Param.CameraRotateType.None;
		}
		return Singleton<GlobalDataManager>.I.m_Config.CameraRotate;
	}
	
	protected virtual void LateUpdate()
	{
		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.IsWhileStageChange) return;
		if (!Singleton<CameraManager>.IsValid()) return;
		// Snipe mode skips all orbit logic; only the external updater and the obliqueness are
		// applied.
		if (IsSnipeMode) { // 射撃モード用のカメラ処理.
        	if (m_SnipeCameraUpdater != null) m_SnipeCameraUpdater.Update(this);
			camera.ResetProjectionMatrix();
			FieldCamera.SetObliqueness(camera, obliqueness.x, obliqueness.y);
			return;
		}
		
		// The timer rises from 0 to 1 over about one second of 3D time, then the blend ends; at
		// 0.5 GetCurrentModePolar returns the halfway orbit.
		if (state == State.ModeChange) {
			if (modeChangeTimer >= 1.0f) {
				state = State.Idle;
			} else {
				modeChangeTimer += Singleton<TimeManager>.I.DeltaTime3D;
			}
		}
		
		polar = GetCurrentModePolar();
		
		if (isForced) {
			forcedLerpTimer += Singleton<TimeManager>.I.DeltaTime3D;
			
			float t = Mathf.Clamp01(forcedLerpTimer / forcedLerpTime);
			if (isForcedReturn) {
				// Ease-in for the return: t of 0 gives 0, t of 0.5 gives sin(315°) + 1 ≈ 0.29, and
				// t of 1 gives 1.
				t = Mathf.Sin(Mathf.Deg2Rad * (270f + t * 90f)) + 1f;
				polar = Polar.Lerp(forcedPolar, endPolar, t);
				// Only the return phase ends the forced state; without ReturnPolarFromForced the
				// orbit stays at forcedPolar.
				if (forcedLerpTimer > forcedLerpTime) isForced = false;
			} else {
				// Ease-out toward forcedPolar: t of 0.5 gives sin 45° ≈ 0.71.
				t = Mathf.Sin(Mathf.Deg2Rad * t * 90f);
				polar = Polar.Lerp(endPolar, forcedPolar, t);
			}
		} else if (this.minDistance <= 0 && this.maxDistance <= 0) {
        	this.polar.d = this.endPolar.d;
			this.polar.v = this.endPolar.v;
			this.polar.h = this.endPolar.h;
		} else {
			// Pinch speed is added into the goal distance before the clamp.
			endPolar.d = GetZoomValue();
			endPolar.d = Mathf.Clamp(endPolar.d, minDistance, maxDistance);
			
			// endDistance is the working zoom goal. The hit pull shortens it, and the target
			// branches can lengthen it past maxDistance because they do not clamp it again.
			endDistance = endPolar.d - hitAttractionDistance;
			
			// 必ずそいつに注目する
			if (IsForceLookTarget && ForceLookTargetObject != null) {
				ZoomOutForTarget(ForceLookTargetObject, ref endDistance);
				RotateCameraForTarget(this.ForceLookTargetObject, ConfigModel.Param.CameraRotateType.L, ForceRotateHLeapTime);		
			} else if (lookTarget != null) {
				ZoomOutForTarget(this.lookTarget, ref endDistance);
				RotateCameraForTarget(this.lookTarget, GetCameraRotateType(), this.rotateHLeapTime);
			} else {
				// With no target, the heading damps toward endPolar.h and endDistance is brought
				// back into range.
				polar.h = SmoothDampAngle(polar.h, endPolar.h, ref currentVelH, rotateHLeapTime);
				endDistance = Mathf.Clamp(endDistance, minDistance, maxDistance);
			}

			// zoomLerpTime is a per-frame fraction: with d at 10, a goal of 20 and a fraction of
			// 0.1, d becomes 11.
			polar.d = Mathf.Lerp(polar.d, endDistance, zoomLerpTime);
        }

		if (lookMode == LookMode.PolarCenter) {
			// Slide applies only when the config value is non-zero; that value indexes slideRates,
			// so it must be between 0 and 3.
			if ((int)Singleton<GlobalDataManager>.I.m_Config.CameraSlide != 0 && IsSlideValid && !IsCameraFixStage()) {
				float[] slideRates = new float[]
				{
					0f,
					0.1f,
					0.2f,
					0.4f
				};

				Transform lookTransform = this.GetLookTransform();
				if (lookTransform != null) {
					this.targetSlideRateEnd = slideRates[ (int)Singleton<GlobalDataManager>.I.m_Config.CameraSlide ];
					this.targetSlideRate = Mathf.Lerp( this.targetSlideRate, this.targetSlideRateEnd, 0.2f);
					// Moves the look point from the character centre toward the target. For
					// example, centre (0, 0.4, 0), target (10, 0, 0) and rate 0.4 give (4, 0.24,
					// 0).
					this.lookPositionEnd = Vector3.Lerp( this.GetPolarCenterPos(), lookTransform.position, this.targetSlideRate);	
				} else {
					// With no target, the rate eases toward 0 and the point relaxes back toward
					// the centre.
					this.targetSlideRate = Mathf.Lerp( this.targetSlideRate, 0f, 0.2f);
					this.lookPositionEnd = Vector3.Lerp( this.GetPolarCenterPos(), this.lookPositionEnd, this.targetSlideRate);	
				}	
			} else {
				this.lookPositionEnd = this.GetPolarCenterPos();
			} 
		} else if(lookMode == LookMode.LookTarget) {

			// In LookTarget mode the last point is kept when there is no target.
			Transform lookTransform = this.GetLookTransform();
			if (lookTransform != null) {
				this.lookPositionEnd = lookTransform.position;
			}
		}
		
		// lookOffset is added after the slide blend, so the blend does not scale it.
		this.lookPosition = Vector3.Lerp(this.lookPosition, lookOffset + this.lookPositionEnd, posLerpTime);
		
      	if (isVerticalAvoidance) {
			// When endPolar.d is 0 or less, polar.v is left unchanged this frame.
			if (endPolar.d > 0f) {
				RaycastHit hit = new RaycastHit();
				
				Vector3 dirVertical = endPolar.Direction;
				// Casts from the look point toward the goal camera position, up to the goal
				// distance, against the StageObject and Stage layers.
				if(Physics.Raycast(new Ray(lookPosition, dirVertical), out hit, endPolar.d, 1 << LayerMask.NameToLayer("StageObject") | 1 << LayerMask.NameToLayer("Stage"))) {
					Vector3 hitPos;
					// Aims over the obstacle: it takes the hit's x and z, the top of the collider
					// bounds, and lifts that point one unit along the surface normal.
					hitPos = new Vector3(hit.point.x, hit.collider.bounds.max.y, hit.point.z);

					hitPos = hitPos + hit.normal * 1.0f;

					Vector3 dir = hitPos - lookPosition;
					
					dirVertical = dir.normalized;
					// Angle of the new direction from the up axis, in degrees: straight up gives 0
					// and horizontal gives 90. polar.v damps toward it.
					polar.v = SmoothDampAngleV(polar.v, Mathf.Rad2Deg * Mathf.Atan2(Mathf.Sqrt(dirVertical.x * dirVertical.x + dirVertical.z * dirVertical.z), dirVertical.y), ref currentVelV, rotateVLeapTime);
				} else {
					polar.v = SmoothDampAngleV(polar.v, endPolar.v, ref currentVelV, rotateVLeapTime);
				}
			}
		} else  {
			polar.v = SmoothDampAngleV(polar.v, endPolar.v, ref currentVelV, rotateVLeapTime);
		}

		transform.position = lookPosition + GetPolarPos();
		
		Vector3 diff = this.lookPosition - base.transform.position;
		// If the camera lands exactly on the look point there is no view direction. The early
		// return also skips FOV, shake, CameraDist, the pinch reset, the hit-pull decay and the
		// projection update for this frame.
		if (diff.sqrMagnitude <= 0f) return;
		
		transform.rotation = Util.LookRotation(diff);
		
      	camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, endFovY, fovYLerpTime);
		
		if (!isIgnoreShake ) {
			// シェイク処理.
			if (shakeTimer > 0.0f) {
				float t = 1.0f;
				if (isAttenuation) t = shakeTimer / shakeTime;
				transform.position += shakeDistance * t * (isPositive ? 1 : -1);
				if (Singleton<TimeManager>.I.TimeScale > 0f) isPositive = !isPositive;
				shakeTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			} else {
				// When the timer runs out, all shake state is cleared, including the lock, so the
				// next Shake is accepted.
				shakeDistance = Vector3.zero;
				shakeTime = 0.0f;
				shakeTimer = 0.0f;
				isShakeLock = false;
			}
		}
		
		Singleton<CameraManager>.I.CameraDist = polar.d; // カメラ距離の保存.

		moveZoomSpeed = 0;
		IsOnPinch = false;

		// The HP bar scale runs from 2 at minDistance to 1 at maxDistance. A range of 5 to 15 and
		// a distance of 10 give 1.5, and Mathf.Lerp clamps values outside the range.
		if (Singleton<StageManager>.IsValid()) {
			float sub = this.maxDistance - this.minDistance;
			if (0f < sub) { 
				Singleton<StageManager>.I.HpBarScale = Mathf.Lerp(2f, 1f, (Singleton<CameraManager>.I.CameraDist - this.minDistance) / sub);
			}	
		}
		
		// Caps the pull at endPolar.d minus minDistance, so subtracting it cannot push endDistance
		// below minDistance, and floors it at 0.
		if (this.hitAttractionDistance > 0) {
			this.hitAttractionDistance -= 4f * Singleton<TimeManager>.I.DeltaTime3D;
			if ((this.endPolar.d - this.minDistance) < this.hitAttractionDistance) {
				this.hitAttractionDistance = this.endPolar.d - this.minDistance;
			}
			if (this.hitAttractionDistance < 0) {
				this.hitAttractionDistance = 0;
			}
		}
		
		// Resetting first rebuilds the matrix from the current fieldOfView before the obliqueness
		// terms are written; once a custom matrix is assigned, the camera keeps it.
		camera.ResetProjectionMatrix();
		FieldCamera.SetObliqueness(camera, obliqueness.x, obliqueness.y);
	}
	
	/// <summary>
	/// Widens endDistance in proportion to how far the target sits from the screen's horizontal
	/// centre. With a width of 1000 and the target at x 900, the ratio is 400 / 500 = 0.8; times a
	/// zoomOutPower of 8 that adds 6.4, capped at 10. A target with screen z of 0 or less adds
	/// nothing.
	/// </summary>
	private void ZoomOutForTarget(StageObject targetObject, ref float endDistance) {
		if (isAutoZoomOutForTarget) {
			Vector3 targetScreenPos = camera.WorldToScreenPoint(targetObject.myTransform.position);
			if (targetScreenPos.z > 0f) {
				if (Singleton<GlobalDataManager>.I.m_Config.cameraZoom && !IsCameraFixStage()) {
					float xAbsDelta = Mathf.Abs(targetScreenPos.x - Screen.width * 0.5f);
					float needZoomOut = zoomOutPower * (xAbsDelta / (Screen.width * 0.5f));
					endDistance += Mathf.Min(needZoomOut, 10f);	
				}
	        }
		}
	}

	/// <summary>
	/// The heading is the angle, in degrees, of the vector from the target to the look point
	/// (57.29578 is 180/π). Type L moves endPolar.h and snaps polar.h to it; other types leave
	/// endPolar.h alone and let polar.h swing only within a window around it.
	/// </summary>
	private void RotateCameraForTarget(StageObject targetObject, ConfigModel.Param.CameraRotateType cameraRotateType, float localRotateHLeapTime)
	{

		Vector3 delta = -(targetObject.myTransform.position - this.lookPosition);
		float degDeltaLockOn = 57.29578f * Mathf.Atan2(delta.z, delta.x);
		bool isSmooth = true;
		if (cameraRotateType == ConfigModel.Param.CameraRotateType.L) {
			isSmooth = false;
		}

		if (isSmooth) {
			float[] clampLevel = new float[] { 
				0, 
				10f,
				20f,
				30f
			};
			// The type's integer value indexes clampLevel, so it must be between 0 and 3. Index 2
			// with endPolar.h at 120 and a lock-on angle of 150 clamps to 140.
			float levelLimitRange = clampLevel[(int)cameraRotateType];

			degDeltaLockOn = Mathf.Clamp(degDeltaLockOn, this.endPolar.h - levelLimitRange, this.endPolar.h + levelLimitRange);
			this.polar.h = this.SmoothDampAngle(this.polar.h, degDeltaLockOn, ref currentVelH, localRotateHLeapTime);
		} else {
			this.endPolar.h = this.SmoothDampAngle(this.endPolar.h, degDeltaLockOn, ref currentVelH, localRotateHLeapTime);
			this.polar.h = this.endPolar.h;
		}
      			
	}
	
	/// <summary>
	/// Returns start unchanged when it already equals end or while the 3D time scale is 0, so a
	/// pause freezes rotation. A positive RotateHLimit clamps the goal around defaultPolar.h, and a
	/// NaN velocity is reset to 0 so it does not carry into later frames.
	/// </summary>
	private float SmoothDampAngle(float start, float end, ref float vel, float time)
	{
		if (start == end) return start;
		
		if (RotateHLimit > 0) {
			end = Mathf.Clamp(end, defaultPolar.h - RotateHLimit, defaultPolar.h + RotateHLimit);
		}
		if (Singleton<TimeManager>.I.TimeScale > 0f) {
			float value = Mathf.SmoothDampAngle(start, end, ref vel, time);
			if (float.IsNaN(vel)) vel = 0;
			return value;
		} else {
			return start;
		}
	}

	/// <summary>
	/// Works like SmoothDampAngle but without the RotateHLimit clamp; it is used for the vertical
	/// angle.
	/// </summary>
	private float SmoothDampAngleV(float start, float end, ref float vel, float time)
	{
		if (start == end) return start;
		if (Singleton<TimeManager>.I.TimeScale > 0f) {
			float value = Mathf.SmoothDampAngle(start, end, ref vel, time);
			if (float.IsNaN(vel)) vel = 0;
			return value;
		}
		return start;
	}

	/// <summary>
	/// Divides the distance by the cosine of the angle from the forward axis, so points behind the
	/// camera give a negative value and fail the near-plane test.
	/// </summary>
	private bool IsValidScreenPos(Vector3 pos)
	{
		Vector3 dir = pos - this.transform.position;
		
		float radian = Vector3.Angle(this.transform.forward, dir.normalized);
		float hypotenuse = dir.magnitude / Mathf.Cos(Mathf.Deg2Rad * radian);
		
		return hypotenuse > camera.nearClipPlane;
	}
	
	/// <summary>
	/// Snaps the FOV to endFovY; LerpFovY instead closes fovYLerpTime of the gap.
	/// </summary>
	public void ApplyFovY() {
		camera.fieldOfView = endFovY;
	}

	public void LerpFovY() {
		camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, endFovY, fovYLerpTime);
	}

	public void ClearZoomSpeed()
	{
		this.moveZoomSpeed = 0;
	}
	
	/// <summary>
	/// A forced zoom value replaces the goal outright; otherwise pinch speed times 3D delta time is
	/// added to endPolar.d.
	/// </summary>
	public virtual float GetZoomValue()
	{
		if (IsForceCameraZoome) {
			return this.ForceCameraZoome;
		} else {
			return this.endPolar.d + Singleton<TimeManager>.I.DeltaTime3D * this.moveZoomSpeed;
		}
	}
	
	/// <summary>
	/// Every mode other than HighAngle uses lookPolar. During a change, modeChangeTimer blends from
	/// the previous orbit to the new one.
	/// </summary>
	public virtual Polar GetCurrentModePolar()
	{
		if (state == State.Idle) {
			if (mode == Mode.HighAngle) {
				return this.highPolar;
			} else {
				return this.lookPolar;
			}
		} else {
			if (mode == Mode.HighAngle) {
				return Polar.Lerp(this.lookPolar, this.highPolar, this.modeChangeTimer);
			} else {
				return Polar.Lerp(this.highPolar, this.lookPolar, this.modeChangeTimer);
			}
		}
	}
	
	/// <summary>
	/// ForcedLookTarget takes precedence over lookTarget and is resolved through
	/// GetLookTargetTransform rather than myTransform.
	/// </summary>
	private Transform GetLookTransform() {
		if (ForcedLookTarget) {
			return ForcedLookTarget.GetLookTargetTransform();
		} else if (this.lookTarget != null) {
			return this.lookTarget.myTransform;
		}
		return null;
	}
	
	/// <summary>
	/// The centre is 0.4 units above the target character, or above the world origin when there is
	/// none.
	/// </summary>
	protected virtual Vector3 GetPolarCenterPos()
	{
		Vector3 pos = Vector3.up * 0.4f;
		if (this.targetCharacter != null) {
			pos += this.targetCharacter.myTransform.position;
		} 
		return pos;
	}
	
	protected Vector3 GetPolarPos()
	{
		return this.polar.GetPos ();
	}

	/// <summary>
	/// The pinch magnitude becomes the zoom speed for this frame only, because LateUpdate clears
	/// it.
	/// </summary>
	protected virtual void OnPinch(PinchInfo pinfo)
	{
		if (!IsEnableCameraControl()) {
			return;
		}
		
		IsOnPinch = true;
 		this.moveZoomSpeed = pinfo.magnitude * 1.0f;
	}
	
	/// <summary>
	/// カメラ操作が出来る状態かどうか。
	/// </summary>
	/// <returns></returns>
	private bool IsEnableCameraControl() {
		// Control is refused while a StageManager's state context is in any state other than
		// playing, and on fixed-camera stages.
		if(Singleton<StageManager>.IsValid()){
			if(Singleton<StageManager>.I.StateContext != null && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying)) {
				return false;
			}
		}

		// 自動動かないカメラ.
		if (IsCameraFixStage()) {
			return false;
		}
		
		return true;
	}
	
	protected void OnRotate(RotateInfo ri)
	{
		// The rotation magnitude is scaled by 20 and then used as a rate per second of 3D time.
		RotateCameraH(ri.magnitude * 20f);
	}
	
	protected virtual void RotateCameraH(float omega)
	{
		if(!IsEnableCameraControl()) {
			return;
		}
		
		// camera skip
		if(float.IsNaN(omega)) return;
		this.endPolar.h = this.endPolar.h + omega * Singleton<TimeManager>.I.DeltaTime3D;
		// Clamp
		if (RotateHLimit > 0) {
			this.endPolar.h = Mathf.Clamp(this.endPolar.h, defaultPolar.h - RotateHLimit, defaultPolar.h + RotateHLimit);
		}
	}
	
	public void OnClickCameraModeChange()
	{
  		// Steps HighAngle to Controll to DoubleTap, then wraps back, and restarts the one-second
  		// blend.
  		Mode nextMode = mode + 1;
		if (nextMode == Mode.Max) {
			nextMode = Mode.HighAngle;
		}
		this.mode = nextMode;
		this.state = State.ModeChange;
		this.modeChangeTimer = 0;
	}
	
	/// <summary>
	/// Sets the orbit goal and limits, snaps the look point and position without easing, and
	/// records defaultPolar as the RotateHLimit centre. Mode returns to HighAngle, but state and
	/// modeChangeTimer keep their current values.
	/// </summary>
	public void Init(StageObject target_character, float h_deg, float v_deg, float distance, float min_distance, float max_distance, Vector3 offset = default(Vector3))
	{
 		this.targetCharacter = target_character;
		
 		this.IsOnPinch = false;
		this.minDistance = min_distance;
		this.maxDistance = max_distance;
		this.endDistance = 0;
		this.moveZoomSpeed = 0;

		this.highPolar = new Polar(distance, v_deg, h_deg);
		this.endPolar = (Polar)this.highPolar.Clone();
				 
		this.lookOffset.x = offset.x;
		this.lookOffset.y = offset.y;
		this.lookOffset.z = offset.z;

		this.lookPolar.d = 2f;
		
		mode = Mode.HighAngle;

		this.lookPositionEnd = this.GetPolarCenterPos();
		this.lookPosition = this.lookOffset + this.lookPositionEnd;
		
		this.transform.position = this.lookPosition + this.GetPolarPos();
		
		// 移動制限用のポーラー.
		this.defaultPolar = new Polar(endPolar.d, endPolar.v, endPolar.h);
	}

	/// <summary>
	/// Sets the obliqueness.
	/// </summary>
	/// <param name="cam">Cam.</param>
	/// <param name="horizObl">Horiz obl.</param>
	/// <param name="vertObl">Vert obl.</param>
	public static void SetObliqueness(Camera cam, float horizObl, float vertObl)
	{
		// Elements [0,2] and [1,2] shift the frustum off-centre horizontally and vertically
		// without rotating the camera.
		Matrix4x4 mat = cam.projectionMatrix;
		mat[0, 2] = horizObl;
		mat[1, 2] = vertObl;
		cam.projectionMatrix = mat;
	}

	/// <summary>
	/// Shake
	/// </summary>
	/// <param name="distance">振動距離</param>
	/// <param name="time">総経過時間</param>
	/// <param name="is_attenuation">徐々に減衰させるか</param>
	/// <param name="is_ignoreFixStage">無視するか</param>
	/// <param name="isMultiplyFovRatio">振動距離に画角の比率(現在の画角 / 既定の画角)を掛けるか</param>
	/// <param name="isLock">終わるまで他の振動で上書きさせないか</param>
	public void Shake(Vector3 distance, float time, bool is_attenuation = true, bool is_ignoreFixStage = false, bool isMultiplyFovRatio = false, bool isLock = false) {
		// 動かないカメラステージの時は実行しない
		if (!is_ignoreFixStage && IsCameraFixStage()) {
			return;
		}
		// ロック中の振動は上書きしない
		if (isShakeLock && shakeTimer > 0.0f) {
			return;
		}
		// A new shake fully replaces the old one and sets its own lock.
		this.isShakeLock = isLock;
		if (isMultiplyFovRatio) {
			// Scales by the current FOV over 60, so an FOV of 30 halves the distance.
			distance *= camera.fieldOfView / defaultFovY;
		}

		this.isAttenuation = is_attenuation;
		// The final amplitude is 0.35 times the config shake setting, so a setting of 0 turns
		// shake off.
		this.shakeDistance = distance * 0.35f * Singleton<GlobalDataManager>.I.m_Config.cameraShake;
		this.shakeTime = time;
		this.shakeTimer = time;
	}

	/// <summary>
	/// Stores a clone of the given polar and restarts the blend timer.
	/// </summary>
	public void ForcedPolar(Polar forced, float time) {
		this.forcedPolar = (Polar)forced.Clone();
		isForced = true;
		this.isForcedReturn = false;
		this.forcedLerpTime = time;
		this.forcedLerpTimer = 0.0f;
	}

	/// <summary>
	/// Only reverses direction and restarts the timer; isForced must already be set for this to
	/// have any effect.
	/// </summary>
	public void ReturnPolarFromForced(float time) {
		this.isForcedReturn = true;
		this.forcedLerpTime = time;
		this.forcedLerpTimer = 0.0f;
	}

	/// <summary>
	/// Replaces the goal orbit and the zoom lerp fraction. ResetChangePolar only clears the flag
	/// and can restore the default fraction; it does not bring back the earlier endPolar.
	/// </summary>
	public void ChangePolar(Polar changed, float leapTime = 0.1f) {
		this.endPolar = changed;
		isChange = true;
		this.zoomLerpTime = leapTime;
	}

	// 再設定
	public void ResetChangePolar(bool resetMoveLeapTimer = false) {
		if (!isChange) return;
		
		if (resetMoveLeapTimer) {
			this.zoomLerpTime = defaultZoomLerpTime;
		}
		isChange = false;
	}
	
	public void ResetZoomLeapTime() {
		this.zoomLerpTime = defaultZoomLerpTime;
	}

	// 動かないカメラステージか。
	public bool IsCameraFixStage() {
		// The disable override beats the enable override, which beats the stage data's
		// IsCameraFix.
		if (this.isOnMountablePlacementObjFixCameraDesableForced) {
			return false;
		}

		if (this.isOnMountablePlacementObjFixCameraEnableForced) {
			return true;
		}

		if (Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.CurrentStage != null
				&& Singleton<StageManager>.I.CurrentStage.data != null && Singleton<StageManager>.I.CurrentStage.data.IsCameraFix) {
			return true;
		}

		return false;
	}
	
	public void ResetForceRotateHLeapTime(float time, float target) {
		StartCoroutine(_ResetForceRotateHLeapTime(time, target));
	}
	
	
	/// <summary>
	/// Blends ForceRotateHLeapTime from its current value to target over time seconds of Unity's
	/// Time.deltaTime, not TimeManager's 3D time, and finishes by setting target exactly.
	/// </summary>
	private IEnumerator _ResetForceRotateHLeapTime(float time, float target) {
		float timer = 0f;
		float start = ForceRotateHLeapTime;
		while (timer <= time) {
			float t = timer / time;
			ForceRotateHLeapTime = Mathf.Lerp(start, target, t);
			timer += Time.deltaTime;
			yield return null;
		}
		ForceRotateHLeapTime = target;
	}
	
	/// <summary>
	/// 指定したキャラクターがForceLookTargetObjectであるか確認する
	/// </summary>
	public bool IsForceLookTargetObject(Character character) {
		return character == ForceLookTargetObject;
	}
	
	/// <summary>
	/// 現在の焦点からズーム済みかを取得
	/// </summary>
	public float GetDistanceRate() {
		// Fraction of the distance range: a range of 5 to 15 with endDistance 10 gives 0.5. The
		// result is not clamped, so a target zoom-out beyond maxDistance gives more than 1; an
		// empty range returns 1.
		float sub = maxDistance - minDistance;
		if (sub <= 0) {
			return 1f;
		}
		return (endDistance - minDistance) / sub;
	}
	
	/// <summary>
	/// 射撃モードを開始.
	/// </summary>
	/// <param name="updater">Updater.</param>
	public void StartSnipeMode(ISnipeCameraUpdater updater)
	{
		// The updater stays assigned after EndSnipeMode, but LateUpdate calls it only in snipe
		// mode.
		m_SnipeCameraUpdater = updater;
		IsSnipeMode = true;
	}

	/// <summary>
	/// 射撃モードの終了
	/// </summary>
	public void EndSnipeMode()
	{
		IsSnipeMode = false;
	}

	public enum LookMode
	{
		PolarCenter, // ポーラー座標原点固定(をベースに調整).
		LookTarget, // ターゲットに追従.
	}
}
