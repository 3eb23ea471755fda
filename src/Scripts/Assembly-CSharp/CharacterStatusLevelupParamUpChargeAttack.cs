/*
 * A player charge-attack buff that shows a per-level sword effect on the right-hand attach point
 * and raises its level in two steps. Normal attacks that damage an enemy add experience. When the
 * threshold is reached, the overridden ExecLevelUp does not change the level; it sets ready and
 * plays the charge effect and sound, and the next OnChargeAttack swaps the sword effect and
 * performs the real level-up through the base class. Remote co-op copies skip the ready step and
 * apply received levels directly. The player's real weapon stays hidden while the status lives.
 * Update, the player's weapon callbacks and Hide/Show destroy the sword effect while the weapon
 * should not show and restart it when the weapon returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusLevelupParamUpChargeAttack : CharacterStatusLevelupParamUp
{
	/// <summary>
	/// Set when experience reaches the threshold and cleared by OnChargeAttack; while it is set,
	/// hits add no experience.
	/// </summary>
	private bool ready;

	private Player player;

	/// <summary>
	/// Set by Hide and by OnWeaponVisible(false); this is one of the conditions IsHideWeapon
	/// checks.
	/// </summary>
	private bool hideRequest;

	/// <summary>
	/// Last hide state that was applied, so Update and OnDisable act only when it changes.
	/// </summary>
	private bool hideWeapon;

	private List<CharacterStatusLevelupParamUpChargeAttack.SwordEffect> swordEffects;

	protected override int GetStatusId()
	{
		return 246;
	}

	/// <summary>
	/// A non-player owner is ignored entirely: base setup is skipped and no effects or callbacks
	/// are registered.
	/// </summary>
	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		this.player = (owner as Player);
		if (this.player == null)
		{
			return;
		}
		base.Setup(owner, hit);
		// The real weapon is hidden and the sword effect is shown in its place.
		this.player.HideWeapon();
		Player player = this.player;
		// Subscribing to the player's weapon events keeps the sword effect in step with weapon
		// show and hide calls made elsewhere; OnDestroy removes the same three delegates.
		player.OnHideWeapon = (Action)Delegate.Combine(player.OnHideWeapon, new Action(this.HideWeapon));
		Player player2 = this.player;
		player2.OnShowWeapon = (Action)Delegate.Combine(player2.OnShowWeapon, new Action(this.ShowWeapon));
		Player player3 = this.player;
		player3.OnWeaponVisible = (Action<bool>)Delegate.Combine(player3.OnWeaponVisible, new Action<bool>(this.OnWeaponVisible));
		// One wrapper per level, indexed by level and holding that level's effect id; only the
		// current level's effect is started.
		this.swordEffects = new List<CharacterStatusLevelupParamUpChargeAttack.SwordEffect>(this.MaxLv);
		for (int i = 0; i < this.MaxLv; i++)
		{
			this.swordEffects.Add(new CharacterStatusLevelupParamUpChargeAttack.SwordEffect(i, base.GetEffectId(i)));
		}
		this.swordEffects[base.CurrentLv].Start(this.player.AttachHandR);
		this.hideRequest = false;
	}

	/// <summary>
	/// The status stays valid except while the stage is in its clear state.
	/// </summary>
	protected override bool IsValid()
	{
		return !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateStageClear);
	}

	protected override void Update()
	{
		base.Update();
		// Acts only when the computed hide state changes, so the effect is not recreated every
		// frame.
		if (this.IsHideWeapon())
		{
			if (!this.hideWeapon)
			{
				this.HideWeapon();
				this.hideWeapon = true;
			}
		}
		else if (this.hideWeapon)
		{
			this.ShowWeapon();
			this.hideWeapon = false;
		}
	}

	protected override void OnDisable()
	{
		// Marking it hidden lets a later Update call ShowWeapon once IsHideWeapon turns false.
		if (this.hideWeapon)
		{
			return;
		}
		this.HideWeapon();
		this.hideWeapon = true;
	}

	/// <summary>
	/// Level entries also carry charge and attack sound ids.
	/// </summary>
	protected override CharacterStatusLevelupParamUp.LevelSettingData CreateLevelSettingData(AttackTable.HitData data)
	{
		return new CharacterStatusLevelupParamUpChargeAttack.ChargeAttackLevelSettingData(data);
	}

	/// <summary>
	/// Hide and Show only record a request; Update applies it on its next run.
	/// </summary>
	protected override void Hide()
	{
		this.hideRequest = true;
	}

	protected override void Show()
	{
		this.hideRequest = false;
	}

	/// <summary>
	/// The weapon counts as hidden in several cases: during an adventure skill or one of the
	/// emotion actions for the current weapon and job style, while carrying, on a mountable
	/// ballista, when the right-hand attach point's scale magnitude is below 0.1, or on a hide
	/// request.
	/// </summary>
	protected bool IsHideWeapon()
	{
		CharacterStateAction characterStateAction = this.player.StateContext.CurrentState as CharacterStateAction;
		if (characterStateAction != null)
		{
			if (InGameUtility.IsAdventureSkill(characterStateAction.SkillId))
			{
				return true;
			}
			string skillPath = characterStateAction.SkillPath;
			// Emotion action indices 0 to 4 are compared by skill path.
			for (int i = 0; i < 5; i++)
			{
				if (skillPath == this.player.unit.GetEmotionActionName(i, this.player.CurrentWeaponSubType, this.player.jobStyleScene))
				{
					return true;
				}
			}
		}
		if (this.player.isCarrying() || this.player.IsCarryingStyleChange())
		{
			return true;
		}
		Character.StateID stateID = (Character.StateID)this.player.StateContext.CurrentState.GetID();
		if (stateID == Character.StateID.OnMountableBallista)
		{
			return true;
		}
		if (this.player.AttachHandR.localScale.magnitude < 0.1f)
		{
			return true;
		}
		if (this.hideRequest)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Runs when the player shows its weapon. It removes its own HideWeapon handler around
	/// player.HideWeapon, so the real weapon is hidden again without destroying the sword effect.
	/// It then restarts the current level's effect and, if ready, its charge part.
	/// </summary>
	public void ShowWeapon()
	{
		Player player = this.player;
		player.OnHideWeapon = (Action)Delegate.Remove(player.OnHideWeapon, new Action(this.HideWeapon));
		this.player.HideWeapon();
		Player player2 = this.player;
		player2.OnHideWeapon = (Action)Delegate.Combine(player2.OnHideWeapon, new Action(this.HideWeapon));
		if (this.swordEffects == null)
		{
			return;
		}
		if (this.swordEffects.Count <= base.CurrentLv)
		{
			return;
		}
		// Start does nothing if the wrapper already holds an effect, so repeated calls do not
		// create a duplicate.
		this.swordEffects[base.CurrentLv].Start(this.player.AttachHandR);
		if (this.ready)
		{
			this.swordEffects[base.CurrentLv].Charge(this);
		}
	}

	public void HideWeapon()
	{
		if (this.swordEffects == null)
		{
			return;
		}
		if (this.swordEffects.Count <= base.CurrentLv)
		{
			return;
		}
		this.swordEffects[base.CurrentLv].Destroy();
	}

	/// <summary>
	/// When visible, this hides the real weapon again without triggering HideWeapon and clears the
	/// hide request; otherwise it records a hide request for Update.
	/// </summary>
	public void OnWeaponVisible(bool visible)
	{
		if (visible)
		{
			Player player = this.player;
			player.OnHideWeapon = (Action)Delegate.Remove(player.OnHideWeapon, new Action(this.HideWeapon));
			this.player.HideWeapon();
			Player player2 = this.player;
			player2.OnHideWeapon = (Action)Delegate.Combine(player2.OnHideWeapon, new Action(this.HideWeapon));
			this.Show();
		}
		else
		{
			this.Hide();
		}
	}

	/// <summary>
	/// Unsubscribes the three callbacks, ends every level's effect and gives the player back the
	/// real weapon.
	/// </summary>
	protected override void OnDestroy()
	{
		Player player = this.player;
		player.OnHideWeapon = (Action)Delegate.Remove(player.OnHideWeapon, new Action(this.HideWeapon));
		Player player2 = this.player;
		player2.OnShowWeapon = (Action)Delegate.Remove(player2.OnShowWeapon, new Action(this.ShowWeapon));
		Player player3 = this.player;
		player3.OnWeaponVisible = (Action<bool>)Delegate.Remove(player3.OnWeaponVisible, new Action<bool>(this.OnWeaponVisible));
		// End returns at once for wrappers that hold no effect.
		foreach (CharacterStatusLevelupParamUpChargeAttack.SwordEffect swordEffect in this.swordEffects)
		{
			swordEffect.End();
		}
		this.swordEffects.Clear();
		this.player.ShowWeapon();
		base.OnDestroy();
	}

	/// <summary>
	/// Experience comes only from normal attacks that deal positive damage to an enemy, and never
	/// while a charge is pending.
	/// </summary>
	public override void OnHitAttack(StageObject other, DamageData damage)
	{
		base.OnHitAttack(other, damage);
		if (other == null || other.stageObjectType != StageObject.StageObjectType.Enemy)
		{
			return;
		}
		if (damage.DamageValue <= 0)
		{
			return;
		}
		if (!InGameUtility.IsNormalAttack(damage.SkillId))
		{
			return;
		}
		if (this.ready)
		{
			return;
		}
		base.AddExp();
	}

	protected override void ExecLevelUp(int level)
	{
		// Remote co-op copies switch the sword effect and apply the received level at once.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && this.owner != null && !this.owner.IsOriginal && !this.owner.IsStandalone)
		{
			this.swordEffects[base.CurrentLv].Destroy();
			this.swordEffects[level].Start(this.player.AttachHandR);
			base.ExecLevelUp(level);
			return;
		}
		// The original or standalone owner only arms the charge here; the level rises in
		// OnChargeAttack.
		this.ready = true;
		this.swordEffects[base.CurrentLv].Charge(this);
		CharacterStatusLevelupParamUpChargeAttack.ChargeAttackLevelSettingData chargeAttackLevelSettingData = base.GetLevelSettingData(base.CurrentLv) as CharacterStatusLevelupParamUpChargeAttack.ChargeAttackLevelSettingData;
		if (chargeAttackLevelSettingData != null && !string.IsNullOrEmpty(chargeAttackLevelSettingData.chargeSE))
		{
			Singleton<SoundManager>.I.PlaySplitSE(chargeAttackLevelSettingData.chargeSE, false, 0f, false, false, -1f);
		}
	}

	/// <summary>
	/// Consumes the charge. Example: ready at level 0 destroys effect 0, starts effect 1 unless the
	/// weapon is hidden, and moves to level 1 through base.ExecLevelUp, which also broadcasts in
	/// synchronized co-op.
	/// </summary>
	public override void OnChargeAttack()
	{
		if (this.ready)
		{
			int level = base.CurrentLv + 1;
			this.swordEffects[base.CurrentLv].Destroy();
			if (!this.IsHideWeapon())
			{
				this.swordEffects[level].Start(this.player.AttachHandR);
			}
			base.ExecLevelUp(level);
			this.ready = false;
		}
	}

	/// <summary>
	/// Left empty, so the base level-up sound is not played; this class plays its charge and attack
	/// sounds instead.
	/// </summary>
	protected override void OnLevelUp(int lv)
	{
	}

	/// <summary>
	/// The same preload walk as the base AddLoad methods, collecting each level's charge and attack
	/// sound names.
	/// </summary>
	public static void GetSeNameList(QuestGenerateModel.Attack.HitInfo hitInfo, List<QuestGenerateModel.Attack.HitInfo> hits, List<string> ses)
	{
		CharacterStatusLevelupParamUp.BuffSettingData buffSettingData = new CharacterStatusLevelupParamUp.BuffSettingData(hitInfo);
		int num = hitInfo.orderId + 1;
		for (int i = 0; i < buffSettingData.maxLv; i++)
		{
			if (hits.Count > num)
			{
				QuestGenerateModel.Attack.HitInfo data = hits[num];
				CharacterStatusLevelupParamUpChargeAttack.ChargeAttackLevelSettingData chargeAttackLevelSettingData = new CharacterStatusLevelupParamUpChargeAttack.ChargeAttackLevelSettingData(data);
				if (chargeAttackLevelSettingData != null)
				{
					if (!string.IsNullOrEmpty(chargeAttackLevelSettingData.chargeSE))
					{
						ses.Add(chargeAttackLevelSettingData.chargeSE);
					}
					if (!string.IsNullOrEmpty(chargeAttackLevelSettingData.attackSE))
					{
						ses.Add(chargeAttackLevelSettingData.attackSE);
					}
					num += chargeAttackLevelSettingData.paramUpDataNum + 1;
				}
			}
		}
	}

	/// <summary>
	/// Passes the current level to the player's action state; returns false when the state is not a
	/// PlayerStateAction.
	/// </summary>
	public override bool ChangeTapActionObject()
	{
		PlayerStateAction playerStateAction = this.owner.StateContext.CurrentState as PlayerStateAction;
		return !(playerStateAction == null) && playerStateAction.ChangeTapActionObject(base.CurrentLv);
	}

	public override bool CheckPlaySEVoiceCondition(int param)
	{
		// param is 1-based: param 1 matches level 0.
		return base.CurrentLv == param - 1;
	}

	public bool PlaySplitSE(string se)
	{
		// Replaces only these two sound names with the current level's attack sound, and returns
		// true only when that sound was played.
		if (se == "sword_small" || se == "se_as_00016200")
		{
			CharacterStatusLevelupParamUpChargeAttack.ChargeAttackLevelSettingData chargeAttackLevelSettingData = base.GetLevelSettingData(base.CurrentLv) as CharacterStatusLevelupParamUpChargeAttack.ChargeAttackLevelSettingData;
			if (chargeAttackLevelSettingData == null)
			{
				return false;
			}
			if (string.IsNullOrEmpty(chargeAttackLevelSettingData.attackSE))
			{
				return false;
			}
			Singleton<SoundManager>.I.PlaySplitSE(chargeAttackLevelSettingData.attackSE, false, 0f, false, false, -1f);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Snapshot of the current level's effect id and the last applied hide state.
	/// </summary>
	public CharacterStatusLevelupParamUpChargeAttack.EffectInfo GetEffectInfo()
	{
		return new CharacterStatusLevelupParamUpChargeAttack.EffectInfo
		{
			status = this,
			effectId = this.swordEffects[base.CurrentLv].effectId,
			isHide = this.hideWeapon
		};
	}

	/// <summary>
	/// statVal1 is read twice: the base turns it into levelUpSe and this class into chargeSE, using
	/// the same conversion. statVal2 gives attackSE, and non-positive values leave the fields null.
	/// </summary>
	protected class ChargeAttackLevelSettingData : CharacterStatusLevelupParamUp.LevelSettingData
	{
		public string chargeSE;

		public string attackSE;

		public ChargeAttackLevelSettingData(AttackTable.HitData hit) : base(hit)
		{
			if (0 < hit.statVal1)
			{
				this.chargeSE = this.GetSeName(hit.statVal1);
			}
			if (0 < hit.statVal2)
			{
				this.attackSE = this.GetSeName(hit.statVal2);
			}
		}

		public ChargeAttackLevelSettingData(QuestGenerateModel.Attack.HitInfo hit) : base(hit)
		{
			if (0 < hit.statVal1)
			{
				this.chargeSE = this.GetSeName(hit.statVal1);
			}
			if (0 < hit.statVal2)
			{
				this.attackSE = this.GetSeName(hit.statVal2);
			}
		}

		private string GetSeName(int seId)
		{
			if (seId <= 0)
			{
				return string.Empty;
			}
			int seGroup = seId / 10;
			int seNumber = seId % 10;
			return SoundManager.GetSeName(seGroup) + "_" + seNumber;
		}
	}

	/// <summary>
	/// Wraps one level's effect instance. Start creates it with sword_loop active, Charge enables
	/// sword_charge, End switches to sword_end and sets auto-destroy, and Destroy removes it
	/// outright.
	/// </summary>
	private class SwordEffect
	{
		private Transform loop;

		private Transform charge;

		private Transform end;

		private EffectController effect;

		private SwordEffect()
		{
		}

		public int effectId { get; private set; }

		public SwordEffect(int lv, int effectId)
		{
			this.effectId = effectId;
		}

		public int GetEffectIds()
		{
			return this.effectId;
		}

		public void Start(Transform t)
		{
			// Holds at most one instance; Destroy clears the reference so Start can create it
			// again.
			if (this.effect != null)
			{
				return;
			}
			this.effect = Singleton<EffectManager>.I.Create(this.effectId, t);
			if (this.effect == null)
			{
				return;
			}
			// Resets the local transform so the effect sits on the attach point at unit scale.
			this.effect.Parent = t;
			this.effect.LocalScale = Vector3.one;
			this.effect.LocalPosition = Vector3.zero;
			this.effect.LocalRotation = Quaternion.identity;
			this.effect.LocalScale = Vector3.one;
			this.effect.gameObject.SetActive(true);
			this.loop = this.effect.gameObject.transform.FindChild("sword_loop");
			if (this.loop != null)
			{
				this.loop.gameObject.SetActive(true);
			}
			this.charge = this.effect.gameObject.transform.FindChild("sword_charge");
			if (this.charge != null)
			{
				this.charge.gameObject.SetActive(false);
			}
			this.end = this.effect.gameObject.transform.FindChild("sword_end");
			if (this.end != null)
			{
				this.end.gameObject.SetActive(false);
			}
		}

		public void Charge(MonoBehaviour b)
		{
			if (this.effect == null)
			{
				return;
			}
			if (this.charge == null)
			{
				return;
			}
			if (this.loop == null)
			{
				return;
			}
			// Returns if the charge part is already showing.
			if (this.charge.gameObject.activeSelf)
			{
				return;
			}
			b.StartCoroutine(this.Charge());
		}

		/// <summary>
		/// Waits frame by frame until the loop part is active, then enables the charge part.
		/// </summary>
		private IEnumerator Charge()
		{
			while (!this.loop.gameObject.activeSelf)
			{
				yield return null;
			}
			this.charge.gameObject.SetActive(true);
			yield break;
		}

		public void End()
		{
			if (this.effect == null)
			{
				return;
			}
			if (this.loop != null)
			{
				this.loop.gameObject.SetActive(false);
			}
			if (this.charge != null)
			{
				this.charge.gameObject.SetActive(false);
			}
			if (this.end != null)
			{
				this.end.gameObject.SetActive(true);
			}
			// Removal is left to the effect's auto-destroy instead of destroying it here.
			this.effect.IsAutoDestroy = true;
		}

		public void Destroy()
		{
			// Destroys at once and clears the reference.
			Singleton<EffectManager>.I.Destroy(this.effect, true);
			this.effect = null;
		}
	}

	/// <summary>
	/// Data returned by GetEffectInfo.
	/// </summary>
	public class EffectInfo
	{
		public CharacterStatusLevelupParamUpChargeAttack status;

		public bool isHide;

		public int effectId;
	}
}
