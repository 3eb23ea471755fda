/*
 * OnAwake caches the owner's NavMeshAgent, which Validate then reads, returning whether its
 * off-mesh-link state matches equals.
 */
namespace AISystem.Conditions.NavMeshAgent
{
	[System.Serializable]
	[Category("NavMeshAgent")]
	public class IsOnOffMeshLink : BaseCondition
	{
		public bool		equals	= false;
		
		UnityEngine.NavMeshAgent agent;
		
		public override void OnAwake()
		{
			agent = owner.GetComponent<UnityEngine.NavMeshAgent>();
		}
		
		public override bool Validate()
		{
			return agent.isOnOffMeshLink == equals;
		}
	}
}
