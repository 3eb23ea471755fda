/*
 * Repeating falling hazard with a sure-hit AttackCollision matching its BoxCollider. Update steps
 * through Ready, Fall and Erase: after a 4 to 5 second wait iTween drops it to y 0 over 2 seconds,
 * and OnCompleteFall turns the collider off. One second later Ready lifts it to 8 units above its
 * spawn point with a new wait.
 */
using UnityEngine;
using System;

public class FallingStalactite : PlacementObject
{
	
	public Step step;

    protected Vector3 defaultPosition = Vector3.zero;
	private BoxCollider boxCollider;
	private float timer = 0f;
	private float time = 0f;
	
	public AttackCollision attackCollision;

	protected override void Awake ()
	{
		base.Awake ();
	}
	
	protected override void Start()
	{
		if ( Singleton<InGameManager>.IsValid() )
		{
        	defaultPosition = this.myTransform.position + Vector3.up * 8f;
		}
		base.Start();

		attackCollision = (AttackCollision)gameObject.AddComponent(typeof(AttackCollision));

		boxCollider = (BoxCollider)GetComponent(typeof(BoxCollider));
		attackCollision.SetCollisionData(float.PositiveInfinity,
		                                 boxCollider.center,
		                                 boxCollider.size,
		                                 GetAttackValueFromGenerateData(100),
		                                 100);
		attackCollision.SetupAttacker(this);
		attackCollision.hit = AttackTable.Datas[20016000].hitDatas[0];
		attackCollision.attack.IsSurehit = true;
	}

	protected virtual void Ready()
	{
		myTransform.position = defaultPosition;
		timer = 0;
		time = UnityEngine.Random.Range(4f, 5f);
		step = Step.Ready;
		boxCollider.enabled = true;
	}

	protected override void Update ()
	{
		if ( ! Singleton<InGameManager>.IsValid() )
		{
			base.Update();
			return;
		}
		switch(step)
		{
		case Step.Ready:
			// The first cycle starts with time 0 and no Ready call, so it falls from where it was
			// placed on the second in-game Update, once timer exceeds 0.
			if (timer > time)
			{
				step = Step.Fall;
                // iTween calls OnCompleteFall by name when the move ends, so renaming that method
                // stops the cycle.
                iTween.MoveTo(gameObject, iTween.Hash("y",0f, "time", 2f, "easetype", iTween.EaseType.easeInQuint, "oncomplete", "OnCompleteFall"));
			}
			break;
		case Step.Fall:
			break;
		case Step.Erase:
			if (timer > 1f)
			{
				Ready();
			}
			break;
		}
		timer += Singleton<TimeManager>.I.DeltaTime3D;
		base.Update();
	}
	
	protected virtual void OnCompleteFall()
	{
		boxCollider.enabled = false;
		step = Step.Erase;
		timer = 0f;
	}

	public enum Step
	{
		Ready,
		Fall,
		Erase
	}
}
