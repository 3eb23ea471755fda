/*
 * Applies damage over time and lowers speed. Setup reads the damage amount and a percentage
 * slowdown from the hit data and plays a sound. On a player, it also resets the base speed of any
 * existing speed-up or speed-down statuses. The base class gets each hit from CreateDamageData.
 * GetRate reports the negative speed rate until ResetBaseSpeed sets it to zero.
 */
using UnityEngine;

public class CharacterStatusBeeInfest : CharacterStatusSpaceTimeEffectBase
{
	private float spaceTime;
	private float damageValue;
	private float baseSpeed;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit, 117);
		statusId = 7;

		damageValue = hit.Num0;
		// Stored as a negative rate, so Num1 = 20 gives -0.2.
		baseSpeed = -( hit.Num1 * 0.01f);
		Singleton<SoundManager>.I.Play(SoundManager.SE.se_as_v_00000004, false, 0f);

		// Speedを使用するDebuff類がある場合は事前に補正しておく.
		// 移動速度にかかわるスキル(EFFECT31)が使われた際の登録方法に依存する.
		var player = owner as Player;
		if(player != null)
		{
			// ResetBaseSpeed is called on each of these three speed statuses that is present;
			// missing ones are skipped.
			var up = player.GetStatus(Refer.Status.SpeedUp) as CharacterStatusSpeedUp;
			var down = player.GetStatus(Refer.Status.SpeedDown) as CharacterStatusSpeedDown;
			var d_down = player.GetStatus(Refer.Status.DebuffSpeedDown) as CharacterStatusDebuffSpeedDown;
			if(up != null) { up.ResetBaseSpeed(); }
			if(down != null) { down.ResetBaseSpeed(); }
			if(d_down != null ) { d_down.ResetBaseSpeed(); }
		}
	}
	protected override DamageData CreateDamageData()
	{
		AttackCollision.Attack attack = new AttackCollision.Attack();
		// Fractional damage is truncated to an int.
		attack.AttackValue = (int)damageValue;
		DamageData damage = new DamageData();
		StageObject attacker = StatusAdder;
		// The damage is set up against the owner's defence, with the status adder as attacker.
		damage.Setup(attack, null, -1, owner.defence, null, false, true, false, DamageFontBase.ColorType.Bee_Infest, true, attacker);
	
		return damage;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	protected override float GetEffectTime()
	{
		// The duration is a fixed 10 seconds, whatever the hit data says.
		return 10f;
	}
	public override float GetRate()
	{
		return baseSpeed;
	}
	public void ResetBaseSpeed()
	{
		baseSpeed	= 0f;
	}
}
