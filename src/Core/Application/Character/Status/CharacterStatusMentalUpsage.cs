/*
 * Runs a stacking buff for a character. Each Setup call raises buffLevel while it is below a cap,
 * reloads that level's duration, damage, action-skill, damage-cut, parameter and tint values, and
 * replays the effect and sound for that level. The cap is 2 normally; when the owner uses the
 * burst variant, it is the passive skill's ahc count, or 5 without that skill.
 * SetupComboChargeAccelerator can add several levels at once, override the duration and hook owner
 * bad-status events so they end the buff. The action-skill callbacks record whether a skill ran
 * under the buff, and OnActionSkillFinish removes the buff afterwards unless the burst variant is
 * in use.
 */
using UnityEngine;

public class CharacterStatusMentalUpsage : CharacterStatus
{
	public const int MaxBuffLevel = 2;

	private const int maxBuffLevelJobStyle = 5;

	public const int MentalUpsageEffect = 13097;

	public const int styleJobMentalUpsageEffect = 14283;

	public const string seName = "glove_mentalup_lv";

	public const string seNameStyleJob = "glove_mentalup_stylejob";

	private static readonly string ChangeColorMaterialName = "1801e_g_combchage1";

	private static readonly string ShaderPropetyName = "_TintColor";

	/// <summary>
	/// Loaded on the first UpdateParameter call and reused after that. Its lists are read at index
	/// buffLevel - 1.
	/// </summary>
	private UserInfoModel.MentalUpsageJobData mentalUpsage;

	private bool isNeedChangeColor;

	/// <summary>
	/// Stays black and unused until a col entry exists for the current level, which also sets
	/// isNeedChangeColor.
	/// </summary>
	private Color effectColor = Color.black;

	protected bool isPlaying;

	/// <summary>
	/// Set on skill start and cleared only by OnActionSkillFinish, unlike isPlaying, which
	/// OnActionSkillRestart also clears. Puppet owners use the pair to tell "started then
	/// restarted" apart from "never started".
	/// </summary>
	protected bool isStartSkill;

	public BuffParamData.Param buffParam = new BuffParamData.Param();

	public float normal_damage_up;

	public float action_skill_up;

	public float damage_cut_rate;

	public float buff_time;

	/// <summary>
	/// Starts at 0, so the first Setup makes it 1. Effect ids, sound names and data indices all
	/// derive from it.
	/// </summary>
	public int buffLevel;

	private bool enableComboChargeAccelerator;

	private bool enableBadStatus;

	/// <summary>
	/// When positive, this replaces the per-level buff_time on every later UpdateParameter call.
	/// </summary>
	private int comboChargeAcceleratorTime;

	public override bool IsBad()
	{
		return false;
	}

	protected override float GetEffectTime()
	{
		float effectTime = buff_time;
		// The per-level duration is passed through the owner's buff-time adjustment.
		return owner.GetBuffTime(effectTime);
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		// The level rises before SetupImpl runs, so the reloaded data and the effect match the new
		// level. At the cap, Setup only reapplies the current level.
		if (CanLevelUp())
		{
			buffLevel++;
		}
		SetupImpl(owner, hit);
	}

	private void SetupImpl(Character owner, AttackTable.HitData hit)
	{
		// The old effect is removed first so that a level change swaps the visual instead of
		// stacking a second one.
		DestoryEffect();
		statusId = (int)Refer.Status.MentalUpsage;
		UpdateParameter(owner);
		if (owner.IsGlove)
		{
			Player player = owner as Player;
			if (player != null && player.IsStyleJob())
			{
				esn = GetStyleJobEffectId();
				Singleton<SoundManager>.I.PlaySE(GetStyleJobSeName());
			}
			else
			{
				esn = GetLevelEffectId(buffLevel);
				Singleton<SoundManager>.I.PlaySE(GetLevelSeName(buffLevel));
			}
		}
		else
		{
			// Non-glove owners always use this fixed effect and the generic sound, whatever the
			// level.
			esn = 3664;
			Singleton<SoundManager>.I.Play(SoundManager.SE.glove_mental_upsage);
		}
		base.Setup(owner, hit, esn);
	}

