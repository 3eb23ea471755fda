/*
 * Shows one solid collider of a placement object as a rectangle or circle on the minimap. MiniMap
 * calls one of the Setup methods to size the mark from the collider. IsCircle then selects the
 * pooled material texture. Update repositions the mark only on every third frame, offset by a
 * per-instance id, which spreads the work across frames. When the collider's object is destroyed,
 * the mark hides itself.
 */
using UnityEngine;

/// <summary>
/// 配置物のコライダーをミニマップ上に表すカーソル.
/// </summary>
public class PlacementColliderMark : MiniMapCursorBase
{

    #region field

    /// <summary>
    /// The collider's game object; its position and yaw drive the mark.
    /// </summary>
    public GameObject owner;

    [SerializeField]
    private GameObject m_texture;

    /// <summary>
    /// Default Z depth; SetPositionForward moves the mark to the forward value when its color is
    /// changed.
    /// </summary>
    private static readonly float LOCAL_POSITION_DEFAULT_Z = -0.1f;
    private static readonly float LOCAL_POSITION_FORWARD_Z = -0.15f;

    #endregion


    #region field

    public bool IsCircle
    {
        get { return m_isCircle; }
        private set { m_isCircle = value; }
    }

    private bool m_isCircle = false;

    /// <summary>
    /// A counter shared by all marks hands each one an id in Awake, which sets its update phase.
    /// </summary>
    private static uint counter;
    private uint id;

    /// <summary>
    /// Map units per collider unit used in every Setup method.
    /// </summary>
    private float defaultSize = 16;

    #endregion


    protected override void SetRotation(Quaternion quaternion)
    {
        transform.rotation = quaternion;
    }

    protected override void UpdatePosturePosition(GameObject parent)
    {
        Vector3 temp = GetDistance2d(parent);

        this.transform.localPosition = new Vector3(temp.x, temp.y, transform.localPosition.z);
    }

    public override void SetVisible(bool isShow)
    {
        base.SetVisible(isShow);
        // The texture renderer is switched directly, so masking and SetMarkVisible take effect
        // even though Update only runs every third frame.
        m_texture.renderer.enabled = isShow;
    }



    #region setup

    public bool SetupBox(MiniMap parent, BoxCollider c) {
        parentMap = parent;
        owner = (c as Component).gameObject;

        this.transform.parent = parent.transform;
        this.transform.localPosition = new Vector3(0, 0, LOCAL_POSITION_DEFAULT_Z);
        // Box scale uses half the collider's X and Z size times 16. A size of (4, y, 2) gives a
        // scale of (32, 16).
        this.transform.localScale = new Vector3(c.size.x * this.defaultSize * 0.5f, c.size.z * this.defaultSize * 0.5f, 1.0f);

        IsCircle = false;

        return true;
    }

    public bool SetupSphere(MiniMap parent, SphereCollider c) {
        parentMap = parent;
        owner = (c as Component).gameObject;
        // Radius times 16, so a radius of 3 gives a circle 48 across in scale.
        float calcSize = c.radius * this.defaultSize;

        this.transform.parent = parent.transform;
        this.transform.localPosition = new Vector3(0, 0, LOCAL_POSITION_DEFAULT_Z);
        this.transform.localScale = new Vector3(calcSize, calcSize, 1.0f);

        IsCircle = true;

        return true;
    }

    public bool SetupCapsule(MiniMap parent, CapsuleCollider c) {
        parentMap = parent;
        owner = (c as Component).gameObject;
        // Capsules are drawn as circles from the radius alone; the capsule height is not used.
        float calcSize = c.radius * this.defaultSize;

        this.transform.parent = parent.transform;
        this.transform.localPosition = new Vector3(0, 0, LOCAL_POSITION_DEFAULT_Z);
        this.transform.localScale = new Vector3(calcSize, calcSize, 1.0f);

        IsCircle = true;

        return true;
    }

    #endregion

    public void SetPositionForward()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, LOCAL_POSITION_FORWARD_Z);
    }

    public Material GetSharedMaterial()
    {
        return m_texture.renderer.sharedMaterial;
    }

    public void SetMaterial(Material material)
    {
        // Assigning renderer.material puts the pooled material on this mark's texture renderer.
        m_texture.renderer.material = material;
    }

    #region unity method

    void Awake()
    {
        this.id = counter++;
    }

    void Update()
    {
        // Example: a mark with id 4 updates only on frames where frameCount % 3 is 1.
        if( this.id % 3 != Time.frameCount % 3 )
        {
            return;
        }

        //parentがいない時
        if (owner == null)
        {
            if (!isHide)
                SetVisible(false);
            return;
        }
        
        //位置(方向)合わせ
        UpdatePosture(owner);
    }

    #endregion
}
