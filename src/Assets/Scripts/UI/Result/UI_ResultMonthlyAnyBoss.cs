/*
 * Shows a monthly boss result that can cover several bosses. It loads the theme logo, event item
 * icon, success, failure and X logos, a damage sound and every boss icon. It then slides the panel
 * in, drains the total HP bar, and shows success or failure, followed by score, rating and the OK
 * button. BossShow sets IsRebellionSuccess, which Open reads right after it, so the order matters.
 * Open ends once m_waitClose turns false.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using static CoopQuestModel;
using UnityEngine;

namespace Assets.App.Scripts.UI.Result
{
	public class UI_ResultMonthlyAnyBoss: UI_ResultMonthlyBoss
	{
		[SerializeField]
		protected UITexture[] m_BossIcons;
		Dictionary<string, AssetModel> m_assets;
		bool IsRebellionSuccess;
		public override IEnumerator Open()
		{
			var paths = new List<string>();
			// theme is used as text for the logo but parsed as an int for the item path, so it
			// must be numeric. For example, "007" gives ".../Event/7/eventMoney.png" while the
			// logo keeps "title_007".
			var logoPath = "TexturesDL/Quest/GameTypeRaid/Logo/title_" + m_rewards.theme + ".png";
			var failLogoPath = "Logo/Prefabs/MonthlyBoss/logo_monthlyBoss_Failure.prefab";
			var successLogoPath = "Logo/Prefabs/MonthlyBoss/logo_monthlyBoss_Success.prefab";
			var xLogoPath = "Logo/Prefabs/MonthlyBoss/logo_monthlyBoss_X.prefab";
			var itemPath = "TexturesDL/Event/" + int.Parse(m_rewards.theme) + "/eventMoney.png";
			var deadSound = AssetModel.Sound.GetAssetPath("dl_raid_result_damage"); 

			paths.AddRange(new List<string>() { logoPath, failLogoPath, successLogoPath, xLogoPath, itemPath , deadSound });
			foreach (CoopQuestModel.MonthlyBoss.BossStatus boss in m_rewards.bossList)
			{
				paths.Add(boss.IconPath);
			}

			yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, ret => {

				m_assets = ret.results;
			}));

			// When loading yields no results, the sequence stops before anything is shown.
			if (m_assets == null)
				yield break;

			m_textureLogo.mainTexture = m_assets[logoPath].asset as Texture2D;
			foreach (var item in m_itemImages)
			{
				item.mainTexture = m_assets[itemPath].asset as Texture2D;
			}

			m_bossStatusUI.m_BossHpBar.value = 1;
			m_bossStatusUI.m_BossCurrentHpLabel.text = m_rewards.totalBossHP.ToString();

			// Only as many icons as m_BossIcons holds are filled. Extra bosses are skipped.
			for (int i = 0; i < m_rewards.bossList.Length; i++)
			{
				if (m_BossIcons.Length <= i)
					break;
				m_BossIcons[i].mainTexture = m_assets[m_rewards.bossList[i].IconPath].asset as Texture2D;
			}

			yield return StartCoroutine(BaseSlideIn());

			// ダメージ表示
			yield return new WaitForSeconds(0.3f);
			m_partyDamageLabel.gameObject.SetActive(true);

			// ボスHPバーが出る
			yield return new WaitForSeconds(0.2f);
			yield return StartCoroutine(BossShow());

			yield return new WaitForSeconds(0.3f);
			// Set by BossShow: true when total damage reached the total HP.
			if (IsRebellionSuccess)
			{
				var xlogo = Instantiate(m_assets[xLogoPath].asset) as GameObject;
				xlogo.transform.SetParent(m_rootDeadEffect.transform, false);
				Singleton<SoundManager>.I.PlaySplitSE("dl_raid_result_damage", false, 0f);
				yield return new WaitForSeconds(0.7f);
				Singleton<SoundManager>.I.Play(SoundManager.SE.explore_logo_g_success, false);
				var slogo = Instantiate(m_assets[successLogoPath].asset) as GameObject;
				slogo.transform.SetParent(m_rootDamageEffect.transform, false);
			}
			else
			{
				var flogo = Instantiate(m_assets[failLogoPath].asset) as GameObject;
				flogo.transform.SetParent(m_rootDamageEffect.transform, false);
				Singleton<SoundManager>.I.Play(SoundManager.SE.explore_logo_fail, false);
			}
			yield return StartCoroutine(ScoreSlideIn());

			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(ScoreShow());
			m_labelSumScore.text = m_rewards.totalPoint.ToString();

			yield return StartCoroutine(RatingShow());

			// OK ボタン
			m_buttonOK.gameObject.SetActive(true);

			while (m_waitClose)
				yield return null;

			m_buttonOK.gameObject.SetActive(false);
		}

		protected  override IEnumerator BossShow()
		{
			int damageVal = m_rewards.totalDamage ;
			long totalHp = m_rewards.totalBossHP;

			// Remaining HP is clamped at 0, and eRate is the remaining fraction. For example, HP
			// 1000 and damage 400 give 600 and 0.6.
			long nextHp = Math.Max(0, totalHp - damageVal);

			double eRate = (double)nextHp / totalHp;

			IsRebellionSuccess = totalHp <= damageVal ? true : false;
			var iTweenWait = 1;
			var countSE = 0;

			System.Action<float> onupdate = (val) =>
			{
				m_bossStatusUI.SetHp((long)(val * totalHp), totalHp);
				++countSE;
				if ((countSE % 2) == 0)
					Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
			};

			var oncomplete = (System.Action)(() =>
			{
				iTweenWait = 0;
			});

			// Animates the bar from full to eRate over 2 s, playing a count sound on every second
			// update. The loop below waits for oncomplete.
			iTween.ValueTo(gameObject, iTween.Hash(
							   "name", "iTweenSkipOK",
							   "from", 1,
							   "to", eRate,
							   "time", 2,
							   "onupdate", onupdate,
							   "oncomplete", oncomplete));

			while (iTweenWait > 0)
				yield return null;

			// The exact remaining HP is set after the tween so the label does not keep a rounded
			// value.
			m_bossStatusUI.SetHp(nextHp, totalHp);
		}
	}
}
