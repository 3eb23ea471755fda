/*
 * Launches a rigidbody along an arc that peaks HEIGHT above its end point and lands on it. The
 * end-position, distance, direction and height-offset setters must run before Setup, because Setup
 * computes the launch velocity at once. Update then applies gravity itself each frame and pins the
 * bullet to the end point once it sinks to that height.
 */
using UnityEngine;
/// <summary>
/// 放物線
/// </summary>
public class BulletParabolaController : BulletController
{
    [SerializeField]
    private float GRAVITY = 40.0f;
    [SerializeField]
    private float HEIGHT = 10.0f;
    [SerializeField]
    private float DISTANCE = 5.0f;
    [SerializeField]
    private Vector3 DIRECTION;
    [SerializeField]
    private float HEIGHT_OFFSET;
    [SerializeField]
    private Vector3 _startPos;
    [SerializeField]
    private Vector3? _endPos;

    protected override void Awake()
    {
        base.Awake();
        // Spawn point, used to derive a default end point when none was set.
        _startPos = this.myTransform.position;
    }

    private void SetInitialVelocity()
    {
        // Without an explicit end point, the target lies DISTANCE along DIRECTION from the spawn
        // point, lowered by HEIGHT_OFFSET and kept at y >= 0.
        if(_endPos == null)
        {
            Vector3 endPos = _startPos + (DIRECTION * DISTANCE);

            float endHeight = endPos.y - HEIGHT_OFFSET;

            if(endHeight <= 0.0f)
            {
                // 下に行かないようにする
                endHeight = 0.0f;
            }

            _endPos = new Vector3( endPos.x, endHeight, endPos.z );
        }

        Vector3 toTarget = _endPos.Value - this.myTransform.position;
        Vector3 wk1      = new Vector3(toTarget.x, 0, toTarget.z);
        float distanceXZ = wk1.magnitude;

        float baseY = this.myTransform.position.y - _endPos.Value.y;
        // Example with g = 40, HEIGHT = 10 and the start level with the end (baseY 0), 5 apart:
        // v0y = vy ≈ 28.28, t ≈ 1.41 s (rise plus fall time), horizontal speed ≈ 3.54, v0 ≈ 28.5
        // and angle ≈ 82.9°. HEIGHT must be at least baseY for the square root.
        float v0y   = Mathf.Sqrt(2.0f * GRAVITY * (HEIGHT - baseY));
        float vy    = Mathf.Sqrt(2.0f * GRAVITY * (HEIGHT));
        float t     = (v0y + vy) / GRAVITY;
        float v0    = Mathf.Sqrt(((distanceXZ / t) * (distanceXZ / t)) + (2 * GRAVITY * (HEIGHT - baseY)));
        float angle = Mathf.Rad2Deg * Mathf.Atan(t * Mathf.Sqrt(2.0f * GRAVITY * (HEIGHT - baseY)) / distanceXZ);

        // 方向を出す
        Vector3 dir = wk1.normalized;
        // Tilts the flat direction upward by the launch angle, about the horizontal axis
        // perpendicular to it.
        dir = Quaternion.AngleAxis(angle, Vector3.Cross(dir, Vector3.up)) * dir;

        Vector3 velocity = dir.normalized * v0;

        this.rigidbody.velocity = velocity;
    }

    protected override void Update()
    {
        this.CalcTime();

        Vector3 pos = this.myTransform.position;

        // Update reads _endPos, so Setup or SetEndPosition must have run before the first frame.
        if( pos.y <= _endPos.Value.y )
        {
            // 落下し終わったら
            this.rigidbody.velocity = Vector3.zero;
            this.myTransform.rotation = Quaternion.identity;
            this.myTransform.position = _endPos.Value;
            return;
        }

        this.rigidbody.velocity = new Vector3( this.rigidbody.velocity.x, this.rigidbody.velocity.y - GRAVITY * Time.deltaTime, this.rigidbody.velocity.z );
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        if(!this.IsValidCollision(collider))
        {
            return;
        }

        base.OnHit(collider);
    }

    public void Setup(float gravity, float h)
    {
        this.GRAVITY = gravity;
        this.HEIGHT = h;

        this.SetInitialVelocity();
    }

    public void SetEndPosition(Vector3 endPos)
    {
        this._endPos = endPos;
    }

    public void SetDistance(float distance)
    {
        this.DISTANCE = distance;
    }

    public void SetDirection(Vector3 direction )
    {
        this.DIRECTION = direction;
    }

    public void SetHeightOffset(float heightOffset)
    {
        this.HEIGHT_OFFSET = heightOffset;
    }
}
