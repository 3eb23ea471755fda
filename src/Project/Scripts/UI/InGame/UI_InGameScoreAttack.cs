/*
 * Shows and animates the score counter for score attack quests. Break, death, switch and
 * stage-object events pass DESTROY-type score values to PlayAddScore. That method either adds the
 * score at once or borrows a flying AddTimeScore object, whose completion calls CountUpScore and
 * then AddScore. AddScore clamps the total to what the digits can show, redraws them with
 * DrowScore, pulses them with BeatScore and checks the rank borders. m_scoreList holds the flying
 * objects so OnDestroy can remove any still alive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_InGameScoreAttack : UI_InGameScoreAttackBase {
	public enum PushedButton{
		Close,
		Option,		// オプション表示
		Retire,		// リタイア表示
	}

	/// <summary>
	/// Rank at or above which the high rank-up sound is used when no border sound is set.
	/// </summary>
	const int BOADER_SE_RANK = 7;
	const int RANK_UP_EFFECT_ID = 7603;
	public const string SPOT_LIGHT_POINT = "dl_stage_event_point";

	const string RANK_UP_SE_LOW	= "dl_scoreattack_low";
	const string RANK_UP_SE_HIGH	= "dl_scoreattack_high";

	[SerializeField] protected GameObject				scoreRoot;
	[SerializeField] protected GameObject[]				scoreNums;
	protected List<UI_InGameScoreAttackNum>	m_scoreNums;

	protected UnityEngine.Object			m_scoreBase;

	[SerializeField] protected string 					scoreNumResourceName = "UI_InGameScoreAttackNum";

	/// <summary>
	/// Flying score objects not yet counted; entries leave through CountUpScore,
	/// RemoveAddScoreRecursive or OnDestroy.
	/// </summary>
	protected List<AddTimeScore> m_scoreList = new List<AddTimeScore>();

	public override void Awake()
	{
		base.Awake();
		// The prefab is loaded once here and then borrowed from the object cache by PlayAddScore.
		m_scoreBase = Resources.Load("Common/Prefabs/AddTimeScore");
	}

#region オーバーライド
	protected override void CreateScoreObj()
	{
		// One digit object per serialized slot; the slot index is the digit position, with 0 as
		// the ones digit.
		m_scoreNums = new List<UI_InGameScoreAttackNum>(scoreNums.Length);
		foreach (GameObject obj in scoreNums)
		{
			UI_InGameScoreAttackNum num = CreateNumberObject(obj.transform, scoreNumResourceName);
			m_scoreNums.Add(num);
        }
	}
	
	/*------------------------------
		ゲームクリア時の処理
	------------------------------*/
	public override void OnQuestCleared()
	{
		// Clear and failure store the same two values: the displayed score and the other score.
		Singleton<InGameManager>.I.result.questGameVal = (XorInt)m_dispScore;
		Singleton<InGameManager>.I.result.questOtherGameVal = (XorInt)m_dispOtherScore;
	}

	/*------------------------------
		ゲーム失敗時の処理
	------------------------------*/
	public override void OnQuestFailed()
	{
		Singleton<InGameManager>.I.result.questGameVal = (XorInt)m_dispScore;
		Singleton<InGameManager>.I.result.questOtherGameVal = (XorInt)m_dispOtherScore;
	}


	/*------------------------------
		ステージイベント時の処理
	------------------------------*/
	public override void OnStageEvent(StageEvent stage)
	{
		// nothing to do!
	}

	/*------------------------------
		自破壊オブジェクト破壊時の処理
	------------------------------*/
	public override void OnBreakObject(PlacementObject obj)
	{
		if (obj.CheckScoreValueType1((int)ScoreValueType.DESTROY))
		{
			int addScore = obj.GetScoreValue1_1((int)ScoreValueType.DESTROY);
			if (addScore > 0)
			{
				PlayAddScore(addScore, obj.transform.position);
			}
		}
	}

	/*------------------------------
		キャラクター死亡時の処理
	------------------------------*/
	public override void OnCharacterDeath(Character character)
	{
		if (character.CheckScoreValueType1((int)ScoreValueType.DESTROY))
		{
			int addScore = character.GetScoreValue1_1((int)ScoreValueType.DESTROY);
			if (addScore > 0)
			{
				PlayAddScore(addScore, character.transform.position);
			}

			// The other score is only accumulated, never drawn.
			int addOtherScore = character.GetScoreValue1_2((int)ScoreValueType.DESTROY);
			if (addOtherScore > 0)
			{
				AddOtherScore(addOtherScore);
			}
		}
		else
		{
			// Characters without a DESTROY score still count one point in open-enemy quests when
			// they are stage enemies.
			if (Singleton<InGameManager>.I.generate.questGameType == (int)Constants.QuestGame.OPEN_ENEMY)
			{
				if (character.stageEnemyData != null)
				{
					PlayAddScore(1, character.transform.position);
				}
			}
		}
	}

	/*------------------------------
		キャラクターダメージを受けた時の処理
	------------------------------*/
	public override void OnCharacterDamaged(Character character, DamageData damage, int damageValue)
	{
	}

	/*------------------------------
		面遷移時の処理
	------------------------------*/
	public override void OnStageChange(QuestGenerateModel.Stage stage)
	{
	}

	public override void OnSwitchReaction(SwitchBase sw)
	{
		// Only valid switches give a score.
		if (sw.IsValid && sw.CheckScoreValueType1((int)ScoreValueType.DESTROY))
		{
			int addScore = sw.GetScoreValue1_1((int)ScoreValueType.DESTROY);
			if (addScore > 0)
			{
				PlayAddScore(addScore, sw.transform.position);
			}
		}
	}

	public override void OnStageObjectEvent(StageObject obj)
	{
		if (obj.CheckScoreValueType1((int)ScoreValueType.DESTROY))
		{
			int addScore = obj.GetScoreValue1_1((int)ScoreValueType.DESTROY);
			if (addScore > 0)
			{
				PlayAddScore(addScore, obj.transform.position);
			}
		}
	}
