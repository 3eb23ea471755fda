/*
 * Counts a player's non-action-skill hits and starts the MentalUpsage status on the owner once a
 * hit threshold is reached. Init loads the thresholds from the global per-weapon, per-job data,
 * with any passive-skill overrides applied. Each OnHitAttack goes through updateAtkHitCount,
 * GetNeedHitCount and GetReduceComboCount, and then SetupMentalUpsage compares the count with the
 * reduced threshold. Glove users get one threshold per status level and can trigger the status
 * again while it is active. Other weapons use only the first threshold, and hits made during the
 * status reset the count instead.
 */
using System;
using System.Collections.Generic;
using static Refer;
using UnityEngine;

/// <summary>
/// 集中モードのパラメータ
/// </summary>
public class MentalUpsageParam
{
	private Player			owner;							// 操作キャラクター
	/// <summary>
	/// Reset to 0 whenever the status starts, cannot level up, or is already active for non-glove
	/// weapons.
	/// </summary>
	private int				attack_hit_count;					// 集中モードに移行するための累計ヒット数
	/// <summary>
	/// WeaponType minus 1; a negative value turns off hit counting entirely.
	/// </summary>
	private int				weaponIndex = -1;					// 武器種
	/// <summary>
	/// Index 0 is the base threshold; for gloves, index n is the threshold used at buff level n.
	/// </summary>
	private int[]			attack_hit_count_max =new int[5];	// 集中モードに移行する累計ヒット数最大値

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="player"></param>
	public void Init(Player player)
	{
		owner                    = player;
		// 集中モードに移行するための累計ヒット数の初期化
		attack_hit_count         = 0;
		// Init must run before any other instance method, because they all use owner.
		weaponIndex              = (int)owner.unit.Card.WeaponType-1;

		UserInfoModel.MentalUpsageJobData data = GetMentalUpsageData(owner);
		if (data != null)
		{
			// Gloves copy every threshold level, while other weapons keep only the first.
			if (owner.IsGlove)
			{
				for (int i = 0; i < data.ahc.Count; i++)
				{
					attack_hit_count_max[i] = data.ahc[i];
				}
			}
			else if (0 < data.ahc.Count)
			{
				attack_hit_count_max[0] = data.ahc[0];
			}
		}

	}

