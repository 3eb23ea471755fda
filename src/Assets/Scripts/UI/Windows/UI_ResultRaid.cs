/*
 * Plays the raid quest result sequence. A window slides in, then the party's damage drains the
 * boss HP bar, rolling over to the next boss when damage exceeds what is left. Score rows and
 * bonus multipliers count up a sum, and the cumulative total gauge fills toward reward thresholds,
 * showing each reward it crosses. Init stores the result, GetPreLoadPaths lists what to load, and
 * Open binds the loaded assets and starts OpenImp, which drives every stage and calls the close
 * callback after OK. Stages chain through iTween tweens named "iTweenSkipOK" whose completion
 * callbacks release counters or flags that the coroutines poll each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_ResultRaid : MonoBehaviour
{
	/// <summary>
	/// Serialized group of widgets for one boss's icon, level and HP; each setter skips widgets
	/// left unassigned in the inspector.
	/// </summary>
	[Serializable]
	public class UI_RaidBossStatus
	{
		public GameObject root;

		public UITexture m_BossIcon;

		public UISlider m_BossHpBar;

		public UILabel m_BossMaxHpLabel;

		public UILabel m_BossCurrentHpLabel;

		public UILabel m_BossLevelLabel;

		/// <summary>
		/// Shows HpBefore rather than the post-damage HP, so DownBossHp can animate the bar down
		/// from there. The level label is the localized level prefix followed by the number.
		/// </summary>
		public void Setup(QuestCompleteModel.RaidAchieveRewards.RaidBossData param)
		{
			SetHp(param.HpBefore, param.HpMax);
			SetIcon(param.iconTex);
			if (m_BossLevelLabel != null)
			{
				m_BossLevelLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + param.level.ToString();
			}
		}

		public void SetIcon(Texture2D tex)
		{
			if (!(tex == null) && !(m_BossIcon == null))
			{
				m_BossIcon.mainTexture = tex;
				// Keeps the texture's aspect ratio by fixing the widget height and deriving its
				// width. A 256x128 texture on a 100-high widget gives width 100*256/128 = 200;
				// multiplying first keeps integer division from truncating the ratio.
				m_BossIcon.width = m_BossIcon.height * tex.width / tex.height;
			}
		}

		public void SetHp(long currentHp, long MaxHp)
		{
			// A zero or negative maximum would divide by zero or invert the ratio, so the bar and
			// both labels are zeroed instead.
			if (MaxHp <= 0L)
			{
				SetHpSlider(0f);
				SetHpLabel(0L, 0L);
				return;
			}
			SetHpSlider((float)currentHp / (float)MaxHp);
			SetHpLabel(currentHp, MaxHp);
		}

		public void SetHpSlider(float val)
		{
			if (!(m_BossHpBar == null))
			{
				m_BossHpBar.value = val;
			}
		}

		/// <summary>
		/// The -1 default means leave the max label as it is; any MaxHp of 0 or more is written.
		/// "#,0" adds group separators, e.g. 1234567 becomes "1,234,567" in cultures that use
		/// commas.
		/// </summary>
		public void SetHpLabel(long currentHp, long MaxHp = -1L)
		{
			if (m_BossCurrentHpLabel != null)
			{
				m_BossCurrentHpLabel.text = currentHp.ToString("#,0");
			}
			if (m_BossMaxHpLabel != null && MaxHp > -1)
			{
				m_BossMaxHpLabel.text = MaxHp.ToString("#,0");
			}
		}
	}

	/// <summary>
	/// One row of the bonus multiplier list; OpenImp fills rows in order, one for each
	/// getPointRates entry.
	/// </summary>
	[Serializable]
	public class UI_RaidBonusRate
	{
		public GameObject root;

		public UILabel rateNameLabel;

		public UILabel cofValLabel;
	}

	private enum SkipMode
	{
		Default
	}

	/// <summary>
	/// GetTitleTexturePath joins this prefix with the theme name and ".png".
	/// </summary>
	private const string PATH_LOGO = "TexturesDL/Quest/GameTypeRaid/Logo/title_";

	private const string PATH_SCORE_ITEM = "UI/Prefabs/UI_ResultRaidScoreItem";

	/// <summary>
	/// The damage and dead effects use the same id, so Open instantiates two separate copies of one
	/// loaded asset.
	/// </summary>
	private const int DAMAGE_EFFECT_ID = 11946;

	private const int DEAD_EFFECT_ID = 11946;

	private const string DAMAGE_SE_NAME = "dl_raid_result_damage";

	private const string DEAD_SE_NAME = "dl_raid_result_damage";

	/// <summary>
	/// Starts as an empty object so GetPreLoadPaths has something to read before Init; Init
	/// replaces it with the raid part of the quest result.
	/// </summary>
	private QuestCompleteModel.RaidAchieveRewards m_Result = new QuestCompleteModel.RaidAchieveRewards();

	private SkipMode skip_mode;

	/// <summary>
	/// Set by a background tap. While true, OpenImp drops waits and effects and tweens finish at
	/// once. It is cleared at stage boundaries, so one tap fast-forwards only the stage in
	/// progress.
	/// </summary>
	private bool auto_skip;

	/// <summary>
	/// Stored by OpenImp and invoked by Close.
	/// </summary>
	private System.Action m_OnClose;

	[SerializeField]
	private GameObject m_WindowBase;

	[SerializeField]
	private GameObject m_DamageWindow;

	[SerializeField]
	private GameObject m_ScoreWindow;

	[SerializeField]
	private UITexture m_TextureLogo;

	[SerializeField]
	private UILabel m_QuestNameLabel;

	[SerializeField]
	private UILabel m_PartyDamageLabel;

	[SerializeField]
	private UI_ResultRaid.UI_RaidBossStatus m_BossStatusUI;

	[SerializeField]
	private GameObject m_RootDamageEffect;

	[SerializeField]
	private GameObject m_RootDeadEffect;

	/// <summary>
	/// Instances created in Open under their root objects and left inactive until OpenImp or
	/// ShowNextBoss enables them.
	/// </summary>
	private GameObject damageEffect;

	private GameObject deadEffect;

	[SerializeField]
	private GameObject m_RootScoreRecord;

	[SerializeField]
	private GameObject m_RootBonusRate;

	[SerializeField]
	private List<UI_ResultRaid.UI_RaidBonusRate> bonusRateUI;

	[SerializeField]
	private GameObject m_RootSumScore;

	[SerializeField]
	private UILabel m_LabelSumScore;

	[SerializeField]
	private UILabel m_LabelSumScoreHead;

	[SerializeField]
	private UILabel m_LabelSumScoreUnit;

	[SerializeField]
	private GameObject m_RootTotal;

	[SerializeField]
	private UILabel m_LabelTotalScore;

	[SerializeField]
	private UILabel m_LabelTotalScoreUnit;

	[SerializeField]
	private UISlider m_SliderTotalScore;

	[SerializeField]
	private UILabel m_LabelNextVal;

	[SerializeField]
	private UILabel m_LabelNoNextVal;

	[SerializeField]
	private UI_PresentIcon m_TotalRewardIcon;

	[SerializeField]
	private GameObject m_RootRewardItem;

	[SerializeField]
	private UILabel m_TotalRewardNumLabel;

	[SerializeField]
	private UIButton m_ButtonOK;

	/// <summary>
	/// OpenImp polls this after showing the OK button; startClose clears it, ending the sequence.
	/// </summary>
	private bool wait_close = true;

	/// <summary>
	/// Boss whose HP is on screen: the first boss after Init, then each next one as ShowNextBoss
	/// advances.
	/// </summary>
	private QuestCompleteModel.RaidAchieveRewards.RaidBossData currentBoss;

	/// <summary>
	/// Set true by UpTotalScore and UpdateTotalScore and cleared only by the final, non-threshold
	/// branch of OnCompleteTotalCountUp. Because reward steps continue in coroutines OpenImp does
	/// not wait on, this flag is what holds back the OK button until the last segment ends.
	/// </summary>
	private bool waitStep;

	/// <summary>
	/// Index into getRewards of the next threshold to reach; ShowBorderOverScore advances it after
	/// each reward is shown.
	/// </summary>
	private int idxAchieveScore;

	/// <summary>
	/// Total score currently shown on the gauge; starts at fromScore.
	/// </summary>
	private int m_NowCountValue;

	/// <summary>
	/// Tick counter shared by the HP, sum and total update callbacks; the count sound plays on
	/// every second tick to halve the sound rate.
	/// </summary>
	private int m_CountSE;

	/// <summary>
	/// Position of currentBoss in raidBosses.
	/// </summary>
	private int bossIndex;

	/// <summary>
	/// Reads theme and boss data from m_Result, so it gives the real logo and icons only after
	/// Init. The Contains checks keep the effect and sound paths from being listed twice.
	/// </summary>
	public List<string> GetPreLoadPaths()
	{
		List<string> paths = new List<string>();
		paths.Add(AssetModel.Effect.GetAssetPath(11946));
		paths.Add(AssetModel.Sound.GetAssetPath("dl_raid_result_damage"));
		if (!paths.Contains(AssetModel.Sound.GetAssetPath("dl_raid_result_damage")))
		{
			paths.Add(AssetModel.Sound.GetAssetPath("dl_raid_result_damage"));
		}
		if (!paths.Contains(AssetModel.Effect.GetAssetPath(11946)))
		{
			paths.Add(AssetModel.Effect.GetAssetPath(11946));
		}
		if (m_Result != null)
		{
			paths.Add(GetTitleTexturePath(m_Result.theme));
			if (m_Result.raidBossInfo != null && m_Result.raidBossInfo.raidBosses != null)
			{
				List<string> iconPaths = m_Result.raidBossInfo.GetIconPaths();
				if (iconPaths != null && iconPaths.Count > 0)
				{
					paths.AddRange(iconPaths);
				}
			}
		}
		return paths;
	}

	/// <summary>
	/// Call before GetPreLoadPaths and Open. The first boss is taken only if the boss array exists,
	/// is non-empty and its first entry is not null; otherwise currentBoss stays null and Open
	/// hides the boss panel.
	/// </summary>
	public void Init(QuestCompleteModel.Param in_result)
	{
		m_Result = in_result.retRewards.raidAchieveRewards;
		m_WindowBase.gameObject.SetActive(false);
		m_ButtonOK.gameObject.SetActive(false);
		m_QuestNameLabel.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.name;
		if (m_Result != null && m_Result.raidBossInfo != null && m_Result.raidBossInfo.raidBosses != null && m_Result.raidBossInfo.raidBosses.Length > 0 && m_Result.raidBossInfo.raidBosses[0] != null)
		{
			currentBoss = m_Result.raidBossInfo.raidBosses[0];
		}
		Initialize();
	}

	/// <summary>
	/// Puts the UI in its starting state: sum at 0, total and gauge at fromScore between the
	/// current thresholds, party damage hidden, and bonus rows hidden and blanked.
	/// </summary>
	private void Initialize()
	{
		m_WindowBase.gameObject.SetActive(false);
		m_ButtonOK.gameObject.SetActive(false);
		m_ScoreWindow.gameObject.SetActive(false);
		m_RootSumScore.SetActive(true);
		m_LabelSumScore.text = 0.ToString();
		m_LabelSumScoreHead.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_RAID_GET_POINT);
		m_LabelSumScoreUnit.text = m_Result.unit;
		m_PartyDamageLabel.gameObject.SetActive(value: false);
		bool hasBonusRate = m_Result.getPointRates != null && m_Result.getPointRates.Length > 0;
		m_RootBonusRate.SetActive(hasBonusRate);
		if (bonusRateUI != null)
		{
			for (int i = 0; i < bonusRateUI.Count; i++)
			{
				if (bonusRateUI[i] != null && !(bonusRateUI[i].root == null))
				{
					bonusRateUI[i].root.SetActive(value: false);
					bonusRateUI[i].rateNameLabel.text = string.Empty;
					bonusRateUI[i].cofValLabel.text = string.Empty;
				}
			}
		}
		m_NowCountValue = m_Result.fromScore;
		m_LabelTotalScore.text = m_Result.fromScore.ToString("#,0");
		m_LabelTotalScoreUnit.text = m_Result.unit;
		// The remaining amount is the next threshold minus the shown score; a threshold of 1000
		// with fromScore 750 gives "250" followed by the unit.
		m_LabelNextVal.text = (GetAchieveScoreNext() - m_NowCountValue).ToString("#,0") + " " + m_Result.unit;
		m_SliderTotalScore.value = GetSliderGaugeValue(m_NowCountValue);
		if (m_Result != null && m_Result.raidBossInfo != null && m_PartyDamageLabel != null && m_Result.raidBossInfo != null)
		{
			m_PartyDamageLabel.text = m_Result.raidBossInfo.damage.ToString("#,0");
		}
		UpdatePresentIcon();
		// May switch straight to the no-next display when fromScore is already at the final
		// threshold.
		UpdateTotalScore(m_Result.fromScore);
	}

	/// <summary>
	/// Loaded assets are looked up by the same paths GetPreLoadPaths produced.
	/// </summary>
	public void Open(AssetsModel in_assets, System.Action onClose)
	{
		if (in_assets != null && in_assets.results != null)
		{
			string assetPath = string.Empty;
			assetPath = GetTitleTexturePath(m_Result.theme);
			if (m_TextureLogo != null && in_assets.results[assetPath] != null)
			{
				m_TextureLogo.mainTexture = (in_assets.results[assetPath].asset as Texture2D);
			}
			assetPath = AssetModel.Effect.GetAssetPath(11946);
			if (in_assets.results[assetPath] != null)
			{
				damageEffect = (UnityEngine.Object.Instantiate(in_assets.results[assetPath].asset) as GameObject);
				if (damageEffect != null && m_RootDamageEffect != null)
				{
					damageEffect.transform.parent = m_RootDamageEffect.transform;
					damageEffect.transform.localPosition = Vector3.zero;
					// Each effect is parented, centred and scaled under its root, moved with its
					// children onto the SystemGUI layer, and left inactive.
					damageEffect.transform.localScale = new Vector3(711f, 711f, 1f);
					Util.SetLayerInChildren(damageEffect.transform, LayerMask.NameToLayer("SystemGUI"));
					damageEffect.gameObject.SetActive(value: false);
				}
			}
			assetPath = AssetModel.Effect.GetAssetPath(11946);
			if (in_assets.results[assetPath] != null)
			{
				deadEffect = (UnityEngine.Object.Instantiate(in_assets.results[assetPath].asset) as GameObject);
				if (deadEffect != null && m_RootDeadEffect != null)
				{
					deadEffect.transform.parent = m_RootDeadEffect.transform;
					deadEffect.transform.localPosition = Vector3.zero;
					deadEffect.transform.localScale = new Vector3(711f, 711f, 1f);
					Util.SetLayerInChildren(deadEffect.transform, LayerMask.NameToLayer("SystemGUI"));
					deadEffect.gameObject.SetActive(value: false);
				}
			}
			if (m_Result != null && m_Result.raidBossInfo != null)
			{
				QuestCompleteModel.RaidAchieveRewards.RaidBossData[] raidBosses = m_Result.raidBossInfo.raidBosses;
				if (raidBosses != null)
				{
					// Stores each boss's loaded texture on its data, so Setup can show the right
					// icon when that boss comes up.
					for (int i = 0; i < m_Result.raidBossInfo.raidBosses.Length; i++)
					{
						assetPath = m_Result.raidBossInfo.raidBosses[i].ImgPath;
						if (!string.IsNullOrEmpty(assetPath))
						{
							m_Result.raidBossInfo.raidBosses[i].iconTex = (in_assets.results[assetPath].asset as Texture2D);
						}
					}
				}
			}
			if (currentBoss != null)
			{
				// The ratio parsed from the hp and maxHp strings is replaced at once by Setup,
				// which shows HpBefore out of HpMax.
				m_BossStatusUI.m_BossHpBar.value = float.Parse(currentBoss.hp) / float.Parse(currentBoss.maxHp);
				m_BossStatusUI.Setup(currentBoss);
			}
			else
			{
				if (m_BossStatusUI != null)
				{
					m_BossStatusUI.root.SetActive(value: false);
				}
			}
		}
		// The sequence starts even if no assets were passed; the logo, effects and icons then stay
		// unset.
		StartCoroutine(OpenImp(onClose));
	}

	private IEnumerator OpenImp(System.Action onClose)
	{
		m_OnClose = onClose;
		resetAutoSkip();
		setSkipMode(SkipMode.Default);
		// Wait pattern used throughout: set the counter to 1, let a tween's completion callback
		// decrement it, and poll once per frame until it reaches 0.
		int iTweenWait = 0;
		iTweenWait = 1;
		m_WindowBase.gameObject.SetActive(value: true);
		Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card, isLoop: false, 0f);
		// MoveFrom starts the window 1280 units to the right and slides it back; the completion
		// callback snaps it to the exact end position.
		Vector3 posStart = m_WindowBase.transform.localPosition + Vector3.right * 1280f;
		Vector3 posEnd = m_WindowBase.transform.localPosition;
		iTween.MoveFrom(m_WindowBase.gameObject, iTween.Hash("position", posStart, "time", 0.5f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete", (Action<Vector3>)delegate
		{
			m_WindowBase.transform.localPosition = posEnd;
			iTweenWait--;
		}));
		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(0.3f);
		if (!auto_skip)
		{
			if (damageEffect != null)
			{
				damageEffect.SetActive(value: true);
			}
			Singleton<SoundManager>.I.PlaySplitSE("dl_raid_result_damage");
			yield return new WaitForSeconds(0.22f);
		}
		m_PartyDamageLabel.gameObject.SetActive(value: true);
		yield return new WaitForSeconds(0.2f);
		iTweenWait = 1;
		// DownBossHp's callback fires once, after the damage has worked through every boss it
		// reaches.
		DownBossHp(m_Result.raidBossInfo.damage, delegate
		{
			iTweenWait--;
			Singleton<SoundManager>.I.Play(SoundManager.SE.bow_hit_small, isLoop: false, 0f);
		});
		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForSeconds(0.3f);
		// Cleared so a tap during the boss stage does not also skip the score stage.
		resetAutoSkip();
		iTweenWait = 1;
		m_ScoreWindow.gameObject.SetActive(value: true);
		Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card, isLoop: false, 0f);
		posStart = m_ScoreWindow.transform.localPosition + Vector3.right * 1280f;
		posEnd = m_ScoreWindow.transform.localPosition;
		iTween.MoveFrom(m_ScoreWindow.gameObject, iTween.Hash("position", posStart, "time", 0.35f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete", (Action<Vector3>)delegate
		{
			m_ScoreWindow.transform.localPosition = posEnd;
			iTweenWait--;
		}));
		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		if (!auto_skip)
		{
			yield return new WaitForSeconds(0.5f);
		}
		// Sum of the raw points of all rows, before bonus rates.
		int currentTotalScore = 0;
		if (m_Result != null && m_Result.getPoints != null)
		{
			// Rows are stacked downward by accumulated height; two rows 40 high place the third at
			// y -80.
			UnityEngine.Object scoreObj = Resources.Load("UI/Prefabs/UI_ResultRaidScoreItem");
			int headPosY = 0;
			if (scoreObj != null)
			{
				for (int i = 0; i < m_Result.getPoints.Length; i++)
				{
					GameObject scoreItemObj = UnityEngine.Object.Instantiate(scoreObj, Vector3.zero, Quaternion.identity) as GameObject;
					UI_ResultRaidScoreItem scoreItem = scoreItemObj.GetComponent<UI_ResultRaidScoreItem>();
					scoreItem.transform.parent = m_RootScoreRecord.transform;
					scoreItem.transform.localScale = Vector3.one;
					QuestCompleteModel.RaidAchieveRewards.Point point = m_Result.getPoints[i];
					if (point != null && scoreItem != null)
					{
						scoreItem.gameObject.SetActive(value: true);
						scoreItem.transform.localPosition = Vector3.down * headPosY;
						scoreItem.SetTitleLabel(m_Result.getPoints[i].text);
						scoreItem.SetRecodeLabel(m_Result.getPoints[i].value.ToString("#,0"));
						Singleton<SoundManager>.I.Play(SoundManager.SE.count, isLoop: false, 0f);
						if (!auto_skip)
						{
							yield return new WaitForSeconds(0.5f);
						}
						int p = m_Result.getPoints[i].point;
						currentTotalScore += p;
						scoreItem.SetScoreLabel(p.ToString("#,0") + m_Result.unit);
						Singleton<SoundManager>.I.Play(SoundManager.SE.count, isLoop: false, 0f);
						if (!auto_skip)
						{
							yield return new WaitForSeconds(0.5f);
						}
						headPosY += scoreItem.GetHeight();
					}
				}
				if (!auto_skip)
				{
					iTweenWait = 1;
					// The sum counts up from 0 to the raw row total; when skipping, the label
					// jumps straight to it.
					this.UpSumScore(0f, currentTotalScore, delegate
					{
						iTweenWait--;
					});
					while (iTweenWait > 0)
					{
						yield return new WaitForEndOfFrame();
					}
				}
				else
				{
					OnUpdateSumScore(currentTotalScore);
				}
			}
		}
		resetAutoSkip();
		yield return new WaitForSeconds(0.5f);
		float rate = 0f;
		int uiIndex = 0;
		// Rows of bonusRateUI are used in order, so it needs at least as many entries as
		// getPointRates.
		if (bonusRateUI != null && m_Result.getPointRates != null)
		{
			for (int i = 0; i < m_Result.getPointRates.Length; i++)
			{
				rate = m_Result.getPointRates[i].rate;
				UI_RaidBonusRate rateListItem = bonusRateUI[uiIndex];
				if (rateListItem != null && rateListItem.root != null)
				{
					rateListItem.root.SetActive(value: true);
					rateListItem.rateNameLabel.text = m_Result.getPointRates[i].text;
					rateListItem.cofValLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_RAID_RATE), rate);
					uiIndex++;
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, isLoop: false, 0f);
				}
				// Rates compound: 1000 points with rates 1.5 then 2.0 count to 1500 and then 3000,
				// truncated to an int after each step.
				float nextScore = (float)currentTotalScore * rate;
				if (!auto_skip)
				{
					yield return new WaitForSeconds(0.3f);
					iTweenWait = 1;
					this.UpSumScore(currentTotalScore, nextScore, delegate
					{
						iTweenWait--;
					});
					while (iTweenWait > 0)
					{
						yield return new WaitForEndOfFrame();
					}
					yield return new WaitForSeconds(0.3f);
				}
				else
				{
					OnUpdateSumScore(nextScore);
				}
				currentTotalScore = (int)nextScore;
			}
		}
		// The displayed sum ends on the result's getScore, so the computed product above only
		// drives the animation.
		OnUpdateSumScore(m_Result.getScore);
		if (!auto_skip)
		{
			yield return new WaitForSeconds(0.5f);
		}
		// The delegate passed here runs only if UpTotalScore's completion path calls it.
		yield return StartCoroutine(UpTotalScore(delegate
		{
			wait_close = true;
		}));
		// Threshold rewards keep running in coroutines after UpTotalScore returns; this waits for
		// the final segment to clear waitStep.
		while (waitStep)
		{
			yield return new WaitForEndOfFrame();
		}
		m_ButtonOK.gameObject.SetActive(value: true);
		while (wait_close)
		{
			yield return new WaitForEndOfFrame();
		}
		m_ButtonOK.gameObject.SetActive(value: false);
		Close();
		yield return null;
	}

	/// <summary>
	/// val is a fraction of HpMax: 0.25 of 8000 shows 2000.
	/// </summary>
	private void OnUpdateBossHp(float val)
	{
		if (currentBoss != null)
		{
			m_BossStatusUI.SetHp((long)(val * currentBoss.HpMax), currentBoss.HpMax);
		}
		m_CountSE++;
		if (m_CountSE % 2 == 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, isLoop: false, 0f);
		}
	}

	private void startClose()
	{
		wait_close = false;
	}

	public void Close()
	{
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	private void checkAutoSkip()
	{
		if (auto_skip)
		{
			skip();
		}
	}

	private void resetAutoSkip()
	{
		auto_skip = false;
	}

	private void setSkipMode(SkipMode in_mode)
	{
		skip_mode = in_mode;
	}

	/// <summary>
	/// Completes any running "iTweenSkipOK" tween on this object at once, so its completion
	/// callback fires and the waiting stage moves on.
	/// </summary>
	private void skip()
	{
		iTween.StopAndCompleteByName(base.gameObject, "iTweenSkipOK");
	}

	/// <summary>
	/// Shrinks the damage label from a font size of (1+30)*40 = 1240 down to 40 over 0.3 s with an
	/// overshooting ease, then plays a hit sound.
	/// </summary>
	private void AnimationDamage(System.Action onComplete = null)
	{
		waitStep = true;
		float from = 30f;
		float to = 0f;
		float duration = 0.3f;
		m_PartyDamageLabel.gameObject.SetActive(value: true);
		Action<float> onupdate = OnUpdateDamageShow;
		Action oncomplete = delegate
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.hammer_hit_small, isLoop: false, 0f);
			if (onComplete != null)
			{
				onComplete();
			}
		};
		iTween.ValueTo(base.gameObject, iTween.Hash("name", "iTweenSkipOK", "from", from, "to", to, "time", Mathf.Max(duration, 0.01f), "onupdate", onupdate, "easetype", iTween.EaseType.easeOutBack, "oncomplete", oncomplete));
	}

	private void OnUpdateDamageShow(float val)
	{
		m_PartyDamageLabel.fontSize = (int)((1f + val) * 40f);
	}

	/// <summary>
	/// The tween runs from the pre-damage HP fraction to the post-damage one. Damage beyond the
	/// boss's HP carries over: HpBefore 5000 with damage 7000 leaves hpAfter 0 and overDamage 2000,
	/// which is applied to the next boss after ShowNextBoss.
	/// </summary>
	private void DownBossHp(int damageVal, System.Action onComplete = null)
	{
		if (currentBoss == null && onComplete != null)
		{
			onComplete();
			return;
		}
		int overDamage = 0;
		long hpAfter = currentBoss.HpBefore - damageVal;
		if (hpAfter < 0)
		{
			overDamage = (int)hpAfter * -1;
			hpAfter = 0L;
		}
		double from = (double)currentBoss.HpBefore / (double)currentBoss.HpMax;
		double hpRateAfter = (double)hpAfter / (double)currentBoss.HpMax;
		float damageDealt = currentBoss.HpBefore - hpAfter;
		float totalDamage = m_Result.raidBossInfo.damage;
		// Duration is the share of total damage dealt to this boss times 2 s; 5000 of 7000 gives
		// about 1.43 s, and zero total damage gives the 0.01 s minimum.
		float duration = (totalDamage <= 0f) ? 0f : (2f * damageDealt / totalDamage);
		Action<float> onupdate = OnUpdateBossHp;
		Action oncomplete = delegate
		{
			// Writes the clamped final HP exactly, since the last tween update may stop slightly
			// short.
			long remainingHp = (currentBoss.HpBefore - damageVal >= 0) ? (currentBoss.HpBefore - damageVal) : 0;
			m_BossStatusUI.SetHp(remainingHp, currentBoss.HpMax);
			if (overDamage > 0)
			{
				StartCoroutine(ShowNextBoss(0.2f, delegate
				{
					DownBossHp(overDamage, onComplete);
				}));
			}
			else if (onComplete != null)
			{
				onComplete();
			}
		};
		if (!auto_skip)
		{
			iTween.ValueTo(base.gameObject, iTween.Hash("name", "iTweenSkipOK", "from", from, "to", hpRateAfter, "time", Mathf.Max(duration, 0.01f), "onupdate", onupdate, "oncomplete", oncomplete));
		}
		else
		{
			// When skipping, the completion runs immediately, so carry-over damage and boss
			// changes still happen, just without animation.
			oncomplete();
		}
	}

	/// <summary>
	/// Rises over 1.5 s; a zero or negative change uses the 0.01 s minimum so the completion
	/// callback still fires.
	/// </summary>
	private void UpSumScore(float befVal, float aftVal, System.Action onComplete = null)
	{
		waitStep = true;
		float from = befVal;
		float to = aftVal;
		float delta = to - from;
		float time = (!(delta > 0f)) ? 0f : 1.5f;
		Action<float> onupdate = OnUpdateSumScore;
		Action oncomplete = delegate
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, isLoop: false, 0f);
			if (onComplete != null)
			{
				onComplete();
			}
		};
		iTween.ValueTo(base.gameObject, iTween.Hash("name", "iTweenSkipOK", "from", from, "to", to, "time", Mathf.Max(time, 0.01f), "onupdate", onupdate, "oncomplete", oncomplete));
	}

	/// <summary>
	/// "#,0" rounds the float to a whole number for display.
	/// </summary>
	private void OnUpdateSumScore(float val)
	{
		m_LabelSumScore.text = val.ToString("#,0");
		m_CountSE++;
		if (m_CountSE % 2 == 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, isLoop: false, 0f);
		}
	}

	/// <summary>
	/// Counts the total from the shown value toward currentScore, capped at the next reward
	/// threshold while one remains. Duration is 2 s scaled by this segment's share of the whole
	/// rise: fromScore 800, currentScore 1800 and threshold 1000 give a range of 1000 and a delta
	/// of 200, so 0.4 s.
	/// </summary>
	private IEnumerator UpTotalScore(System.Action onComplete = null)
	{
		waitStep = true;
		int start = m_NowCountValue;
		int end = m_Result.currentScore;
		if (!isNoNext(m_NowCountValue))
		{
			end = (int)Mathf.Min((float)m_Result.currentScore, GetAchieveScoreNext());
		}
		bool animPlaying = true;
		Action<float> onupdate = OnUpdateTotalScore;
		Action oncomplete = delegate
		{
			animPlaying = false;
		};
		float delta = end - start;
		float baseScore = Mathf.Min(m_Result.fromScore, m_Result.nextInfo.score);
		float scoreRange = (float)m_Result.currentScore - baseScore;
		float time = (!(scoreRange > 0f)) ? 0f : (2f * delta / scoreRange);
		// Once every reward threshold is used up and the score is past nextInfo.score, the rest
		// finishes almost at once.
		if ((m_Result.getRewards == null || (m_Result.getRewards != null && idxAchieveScore >= m_Result.getRewards.Length)) && m_Result.currentScore > m_Result.nextInfo.score)
		{
			time = 0.01f;
		}
		iTween.ValueTo(base.gameObject, iTween.Hash("name", "iTweenSkipOK", "from", start, "to", end, "time", Mathf.Max(time, 0.01f), "onupdate", onupdate, "oncomplete", oncomplete));
		while (animPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		// Passes onComplete on only when a threshold is crossed; the final segment ends by
		// clearing waitStep instead.
		OnCompleteTotalCountUp(delegate
		{
			UpdateTotalScore(end);
			if (onComplete != null)
			{
				onComplete();
			}
		});
	}

	/// <summary>
	/// If a reward threshold was reached, the labels and gauge are pinned to it, auto-skip is
	/// cleared so the reward popup is not skipped, and ShowBorderOverScore carries on to the next
	/// segment. Otherwise this is the final state.
	/// </summary>
	private void OnCompleteTotalCountUp(System.Action onComplete = null)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.count, isLoop: false, 0f);
		if (isAchieveScoreNextWithRewards() && (float)m_Result.currentScore >= GetAchieveScoreNext())
		{
			m_LabelTotalScore.text = GetAchieveScoreNext().ToString("#,0");
			m_LabelNextVal.text = 0.ToString() + " " + m_Result.unit;
			m_SliderTotalScore.value = 1f;
			resetAutoSkip();
			StartCoroutine(ShowBorderOverScore(onComplete));
			return;
		}
		int shownScore = (int)Mathf.Min((float)m_Result.currentScore, GetAchieveScoreNext());
		m_LabelTotalScore.text = shownScore.ToString("#,0");
		if (isNoNext(m_Result.currentScore))
		{
			m_LabelNoNextVal.gameObject.SetActive(value: true);
			m_LabelNextVal.gameObject.SetActive(value: false);
			m_SliderTotalScore.value = 1f;
		}
		else
		{
			m_LabelNextVal.text = (GetAchieveScoreNext() - (float)m_Result.currentScore).ToString("#,0") + " " + m_Result.unit;
			m_SliderTotalScore.value = GetSliderGaugeValue(m_Result.currentScore);
		}
		iTween.StopByName(base.gameObject, "se");
		waitStep = false;
	}

	/// <summary>
	/// Runs on every tween update and keeps waitStep true while counting. At the final threshold
	/// the shown value is capped there; otherwise it is raised to at least the previous threshold.
	/// </summary>
	private void UpdateTotalScore(float val)
	{
		waitStep = true;
		m_NowCountValue = (int)val;
		if (isNoNext(m_NowCountValue))
		{
			SetupPresentIcon(null);
			m_LabelNoNextVal.gameObject.SetActive(value: true);
			m_LabelNextVal.gameObject.SetActive(value: false);
			m_SliderTotalScore.value = 1f;
			m_NowCountValue = (int)Mathf.Min(val, GetAchieveScoreNext());
		}
		else
		{
			m_LabelNextVal.text = (GetAchieveScoreNext() - (float)m_NowCountValue).ToString("#,0") + " " + m_Result.unit;
			m_SliderTotalScore.value = GetSliderGaugeValue((int)val);
			m_NowCountValue = (int)Mathf.Max(val, GetAchieveScoreFrom());
		}
		m_LabelTotalScore.text = m_NowCountValue.ToString("#,0");
	}

	private void OnUpdateTotalScore(float val)
	{
		UpdateTotalScore(val);
		m_CountSE++;
		if (m_CountSE % 2 == 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, isLoop: false, 0f);
		}
	}

	/// <summary>
	/// A tap on the background fast-forwards the current stage; OK releases the close wait in
	/// OpenImp.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		string name = buttonObj.name;
		if (name != null)
		{
			switch (name)
			{
			case "Button (BG)":
				auto_skip = true;
				skip();
				break;
			case "Button OK":
				startClose();
				break;
			}
		}
	}

	/// <summary>
	/// Lower bound of the current gauge segment: the last reward threshold passed, or
	/// lastInfo.score before any is passed.
	/// </summary>
	private float GetAchieveScoreFrom()
	{
		if (0 <= idxAchieveScore - 1 && idxAchieveScore - 1 < m_Result.getRewards.Length)
		{
			return m_Result.getRewards[idxAchieveScore - 1].achieveScore;
		}
		return m_Result.lastInfo.score;
	}

	/// <summary>
	/// Upper bound: the current reward threshold, or nextInfo.score once all rewards are used up.
	/// </summary>
	private float GetAchieveScoreNext()
	{
		if (m_Result != null && m_Result.getRewards != null && 0 <= idxAchieveScore && idxAchieveScore < m_Result.getRewards.Length && m_Result.getRewards[idxAchieveScore] != null)
		{
			return m_Result.getRewards[idxAchieveScore].achieveScore;
		}
		return m_Result.nextInfo.score;
	}

	/// <summary>
	/// Position within the segment: from 1000 and next 2000 with now 1500 gives 0.5.
	/// </summary>
	private float GetSliderGaugeValue(int now)
	{
		float achieveScoreFrom = GetAchieveScoreFrom();
		float achieveScoreNext = GetAchieveScoreNext();
		return ((float)now - achieveScoreFrom) / ((float)achieveScoreNext - achieveScoreFrom);
	}

	/// <summary>
	/// Always false while a reward threshold remains; true only when nextInfo marks the end and the
	/// score has reached its score.
	/// </summary>
	private bool isNoNext(int score)
	{
		if (m_Result != null && m_Result.getRewards != null && 0 <= idxAchieveScore && idxAchieveScore < m_Result.getRewards.Length)
		{
			return false;
		}
		if (m_Result.nextInfo.isEnd == 1 && score >= m_Result.nextInfo.score)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True while idxAchieveScore still points at an unused reward threshold.
	/// </summary>
	private bool isAchieveScoreNextWithRewards()
	{
		if (m_Result != null && m_Result.getRewards != null && 0 <= idxAchieveScore && idxAchieveScore < m_Result.getRewards.Length)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shows the reward, advances to the next threshold, refreshes the icon, then starts the next
	/// segment. The chain repeats once per threshold crossed.
	/// </summary>
	private IEnumerator ShowBorderOverScore(System.Action onComplete = null)
	{
		yield return new WaitForSeconds(0.3f);
		yield return StartCoroutine(ShowReward());
		idxAchieveScore++;
		if (isNoNext(m_NowCountValue))
		{
			SetupPresentIcon(null);
		}
		else
		{
			UpdatePresentIcon();
		}
		yield return new WaitForSeconds(0.3f);
		yield return StartCoroutine(UpTotalScore(onComplete));
	}

	/// <summary>
	/// Spawns the reward popup under m_RootRewardItem, or under this object if that is unset, and
	/// waits until the popup's close callback destroys it.
	/// </summary>
	private IEnumerator ShowReward()
	{
		if (idxAchieveScore >= m_Result.getRewards.Length)
		{
			yield break;
		}
		QuestCompleteModel.RewardInfo rewards = m_Result.getRewards[idxAchieveScore].rewards;
		if (rewards != null)
		{
			bool bWait = true;
			GameObject tmpObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_ResultAreaScoreAchieveReward")) as GameObject;
			Transform parent = base.gameObject.transform;
			if (m_RootRewardItem != null)
			{
				parent = m_RootRewardItem.transform;
			}
			tmpObj.transform.parent = parent;
			tmpObj.transform.localPosition = Vector3.zero;
			tmpObj.transform.localScale = Vector3.one;
			UI_ResultAreaScoreAchieveReward tempComp = tmpObj.GetComponent<UI_ResultAreaScoreAchieveReward>();
			tempComp.Open(rewards, delegate
			{
				UnityEngine.Object.Destroy(tmpObj);
				bWait = false;
			});
			while (bWait)
			{
				yield return new WaitForEndOfFrame();
			}
			yield return 0;
		}
	}

	/// <summary>
	/// When there is no next boss, onComplete runs straight away. Otherwise the death effect and
	/// sound play, the panel moves off screen, the new boss is set up, and the panel slides back
	/// in; when skipping, only the setup happens.
	/// </summary>
	private IEnumerator ShowNextBoss(float beforeSlideInDelay, System.Action onComplete)
	{
		bossIndex++;
		if (m_Result == null || m_Result.raidBossInfo == null || m_Result.raidBossInfo.raidBosses == null || m_Result.raidBossInfo.raidBosses.Length <= bossIndex || m_Result.raidBossInfo.raidBosses[bossIndex] == null)
		{
			if (onComplete != null)
			{
				onComplete();
				yield break;
			}
		}
		if (bossIndex >= m_Result.raidBossInfo.raidBosses.Length)
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}
		else
		{
			currentBoss = m_Result.raidBossInfo.raidBosses[bossIndex];
			if (auto_skip)
			{
				m_BossStatusUI.Setup(currentBoss);
				if (onComplete != null)
				{
					onComplete();
				}
			}
			else
			{
				yield return new WaitForSeconds(beforeSlideInDelay);
				bool animEnd = false;
				// The resting position is saved before the panel moves off screen so SlideInBoss
				// can return it there.
				Vector3 defPos = m_BossStatusUI.root.transform.localPosition;
				if (deadEffect != null)
				{
					deadEffect.SetActive(value: true);
				}
				Singleton<SoundManager>.I.PlaySplitSE("dl_raid_result_damage");
				yield return new WaitForSeconds(0.22f);
				m_BossStatusUI.root.transform.localPosition = Vector3.right * 1280f;
				yield return new WaitForSeconds(0.38f);
				m_BossStatusUI.Setup(currentBoss);
				animEnd = false;
				SlideInBoss(defPos, delegate
				{
					animEnd = true;
				});
				while (!animEnd)
				{
					yield return new WaitForEndOfFrame();
				}
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}
	}

	/// <summary>
	/// Squares the 0 to 1 progress so motion starts slowly, moves the panel by up to (-720, 30) and
	/// tilts it up to 20 degrees. The slide sound plays once, when squared progress passes 0.1.
	/// Position is pinned and rotation reset at the end.
	/// </summary>
	private void SlideOutBoss(Vector3 startPos, System.Action onComplete)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.bow_hit_small, isLoop: false, 0f);
		Vector3 posEndDiff = new Vector3(-720f, 30f, 0f);
		bool isEndSlideSe = false;
		Action<float> onupdate = delegate(float val)
		{
			float num2 = val * val;
			Vector3 a = new Vector3(0f, 0f, 20f);
			if (num2 > 0.1f && !isEndSlideSe)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card, isLoop: false, 0f);
				isEndSlideSe = true;
			}
			Quaternion rotation = m_BossStatusUI.root.transform.rotation;
			rotation.eulerAngles = a * num2;
			m_BossStatusUI.root.transform.localRotation = rotation;
			m_BossStatusUI.root.transform.localPosition = startPos + posEndDiff * num2;
		};
		Action oncomplete = delegate
		{
			m_BossStatusUI.root.transform.localPosition = startPos + posEndDiff;
			Quaternion rotation = m_BossStatusUI.root.transform.rotation;
			rotation.eulerAngles = Vector3.zero;
			m_BossStatusUI.root.transform.localRotation = rotation;
			if (onComplete != null)
			{
				onComplete();
			}
		};
		iTween.ValueTo(base.gameObject, iTween.Hash("name", "iTweenSkipOK", "from", 0, "to", 1, "time", 1f, "easetype", iTween.EaseType.easeInOutCubic, "onupdate", onupdate, "oncomplete", oncomplete));
	}

	/// <summary>
	/// Places the panel 1280 units right of defPos and tweens it back; the tween runs on the panel,
	/// not on this object.
	/// </summary>
	private void SlideInBoss(Vector3 defPos, System.Action onComplete)
	{
		m_BossStatusUI.root.gameObject.SetActive(value: true);
		Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card, isLoop: false, 0f);
		Vector3 to = defPos + Vector3.right * 1280f;
		m_BossStatusUI.root.transform.localPosition = to;
		Vector3 posEnd = defPos;
		iTween.MoveTo(m_BossStatusUI.root, iTween.Hash("name", "iTweenSkipOK", "position", posEnd, "time", 0.5f, "delay", 0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete", (Action<Vector3>)delegate
		{
			m_BossStatusUI.root.transform.localPosition = posEnd;
			if (onComplete != null)
			{
				onComplete();
			}
		}));
	}

	/// <summary>
	/// No icon when the last info marks the end and there are no rewards. Otherwise the icon shows
	/// the current reward threshold's reward, or once those are used up, the reward described by
	/// nextInfo.
	/// </summary>
	private void UpdatePresentIcon()
	{
		if (m_Result == null)
		{
			return;
		}

		if (m_Result.lastInfo != null && m_Result.lastInfo.isEnd == 1 && (m_Result.getRewards == null || m_Result.getRewards.Length <= 0))
		{
			SetupPresentIcon(null);
		}
		else if (m_Result.getRewards != null && 0 <= idxAchieveScore && idxAchieveScore < m_Result.getRewards.Length)
		{
			SetupPresentIcon(m_Result.getRewards[idxAchieveScore].rewards);
		}
		else
		{
			UI_PresentIcon.IconInfo iconInfo = new UI_PresentIcon.IconInfo();
			iconInfo.type = (UI_PresentIcon.IconInfo.Type)m_Result.nextInfo.rewardType;
			iconInfo.id = m_Result.nextInfo.rewardId;
			iconInfo.idString = iconInfo.id.ToString();
			m_TotalRewardIcon.SetPresent(iconInfo);
			// Only countable types (crystal, gold, soul, item) show an amount label.
			if (iconInfo.type == UI_PresentIcon.IconInfo.Type.Crystal || iconInfo.type == UI_PresentIcon.IconInfo.Type.Gold || iconInfo.type == UI_PresentIcon.IconInfo.Type.Soul || iconInfo.type == UI_PresentIcon.IconInfo.Type.Item)
			{
				m_TotalRewardNumLabel.gameObject.SetActive(value: true);
				m_TotalRewardNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), m_Result.nextInfo.rewardNum);
			}
			else
			{
				m_TotalRewardNumLabel.gameObject.SetActive(value: false);
			}
		}
	}

	/// <summary>
	/// Shows the first non-empty reward category in a fixed order and only its first entry; a null
	/// info hides the icon and amount. Amounts appear only for items, crystal, money, aether and
	/// soul.
	/// </summary>
	private void SetupPresentIcon(QuestCompleteModel.RewardInfo info)
	{
		if (info == null)
		{
			m_TotalRewardIcon.gameObject.SetActive(value: false);
			m_TotalRewardNumLabel.gameObject.SetActive(value: false);
		}
		else if (info.getCards != null && info.getCards.Count > 0)
		{
			m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getCards[0]));
			m_TotalRewardNumLabel.gameObject.SetActive(value: false);
		}
		else if (info.getWeapons != null && info.getWeapons.Count > 0)
		{
			m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getWeapons[0]));
			m_TotalRewardNumLabel.gameObject.SetActive(value: false);
		}
		else if (info.getFragments != null && info.getFragments.Count > 0)
		{
			m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getFragments[0]));
			m_TotalRewardNumLabel.gameObject.SetActive(value: false);
		}
		else if (info.getAccessories != null && info.getAccessories.Count > 0)
		{
			m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfoByNameId(info.getAccessories[0]));
			m_TotalRewardNumLabel.gameObject.SetActive(value: false);
		}
		else if (info.getAdvancedJobItems != null && info.getAdvancedJobItems.Count > 0)
		{
			m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getAdvancedJobItems[0]));
			m_TotalRewardNumLabel.gameObject.SetActive(value: false);
		}
		else if (info.getStamps != null && info.getStamps.Count > 0)
		{
			m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getStamps[0]));
			m_TotalRewardNumLabel.gameObject.SetActive(value: false);
		}
		else if (info.getEmblems != null && info.getEmblems.Count > 0)
		{
			m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getEmblems[0]));
			m_TotalRewardNumLabel.gameObject.SetActive(value: false);
		}
		else if (info.getOrnaments != null && info.getOrnaments.Count > 0)
		{
			UI_PresentIcon.IconInfo iconInfo = UI_PresentIcon.CreateBuildingIconInfo();
			iconInfo.id = info.getOrnaments[0].bId;
			iconInfo.idString = iconInfo.id.ToString();
			m_TotalRewardIcon.SetPresent(iconInfo);
			m_TotalRewardNumLabel.gameObject.SetActive(value: false);
		}
		else if (info.getItems != null && info.getItems.Count > 0)
		{
			m_TotalRewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(info.getItems[0]));
			m_TotalRewardNumLabel.gameObject.SetActive(value: true);
			m_TotalRewardNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), info.getItems[0].num);
		}
		else if (info.getCrystal > 0)
		{
			m_TotalRewardIcon.SetPresent(UI_PresentIcon.CreateCrystalIconInfo());
			m_TotalRewardNumLabel.gameObject.SetActive(value: true);
			m_TotalRewardNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), info.getCrystal);
		}
		else if (info.getMoney > 0)
		{
			m_TotalRewardIcon.SetPresent(UI_PresentIcon.CreateGoldIconInfo());
			m_TotalRewardNumLabel.gameObject.SetActive(value: true);
			m_TotalRewardNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), info.getMoney);
		}
		else if (info.getAether > 0)
		{
			m_TotalRewardIcon.SetPresent(UI_PresentIcon.CreateAetherIconInfo());
			m_TotalRewardNumLabel.gameObject.SetActive(value: true);
			m_TotalRewardNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), info.getAether);
		}
		else if (info.getSoul > 0)
		{
			m_TotalRewardIcon.SetPresent(UI_PresentIcon.CreateAetherIconInfo());
			m_TotalRewardNumLabel.gameObject.SetActive(value: true);
			m_TotalRewardNumLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_NUM_X), info.getSoul);
		}
	}

	/// <summary>
	/// A theme of "abc" gives "TexturesDL/Quest/GameTypeRaid/Logo/title_abc.png".
	/// </summary>
	private string GetTitleTexturePath(string name)
	{
		return "TexturesDL/Quest/GameTypeRaid/Logo/title_" + name + ".png";
	}
}
