/*
 * A rolling ball built on RockBall that grows as it travels along the ground. Roll pushes it along
 * its default facing. Update treats it as grounded when its height matches its y scale, adds
 * horizontal travel into its scale, and keeps a ground effect under it while it moves fast. As the
 * ball grows, its hit collision grows more slowly. Reset clears the travel and scale, attack data
 * comes from the placement's atkId, and the particles take the stage environment's color.
 */
using UnityEngine;

public class SnowBall : RockBall {

	private AttackTable.Data attackData;
	private Vector3 defaultScale;
	private EffectController effect;
	private float moveDist;
	private Vector3 beforePosition;
	private bool resetScaleFlag;
	private bool onGround;
	private Color particleColor;
	private bool startFlag = true;

	// Use this for initialization
	protected override void Start () {
		base.Start();
		defaultScale = myTransform.localScale;
		resetScaleFlag = true;
		
		// attackData is set in SetupQuestData, so it applies only if that ran first; only the
		// first hit entry is used.
		if(attackData != null)
			attackCollision.hit = attackData.hitDatas[0];
		int stageId = Singleton<InGameManager>.I.currentStageId;
		var stage = Singleton<InGameManager>.I.stages[stageId];
		GlobalDataManager.StageEnvironment env = StageManager.GetEnvironment(stage.map);
		particleColor = env.mulColor;
	}


	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		var po = baseData as InGameManager.PlacementObject;
		if( po == null ) return;
		if( po.generateData == null ) return;
		int atkId = po.generateData.atkId;

		// An unknown atkId leaves attackData null, and the default hit is kept.
		if( !AttackTable.Datas.ContainsKey(atkId) ) return;
		attackData = AttackTable.Datas[atkId];
	}

	// Update is called once per frame
	protected override void Update () {
		base.Update();
		hitCollision.transform.rotation = defaultRotation;
		float sqrMag = rigidbody.velocity.sqrMagnitude;

		// Grounded when the height is within 0.1 of the y scale. beforePosition resets on landing
		// so that travel in the air adds no growth.
		if(Mathf.Abs(myTransform.position.y - myTransform.localScale.y) < 0.1f)
		{
			if(!onGround)
			{
				onGround = true;
				beforePosition = myTransform.position;
			}
		}
		else{
			onGround = false;
		}

		if(effect != null)
		{
			Vector3 pos = myTransform.position;
			pos.y = 0.0f;
			effect.transform.position = pos;
			effect.transform.localScale = myTransform.localScale;
			// The effect follows the ball at ground level and is removed when the ball is airborne
			// or its speed drops below 2, which is 4 squared.
			if(!onGround || sqrMag < 4.0f)
			{
				Singleton<EffectManager>.I.Destroy(effect, true);
				effect = null;
			}
		}else if(onGround && sqrMag > 4.0f) CreateEffect(myTransform.position,Quaternion.identity);

		// The ball grows only while grounded and moving faster than 0.5.
		if(sqrMag > 0.25f && onGround) AddScale();
	}

	protected override void Roll()
	{
		Vector3 roll = defaultRotation * Vector3.forward;
		roll.y = 0;
		roll = roll.normalized;
		// Force is 15000 times the delta, along the default facing flattened onto the ground.
		rigidbody.AddForce(roll*15000f * Singleton<TimeManager>.I.DeltaTime3D);
	}

	void AddScale()
	{
		Vector3 before = beforePosition;
		Vector3 current = myTransform.position;
		before.y = 0.0f;
		current.y = 0.0f;
		moveDist += Vector3.Distance(before,current);
		beforePosition = myTransform.position;
		// After 13 units of travel, the scale is twice the default.
		myTransform.localScale = defaultScale* (1.0f + (moveDist / 13.0f));
		if(myTransform.localScale.x >= 1.0f)
		{
			// The child scale of 2*sqrt(2x-1)/x gives a world size of 2*sqrt(2x-1). At x = 5, the
			// hit size is 6, while the ball is 5.
			var scale =  Mathf.Sqrt(myTransform.localScale.x*2.0f-1.0f);
			hitCollision.transform.localScale = scale * Vector3.one * 2.0f / myTransform.localScale.x;	
		}else
		{
			hitCollision.transform.localScale = myTransform.localScale * 2.0f / myTransform.localScale.x;
		}

	}

	protected override void Reset()
	{
		base.Reset();
		moveDist = 0.0f;
		beforePosition = defaultPosition;
		// resetScaleFlag is set in Start, so a Reset before Start keeps the current scale.
		if(resetScaleFlag)myTransform.localScale = defaultScale;
	}

	private void CreateEffect(Vector3 pos,Quaternion q)
	{
		pos.y = 0.0f;
		effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.SnowBall,pos,q);
		// startFlag limits the tint to the first effect created.
		if(startFlag)
		{
			var particles = effect.GetComponentsInChildren<ParticleSystem>();

			foreach(var particle in particles)
			{
				particle.startColor = particleColor;
			}
			startFlag = false;
		}
	}

	void OnDestroy()
	{
		if(effect != null)
		{
			Singleton<EffectManager>.I.Destroy(effect, true);
		}
	}
}
