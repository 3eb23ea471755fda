using UnityEngine;

#if UNITY_EDITOR
using AISystem;
using NodeCanvas.Editor;
#endif


namespace AISystem.Actions
{ 
	[System.Serializable]
	[Category("Character")]
	public class MoveCirculate : BaseAction
	{

		public float speed;
		public bool isWalkSpeed;
		public bool isRunSpeed;
		public float moveTime;
		public bool isTimeRandom;
		
		[MinMax(0, 100)]
		public MinMax rondomTime = new MinMax(0,100);
		
		public bool isRight;
		public bool isRandomRight;
		
		[MinMax(0, 100)]
		public MinMax randomRight = new MinMax(0,100);

		public bool isRotationSlerp;

		public float radius;
		public Vector3 centerPos = Vector3.zero;
		
		public bool isTargetPos;
		
		public override void OnEnter()
		{
			Monster m = gameObject.GetComponent<Monster>();
			if( m != null )
			{
				float moveSpeed = speed;
				if( isWalkSpeed )
				{
					moveSpeed = m.GetWalkSpeed();
				}
				else if( isRunSpeed )
				{
					moveSpeed = m.GetRunSpeed();
				}
				else
				{
					moveSpeed *= m.GetMoveSpeedRate();
				}

				if( isTimeRandom )
				{
					moveTime = rondomTime.GetRandom();
				}

				if( isRandomRight )
				{
					isRight = randomRight.GetRandom() < 50.0f;
				}

				MoveCirculateParam mcParam = gameObject.GetComponent<MoveCirculateParam>();
				if( mcParam == null )
				{
					mcParam = gameObject.AddComponent<MoveCirculateParam>();
				}
				
				mcParam.Owner = m;
				mcParam.MoveTime = moveTime;
				mcParam.MoveSpeed = moveSpeed;
				mcParam.IsRight = isRight;
				mcParam.IsRotationSlerp = isRotationSlerp;
				mcParam.Radius = radius;
				mcParam.CenterPos = centerPos;
				mcParam.IsTargetPos = isTargetPos;
				
				m.MoveCirculate( mcParam );
				
			}
			Finish();
		}
	}
}
