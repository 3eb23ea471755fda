/*
 * Adds BulletCloneFunnel components to the owner and keeps them for the life of the status. Setup
 * creates hit.num2 clones, or one clone when num2 is not positive, each with its own effect id. On
 * timeout each clone is told to finish its effect, and OnDestroy removes the components. The
 * duration is scaled by the owner's buff time, and IsCloneableSkillType reports which skill types
 * qualify.
 */
using UnityEngine;

/// <summary>
/// キャラの周りを飛びつつ、近くの敵に飛んで行っては攻撃するキャラの弾幕
/// </summary>
public class CharacterStatusBulletCloneFunnel : CharacterStatus
{
	public BulletCloneFunnel[] BulletClones
	{
		get { return bulletClones; }
	}

	private BulletCloneFunnel[] bulletClones = null;

	private float attackValueScale = -1f;
	private float attackValueScaleDefault = 1.0f;
	public float AttackScale
	{
		// A scale at or below zero counts as unset, so the default 1.0 is returned.
		get { return (attackValueScale > 0 ) ? attackValueScale : attackValueScaleDefault; }
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
		statusId = 170;

		int cloneCount = 1;
		if( hit.num2 > 0)
		{
			cloneCount = hit.num2;
		}

		// The array is sized only on the first Setup; slots that are already filled are kept on
		// later calls.
		if( bulletClones == null) 
		{
			bulletClones = new BulletCloneFunnel[cloneCount];
		}
		for(int i = 0; i < cloneCount; ++i) 
		{
			if ( bulletClones[i] == null ) 
			{
				bulletClones[i] = owner.gameObject.AddComponent<BulletCloneFunnel>();
				// Effect ids step by two per clone, so num0 = 100 gives 100, 102 and 104.
				bulletClones[i].Setup(0, owner, (hit.num0 + i*2), Vector3.zero);
			}
		}
	}

	public override bool OnTimeupStatus()
	{
		for(int i = 0; i < bulletClones.Length; ++i) 
		{
			if( bulletClones[i] != null) 
			{
				bulletClones[i].FinishEffect();
			}
		}
		return base.OnTimeupStatus();
	}

	protected override float GetEffectTime()
	{
		// The base duration is passed through the owner's buff time adjustment.
		return owner.GetBuffTime(base.GetEffectTime());
	}

	public bool IsCloneableSkillType(CharacterStateAction.SKILL_TYPE skillType)
	{
		switch(skillType) 
		{
		case CharacterStateAction.SKILL_TYPE.NONE:
			return true;
		case CharacterStateAction.SKILL_TYPE.CHARA_ACTION_SKIL:
			//「ワイヤー」はキャラのアクションスキル
			return true;
		default:
			return false;
		}

	}
	public override bool IsBad() { return false; }

	protected override void OnDestroy()
	{
		for(int i = 0; i < bulletClones.Length; ++i) 
		{
			if( bulletClones[i] != null) 
			{
				// Each slot is cleared after its component is destroyed, so a later pass skips it.
				Destroy(bulletClones[i]);
				bulletClones[i] = null;
			}
		}
		base.OnDestroy();
	}
}