	public void SetupComboChargeAccelerator(Character owner, AttackTable.HitData hit, bool first)
	{
		if (!owner.IsStyleJob())
		{
			return;
		}
		// At the cap no data is reloaded. Only the timer is refreshed, and only when accelerator
		// mode already has its own duration.
		if (!CanLevelUp())
		{
			if (enableComboChargeAccelerator && comboChargeAcceleratorTime > 0)
			{
				ResetTimer();
			}
			return;
		}
		// num0 is the number of levels to add. On the first accelerator activation with first set,
		// one level fewer is added. For example, buffLevel 1, num0 3 and first give 1 + 2 = 3,
		// clamped to the cap.
		int buffCount = hit.num0;
		if (!enableComboChargeAccelerator && buffCount > 0 && first)
		{
			buffCount--;
		}
		buffLevel = Mathf.Min(buffLevel + buffCount, GetMaxLevel());
		enableComboChargeAccelerator = true;
		// enableBadStatus makes the subscription happen once and tells OnDestroy to unsubscribe.
		if (hit.num1 > 0 && !enableBadStatus)
		{
			owner.OnBadStatusCallback += OnBadStatus;
			enableBadStatus = true;
		}
		if (hit.num2 > 0)
		{
			comboChargeAcceleratorTime = hit.num2;
		}
		SetupImpl(owner, hit);
		Player player = owner as Player;
		// This checks the original num0, not the reduced buffCount, so the hit count also resets
		// when the first-activation decrement brought the count to zero.
		if (player != null && hit.num0 > 0 && player.ParamMentalUpsage != null)
		{
			player.ParamMentalUpsage.ResetMentalUpSageAtkHitCount();
		}
	}

	public static int GetLevelEffectId(int level)
	{
		// Level 1 maps to 13097 and level 2 to 13098. Ids are consecutive from MentalUpsageEffect.
		return 13097 + (level - 1);
	}

	public static int GetStyleJobEffectId()
	{
		return 14283;
	}

	public static string GetLevelSeName(int level)
	{
		// For example, level 2 gives "glove_mentalup_lv2".
		return seName + level;
	}

	public static string GetStyleJobSeName()
	{
		return "glove_mentalup_stylejob";
	}

	protected override void PlayEffect(int id)
	{
		// Uses esn and ignores id. The tint is applied after creation so the new particles show
		// the level colour.
		PlayEffectGroundNonScale(esn);
		if (isNeedChangeColor)
		{
			ChangeMaterialColor(effectColor);
		}
	}

	public override void OnActionSkillRestart()
	{
		isPlaying = false;
	}

	public override void OnActionSkillStart()
	{
		isPlaying = true;
		isStartSkill = true;
	}

	/// <summary>
	/// Returns true when the finished skill ends the buff or is absorbed by the burst variant.
	/// Non-puppets keep the buff unless a skill is still marked playing. Puppets keep it only when
	/// a start was seen and then cleared by a restart. With the burst variant, only the flags
	/// reset; otherwise the status is removed from the owner, the hit count resets and End runs.
	/// </summary>
	public override bool OnActionSkillFinish(ActionSkillTable.Data skill)
	{
		if (!base.OnActionSkillFinish(skill))
		{
			isPlaying = false;
			isStartSkill = false;
			return false;
		}
		if (owner.IsPuppet)
		{
			if (!isPlaying && isStartSkill)
			{
				return false;
			}
		}
		else if (!isPlaying)
		{
			return false;
		}
		if (owner != null)
		{
			if (owner.IsUseMentalUpsageWithBurst)
			{
				isPlaying = false;
				isStartSkill = false;
				return true;
			}
			owner.RemoveStatus(Refer.Status.MentalUpsage);
			Player player = owner as Player;
			if (player != null)
			{
				player.ResetMentalUpsageAtkHitCount();
			}
		}
		End();
		return true;
	}

	public float GetMentalUpsageActionSkillUpRate()
	{
		return action_skill_up;
	}

	public override float GetRate()
	{
		// The level's normal damage bonus plus the owner's general buff boost.
		return normal_damage_up + owner.BuffBoostRate;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Reapplies the level tint whenever the component is re-enabled.
		if (isNeedChangeColor)
		{
			ChangeMaterialColor(effectColor);
		}
	}

	protected override void OnDestroy()
	{
		if (enableBadStatus)
		{
			owner.OnBadStatusCallback -= OnBadStatus;
		}
		if (owner != null)
		{
			Player player = owner as Player;
			// Unregisters only when a non-empty parameter set was held, matching what
			// UpdateParameter registers.
			if (player != null && !buffParam.IsEmpty())
			{
				player.BuffParams.RemoveParam(statusId);
			}
		}
		base.OnDestroy();
	}

