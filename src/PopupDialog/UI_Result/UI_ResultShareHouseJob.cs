/*
 * Drives the share-house result popup. It picks a time-attack, score-attack or
 * defence-score-attack presentation, copies the matching reward block into the base result fields,
 * and animates the total score rising through each rank threshold. PlugEffect starts the total
 * count-up, which runs as chained tween segments. Each segment ends in OnCompleteTotalCountUp,
 * which either plays a rank-up window through ShowBorderOver and starts the next segment, or sets
 * isPlugEffectEnd to release PlugEffect. idxAchieveScore is the shared cursor read by every
 * threshold, gauge and rank-name helper. Init must run first, because it sets the result type and
 * the share-house reward info that the later steps read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public class UI_ResultShareHouseJob : UI_ResultTimeAttack
{
	protected const string PATH_LOGO_BEST_RECORD		= "Logo/Prefabs/ScoreAttack/logo_Bestrecord_house.prefab";
	protected const string PATH_LOGO					= "Logo/Prefabs/ShareHouse/logo_rank_up.prefab";
	protected const string PATH_LOGO_ADD_JOB			= "Logo/Prefabs/ShareHouse/logo_sh2_addjob.prefab";
	protected const string ADD_JOB_SE					= "dl_sharehouse_addjob";

	private const string BEST_SCORE_SE 					= "dl_sharehouse_bestrecord";

	private const int RANK_UP_EFFECT_ID					= 8849;
	/// <summary>
	/// Chooses which reward block SetupParameters reads and how CountupScoreNumAsync formats its
	/// number; Init sets it.
	/// </summary>
	protected enum ResultType
	{
		None,
		TimeAttack,
		ScoreAttack,
		DefenceScoreAttack,
	}

	[SerializeField] protected GameObject       m_PlaceTotal;
	[SerializeField] protected GameObject       m_PlaceTotalNoNext;
	[SerializeField] protected GameObject       m_PlaceTotalNextValue;
	[SerializeField] protected UILabel          m_LabelTotalScore;
	[SerializeField] protected UISlider         m_SliderGauge;
	[SerializeField] protected UILabel          m_LabelNextValue;
	[SerializeField] protected UILabel          m_LabelGradeName;
	[SerializeField] protected UILabel          m_LabelTitle;
	[SerializeField] protected UILabel          m_LabelTimeText;
	[SerializeField] protected UISprite         m_SpriteEventIcon;
	[SerializeField] private GameObject         m_PlaceLogo;
	[SerializeField] private GameObject         m_PlaceLogoBgCol;
	[SerializeField] private GameObject         m_PlaceRankUp;
	[SerializeField] private UITexture          m_TexMoneyIcon;


	/// <summary>
	/// True while a total count-up segment runs; cleared only when the final segment completes.
	/// </summary>
	protected bool waitStep = false;
	/// <summary>
	/// Index into m_TotalScoreReward.getRewards of the next threshold to cross. It starts at 0 and
	/// ShowBorderOver advances it after each rank-up; past the list's end the helpers fall back to
	/// nextInfo and lastInfo.
	/// </summary>
	protected int idxAchieveScore;
	/// <summary>
	/// Displayed total. It starts at fromScore, is rewritten on every tween update, and each new
	/// segment starts from it.
	/// </summary>
	protected int m_NowCountValue = 0;
	/// <summary>
	/// Counts update calls so the count sound plays only on every second one.
	/// </summary>
	protected int m_CountSE = 0;
	/// <summary>
	/// Set only when the last segment completes; PlugEffect polls it to continue.
	/// </summary>
	protected bool isPlugEffectEnd;
	protected QuestCompleteModel.AreaScoreAchieveRewards m_TotalScoreReward = null;
	protected QuestCompleteModel.ShareHouseRewardInfo m_ShareHouseRewardInfo = null;

	protected ResultType m_resultType = ResultType.None;

	/// <summary>
	/// Becomes true when the window slide finishes, so the slide runs only on the first
	/// StartTotalCountUp call.
	/// </summary>
	protected bool isScoreStart = false;

	/// <summary>
	/// Reads m_ShareHouseRewardInfo, so it needs Init to have stored it. When a job is added, both
	/// the default and the custom add-job logo are preloaded, because PopLogoAddJob may use either.
	/// </summary>
	public virtual System.Collections.Generic.List<string> GetPreLoadPaths()
	{
		List<string> paths = new List<string>();
		paths.Add(PATH_LOGO);
		paths.Add(AssetModel.Effect.GetAssetPath(RANK_UP_EFFECT_ID));
		if (m_ShareHouseRewardInfo.IsAddJob)
		{
			paths.Add(PATH_LOGO_ADD_JOB);
			if (m_ShareHouseRewardInfo.GetAddJobLogoAsset() != null)
			{
				paths.Add(m_ShareHouseRewardInfo.GetAddJobLogoAsset());	
			}
			paths.Add(AssetModel.Sound.GetAssetPath(ADD_JOB_SE));
		}
		return paths;
	}

	private string GetEventMoneyIcon()
	{
		// For area 12 this yields "Area/12/eventMoney.png".
		int area = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
		return string.Format("Area/{0}/eventMoney.png", area);
	}

	public override void Init (QuestCompleteModel.Param in_result)
	{
		string spriteName = m_SpriteEventIcon.spriteName;
		string title = string.Empty;
		string RewardTitle = string.Empty;
		if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsTimeAttack)
		{
			m_resultType = ResultType.TimeAttack;
			spriteName	 = "icn_stopwatch";
			title		 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_ATTACK_TITLE);
			RewardTitle	 = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_ATTACK_RESULT_CLEARTIME);
		}

		// These checks run in order and each match overwrites the previous one, so defence score
		// attack wins over score attack, which wins over time attack. If none matches, the type
		// stays None, the sprite name is kept and both titles are empty.
		if (JudgeQuestGameType(Refer.QuestGameType.ScoreAttack))
		{
			m_resultType = ResultType.ScoreAttack;
			spriteName = "result_score-attack_icn";
			title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SCORE_ATTACK_RESULT_TITLE);
			RewardTitle = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SCORE_ATTACK_RESULT_TOTAL_TITLE);
		}

		if (JudgeQuestGameType(Refer.QuestGameType.DefenceScoreAttack))
		{
			m_resultType = ResultType.DefenceScoreAttack;
			spriteName = "result_defence_icn";
			title = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEFENCE_SCORE_ATTACK_TITLE);
			RewardTitle = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEFENCE_SCORE_ATTACK_HP_RATE);
		}

		m_SpriteEventIcon.SetSprite(spriteName);
		
		m_LabelTitle.text	 = title;
		m_LabelTimeText.text = RewardTitle;

		// Moves the total panel 800 units right so StartTotalCountUp can slide it back to x = 0.
		m_PlaceTotal.transform.localPosition += Vector3.right * 800f;

		m_IsShowNewRecoads = false;
		base.Init(in_result);
		// The share-house info is stored only when the whole chain exists; otherwise the field
		// keeps its previous value.
		if (in_result != null && 
		    in_result.retRewards != null && 
		    in_result.retRewards.shareHouseRewards != null)
		{
			m_ShareHouseRewardInfo = in_result.retRewards.shareHouseRewards;
		}
	}

	public override void Open(AssetsModel in_assets, System.Action onClose)
	{
		base.Open(in_assets, onClose);
	}

	/// <summary>
	/// Empty overrides remove the base card, weapon and item summaries from this popup.
	/// </summary>
	protected override void SumupCard() {}
	protected override void SumupWeapon() {}
	protected override void SumupItem() {}

	protected override void SetupParameters()
	{
		// Each missing block ends setup early, leaving m_TotalScoreReward unset.
		if(m_Result == null || m_Result.retRewards == null )	return;

		// Every type other than TimeAttack, None included, reads scoreAttackRewards.
		var isTimeAttack = m_resultType == ResultType.TimeAttack;

		if (isTimeAttack)
		{
			if(m_Result.retRewards.timeAttackRewards == null)	return;
		}
		else
		{
			if(m_Result.retRewards.scoreAttackRewards == null)	return;
		}

		var rewards = isTimeAttack
			? m_Result.retRewards.timeAttackRewards.rewards
			: m_Result.retRewards.scoreAttackRewards.rewards;

		if(rewards == null)	return;

		int grade = isTimeAttack
			? m_Result.retRewards.timeAttackRewards.timeAttackGrade
			: m_Result.retRewards.scoreAttackRewards.grade;

		// The figure CountupScoreNumAsync animates: milliseconds left for time attack, the score
		// parsed from its string for score attack, and the HP rate in percent for defence.
		int rest_time = 0;
		if (isTimeAttack)
		{
			rest_time = m_Result.retRewards.timeAttackRewards.restTime;
		}
		else if (m_resultType==ResultType.ScoreAttack)
		{
			rest_time = int.Parse(m_Result.retRewards.scoreAttackRewards.score);
		}
		else if (m_resultType ==ResultType.DefenceScoreAttack)
		{
			rest_time = m_Result.retRewards.scoreAttackRewards.scoreRate;
		}

		bool isNewRecords = isTimeAttack
			? m_Result.retRewards.timeAttackRewards.IsNewRecord
			: m_Result.retRewards.scoreAttackRewards.IsNewRecord;

		m_GetCards					= rewards.getCards;
		m_GetWeapons				= rewards.getWeapons;
		m_GetAccessories			= rewards.getAccessories;
		m_GetFragments				= rewards.getFragments;
		m_GetItems					= rewards.getItems;
		m_GetOrnaments				= rewards.getOrnaments;
		m_GetPassiveItems			= rewards.getPassiveItems;
		m_Grade						= grade;
		m_RestTieme					= rest_time;
		m_IsNewRecoards				= isNewRecords;
		m_BestRecordeAnimation		= "logo_Bestrecord";
		m_BestRecoardScale			= Vector3.one;

		// The score-achieve block behind all rank-progress display, chosen the same way as the
		// rewards.
		m_TotalScoreReward = isTimeAttack ? m_Result.retRewards.timeAttackRewards.scoreAchieveRewards : m_Result.retRewards.scoreAttackRewards.scoreAchieveRewards;
		ShareHouseStatusModel.Param share = Singleton<GlobalDataManager>.I.ShareHouseStatus;
		m_addGold = m_Result.retRewards.shareHouseRewards.money;
		// Gain shown as soul, e.g. fromScore 1200 and currentScore 1750 give 550.
		m_addSoul = m_TotalScoreReward.currentScore - m_TotalScoreReward.fromScore;

		// 初期表示用
		m_NowCountValue = m_TotalScoreReward.fromScore;

		// グレード名再表示
		m_LabelGradeName.text = GetAchieveScoreRankName(idxAchieveScore);

		// Draws the label and gauge at fromScore before any animation starts.
		OnUpdateTotalCountUp(m_NowCountValue);

		if (m_TexMoneyIcon != null && share != null)
		{
			var target = GetEventMoneyIcon();
			// The callback compares this with null because the popup may be destroyed before the
			// load completes; a Unity object destroyed in the meantime compares equal to null.
			Singleton<ResourceManager>.I.LoadAsyncRequest(target,this, asset =>
			{
				if (asset != null && asset.asset != null && this != null)
				{
					var icon = asset.asset as Texture2D;
					m_TexMoneyIcon.gameObject.SetActive(true);
					m_TexMoneyIcon.mainTexture = icon;
				}
			});
		}


	}
	/// <summary>
	/// Waits for the whole count-up chain, runs the subclass hook, then plays the add-job logo when
	/// a job was added.
	/// </summary>
	protected override IEnumerator PlugEffect()
	{
		StartTotalCountUp();
		// The flag is set only after the last segment, which may come after several rank-up
		// windows.
		while (!isPlugEffectEnd)
		{
			yield return 0;
		}
		
		yield return StartCoroutine(AddEffectAction());

		if (m_Result.retRewards.shareHouseRewards.IsAddJob)
		{
			// job増えた演出
			GameObject logoObject = PopLogoAddJob();
			
			if (null != logoObject)
			{
				// The logo is placed at the new-record spot with the best-record scale and
				// destroyed once its animation stops.
				logoObject.transform.parent		= m_PlaceLogoNewRecord.transform;
				logoObject.transform.localPosition		= Vector3.zero;
				logoObject.transform.localScale	= m_BestRecoardScale;
				
				Animation animation = logoObject.transform.GetComponentInChildren<Animation>();
				animation.Play();
				
				while (animation.isPlaying)
				{
					yield return new WaitForEndOfFrame();
				}
				
				Destroy(logoObject);
			}
		}
	}

	/// <summary>
	/// Hook for subclasses; it ends at once here.
	/// </summary>
	protected virtual IEnumerator AddEffectAction()
	{
		yield break;
	}

	/// <summary>
	/// Animates the result figure from 0 to rest_time and finishes only when the tween completes.
	/// </summary>
	protected override IEnumerator CountupScoreNumAsync()
	{
		int iTweenWait = 1;
		int rest_time = m_RestTieme;

		int se_count = 0;
		
		// val goes from 0 to 1 and scales rest_time.
		Action<float> UpdateRestTImeView = (float val) =>
		{
			se_count++;
			if(se_count%2 ==0)Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
			
			if (m_resultType == ResultType.TimeAttack)
			{
				//商談時間用
				float remainTime = rest_time * val;

				// For 83456 ms the label becomes 01:23.45 (1 minute, 83 % 60 = 23 seconds, 8345 %
				// 100 = 45 hundredths).
				int totalMinuteCount = (int)(remainTime / 1000f / 60f);
				int totalSecondCount = (int)remainTime / 1000 % 60;
				int totalMilisecondCount = (int)((int)(remainTime / 1000f * 100f) % 100);

				m_LabelRestTime.text = string.Format("{0:D2}:{1:D2}.{2:D2}", totalMinuteCount, totalSecondCount, totalMilisecondCount);
			}
			else if (m_resultType == ResultType.DefenceScoreAttack)
			{
				int num = (int)(rest_time * val);
				m_LabelRestTime.text = string.Format("{0} ％",num);
			}
			else
			{
				int num = (int)(rest_time * val);
				m_LabelRestTime.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SCORE_ATTACK_RESULT_POINT_NUM), num);
			}
		};

		// Forces the final value and lowers iTweenWait to 0, which ends the wait loop below.
		Action CompleteRestTimeView = ()=> {
			Singleton<SoundManager>.I.Play(SoundManager.SE.gold, false, 0f);
			UpdateRestTImeView(1);
			iTweenWait--;
		};

		// 商談時間
		iTween.ValueTo(gameObject, iTween.Hash(
			"name",			"iTweenSkipOK",
			"from",			0,
			"to",			1,
			"time",			rest_time <= 0 ? 0.01f : 1.0f, // 残り時間がない可能性を排除
			"onupdate",		UpdateRestTImeView,
			"oncomplete",	CompleteRestTimeView
		));

		yield return new WaitForEndOfFrame();

		// 再生開始したopenAnimの終了時にスキップできるかをチェックする
		checkAutoSkip();

		// The tween lasts 1 second, or 0.01 second when rest_time is zero or negative, so this
		// loop always ends.
		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	#region Logo

	/// <summary>
	/// Uses the share-house best-record logo and plays its sound as the logo is created.
	/// </summary>
	protected override GameObject PopLogoBestRecord()
	{
		GameObject popObject = Instantiate(Singleton<ResourceManager>.I.Load(PATH_LOGO_BEST_RECORD)) as GameObject;
		Singleton<SoundManager>.I.PlaySplitSE(BEST_SCORE_SE,false,0,false);
		return popObject;
	}

	/// <summary>
	/// The sound plays first; a custom logo asset from the reward info is used if present,
	/// otherwise the default add-job logo.
	/// </summary>
	protected GameObject PopLogoAddJob()
	{
		Singleton<SoundManager>.I.PlaySplitSE(ADD_JOB_SE,false,0,false);
		if (m_ShareHouseRewardInfo.GetAddJobLogoAsset() != null)
		{
			GameObject popObject = Instantiate(Singleton<ResourceManager>.I.Load(m_ShareHouseRewardInfo.GetAddJobLogoAsset())) as GameObject;
			return popObject;
		}
		else
		{
			GameObject popObject = Instantiate(Singleton<ResourceManager>.I.Load(PATH_LOGO_ADD_JOB)) as GameObject;
			return popObject;
		}
	}

	#endregion

	/// <summary>
	/// m_Grade, set in SetupParameters, indexes GradeNames.
	/// </summary>
	protected override string GetRewardTitle()
	{
		return string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SHAREHOUSE_RESULT_JOB_GET_TITLE), GradeNames[m_Grade]);
	}
	/// <summary>
	/// Both boost checks use the event-money flag; soul is never shown as boosted.
	/// </summary>
	protected override bool IsBoost()
	{
		return m_Result.IsBoostedEventMoney();
	}

	protected override bool IsBoostMoney()
	{
		return m_Result.IsBoostedEventMoney();
	}

	protected override bool IsBoostSoul()
	{
		return false;
	}

	/// <summary>
	/// Starts one count-up segment from m_NowCountValue toward the next threshold or the final
	/// score.
	/// </summary>
	protected void StartTotalCountUp()
	{
		float delay = 0f;
		// 画面展開
		if ( !isScoreStart ) // initで呼ばれてから変化しないと成立しないので、初回のみで良い
		{
			Action<float> onUpdateWindow = OnUpdateScoreWindow;
			Action onCompleteWindow		= OnCompleteScoreWindow;

			// On the first call this is the x position after Init's 800-unit shift.
			var fromX = m_PlaceTotal.transform.localPosition.x;

			// 0.2 second is both the slide time and the count-up delay, so counting starts as the
			// panel arrives; later segments use no delay.
			delay = 0.2f;

			iTween.ValueTo(gameObject, iTween.Hash(
				"name",			"iTweenSkipOK",
				"from",			fromX,
				"to",			0f,
				"time",			delay,
				"onupdate",		onUpdateWindow,
				"oncomplete",	onCompleteWindow
			));
		}

		// 画面が表示されてからカウントアップ開始
		waitStep = true;
		float from = m_NowCountValue;
		float to = m_TotalScoreReward.currentScore;
		// While a further threshold exists, the segment stops at the smaller of the final score
		// and that threshold, so each rank-up is shown at its border.
		if (!isNoNext(m_NowCountValue))
		{
			to = Mathf.Min(m_TotalScoreReward.currentScore, GetAchieveScoreNext());
		}
		float step = to - from;
		// Each segment lasts 2 seconds times its share of the total gain. From 100 to 500 with a
		// threshold at 300, the two segments take 1 second each; a zero gain gives 0, which is
		// raised to 0.01.
		float all = m_TotalScoreReward.currentScore - m_TotalScoreReward.fromScore;

		// 超ゆっくり見せる
		float time = (all > 0f) ? 2f * step / all : 0f;

		Action<float> onUpdate	= OnUpdateTotalCountUp;
		Action onComplete		= OnCompleteTotalCountUp;

		iTween.ValueTo(gameObject, iTween.Hash(
			"name",			"iTweenSkipOK",
			"from",			from,
			"to",			to,
			"time",			Mathf.Max(time,0.01f),
			"delay",		delay,
			"onupdate",		onUpdate,
			"oncomplete",	onComplete
		));
	}

	/// <summary>
	/// Moves only the x position, keeping y and z.
	/// </summary>
	protected void OnUpdateScoreWindow(float val)
	{
		Vector3 vec = m_PlaceTotal.transform.localPosition;
		vec.x = val;
		m_PlaceTotal.transform.localPosition = vec;
	}
	/// <summary>
	/// Snaps x to exactly 0 and marks the slide as done.
	/// </summary>
	protected void OnCompleteScoreWindow()
	{
		Vector3 vec = m_PlaceTotal.transform.localPosition;
		vec.x = 0f;
		m_PlaceTotal.transform.localPosition = vec;
		isScoreStart = true;
	}
	/// <summary>
	/// "#,0" groups thousands, e.g. 12345 shows as "12,345" followed by the unit.
	/// </summary>
	protected void OnUpdateTotalCountUp(float val)
	{
		m_NowCountValue = Util.Ftoi(val);

		m_LabelTotalScore.text = m_NowCountValue.ToString("#,0") + " " + m_TotalScoreReward.unit;

		// At the top rank the "next" readout is swapped for the no-next panel and the gauge is
		// shown full.
		if (isNoNext(m_NowCountValue))
		{
			m_PlaceTotalNoNext.SetActive(true);
			m_PlaceTotalNextValue.SetActive(false);
			
			m_SliderGauge.value = 1;
		}
		else
		{
			m_LabelNextValue.text = (GetAchieveScoreNext() - m_NowCountValue).ToString("#,0") + " " + m_TotalScoreReward.unit;
			m_SliderGauge.value = GetSliderGaugeValue(m_NowCountValue);
		}
		m_CountSE++;
		if(m_CountSE %2 == 0)Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);
	}
	/// <summary>
	/// Either shows a rank-up and continues the chain, or draws the final state and releases
	/// PlugEffect.
	/// </summary>
	protected void OnCompleteTotalCountUp()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);

		// 次の段階へ
		if (isAchieveScoreNextWithRewards() &&
		    m_TotalScoreReward.currentScore >= GetAchieveScoreNext())
		{

			// The label is set to the exact threshold rather than the last tweened value.
			m_LabelTotalScore.text = GetAchieveScoreNext().ToString("#,0") + " " + m_TotalScoreReward.unit;
			
			m_LabelNextValue.text = "0 " + m_TotalScoreReward.unit;

			// 次のテキストに更新
			m_LabelGradeName.text = GetAchieveScoreRankName(idxAchieveScore);

			m_SliderGauge.value = 1;

			resetAutoSkip();

			StartCoroutine(ShowBorderOver());
		}
		else
		{
			// Final state: the label and gauge use currentScore itself.
			m_LabelTotalScore.text = m_TotalScoreReward.currentScore.ToString("#,0") + " " + m_TotalScoreReward.unit;

			if (isNoNext(m_TotalScoreReward.currentScore))
			{
				m_PlaceTotalNoNext.SetActive(true);
				m_PlaceTotalNextValue.SetActive(false);
				
				m_SliderGauge.value = 1;
				
			}
			else
			{
				m_LabelNextValue.text = (GetAchieveScoreNext() - m_TotalScoreReward.currentScore).ToString("#,0") + " " + m_TotalScoreReward.unit;
				
				m_SliderGauge.value = GetSliderGaugeValue(m_TotalScoreReward.currentScore);
			}

			iTween.StopByName(gameObject, "se");
			waitStep = false;
			// Releases the wait loop in PlugEffect.
			isPlugEffectEnd = true;

		}
	}

	// 現在ランクの開始スコア
	protected float GetAchieveScoreFrom()
	{
		// At index 0 the lower bound is lastInfo.score; after k rank-ups it is the achieveScore of
		// the k-th crossed entry.
		if(0 <= idxAchieveScore - 1 && idxAchieveScore -1 < m_TotalScoreReward.getRewards.Count)
		{
			return m_TotalScoreReward.getRewards[idxAchieveScore-1].achieveScore;
		}
		else
		{
			return m_TotalScoreReward.lastInfo.score;
		}
	}

	// ランクアップに必要なスコア or ランク名称未達時の必要総合スコア
	protected float GetAchieveScoreNext()
	{
		// The next crossed threshold, or nextInfo.score once all crossed ones have been shown.
		if(0 <= idxAchieveScore && idxAchieveScore < m_TotalScoreReward.getRewards.Count)
		{
			return m_TotalScoreReward.getRewards[idxAchieveScore].achieveScore;
		}
		else
		{
			return m_TotalScoreReward.nextInfo.score;
		}
	}

	// 現在のランク名称
	protected string GetAchieveScoreRankName(int index)
	{
		// An index of -1 or past the list falls back to lastInfo.rankName; ShowRankUp relies on
		// this for the previous rank at index 0.
		if(0 <= index && index < m_TotalScoreReward.getRewards.Count)
		{
			return m_TotalScoreReward.getRewards[index].rankName;
		}
		else
		{
			return m_TotalScoreReward.lastInfo.rankName;
		}
	}
	// 現在のランクの報酬情報
	protected QuestCompleteModel.RewardInfo GetAchieveScoreReward(int index)
	{
		// Returns null when no crossed threshold is at this index.
		if(0 <= index && index < m_TotalScoreReward.getRewards.Count)
		{
			return m_TotalScoreReward.getRewards[index].rewards;
		}
		else
		{
			return null;
		}
	}

	// 一番上にいっているかどうか
	protected bool isAchieveScoreNextWithRewards()
	{
		// True while crossed thresholds remain to be shown.
		if(0 <= idxAchieveScore && idxAchieveScore < m_TotalScoreReward.getRewards.Count)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Always false while crossed thresholds remain; otherwise true only when nextInfo marks the
	/// end (isEnd == 1) and the score has reached nextInfo.score.
	/// </summary>
	protected bool isNoNext(int score)
	{
		bool ret = false;

		if(0 <= idxAchieveScore && idxAchieveScore < m_TotalScoreReward.getRewards.Count)
		{
			return ret;
		}

		if(m_TotalScoreReward.nextInfo.isEnd == 1 &&
		   score >= m_TotalScoreReward.nextInfo.score )
		{
			ret = true;
		}


		return ret;
	}

	/// <summary>
	/// Fraction of the current rank band, e.g. from 200, next 600 and now 300 give 0.25.
	/// </summary>
	protected float GetSliderGaugeValue( int now )
	{
		float from	= GetAchieveScoreFrom();
		float next	= GetAchieveScoreNext();
		
		return (now - from) / (float)(next - from);
	}

	/// <summary>
	/// After the window closes, the index moves on and the next segment starts with no slide and no
	/// delay, because isScoreStart is already true.
	/// </summary>
	protected IEnumerator ShowBorderOver()
	{
		yield return StartCoroutine(ShowRankUp());

		// 次の演出に移る
		idxAchieveScore++;
		StartTotalCountUp();
	}
	/// <summary>
	/// Rank number of the next threshold, using the same fallback as GetAchieveScoreNext.
	/// </summary>
	protected int GetAchieveRankNext()
	{
		if(0 <= idxAchieveScore && idxAchieveScore < m_TotalScoreReward.getRewards.Count)
		{
			return m_TotalScoreReward.getRewards[idxAchieveScore].rank;
		}
		else
		{
			return m_TotalScoreReward.nextInfo.rank;
		}
	}

	/// <summary>
	/// Shows the rank-up logo, effect and rank window, and returns only after the user closes the
	/// window.
	/// </summary>
	protected IEnumerator ShowRankUp()
	{
		// No window once every crossed threshold has been shown.
		if(idxAchieveScore >= m_TotalScoreReward.getRewards.Count)
		{
			yield break;
		}

		// ひとつ前のtimeAttackの成績を消しておく
		if (m_LogoObjectGrade != null)
		{
			// Removes the previous grade logo and shows the grade texture again.
			Destroy(m_LogoObjectGrade);
			m_LogoObjectGrade = null;
			m_TextureGrade[m_Grade].gameObject.SetActive(true);
		}

		bool bWait = true;
		string file_path = PATH_LOGO;

		// システム生成物
		GameObject tmpObj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultShareHouseRankWindow")) as GameObject;
		// The window is placed under the system GUI parent, and its layer is set so it draws
		// there.
		tmpObj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		tmpObj.transform.localPosition = Vector3.zero;
		tmpObj.transform.localScale = Vector3.one;
		Util.SetLayerInChildren(tmpObj.transform, LayerMask.NameToLayer("SystemGUI"));

		// エフェクトの親となる
		GameObject logoBorderOver =  Instantiate(Singleton<ResourceManager>.I.Load(file_path)) as GameObject;


		var rankUpUI = tmpObj.GetComponent<UI_ResultShareHouseRankWindow>();
		bool isPlay = m_Result.retRewards.shareHouseRewards.IsPlayEvent;
		// Arguments are the new rank name, the previous one, the play flag, a close callback that
		// destroys the window and clears bWait, a callback that plays the logo's out animation,
		// and the new rank's rewards.
		rankUpUI.Open(GetAchieveScoreRankName(idxAchieveScore), GetAchieveScoreRankName(idxAchieveScore - 1), isPlay, ()=>{
			Destroy(tmpObj);
			bWait = false;
		}, () => {
			if(logoBorderOver!=null)
			{
				logoBorderOver.animation.Play("sharehouse_gradeup_Out");
			}
		}, GetAchieveScoreReward(idxAchieveScore) );
		
		// Kept for later so the stamp happens only after the logo animation ends.
		var pushAction = new Action (() => {
			if (rankUpUI != null)
			{
				rankUpUI.PushHanko();
			}
		});

		// rankUpエフェクト
		UnityEngine.GameObject effectObject = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(AssetModel.Effect.GetAssetPath(RANK_UP_EFFECT_ID))) as UnityEngine.GameObject;
		// The effect is a child of the logo, 10 units toward the camera, so it moves and is
		// destroyed with it.
		effectObject.transform.parent        = logoBorderOver.transform;
		effectObject.transform.localScale    = UnityEngine.Vector3.one;
		effectObject.transform.localEulerAngles = UnityEngine.Vector3.zero;
		effectObject.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -10f);
		Util.SetLayerInChildren(effectObject.transform, LayerMask.NameToLayer("SystemGUI"));
		
		if(logoBorderOver != null)
		{
			logoBorderOver.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
			logoBorderOver.transform.localPosition = new Vector3(0,0,0);
			logoBorderOver.transform.localScale = new Vector3(1,1,1);
			
			Util.SetLayerInChildren(logoBorderOver.transform, LayerMask.NameToLayer("SystemGUI"));

			// Shows the backdrop and plays the jingle, then waits for the logo animation.
			m_PlaceLogoBgCol.gameObject.SetActive(true);
			
			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup);
			
			logoBorderOver.animation.Play();
			
			while (logoBorderOver.animation.isPlaying) {
				yield return new WaitForEndOfFrame();
			}
		}
		
		// Stamps the window once the logo animation has finished.
		if (pushAction != null)
		{
			pushAction();
		}
		
		// bWait is cleared only by the window's close callback.
		while (bWait)
		{
			yield return new WaitForEndOfFrame();
		}

		// Both objects are destroyed and the backdrop hidden before control returns to
		// ShowBorderOver.
		Destroy(tmpObj);
		Destroy(logoBorderOver);
		
		m_PlaceLogoBgCol.gameObject.SetActive(false);

		yield return 0;
	}
}
