using UnityEngine;

#if UNITY_EDITOR
using AISystem;
using NodeCanvas.Editor;
#endif


namespace AISystem.Actions
{ 
	[System.Serializable]
	[Category("Character")]
	public class MovePos : BaseAction
	{
		
		[StoreParameter(false, "TargetPos", typeof(Vector3Parameter))]
		public string targetPos;
		


		
	
		public bool isInverse;
		
		public bool isUsePathFinding;
		
		public bool isForcedRun;



		public override void OnEnter()
		{
			GameObject self = gameObject;
			Character c0  = self.GetComponent<Character>();
			if( c0 != null )
			{
				Vector3 pos = Vector3.zero;
				
				switch(targetPos)
				{
				case "TargetPos":
					pos = c0.GetTargetPosition();
					break;
				default:
					pos = ((Vector3Parameter)owner.GetParameter(targetPos)).Value;
					break;
				}

				
				
				if( isInverse )
				{
					pos = transform.position - ( pos - transform.position );
				}
				
				c0.MovePos( pos, isUsePathFinding, isForcedRun );
			}
			Finish();
		}
	}
}