	private void UpdateParameter(Character chara)
	{
		if (chara == null)
		{
			return;
		}
		Player player = chara as Player;
		if (player == null)
		{
			return;
		}
		if (mentalUpsage == null)
		{
			mentalUpsage = MentalUpsageParam.GetMentalUpsageData(player);
		}
		bool registerParam = false;
		if (mentalUpsage != null)
		{
			// The previous level's parameters are removed before any new registration, so one
			// entry per statusId stays registered.
			if (buffParam != null && !buffParam.IsEmpty())
			{
				player.BuffParams.RemoveParam(statusId);
			}
			if (player.IsGlove)
			{
				// Each list is read only when it has an entry for this level; otherwise the
				// previous value stays. For example, at level 2 with a one-entry tm list,
				// buff_time keeps its level-1 value.
				int levelIndex = buffLevel - 1;
				if (mentalUpsage.tm.Count > levelIndex)
				{
					buff_time = mentalUpsage.tm[levelIndex];
				}
				if (mentalUpsage.nmr.Count > levelIndex)
				{
					normal_damage_up = mentalUpsage.nmr[levelIndex];
				}
				if (mentalUpsage.act.Count > levelIndex)
				{
					action_skill_up = mentalUpsage.act[levelIndex];
				}
				if (mentalUpsage.dmr.Count > levelIndex)
				{
					damage_cut_rate = mentalUpsage.dmr[levelIndex];
				}
				if (mentalUpsage.param.Count > levelIndex)
				{
					BuffParamData.Param param = mentalUpsage.param[levelIndex];
					if (param != null && !param.IsEmpty())
					{
						buffParam = param;
						registerParam = true;
					}
				}
				if (mentalUpsage.col.Count > levelIndex)
				{
					effectColor.r = mentalUpsage.col[levelIndex].R;
					effectColor.g = mentalUpsage.col[levelIndex].G;
					effectColor.b = mentalUpsage.col[levelIndex].B;
					effectColor.a = mentalUpsage.col[levelIndex].A;
					isNeedChangeColor = true;
				}
			}
			else
			{
				// Non-glove owners always take the first entry, whatever the level.
				action_skill_up = mentalUpsage.act[0];
				buff_time = mentalUpsage.tm[0];
			}
			if (comboChargeAcceleratorTime > 0)
			{
				buff_time = comboChargeAcceleratorTime;
			}
			if (registerParam)
			{
				player.BuffParams.RegisterParam(statusId, buffParam);
			}
		}
	}

	/// <summary>
	/// Cancellable unless the owner uses the burst variant.
	/// </summary>
	public override bool IsCancel()
	{
		if (owner == null)
		{
			return true;
		}
		if (!owner.IsUseMentalUpsageWithBurst)
		{
			return true;
		}
		return false;
	}

	public bool CanLevelUp()
	{
		return GetMaxLevel() > buffLevel;
	}

	/// <summary>
	/// With the burst variant, the cap is the number of ahc entries in the passive skill's first
	/// job data, or 5 when no such passive skill is found. Otherwise it is MaxBuffLevel.
	/// </summary>
	private int GetMaxLevel()
	{
		if (owner != null && owner.IsUseMentalUpsageWithBurst)
		{
			Player player = owner as Player;
			if (player != null)
			{
				PassiveSkill mentalUpsagePassiveSkill = GetMentalUpsagePassiveSkill(player);
				if (mentalUpsagePassiveSkill != null)
				{
					PassiveSkill.MentalUpsageParamChangeParam mentalUpsageParamChangeParam = mentalUpsagePassiveSkill.GetMentalUpsageParamChangeParam();
					UserInfoModel.MentalUpsageJobData mentalUpsageJobData = mentalUpsageParamChangeParam.jobData[0];
					return mentalUpsageJobData.ahc.Count;
				}
			}
			return 5;
		}
		return 2;
	}

	private PassiveSkill GetMentalUpsagePassiveSkill(Player player)
	{
		if (player == null)
		{
			return null;
		}
		return player.GetPassiveSkill(Refer.PassiveSkillCategory.MentalUpsageParamChange);
	}

	protected void ChangeMaterialColor(Color nCol)
	{
		// Tints only materials whose name contains ChangeColorMaterialName, on every particle
		// system of the current effect. In Unity, renderer.materials yields per-renderer
		// instances, so only this effect changes.
		if (effect == null || effect.particles == null)
		{
			return;
		}
		for (int i = 0; i < effect.particles.Length; i++)
		{
			ParticleSystem particle = effect.particles[i];
			for (int j = 0; j < particle.renderer.materials.Length; j++)
			{
				Material material = particle.renderer.materials[j];
				if (material.name.IndexOf(ChangeColorMaterialName) >= 0)
				{
					material.SetColor(ShaderPropetyName, nCol);
				}
			}
		}
	}

	private void OnBadStatus()
	{
		// Subscribed in SetupComboChargeAccelerator, so an owner bad status ends the buff.
		if (enableBadStatus)
		{
			End();
		}
	}
}
