namespace AISystem
{
	using System;
	
	/// <summary>
	/// Checks by raycast whether a stage obstacle lies between the owner and the target.
	/// 
	///    <param name="target">
	///    Target character. Without a target the ray goes forward from the owner.
	///    </param>
	///    
	///    <param name="rayLength">
	///    Ray max length, scaled by the owner's size. If zero or less, the ray reaches the target (one unit forward without a target).
	///    </param>
	///    
	///    <param name="equals">
	///    If true, valid when the ray hits an obstacle.
	///    If false, valid when it hits nothing.
	///    </param>
	///    
	///    <param name="checkTime">
	///    Check interval. If zero or less, checks every frame.
	///    </param>
	/// </summary>
	[Serializable]
	[Category("Character")]
	public class CheckHurdleRaycastToTarget : BaseCondition
	{
		/// <summary>
		/// The name of a GameObjectParameter on the owner. When empty, the ray goes along the
		/// owner's forward direction instead.
		/// </summary>
		[StoreParameter(true, typeof(GameObjectParameter))]
		public string target;
		
		private UnityEngine.Transform targetTransform = null;
		
		public float rayLength;
		private float scaledRayLength;
		public bool  equals;
		
		public float checkTime;
		
		private float startTime;
		
		public UnityEngine.Ray ray = new UnityEngine.Ray();
		public UnityEngine.RaycastHit rayHit = new UnityEngine.RaycastHit();

		public override void OnEnter()
		{
			Character character = owner.gameObject.GetComponent<Character>();
			// The length grows with the owner's size. For example, rayLength 5 with baseScale 1.2
			// gives a ray of 6.
			scaledRayLength = rayLength;
			if (character != null) {
				scaledRayLength *= character.baseScale;
			}
			UnityEngine.GameObject targetGO = (!string.IsNullOrEmpty(target)? ((GameObjectParameter) owner.GetParameter(target)).Value: null);
			if (targetGO != null) {
				Character targetCharacter = targetGO.GetComponent<Character>();
				if (targetCharacter != null) {
					targetTransform = targetCharacter.myTransform;
				}
			}
			
			// Back-dating by checkTime lets the first Validate cast at once. For example, entering
			// at time 10 with checkTime 0.5 stores 9.5, and 10 is not below 10.
			startTime = UnityEngine.Time.time - checkTime;
		}
		
		public override bool Validate()
		{	
			// Between checks this returns false whatever equals is set to.
			if (UnityEngine.Time.time < startTime + checkTime) {
				return false;
			}
			startTime = UnityEngine.Time.time;
			
			UnityEngine.Vector3 direction = UnityEngine.Vector3.zero;
			
			if (targetTransform != null) {
				direction = targetTransform.position - owner.transform.position;
				// Squared lengths are compared, so no square root is needed. The ray is cut only
				// when the target is farther than the length. For example, a length of 6 and a
				// target 10 away give a ray of length 6. A closer target keeps its full distance.
				if (0.0f < scaledRayLength && scaledRayLength * scaledRayLength < direction.sqrMagnitude) {
					direction = direction.normalized * scaledRayLength;
				}
			}
			else {
				// The forward vector has unit length, so with no length set the ray is one unit
				// long.
				direction = owner.transform.forward;
				if (0.0f < scaledRayLength) {
					direction *= scaledRayLength;
				}
			}


			int layerMask = 0;
			layerMask |= (1 << UnityEngine.LayerMask.NameToLayer("Stage"));
			layerMask |= (1 << UnityEngine.LayerMask.NameToLayer("StageAction"));
			layerMask |= (1 << UnityEngine.LayerMask.NameToLayer("StageObject"));
			layerMask |= (1 << UnityEngine.LayerMask.NameToLayer("BreakableStageObject"));
			layerMask |= (1 << UnityEngine.LayerMask.NameToLayer("StageCharaHit"));
			layerMask |= (1 << UnityEngine.LayerMask.NameToLayer("HitStageOnly"));

			this.ray.origin = owner.transform.position;
			this.ray.direction = direction;
			// The Ray keeps only the heading, so the length of direction is passed on as the
			// distance.
			if(UnityEngine.Physics.Raycast(ray, out this.rayHit, direction.magnitude, layerMask))
			{
				return equals;
			}
			return !equals;
		}
	}
}
