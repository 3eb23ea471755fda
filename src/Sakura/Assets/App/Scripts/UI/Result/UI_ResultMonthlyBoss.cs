/*
 * Plays the result screen for a monthly boss quest. Init fills the static labels from the rewards
 * and hides the windows. The Open coroutine then loads the textures and logo prefabs, slides the
 * base window in, and drains the boss HP bar by the party's damage. It shows a success or failure
 * logo, lists each scored item and bonus rate while counting up the total, slides the rating in,
 * and waits for OK. Init must run before Open because Open reads m_rewards. OnButton feeds two
 * flags back into the running coroutine: one from a background tap and one from the OK button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.App.Scripts.UI.Result;

namespace Assets.App.Scripts.UI.Result
{
public class UI_ResultMonthlyBoss : MonoBehaviour
{
	#region UIobjects

    [SerializeField]
    protected GameObject m_windowBase;

    [SerializeField]
    protected GameObject m_damageWindow;

	[SerializeField]
	protected GameObject m_scoreWindow;

    [SerializeField]
    protected UITexture m_textureLogo;

	[SerializeField]
	protected UILabel m_questNameLabel;

	[SerializeField]
	protected UILabel m_partyDamageLabel;

    /// <summary>
    /// Holds the boss HP bar, current HP label and icon; BossShow drives the bar through SetHp.
    /// </summary>
    [SerializeField]
    protected UI_ResultRaid.UI_RaidBossStatus m_bossStatusUI; 

    [SerializeField]
    protected GameObject m_rootDamageEffect;

    [SerializeField]
    protected GameObject m_rootDeadEffect;

	[SerializeField]
	protected GameObject m_rootScoreRecord;

    // ボーナスレート.
    [SerializeField]
    protected GameObject m_rootBonusRate;
    // ボーナスレートリストアイテム.
    [SerializeField]
    protected UI_ResultRaid.UI_RaidBonusRate[] m_bonusRateUI = null;

	[SerializeField]
	protected GameObject m_rootSumScore;

	[SerializeField]
	protected UILabel m_labelSumScore;

    [SerializeField]
    protected UILabel m_labelSumScoreHead;

    [SerializeField]
    protected UILabel m_labelSumScoreUnit;

	[SerializeField]
	protected GameObject m_rootRating;

	[SerializeField]
	protected UILabel m_ratingBefore;

	[SerializeField]
	protected UILabel m_ratingAfter;

	/// <summary>
	/// RatingShow indexes these marks with 0 for a drop, 1 for no change and 2 for a rise, and
	/// leaves only the matching one active.
	/// </summary>
	[SerializeField]
	protected GameObject[] m_rationgMarks;

    /// <summary>
    /// Open gives every entry the same event currency texture.
    /// </summary>
    [SerializeField]
    protected UITexture[] m_itemImages;

	[SerializeField]
	protected UIButton m_buttonOK;

	#endregion

	/// <summary>
	/// After showing the OK button, Open polls this flag every frame; OnButton clears it when OK is
	/// pressed.
	/// </summary>
	protected bool m_waitClose = true;

    /// <summary>
    /// Init sets this and every later step of Open reads it, so Init has to come first.
    /// </summary>
    protected QuestCompleteModel.MonthlyBossAchieveRewards m_rewards;

    /// <summary>
    /// A background tap sets this; from then on ScoreShow skips its half-second pauses.
    /// </summary>
    private bool m_autoSkip = false;

	/// <summary>
	///  OKボタン.
	/// </summary>
	protected void OnButton(GameObject buttonObj)
	{
		// Buttons are told apart by their GameObject name, so each case must match the scene's
		// object name exactly.
		switch (buttonObj.name)
		{
        case "Button (BG)":
                // 結果発表のスキップ
                m_autoSkip = true;
                // Acts on the tweens started on this object with the name iTweenSkipOK, which are
                // the HP drain in BossShow and the score counts in UpSumScore.
                iTween.StopAndCompleteByName(this.gameObject, "iTweenSkipOK");
                break;
			case "Button OK":
				// Releases the wait loop at the end of Open.
				m_waitClose = false;
				break;
		}
	}

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="rewards"></param>
	public virtual void Init(QuestCompleteModel.MonthlyBossAchieveRewards rewards)
	{
        m_rewards = rewards;

		// Everything except the sum-score block starts hidden, and Open reveals the pieces one by
		// one.
		m_windowBase.gameObject.SetActive(false);
		m_buttonOK.gameObject.SetActive(false);
		m_scoreWindow.gameObject.SetActive(false);
		m_partyDamageLabel.gameObject.SetActive(false);
		m_rootRating.SetActive(false);
		m_rootSumScore.SetActive(true);
		// The total starts at zero; ScoreShow counts it up later.
		m_labelSumScore.text = 0.ToString();
        m_labelSumScoreHead.text = rewards.name;
        m_labelSumScoreUnit.text = rewards.unit;
		m_questNameLabel.text = Singleton<GlobalDataManager>.I.m_CurrentQuest.name;

		// The bonus-rate area is shown only when there is at least one rate, so a null or empty
		// list hides it.
		bool isBonly = rewards.getPointRates != null && rewards.getPointRates.Length > 0;
		m_rootBonusRate.SetActive(isBonly);
		// Every row is blanked and hidden here, so that ScoreShow reveals only as many rows as
		// there are rates.
		foreach (UI_ResultRaid.UI_RaidBonusRate bonusRate in m_bonusRateUI)
		{
			bonusRate.root.SetActive(false);
			bonusRate.rateNameLabel.text = string.Empty;
			bonusRate.cofValLabel.text = string.Empty;
		}
		
        // The format #,0 adds group separators and no decimals, so 1234567 shows as 1,234,567.
        m_partyDamageLabel.text = rewards.totalDamage.ToString("#,0");
	}

	/// <summary>
	/// 結果表示.
	/// </summary>
	public virtual IEnumerator Open()
	{
        // The logo path uses theme as given. itemPath runs it through int.Parse, which throws if
        // theme is not numeric and drops leading zeros, so theme 007 gives Event/7.
        string logoPath = "TexturesDL/Quest/GameTypeRaid/Logo/title_" + m_rewards.theme + ".png";
        // Only the first boss is shown, so bossList needs at least one entry. Its id is
        // zero-padded to eight digits, so 1234 becomes 00001234.
        string iconPath = "TexturesDL/Monster/ThumbnailTextures/mns_" + m_rewards.bossList[0].id.ToString("D8") + ".png";
        string failLogoPath = "Logo/Prefabs/MonthlyBoss/logo_monthlyBoss_Failure.prefab";
        string successLogoPath = "Logo/Prefabs/MonthlyBoss/logo_monthlyBoss_Success.prefab";
        string xLogoPath = "Logo/Prefabs/MonthlyBoss/logo_monthlyBoss_X.prefab";
        string itemPath = "TexturesDL/Event/" + int.Parse(m_rewards.theme) + "/eventMoney.png";
        string deadSound = AssetModel.Sound.GetAssetPath("dl_raid_result_damage");

        AssetsModel assets = null;
        List<string> paths = new List<string> { logoPath, iconPath, failLogoPath, successLogoPath, xLogoPath, itemPath, deadSound};

        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate(AssetsModel ret)
        {
            assets = ret;
        },
        true, false, true, false));

        // If loading failed or returned fewer results than requested, Open ends here. The window
        // stays hidden and the OK button never appears.
        if (assets == null || assets.results.Count != paths.Count)
        {
            yield break;
        }

		m_textureLogo.mainTexture = assets.results[logoPath].asset as Texture2D;

        // The bar starts full and BossShow drains it from there.
        m_bossStatusUI.m_BossHpBar.value = 1f;
        m_bossStatusUI.m_BossCurrentHpLabel.text = m_rewards.bossList[0].hp.ToString();
        m_bossStatusUI.m_BossIcon.mainTexture = assets.results[iconPath].asset as Texture2D;

        // リソース使い回し
        foreach (UITexture image in m_itemImages)
        {
            image.mainTexture = assets.results[itemPath].asset as Texture2D;
        }

        yield return StartCoroutine(BaseSlideIn());

        yield return new WaitForSeconds(0.3f);

		m_partyDamageLabel.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.2f);

        yield return StartCoroutine(BossShow());


        yield return new WaitForSeconds(0.3f);

        // Success means the total damage reached the total boss HP, and equal values count as a
        // kill.
        bool success = m_rewards.totalBossHP <= m_rewards.totalDamage;

        if (success)
        {
            // On success the X mark goes under the dead-effect root, and 0.7 seconds later the
            // success logo goes under the damage-effect root.
            GameObject xlogo = (GameObject)GameObject.Instantiate(assets.results[xLogoPath].asset);
            xlogo.transform.SetParent(m_rootDeadEffect.transform, false);
            Singleton<SoundManager>.I.PlaySplitSE("dl_raid_result_damage", false, 0f);
            yield return new WaitForSeconds(0.7f);
            Singleton<SoundManager>.I.Play(SoundManager.SE.explore_logo_g_success, false);
            GameObject slogo = (GameObject)GameObject.Instantiate(assets.results[successLogoPath].asset);
            slogo.transform.SetParent(m_rootDamageEffect.transform, false);
            // 成功
        }
        else
        {
            GameObject flogo = (GameObject)GameObject.Instantiate(assets.results[failLogoPath].asset);
            flogo.transform.SetParent(m_rootDamageEffect.transform, false);
            Singleton<SoundManager>.I.Play(SoundManager.SE.explore_logo_fail, false);
            // 失敗
        }

        yield return StartCoroutine(ScoreSlideIn());

        yield return new WaitForSeconds(0.5f);

		yield return StartCoroutine(ScoreShow());

        // This replaces the total counted up by ScoreShow with the reward's totalPoint, written
        // without group separators.
        m_labelSumScore.text = m_rewards.totalPoint.ToString();

		yield return StartCoroutine(RatingShow());

		m_buttonOK.gameObject.SetActive(true);

		///ボタン押すまで待ち
		while (m_waitClose)
		{
			// Polls once per frame until OnButton receives Button OK.
			yield return new WaitForEndOfFrame();
		}

		m_buttonOK.gameObject.SetActive(false);
	}

	/// <summary>
	/// ベース表示
	/// </summary>
	protected IEnumerator BaseSlideIn()
	{
        m_windowBase.gameObject.SetActive(true);
        Singleton<SoundManager>.I.Play(SoundManager.SE.result_slide_card, false);

        int iTweenWait = 0;
        // posEnd is read before the tween moves the window, so it holds the resting position.
        Vector3 posStart = m_windowBase.transform.localPosition + Vector3.right * 1280.0f;
        Vector3 posEnd = m_windowBase.transform.localPosition;

        // MoveFrom slides the window in over 0.5 seconds from 1280 units to the right back to
        // where it sits. The completion callback then snaps it exactly to posEnd.
        iTween.MoveFrom(m_windowBase.gameObject, iTween.Hash("position", posStart, "time", 0.5f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete",
            new System.Action<Vector3>((Vector3 v) =>
            {
                m_windowBase.transform.localPosition = posEnd;
                iTweenWait = 0;
            })));

        while (iTweenWait > 0)
        {
            yield return null;
        }
	}


    /// <summary>
    /// スコアウィンドウ表示
    /// </summary>
    protected IEnumerator ScoreSlideIn()
    {
        m_scoreWindow.gameObject.SetActive(true);
        int iTweenWait = 0;
        Vector3 posStart = m_scoreWindow.transform.localPosition + Vector3.right * 1280.0f;
        Vector3 posEnd = m_scoreWindow.transform.localPosition;

        // Works the same way as the base window slide, but takes 0.35 seconds.
        iTween.MoveFrom(m_scoreWindow.gameObject, iTween.Hash("position", posStart, "time", 0.35f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete",
            new System.Action<Vector3>((Vector3 v) =>
            {
                m_scoreWindow.transform.localPosition = posEnd;
                iTweenWait = 0;
            })));

        while (iTweenWait > 0)
        {
            yield return null;
        }
    }

	/// <summary>
	/// 敵HP表示
	/// </summary>
	protected virtual IEnumerator BossShow()
	{
        int damageVal = m_rewards.totalDamage;
        int totalHP = m_rewards.totalBossHP;
        // Remaining HP is clamped at zero and turned into a fraction. For example, 1000 HP with
        // 400 damage gives nextHp 600 and eRate 0.6, while 1500 damage gives 0 and 0.0.
        int nextHp = System.Math.Max(0, totalHP - damageVal);
        double eRate = (double)nextHp / (double)totalHP;

        int iTweenWait = 1;
        int coundSE = 0;
		// Tweens a fraction from 1 down to eRate over 2 seconds. Each update multiplies it back
		// into HP for the bar, and every second update plays the count sound.
		iTween.ValueTo(this.gameObject, iTween.Hash("name", "iTweenSkipOK", "from", 1, "to", eRate, "time", 2,
        "onupdate",
            new System.Action<float>((float val) =>
                {
                    m_bossStatusUI.SetHp((long)(val * totalHP), totalHP);
                    ++coundSE;
                    if(coundSE % 2 == 0)
                    {
                        Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
                    }
                }),
        "oncomplete",
            new System.Action(() =>
            {
                iTweenWait = 0;
            })));

		while (iTweenWait > 0)
		{
			yield return null;
		}
		// Sets the exact final HP afterwards, because the last tweened float can be off after the
		// cast to long.
		m_bossStatusUI.SetHp(nextHp, totalHP);
	}

	/// <summary>
	/// 評価表示
	/// </summary>
	protected virtual IEnumerator RatingShow()
	{
		m_rootRating.SetActive(true);

        m_ratingBefore.text = m_rewards.rate.before.ToString();
        m_ratingAfter.text = m_rewards.rate.after.ToString();

        // The new rating stays hidden until the panel has slid in and another 0.2 seconds have
        // passed.
        m_ratingAfter.gameObject.SetActive(false);

        // For example, before 3 and after 5 pick index 2, and before 5 and after 5 pick index 1.
        int ratingIndex = m_rewards.rate.before <= m_rewards.rate.after ? 
            m_rewards.rate.before != m_rewards.rate.after ? 2 : 1 : 0; // index:1=前回と評点に変更なし. index:2=前回から評点UP. index:0=前回から評点DOWN.
		for (int index=0; index < m_rationgMarks.Length; ++index)
		{
            // Only the chosen mark stays active; any other entries in the array are hidden.
            m_rationgMarks[index].SetActive(index == ratingIndex);
		}

		int iTweenWait = 0;
		Vector3 posStart = m_rootRating.transform.localPosition + Vector3.right * 1280.0f;
		Vector3 posEnd = m_rootRating.transform.localPosition;

		iTween.MoveFrom(m_rootRating.gameObject, iTween.Hash("position", posStart, "time", 0.35f, "delay", 0.0f, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete",
		new System.Action<Vector3>((Vector3 v) =>
		{
			m_rootRating.transform.localPosition = posEnd;
			iTweenWait = 0;
		})));

		while (iTweenWait > 0)
		{
			yield return null;
		}

        yield return new WaitForSeconds(0.2f);

        m_ratingAfter.gameObject.SetActive(true);
	}


    /// <summary>
    /// スコア一覧を表示
    /// </summary>
    /// <returns></returns>
    protected IEnumerator ScoreShow()
    {
        int currentTotalScore = 0;

        // 結果
        Object scoreObj = Resources.Load("UI/Prefabs/UI_ResultRaidScoreItem");
        // Rows stack downward and each row's height is added before the next one. Two rows of
        // height 60 end up at y 0 and -60, and a third would start at -120.
        int headPosY = 0;
        foreach (QuestCompleteModel.MonthlyBossAchieveRewards.Point achieve in m_rewards.getPoints)
        {
            GameObject scoreItemObj = (GameObject)Instantiate(scoreObj, Vector3.zero, Quaternion.identity);
            UI_ResultRaidScoreItem scoreItem = scoreItemObj.GetComponent<UI_ResultRaidScoreItem>();
            scoreItem.transform.parent = m_rootScoreRecord.transform;
            scoreItem.transform.localScale = Vector3.one;
            scoreItem.transform.localPosition = Vector3.down * headPosY;
            scoreItem.gameObject.SetActive(true);
            scoreItem.SetTitleLabel(achieve.text);
            scoreItem.SetRecodeLabel(achieve.value);

            Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);

            // These pauses are skipped once the background has been tapped.
            if (!m_autoSkip)
            {
                yield return new WaitForSeconds(0.5f);
            }

            int p = achieve.point;
            // This is the running total of base points, which the bonus rates multiply afterwards.
            currentTotalScore += p;
            scoreItem.SetScoreLabel(p.ToString("#,0") + m_rewards.unit);

            Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);

            if (!m_autoSkip)
            {
                yield return new WaitForSeconds(0.5f);
            }

            headPosY += scoreItem.GetHeight();
        }

        
        // 合計
        int iTweenWait = 1;
        // Counts the total label up from 0 and waits for the tween's completion callback.
        UpSumScore(m_labelSumScore, 0f, currentTotalScore, () =>
        {
            iTweenWait = 0;
        });

        while (iTweenWait > 0)
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        // ボーナスレート
        if (m_rewards.getPointRates != null)
        {
            // uiIndex moves on only when a row was actually filled. If a row has no root, the next
            // rate tries that same slot again.
            int uiIndex = 0;
            foreach (QuestCompleteModel.MonthlyBossAchieveRewards.PointRate rateAchieve in m_rewards.getPointRates)
            {
                float rate = rateAchieve.rate;
                // Y座標ちょっとずらしながら表示していく
                UI_ResultRaid.UI_RaidBonusRate rateListItem = m_bonusRateUI[uiIndex];
                if (rateListItem != null && rateListItem.root != null)
                {
                    rateListItem.root.SetActive(true);
                    rateListItem.rateNameLabel.text = rateAchieve.text;
                    // The rate text comes from the RESULT_RAID_RATE message, used as a format
                    // string with the rate as its argument.
                    rateListItem.cofValLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_RAID_RATE), rate);
                    uiIndex++;
                    Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
                }

                // Rates compound on the running total: 1000 with rates 1.5 and then 1.2 gives 1500
                // and then 1800.
                float nextScore = currentTotalScore * rate;

                yield return new WaitForSeconds(0.3f);

                // 合計値にボーナスレートを適用する
                iTweenWait = 1;
                UpSumScore(m_labelSumScore, currentTotalScore, nextScore, () =>
                {
                    iTweenWait = 0;
                });

                while (iTweenWait > 0)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(0.3f);


                // The total is cut to an int before the next rate, so 1001 × 1.25 = 1251.25
                // becomes 1251.
                currentTotalScore = (int)nextScore;
            }
        }
    }

    /// <summary>
    /// Counts a label from start to end with a value tween named iTweenSkipOK. Each step is written
    /// with group separators, the count sound plays on every second update, and onComplete runs
    /// after one last sound.
    /// </summary>
    private void UpSumScore(UILabel label, float start, float end, System.Action onComplete = null)
    {
        float value = end - start;
        // A rise takes 1.5 seconds. An unchanged or falling value, such as a rate of 1.0 or less,
        // gets 0, which the tween call then raises to 0.01 seconds.
        float time = value > 0f ? 1.5f : 0f;

        int countSE = 0;
        System.Action<float> onupdate = (float val) =>
        {
            label.text = val.ToString("#,0");
            ++countSE;
            if(countSE % 2 == 0)
            {
                Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
            }
        };

        System.Action oncomplete = () =>
        {
            Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
            Util.SafeInvoke(onComplete);
        };

        iTween.ValueTo(this.gameObject, iTween.Hash(
            "name", "iTweenSkipOK",
            "from", start,
            "to", end,
            "time", Mathf.Max(time, 0.01f),
            "onupdate", onupdate,
            "oncomplete", oncomplete
        ));
    }
}
}
