/*
 * Variant of the monthly boss result for a series of bosses fought in order. Open loads the shared
 * logos plus every boss's icon, then spends the party's total damage boss by boss, draining each
 * HP bar and marking each defeated boss with an X. The first boss the remaining damage cannot kill
 * ends the sequence. The final logo is chosen by the reward's bossStatus rather than by comparing
 * damage, and the rating panel shows preformatted strings. Init, the slide-ins and ScoreShow are
 * inherited from UI_ResultMonthlyBoss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.App.Scripts.UI.Result;

namespace Assets.App.Scripts.UI.Result
{
    public class UI_ResultMonthlySeriesBoss: UI_ResultMonthlyBoss
    {
        /// <summary>
        /// Loaded assets, keyed by path. BossShow looks each boss's icon up here, so Open must fill
        /// this first.
        /// </summary>
        private Dictionary<string, AssetModel> m_assets;

	    /// <summary>
	    /// 結果表示
	    /// </summary>
	    public override IEnumerator Open()
	    {
            List<string> paths = new List<string>();
            string logoPath = "TexturesDL/Quest/GameTypeRaid/Logo/title_" + m_rewards.theme + ".png";
            string failLogoPath = "Logo/Prefabs/MonthlyBoss/logo_monthlyBoss_Failure.prefab";
            string successLogoPath = "Logo/Prefabs/MonthlyBoss/logo_monthlyBoss_Success.prefab";
            string xLogoPath = "Logo/Prefabs/MonthlyBoss/logo_monthlyBoss_X.prefab";
            string itemPath = "TexturesDL/Event/" + int.Parse(m_rewards.theme) + "/eventMoney.png";
            string deadSound = AssetModel.Sound.GetAssetPath("dl_raid_result_damage");

            // Unlike the base class, an icon path for every boss is added after the shared assets.
            paths.AddRange(new string[]{ logoPath, failLogoPath, successLogoPath, xLogoPath, itemPath, deadSound});

            foreach (CoopQuestModel.MonthlyBoss.BossStatus boss in m_rewards.bossList)
            {
                paths.Add(boss.IconPath);
            }

            yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, delegate(AssetsModel ret)
            {
                m_assets = ret.results;
            },
            true, false, true, false));

            // Open stops here, with the window still hidden, when no results were delivered.
            if(m_assets == null)
            {
                yield break;
            }

            m_textureLogo.mainTexture = m_assets[logoPath].asset as Texture2D;

            // リソース使い回し
            foreach (UITexture image in m_itemImages)
            {
                image.mainTexture = m_assets[itemPath].asset as Texture2D;
            }

		    yield return StartCoroutine(BaseSlideIn());

		    yield return new WaitForSeconds(0.3f);

		    m_partyDamageLabel.gameObject.SetActive(true);

		    yield return new WaitForSeconds(0.2f);

            GameObject xlogo = null;
            // Damage is spent boss by boss: each boss takes the smaller of the remaining damage
            // and its hp. With 2500 damage and bosses of 1000 and 2000 hp, the first falls with
            // 1500 left over, and the second drains to 500, which ends the loop.
            int totalDamage = m_rewards.totalDamage;
            foreach (CoopQuestModel.MonthlyBoss.BossStatus boss in m_rewards.bossList)
            {
                // The X mark left by the previous defeated boss is destroyed before the next boss
                // is shown.
                if (xlogo != null)
                {
                    GameObject.Destroy(xlogo);
                }
                // Damage exactly equal to hp still counts as a defeat.
                bool isSuccess = totalDamage >= boss.hp;
                int damageVal = isSuccess ? boss.hp : totalDamage;
                yield return StartCoroutine(BossShow(boss, damageVal));
                totalDamage -= damageVal;
                if (isSuccess)
                {
                    if (xlogo == null)
                    {
                        xlogo = GameObject.Instantiate(m_assets[xLogoPath].asset) as GameObject;
                    }
                    xlogo.transform.SetParent(m_rootDeadEffect.transform, false);
                    Singleton<SoundManager>.I.PlaySplitSE("dl_raid_result_damage", false, 0f);
                    yield return new WaitForSeconds(0.4f);
                }

                yield return new WaitForSeconds(0.3f);

                if (!isSuccess)
                {
                    break;
                }
            }

            // bossStatus 1 shows the success logo, any other nonzero value shows the failure logo,
            // and 0 shows neither.
            if (m_rewards.bossStatus != 0)
            {
                bool success = m_rewards.bossStatus == 1;

                if (success)
                {
                    GameObject slogo = (GameObject)GameObject.Instantiate(m_assets[successLogoPath].asset);
                    slogo.transform.SetParent(m_rootDamageEffect.transform, false);
                    Singleton<SoundManager>.I.Play(SoundManager.SE.explore_logo_g_success, false);
                    // 成功
                }
                else
                {
                    GameObject flogo = (GameObject)GameObject.Instantiate(m_assets[failLogoPath].asset);
                    flogo.transform.SetParent(m_rootDamageEffect.transform, false);
                    Singleton<SoundManager>.I.Play(SoundManager.SE.explore_logo_fail, false);
                    // 失敗
                }
            }

            yield return StartCoroutine(ScoreSlideIn());

		    yield return new WaitForSeconds(0.5f);

		    yield return StartCoroutine(ScoreShow());

            m_labelSumScore.text = m_rewards.totalPoint.ToString();

		    yield return StartCoroutine(RatingShow());

		    m_buttonOK.gameObject.SetActive(true);

		    ///ボタン押すまで待ち
		    while (m_waitClose)
		    {
			    yield return new WaitForEndOfFrame();
		    }

		    m_buttonOK.gameObject.SetActive(false);
	    }

	    /// <summary>
	    /// 敵HP表示
	    /// </summary>
	    protected IEnumerator BossShow(CoopQuestModel.MonthlyBoss.BossStatus currentBoss, int damageVal)
	    {
            // Resets the bar and icon for this boss, then drains the bar from full to what
            // damageVal leaves. For example, HP 2000 with 1500 damage leaves 500 and tweens to
            // 0.25.
            long nextHp = System.Math.Max(0, currentBoss.HP - damageVal);
            double eRate = (double)nextHp / (double)currentBoss.HP;

            m_bossStatusUI.m_BossHpBar.value = 1f;
            m_bossStatusUI.m_BossCurrentHpLabel.text = currentBoss.hp.ToString();
            // The icon is found by the boss's IconPath key, which Open added to the load list.
            m_bossStatusUI.m_BossIcon.mainTexture = m_assets[currentBoss.IconPath].asset as Texture2D;

            int iTweenWait = 1;
            int coundSE = 0;
            iTween.ValueTo(this.gameObject, iTween.Hash("name", "iTweenSkipOK", "from", 1, "to", eRate, "time", 2,
            "onupdate",
                new System.Action<float>((float val) =>
                    {
                        m_bossStatusUI.SetHp((long)(val * currentBoss.HP), currentBoss.HP);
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
	        // Sets the exact final HP once the tween has finished.
	        m_bossStatusUI.SetHp(nextHp, currentBoss.HP);
	    }

        /// <summary>
        /// Uses the same slide-in and delayed reveal as the base class. The labels take
        /// stringBeforeScore and stringAfterScore, and the rating marks are not touched.
        /// </summary>
        protected override IEnumerator RatingShow()
        {
            m_rootRating.SetActive(true);

            m_ratingBefore.text = m_rewards.rate.stringBeforeScore;
            m_ratingAfter.text = m_rewards.rate.stringAfterScore;

            m_ratingAfter.gameObject.SetActive(false);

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
    }
}
