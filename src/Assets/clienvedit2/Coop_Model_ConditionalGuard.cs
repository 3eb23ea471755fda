/*
 * Network model that carries only its CONDITIONAL_GUARD packet type, with no other data.
 */
using UnityEngine;

public class Coop_Model_ConditionalGuard : Coop_Model_Base 
{
	public Coop_Model_ConditionalGuard()
	{
		packet_type = PACKET_TYPE.CONDITIONAL_GUARD;
	}
}
