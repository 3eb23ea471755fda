/*
 * Limits how long a summoned player exists. Setup stores the owner and lifetime and adds the
 * owner's charisma passive skill to the summon. Update advances a timer and, once the summon has
 * expired or died and removal is allowed, returns it to InGameManager once. OnDestroy removes the
 * statuses recorded through AddStatus and takes the passive skill off again.
 */
using System.Collections.Generic;
using UnityEngine;

public class SummonPlayerController : MonoBehaviour
{
	private Player player;
	private Player owner;
	private float lifeTime = 0;
	private float timer = 0;
	private bool isErase = false;
	private PassiveSkillStatusRateCondition passiveSkill = null;
	private List<Refer.Status> statuses = new List<Refer.Status>();
	
	protected virtual void Awake()
	{
		player = GetComponent<Player>();
	}
	
	/// <summary>
	/// Must come after Awake, because it uses the Player found there.
	/// </summary>
	public void Setup(Player owner, float life_time)
	{
		this.owner = owner;
		this.lifeTime = life_time;
		
		PassiveSkillStatusRateCondition passive = this.owner.GetCharismaPassiveSkill();
		if (passive != null)
		{
			player.passiveSkillStatusRateConditions.Add(passive);
			passiveSkill = passive;
		}
	}
	
	public void AddStatus(int effect)
	{
		// The status is only recorded here, so OnDestroy can remove it from the player later.
		statuses.Add((Refer.Status)effect);
	}
	
	private bool IsValid()
	{
		if (lifeTime <= timer)
		{
			return false;
		}
		if (player.IsDead())
		{
			return false;
		}

		return true;
	}
	
	private bool IsEnableErase()
	{
		// Removal waits while the stage is not playing, during a warp, while CharacterManager is
		// invalid or while a skill plays; an expired summon stays until all of these clear, and
		// this is checked every frame.
		if (!(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
		{
			return false;
		}
		if (Singleton<StageManager>.I.IsDuringWarp)
		{
			return false;
		}
		if (!Singleton<CharacterManager>.IsValid())
		{
			return false;
		}
		if (player.IsSkillPlaying)
		{
			return false;
		}
        return true;
	}
	
	protected virtual void Update()
	{
		if (isErase)
		{
			return;
		}
		
		// 予備動作中は停止
		if (!player.IsPredactionUnableAct())
		{
			// The lifetime timer pauses while the pre-action state blocks the player.
			timer += player.DeltaTime3D;
		}
		
		if (!IsValid() && IsEnableErase())
		{
			Singleton<InGameManager>.I.ReturnSummonPlayer(player, null);
			// Set so the summon is returned only once and Update does nothing afterwards.
			isErase = true;
		}
	}
	
	protected virtual void OnDestroy()
	{
		foreach (Refer.Status effect in statuses)
		{
			player.RemoveStatus(effect);
		}
		statuses.Clear();
		
		if (passiveSkill != null)
		{
			player.passiveSkillStatusRateConditions.Remove(passiveSkill);
			passiveSkill = null;
		}
	}
}
