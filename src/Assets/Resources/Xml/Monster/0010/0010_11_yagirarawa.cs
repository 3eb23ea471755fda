/*
 * Monster with no behaviour of its own; Awake, Start and Update only call the base.
 */
using UnityEngine;


public class Monster_0010 : LowMonster
{
	public Monster_0010()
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
