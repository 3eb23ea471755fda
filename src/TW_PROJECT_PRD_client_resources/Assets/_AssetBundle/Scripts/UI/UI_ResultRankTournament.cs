/*
 * Plays the result screen of a ranked tournament: the rival panel slides in, then the points
 * gained count up, then the total climbs through each rank threshold crossed in this quest. Init
 * must run first because it stores the score data and theme that GetPreLoadAssets and Open use to
 * build asset paths. Open sets the starting display from the old score, and PlugEffect drives the
 * stages one after another, polling counters that tween callbacks lower. The total count-up runs
 * one segment per threshold. A segment ending on a reward threshold plays the rank-up logo and
 * reward popup, moves m_rankRewardIndex on and starts the next segment, until the last segment
 * clears m_IsScoreAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ResultRankTournament : UI_ResultTournament
{
	private const string PATH_LOGO = "Logo/Prefabs/Tournament/";

	private const string PATH_LOGO_ACHIEVE_HEAD = "logo_rankup_";

	private const string PATH_LOGO_ACHIEVE_TAIL = ".prefab";

	private const string PATH_LOGO_GET_REWARD = "Logo/Prefabs/Tournament/logo_get_reward.prefab";

	private const string PATH_TEX = "TexturesDL/Quest/Tournament/";

	private const string PATH_TEX_RANK_HEAD = "rank_";

	private const string PATH_TEX_RANK_TAIL = ".png";

	[SerializeField]
	private UILabel m_LabelRivalPower;

	[SerializeField]
	private UILabel m_LabelBonus;

	[SerializeField]
	private UILabel m_LabelGetPoint;

	[SerializeField]
	private UILabel m_LabelRankTitle;

	[SerializeField]
	private UILabel m_LabelTotalPoint;

	[SerializeField]
	private UILabel m_LabelNextPoint;

	[SerializeField]
	private UITexture m_TextureRankIcon;

	[SerializeField]
	private UISlider m_PointGauge;

	[SerializeField]
	private GameObject m_PlaceRivalInfo;

	[SerializeField]
	private GameObject m_PlaceGetPoint;

	[SerializeField]
	private GameObject m_PlaceRankInfo;

	[SerializeField]
	private GameObject m_PlaceTotalNoNext;

	[SerializeField]
	private GameObject m_PlaceTotalNextValue;

	[SerializeField]
	private GameObject m_PlaceLogo;

	[SerializeField]
	private GameObject m_PlaceLogoBgCol;

	[SerializeField]
	private GameObject m_PlaceRankReward;

	/// <summary>
	/// Theme folder name placed between the base folder and the file name in every rank icon and
	/// logo path.
	/// </summary>
	private string m_strThemePath = string.Empty;

	/// <summary>
	/// Set by Init only when the ranking event has rival info; ClearTimeEffect slides the rival
	/// panel in only then.
	/// </summary>
	private bool m_IsRivalInfo;

	/// <summary>
	/// Index in getRewards of the next threshold to reach; index-1 is the last one reached. Values
	/// outside the list fall back to lastInfo below it and nextInfo above it.
	/// </summary>
	private int m_rankRewardIndex;

	/// <summary>
	/// True while the chain of total count-up segments runs; PlugEffect waits on it, and only the
	/// final segment's completion clears it.
	/// </summary>
	private bool m_IsScoreAction;

	/// <summary>
	/// Total shown right now, kept as an integer; each new segment starts counting from it.
	/// </summary>
	private int m_nowCountValue;

	private QuestCompleteModel.AreaScoreAchieveRewards m_scoreInfo;

	/// <summary>
	/// Counts updates across all segments so the count sound plays on every second update only.
	/// </summary>
	private int m_seCount;

	public override void Open(AssetsModel in_assets, Action onClose)
	{
		// Sets the starting state: gained points at 0, total and gauge at the old score, and index
		// -1, which falls back to the rank name from lastInfo.
		this.m_LabelGetPoint.text = 0.ToString();
		this.m_LabelTotalPoint.text = this.m_scoreInfo.fromScore.ToString("#,0") + " " + this.m_scoreInfo.unit;
		this.m_LabelRankTitle.text = this.GetAchieveScoreRankName(-1);
		this.m_PointGauge.value = this.GetSliderGaugeValue(this.m_scoreInfo.fromScore);
		this.m_nowCountValue = this.m_scoreInfo.fromScore;
		if (in_assets != null)
		{
			// The rank icon is looked up by the same path GetPreLoadAssets added, so both must
			// build it alike.
			this.m_TextureRankIcon.mainTexture = (in_assets.results[this.GetRankIconPath(this.m_scoreInfo.lastInfo.rank)].asset as Texture2D);
		}
		// These panels are hidden here so the effects can slide them in later.
		this.m_PlaceRivalInfo.gameObject.SetActive(false);
		this.m_PlaceGetPoint.gameObject.SetActive(false);
		this.m_PlaceRankInfo.gameObject.SetActive(false);
		base.Open(in_assets, onClose);
	}

	public override List<string> GetPreLoadAssets()
	{
		// Adds the current rank icon, the shared get-reward logo, and an icon plus a rank-up logo
		// for each reward threshold. Open and OnCompleteTotalCountUp later index the loaded
		// results by these exact paths.
		List<string> assetPaths = new List<string>();
		assetPaths.AddRange(base.GetPreLoadAssets());
		assetPaths.Add(this.GetRankIconPath(this.m_scoreInfo.lastInfo.rank));
		assetPaths.Add("Logo/Prefabs/Tournament/logo_get_reward.prefab");
		for (int i = 0; i < this.m_scoreInfo.getRewards.Count; i++)
		{
			assetPaths.Add(this.GetRankIconPath(this.m_scoreInfo.getRewards[i].rank));
			assetPaths.Add(this.GetRankLogoPath(this.m_scoreInfo.getRewards[i].rank));
		}
		return assetPaths;
	}

	private string GetRankIconPath(int rank)
	{
		// With theme T and rank 3 this gives "TexturesDL/Quest/Tournament/T/rank_3.png".
		return "TexturesDL/Quest/Tournament/" + this.m_strThemePath + "/rank_" + rank.ToString() + ".png";
	}

	private string GetRankLogoPath(int rank)
	{
		return "Logo/Prefabs/Tournament/" + this.m_strThemePath + "/logo_rankup_" + rank.ToString() + ".prefab";
	}

	public override void Init(QuestCompleteModel.Param in_result)
	{
		base.Init(in_result);
		// The theme is read through m_Result after base.Init, while the score data comes straight
		// from in_result.
		this.m_strThemePath = this.m_Result.retRewards.rankingRewards.scoreRewards.theme;
		this.m_scoreInfo = in_result.retRewards.rankingRewards.scoreRewards;
		QuestGenerateModel.RankingEventInfo rankingEvent = Singleton<InGameManager>.I.generate.rankingEvent;
		if (rankingEvent != null && rankingEvent.IsRivalInfo())
		{
			this.m_LabelRivalPower.text = rankingEvent.rivalPower.ToString();
			this.m_LabelBonus.text = rankingEvent.rivalBonus;
			this.m_LabelRivalPower.color = rankingEvent.GetRivalInfoColor();
			this.m_LabelBonus.color = rankingEvent.GetRivalInfoColor();
			this.m_IsRivalInfo = true;
		}
	}

	protected override IEnumerator ClearTimeEffect()
	{
		yield return base.StartCoroutine(base.ClearTimeEffect());
		if (this.m_IsRivalInfo)
		{
			int iTweenWait = 1;
			// MoveFrom animates from 1280 units right of the panel's place back to that place. The
			// oncomplete snaps it exactly to posEnd and lowers the wait counter that the loop
			// below polls.
			Vector3 posStart = this.m_PlaceRivalInfo.transform.localPosition + Vector3.right * 1280f;
			Vector3 posEnd = this.m_PlaceRivalInfo.transform.localPosition;
			this.m_PlaceRivalInfo.gameObject.SetActive(true);
			iTween.MoveFrom(this.m_PlaceRivalInfo.gameObject, iTween.Hash(new object[]
			{
				"name",
				"iTweenSkipOK",
				"position",
				posStart,
				"time",
				0.25f,
				"delay",
				0f,
				"islocal",
				true,
				"easetype",
				iTween.EaseType.easeInSine,
				"oncomplete",
				new Action<Vector3>(delegate(Vector3 v)
				{
					this.m_PlaceRivalInfo.transform.localPosition = posEnd;
					iTweenWait--;
				})
			}));
			// Waits one frame so the tween exists before the auto-skip check runs.
			yield return new WaitForEndOfFrame();
			this.checkAutoSkip();
			while (iTweenWait > 0)
			{
				yield return new WaitForEndOfFrame();
			}
		}
	}

	protected override IEnumerator PlugEffect()
	{
		// Each stage sets this counter to 1, starts a tween whose oncomplete lowers it, and then
		// polls until it reaches 0.
		int iTweenWait = 1;
		{
			Vector3 posStart = this.m_PlaceGetPoint.transform.localPosition + Vector3.right * 1280f;
			{
				Vector3 posEnd = this.m_PlaceGetPoint.transform.localPosition;
				this.m_PlaceGetPoint.gameObject.SetActive(true);
				iTween.MoveFrom(this.m_PlaceGetPoint.gameObject, iTween.Hash(new object[]
				{
					"name",
					"iTweenSkipOK",
					"position",
					posStart,
					"time",
					0.25f,
					"delay",
					0f,
					"islocal",
					true,
					"easetype",
					iTween.EaseType.easeInSine,
					"oncomplete",
					new Action<Vector3>(delegate(Vector3 v)
					{
						this.m_PlaceGetPoint.transform.localPosition = posEnd;
						// The count sound marks the moment the gained-points panel lands.
						Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
						iTweenWait--;
					})
				}));
			}
		}
		yield return new WaitForEndOfFrame();
		this.checkAutoSkip();
		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		iTweenWait = 1;
		// Points gained this quest. For example, fromScore 1000 and currentScore 2500 give 1500,
		// and the label below shows "750" plus the unit halfway through.
		int getScore = this.m_Result.retRewards.rankingRewards.scoreRewards.currentScore - this.m_Result.retRewards.rankingRewards.scoreRewards.fromScore;
		int se_count = 0;
		Action<float> UpdateGetScore = delegate(float val)
		{
			se_count++;
			if (se_count % 2 == 0)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5f);
			}
			float shownScore = (float)getScore * val;
			this.m_LabelGetPoint.text = shownScore.ToString("#,0") + " " + this.m_scoreInfo.unit;
		};
		// Completion forces the factor to 1 so the label ends on the exact total, whatever the
		// last update showed.
		Action CompleteGetScore = delegate
		{
			UpdateGetScore.Invoke(1f);
			iTweenWait--;
		};
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"name",
			"iTweenSkipOK",
			"from",
			0,
			"to",
			1,
			"time",
			(getScore <= 0) ? 0.01f : 1f,
			"onupdate",
			UpdateGetScore,
			"oncomplete",
			CompleteGetScore
		}));
		yield return new WaitForEndOfFrame();
		this.checkAutoSkip();
		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		{
			Vector3 posStart = this.m_PlaceRankInfo.transform.localPosition + Vector3.right * 1280f;
			{
				Vector3 posEnd = this.m_PlaceRankInfo.transform.localPosition;
				this.m_PlaceRankInfo.gameObject.SetActive(true);
				iTween.MoveFrom(this.m_PlaceRankInfo.gameObject, iTween.Hash(new object[]
				{
					"name",
					"iTweenSkipOK",
					"position",
					posStart,
					"time",
					0.25f,
					"delay",
					0f,
					"islocal",
					true,
					"easetype",
					iTween.EaseType.easeInSine,
					"oncomplete",
					new Action<Vector3>(delegate(Vector3 v)
					{
						this.m_PlaceRankInfo.transform.localPosition = posEnd;
						iTweenWait--;
					})
				}));
			}
		}
		yield return new WaitForEndOfFrame();
		this.checkAutoSkip();
		while (iTweenWait > 0)
		{
			yield return new WaitForEndOfFrame();
		}
		// Must be set before the count-up starts, since its final completion clears it and ends
		// the wait below.
		this.m_IsScoreAction = true;
		this.StartTotalCountUp();
		yield return new WaitForEndOfFrame();
		this.checkAutoSkip();
		while (this.m_IsScoreAction)
		{
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}

	private void StartTotalCountUp()
	{
		float startScore = (float)this.m_nowCountValue;
		float endScore = (float)this.m_scoreInfo.currentScore;
		// A segment ends at the next threshold or at currentScore, whichever is lower. When no
		// next threshold remains, it runs straight to currentScore.
		if (!this.isNoNext(this.m_nowCountValue))
		{
			endScore = Mathf.Min((float)this.m_scoreInfo.currentScore, this.GetAchieveScoreNext());
		}
		float scoreDiff = endScore - startScore;
		float totalGain = (float)(this.m_scoreInfo.currentScore - this.m_scoreInfo.fromScore);
		// A segment's length is its share of 2 s set by the total gain. For example, from 1000 to
		// a threshold at 2000 with fromScore 1000 and currentScore 3000 gives 2·1000/2000 = 1 s,
		// so all segments together last about 2 s. The Max below keeps at least 0.01 s.
		float time = (totalGain <= 0f) ? 0f : (2f * scoreDiff / totalGain);
		Action<float> action = new Action<float>(this.OnUpdateTotalCountUp);
		Action onComplete = new Action(this.OnCompleteTotalCountUp);
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		{
			"name",
			"iTweenSkipOK",
			"from",
			startScore,
			"to",
			endScore,
			"time",
			Mathf.Max(time, 0.01f),
			"delay",
			0f,
			"onupdate",
			action,
			"oncomplete",
			onComplete
		}));
	}

	private void OnUpdateTotalCountUp(float val)
	{
		this.m_nowCountValue = Util.Ftoi(val);
		this.m_LabelTotalPoint.text = this.m_nowCountValue.ToString("#,0") + " " + this.m_scoreInfo.unit;
		// Past the final rank, the next-points panel is swapped for its no-next panel and the
		// gauge is held full.
		if (this.isNoNext(this.m_nowCountValue))
		{
			this.m_PlaceTotalNoNext.SetActive(true);
			this.m_PlaceTotalNextValue.SetActive(false);
			this.m_PointGauge.value = 1f;
		}
		else
		{
			this.m_LabelNextPoint.text = (this.GetAchieveScoreNext() - this.m_nowCountValue).ToString("#,0") + " " + this.m_scoreInfo.unit;
			this.m_PointGauge.value = this.GetSliderGaugeValue(this.m_nowCountValue);
		}
		this.m_seCount++;
		if (this.m_seCount % 2 == 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);
		}
	}

	private void OnCompleteTotalCountUp()
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);
		// The segment ended on a reward threshold that the new score reached. The display snaps to
		// that threshold, the rank title and icon move up, and ShowBorderOver runs the rank-up
		// before the next segment.
		if (this.IsAchieveScoreNextWithRewards() && this.m_scoreInfo.currentScore >= this.GetAchieveScoreNext())
		{
			this.m_LabelTotalPoint.text = this.GetAchieveScoreNext().ToString("#,0") + " " + this.m_scoreInfo.unit;
			this.m_LabelNextPoint.text = "0 " + this.m_scoreInfo.unit;
			this.m_LabelRankTitle.text = this.GetAchieveScoreRankName(this.m_rankRewardIndex);
			// This icon must be among the getRewards icons added by GetPreLoadAssets.
			this.m_TextureRankIcon.mainTexture = (this.assets.results[this.GetRankIconPath(this.GetAchieveRankNext())].asset as Texture2D);
			this.m_PointGauge.value = 1f;
			// Resets the auto-skip state before the rank-up sequence.
			this.resetAutoSkip();
			base.StartCoroutine(this.ShowBorderOver());
		}
		else
		{
			// Last segment: shows the final score and the remaining points or the no-next panel.
			// Clearing m_IsScoreAction then lets PlugEffect finish.
			this.m_LabelTotalPoint.text = this.m_scoreInfo.currentScore.ToString("#,0") + " " + this.m_scoreInfo.unit;
			if (this.isNoNext(this.m_scoreInfo.currentScore))
			{
				this.m_PlaceTotalNoNext.SetActive(true);
				this.m_PlaceTotalNextValue.SetActive(false);
				this.m_PointGauge.value = 1f;
			}
			else
			{
				this.m_LabelNextPoint.text = (this.GetAchieveScoreNext() - this.m_scoreInfo.currentScore).ToString("#,0") + " " + this.m_scoreInfo.unit;
				this.m_PointGauge.value = this.GetSliderGaugeValue(this.m_scoreInfo.currentScore);
			}
			this.m_IsScoreAction = false;
		}
	}

	private float GetAchieveScoreFrom()
	{
		// Lower end of the gauge: the last reward threshold reached, or lastInfo.score while none
		// has been reached.
		if (0 <= this.m_rankRewardIndex - 1 && this.m_rankRewardIndex - 1 < this.m_scoreInfo.getRewards.Count)
		{
			return (float)this.m_scoreInfo.getRewards[this.m_rankRewardIndex - 1].achieveScore;
		}
		return (float)this.m_scoreInfo.lastInfo.score;
	}

	private float GetAchieveScoreNext()
	{
		// Upper end of the gauge: the reward threshold now targeted, or nextInfo.score once all of
		// them have been passed.
		if (0 <= this.m_rankRewardIndex && this.m_rankRewardIndex < this.m_scoreInfo.getRewards.Count)
		{
			return (float)this.m_scoreInfo.getRewards[this.m_rankRewardIndex].achieveScore;
		}
		return (float)this.m_scoreInfo.nextInfo.score;
	}

	private string GetAchieveScoreRankName(int index)
	{
		// Any index outside getRewards, as the -1 used by Open, gives lastInfo's rank name.
		if (0 <= index && index < this.m_scoreInfo.getRewards.Count)
		{
			return this.m_scoreInfo.getRewards[index].rankName;
		}
		return this.m_scoreInfo.lastInfo.rankName;
	}

	/// <summary>
	/// Returns the reward of the threshold at index, or null when the index is out of range.
	/// </summary>
	private QuestCompleteModel.RewardInfo GetAchieveScoreReward(int index)
	{
		if (0 <= index && index < this.m_scoreInfo.getRewards.Count)
		{
			return this.m_scoreInfo.getRewards[index].rewards;
		}
		return null;
	}

	private bool IsAchieveScoreNextWithRewards()
	{
		return 0 <= this.m_rankRewardIndex && this.m_rankRewardIndex < this.m_scoreInfo.getRewards.Count;
	}

	private bool isNoNext(int score)
	{
		// No end can be reached while reward thresholds remain. After them, the end is reached
		// only when nextInfo is marked as the end (isEnd == 1) and the score has reached its
		// value.
		if (0 <= this.m_rankRewardIndex && this.m_rankRewardIndex < this.m_scoreInfo.getRewards.Count)
		{
			return false;
		}
		return this.m_scoreInfo.nextInfo.isEnd == 1 && score >= this.m_scoreInfo.nextInfo.score;
	}

	private float GetSliderGaugeValue(int now)
	{
		float achieveScoreFrom = this.GetAchieveScoreFrom();
		float achieveScoreNext = this.GetAchieveScoreNext();
		// Fraction of the way from the lower to the upper threshold. For example, from 1000, next
		// 2000 and now 1500 give 0.5.
		return ((float)now - achieveScoreFrom) / (achieveScoreNext - achieveScoreFrom);
	}

	private IEnumerator ShowBorderOver()
	{
		yield return base.StartCoroutine(this.ShowRankUp());
		// The index moves on only after the rank-up and reward have been shown, so those still
		// read the threshold just reached.
		this.m_rankRewardIndex++;
		this.StartTotalCountUp();
		yield break;
	}

	private int GetAchieveRankNext()
	{
		if (0 <= this.m_rankRewardIndex && this.m_rankRewardIndex < this.m_scoreInfo.getRewards.Count)
		{
			return this.m_scoreInfo.getRewards[this.m_rankRewardIndex].rank;
		}
		return this.m_scoreInfo.nextInfo.rank;
	}

	private int GetAchieveRankNow()
	{
		if (0 <= this.m_rankRewardIndex - 1 && this.m_rankRewardIndex - 1 < this.m_scoreInfo.getRewards.Count)
		{
			return this.m_scoreInfo.getRewards[this.m_rankRewardIndex - 1].rank;
		}
		return this.m_scoreInfo.lastInfo.rank;
	}

	private IEnumerator ShowRankUp()
	{
		if (!this.IsAchieveScoreNextWithRewards())
		{
			yield break;
		}
		// A reward threshold with the same rank as the current one has no rank-up, so the shared
		// get-reward logo is shown in its place.
		int nextRank = this.GetAchieveRankNext();
		string file_path = this.GetRankLogoPath(nextRank);
		if (this.GetAchieveRankNow() == this.GetAchieveRankNext())
		{
			file_path = "Logo/Prefabs/Tournament/logo_get_reward.prefab";
		}
		GameObject logoBorderOver = UnityEngine.Object.Instantiate(Singleton<ResourceManager>.I.Load(file_path)) as GameObject;
		if (logoBorderOver != null)
		{
			logoBorderOver.transform.parent = this.m_PlaceLogo.transform;
			logoBorderOver.transform.localPosition = new Vector3(0f, 0f, 0f);
			// The logo prefab is scaled by 640 to fit under the UI root.
			logoBorderOver.transform.localScale = new Vector3(640f, 640f, 640f);
			Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Rankup, false);
			logoBorderOver.animation.Play("in");
			// Waits for the "in" animation, then the reward popup, then the "out" animation before
			// the logo is destroyed.
			while (logoBorderOver.animation.isPlaying)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		yield return base.StartCoroutine(this.ShowReward());
		if (logoBorderOver != null)
		{
			logoBorderOver.animation.Play("out");
			while (logoBorderOver.animation.isPlaying)
			{
				yield return new WaitForEndOfFrame();
			}
			UnityEngine.Object.Destroy(logoBorderOver);
			logoBorderOver = null;
			// The logo background is hidden only when a logo was loaded.
			this.m_PlaceLogoBgCol.gameObject.SetActive(false);
		}
		yield return 0;
		yield break;
	}

	private IEnumerator ShowReward()
	{
		if (!this.IsAchieveScoreNextWithRewards())
		{
			yield break;
		}
		// Reads the reward of the threshold just reached, which is still at m_rankRewardIndex
		// since ShowBorderOver moves it on afterwards.
		QuestCompleteModel.RewardInfo rewards = this.m_scoreInfo.getRewards[this.m_rankRewardIndex].rewards;
		if (rewards == null)
		{
			yield break;
		}
		bool bWait = true;
		GameObject tmpObj = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("UI/Prefabs/UI_ResultAreaScoreAchieveReward")) as GameObject;
		tmpObj.transform.parent = this.m_PlaceRankReward.transform;
		tmpObj.transform.localPosition = Vector3.zero;
		tmpObj.transform.localScale = Vector3.one;
		UI_ResultAreaScoreAchieveReward tempComp = tmpObj.GetComponent<UI_ResultAreaScoreAchieveReward>();
		// The popup's close callback destroys it and ends the wait, so the rank-up goes on only
		// after the player closes it.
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
		yield break;
	}
}
