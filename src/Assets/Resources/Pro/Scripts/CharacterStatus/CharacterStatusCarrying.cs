/*
 * A status held while the owner carries an object. Setup reads keep-carry from num0, a percent
 * speed scale from hit.value and an effect id from num2, then writes the scale into
 * CarryingSpeedCoefficient. setCarryableObject records the object id as the owner's target. The
 * timer never runs, so the status lasts until it is destroyed. OnDestroy then clears target and
 * style, drops the object using the forced idle and damage flags, and restores the speed
 * coefficient.
 */
using UnityEngine;

public class CharacterStatusCarrying : CharacterStatus
{
	private const float SLOW_SCALE = 0.01f;
	public enum EndMotionMode
	{
		None,
		LeaveMotion			,
	};

	private int objectId;

	private bool enableCarrying	= true;
	public int ObjectId{ get { return this.objectId; } set { this.objectId = value; }}
	private bool isKeepCarry;
	public bool IsKeepCarry{ get { return isKeepCarry; } }
	public bool EnableCarrying{ get { return this.enableCarrying; } }
	private bool foceIdleMotion;
	public bool FoceIdleMotion{ get { return this.foceIdleMotion; } set { this.foceIdleMotion = value; } }
	private bool foceDamage = false;
	public bool FoceDamage{ get { return this.foceDamage; } set { this.foceDamage = value; } }

	private EndMotionMode endMotion = EndMotionMode.None;
	public EndMotionMode EndMotion{ get { return endMotion; } set { endMotion = value; } }
	
	private bool isSyncHost = false;
	public bool IsSyncHost{ get { return isSyncHost; } set { isSyncHost = value; } }

	private float defaultCarryingSpeedCoefficient = 1f;
	private float speedScale = 1f;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		statusId = (int)Refer.Status.Carrying;
		int effectId = 0;
		if (hit.num2 > 0)
		{
			effectId = hit.num2;
		}

		if(hit.num0 == 1) { isKeepCarry = true; }
		// Values below 1 leave the scale at 1; hit.value 60 gives 0.6.
		if (hit.value >= 1 )
		{
			speedScale = hit.value * SLOW_SCALE;
		}
		owner.CarryingSpeedCoefficient = speedScale;
		base.Setup(owner, hit, effectId);
	}

	public override bool IsBad() { return false; }

	protected override void PlayEffect(int id)
	{
		// Ids at or below zero, which is Setup's default, show no effect.
		if(id <= 0) { return; }
		
		// The effect is created from esn only when it is missing or destroyed, so repeated calls
		// do not stack effects.
		if(effect == null || effect.IsDestroyed)
		{
			var fromTrans = owner.SearchTransform("WepPos_R", false);
			effect = Singleton<EffectManager>.I.Create(esn, fromTrans);
			if (effect != null)
			{
				effect.Parent = fromTrans;
				effect.LocalPosition = Vector3.zero;
				effect.LocalScale = Vector3.one;
				// 武器が親なので、Rotationは不要.
				effect.isDependRotation = true;
			}
		}
	}

	public virtual void setCarryableObject(int objectId)
	{
		this.ObjectId = objectId;
		owner.TargetId = this.ObjectId;
	}

	/// <summary>
	/// Left empty, so the timer never expires this status.
	/// </summary>
	protected override void UpdateTimer()
	{

	}

	protected override void OnDestroy()
	{
		owner.TargetId = 0;
		owner.CarryingStyleId = 0;
		this.enableCarrying = false;
		// The idle and damage flags that callers set before destruction decide how the object is
		// dropped.
		owner.LoseCarryableObject(this.objectId, this.FoceIdleMotion, this.FoceDamage);
		owner.CarryingSpeedCoefficient = defaultCarryingSpeedCoefficient;
		base.OnDestroy();
	}

	public override void OnCompleteWarpEffect()
	{
		// ワープ中に武器のアタッチが外れてしまうので、アタッチ再度行う処理を追加.
		PlayEffect(esn);
	}

	public override void OnStartWarpEffect()
	{
		// The effect is removed when a warp starts and recreated from esn when the warp completes.
		DestoryEffect();
	}

	public override bool IsCancel()
	{
		return false;
	}
}
