/*
 * Drives a breakable stage object's Animator "State" integer through numbered steps as its HP
 * falls past thresholds. SetupQuestData reads the placement's variable string ("key:value" entries
 * joined by '|') for HP thresholds given as percentages of max HP, an effect id and a one-damage
 * flag, then sets the starting step from the current HP. After each evaluated hit,
 * EvaluateDamageData moves the step forward and spawns the effect. Death installs a crush state
 * that leaves the object in place and only disables targeting and attacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeAnimObjWithHp : BreakableObjectBase
{
	private const string KEY_HP_STEP = "hp";
	private const string KEY_EFFECT_ID = "efId";
	private const string KEY_DAMAGE_ONE = "oneDmg";

	/// <summary>
	/// HP thresholds in the order they were parsed; the object leaves step i once Hp &lt;=
	/// hpStep[i], so the entries are meant to run from high to low.
	/// </summary>
	List<int> hpStep = new List<int>(5);
	int efId = -1;
	int step = 0;
	bool isDestroyed = false;
	EffectController effectController;
	bool isOneHitOneDamage;

	/// <summary>
	/// Scans the same variable string as SetupQuestData and collects each distinct parsable efId
	/// value. For example, "efId:12|hp:50|efId:12" gives [12]. Entries that are not numbers are
	/// skipped, and zero or negative ids are kept here even though SetupQuestData ignores them.
	/// </summary>
	public static List<int> GetPreLoadEffectIds(InGameManager.PlacementObject po)
	{
		List<int> loadIds = new List<int>();
		if (po != null)
		{
			string str = po.generateData.variable;
			if (!string.IsNullOrEmpty(str))
			{
				string[] strs = str.Split('|');
				foreach (string stri in strs)
				{
					string[] values = stri.Split(':');
					if (values.Length == 2)
					{
						if (values[0] == KEY_EFFECT_ID)
						{
							int effectId = 0;
							if (int.TryParse(values[1], out effectId))
							{
								int effectIdMin = effectId;
								if (!loadIds.Contains(effectIdMin))
								{
									loadIds.Add(effectIdMin);
								}
							}
						}
					}
				}
			}
		}
		return loadIds;
	}
	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		isDestroyed = false;
		this.hpStep.Clear();

		// Read before base setup runs; int.MaxValue means "no override" and keeps the HP the base
		// class assigned.
		int hp = (int)data.questData.hp;

		base.SetupQuestData(data);
		if (data == null || data.generateData == null) { return; }

		if (hp != int.MaxValue)
		{
			base.Hp = hp;
		}
		// An object that starts with no HP counts as already destroyed and can't be targeted or
		// hit.
		if (Hp <= 0)
		{
			isDestroyed = true;
			IsTargetable = false;
			IsAttackable = false;
		}

		InGameManager.PlacementObject poData = baseData as InGameManager.PlacementObject;
		if (poData == null) { return; }
		poData.isPopIgnoreHp = true;

		string str = poData.generateData.variable;
		if (!string.IsNullOrEmpty(str))
		{
			string[] strs = str.Split('|');
			foreach (string stri in strs)
			{
				string[] values = stri.Split(':');
				if (values.Length == 2)
				{
					int v = 0;
					switch (values[0])
					{
					case KEY_HP_STEP:
						// Each '_' part is a percentage of maxHp. For example, "hp:75_50_25" with
						// maxHp 200 gives thresholds 150, 100 and 50. Negative or non-numeric
						// parts are dropped.
						string[] steps = values[1].Split('_');
						if (steps == null || steps.Length <= 0) { break; }
						for (int i = 0; i < steps.Length; ++i)
						{
							if (!int.TryParse(steps[i], out v)) { continue; }
							if (v < 0) { continue; }
							float rate = (float)(v) * 0.01f;
							int hpOnStep = Mathf.CeilToInt((int)baseData.questData.maxHp * rate);
							hpStep.Add(hpOnStep);
						}
						break;
					case KEY_EFFECT_ID:
						// Only a positive id is stored; otherwise efId stays -1 and no hit effect
						// is spawned.
						int efN = int.Parse(values[1]);
						if (efN > 0)
						{
							efId = efN;
						}
						break;
					}
				}
				else if (values.Length == 1)
				{
					// Bare keys without ':' act as flags; "oneDmg" turns on the damage clamp in
					// Damage.
					switch (values[0])
					{
					case KEY_DAMAGE_ONE:
						isOneHitOneDamage = true;
						break;
					}
				}
			}
		}
		// The starting step is computed from the current HP, so an object set up already damaged
		// begins at the matching pose.
		animator = GetComponent<Animator>();
		step = GetCurrentAnimStep(0);
		SetAnimStep(step);
	}

	protected override void Start()
	{
		base.Start();
		IsStageClearDestory = false;
	}

	/// <summary>
	/// Only the current step's threshold is tested; once it is crossed, GetCurrentAnimStep may skip
	/// several steps at once.
	/// </summary>
	protected void UpdateAnimationState()
	{
		if (hpStep == null || step < 0 || step >= hpStep.Count || animator == null)
		{
			return;
		}
		int maxHp = hpStep[step];
		if (maxHp >= 0 && Hp <= maxHp)
		{
			step = GetCurrentAnimStep(step);
			SetAnimStep(step);
		}
	}

	protected void SetAnimStep(int step)
	{
		if (animator != null)
		{
			animator.SetInteger("State", step);
		}
	}

	/// <summary>
	/// Walks forward from step while Hp is at or below each threshold. With thresholds
	/// [150,100,50], Hp 90 and step 0: 90&lt;=150 gives 1, 90&lt;=100 gives 2, 90&gt;50 stops, so
	/// the result is 2. HP at or below every threshold returns hpStep.Count. The result never goes
	/// below the starting step.
	/// </summary>
	protected int GetCurrentAnimStep(int step = 0)
	{
		int setAnimStep = step;
		if (setAnimStep < 0)
		{
			setAnimStep = 0;
		}
		for (int i = step; i < hpStep.Count; i++)
		{
			if (Hp > hpStep[i])
			{
				break;
			}
			setAnimStep = i + 1;
		}
		return setAnimStep;
	}

	protected override void SetupItems()
	{
		SetupItems(0, 0);
	}

	override protected int EvaluateDamageData(DamageData damage)
	{
		// The base applies the damage first, so Hp is already reduced when the step is
		// re-evaluated.
		int ret = base.EvaluateDamageData(damage);
		UpdateAnimationState();

		if (efId > 0)
		{
			effectController = EffectManager.I.Create(efId, transform);
		}

		return ret;
	}

	/// <summary>
	/// With oneDmg, any hit of 1 or more counts as exactly 1 and element damage is dropped, so the
	/// object takes one point per hit.
	/// </summary>
	public override int Damage(DamageData damage)
	{
		if (isOneHitOneDamage)
		{
			if (damage.DamageValue >= 1)
			{
				damage.DamageValue = 1;
			}
			damage.ElementDamageValue = 0;
		}
		return base.Damage(damage);
	}

	// --------------------------------------
	// PlacementObject

	public override bool IsDead()
	{
		// True if HP was zero at setup or once Death has switched in the crush state.
		return isDestroyed || StateContext.CurrentState is DestroyedRemainObjectStateCrush;
	}

	public override void Death()
	{
		int explosionId = -1;
		// Explosion id 111 is used only when IsRenderingAll is set; -1 is passed otherwise.
		if (GlobalDataManager.I.m_Config.IsRenderingAll)
		{
			explosionId = 111;
		}
		base.Death(explosionId, new DestroyedRemainObjectStateCrush(this));
	}

	protected override void OnDestroy()
	{
		// Releases the last hit effect spawned by EvaluateDamageData.
		base.OnDestroy();
		if (effectController != null)
		{
			EffectManager.I.Destroy(effectController, true);
		}
	}
// ------------------------------------------
	public override void PlayBreakEffect()
	{
	}

	public override void PlayBreakSE()
	{
	}

	// ----------
	public class DestroyedRemainObjectStateCrush : PlacementObject.PlacementObjectStateCrush
	{
		/// <summary>
		/// Crush state that keeps the object present. Start turns off targeting and attacks, and
		/// the empty OnExit replaces the base exit behaviour.
		/// </summary>
		public DestroyedRemainObjectStateCrush(PlacementObject p) : base(p)
		{ }

		public override void Start()
		{
			base.Start();
			owner.IsTargetable = false;
			owner.IsAttackable = false;
		}

		public override void OnExit(IState next_state)
		{
		}

	}
}
