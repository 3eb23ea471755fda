/*
 * Drives the area background camera through a state machine. UI_AreaCamera holds the tuning
 * values, loads them in Setup and runs StateContext every LateUpdate. AreaCameraTouchState is the
 * base class for touch states; it supplies move, zoom, rotate and pitch helpers, and each helper
 * passes its resulting position through ClampXY. The X and Y limits are interpolated by how far
 * the camera's local Z has moved toward MaxLocalZ, so the allowed range changes with distance.
 * Ground queries raycast against the world plane z = 0, and taps reach OnTap only while a touch
 * state has them subscribed.
 */
using UnityEngine;

/// <summary>
/// タッチ操作ステータス
/// </summary>
public abstract class AreaCameraTouchState : StateBase<UI_AreaCamera>
{
    /// <summary>
    /// Snapshot of touch input refreshed by TouchControl each Update; positions of absent touches
    /// are Vector2.zero.
    /// </summary>
    protected int m_touchCount;
    protected Vector2 m_pos1;
    protected Vector2 m_pos2;
    protected AreaCameraTouchState(UI_AreaCamera owner) : base(owner) 
    { 
        
    }

    /// <summary>
    /// Subscribes on enter and unsubscribes on exit, so only the active touch state forwards taps
    /// to OnTap.
    /// </summary>
    public override void OnEnter(IState prev)
    {
        Gesture.onTouchUpE += this.owner.OnTap;
        Gesture.onMouse1UpE += this.owner.OnTap;
    }

    public override void OnExit(IState prev)
    {
        Gesture.onTouchUpE -= this.owner.OnTap;
        Gesture.onMouse1UpE -= this.owner.OnTap;
    }

    /// <summary>
    /// オーバーライド時、未処理の場合は基底クラスの処理を呼ぶ
    /// </summary>
    /// <returns></returns>
    public override IState Update()
    {
        // When the area is on a location, control passes to target tracking. When menu UI is open,
        // control passes to idle. In both cases input is not read this frame.
        if (this.owner.Area.CurrentPlace == UI_Area.Place.Location)
        {
            owner.StateContext.SetState(new AreaCameraTargetTrackingState(owner), true);
            return this;
        }

        if (Singleton<OutGameManager>.I.Menu.HasAnyUI())
        {
            owner.StateContext.SetState(new AreaCameraTouchIdolState(owner, Vector3.zero), true);
            return this;
        }

        TouchControl();
        return base.Update();
    }
    /// <summary>
    /// タッチ入力情報
    /// </summary>
    public virtual void TouchControl()
    {
        this.m_touchCount = Input.touchCount;
        this.m_pos1 = Input.touchCount > 0 ? UnityEngine.Input.GetTouch(0).position : Vector2.zero;
        this.m_pos2 = Input.touchCount > 1 ? UnityEngine.Input.GetTouch(1).position : Vector2.zero;
    }
    /// <summary>
    /// Limits a step to MaxMove in length and returns the part not applied. For example, with
    /// MaxMove 0.06 and val (0.08, 0, 0): 0.0064 &gt; 0.0036, so the camera moves 0.06 and (0.02,
    /// 0, 0) is returned.
    /// </summary>
    protected Vector3 Move(Vector3 val)
    {
        Vector3 clampVal = val; 
        float sqrMag = val.sqrMagnitude;
        if (sqrMag > this.owner.MaxMove * this.owner.MaxMove)
        {
            clampVal = val.normalized * this.owner.MaxMove;
        }
        // ClampXY keeps X and Y within the range for the current depth, so the actual move can be
        // shorter than clampVal.
        owner.transform.position = owner.ClampXY(owner.transform.position + clampVal);
        return val - clampVal;
    }

    /// <summary>
    /// Applies the full step with no length cap; only ClampXY limits it.
    /// </summary>
    protected void MoveUnclamped(Vector3 val)
    {
        owner.transform.position = owner.ClampXY(owner.transform.position + val);
    }

    /// <summary>
    /// Scales the distance from center by (1 + ZoomValue) / (val + ZoomValue), keeps the direction,
    /// and clamps the distance to [MinZoomDistance, MaxZoomDistance]. With ZoomValue 0.1: val 1
    /// gives 1.0 (no change), val 2 gives 1.1 / 2.1 ≈ 0.52 (closer), val 0.5 gives 1.1 / 0.6 ≈ 1.83
    /// (farther).
    /// </summary>
    protected void Zoom(Vector3 center, float val)
    {
        Vector3 diff = owner.transform.position - center;

        //より強い効果が出るような補間値に調整する
        float scale = (1f + owner.ZoomValue) / (val + owner.ZoomValue);            

        float mag = diff.magnitude;
        Vector3 b1 = diff / mag;
        mag *= scale;
        mag = Mathf.Clamp(mag, owner.MinZoomDistance, owner.MaxZoomDistance);
        diff = b1 * mag;

        owner.transform.position = owner.ClampXY(center + diff);
    }

