/*
 * Monster that adds nothing to LowMonster; each lifecycle callback only calls the base.
 */
using UnityEngine;

public class Monster_0009 : LowMonster
{
	public Monster_0009()
	{
	}

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Update()
	{
		base.Update();
	}
}
