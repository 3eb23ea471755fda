/*
 * Overkill variant of the hit score attack. Enemy hits and kills drop notes that carry gauge, and
 * a kill's score is scaled by a tier chosen from OverflowDamage as a percent of MaxHp. Setup
 * copies the per-stage magnification tiers and drop-size tiers from the quest data, turns the four
 * gauge rates from percents into factors, and spawns a playing-timer prefab. GetOverKillDamageData
 * picks the tier, and OnCharacterDeath applies its multiplier, effect, sound and number styling,
 * while the drop tiers decide how many notes fall and how large they are. Fever hides m_bar and
 * the not-fever label.
 */
using System.Collections.Generic;
using UnityEngine;
using Message;

public class UI_InGameOverkillHitScoreAttack : UI_InGameHitScoreAttack
{
	[SerializeField] private GameObject                             m_playingTimerRoot;
	[SerializeField] private GameObject                             m_bar;
	[SerializeField] private GameObject                             m_notFeverString;
	private                  UI_InGamePlayingTimer                  m_playingTimerUI;
	private List<QuestGenerateModel.ScoreAttackMagnificationInfo>   m_overkillInfo;
	private List<QuestGenerateModel.HitScoreAttackOverkillDropInfo> m_overkillDropInfo;

	private float m_addGaugeRateNormalHit;
	private float m_addGaugeRateNormalDestroy;
	private float m_addGaugeRateFeverHit;
	private float m_addGaugeRateFeverDestroy;

	public override void Setup(QuestGenerateModel.Param generate)
	{
		// base.Setup runs first; the rates below read m_info after it.
		base.Setup(generate);
		m_overkillInfo     = generate.scoreAttackMagnificationInfo;
		m_overkillDropInfo = generate.hitScoreAttackOverkillDropInfo;
		m_questGameType    = 16;
		// Rates are given as percents; e.g. addGaugeRateNormalHit 150 becomes 1.5.
		m_addGaugeRateNormalHit = (float)m_info.addGaugeRateNormalHit / 100.0f;
		m_addGaugeRateNormalDestroy = (float)m_info.addGaugeRateNormalDestroy / 100.0f;
		m_addGaugeRateFeverHit = (float)m_info.addGaugeRateFeverHit / 100.0f;
		m_addGaugeRateFeverDestroy = (float)m_info.addGaugeRateFeverDestroy / 100.0f;
		// The timer prefab is parented under m_playingTimerRoot with unit scale and zero offset,
		// then its digits are built.
		var timer = Resources.Load("UI/Prefabs/UI_InGameOverKillPlayingTimer") as GameObject;
		var spawnTimer = ((GameObject)Instantiate(timer));
		spawnTimer.transform.SetParent(m_playingTimerRoot.transform);
		spawnTimer.transform.localScale    = Vector3.one;
		spawnTimer.transform.localPosition = Vector3.zero;
		m_playingTimerUI = spawnTimer.GetComponent<UI_InGamePlayingTimer>();
		m_playingTimerUI.Setup();
	}

	public override void OnCharacterDamaged(Character chara, DamageData damage, int damageValue)
	{
		if (!chara.IsEnemy())
		{
			// 被ダメージ時の処理
			if (damage == null) return;
			
			// Slip damage and damage stopped by shield, barrier, parry or just guard do not lower
			// the gauge.
			if (!damage.IsSlipDamage && !damage.IsShield && !damage.IsBarrier && !damage.IsParry && !damage.IsJustGurd)
			{
				AddGauge(-Info.gaugeReduceDamaged);
			}
			
			return;
		}

		int scoreValue = 0;
		// For enemy hits, the gauge amount is GetScoreValue1_2 for this game type times the hit
		// rate of the current state; the note carries no score.
		int gaugeValue = CalcGaugeValueHit(chara.GetScoreValue1_2(m_questGameType), IsFever());
		DropNote(scoreValue, gaugeValue, chara.GetCenterPosition(), UnityEngine.Vector3.one);
		// The note count is clamped to 1..maxDropItemNum; one note was already dropped above, so
		// the loop adds sum - 1 empty ones.
		int sum = Mathf.Clamp(scoreValue / m_scoreUnit, 1, m_info.maxDropItemNum);

		// 大玉で指定した数を超えた場合は、小玉でドロップする
		int subValue = sum - 1;
		for (int i = 0; i < subValue; ++i)
		{
			DropNote(0, 0, chara.GetCenterPosition(), UnityEngine.Vector3.one);
		}
	}