    /// <summary>
    /// Orbits center about the ground normal by -val degrees, then clamps X and Y, which can shift
    /// the camera off the orbit.
    /// </summary>
    protected void Rotate(Vector3 center, float val)
    {
        owner.transform.RotateAround(center, owner.groundNormal, -val);
        owner.transform.position = owner.ClampXY(owner.transform.position);
    }

    /// <summary>
    /// Keeps the distance to center but rebuilds the view direction by tilting Vector3.forward by
    /// degree toward the current direction. The camera then looks along the new direction with
    /// Vector3.back, equal to groundNormal, as up, and is placed at center minus that vector.
    /// </summary>
    protected void ApplyPitchAngle(Vector3 center, float degree)
    {
        Vector3 diff = center - owner.transform.position;

        float mag = diff.magnitude;
        diff = Quaternion.AngleAxis(degree, Vector3.Cross(Vector3.forward, diff)) * Vector3.forward * mag;
        owner.transform.rotation = Quaternion.LookRotation(diff, Vector3.back);
        owner.transform.position = owner.ClampXY(center - diff);
    }
}

/// <summary>
/// エリア背景の背景カメラの制御。
/// カメラを操作させていないとき（あまり操作させていない時）に、アイドル状態となる
/// </summary>
public class UI_AreaCamera : MonoBehaviour
{
    /// <summary>
    /// 注視点の遷移時間
    /// </summary>
    public const float TrackingLerpDuration = 1.0f;


    /// <summary>
    /// ユーザーがタッチ操作した後、しばらくはカメラが自律を始めない
    /// </summary>
    public float TouchControlTime;

    /// <summary>
    /// ステータスコンテキスト
    /// </summary>
    [SerializeField]
    public IStateContext StateContext = new StateContext<UI_AreaCamera>();

    /// <summary>
    /// X座標がZ=0,Z=MaxLocalZのときに明示的に設定する最大移動値
    /// </summary>
    [SerializeField]
    public float MinMoveX_MaxZ = -1.1f;
    [SerializeField]
    public float MaxMoveX_MaxZ = 1.1f;
    /// <summary>
    /// Y座標がZ=0,Z=MaxLocalZのときに明示的に設定する移動値
    /// </summary>
    [SerializeField]
    public float MinMoveY_MaxZ = -1f;
    [SerializeField]
    public float MaxMoveY_MaxZ = 1f;

    /// <summary>
    /// X座標がZ=0,Z=MinLocalZのときに明示的に設定する最大移動値
    /// </summary>
    [SerializeField]
    public float MinMoveX_MinZ = -1f;
    [SerializeField]
    public float MaxMoveX_MinZ = 1f;
    /// <summary>
    /// Y座標がZ=0,Z=MinLocalZのときに明示的に設定する移動値
    /// </summary>
    [SerializeField]
    public float MinMoveY_MinZ = -.9f;
    [SerializeField]
    public float MaxMoveY_MinZ = .9f;

    /// <summary>
    /// カメラが移動できるローカルZ軸最大値。
    /// </summary>
    [SerializeField]
    public float MaxLocalZ = -1000f;
    /// <summary>
    /// Loaded from DistanceMin in Setup.
    /// </summary>
    [SerializeField]
    public float MinLocalZ = -10f;

    [SerializeField]
    public float MinPitchAngle = 25f;
    [SerializeField]
    public float MaxPitchAngle = 80f;

    /// <summary>
    /// Offset in Zoom's scale formula; larger values pull the scale toward 1, which softens each
    /// zoom step.
    /// </summary>
    [SerializeField]
    public float ZoomValue = 0.1f;
    [SerializeField]
    public float ZoomPichValue = 30f;

    [SerializeField]
    public float ZoomSwitchValue = 0.15f;
    [SerializeField]
    public float RotateSwitchAngle = 5f;
    [SerializeField]
    public float MoveSwitchValue = 200f;

