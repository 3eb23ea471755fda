/*
 * Adds no behaviour of its own; Start and Update only call the base.
 */
using UnityEngine;

public class SpringTrap : PlacementObject
{
	protected override void Start()
	{
		base.Start();
	}
	
	protected override void Update()
	{
		base.Update();
	}
}
