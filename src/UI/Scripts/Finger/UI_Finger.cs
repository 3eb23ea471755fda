/*
 * Keeps a finger pointer sprite over a target object that may be drawn by a different camera. Each
 * frame, UpdateCconstraint projects the target's position to the screen with a camera that draws
 * the target's layer, then unprojects it with a camera that draws the finger's layer.
 * m_ConstOffset is added in screen space; for example, a projected point (400, 300, 10) with
 * offset (0, 50, 0) is unprojected from (400, 350, 10). With m_IsAutoDestroy set, the finger
 * destroys itself once the target is gone.
 */
using UnityEngine;

public class UI_Finger : MonoBehaviour {
    [SerializeField]
    private GameObject m_FingerTweenTarget;

    [SerializeField]
    private UISprite m_SpriteFinger;

    [SerializeField]
    private BillBoard m_BillBoard;

    //インスタンスの生存期間を対象の存在に依存させる
    public bool m_IsAutoDestroy = false;

    //対象のインスタンス
    public GameObject m_ConstTarget = null;

    public Vector3 m_ConstOffset;

    public Vector3 m_ConstPrevOffset;

    public Camera m_ConstTargetCamera = null;

    public Camera m_MyCamera = null;

    public bool setLayerToParent = true;

	public int Depth
	{
		get{ return m_SpriteFinger.depth;}
		set{ m_SpriteFinger.depth = value;}
	}

    /// <summary>
    /// Loads and instantiates the prefab from Resources on every call, then returns its UI_Finger
    /// component.
    /// </summary>
    public static UI_Finger Create()
    {
        GameObject template = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;

        return template.GetComponent<UI_Finger>();
    }

    /// <summary>
    /// オブジェクトの有効性
    /// </summary>
    void OnEnable()
    {
    }

    /// <summary>
    /// 開始直後のフレーム更新
    /// </summary>
    void Start()
    {
        if(null != transform.parent)
        {
            // Taking the parent's layer before the first update matters, because the camera search
            // matches cameras against this object's layer.
            gameObject.layer = transform.parent.gameObject.layer;
        }

        UpdateCconstraint();
    }

    /// <summary>
    /// 毎ターンの更新
    /// </summary>
    void Update()
    {
        //カメラ制御更新
        UpdateCconstraint();
    }

    //!< 指定したカメラにビルボードでの追跡を行う
    public void SetBillBoardCamera( Camera targetCamera )
    {
        // Without a BillBoard component, the call does nothing.
        if ( m_BillBoard == null ) { return; }
        m_BillBoard.m_Camera    = targetCamera;
    }

    /// <summary>
    /// 制約検査
    /// </summary>
    void UpdateCconstraint()
    {
        //オフセット
        m_FingerTweenTarget.transform.localPosition  = new Vector3(m_ConstOffset.x, m_ConstOffset.y, m_ConstOffset.z);

        //ターゲットが設定されていない場合は
        if (null == m_ConstTarget)
        {
            if(m_IsAutoDestroy)
            {
                Destroy(gameObject);
            }

            return;
        }

        //カメラが取得できない場合は
        if (null == m_ConstTargetCamera || null == m_MyCamera)
        {

            // Cameras are searched only while one is missing. Each role takes the first camera
            // found whose culling mask includes the relevant layer, and both stay cached
            // afterwards.
            Camera[] cameras = FindObjectsOfType<Camera>();
            if ( cameras != null && cameras.Length > 0 )
            {
                foreach ( Camera camera in cameras )
                {
                    if( null == m_ConstTargetCamera &&((camera.cullingMask & (1 << m_ConstTarget.gameObject.layer)) != 0))
                    {
                        m_ConstTargetCamera = camera;
                    }
                    
                    if(null == m_MyCamera &&((camera.cullingMask & (1 << gameObject.layer)) != 0))
                    {
                        m_MyCamera = camera;
                    }
                }                
            }
            
            //まだカメラが取得できない場合は更新をスキップする
            if (null == m_ConstTargetCamera || null == m_MyCamera)
            {
                // If either camera is still missing, the finger is not moved this frame and the
                // search repeats next frame.
                return;
            }
        }

        {//座標を合わせる

            //スクリーン座標に対象を投影するカメラをターゲットのを使用する
            var screenPos = m_ConstTargetCamera.WorldToScreenPoint(m_ConstTarget.transform.position + m_ConstPrevOffset);

            //投影した座標を新しいカメラを使用して、ワールド座標に投影する
            transform.position = m_MyCamera.ScreenToWorldPoint(screenPos + m_ConstOffset);
        }
    }
}