	/// <summary>
	/// お守りから集中モードのデータを取得
	/// </summary>
	/// <param name="p"></param>
	/// <returns></returns>
	public static UserInfoModel.MentalUpsageJobData GetMentalUpsageData(Player p)
	{
		int jobIndex = -1;
		int weaponIndex = -1;
		// Any missing link in the unit, card or advanced-job chain means there is no data, and
		// null is returned.
		if (p == null || p.unit == null || p.unit.Card == null || p.unit.Card.advancedJobInfo == null)
		{
			return null;
		}

		jobIndex = p.unit.Card.advancedJobInfo.styleLevel;
		weaponIndex = (int)p.unit.Card.WeaponType - 1;

		// Indexed first by weapon index, then by styleLevel as the job index; indices outside
		// range return null.
		List<UserInfoModel.MentalUpsageInfo> data = Singleton<GlobalDataManager>.I.m_Player.info.comboCharge;
		if (data == null || weaponIndex < 0 || weaponIndex >= data.Count)
		{
			return null;
		}
		if (data[weaponIndex] == null || jobIndex < 0 || jobIndex >= data[weaponIndex].jobData.Count)
		{
			return null;
		}
		// The overrides below are written into the object that DeepCopy returns, not into the
		// stored list entry.
		UserInfoModel.MentalUpsageJobData ret = data[weaponIndex].jobData[jobIndex].DeepCopy();

		//変更情報の反映
		PassiveSkill pSkill = p.GetPassiveSkill(Refer.PassiveSkillCategory.MentalUpsageParamChange);
		// Overrides apply only from job index 1 upward; job index 0 always keeps the base data.
		if (pSkill != null && jobIndex >= 1)
		{
			PassiveSkill.MentalUpsageParamChangeParam param = pSkill.GetMentalUpsageParamChangeParam();

			UserInfoModel.MentalUpsageJobData pdata = param.jobData[0];
			// The threshold list is replaced by the override's list, and its count sets how many
			// parameter levels the loop below visits.
			ret.ahc = pdata.ahc;
			for (int k = 0; k < pdata.ahc.Count; k++)
			{
				//一括指定
				if (pdata.param[0].atkUpRate != float.MinValue)
				{
					// float.MinValue means "not set". The check looks only at level 0, so one
					// setting there switches the value on for every level.
					ret.param[k].atkUpRate = pdata.param[k].atkUpRate;
				}
				if (pdata.param[0].defUpRate != float.MinValue)
				{
					ret.param[k].defUpRate = pdata.param[k].defUpRate;
				}
				if (pdata.param[0].hitUpRate != float.MinValue)
				{
					ret.param[k].hitUpRate = pdata.param[k].hitUpRate;
				}
				for (int i = 0; i < pdata.param[k].elementAttackDamageUpRate.Length; i++)
				{
					//個別指定
					float updaterate = pdata.param[k].elementAttackDamageUpRate[i];
					// Element rates are checked one entry at a time, so only the elements that are
					// set are replaced.
					if (updaterate != float.MinValue)
					{
						ret.param[k].elementAttackDamageUpRate[i] = updaterate;
					}
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// 集中モード可能か
	/// </summary>
	/// <returns></returns>
	public bool IsEnableMentalUpsage()
	{
		// A first threshold of 0, which is the value when no data was found, disables the mode.
		return (attack_hit_count_max[0] > 0);
	}

	/// <summary>
	/// 集中モードの発動中か
	/// </summary>
	/// <returns>集中モードの発動中はtrue、 FALSEを返す</returns>
	public bool IsMentalUpsage()
	{
		CharacterStatusMentalUpsage mentalUpsage = null;
		// Presence of the status alone counts as active, whatever its level.
		mentalUpsage = owner.GetStatus(Status.MentalUpsage) as CharacterStatusMentalUpsage;
		if (mentalUpsage != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 攻撃ヒット時の集中モード判定
	/// </summary>
	/// <param name="skillId"></param>
	public void OnHitAttack(int skillId)
	{
		if (weaponIndex >= 0)
		{
			// Action-skill hits never count toward the threshold.
			if (!owner.IsActionSkill(skillId))
			{
				this.updateAtkHitCount();
			}
		}
	}

	private void updateAtkHitCount()
	{
		if (weaponIndex >= 0)
		{
			
			attack_hit_count++;
			if (owner.IsGlove)
			{
				CharacterStatusMentalUpsage mentalUpsage = owner.GetStatus(Status.MentalUpsage) as CharacterStatusMentalUpsage;
				// While the status is inactive the level is 0 and levelling up is allowed, so the
				// base threshold applies.
				int buffLevel = 0;
				bool canLevelUp = true;
				if (mentalUpsage != null)
				{
					buffLevel = mentalUpsage.buffLevel;
					canLevelUp = mentalUpsage.CanLevelUp();
				}
				if (canLevelUp)
				{
					//累計ヒット数
					int atkHitCountMax = GetNeedHitCount(buffLevel);
					SetupMentalUpsage(atkHitCountMax);
				}
				else
				{
					// At the top level the hit count is discarded, so hits cannot pile up toward a
					// level that does not exist.
					ResetMentalUpSageAtkHitCount();
				}
			}
			else
			{
				// Non-glove weapons cannot re-trigger while active, so hits during the status
				// reset the count.
				if (IsMentalUpsage())
				{
					ResetMentalUpSageAtkHitCount();
				}
				else
				{
					int atkHitCountMax = GetNeedHitCount(0);
					SetupMentalUpsage(atkHitCountMax);
				}
			}
		}
	}

	/// <summary>
	/// 集中モードの累計ヒット数を取得する
	/// </summary>
	/// <returns></returns>
	public int GetNeedHitCount(int maxCountIndex)
	{
		// The index must be within the five-slot threshold array.
		int count    = attack_hit_count_max[maxCountIndex];
		int reduce   = GetReduceComboCount(count);
		int ret      = count - reduce;
		// The result is never below 1: a threshold of 20 with a reduction of 25 gives 1.
		if (ret < 1)
		{
			ret = 1;
		}
		return ret;
	}

	/// <summary>
	/// コンボによるゲージ減少計算
	/// </summary>
	/// <param name="needCount">必要コンボ数</param>
	/// <returns>減った値</returns>
	private int GetReduceComboCount(int needCount)
	{
		int ret       = 0;					//戻り値用
		int reduceVal = 0;					//追加減少分
		float reduceRate = 0.0f;		//追加減少比率

		// Flat reductions are the owner's base value plus the comboChargeReduce of each
		// status-rate condition that currently holds.
		ret       += owner.ReduceComboChargeNum;

		//ステータスによる評価
		for (int i = 0; i < owner.passiveSkillStatusRateConditions.Count; i++)
		{
			var checkParam = owner.passiveSkillStatusRateConditions[i];
			if (checkParam.IsEffective(owner))
			{
				ret += checkParam.comboChargeReduce;
				reduceRate += checkParam.comboChargeCutRate;
			}
		}

		//追加分
		if (needCount <= ret || reduceRate == 0.0f)
		{
			// Rate reductions apply only to what remains after the flat reduction, and only when
			// some rate is set.
			return ret;
		}

		//減少割合
		int fpowerfix = 1000;
		// The rate is scaled to thousandths so the reduction uses integer math: need 20, flat 2
		// and rate 0.25 give 250, then 18 × 250 / 1000 = 4, for a total of 6 and a threshold of
		// 14.
		int increaseRate = Mathf.CeilToInt(reduceRate * fpowerfix);
		reduceVal = Mathf.FloorToInt((needCount - ret) * increaseRate);
		reduceVal /= fpowerfix;

		return ret + reduceVal;
	}


	/// <summary>
	/// 集中モードを開始する処理
	/// </summary>
	/// <param name="ahcm">ヒット数</param>
	public  void SetupMentalUpsage(int ahcm)
	{
		// When the status is blocked, the count is kept, so a later unblocked hit can trigger at
		// once.
		if(owner.IsBlockStatus(Status.MentalUpsage))
		{
			return;
		}
		// 集中モード発動
		if (ahcm <= attack_hit_count)
		{
			// Builds the status object through the owner; it is applied only after the block check
			// below.
			CharacterStatus ret = owner.SetupMentalUpsage(null);
			// If a good-status block rejects it, nothing is applied and the hit count is not
			// reset.
			if(owner.BlockGoodStatus( ret ))
			{
				return;
			}

			owner.SetStatusList(ret);
			// The count is reset only after the status has been applied.
			ResetMentalUpSageAtkHitCount();
		}
	}

	public int GetAtkHitCount()
	{
		return attack_hit_count;
	}

	/// <summary>
	/// 集中モードの累計ヒット数をリセット
	/// </summary>
	public void ResetMentalUpSageAtkHitCount()
	{
		attack_hit_count = 0;
	}
}