    /// <summary>
    /// Largest distance that a single Move call applies.
    /// </summary>
    [SerializeField]
    public float MaxMove = 0.06f;

    [SerializeField]
    public bool CanUserControl = true;

    [SerializeField]
    public float MinZoomDistance = 0.4f;
    [SerializeField]
    public float MaxZoomDistance = 5f;
    [SerializeField]
    public float MinPitchAngle_D = .8f;

    [SerializeField]
    public float RotateDepressionAdjustThreshold = 60;
    [SerializeField]
    public float RotateDepressionAdjustFactor = 0.43f;

    [SerializeField]
    public float RotateValue = 1f;

    [SerializeField]
    public float TouchMoveScale = 1.3f;

    [SerializeField]
    public AnimationCurve TrackingCurve = new AnimationCurve(
        new Keyframe(0, 0),
        new Keyframe(0.5f, 0.5f, 2.5307274f, 2.5307274f), //inTangent=outTangent=2.53072739028931
        new Keyframe(1, 1));

    /// <summary>
    /// 地面に使用する平面
    /// </summary>
    private Plane m_plane = new Plane(Vector3.zero, Vector3.up, Vector3.right);
    /// <summary>
    /// 最大ピッチ角
    /// </summary>
    public float MaxPitchAngle_D
    {
        get
        {
            return this.MinZoomDistance;
        }
    }
    /// <summary>
    /// カメラが（このフレームで）移動できるX座標の最大値
    /// </summary>
    public float MaxMoveX
    {
        // The interpolation factor is localPosition.z / MaxLocalZ, which Mathf.Lerp clamps to [0,
        // 1]: z = 0 uses the _MinZ limits and z = MaxLocalZ uses the _MaxZ limits. For example,
        // with MaxLocalZ -1000 and z -500, the factor is 0.5, giving lerp(1, 1.1, 0.5) = 1.05.
        get
        {
            return Mathf.Lerp(this.MaxMoveX_MinZ, this.MaxMoveX_MaxZ, this.transform.localPosition.z / this.MaxLocalZ);
        }
    }
    /// <summary>
    /// カメラが（このフレームで）移動できるY座標の最大値
    /// </summary>
    public float MaxMoveY
    {
        get
        {
            return Mathf.Lerp(this.MaxMoveY_MinZ, this.MaxMoveY_MaxZ, this.transform.localPosition.z / this.MaxLocalZ);

        }
    }
    /// <summary>
    /// カメラが（このフレームで）移動できるX座標の最小値
    /// </summary>       
    public float MinMoveX
    {
        get
        {
            return Mathf.Lerp(this.MinMoveX_MinZ, this.MinMoveX_MaxZ, this.transform.localPosition.z / this.MaxLocalZ);
        }
    }
    /// <summary>
    /// カメラが（このフレームで）移動できるY座標の最小値
    /// </summary>
    public float MinMoveY
    {
        get
        {
            return Mathf.Lerp(this.MinMoveY_MinZ, this.MinMoveY_MaxZ, this.transform.localPosition.z / this.MaxLocalZ);
        }
    }

    public UI_Area Area;

    /// <summary>
    /// このコンポーネントが付加されているUnityCameraへの参照
    /// </summary>
    private Camera m_camera;
    /// <summary>
    /// このコンポーネントが付加されているUnityCameraへの参照
    /// </summary>
    private Camera Camera
    {
        // Looks up the Camera component on first use and caches it.
        get
        {
            if (this.m_camera == null)
            {
                this.m_camera = this.GetComponent<Camera>();
            }
            return this.m_camera;
        }
    }
    public Vector3 groundNormal
    {
        get
        {
            return this.m_plane.normal;
        }
    }

