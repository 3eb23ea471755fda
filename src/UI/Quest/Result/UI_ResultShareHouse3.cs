/*
 * Plays the clear screen for a share-house quest: a sliding score window with bonus rows and an
 * affection gauge, then a character talk balloon with optional voice, then an optional unlock
 * logo. Init builds the bonus rows and stores the reward data. CollectPreloadPath reads that data,
 * so it must run after Init, and its paths are the keys Open later looks up in the asset cache.
 * Taps reach OnButton through the talk item's handler and set m_requestSkip. The talk loop, the
 * voice wait and the gauge animation all read that one flag, and each clears it. When the rewards
 * carry no share-house data, the window is hidden and only the talk plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シェアハウス クリア画面
/// </summary>
public class UI_ResultShareHouse3 : MonoBehaviour
	, IHookableQuestResultView
	, UI_TalkListItem.IHandler
{
	protected const string ADD_JOB_SE = "dl_sharehouse_addjob";
	protected const int HEART_EFFECT_ID = 11474; // おーばー100%

	[SerializeField] private Transform m_resultWindow; // スライドさせる方のWindow
	[SerializeField][Header("獲得友好度")] private UI_ResultAreaScoreBonusNode m_scoreNode; // UI_ResultAreaScoreBonusNodeスコア
	[SerializeField] private UI_ResultAreaScoreBonusNode m_bonusNode; // UI_ResultAreaScoreBonusNodeボーナス
	[SerializeField] private UIGrid m_nodeGrid; // スコアNode用Grid
	[SerializeField] private GameObject m_getPointRoot; // 獲得ポイント
	[SerializeField] private UILabel m_getPoint; // 獲得ポイント
	[SerializeField][Header("友好度ゲージ")] private UITexture m_charaIcon; // キャラアイコン
	[SerializeField] private UISlider m_heartGauge; // 愛情度ゲージ
	[SerializeField] private UILabel m_heartLv; // 愛情度レベル
	[SerializeField] private GameObject m_nextPointRoot; // 次のレベルまで
	[SerializeField] private UILabel m_nextPoint; // 次のレベルまで
	[SerializeField][Header("トーク部分")] private UITexture m_standImage; // cgTexture

	// トーク用オブジェクト
	[SerializeField] private Transform m_talkItemRoot;
	/// <summary>
	/// Created in Init and used by Open and Close, so both require Init to have run first.
	/// </summary>
	private UI_TalkListItem m_talkItem;
	// パラメータ
	private QuestCompleteModel.Param m_questResult;
	/// <summary>
	/// Set only by InitShareHouseResult. It stays null when the window is hidden, and
	/// CollectPreloadPath and the unlock check in Open test for that.
	/// </summary>
	private QuestCompleteModel.ShareHouseRewardInfo m_sharehouseResult;

	// ナビゲーション用アセットキャッシュ
	private AssetsModel m_assets = null;

	// Node
	private List<UI_ResultAreaScoreBonusNode> m_nodes = new List<UI_ResultAreaScoreBonusNode>();
	// 入力でスキップ要求
	private bool m_requestSkip = false;

	#region IHookableQuestResultView

	// クエスト情報は表示しない
	bool IHookableQuestResultView.hideQuestInfo { get { return true; } }
	// サブミッションは非表示
	bool IHookableQuestResultView.hideSubMission { get { return true; } }

	/// <summary>
	/// 初期化
	/// </summary>
	void IHookableQuestResultView.Init(QuestCompleteModel.Param questResult)
	{
		//---[ スコア画面 ]-------------------------------
		if (questResult.retRewards == null || questResult.retRewards.shareHouseRewards == null)
		{
			// The window's activeSelf state is what Open and Close test to skip every window
			// animation, so hiding it here disables that whole part of the sequence.
			m_resultWindow.gameObject.SetActive(false);
		}
		else
		{
			// Both calls dereference shareHouseRewards, which this branch has checked for null.
			InitScoreResult(questResult);
			InitShareHouseResult(questResult);
		}

		// -------[ トーク ]-------
		bool hasVoice = !string.IsNullOrEmpty(questResult.questResultTalk.voiceAsset);
		var info = questResult.questResultTalk;
		// The talk item is built from the comment asset. Setting owner routes its button presses
		// back to NotifyOnButton.
		m_talkItem = UI_Util.CreateUI<UI_TalkListItem>(m_talkItemRoot, info.commentAsset);
		m_talkItem.owner = this;
		// With a voice asset, the talk SE is suppressed and the voice icon is shown.
		m_talkItem.m_DoesSupressTalkSE = hasVoice;
		m_talkItem.IsActiveVoiceIcon = hasVoice;
		// Both the speaker name and the comment have the <HERO_NAME> placeholder replaced with the
		// player's sanitized name.
		m_talkItem.Setup(
				info.charaName.Replace("<HERO_NAME>", Singleton<GlobalDataManager>.I.m_Player.info.GetSanitizedName()),
				UI_Talk.Target.C,
				info.comment.Replace("<HERO_NAME>", Singleton<GlobalDataManager>.I.m_Player.info.GetSanitizedName())
				);

		// -------[ 共通 ]-------
		m_questResult = questResult;

		// 表示を消しておく
		gameObject.SetActive(false);
	}

	/// <summary>
	/// 初期化前に読むプリロードパスを収集
	/// </summary>
	void IHookableQuestResultView.CollectPreloadPath(ref List<string> path)
	{
		// The gauge icon and heart effect are only needed when the score window is shown.
		if (m_sharehouseResult != null)
		{
			path.Add(m_sharehouseResult.shareHouseCharacters.GetIconPath());
			path.Add(AssetModel.Effect.GetAssetPath(HEART_EFFECT_ID));
			// This is the same condition Open checks before PlayAppearSecret, so the logo lookup
			// there finds a cached asset.
			if (m_sharehouseResult.IsAddJob && !string.IsNullOrEmpty(m_sharehouseResult.GetAddJobLogoAsset()))
			{
				path.Add(m_sharehouseResult.GetAddJobLogoAsset());
				path.Add(AssetModel.Sound.GetAssetPath(ADD_JOB_SE));
			}
		}

		// The stand image is always requested, because Open reads it from the cache with no check.
		path.Add(m_questResult.questResultTalk.charaAsset);

		// ボイスがあれば
		if (!string.IsNullOrEmpty(m_questResult.questResultTalk.voiceAsset))
		{
			path.Add(m_questResult.questResultTalk.voiceAsset);
		}
	}

	/// <summary>
	/// シーケンス
	/// </summary>
	IEnumerator IHookableQuestResultView.Open(AssetsModel assets)
	{
		// アセットキャッシュを保存
		m_assets = assets;

		// リザルトウィンドウを表示する場合
		if (m_resultWindow.gameObject.activeSelf)
		{
			// 初期化
			m_nodes.ForEach(n => n.gameObject.SetActive(false));
			// Rows and the points line start hidden so that PlayScoreResult can reveal them one by
			// one.
			m_getPointRoot.SetActive(false);

			QuestCompleteModel.ShareHouseCharaInfo sharehouseChara = m_sharehouseResult.shareHouseCharacters;
			m_charaIcon.mainTexture = assets.results[sharehouseChara.GetIconPath()].asset as Texture;
			// The gauge starts at the before state, and PlayShareHouseResult animates it toward
			// the after state.
			m_heartGauge.value = sharehouseChara.beforeInfo.GetGaugeRate;
			m_heartLv.text = sharehouseChara.beforeInfo.heartLevel.ToString();
			m_nextPointRoot.SetActive(false);
		}

		// -------[ トーク関連 ]-------
		// テクスチャ
		m_standImage.mainTexture = assets.results[m_questResult.questResultTalk.charaAsset].asset as Texture;
		// Starts transparent so the fade-in after the score part begins from nothing.
		m_standImage.alpha = 0.0f;

		// いったん表示しておかないとスクロールできない
		gameObject.SetActive(true);

		// Windowのスライドイン待ち
		if (m_resultWindow.gameObject.activeSelf)
		{
			// 画面スライドイン
			yield return StartCoroutine(SlideInWindow());
			yield return new WaitForSeconds(0.5f);

			// スコア換算
			yield return StartCoroutine(PlayScoreResult());
			yield return new WaitForSeconds(0.5f);

			// シェアハウスリザルト
			yield return StartCoroutine(PlayShareHouseResult());
		}

		// キャラクターの表示
		bool waitChara = true;
		// Fades the stand image from 0 to 1 over 0.5 s. The oncomplete callback forces exactly 1
		// and releases the wait loop.
		iTween.ValueTo(m_standImage.gameObject, iTween.Hash(
						"from", 0,
						"to", 1,
						"time", 0.5f,
						"onupdate", (System.Action<float>)((v) =>
							{
								m_standImage.alpha = v;
							}),
						"oncomplete", (System.Action<float>)((v) =>
							{
								m_standImage.alpha = 1.0f;
								waitChara = false;
							})
						));
		while (waitChara)
		{
			yield return null;
		}

		// ボイス再生が終わるまでの長さ.
		float voiceDuration = 0;
		if (!string.IsNullOrEmpty(m_questResult.questResultTalk.voiceAsset))
		{
			Singleton<SoundManager>.I.PlayVoice(m_questResult.questResultTalk.voiceAsset, null);
			// The clip length is loaded so the screen can keep waiting for the voice after the
			// talk pages end.
			voiceDuration = Singleton<ResourceManager>.I.Load<AudioClip>(m_questResult.questResultTalk.voiceAsset).length;
		}

		// Real time is used to measure how long the talk took.
		var talkStartTime = Time.realtimeSinceStartup;

		// トーク開始
		m_talkItem.Activate();
		m_talkItem.StartTalk(() =>
				{
				});

		// タップで閉じるのを待つ
		bool waitTalk = true;
		// Cleared so that a tap made during the gauge animation does not immediately advance the
		// first talk page.
		m_requestSkip = false;
		while (waitTalk)
		{
			// タップ時の処理
			if (m_requestSkip || m_talkItem.IsWaitForNext())
			{
				// 次のトークへ
				if (m_talkItem.FinishTalk(() =>
						{
						}))
				{
					// 最後のトークだったら終了(下のほうでクローズ処理しているので抜けるだけ)
					waitTalk = false;
				}
				else
				{
					// FinishTalk returns true on the last page. Otherwise the flag is cleared, so
					// each later page needs a new tap or its own wait state.
					m_requestSkip = false;
				}
			}
			yield return null;
		}

		// Example: a 5 s voice and talk that took 3 s leaves up to 2 s of extra waiting, cut short
		// by a tap.
		var elapsedTime = Time.realtimeSinceStartup - talkStartTime;
		if (voiceDuration > elapsedTime)
		{
			// voiceの再生が終わるか、クリックでスキップを待つ
			float waitTime = voiceDuration - elapsedTime;
			m_requestSkip = false;
			while (waitTime > 0 && !m_requestSkip)
			{
				waitTime -= Time.deltaTime;
				yield return null;
			}
		}

		// シークレット解放（プリロード済み）
		if (m_sharehouseResult != null && m_sharehouseResult.IsAddJob && !string.IsNullOrEmpty(m_sharehouseResult.GetAddJobLogoAsset()))
		{
			// The unlock logo plays only after the talk and voice wait are done.
			yield return new WaitForSeconds(0.7f);
			yield return StartCoroutine(PlayAppearSecret());
		}
	}

	/// <summary>
	/// リザルト画面を閉じる.
	/// </summary>
	IEnumerator IHookableQuestResultView.Close()
	{
		// 画面スライドアウト
		if (m_resultWindow.gameObject.activeSelf)
		{
			// Close slides the window out only if it was shown, then shrinks the balloon in both
			// cases.
			yield return StartCoroutine(SlideOutWindow());
		}

		yield return StartCoroutine(CloseTalkBalloon());
	}

	/// <summary>
	/// Button presses from the talk item are forwarded here, which is how taps set the skip flag.
	/// </summary>
	void UI_TalkListItem.IHandler.NotifyOnButton(GameObject buttonObj)
	{
		OnButton(buttonObj);
	}

	void UI_TalkListItem.IHandler.ResetAutoProcessTime()
	{
		// noop
	}

	void IHookableQuestResultView.Destroy()
	{
		Destroy(this.gameObject);
	}

	#endregion

	/// <summary>
	/// スコア生成
	/// </summary>
	private void InitScoreResult(QuestCompleteModel.Param questResult)
	{
		// 獲得スコア算出
		QuestCompleteModel.AreaScoreAchieveRewards info = null;
		// A nonzero time-attack flag selects the time-attack reward set; otherwise the
		// score-attack set is used.
		if (Singleton<InGameManager>.I.generate.timeAttackFlag != 0)
		{
			info = questResult.retRewards.timeAttackRewards.scoreAchieveRewards;
		}
		else
		{
			info = questResult.retRewards.scoreAttackRewards.scoreAchieveRewards;
		}
		var parent = m_nodeGrid.transform;
		for (int i = 0, length = info.bonusMissions.Count; i < length; i++)
		{
			QuestCompleteModel.AreaScoreAchieveRewards.BonusMission bonus = info.bonusMissions[i];
			// Bonus missions that were not cleared, or that have a zero or negative score, get no
			// row.
			if (bonus.isClear == 0 || bonus.score <= 0)
			{
				continue;
			}

			// A score of 150 becomes "+150". Any clear-count text is appended after a full-width
			// colon.
			string scoreStr = "+" + bonus.score;
			string bonusText = bonus.text;
			if (!string.IsNullOrEmpty(bonus.clearCountText))
			{
				bonusText += string.Format("：{0}", bonus.clearCountText);
			}
			// Each row is a clone of the template node, parented to the grid. m_nodes keeps the
			// clones so PlayScoreResult can reveal them in order.
			UI_ResultAreaScoreBonusNode node = (GameObject.Instantiate(m_scoreNode.gameObject) as GameObject).GetComponent<UI_ResultAreaScoreBonusNode>();
			node.transform.SetParent(parent, false);
			node.Init(bonusText, string.Empty, scoreStr);
			m_nodes.Add(node);
		}

		// シェアハウスの場合、ログイン時にデイリーボーナスの情報を返す
		var dailyBonusRate = questResult.retRewards.shareHouseRewards.dailyBonusRate;
		// A daily bonus row appears only for rates above 1. For example, 1.5 is passed to the
		// message format string.
		if (dailyBonusRate > 1.0f)
		{
			UI_ResultAreaScoreBonusNode node = (GameObject.Instantiate(m_bonusNode.gameObject) as GameObject).GetComponent<UI_ResultAreaScoreBonusNode>();
			node.transform.SetParent(parent, false);
			node.Init(
					 Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SHAREHOUSE_RESULT_DAILY_BONUS),
					 string.Empty,
					 string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SHAREHOUSE_RESULT_DAILY_BONUS_FORMAT), dailyBonusRate)
					 );
			m_nodes.Add(node);
		}

		// Lays out the grid again after all rows are added.
		m_nodeGrid.Reposition();
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void InitShareHouseResult(QuestCompleteModel.Param questResult)
	{
		m_sharehouseResult = questResult.retRewards.shareHouseRewards;
		m_getPoint.text = m_sharehouseResult.shareHouseCharacters.gainedHeart.ToString();
		// The remaining-points label is filled now but shown only after the gauge animation ends.
		m_nextPoint.text = m_sharehouseResult.shareHouseCharacters.afterInfo.heartRemain.ToString();
	}

	/// <summary>
	/// スロットウィンドウ画面を左スライドイン
	/// </summary>
	private IEnumerator SlideInWindow()
	{
		bool wait = true;
		Vector3 toPos = m_resultWindow.localPosition;
		// The window is moved 1280 units to the right and tweened back to its resting position.
		// The oncomplete callback snaps it exactly into place.
		Vector3 fromPos = toPos + Vector3.right * 1280.0f;	// 画面サイズで移動
		m_resultWindow.localPosition = fromPos;

		iTween.MoveTo(m_resultWindow.gameObject,
				iTween.Hash(
					"position", toPos,
					"time", 0.5f,
					"islocal", true,
					"easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((v) =>
						{
							m_resultWindow.localPosition = toPos;
							wait = false;
						})
					)
				);
		while (wait)
		{
			yield return null;
		}
	}

	/// <summary>
	/// スロットウィンドウ画面を左スライドアウト
	/// </summary>
	private IEnumerator SlideOutWindow()
	{
		bool wait = true;
		// Moves 1280 units left from wherever the window is. Its position is not restored
		// afterward.
		Vector3 toPos = m_resultWindow.localPosition - Vector3.right * 1280.0f;	// 画面サイズで移動

		iTween.MoveTo(m_resultWindow.gameObject,
				iTween.Hash(
					"position", toPos,
					"time", 0.25f,
					"islocal", true,
					"easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((v) =>
						{
							wait = false;
						})
					)
				);
		while (wait)
		{
			yield return null;
		}
	}

	private IEnumerator CloseTalkBalloon()
	{
		bool wait = true;
		// The message is cleared before the balloon background shrinks to 0.01 scale, and the item
		// is deactivated at the end.
		m_talkItem.ResetMessage(null);
		iTween.ScaleTo(m_talkItem.SpriteWindowBG.gameObject, iTween.Hash(
					"scale", new Vector3(0.01f, 0.01f, 1f),
					"time", 0.25f,
					"islocal", true,
					"easetype", iTween.EaseType.easeInSine,
					"oncomplete", (System.Action<Vector3>)((v) =>
						{
							wait = false;
						})
					)
				);
		while (wait)
		{
			yield return null;
		}

		m_talkItem.gameObject.SetActive(false);
	}

	/// <summary>
	/// 計算処理再生
	/// </summary>
	private IEnumerator PlayScoreResult()
	{
		// スコア
		for (int i = 0, length = m_nodes.Count; i < length; i++)
		{
			// Rows appear 0.2 s apart, each with a count SE.
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);
			m_nodes[i].gameObject.SetActive(true);
			yield return new WaitForSeconds(0.2f);
		}

		// [獲得ポイント]
		Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);
		m_getPointRoot.SetActive(true);
	}

	/// <summary>
	/// シェアハウス再生
	/// </summary>
	private IEnumerator PlayShareHouseResult()
	{
		QuestCompleteModel.ShareHouseCharaInfo shareHouseChara = m_sharehouseResult.shareHouseCharacters;
		int level = shareHouseChara.beforeInfo.heartLevel;
		float valueStart = shareHouseChara.beforeInfo.GetGaugeRate;
		// With no level gain, the gauge goes straight to the after rate. With a gain, it first
		// fills to 1.0.
		float valueEnd = (level >= shareHouseChara.afterInfo.heartLevel)
			? shareHouseChara.afterInfo.GetGaugeRate : 1.0f;
		float diffLevel = shareHouseChara.afterInfo.heartLevel - shareHouseChara.beforeInfo.heartLevel;

		while (true)
		{
			bool waitingGauge = true;
			float diffValue = valueEnd - valueStart;
			// With level gains, duration is 2 s per full gauge divided by the levels gained. For
			// example, 0.4→1.0 with 2 levels gives 2×0.6/2 = 0.6 s. Without a gain, duration
			// equals the fill difference. It is clamped to at least 0.1 s.
			float time = (diffLevel > 0)
				? 2.0f * diffValue / diffLevel : diffValue;
			iTween.ValueTo(this.gameObject,
					iTween.Hash("name", "HeartGauge",
						"from", valueStart,
						"to", valueEnd,
						"time", Mathf.Max(time, 0.1f),
						"onupdate", (System.Action<float>)((v) =>
							{
								if (Time.frameCount % 2 == 0) // ３秒が限界らしいので、秒間60回鳴ると危険。約30回に抑える.
								{
									Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);
								}
								m_heartGauge.value = v;
							}),
						"oncomplete", (System.Action<float>)((v) =>
							{
								waitingGauge = false;
							})
					));
			while (waitingGauge)
			{
				if (m_requestSkip)
				{
					// A tap completes only the current segment, and the flag is cleared so each
					// tap skips one segment.
					iTween.StopAndCompleteByName(this.gameObject, "HeartGauge");
					m_requestSkip = false;
				}
				yield return null;
			}

			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 0f);
			m_heartGauge.value = valueEnd;
			if (level >= shareHouseChara.afterInfo.heartLevel)
			{
				break;
			}

			// After each level-up, the next segment runs from 0 either to 1.0 or, on the final
			// level, to the after rate.
			level++;
			yield return StartCoroutine(PlayHeartLevelUp(level));
			// At max level the loop ends with no final segment. The gauge stays at 1.0 because
			// this pass's valueEnd was 1.0.
			if (level >= shareHouseChara.afterInfo.heartLevel &&
					shareHouseChara.afterInfo.IsLvMax)
			{
				break;
			}

			valueStart = 0.0f;
			valueEnd = (level >= shareHouseChara.afterInfo.heartLevel)
				? shareHouseChara.afterInfo.GetGaugeRate : 1.0f;
		}

		// The remaining-points line appears only once the gauge has settled.
		m_nextPointRoot.SetActive(true);
	}

	/// <summary>
	/// ハートレベルアップ再生
	/// </summary>
	private IEnumerator PlayHeartLevelUp(int level)
	{
		m_heartLv.text = level.ToString();
		GameObject effectObject = GameObject.Instantiate(
					m_assets.results[AssetModel.Effect.GetAssetPath(HEART_EFFECT_ID)].asset) as GameObject;
		effectObject.transform.parent = m_heartLv.transform;
		effectObject.transform.localScale = Vector3.one;
		effectObject.transform.localEulerAngles = Vector3.zero;
		effectObject.transform.localPosition = new Vector3(0f, 0f, -10f);
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// シークレット解放
	/// </summary>
	private IEnumerator PlayAppearSecret()
	{
		// The logo is created from the cached asset, and the SE is played with it. The screen
		// waits until the child Animation stops playing, then destroys the logo.
		GameObject logoObj = GameObject.Instantiate(
						m_assets.results[m_sharehouseResult.GetAddJobLogoAsset()].asset) as GameObject;
		logoObj.transform.SetParent(transform, false);
		Singleton<SoundManager>.I.PlaySplitSE(ADD_JOB_SE, false, 0f, false, false, -1f);
		Animation anim = logoObj.GetComponentInChildren<Animation>();
		while (anim.isPlaying)
		{
			yield return null;
		}

		GameObject.Destroy(logoObj);
	}

	/// <summary>
	/// ボタン押下処理.
	/// </summary>
	/// <param name="buttonObj">押されたボタンのオブジェクト.</param>
	private void OnButton(GameObject buttonObj)
	{
		// Only these two object names count as a skip tap; all other buttons are ignored.
		switch (buttonObj.name)
		{
		case "Sprite Window BG":
		case "Button (BG)":
			m_requestSkip = true;
			break;
		}
	}
}
