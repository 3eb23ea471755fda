/*
 * A one-HP flower that watches an 80-degree, 2-unit sensor cone. While it is idle, any targetable
 * character inside the cone makes it play its attack animation, fire a shot 0.4 seconds later and
 * return to standby when the animation ends. A hit kills it only when the attacker is a Character
 * with a weapon equipped, and that hit also ends the attacker's stealth. Death is called once the
 * death animation has finished.
 */
using System.Collections;
using System.Linq;

public class DeathFlower : PlacementObject
{
    public enum State : int
	{
		Idle = 0,
		Attack,
		Dead,
	}

	private State state;
	public AngleArea sensor;

	protected override void Start()
	{
		base.Start();

		this.animation.Play("standby");
		this.sensor = this.myTransform.FindChild("AngleArea").gameObject.AddComponent<AngleArea>();
		this.sensor.owner = this;
		this.sensor.degree = 80f;
		this.sensor.radius = 2.0f;
		this.sensor.color = UnityEngine.Color.red;
		this.IsTargetable = true;
		this.Hp = this.MaxHp = 1;
	}

	protected override void Update()
	{
		base.Update();

		switch (this.state)
		{
		case State.Idle:
            System.Collections.Generic.List <Character> inSensorObjList = this.sensor.GetCharactersInside(this.sensor.FilterOwner);
            if (inSensorObjList.Where(c => c.IsTargetable).Any())
            {
                this.state = State.Attack;
                this.animation.Play("attack");
				this.StartCoroutine("DelayShoot");
			}
			break;
		case State.Attack:
			if (!this.animation.isPlaying)
			{
				this.animation.Play("standby");
				this.state = State.Idle;
			}
			break;
		case State.Dead:
			// Death waits until the death clip has stopped playing.
			if (!this.animation.isPlaying)
			{
				this.Death();
			}
			break;
		}
	}

	private IEnumerator DelayShoot()
	{
		yield return new UnityEngine.WaitForSeconds (0.4f);
		this.Shoot (AttackTable.Datas[20011000].hitDatas[0], 4, 3f, 0f, "locator1", UnityEngine.Vector3.zero, this.GetAttackValueFromGenerateData(0), 100, false, 0f, 10f, false, false);
	}

	protected override void HitReaction(UnityEngine.Collider collider)
	{
		AttackCollision ac = collider.GetComponent<AttackCollision>();
		this.HitReaction_Impl(ac);
	}

	protected override void HitReaction(AttackCollision ac)
	{
        this.HitReaction_Impl(ac);
	}

	private void HitReaction_Impl(AttackCollision ac)
	{
		// The hit is ignored if there is no attack collision or attacker, if the attacker is not a
		// Character, or if it has no equipped weapon.
		if (ac == null) { return; }
		if (ac.Attacker == null) { return; }
		Character a = ac.Attacker as Character;
		if (a == null) { return; }
		if ( a.EquipWeapon == null ) { return; }

		this.Hp = 0;
		this.animation.Play("death");
		this.state = State.Dead;
		
		a.EndStealth();
	}

	private void OnCompleteScale()
	{
		Singleton<StageManager>.I.DestroyObject(this);
	}

	/// <summary>
	/// Death is judged by state rather than Hp, so the flower counts as dead from the killing hit
	/// onward, before Death runs.
	/// </summary>
	public override bool IsDead() { return State.Dead == this.state; }
}