    /// <summary>
    /// エリアへの参照の初期化。
    /// </summary>
    protected void Awake()
    {
        // Assumes the out-game manager's current group is a UI_Area; the explicit cast throws
        // otherwise.
        this.Area = (UI_Area)Singleton<OutGameManager>.I.CurrentGroup;
    }
    /// <summary>
    /// パラメータ初期化
    /// </summary>
    /// <param name="param"></param>
    public void Setup(AreaExtendData.BasicParam.CameraControl param)
    {
        // 遠近パラメータ代入
        this.MaxLocalZ = param.DistanceMax;
        this.MinLocalZ = param.DistanceMin;
        // 横位置パラメータ代入
        this.MinMoveX_MaxZ = param.MinPosX_Max;
        this.MaxMoveX_MaxZ = param.MaxPosX_Max;
        this.MinMoveY_MaxZ = param.MinPosY_Max;
        this.MaxMoveY_MaxZ = param.MaxPosY_Max;
        this.MinMoveX_MinZ = param.MinPosX_Min;
        this.MaxMoveX_MinZ = param.MaxPosX_Min;
        this.MinMoveY_MinZ = param.MinPosY_Min;
        this.MaxMoveY_MinZ = param.MaxPosY_Min;
        // カメラ操作有無パラメータ代入
        this.CanUserControl = param.CanUserControl;
        this.MinPitchAngle = param.MinPitchAngle;
        this.MaxPitchAngle = param.MaxPitchAngle;
        this.MaxMove = param.MaxMove;
        // Occlusion culling is always turned off, whatever the parameters say.
        this.Camera.nearClipPlane = param.NearClipPlane;
        this.Camera.farClipPlane = param.FarClipPlane;
        this.Camera.fieldOfView = param.FieldOfView;
        this.Camera.useOcclusionCulling = false;
        // DefaultPos and DefaultRot are optional three-element arrays; null leaves the transform
        // as it is. The position is set in local space and the rotation in world space.
        if (param.DefaultPos != null)
        {
            var defaultPos = new Vector3(param.DefaultPos[0], param.DefaultPos[1], param.DefaultPos[2]);
            this.transform.localPosition = defaultPos;
        }
        if (param.DefaultRot != null)
        {
            var defaultRot = Quaternion.Euler(param.DefaultRot[0], param.DefaultRot[1], param.DefaultRot[2]);
            this.transform.rotation = defaultRot;
        }

        // The idle state is entered only after every limit is loaded, so its first clamp uses
        // these values.
        this.StateContext.SetState(new AreaCameraTouchIdolState(this, Vector3.zero), true);
    }

    /// <summary>
    /// FSMを動かす
    /// </summary>
    protected void LateUpdate()
    {
        // Runs in LateUpdate, so camera moves come after the other components' Update calls this
        // frame.
        this.StateContext.Update();
    }

    /// <summary>
    /// オブジェクト破棄時に呼び出し、ステータスを破棄する。
    /// </summary>
    public void OnDestroy()
    {
        this.StateContext.OnDestroy();
    }
    /// <summary>
    /// 指定のTransformがZ軸前向きに見ているTransform.positionの座標を求めます。
    /// </summary>
    /// <param name="trans"></param>
    /// <returns></returns>
    public Vector3 GetLookGround(Transform trans)
    {
        // Returns Vector3.zero on a miss, when the hit is behind the transform, or when it is
        // beyond the far clip plane; callers cannot tell these cases from a real hit at the
        // origin.
        Ray ray = new Ray(trans.position, trans.forward);
        float distance;
        this.m_plane.Raycast(ray, out distance);

        if (distance <= 0f || distance > this.Camera.farClipPlane)
        {
            return Vector3.zero;
        }
        else
        {
            return ray.GetPoint(distance);
        }
    }

    /// <summary>
    /// カメラが画面の中央に写しているグランドの座標を求めます。
    /// </summary>
    public bool ScreenCenterToGround(out Vector3 point)
    {
        // The ray starts from the screen center and meets the ground through RaycastToGround.
        Vector3 pos = new Vector2(Screen.width, Screen.height) / 2f;
        pos.z = this.Camera.nearClipPlane;
        Ray ray = this.Camera.ScreenPointToRay(pos);
        return RaycastToGround(ray, out point);
        
    }
    public bool RaycastToGround(Ray ray, out Vector3 point)
    {
        point = Vector3.zero;
        float distance;
        // A hit is accepted only if it lies in front of the camera and within the far clip
        // distance; on failure, point stays zero and false is returned.
        if (this.m_plane.Raycast(ray, out distance) && distance > 0 && distance <= this.Camera.farClipPlane)
        {
            point = ray.GetPoint(distance);
            return true;
        }
        return false;
    }
    /// <summary>
    /// 指定の座標がピッチ角度的にどの位置にあるか。
    /// </summary>
    /// <param name="point"></param>
    /// <returns></returns>
    public float PitchAngleOnPoint(Vector3 point)
    {
        // Angle between the ground normal and the direction from point to the camera: 0 degrees
        // when the camera is straight along the normal, 90 degrees when it is level with the
        // ground.
        Vector3 diff = (this.transform.position - point).normalized;
        return Mathf.Acos(Vector3.Dot(this.m_plane.normal, diff)) * Mathf.Rad2Deg;
    }
    /// <summary>
    /// 座標を、カメラがこのフレームで移動する制限Vector3.Clampしせせ
    /// </summary>
    public Vector3 ClampXY(Vector3 pos)
    {
        // Only X and Y are limited; Z passes through unchanged.
        pos.x = Mathf.Clamp(pos.x, this.MinMoveX, this.MaxMoveX);
        pos.y = Mathf.Clamp(pos.y, this.MinMoveY, this.MaxMoveY);
        return pos;
    }

