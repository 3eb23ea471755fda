/*
 * Runs a placed hazard that switches between an "Active" and an "InActive" animator state on two
 * timers read from its generation data. Start turns the "Hit" child into an attack collision with
 * the sure-hit flag, and Update times each state with one shared counter.
 */
using UnityEngine;

public class ElectricalWall : PlacementObject
{
	static readonly private int READY_HASH = Animator.StringToHash("Ready");
	static readonly private int DONE_HASH = Animator.StringToHash("Done");

	private Animator m_animator;
	private float m_delta;
	private float m_activeTime = 3.0f;
	private float m_inActiveTime = 4.0f;

	protected override void Start() {
		base.Start();

		GameObject hitObject = transform.FindChild("Hit").gameObject;
		BoxCollider boxCollider = hitObject.GetComponent<BoxCollider>();
		AttackCollision collision = hitObject.AddComponent<AttackCollision>();
		collision.SetCollisionData(float.PositiveInfinity, boxCollider.center, boxCollider.size, GetAttackValueFromGenerateData(100), 100);
		collision.SetupAttacker(this);
		collision.attack.IsSurehit = true;

		m_animator = GetComponent<Animator>();

		var pdata = baseData as InGameManager.PlacementObject;

		collision.hit = AttackTable.Datas[pdata.generateData.atkId].hitDatas[0];

		// The variable string holds two '|'-separated "key:value" parts, and only their values are
		// read: the first is the active time and the second the inactive time, in seconds. If a
		// parse fails, TryParse writes 0, so that phase ends almost at once.
		var strs = pdata.generateData.variable.Split(new char[]{'|'});
		var hitStr = strs[0].Split(new char[]{':'});
		var nohitStr = strs[1].Split(new char[]{':'});
		
		float.TryParse(hitStr[1], out m_activeTime);
		float.TryParse(nohitStr[1], out m_inActiveTime);
	}

	protected override void Update()
	{
		base.Update();

		AnimatorStateInfo state = m_animator.GetCurrentAnimatorStateInfo(0);

		if (state.IsName("Active"))
		{
			// For example, with m_activeTime 3, Done plays on the first frame after more than 3 s
			// in Active.
			if (m_delta > m_activeTime) m_animator.Play(DONE_HASH);
		}
		else if (state.IsName("InActive"))
		{
			if (m_delta > m_inActiveTime) m_animator.Play(READY_HASH);
		}
		else 
		{
			// Any other state zeroes the counter, so each timed state counts from zero once it is
			// entered from a state such as Done or Ready.
			m_delta = 0.0f;
		}

		m_delta += Time.deltaTime;
	}
}
