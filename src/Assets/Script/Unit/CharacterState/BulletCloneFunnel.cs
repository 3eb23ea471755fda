/*
 * Funnel variant of ShadowCloneFunnel that looks up a ShootPos child on its effect. When its owner
 * enters an upper or blast damage state, it removes the owner's BulletCloneFunnel status and plays
 * a destroy effect.
 */
using UnityEngine;

public class BulletCloneFunnel : ShadowCloneFunnel
{
	public Transform	shootTransform;
	private int			destroyEffectId;

	public void Setup(int id, Character owner, int effectId, Vector3 effectPosition)
	{
		this.id = id;
		this.owner = owner;
		this.effectId = effectId;
		this.effectPosition = effectPosition;
		// The destroy effect uses the id after the main effect id: 500 gives 501.
		this.destroyEffectId = effectId + 1;
		setupFlag = true;
		SetupFunnel();
	}
	protected override void SetupFunnel()
	{
		base.SetupFunnel();
		shootTransform = effectController.transform.FindChild("ShootPos");
	}

	protected override void Update()
	{
		base.Update();
		
		if (owner.StateContext.CurrentState != null) {
			// Only these two damage states end the funnel; other states leave it running.
			if (owner.StateContext.CurrentState is CharacterStateDamageUpper || owner.StateContext.CurrentState is CharacterStateDamageBlast) {
				owner.RemoveStatus (Refer.Status.BulletCloneFunnel);
				FinishEffect ();
			} 
		}
	}

	public void FinishEffect()
	{
		if(Singleton<EffectManager>.IsValid())
		{
			Singleton<EffectManager>.I.Create(destroyEffectId, transform.position, transform.rotation);
		}
	}

	public override void Attack(int skillId, CharacterStateAction.SKILL_TYPE skillType)
	{
		// ダメージとかは本体で。
	}
}
