/*
 * Circles Owner around a center for MoveTime seconds. StartMove enables the component and resets
 * the timer. Each Update turns Owner toward the center and sets a move direction that mixes its
 * side vector with a pull back to Radius; once time runs out it calls StopMove, which zeroes the
 * speed. The center is the target's weak point when IsTargetPos is set and a target exists,
 * otherwise CenterPos.
 */
using UnityEngine;

public class MoveCirculateParam : MonoBehaviour
{
	public Character Owner { get; set; }
	public float MoveTime { get;set; }
	public float MoveSpeed { get; set; }
	public bool IsRight {get;set;}
	public bool IsRotationSlerp { get; set; }
	public float Radius { get; set; }
	public Vector3 CenterPos { get; set; }
	public bool IsTargetPos { get; set; }

	float	elapsedTime;

	public void StartMove() 
	{
		this.enabled = true;
		elapsedTime = 0.0f;
	}

	public void StopMove() 
	{
		this.enabled = false;
		Owner.MoveSpeed = 0.0f;
		Owner.IsMoving = false;
	}

	public void Awake()
	{
		base.enabled = false;
	}

	public void Update()
	{
		Vector3 centerPos = ( this.IsTargetPos && (Owner.TargetObject != null) ) ? ( Owner.TargetObject.GetWeakPointTransform(null).position ) : ( CenterPos );
		// 目標方向を算出
		Vector3 direction = centerPos - Owner.myTransform.position;
		direction.y = 0;
		
		// 移動目標位置を算出
		if( this.IsRotationSlerp )
		{
			// Each frame the rotation moves a tenth of the way toward facing the center.
			Owner.TargetRotate = Quaternion.Slerp( Owner.myTransform.rotation, Util.LookRotation( direction ), 0.1f );
		}
		else
		{
			Owner.TargetRotate = Quaternion.LookRotation (direction);
		}
		// Example: with the center at the origin, Owner at (10,0,0) and Radius 6, the point is
		// (6,0,0) and goalDirection is (-4,0,0), pulling Owner back onto the circle.
		Vector3 centerWorldPosition = centerPos + ( -direction.normalized * this.Radius );
		Vector3 goalDirection = centerWorldPosition - Owner.myTransform.position;
		goalDirection.y = 0;

		if (this.IsRight) 
		{// 右回転
			Owner.MoveDirection = (Owner.myTransform.right + goalDirection).normalized;
		} 
		else 
		{// 左回転
			Owner.MoveDirection = (-Owner.myTransform.right + goalDirection).normalized;
		}
		Owner.MoveSpeed = MoveSpeed;
		
		
		// 計測開始
		this.elapsedTime += Singleton<TimeManager>.I.DeltaTime3D;
		if(elapsedTime > MoveTime)
		{
			this.StopMove();
		}
		else
		{
			Owner.IsMoving = true;
		}
	}
}
