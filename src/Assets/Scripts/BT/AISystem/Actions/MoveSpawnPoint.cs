using UnityEngine;

#if UNITY_EDITOR
using AISystem;
using NodeCanvas.Editor;
#endif


namespace AISystem.Actions
{ 
	[System.Serializable]
	[Category("Character")]
	public class MoveSpawnPoint : BaseAction
	{
		
		public bool isUsePathFinding;
		
		public bool isForcedRun;


		public override void OnEnter()
		{
			GameObject self = gameObject;
			Monster t0  = self.GetComponent<Monster>();
			if( t0 != null )
			{

				t0.MoveToSpawnPoint( isUsePathFinding, isForcedRun );
			}

			Finish();
		}
	}
}
