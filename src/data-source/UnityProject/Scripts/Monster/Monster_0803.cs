/*
 * Defines a monster with a sideways step action. Step starts the action and keeps its state.
 * StartStep then points the movement 90 or 270 degrees around the Y axis with equal chance and
 * sets speed 8. EndStep sets the speed to 0. Both return early when no step state exists.
 */
using UnityEngine;
using System;

public class Monster_0803 : LowMonster {
    private CharacterStateAction stepState;

    protected override void Awake()
    {
        base.Awake();
    }

	protected override void Start () {
		base.Start();
	}

	protected override void Update () 
	{
		base.Update();
    }

    private void Step()
    {
        stepState = PlayActionPath("act_10803010", Character.ActingActionMode.Normal, false, null);
    }

    private void StartStep()
    {
        if (stepState == null)
        {
            return;
        }

        // Random.Range(0, 100) yields 0 to 99, so values below 50 give an exact 50/50 split
        // between the two directions.
        int ranDir = UnityEngine.Random.Range(0, 100);
        if (ranDir < 50)
        {
            stepState.moveRotation = Quaternion.Euler(0, 90, 0);
        }
        else
        {
            stepState.moveRotation = Quaternion.Euler(0, 270, 0);
        }
        stepState.moveSpeed = 8;
    }

    private void EndStep()
    {
        if (stepState == null)
        {
            return;
        }

        stepState.moveSpeed = 0;
    }
}