	public override void OnCharacterDeath(Character chara)
	{
		// Without a matching tier the multiplier stays 1, and no effect, sound or styling is
		// applied.
		float scoreMagnification = 1.0f;
		// スコア倍率とエフェクト取得
		QuestGenerateModel.ScoreAttackMagnificationInfo.MagnificationInfo overkillDamageData = GetOverKillDamageData(chara);
		if (overkillDamageData != null)
		{
			scoreMagnification = overkillDamageData.Magnification;
			if(overkillDamageData.effectId > 0)
			{
				Singleton<EffectManager>.I.Create(overkillDamageData.effectId, chara.GetHpBarWorldPos(), chara.transform.rotation);				
			}
			if(!string.IsNullOrEmpty(overkillDamageData.seName))
			{
				Singleton<SoundManager>.I.PlaySplitSE(overkillDamageData.seName);
			}
		}
		bool isFever = IsFever();
		int scoreValue = m_model.TakeDestroyScore(chara, isFever, scoreMagnification);
		// A kill that yields no positive score shows no number and drops no notes.
		if (scoreValue <= 0) return;
		
		AddTimeScore addTimeScore = this.PlayAddScore(scoreValue, chara.GetCenterPosition());
		// Styling applies only when a tier matched; the colour lambda ignores its argument, so the
		// number keeps the tier colour throughout.
		if (addTimeScore != null && overkillDamageData != null)
		{
			// 色設定
			addTimeScore.GetColor = (float v) => new Color(overkillDamageData.numColorR, overkillDamageData.numColorG, overkillDamageData.numColorB);

			addTimeScore.paramScaleMin = 0.0f;
			addTimeScore.paramScaleMax = overkillDamageData.numScale;

			AddOverkillHitScore addHit = addTimeScore as AddOverkillHitScore;

			if (addHit != null)
			{
				// xyのオフセット
				addHit.PosOffset = new Vector4(overkillDamageData.numOffsetX, overkillDamageData.numOffsetY, 0, 0);
				
				// 拡大表示制御
				addHit.ScaleAnimationSecond = overkillDamageData.numAnimationSecond;
				
				// 表示制御
				addHit.DestroySecond = overkillDamageData.numDestroySecond;
			}
		}

		Vector3 dropNoteScale = Vector3.one;
		// Example: score 500, m_scoreUnit 100 and maxDropItemNum 10 give 5. List.Find returns the
		// first drop tier whose num is at most 5, so list order decides the tier. A match with num
		// 2 then sets the count to 500 / 2 = 250 and gives every note that tier's scale.
		int dropNoteCount = Mathf.Clamp(scoreValue / m_scoreUnit, 1, m_info.maxDropItemNum);
		QuestGenerateModel.HitScoreAttackOverkillDropInfo dropInfo = m_overkillDropInfo != null ? m_overkillDropInfo.Find(x => x.num <= dropNoteCount) : null;
		if (dropInfo != null)
		{
			dropNoteCount = scoreValue / dropInfo.num;
			dropNoteScale = new Vector3(dropInfo.scale, dropInfo.scale, dropInfo.scale);
		}

		// The first note carries the whole score and gauge; the loop from 1 adds the remaining
		// scoreless notes.
		int gaugeValue = CalcGaugeValueDestroy(chara.GetScoreValue2(), isFever);
		DropNote(scoreValue, gaugeValue, chara.GetCenterPosition(), dropNoteScale);
		// 一つ分は引数にスコアが入っているオブジェクト
		for (int i = 1; i < dropNoteCount; ++i)
		{
			DropNote(0, 0, chara.GetCenterPosition(),dropNoteScale);
		}
	}
	
