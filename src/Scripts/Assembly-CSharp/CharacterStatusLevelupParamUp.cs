/*
 * Tracks a level and an experience counter for a parameter-up status. Each level's settings are
 * read from the hit entries that follow the status's own hit in its attack's hit list.
 * InitializeConditions builds the level list and applies level 0. Subclasses call AddExp; when a
 * level's needLevelUpExp is reached, ExecLevelUp applies the next level's settings and runs
 * OnLevelUp, and in synchronized co-op the original or standalone owner broadcasts the new level.
 * Remote copies gather no experience and take the level from OnCoopEvent instead. The static
 * AddLoad methods walk the same hit layout on quest data to collect effect ids and sound names for
 * preloading.
 */
using System;
using System.Collections.Generic;

public abstract class CharacterStatusLevelupParamUp : CharacterStatusParamUp
{
	/// <summary>
	/// Index into levelSettingDatas of the active level.
	/// </summary>
	private int currentLv;

	/// <summary>
	/// Experience gathered toward the next level; reset to 0 on every level change.
	/// </summary>
	private int currentExp;

	/// <summary>
	/// Holds maxLv read from the owning hit's num0; null until InitializeConditions assigns it.
	/// </summary>
	private CharacterStatusLevelupParamUp.BuffSettingData buffSettingData;

	/// <summary>
	/// One entry per level in ascending order, filled by CreateLevelSettingDatas; it can hold fewer
	/// than MaxLv entries when the hit list runs out.
	/// </summary>
	protected List<CharacterStatusLevelupParamUp.LevelSettingData> levelSettingDatas = new List<CharacterStatusLevelupParamUp.LevelSettingData>();

	protected int CurrentLv
	{
		get
		{
			return this.currentLv;
		}
	}

	protected int MaxLv
	{
		get
		{
			return this.buffSettingData.maxLv;
		}
	}

	public override void Setup(Character owner, AttackTable.HitData hit)
	{
		base.Setup(owner, hit);
	}

	protected override void InitializeConditions()
	{
		// maxLv stays 0 when hit.num0 is not positive; then no levels are built, and AddExp and
		// ExecLevelUp return at once.
		this.buffSettingData = new CharacterStatusLevelupParamUp.BuffSettingData(this.hit);
		// Clearing first keeps repeated initialization from appending a second set of levels.
		this.levelSettingDatas.Clear();
		this.CreateLevelSettingDatas();
		this.currentLv = 0;
		this.currentExp = 0;
		// Null when no level entries were built, in which case no conditions are applied.
		CharacterStatusLevelupParamUp.LevelSettingData levelSettingData = this.GetLevelSettingData(this.currentLv);
		if (levelSettingData == null)
		{
			return;
		}
		this.SetupConditions(levelSettingData);
	}

	/// <summary>
	/// Override point for subclasses to parse extra per-level fields from the same hit; a null
	/// result adds nothing and leaves the cursor on the same hit.
	/// </summary>
	protected virtual CharacterStatusLevelupParamUp.LevelSettingData CreateLevelSettingData(AttackTable.HitData data)
	{
		return new CharacterStatusLevelupParamUp.LevelSettingData(data);
	}

	private void CreateLevelSettingDatas()
	{
		// Level entries come from the hit list of the attack named by the owning hit's attackId.
		List<AttackTable.HitData> hitDatas = AttackTable.Datas[this.hit.attackId].hitDatas;
		if (hitDatas == null)
		{
			return;
		}
		// Each level block is one level hit followed by paramUpDataNum parameter hits, and the
		// cursor skips the whole block. Example: with orderId 2 and paramUpDataNum 1, levels are
		// read at indices 3, 5 and 7.
		int hitIndex = this.hit.orderId + 1;
		for (int i = 0; i < this.MaxLv; i++)
		{
			// When the list is shorter than the layout expects, the remaining iterations add
			// nothing.
			if (hitDatas.Count > hitIndex)
			{
				AttackTable.HitData data = hitDatas[hitIndex];
				CharacterStatusLevelupParamUp.LevelSettingData levelSettingData = this.CreateLevelSettingData(data);
				if (levelSettingData != null)
				{
					this.levelSettingDatas.Add(levelSettingData);
					hitIndex += levelSettingData.paramUpDataNum + 1;
				}
			}
		}
	}

