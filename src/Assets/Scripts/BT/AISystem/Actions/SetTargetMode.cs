using UnityEngine;

#if UNITY_EDITOR
using AISystem;
using NodeCanvas.Editor;
#endif


namespace AISystem.Actions
{ 
	[System.Serializable]
	[Category("Character")]
	public class SetTargetMode : BaseAction
	{
		
		public ControllerBase.TargetMode targetMode;


		public override void OnEnter()
		{
			GameObject self = gameObject;
			Character c0  = self.GetComponent<Character>();
			if( c0 != null )
			{
				c0.SetTargetMode( (int)targetMode );
			}

			Finish();
		}
	}
}
