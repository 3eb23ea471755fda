/*
 * Plays the roulette for one server result. Setup stores the parameters, loads each distinct
 * reward model once, fills the child sections by index in the load callback, and only then sets
 * m_IsReady. Open starts Play, which waits for that flag and shows the root, plus the background
 * if IsBgEnable is set. Play fades in if asked, then spins the highlight several laps and stops on
 * the section whose id equals hitId. It then waits for the reward dialog to close, fades out,
 * hides everything and calls onEnd. OnDestroy unloads whatever was loaded with this component as
 * owner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ドカーン(ルーレット). 各セクションを順に光らせて、当選セクション(サーバー決定)で止め、報酬を見せる
/// </summary>
public class UI_Roulette : MonoBehaviour
{
	// 周回数と1コマの間隔(秒). 最後の周で間隔をのばして止める
	private const int SPIN_LAPS = 3;
	/// <summary>
	/// Seconds per highlight step: every step before the last lap uses the minimum, and the delay
	/// eases up to the maximum by the final step.
	/// </summary>
	private const float STEP_TIME_MIN = 0.05f;
	private const float STEP_TIME_MAX = 0.4f;
	private const float FADE_TIME = 0.5f;
	private const float HIT_WAIT_TIME = 1.5f;

	public GameObject m_Root;

	[SerializeField]
	private UI_RouletteRewardDialog m_RewardDialog = null;

	[SerializeField]
	private UILabel m_LoginCountLabel = null;

	// 演出エフェクト
	[SerializeField]
	private int m_PickEffectId = 0;
	[SerializeField]
	private int m_HitEffectId = 0;
	[SerializeField]
	private int m_FloatEffectId = 0;

	private RouletteModel.Param m_Param;
	private UI_RouletteSection[] m_Sections = new UI_RouletteSection[0];
	private GameObject m_BackGroundObj;
	private bool m_IsReady = false;

	public DailyBonusModel.CampaignBonus CampaignBonus { get; set; }
	public int TotalLoginCount { get; set; }
	public bool IsBgEnable { get; set; }

	/// <summary>
	/// ルーレット後の操作の制限 (CommonUI の前面コライダーで受け付けなくする)
	/// </summary>
	public static void OpenRouletteObstacle()
	{
		// Blocks input behind the common UI's front collider until CloseRouletteAbstacle turns it
		// off.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
	}

	public static void CloseRouletteAbstacle()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}

	/// <summary>
	/// セクションに報酬を並べる (報酬モデルの読み込み後に準備完了)
	/// </summary>
	public void Setup(RouletteModel.Param param)
	{
		m_Param = param;
		m_IsReady = false;
		// -1 means no login count, and Play hides the label for it, so callers must set
		// TotalLoginCount after Setup.
		TotalLoginCount = -1;
		// Includes inactive children; sections pair with param.sections by index, and only the
		// shorter count is set up.
		m_Sections = m_Root.GetComponentsInChildren<UI_RouletteSection>(true);

		List<string> paths = new List<string>();
		foreach (RouletteModel.Section section in param.sections)
		{
			string path = RouletteModel.GetRewardModelPath(section.reward);
			// Skips empty paths and paths already listed, so each model is requested only once.
			if (!string.IsNullOrEmpty(path) && !paths.Contains(path))
			{
				paths.Add(path);
			}
		}

		// Play polls m_IsReady, so calling Open before this callback only delays the spin until
		// the models arrive.
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (AssetsModel assets) => {
			int count = Mathf.Min(m_Sections.Length, param.sections.Count);
			for (int i = 0; i < count; i++)
			{
				m_Sections[i].Setup(param.sections[i]);
			}
			m_IsReady = true;
		});
	}

	public void SetBackGroundObj(GameObject obj)
	{
		m_BackGroundObj = obj;
		// The background starts hidden; Play shows it only when IsBgEnable is true.
		m_BackGroundObj.SetActive(false);
	}

	/// <summary>
	/// ルーレットを回す. 報酬ダイアログを閉じたら onEnd
	/// </summary>
	public void Open(bool isFade, Action onEnd)
	{
		StartCoroutine(Play(isFade, onEnd));
	}

	private IEnumerator Play(bool isFade, Action onEnd)
	{
		while (!m_IsReady)
		{
			yield return null;
		}

		m_Root.SetActive(true);
		if (IsBgEnable && m_BackGroundObj != null)
		{
			m_BackGroundObj.SetActive(true);
		}
		if (m_LoginCountLabel != null)
		{
			// The label shows only for counts of 0 or more, so the -1 from Setup hides it.
			m_LoginCountLabel.gameObject.SetActive(TotalLoginCount > -1);
			m_LoginCountLabel.text = TotalLoginCount.ToString();
		}
		if (isFade)
		{
			yield return StartCoroutine(Fade(false));
		}

		int count = Mathf.Min(m_Sections.Length, m_Param.sections.Count);
		// FindIndex gives -1 when no section has hitId, and Max turns that into 0, so the first
		// section is shown as the hit.
		int hitIndex = Mathf.Max(0, m_Param.sections.FindIndex(s => s.id == m_Param.hitId));
		if (count > 0)
		{
			// Keeps the hit on a section that has a UI object, for example param index 9 with 8
			// sections becomes 7.
			hitIndex = Mathf.Min(hitIndex, count - 1);
			yield return StartCoroutine(Spin(count, hitIndex));
		}

		// 報酬
		bool isClosed = false;
		string title = (CampaignBonus != null) ? CampaignBonus.campaignComment : string.Empty;
		m_RewardDialog.Open(title, m_Param.sections[hitIndex], new List<TownMissionModel.Param>(), null, null, () => { isClosed = true; });
		while (!isClosed)
		{
			yield return null;
		}

		if (isFade)
		{
			yield return StartCoroutine(Fade(true));
		}
		m_Root.SetActive(false);
		if (m_BackGroundObj != null)
		{
			m_BackGroundObj.SetActive(false);
		}

		if (onEnd != null)
		{
			onEnd();
		}
	}

	// 順に光らせて hitIndex で止める
	private IEnumerator Spin(int count, int hitIndex)
	{
		// Example with 8 sections and hit 2: total is 26 and lastLapStart is 18. Steps 0 to 18
		// wait 0.05s. The rate then rises by 1/8 per step to 1 at step 26, and it is squared so
		// the slowdown builds toward the end. Step 26 lands on 26 % 8 = 2.
		int total = SPIN_LAPS * count + hitIndex;
		int lastLapStart = total - count;
		UI_RouletteSection prev = null;
		for (int step = 0; step <= total; step++)
		{
			// Wraps around the ring; the previous section is released before the new one is
			// highlighted.
			UI_RouletteSection current = m_Sections[step % count];
			if (prev != null)
			{
				prev.PlayReleaseAnim();
			}
			current.PlayPreReleaseAnim();
			prev = current;

			float rate = (step <= lastLapStart) ? 0f : (float)(step - lastLapStart) / count;
			yield return new WaitForSeconds(Mathf.Lerp(STEP_TIME_MIN, STEP_TIME_MAX, rate * rate));
		}

		// Because hitIndex < count, total % count equals hitIndex, so the spin has already stopped
		// on this section.
		UI_RouletteSection hit = m_Sections[hitIndex];
		hit.PlayPickAnim(m_PickEffectId);
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide);
		yield return new WaitForSeconds(HIT_WAIT_TIME);
		hit.PlayHitAnim(m_HitEffectId, m_FloatEffectId);
		hit.ExChangeItem(hit.IsBigHit);
		yield return new WaitForSeconds(HIT_WAIT_TIME);
	}

	/// <summary>
	/// Waits on the transition's onComplete; isOut true fades out with ColorOut, false fades in
	/// with ColorIn.
	/// </summary>
	private IEnumerator Fade(bool isOut)
	{
		bool isEnd = false;
		TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
		info.time = FADE_TIME;
		info.onComplete = () => { isEnd = true; };
		if (isOut)
		{
			Singleton<TransitionManager>.I.ColorOut(info);
		}
		else
		{
			Singleton<TransitionManager>.I.ColorIn(info);
		}
		while (!isEnd)
		{
			yield return null;
		}
	}

	private void OnDestroy()
	{
		// Frees the reward models that Setup requested with this component as owner.
		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}
	}
}