	/// <summary>
	/// Returns null for a negative level or one past the built list, so callers can probe without
	/// their own range checks.
	/// </summary>
	protected CharacterStatusLevelupParamUp.LevelSettingData GetLevelSettingData(int lv)
	{
		if (lv < 0)
		{
			return null;
		}
		if (this.levelSettingDatas.Count <= lv)
		{
			return null;
		}
		return this.levelSettingDatas[lv];
	}

	/// <summary>
	/// -1 means the level has no settings entry.
	/// </summary>
	protected int GetEffectId(int lv)
	{
		CharacterStatusLevelupParamUp.LevelSettingData levelSettingData = this.GetLevelSettingData(lv);
		if (levelSettingData == null)
		{
			return -1;
		}
		return levelSettingData.effectId;
	}

	protected void AddExp()
	{
		// In co-op, a copy of another player's character gathers no experience; its level arrives
		// through OnCoopEvent.
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && this.owner != null && !this.owner.IsOriginal && !this.owner.IsStandalone)
		{
			return;
		}
		// At the top level experience stops. Example: maxLv 3 gives levels 0 to 2, and at
		// currentLv 2 this returns.
		if (this.buffSettingData.maxLv - 1 <= this.currentLv)
		{
			return;
		}
		this.currentExp++;
		// The threshold comes from the current level's entry, so each level can require a
		// different count.
		CharacterStatusLevelupParamUp.LevelSettingData levelSettingData = this.GetLevelSettingData(this.currentLv);
		if (levelSettingData.needLevelUpExp <= this.currentExp)
		{
			this.ExecLevelUp(this.currentLv + 1);
		}
	}

	protected virtual void ExecLevelUp(int level)
	{
		// Accepts only levels 0 to maxLv - 1 and never moves down; an equal level re-applies its
		// settings and resets experience.
		if (this.buffSettingData.maxLv <= level)
		{
			return;
		}
		if (level < this.currentLv)
		{
			return;
		}
		CharacterStatusLevelupParamUp.LevelSettingData levelSettingData = this.GetLevelSettingData(level);
		if (levelSettingData == null)
		{
			return;
		}
		this.currentLv = level;
		this.currentExp = 0;
		this.SetupConditions(levelSettingData);
		this.OnLevelUp(this.currentLv);
		if (CoopManager.IsSynchronize)
		{
			// Only the authoritative instance broadcasts, and receivers apply the level through
			// OnCoopEvent.
			if (this.owner.IsOriginal || this.owner.IsStandalone)
			{
				Coop_Model_LevelupBullet coop_Model_LevelupBullet = new Coop_Model_LevelupBullet(this.owner, this.GetStatusId());
				coop_Model_LevelupBullet.currentLevel = this.currentLv;
				coop_Model_LevelupBullet.bulletIndex = 0;
				coop_Model_LevelupBullet.bulletId = 0;
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_LevelupBullet>(coop_Model_LevelupBullet, true, null);
			}
		}
	}

	/// <summary>
	/// Returns true only after applying a level-up packet on a remote copy during co-op. It returns
	/// false outside co-op, for other packet types, or when the owner is original or standalone.
	/// </summary>
	public override bool OnCoopEvent(Coop_Model_CharacterStatusEvent model)
	{
		if (!Singleton<CoopManager>.IsValid() || !Singleton<CoopManager>.I.IsCoop)
		{
			return false;
		}
		Coop_Model_LevelupBullet coop_Model_LevelupBullet = model as Coop_Model_LevelupBullet;
		if (coop_Model_LevelupBullet == null)
		{
			return false;
		}
		if (this.owner.IsOriginal || this.owner.IsStandalone)
		{
			return false;
		}
		this.ExecLevelUp(coop_Model_LevelupBullet.currentLevel);
		return true;
	}

	protected virtual void OnLevelUp(int lv)
	{
		// Reads CurrentLv rather than lv; ExecLevelUp sets currentLv before calling this, so both
		// agree there.
		CharacterStatusLevelupParamUp.LevelSettingData levelSettingData = this.GetLevelSettingData(this.CurrentLv);
		if (levelSettingData != null && !string.IsNullOrEmpty(levelSettingData.levelUpSe))
		{
			Singleton<SoundManager>.I.PlaySplitSE(levelSettingData.levelUpSe, false, 0f, false, false, -1f);
		}
	}

	/// <summary>
	/// Mirrors CreateLevelSettingDatas on quest data; only positive effect ids are added, and
	/// duplicates are not filtered.
	/// </summary>
	public static void AddLoadEffectIds(QuestGenerateModel.Attack.HitInfo hitInfo, List<QuestGenerateModel.Attack.HitInfo> hits, List<int> ids)
	{
		CharacterStatusLevelupParamUp.BuffSettingData buffSettingData = new CharacterStatusLevelupParamUp.BuffSettingData(hitInfo);
		int hitIndex = hitInfo.orderId + 1;
		for (int i = 0; i < buffSettingData.maxLv; i++)
		{
			if (hits.Count > hitIndex)
			{
				QuestGenerateModel.Attack.HitInfo data = hits[hitIndex];
				CharacterStatusLevelupParamUp.LevelSettingData levelSettingData = new CharacterStatusLevelupParamUp.LevelSettingData(data);
				if (levelSettingData != null)
				{
					if (0 < levelSettingData.effectId)
					{
						ids.Add(levelSettingData.effectId);
					}
					hitIndex += levelSettingData.paramUpDataNum + 1;
				}
			}
		}
	}

	/// <summary>
	/// Same walk as AddLoadEffectIds, collecting non-empty level-up sound names.
	/// </summary>
	public static void AddLoadSeNames(QuestGenerateModel.Attack.HitInfo hitInfo, List<QuestGenerateModel.Attack.HitInfo> hits, List<string> ses)
	{
		CharacterStatusLevelupParamUp.BuffSettingData buffSettingData = new CharacterStatusLevelupParamUp.BuffSettingData(hitInfo);
		int hitIndex = hitInfo.orderId + 1;
		for (int i = 0; i < buffSettingData.maxLv; i++)
		{
			if (hits.Count > hitIndex)
			{
				QuestGenerateModel.Attack.HitInfo data = hits[hitIndex];
				CharacterStatusLevelupParamUp.LevelSettingData levelSettingData = new CharacterStatusLevelupParamUp.LevelSettingData(data);
				if (levelSettingData != null)
				{
					if (!string.IsNullOrEmpty(levelSettingData.levelUpSe))
					{
						ses.Add(levelSettingData.levelUpSe);
					}
					hitIndex += levelSettingData.paramUpDataNum + 1;
				}
			}
		}
	}

	/// <summary>
	/// Settings read from the owning hit itself rather than from the level hits.
	/// </summary>
	protected class BuffSettingData
	{
		public int maxLv;

		public BuffSettingData(AttackTable.HitData hit)
		{
			if (0 < hit.num0)
			{
				this.maxLv = hit.num0;
			}
		}

		public BuffSettingData(QuestGenerateModel.Attack.HitInfo hit)
		{
			if (0 < hit.num0)
			{
				this.maxLv = hit.num0;
			}
		}
	}

	/// <summary>
	/// One level's settings from its level hit: num1 is the experience needed to leave the level,
	/// num2 the effect id, and statVal1 the encoded level-up sound.
	/// </summary>
	protected class LevelSettingData : CharacterStatusParamUp.SettingData
	{
		public int needLevelUpExp;

		public int effectId;

		public string levelUpSe;

		public LevelSettingData(AttackTable.HitData hit) : base(hit)
		{
			this.needLevelUpExp = hit.num1;
			this.effectId = hit.num2;
			this.levelUpSe = this.GetLevelSeName(hit.statVal1);
		}

		public LevelSettingData(QuestGenerateModel.Attack.HitInfo hit) : base(hit)
		{
			this.needLevelUpExp = hit.num1;
			this.effectId = hit.num2;
			this.levelUpSe = this.GetLevelSeName(hit.statVal1);
		}

		/// <summary>
		/// Splits the id into a group and a last digit: 123 gives group 12 and number 3, producing
		/// the group's name from SoundManager plus "_3". Non-positive ids give an empty string,
		/// which callers treat as no sound.
		/// </summary>
		private string GetLevelSeName(int seId)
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
}
