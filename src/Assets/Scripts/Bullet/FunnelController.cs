/*
 * A funnel that a shooter sends along a short curved path to a point near its target, which then
 * reports or destroys itself on contact. SetFunnelProp must run first: it stores the index and
 * travel time, picks the destination and calls SetupEndPosition. SetupEndPosition starts an iTween
 * path and sets the step to Moving, and iTween's completion message then moves it to ReadyToShoot.
 * Shoot is reached only through the FunnelStep setter and falls back to Idle after attackSpan
 * seconds. On a qualifying trigger hit, the callback gets the index; without a callback the funnel
 * destroys itself.
 */
using UnityEngine;

public class FunnelController : BulletController
{
    public enum Step
    {
        Idle = 0,       // 浮遊　
        Moving,         // 攻撃地点へ移動中.
        ReadyToShoot,   // 攻撃開始準備OK.
        Shoot,          // 攻撃中.
        Max,
    }

    /// <summary>
    /// This index is given by SetFunnelProp. Index 0 and index 2 offset the path sideways, and any
    /// other value goes straight.
    /// </summary>
    private int   funnelId = 0;

    private float funnelTimer = 0.0f;
    
    /// 最終目的地.
    private Vector3 endPosition = Vector3.zero;

    /// <summary>
    /// 前の位置ベクトル.
    /// </summary>
    protected Vector3 oldPosition = Vector3.zero;

    private float duration = 1.0f;
    private float attackSpan = 5.0f;
    private FunnelController.Step step = Step.Idle;

    /// <summary>
    /// When set, a hit is reported through this callback instead of destroying the funnel, which
    /// leaves removal to the receiver.
    /// </summary>
    private System.Action<int> onHitCallback = null;

    // FunnelControllerインスタンスのアクセサ.
    public FunnelController.Step FunnelStep
    {
        get { return step; }
        set { step = value; }
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        // ヒットフラグ.
        bool isHitting = false;

        // Monster-side funnels react to players, friends and player actions, while player-side
        // funnels react only to monsters; any other layer pairing is ignored.
        if ( gameObject.layer == LayerMask.NameToLayer( "MonsterAction" ) )
        {
            // プレイヤー・NPC・プレイヤーのボムに当たった場合は爆破状態へ.
            if ( collider.gameObject.layer == LayerMask.NameToLayer( "Player" ) 
                || collider.gameObject.layer == LayerMask.NameToLayer( "Friend" ) 
                || collider.gameObject.layer == LayerMask.NameToLayer( "PlayerAction" ) )
            {
				isHitting = true;
            }
        }
        // プレイヤーの攻撃がモンスターに触れる場合は爆破状態へ.
        else if ( gameObject.layer == LayerMask.NameToLayer( "PlayerAction" ) && collider.gameObject.layer == LayerMask.NameToLayer( "Monster" ) )
        {
			isHitting = true;
        }

		if (isHitting) 
		{
			if (onHitCallback != null) 
			{
				onHitCallback (funnelId);
			} 
			else 
			{
				GameObject.Destroy (this.gameObject);
			}
		}
		
    }

    protected override void Awake()
    {
        base.Awake();
    }

    public override void Setup(GlobalDataManager.ProjectileWeapon weaponData, Transform startTransform)
	{
        base.Setup(weaponData, startTransform);
	}

	public void SetupEndPosition (Vector3 pos, iTween.EaseType easeType)
	{
		step = FunnelController.Step.Moving;
        this.oldPosition = pos;
        this.endPosition = pos;

		// With index 0, the second path point is 1.5 ahead of the funnel and 2.5 to the shooter's
		// right; index 2 puts it 2.5 to the left.
		Vector3 startPos  = this.transform.position + this.transform.forward * 1.5f;
        if( funnelId == 0 )
        {
            startPos += shooter.transform.right * 2.5f;
        }
        else if( funnelId == 2 )
        {
            startPos -= shooter.transform.right * 2.5f;
        }

        // The path ends 70% of the way from startPos to the destination. For example, startPos
        // (0,0,0) and destination (10,0,0) give (7,0,0), so the funnel stops short of endPosition.
        Vector3 centerPos = startPos + (endPosition - startPos) * 0.7f;

        var path = new Vector3[] { this.transform.position, startPos, centerPos };

		// iTween sends "OnComplete" to this object by name when the move ends, so the method below
		// must keep that name.
		iTween.MoveTo (this.gameObject, iTween.Hash ("path", path, "islocal", false, "movetopath", false, "time", duration, "easetype", easeType, "oncomplete", "OnComplete"));
	}

    private void OnComplete()
    {
        this.step = FunnelController.Step.ReadyToShoot;
        this.funnelTimer = 0.0f;
    }

    public void SetHitCallback(System.Action<int> onHit)
    {
        onHitCallback = onHit;
    }

    public void SetFunnelProp( int count, float moveTime )
    {
        funnelId = count;
        duration = moveTime;

		// attack to shooter's enemy targetObject or the position in front of the shooter.
		var toPosition = transform.position;

		// Without a shooter, the destination stays at the funnel's own position.
		if (null != shooter)
		{
			if (null != shooter.targetObject)
			{
				var play_2 = shooter as Character;

				// The shooter is told to look at its target for the action before the weak point
				// position is read.
				play_2.SetLookTargetForAction( true );
				toPosition = shooter.targetObject.GetWeakPointPosition( play_2 );
			}
			else
			{
				var forwardDir = shooter.transform.forward;
				forwardDir.y = 0;
				// With no target, the funnel aims 5 units ahead of the shooter on the horizontal
				// plane.
				toPosition = shooter.transform.position + (forwardDir.normalized * 5f);
			}
		}

		SetupEndPosition (toPosition, iTween.EaseType.easeInSine);
    }

    /// <summary>
    /// 自分を破棄する.
    /// </summary>
    public void DestroyMySelf()
    {
        GameObject.Destroy ( this.gameObject );
    }

	protected override void Update () {
		// The timer runs on TimeManager's 3D delta time and only matters in the Shoot step.
		this.funnelTimer += Singleton<TimeManager>.I.DeltaTime3D;

		// ファンネルの移動方向に向くように設定.
        if( this.transform.position != this.oldPosition )
        {
		    // The funnel faces the way it moved since the last frame. If it did not move, it faces
		    // the shooter's target, and it keeps its rotation if there is no target.
		    this.transform.rotation = Quaternion.LookRotation( this.transform.position - this.oldPosition );
        }
        else if( null != shooter.targetObject )
        {
            this.transform.rotation = Quaternion.LookRotation(shooter.targetObject.transform.position - this.transform.position);
        }

		// 前のポジションを保管しておく.
		this.oldPosition = this.transform.position;

		switch(this.step)
		{
			case Step.Idle:
				break;
			case Step.Moving:
				break;
			case Step.ReadyToShoot:
				break;
			case Step.Shoot:
				// After attackSpan (5 seconds) of shooting, the funnel drops back to Idle; the
				// other steps only wait.
				if( funnelTimer > attackSpan )
				{	
					this.step = Step.Idle; 
					this.funnelTimer = 0.0f; 
				}
				break;
		}
	}
}
