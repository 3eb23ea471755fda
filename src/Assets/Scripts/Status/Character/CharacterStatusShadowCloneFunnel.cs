/*
 * Runs a timed buff that attaches shadow-clone funnel components to the owner and keeps them in a
 * slot array. Awake sizes the array by FunnelType.Max before Setup reads effect, weapon and
 * duration values from the hit data and fills the empty slots in SetupFunnels. UpdateTimer counts
 * down the buffed duration. At zero, OnEffectFinished plays a finish effect at each live funnel
 * and destroys the status, and its OnDestroy removes the funnels. Attack and warp completion are
 * passed on to each live funnel.
 */
using UnityEngine;

public class CharacterStatusShadowCloneFunnel : CharacterStatus
{
	public enum FunnelType
	{
		Left,
		Right,
		Max
	}

	/// <summary>
	/// Local offsets indexed by FunnelType: Left at x -0.5, Right at x 0.5, both at z -0.5.
	/// </summary>
	public static readonly Vector3[] FUNNEL_POSITION = new Vector3[]
	{
		new Vector3(-0.5f, 0.0f, -0.5f),
		new Vector3(0.5f, 0.0f, -0.5f),
	};

	protected int funnelEffectId;
	protected int finishEffectId;
	protected GlobalDataManager.ProjectileWeapon projectileWeapon;
	protected float effectTime;
	protected ShadowCloneFunnel[] shadowCloneFunnels;

	protected virtual void Awake()
	{
		CreateFunnelList();
	}

	protected virtual void CreateFunnelList()
	{
		shadowCloneFunnels = new ShadowCloneFunnel[(int)FunnelType.Max];
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		funnelEffectId = (int)hit.Num0;
		// The finish effect id is the one after the funnel effect id, e.g. Num0 100 gives finish
		// 101.
		finishEffectId = funnelEffectId + 1;

		projectileWeapon = Singleton<ProjectileWeaponManager>.I.GetProjectileWeapon((int)hit.Num1);

		effectTime = hit.num2;
		base.Setup(owner, hit, 0);

		statusId = (int)Refer.Status.ShadowCloneFunnel;

		SetupFunnels();
	}

	protected virtual void SetupFunnels()
	{
		// Occupied slots are skipped, so a second call adds no duplicates. Each funnel gets
		// funnelEffectId minus its index: with 100, Left uses 100 and Right uses 99.
		for (int funnelLoop = 0, funnelLoopMax = (int)FunnelType.Max; funnelLoop < funnelLoopMax; funnelLoop++)
		{
			if (shadowCloneFunnels[funnelLoop] != null)
				continue;

			ShadowCloneFunnel shadowCloneFunnel = owner.gameObject.AddComponent< ShadowCloneFunnel >();
			shadowCloneFunnel.Setup(funnelLoop, funnelLoopMax, owner, funnelEffectId - funnelLoop, FUNNEL_POSITION[funnelLoop], projectileWeapon, hit);
			shadowCloneFunnels[funnelLoop] = shadowCloneFunnel;
		}
	}

	public override void OnCompleteWarpEffect()
	{
		base.OnCompleteWarpEffect();

		for (int funnelLoop = 0; funnelLoop < shadowCloneFunnels.Length; funnelLoop++)
		{
			if (shadowCloneFunnels[funnelLoop] != null)
			{
				shadowCloneFunnels[funnelLoop].OnCompleteWarpEffect();
			}
		}
	}

	protected override float GetDefaultTime()
	{
		return effectTime;
	}

	protected override float GetEffectTime()
	{
		float effectTime = GetDefaultTime();
		return owner.GetBuffTime(effectTime);
	}

	protected override void UpdateTimer()
	{
		timer -= Singleton<TimeManager>.I.DeltaTime3D;
		if (timer <= 0.0f)
		{
			OnEffectFinished();
		}
	}

	protected virtual void OnEffectFinished()
	{
		// A funnel whose effect is missing or already destroyed gets no finish effect. Destroying
		// the status then removes the funnel components through OnDestroy.
		for (int funnelLoop = 0; funnelLoop < shadowCloneFunnels.Length; funnelLoop++)
		{
			if (shadowCloneFunnels[funnelLoop] != null
				&& shadowCloneFunnels[funnelLoop].effectController != null
				&& !shadowCloneFunnels[funnelLoop].effectController.IsDestroyed
			)
			{
				Singleton<EffectManager>.I.Create(finishEffectId, shadowCloneFunnels[funnelLoop].effectController.myTransform.position, shadowCloneFunnels[funnelLoop].effectController.myTransform.rotation);
			}
		}

		Destroy(this);
	}

	protected override void OnDestroy()
	{
		for (int funnelLoop = 0; funnelLoop < shadowCloneFunnels.Length; funnelLoop++)
		{
			DestroyShadowClone(funnelLoop);
		}
	}

	public override bool IsBad()
	{
		return false;
	}

	public void DestroyShadowClone(int id)
	{
		// Ids outside 0 to FunnelType.Max-1 are ignored, so slots at index 2 or above in a larger
		// array are not cleared here.
		if(id < 0 || (int)FunnelType.Max <= id)
		{
			return;
		}

		Destroy(shadowCloneFunnels[id]);
		shadowCloneFunnels[id] = null;
	}

	public virtual void Attack(int skillId, CharacterStateAction.SKILL_TYPE skillType)
	{
		for (int funnelLoop = 0; funnelLoop < shadowCloneFunnels.Length; funnelLoop++)
		{
			if (shadowCloneFunnels[funnelLoop] != null)
			{
				shadowCloneFunnels[funnelLoop].Attack(skillId, skillType);
			}
		}
	}
} // class CharacterStatusShadowCloneFunnel
