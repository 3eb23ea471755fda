/*
 * For the first 0.36667 seconds of scaled time, pushes the bullet forward at speed and eases any
 * height above zero toward the ground. After that, Update leaves the position alone.
 */
using UnityEngine;

public class SprinklingLiquidController : MonsterOnGroundBulletController
{
	private float moveTime = 0;
	protected override void Update()
	{
		if( this.moveTime < 0.36667f )
		{
			//前方に直線移動
			this.myTransform.position += this.myTransform.forward * this.speed * Singleton<TimeManager>.I.DeltaTime3D;
			
			//地面より下には移動させない
			if(0 < this.myTransform.position.y )
			{
				// A fixed lerp factor removes about 37% of the remaining height each frame, so the
				// drop depends on frame count, not time.
				float posY = Mathf.Lerp(this.myTransform.position.y, 0, 0.36667f);
				this.myTransform.position = new Vector3(this.myTransform.position.x, posY, this.myTransform.position.z);
			}
			
			this.moveTime += Singleton<TimeManager>.I.DeltaTime3D;
		}
	}
}
