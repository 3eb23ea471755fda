using UnityEngine;

#if UNITY_EDITOR
using AISystem;
using NodeCanvas.Editor;
#endif


namespace AISystem.Actions
{ 
	[System.Serializable]
	[Category("Character")]
	public class MoveToTarget : BaseAction
	{
	
		public bool isUsePathFinding;
		
		public bool isForcedRun;

		public float stopDistance;



		public override void OnEnter()
		{
			Character t0 = gameObject.GetComponent<Character>();
			if(null != t0)
			{
				t0.MoveToTarget(isUsePathFinding, isForcedRun, stopDistance);
			}

			Finish();
		}
	}
}
