/*
 * Switches the owner's sub weapon type to hit.num0 for a time and restores the previous type when
 * the status is destroyed. hit.type chooses how the status can be cancelled: never, normally, on
 * hit, or on knockdown of an original or standalone owner. UpdateTimer counts down in 3D delta
 * time and destroys the status once time is up and the owner's state id is 0. OnDestroy restores
 * the weapon and idles an owner in that state.
 */
using UnityEngine;

public class CharacterStatusChangeSubWeaponType : CharacterStatus
{
	private enum ECancelType
	{
		eNotCancel						,	//バッドステータスは解除されない
		eNormalCancel					,	//通常のバッドステータスと同じように処理される
		eHitCancel						,	//被弾でキャンセルされる
		eKnockDownCancel				,	//ノックダウンでキャンセルされる
	};

	private ECancelType cancelFlag;
	private int m_FormerWeaponType;

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// hit.type is cast directly, so values 0 to 3 map to the cancel modes in the order listed.
		cancelFlag = (ECancelType)hit.type;
		statusId = (int)Refer.Status.ChangeSubWeaponType;

		base.Setup(owner, hit);

		var player = owner as Player;
		if(player != null)
		{
			// The current type is saved before switching, so that OnDestroy can restore it.
			m_FormerWeaponType = player.CurrentWeaponSubType;
		}
		ChangeSubWeaponType(hit.num0);
	}

	public void Setup(AttackTable.HitData hit)
	{
		// The saved type is put back first so that the full Setup saves the original type again
		// rather than the changed one.
		ChangeSubWeaponType(m_FormerWeaponType);
		this.Setup(owner, hit);
	}

	protected override float GetEffectTime()
	{
		float time = base.GetEffectTime();
		return owner.GetBuffTime(time);
	}

	public override bool IsBad() { return false; }


	public override int OnDamage( DamageData damageData )
	{
		// In hit-cancel mode any damage ends the status before the base handling runs.
		if( cancelFlag == ECancelType.eHitCancel)
		{
			End();
		}
		return base.OnDamage(damageData);
	}

	public override bool IsCancel()
	{
		return (cancelFlag == ECancelType.eNormalCancel || cancelFlag == ECancelType.eHitCancel || cancelFlag == ECancelType.eKnockDownCancel);
	}

	protected override void UpdateTimer()
	{
		timer -= Singleton<TimeManager>.I.DeltaTime3D;

		if( ECancelType.eKnockDownCancel == cancelFlag &&  owner != null )
		{
			if( owner.IsOriginal || owner.IsStandalone ) 
			{
				if( owner.IsKnockDownState() ) 
				{
					End();
					return;
				}
			}
		}

		Character.StateID state = (Character.StateID)owner.StateContext.CurrentState.GetID();

		// Expiry waits for state id 0; in any other state the status stays, with the timer below
		// zero.
		if (timer <= 0f && (int)state == 0)
		{
			Destroy(this);
		}
	}

	protected override void OnDestroy()
	{
		if(owner != null)
		{
			ChangeSubWeaponType(m_FormerWeaponType);
			if(owner.StateContext != null  && owner.StateContext.CurrentState != null && owner.StateContext.CurrentState.GetID() == 0)
			{
				owner.Idle(false);
			}
		}
		base.OnDestroy();
	}

	private void ChangeSubWeaponType(int no)
	{
		//Originalか、スタンドアロンのみ武器の更新を行う
		if(owner.IsOriginal || owner.IsStandalone)
		{
			owner.ChaingeSubWeaponType(no);
		}
	}
}