#endregion

	public override void OnDestroy()
	{
		base.OnDestroy();

		// Flying scores still pending are destroyed without being added.
		foreach (var score in m_scoreList)
		{
			if (score != null)
			{
				UnityEngine.Object.Destroy(score.gameObject);
			}
		}
		m_scoreList.Clear();
	}

	public override void Setup(QuestGenerateModel.Param generate)
	{
		// Only draws the current score; m_scoreNums must already be filled by CreateScoreObj.
		this.DrowScore();
	}

	public override List<string> GetPreloadPaths()
	{
		List<string> ret = base.GetPreloadPaths();
		ret.Add(AssetModel.Effect.GetAssetPath(RANK_UP_EFFECT_ID));
		ret.Add(AssetModel.Sound.GetAssetPath(RANK_UP_SE_LOW));
		ret.Add(AssetModel.Sound.GetAssetPath(RANK_UP_SE_HIGH));
		
		foreach (var model in borders)
		{
			if(!string.IsNullOrEmpty(model.se))
			{
				string path = AssetModel.Sound.GetAssetPath(model.se);
				// Each border sound is added once, even when several borders share it.
				if(!ret.Contains(path))
				{
					ret.Add(path);
				}
			}
		}
	
		ret.Add(AssetModel.Sound.GetAssetPath(SPOT_LIGHT_POINT));
		
		return ret;
	}

	public void RemoveAddScoreRecursive()
	{
		AddTimeScore target = null;
		// Each pass picks the last ended entry, removes it and calls itself again until no ended
		// entry is left; removing inside the foreach would make the enumerator throw.
		foreach (var score in m_scoreList)
		{
			if (score.IsEnd)
			{
				target = score;
			}
		}

		if (target != null)
		{
			m_scoreList.Remove(target);
			Destroy(target);
			RemoveAddScoreRecursive();
		}
	}

	protected virtual void DrowScore()
	{
		int colNums = 1;
		for (int i = 0; i < m_scoreNums.Count; ++i)
		{
			UI_InGameScoreAttackNum num = m_scoreNums[i];

			// A zero score shows a single 0 in the ones slot and hides the rest.
			if (m_dispScore == 0)
			{
				if (i == 0)
				{
					num.gameObject.SetActive(true);
					num.SetNum(0);
				}
				else
				{
					num.gameObject.SetActive(false);
				}
			}
			else
			{
				// Digit i is (score / 10^i) % 10, and slots above the leading digit are hidden;
				// e.g. 305 shows 5, 0, 3, hides slot 3 onward and leaves colNums at 3.
				int cnt = i + 1;
				int uDigi = (int)Mathf.Pow(10, i);
				if (uDigi > m_dispScore)
				{
					num.gameObject.SetActive(false);
				}
				else
				{
					num.gameObject.SetActive(true);
					int uDigiNum = (m_dispScore / uDigi) % 10;
					num.SetNum(uDigiNum);
					colNums = cnt;
				}
			}
		}

		float digiWidth = 20;
		// Shifts the root right by 20 per extra digit: three digits give 20 * 2 + 10 + 60 = 110, a
		// single digit gives 70.
		this.scoreRoot.transform.localPosition = new Vector3(digiWidth * (colNums - 1) + digiWidth / 2.0f + 60.0f, this.scoreRoot.transform.localPosition.y, scoreRoot.transform.localPosition.z);
	}

	protected void BeatScore()
	{
		// Stopping by name first restarts the pulse on every add instead of stacking coroutines;
		// the string must match the method name.
		StopCoroutine("BeatScoreImp");
		StartCoroutine("BeatScoreImp");
	}
	IEnumerator BeatScoreImp()
	{
		iTween.StopByName(scoreRoot, "CountupScale");

		// The running tween is stopped, then one frame passes before the colour, scale and new
		// tween are set.
		yield return 0;

		System.Action oncomp = () =>
		{
			SetScoreColore(Color.white);
		};
		SetScoreColore(Color.yellow);
		// Jumps to 1.8, eases to 1.4 over 0.5 s, then turns white again in the completion
		// callback.
		scoreRoot.transform.localScale = Vector3.one * 1.8f;

		iTween.ScaleTo(scoreRoot, iTween.Hash(
			"name", "CountupScale",
			"scale", new Vector3(1.4f, 1.4f, 1.0f),
			"time", 0.5f,
			"oncomplete", oncomp
			));
	}

	void CountUpScore(AddTimeScore score)
	{
		if (score == null)
			return;

		if (m_scoreList.Contains(score))
		{
			m_scoreList.Remove(score);
		}
		// The object is destroyed whether or not it was still listed, and its value then goes into
		// AddScore.
		Destroy(score.gameObject);

		AddScore((int)score.scoreValue);
	}
	protected void AddScore(int score)
	{
		// Largest value the digits can show, e.g. 99999 with 5 slots; at that cap the method
		// returns before the redraw, beat and rank check.
		int max = (int)Mathf.Pow(10, m_scoreNums.Count) - 1;
		if (m_dispScore == max)
			return;

		m_dispScore += score;

		// An add that overshoots is clamped to the cap.
		if (m_dispScore > max)
			m_dispScore = max;

		DrowScore();
		BeatScore();
		CheckScoreRank(m_dispScore, false);
	}

	protected void AddOtherScore(int score)
	{
		m_dispOtherScore += score;
	}

	protected virtual void PlayAddScore(int score,Vector3 startPos3D)
	{
		// Open-enemy quests add the score at once with no flying object; both paths play the add
		// sound.
		if (Singleton<InGameManager>.I.generate.questGameType == (int)Constants.QuestGame.OPEN_ENEMY)
		{
			AddScore(score);
		}
		else
		{
			// Borrowed from the cache pool and parented under the damage font root; when its
			// flight completes it counts itself in through CountUpScore.
			CachedObject co = Singleton<CachedObjectManager>.I.BorrowObject(m_scoreBase as GameObject);

			AddTimeScore addScore = co.GetComponent<AddTimeScore>();
			addScore.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
			addScore.transform.position = addScore.Get2DStartPosition();
			addScore.transform.localScale = Vector3.one;

			addScore.parentLabel = this.scoreRoot;
			addScore.scoreValue = score;
			addScore.startPosition = startPos3D;

			// スコアを加算してすぐに画面外にでるのでそういう場合はスコアUI側で用意したやつを表示しとく
			addScore.SetSecondSpriteEnable(false);
			
			addScore.OnComplete = CountUpScore;

			m_scoreList.Add(addScore);
		}
		Singleton<SoundManager>.I.PlaySE("addScoreTimeAttack");
	}

	private void SetScoreColore(Color color)
	{
		foreach (UI_InGameScoreAttackNum num in m_scoreNums)
		{
			num.SetColor(color);
		}
	}

    protected override void PlayRankUpEffect()
	{
		// A border's own sound takes priority; otherwise rank 7 and above plays the high sound.
		if (string.IsNullOrEmpty(m_currentSe))
		{
			if (m_currentRank >= BOADER_SE_RANK)
			{
				Singleton<SoundManager>.I.PlaySplitSE(RANK_UP_SE_HIGH);
			}
			else
			{
				Singleton<SoundManager>.I.PlaySplitSE(RANK_UP_SE_LOW);
			}
		}
		else
		{
			Singleton<SoundManager>.I.PlaySplitSE(m_currentSe);
		}

		StartCoroutine(PlayRankUpEffect(scoreMark.transform.parent, scoreMark.transform.position, RANK_UP_EFFECT_ID));
	}

	protected override void BeatRankSprite()

	{
		// String-based restart as in BeatScore; the name matches the method below exactly as
		// spelled.
		StopCoroutine("BeatRnakSpriteImp");
		StartCoroutine("BeatRnakSpriteImp");
	}
	IEnumerator BeatRnakSpriteImp()
	{
		iTween.StopByName(scoreMark.gameObject, "rankupScale");
		// The rank mark starts at 6x and settles to 1.3 over 0.37 s with an elastic ease.
		scoreMark.transform.localScale = Vector3.one * 6;

		yield return 0;

		iTween.ScaleTo(scoreMark.gameObject, iTween.Hash(
			"name", "rankupScale",
			"scale", new Vector3(1.3f, 1.3f, 1.3f),
			"time", 0.37f,
			"easeType", iTween.EaseType.easeOutElastic
			));
	}

}