    public void OnTap(Vector2 pos)
    {
        // Taps that pass the checks are raycast into the scene; the first collider hit is walked
        // up to its UI_AreaObject, which receives the tap.
        if (!this.IsEnableTap())
        {
            return;
        }

        // マルチSPバナー出現中
        if (Area.m_MapInfo.IsCameraControl())
        {
            return;
        }

        Ray ray = Camera.ScreenPointToRay(pos);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            GameObject hitObj = hit.collider.gameObject;
            UI_AreaObject naviController = hitObj.transform.GetComponentInParent<UI_AreaObject>();
            if (naviController != null)
            {
                naviController.OnTap();
            }
        }
    }

    /// <summary>
    /// A tap is accepted only with an area present, view mode off, the place set to Map, and no
    /// NGUI collider under the last touch.
    /// </summary>
    private bool IsEnableTap()
    {
        if (Area == null)
        {
            return false;
        }

        if (Area.IsViewMode)
        {
            return false;
        }

        if (Area.CurrentPlace != UI_Area.Place.Map)
        {
            return false;
        }

        // A collider in UICamera.lastHit means the touch landed on a UI widget, so it must not
        // also reach the 3D map.
        if (UICamera.lastHit.collider != null)
        {
            return false;
        }

        return true;
    }

    private void OnDrawGizmos()
    {
        // Editor gizmos: blue lines join the limit corners at depth 0 and at -1000 times scale,
        // green outlines the current limits at the camera's depth, and red marks the looked-at
        // ground point and its normal.
        Vector3 l = new Vector3(MinMoveX_MinZ, MinMoveY_MinZ, 0); //minz
        Vector3 m = new Vector3(MinMoveX_MaxZ, MinMoveY_MaxZ, -1000 * transform.lossyScale.z); //maxz
        Vector3 m1 = new Vector3(MaxMoveX_MinZ, MinMoveY_MinZ, 0);
        Vector3 m2 = new Vector3(MaxMoveX_MaxZ, MinMoveY_MaxZ, -1000 * transform.lossyScale.z);
        Vector3 m3 = new Vector3(MinMoveX_MinZ, MaxMoveY_MinZ, 0);
        Vector3 m4 = new Vector3(MinMoveX_MaxZ, MaxMoveY_MaxZ, -1000 * transform.lossyScale.z);
        Vector3 m5 = new Vector3(MaxMoveX_MinZ, MaxMoveY_MinZ, 0);
        Vector3 m6 = new Vector3(MaxMoveX_MaxZ, MaxMoveY_MaxZ, -1000 * transform.lossyScale.z);
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(l, m);
        Gizmos.DrawLine(m1, m2);
        Gizmos.DrawLine(m3, m4);
        Gizmos.DrawLine(m5, m6);

        Vector3 el = new Vector3(MinMoveX, MinMoveY, transform.position.z);
        Vector3 em = new Vector3(MaxMoveX, MinMoveY, transform.position.z);
        Vector3 em2 = new Vector3(MinMoveX, MaxMoveY, transform.position.z);
        Vector3 em1 = new Vector3(MaxMoveX, MaxMoveY, transform.position.z);
        Gizmos.color = Color.green;

        Gizmos.DrawLine(el, em);
        Gizmos.DrawLine(em, em1);
        Gizmos.DrawLine(em1, em2);
        Gizmos.DrawLine(em2, el);

        Gizmos.DrawSphere(transform.position, 0.05f);

        Ray ray2 = new Ray(this.transform.position, this.transform.forward);
        float distance2 = 0f;
        this.m_plane.Raycast(ray2, out distance2);
        Vector3 pos2 = ray2.GetPoint(distance2);
        float pitch = this.PitchAngleOnPoint(pos2);
        float mag = (transform.position - pos2).magnitude;
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(pos2, 0.05f);
        Gizmos.DrawLine(transform.position, pos2);
        Gizmos.DrawLine(pos2, pos2 + this.m_plane.normal);
    
    }
}