	/// <summary>
	/// Multiplies by the fever or normal hit rate; e.g. 40 at rate 1.5 gives 60 through Util.Ftoi.
	/// </summary>
	public int CalcGaugeValueHit(int gaugeVal, bool IsFever)
	{
		if (IsFever)
		{
			return Util.Ftoi(gaugeVal * m_addGaugeRateFeverHit);
		}
		return Util.Ftoi(gaugeVal * m_addGaugeRateNormalHit);
	}
	public int CalcGaugeValueDestroy(int gaugeVal, bool IsFever)
	{
		if (IsFever)
		{
			return Util.Ftoi(gaugeVal * m_addGaugeRateFeverDestroy);
		}
		return Util.Ftoi(gaugeVal * m_addGaugeRateNormalDestroy);
	}
	
	protected QuestGenerateModel.ScoreAttackMagnificationInfo.MagnificationInfo GetOverKillDamageData(Character chara)
	{
		// Tiers are chosen per stage; with no entry for the current stage, kills get no overkill
		// tier.
		QuestGenerateModel.ScoreAttackMagnificationInfo info = m_overkillInfo != null ? m_overkillInfo.Find(x => x.stageId == Singleton<InGameManager>.I.currentStageId) : null;
		if (info == null) return null;

		QuestGenerateModel.ScoreAttackMagnificationInfo.MagnificationInfo data = null;
		// Example: OverflowDamage 500 on MaxHp 1000 gives 50, and the first entry in the fever or
		// normal list whose val is at most 50 wins, so entry order decides the tier.
		int overflowDamageRatio = Util.Ftoi((float)chara.OverflowDamage / (float)chara.MaxHp * 100.0f);
		if (IsFever())
		{
			data = info.feverOverkill.Find(x => x.val <= overflowDamageRatio);
		}
		else
		{
			data = info.normalOverkill.Find(x => x.val <= overflowDamageRatio);
		}

		return data;
	}
	
#region Common
	/// <summary>
	/// Adds every effect and sound named by any tier of any stage, in both the normal and fever
	/// lists, so they can be loaded before play.
	/// </summary>
	public override List<string> GetPreloadPaths()
	{
		List<string> ret = base.GetPreloadPaths();

		if (null == m_overkillInfo)
		{
			return ret;
		}
		
		foreach (var info in m_overkillInfo)
		{
			foreach (var node in info.normalOverkill)
			{
				if (0 < node.effectId)
				{
					ret.Add(AssetModel.Effect.GetAssetPath(node.effectId));
				}
				if (false == string.IsNullOrEmpty(node.seName))
				{
					ret.Add(AssetModel.Sound.GetAssetPath(node.seName));
				}
			}
			foreach (var node in info.feverOverkill)
			{
				if (0 < node.effectId)
				{
					ret.Add(AssetModel.Effect.GetAssetPath(node.effectId));
				}
				if (false == string.IsNullOrEmpty(node.seName))
				{
					ret.Add(AssetModel.Sound.GetAssetPath(node.seName));
				}
			}
		}
		return ret;
	}
	/// <summary>
	/// Hides the bar and the not-fever label during fever; EndFever shows them again.
	/// </summary>
	public override void StartFever()
	{
		base.StartFever();
		m_notFeverString.TrySetActive(false);
		m_bar.TrySetActive(false);
	}

	public override void EndFever()
	{
		base.EndFever();
		m_notFeverString.TrySetActive(true);
		m_bar.TrySetActive(true);
	}

	public override void OnUpdateTime()
	{
		base.OnUpdateTime();
		UpdateTimer();
	}

	private void UpdateTimer()
	{
		// While a dialog is open outside coop play, or once the mission has finished, the whole
		// rootObj is hidden.
		bool is_coop =  Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable() && !is_coop)
		{
			this.rootObj.gameObject.TrySetActive(false);
			return;
		}

		if (Singleton<InGameManager>.I.IsMissionFinished())
		{
			this.rootObj.gameObject.TrySetActive(false);
			return;
		}

		// A negative playingTimer leaves the root as it was and the digits unchanged.
		if (null != m_playingTimerUI && Singleton<InGameManager>.I.playingTimer >= 0.0f)
		{
			this.rootObj.gameObject.TrySetActive(true);
			m_playingTimerUI.UpdateTimer();
		}
	}
#endregion
}
