/*
 * Displays the HP of one defence target as a bar whose score is maxScore times the target's HP
 * rate. Setup must run before OnStageCreate, because it captures the full bar width that
 * OnStageCreate and the damage handler scale against. OnStageCreate picks the target and
 * subscribes OnDefenceTargetDamaged. From then on, each hit shrinks the front bar, shakes the
 * panel, rechecks the rank with a 0.7 s delay, and sets a flag. While that flag is set,
 * OnUpdateTime drains a background bar until it reaches the front bar.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 防衛クエストスコアアタック
/// 残りルート数で判定
/// </summary>
public class UI_InGameDefenceScoreAttack : UI_InGameScoreAttackBase
{
    /// <summary>ランク下降エフェクトID</summary>
    private const int RANK_DOWN_EFFECT_ID = 10044;
    /// <summary>ランク下降SE</summary>
    private const string RANK_DOWN_SE = "dl_scoreattack_down";

	/// <summary>
	/// Stays null until OnStageCreate finds a living target, and the damage handler ignores hits
	/// while it is null.
	/// </summary>
	private StageObject defenceTarget = null;		//防衛対象
	private float defenceTargetHpRate = 0;			//防衛対象のHP割合 0～1
	/// <summary>
	/// Taken from the generate data's questGameVal2; if it is zero, every score is zero.
	/// </summary>
	private int maxScore = 0;

	/// <summary>防衛対象HPバー</summary>
	[SerializeField] protected exSpriteBorder defenceTargetHpBar;
	/// <summary>累積バー</summary>
	[SerializeField] private exSpriteBorder backGroundHpBar;
	/// <summary>防衛対象名</summary>
	[SerializeField] private UILabel defenceTargetName;
	/// <summary>防衛対象HP表示</summary>
	[SerializeField] private GameObject ui_DefenceTargetHp;

	/// <summary>HPバー最大幅</summary>
	protected float hpBarWidth = 0;

	private bool decreaseHpBarFlag = false;
	/// <summary>
	/// Drains at 0.2 per UI second, so falling from 1.0 to 0.6 takes two seconds.
	/// </summary>
	private float backGroundBarRate = 0;

	/// <summary>
	/// Stops a second shake from starting while one is running, so a hit during a shake adds no
	/// movement.
	/// </summary>
	private bool isShaking = false;

	/// <summary>ハンドネスタイプ</summary>
	private ConfigModel.Param.FriendIconPos currentHandnessType = ConfigModel.Param.FriendIconPos.Unknown;



	/// <summary>
	/// The serialized width is read here, before any SetHpBar call shrinks the bar, so hpBarWidth
	/// stays the 100 % width.
	/// </summary>
	public override void Setup(QuestGenerateModel.Param generate)
	{
		//HP表示サイズを変更
		hpBarWidth = defenceTargetHpBar.width;

		if(Singleton<InGameManager>.IsValid() == true)
		{
			InGameManager.I.result.QuestGameType = (XorInt)((int)Refer.QuestGameType.DefenceScoreAttack);

			maxScore = Singleton<InGameManager>.I.generate.questGameVal2;
		}
	}

	/// <summary>
	/// 防衛対象にダメージが入った
	/// </summary>
	public void OnDefenceTargetDamaged()
	{
		if(defenceTarget == null)
		{
			return;
		}

		if(ui_DefenceTargetHp == null)
		{
			return;
		}

		defenceTargetHpRate = defenceTarget.HpRate;

		decreaseHpBarFlag = true;

		SetHpBar(defenceTargetHpBar, defenceTargetHpRate);

		// For example, with maxScore 1000 and an HP rate of 0.37, the rank is checked against 370,
		// rounded by Util.Ftoi.
		CheckScoreRank(GetScore(), false);

		StartCoroutine(ShakeHpBar(ui_DefenceTargetHp.transform));
	}

	protected override void SetRankSprite(int rank, bool immidiate)
	{
		if (immidiate)
		{
			base.SetRankSprite(rank, immidiate);
			return;
		}

		// Rank changes that are not immediate wait 0.7 s in SetRank, so they land after the 0.2 s
		// shake has finished.
		StartCoroutine(SetRank(rank, immidiate));
	}

	IEnumerator SetRank(int rank , bool immidiate)
	{
		yield return new WaitForSeconds(0.7f);
		base.SetRankSprite(rank, immidiate);
	}

	/// <summary>
	/// Moves the panel vertically for 0.2 s of Time.time with an amplitude of 10 − 70t. The
	/// amplitude is 3 at t = 0.1 and passes through zero near t ≈ 0.143.
	/// </summary>
	IEnumerator ShakeHpBar(Transform trans)
	{
		if(isShaking == true)
		{
			yield break;
		}
		isShaking = true;

		var timeStart = Time.time;
		var timeNow = timeStart;
		var timeEnd = timeStart + 0.2f;
		var diff = 0f;

		// The starting position is captured once and restored at the end, so the shake leaves no
		// offset.
		var originPos = trans.localPosition;

		while(timeNow < timeEnd)
		{
			timeNow = Time.time;
			diff = (timeNow - timeStart);

			// The transform is rechecked on each frame because the object can be destroyed while
			// the coroutine is running.
			if(trans != null)
			{
				trans.localPosition = new Vector3(originPos.x, originPos.y + Mathf.Sin(diff * 50) * (10 - diff * 70), originPos.z);
			}

			yield return null;
		}

		if(trans != null)
		{
			trans.localPosition = originPos;
		}

		isShaking = false;
	}

	protected override void PlayRankUpEffect()
	{
		// This hook plays the rank-down sound and effect, using the IDs that GetPreloadPaths
		// registers.
		Singleton<SoundManager>.I.PlaySplitSE(RANK_DOWN_SE);

		if(scoreMark != null)
		{
			StartCoroutine(PlayRankUpEffect(scoreMark.transform.parent, scoreMark.transform.position, RANK_DOWN_EFFECT_ID));
		}
	}

	//HPからスコアを算出
	private int GetScore()
	{
		return Util.Ftoi(maxScore * defenceTargetHpRate);
	}

	public override void OnStageCreate()
	{
		base.OnStageCreate();

		/// <summary>防衛対象全取得</summary>
		if (Singleton<StageManager>.IsValid() == true)
		{
			// Only the first living target is tracked; any other targets do not affect the bar or
			// the score.
			List<StageObject> list = Singleton<StageManager>.I.GetAliveDefenceTargetObject();

			//防衛ターゲットセット
			if(list.Count > 0)
			{
				defenceTarget = list[0];

				defenceTarget.OnDamageCallback += OnDefenceTargetDamaged;

				// Both bars start full, so the background only drains after the first hit.
				defenceTargetHpRate = 1;
				backGroundBarRate = 1;

                defenceTargetHpBar.color = Singleton<GlobalDataManager>.I.TeamColors[(int)TeamType.Player];

                SetHpBar(defenceTargetHpBar, defenceTargetHpRate);

				InGameManager.PlacementObject baseData = defenceTarget.baseData as InGameManager.PlacementObject;

				defenceTargetName.text = baseData.generateData.name;

				// Passes immediate = true, so the starting rank appears without the 0.7 s delay.
				CheckScoreRank(GetScore(), true);
			}
		}
	}

	/// <summary>
	/// A positive rate scales the width. A zero or negative rate hides the bar instead, and this
	/// method never re-enables it.
	/// </summary>
	private void SetHpBar(exSpriteBorder border, float rate)
	{
		if(rate > 0)
		{
			border.width = hpBarWidth * rate;
		}
		else
		{
			border.enabled = false;
		}
	}

	public override void OnUpdateTime()
	{
		base.OnUpdateTime();

		if (decreaseHpBarFlag == true)
		{
			// Once the front bar is hidden at 0 HP, the background is hidden as well and the
			// draining stops.
			if(defenceTargetHpBar.enabled == false)
			{
				backGroundHpBar.enabled = false;
				decreaseHpBarFlag = false;
			}
			else if (defenceTargetHpBar.width < backGroundHpBar.width)
			{
				backGroundBarRate -= Singleton<TimeManager>.I.DeltaTimeUI * 0.2f;

				SetHpBar(backGroundHpBar, backGroundBarRate);
			}
			else
			{
				// Snaps to the front bar's width, which also corrects any overshoot from the last
				// drain step.
				backGroundHpBar.width = defenceTargetHpBar.width;
				decreaseHpBarFlag = false;
			}
		}
	}

	public override void OnQuestCleared()
	{
		if(Singleton<InGameManager>.IsValid() == true && Singleton<InGameManager>.I.result != null)
		{
			InGameManager.I.result.questGameVal = GetScore();
		}

		base.OnQuestCleared();
	}

	public override void OnQuestFailed()
	{
		if (Singleton<InGameManager>.IsValid() == true && Singleton<InGameManager>.I.result != null)
		{
			// A failed quest always records a score of 0, whatever HP is left.
			InGameManager.I.result.questGameVal = 0;
		}

		base.OnQuestCleared();
	}

	public override List<string> GetPreloadPaths()
	{
		List<string> preloads = base.GetPreloadPaths();

		preloads.Add(AssetModel.Effect.GetAssetPath(RANK_DOWN_EFFECT_ID));
		preloads.Add(AssetModel.Sound.GetAssetPath(RANK_DOWN_SE));

		return preloads;
	}

	/// <summary>残り数ラベル表示タイミングか</summary>
	/// <returns></returns>
	protected override bool DisplayWave()
	{
		// Returning false keeps the remaining-count label hidden in this mode.
		return false;
	}

	// ハンドネスタイプ変更
	public override void OnHandnessTypeChanged(InGameEventChangeHandednessType ev)
	{
		// An Unknown setting is treated as right-handed. The root is moved only when the setting
		// actually changes: 0 for R and 50 for L.
		var handednessType = Singleton<GlobalDataManager>.I.m_Config.friendIcon;
		if( handednessType == ConfigModel.Param.FriendIconPos.Unknown )
		{
			handednessType = ConfigModel.Param.FriendIconPos.R;
		}

		if( handednessType != currentHandnessType )
		{
			currentHandnessType = handednessType;
			switch( currentHandnessType )
			{
				case ConfigModel.Param.FriendIconPos.R:
					rootObj.transform.localPosition = new Vector3( 0f, 0f, 0f );
					break;
				case ConfigModel.Param.FriendIconPos.L:
					rootObj.transform.localPosition = new Vector3( 50f, 0f, 0f );
					break;
			}
		}
	}
}
