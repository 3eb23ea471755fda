/*
 * Tracks a risk score for a time-attack quest from the hostile characters currently alive, and
 * drives a gauge, percentage labels, a pulsing caution frame and looping sounds from it. Setup
 * builds a chain of rank states from the quest's risk data list, links each rank to its neighbours
 * and makes the first one current. Characters join the tracked list through OnPopedEnemy when they
 * are hostile and carry a positive risk value, and they leave on death or stage change. Each
 * OnUpdateTime sums their risk, normalizes it against the quest maximum, redraws the gauge, counts
 * the remaining time down and then updates the state context. The rank states read the score back
 * through IDangerousRiskCounter and call OnChangeRisk on entry, which recolours the labels and
 * shows or hides the frame.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class UI_InGameDangerousTimeAttack : QuestTypeEventListener, IDangerousRiskCounter
{
	/// <summary>
	/// Percentage scale. The normalized rate is multiplied by this for display, for the rank
	/// thresholds and for the score, and it is also the maximum used when the quest supplies none.
	/// </summary>
	const float MAX_DEGREE_OF_RISK	= 100.0f;

	/// <summary>
	/// Sprite name format, filled with the truncated count-down value.
	/// </summary>
	const string COUNT_DOWN_NUMBER_SPRITE_NAME = "txt_timeatt_{0}";

	[SerializeField] GameObject m_Root					= null;
	[SerializeField] UISprite	m_SpriteWaveTop			= null;
	[SerializeField] UISprite	m_SpriteWaveLeft		= null;
	[SerializeField] UISprite	m_SpriteWaveRight		= null;
	[SerializeField] UISprite	m_SpriteWaveBottom		= null;
	[SerializeField] UISprite	m_SpriteRiskBG			= null;
	[SerializeField] UISlider	m_SliderRisk			= null;
	[SerializeField] UISprite	m_SpriteRiskSliderBack	= null;
	[SerializeField] UISprite	m_SpriteCountDown		= null;
	[SerializeField] UILabel	m_LabelRisk				= null;
	[SerializeField] UILabel	m_LabelRiskDecimal		= null;
	[SerializeField] UILabel	m_LabelRiskMax			= null;
	/// <summary>
	/// Pulse period and frame alpha at risk rate 0 (the Min pair) and rate 1 (the Max pair);
	/// OnUpdateTime lerps between each pair, and Mathf.Lerp clamps the rate to 0..1.
	/// </summary>
	[SerializeField] float m_WaveIntervalOnMin;
	[SerializeField] float m_WaveIntervalOnMax;
	[SerializeField] float m_WaveAlphaOnMin;
	[SerializeField] float m_WaveAlphaOnMax;

	/// <summary>
	/// Filled in Setup from InGameManager's generate data rather than from Setup's parameter;
	/// GetPreloadPaths and OnUpdateCountDownTimer read it.
	/// </summary>
	QuestGenerateModel.DangerousInfo m_DangerousInfoCache;

	/// <summary>
	/// Characters whose risk is summed each update; AddEnemy keeps it free of duplicates.
	/// </summary>
	List<Character> m_EnemyList	= new List<Character>();

	private IStateContext m_StateContext = new StateContext<UI_InGameDangerousTimeAttack>();

	private CautionFrameController m_CautionFrameController = new CautionFrameController();
	/// <summary>
	/// Raw risk total; the Rate below is this times m_DegreeOfRiskInverse and is not clamped, so it
	/// can exceed 1.
	/// </summary>
	private float m_DegreeOfRisk;
	private float m_DegreeOfRiskRate;
	private float m_DegreeOfRiskMax;
	private float m_DegreeOfRiskInverse;
	/// <summary>
	/// Phase of the caution pulse in seconds, wrapped to the current interval.
	/// </summary>
	private float m_FrameColorTime;

	float IDangerousRiskCounter.GetDegreeOfRisk()
	{
		// Converts the rate to a percentage of the maximum: a raw total of 30 against a maximum of
		// 60 gives 0.5, which returns 50; rank thresholds are compared against this value.
		return this.m_DegreeOfRiskRate * MAX_DEGREE_OF_RISK;
	}

	void IDangerousRiskCounter.OnChangeRisk(QuestGenerateModel.DangerousInfo.RiskData riskData)
	{
		Color color;
		if (Util.TryStringToColor(riskData.colorCode, out color) == true)
		{
			m_LabelRisk.color		= color;
			m_LabelRiskDecimal.color= color;
		}

		// A nonzero flag restarts the pulse at phase 0, so the frame fades in from zero intensity
		// (sin 0 = 0).
		if (riskData.isDrawCaution != 0)
		{
			this.m_FrameColorTime = 0.0f;
			this.m_CautionFrameController.SetBaseColor(color);
			this.m_CautionFrameController.SetVisible(true);
		}
		else
		{
			this.m_CautionFrameController.SetVisible(false);
		}

	}
	public override void Setup(QuestGenerateModel.Param generate)
	{
		this.m_DangerousInfoCache = InGameManager.I.generate.dangerousInfo;

		List<QuestGenerateModel.DangerousInfo.RiskData> riskDataList = this.m_DangerousInfoCache.riskDataList;
		// Rank i above 0 is linked both ways with rank i-1 using threshold i: rank i-1 climbs when
		// the score is at or above it, and rank i drops when the score falls below it. For
		// thresholds 0, 30 and 70, rank 0 climbs at 30, rank 1 drops below 30 and climbs at 70,
		// and rank 2 drops below 70.
		List<StateInGameDangerousRiskRank> stateList = new List<StateInGameDangerousRiskRank>(riskDataList.Count);
		for (int i = 0; i < riskDataList.Count; i++)
		{
			StateInGameDangerousRiskRank newState = new StateInGameDangerousRiskRank(i, riskDataList[i], this);
			if (0 < i)
			{
				stateList[i-1].SetStateChangeConditionHigh(riskDataList[i], newState);
				newState.SetStateChangeConditionLow(riskDataList[i], stateList[i-1]);
			}
			stateList.Add(newState);
		}

		// Requires at least one risk entry; the lowest rank becomes current.
		this.m_StateContext.SetState(stateList[0]);

		DrawGauge(0.0f);

		// A zero or negative quest value falls back to 100. A maximum of 60 gives an inverse of
		// about 0.0167, so each risk point is worth about 1.67 percent.
		this.m_DegreeOfRiskMax	= generate.questGameVal;
		if (0.0f >= this.m_DegreeOfRiskMax)
		{
			this.m_DegreeOfRiskMax = MAX_DEGREE_OF_RISK;
		}
		this.m_DegreeOfRiskInverse	= 1.0f / this.m_DegreeOfRiskMax;

		this.m_CautionFrameController.SetFrameSprites(this.m_SpriteWaveTop, this.m_SpriteWaveBottom, this.m_SpriteWaveLeft, this.m_SpriteWaveRight);
		var panel 	= InGameManager.I.InGameUI;
		// Lays out the frame at full panel size with zero alpha and zero pulse before hiding it.
		this.m_CautionFrameController.UpdateFrameSprites(panel.panelWidth, panel.panelHeight, 0, 0);
		this.m_CautionFrameController.SetVisible(false);
	}
	public override void OnCharacterDeath(Character character)
	{
		RemoveEnemy(character);
	}
	public override void OnEnemyDeath(Character character)
	{
		RemoveEnemy(character);
	}
	public override void OnStageChange(QuestGenerateModel.Stage stage)
	{
		// Remove a remaining enemies
		while (0 < this.m_EnemyList.Count)
		{
			RemoveEnemy(this.m_EnemyList[0]);
		}
	}
	public override void OnUpdateTime()
	{
		// 危険度が変化したら、割合の表示を変えよう
		float degree = Mathf.Max(0.0f, CalcDegreeOfRisc());
		if (this.m_DegreeOfRisk != degree)
		{
			this.m_DegreeOfRisk = degree;
			this.m_DegreeOfRiskRate = this.m_DegreeOfRisk * this.m_DegreeOfRiskInverse;

			// The gauge gets the clamped rate but the score gets the unclamped one. A raw 90
			// against a maximum of 60 gives rate 1.5, so the gauge is full and shows the max label
			// while the score is 150.
			DrawGauge(Mathf.Clamp01(this.m_DegreeOfRiskRate));
			OnChangedScore(Mathf.FloorToInt(this.m_DegreeOfRiskRate * MAX_DEGREE_OF_RISK));
		}
		// time attackが終わるまでの時間を表示
		InGameManager.I.QuestGameRestTime -= TimeManager.I.DeltaTime3D;
		if (0.0f >= InGameManager.I.QuestGameRestTime)
		{
			InGameManager.I.QuestGameRestTime = 0.0f;
		}
		InGameManager.I.DrawRemainingTimeAttack(InGameManager.I.playingTimer, InGameManager.I.playingTimer + InGameManager.I.QuestGameRestTime);

		// Runs after the rate is refreshed, so the rank transitions compare thresholds against
		// this frame's score.
		this.m_StateContext.Update();

		if (this.m_CautionFrameController.IsVisible == true)
		{
			// The period grows or shrinks with the risk rate, and sin(phase / interval * PI) rises
			// from 0 to 1 and back once per period. With a 2 s interval and a phase of 0.5 s, the
			// intensity is sin(PI/4), about 0.71. The phase advances by Time.deltaTime, not by the
			// 3D delta used for the countdown.
			float timeInterval = Mathf.Lerp(this.m_WaveIntervalOnMin, this.m_WaveIntervalOnMax, this.m_DegreeOfRiskRate);
			this.m_FrameColorTime = (this.m_FrameColorTime + Time.deltaTime) % timeInterval;
			this.m_CautionFrameController.UpdateFrameSprites(InGameManager.I.InGameUI.panelWidth, InGameManager.I.InGameUI.panelHeight, Mathf.Lerp(this.m_WaveAlphaOnMin, this.m_WaveAlphaOnMax, this.m_DegreeOfRiskRate), Mathf.Sin(this.m_FrameColorTime / timeInterval * Mathf.PI));
		}
	}
	public override void OnUpdateCountDownTimer(float time)
	{
		GameObject tmpobj = this.m_SpriteCountDown.gameObject;

		// The value is truncated, so 2.7 selects the sprite for 2.
		this.m_SpriteCountDown.spriteName = string.Format(COUNT_DOWN_NUMBER_SPRITE_NAME, (int)time);
		this.m_SpriteCountDown.MakePixelPerfect();
		this.m_SpriteCountDown.enabled = true;

		// Stopping the named tween first lets each new tick restart from scale 1.4. The sprite
		// shrinks to 0.8 over 0.5 s and is hidden when the tween completes.
		iTween.StopByName(tmpobj, "CountDown");
		tmpobj.transform.localScale = Vector3.one * 1.4f;
		iTween.ScaleTo(tmpobj, iTween.Hash("name", "CountDown", "scale", new Vector3(0.8f, 0.8f, 0.8f), "time", 0.5f, "oncomplete", (Action)(() => {
			this.m_SpriteCountDown.enabled = false;
		})));
		if (!string.IsNullOrEmpty(m_DangerousInfoCache.countDownSe))
		{
			SoundManager.I.PlaySplitSE(m_DangerousInfoCache.countDownSe);
		}
	}

	public override void OnPopedEnemy(Character enemy)
	{
		// Only hostile characters with a positive risk value are tracked.
		if (IsValidEnemy(enemy) == true)
		{
			AddEnemy(enemy);
		}
	}

	public override void OnQuestCleared()
	{
		StopJingle();
	}

	public override void OnQuestFailed()
	{
		StopJingle();
	}

	/// <summary>
	/// Collects the count-down sound and each rank's loop and one-shot sounds, skipping empty
	/// names; the same path can appear more than once.
	/// </summary>
	public override List<string> GetPreloadPaths()
	{
		List<string> list = new List<string>();
		// カウントダウン            
		if (!string.IsNullOrEmpty(m_DangerousInfoCache.countDownSe))
		{
			list.Add(AssetModel.Sound.GetAssetPath(m_DangerousInfoCache.countDownSe));
		}

		for (int i = 0; i < this.m_DangerousInfoCache.riskDataList.Count; i++)
		{
			// ループSE
			if (string.IsNullOrEmpty(this.m_DangerousInfoCache.riskDataList[i].loopSe) == false)
			{
				list.Add(AssetModel.Sound.GetAssetPath(this.m_DangerousInfoCache.riskDataList[i].loopSe));
			}

			// ランク変化SE
			if (string.IsNullOrEmpty(this.m_DangerousInfoCache.riskDataList[i].oneShotSe) == false)
			{
				list.Add(AssetModel.Sound.GetAssetPath(this.m_DangerousInfoCache.riskDataList[i].oneShotSe));
			}
		}            

		return list;
	}

	// 利き手の変更
	public override void OnHandnessTypeChanged(InGameEventChangeHandednessType ev)
	{
		Vector3 pos = this.m_SpriteRiskBG.transform.localPosition;
		// Moves the risk background to x = 42 for left-handed play and to x = -42 otherwise.
		pos.x = ev.IsLeft ? 42 : -42;
		this.m_SpriteRiskBG.transform.localPosition = pos;
	}

	/// <summary>
	/// Stops the current rank's loop whenever the component is disabled, as it also does on clear
	/// and on failure.
	/// </summary>
	private void OnDisable()
	{
		StopJingle();
	}

	bool IsValidEnemy(Character enemy)
	{
		// 危険度の指定のあるプレイヤーかどうか
		if (IsRiskTarget(enemy) == false || CalcDegreeOfRiscOf(enemy.stageEnemyData.param) <= 0.0f)
			return false;

		// 敵ではない
		if (enemy.IsEnemy() == false)
			return false;

		// 有効
		return true;
	}

	float CalcDegreeOfRisc()
	{
		float degreeTotal = 0.0f;
		for (int i = 0; i < this.m_EnemyList.Count; i++)
		{
			degreeTotal += CalcDegreeOfRiscOf(this.m_EnemyList[i].stageEnemyData.param);
		}

		return degreeTotal;
	}
	/// <summary>
	/// A missing parameter, or one whose score key is for another quest type, counts as 1.
	/// Otherwise scoreVal1 is truncated to an integer, so 2.9 counts as 2.
	/// </summary>
	float CalcDegreeOfRiscOf(QuestGenerateModel.Stage.EnemyParam param)
	{
		// ステージ設定長で危険度のパラメータ値を指定していなかったら1
		if (param == null || (int)param.scoreKey1 != (int)Refer.QuestGameType.DangerousTimeAttack)
		{
			return 1.0f;
		}

		return (int)param.scoreVal1;
	}

	/// <summary>
	/// A rate below 1 shows the numeric labels and at or above 1 shows the max label. The enabled
	/// flags are only swapped when the max label's state has to change.
	/// </summary>
	void DrawGauge(float riskRate)
	{
		if (1.0f > riskRate)
		{
			if (true == this.m_LabelRiskMax.enabled)
			{
				this.m_LabelRiskMax.enabled				= false;

				this.m_LabelRisk.enabled				= true;
				this.m_LabelRiskDecimal.enabled			= true;
			}

			DrawGaugeRate(riskRate);
		}
		else
		{
			if (false == this.m_LabelRiskMax.enabled)
			{
				this.m_LabelRiskMax.enabled				= true;

				this.m_LabelRisk.enabled				= false;
				this.m_LabelRiskDecimal.enabled			= false;
			}

			DrawGaugeMax(riskRate);
		}
	}
	void DrawGaugeRate(float riskRate)
	{
		this.m_SliderRisk.value = riskRate;

		// Formats with one decimal in invariant culture and splits at the point. A rate of 0.4567
		// becomes "45.7", so the main label shows "45." and the percentage message receives "7"; a
		// rate of 0 gives "0." and "0".
		string[] risk = (riskRate * MAX_DEGREE_OF_RISK).ToString("##0.0", System.Globalization.CultureInfo.InvariantCulture).Split('.');
		m_LabelRisk.text		= string.Format("{0}.", risk[0]);
		m_LabelRiskDecimal.text	= string.Format(MessageManager.I.GetMessage(Message.Common_msg.CMN_PERCENTAGE), risk[1]);
	}
	void DrawGaugeMax(float riskRate)
	{
		this.m_SliderRisk.value = riskRate;
	}

	void StopJingle()
	{
		// Only rank states own a loop to stop.
		StateInGameDangerousRiskRank currentState = this.m_StateContext.CurrentState as StateInGameDangerousRiskRank;
		if (currentState != null)
		{
			currentState.StopJingle();
		}
	}
	/// <summary>
	/// Counts a player or an enemy as a target only when its team ID is not 0; any other object
	/// type is never counted.
	/// </summary>
	bool IsRiskTarget(Character target)
	{
		if (target == null)
			return false;

		switch (target.stageObjectType)
		{
		case StageObject.StageObjectType.Player:
		case StageObject.StageObjectType.Enemy:
			if (target.TeamID != 0)	// 敵チーム
			{
				return true;
			}
			return false;
		}

		return false;
	}

	void AddEnemy(Character enemy)
	{
		if (this.m_EnemyList.Contains(enemy))
			return;

		this.m_EnemyList.Add(enemy);
	}
	void RemoveEnemy(Character enemy)
	{
		// Characters not in the list are ignored, so repeated death events are harmless.
		if (this.m_EnemyList.Contains(enemy) == false)
			return;

		enemy.SetupIcon(UI_Life.IconType.None);
		this.m_EnemyList.Remove(enemy);
	}

	/// <summary>
	/// 危険度ランクの状態
	/// </summary>
	class StateInGameDangerousRiskRank : IState
	{
		/// <summary>
		/// Link to a neighbouring rank: the risk entry whose threshold decides the move, and the
		/// state to move to.
		/// </summary>
		class StateChangeCondition
		{
			public QuestGenerateModel.DangerousInfo.RiskData riskData_;
			public IState next_;
		}

		int m_Rank;
		IDangerousRiskCounter m_RiskCounter;
		QuestGenerateModel.DangerousInfo.RiskData m_RiskData;
		StateChangeCondition m_StateChangeConditionLow;
		StateChangeCondition m_StateChangeConditionHigh;

		/// <summary>
		/// The rank index doubles as the state ID that OnEnter compares.
		/// </summary>
		public StateInGameDangerousRiskRank(int rank, QuestGenerateModel.DangerousInfo.RiskData riskData, IDangerousRiskCounter counter)
		{
			this.m_Rank			= rank;
			this.m_RiskData		= riskData;
			this.m_RiskCounter	= counter;
		}

		public string OneShotSE
		{
			get { return this.m_RiskData != null ? this.m_RiskData.oneShotSe : string.Empty; }
		}

		public string LoopSe
		{
			get { return this.m_RiskData != null ? this.m_RiskData.loopSe : string.Empty; }
		}

		public void SetStateChangeConditionLow(QuestGenerateModel.DangerousInfo.RiskData riskData, IState nextState)
		{
			StateChangeCondition condition = new StateChangeCondition();
			condition.riskData_	= riskData;
			condition.next_		= nextState;
			this.m_StateChangeConditionLow = condition;
		}

		public void SetStateChangeConditionHigh(QuestGenerateModel.DangerousInfo.RiskData riskData, IState nextState)
		{
			StateChangeCondition condition = new StateChangeCondition();
			condition.riskData_	= riskData;
			condition.next_		= nextState;
			this.m_StateChangeConditionHigh = condition;
		}

		public int GetID()
		{
			return this.m_Rank;
		}

		/// <summary>
		/// The low link is tested first, using this rank's own threshold, and the high link uses
		/// the next rank's threshold. A score exactly at a threshold stays or climbs: with a
		/// threshold of 30, a score of 30 keeps rank 1 while 29.9 drops it. The lowest rank has no
		/// low link and the highest has no high link.
		/// </summary>
		public IState Update()
		{
			float degree = this.m_RiskCounter.GetDegreeOfRisk();
			if (this.m_StateChangeConditionLow != null && degree < this.m_StateChangeConditionLow.riskData_.threshold)
			{
				return this.m_StateChangeConditionLow.next_;
			}
			if (this.m_StateChangeConditionHigh != null && this.m_StateChangeConditionHigh.riskData_.threshold <= degree)
			{
				return this.m_StateChangeConditionHigh.next_;
			}
			return this;
		}

		public void OnEnter(IState prev_state)
		{
			// 下のランクから上がってきた時だけランク変化SEを鳴らす
			if (this.m_StateChangeConditionLow != null && this.m_StateChangeConditionLow.next_.GetID() == prev_state.GetID() && !string.IsNullOrEmpty(this.OneShotSE))
			{
				SoundManager.I.PlaySplitSE(this.OneShotSE);
			}

			// ループSE
			if (!string.IsNullOrEmpty(this.LoopSe) && !SoundManager.I.IsPlayingJingle(this.LoopSe))
			{
				SoundManager.I.PlaySplitSE(this.LoopSe, true, 0.0f, false, true, -1.0f);
			}

			this.m_RiskCounter.OnChangeRisk(this.m_RiskData);
		}

		public void OnExit(IState next_state)
		{
			StateInGameDangerousRiskRank nextState = next_state as StateInGameDangerousRiskRank;
			// Stops the loop only when the next rank uses a different one. A next state that is
			// not a rank leaves the loop playing.
			if (nextState != null && nextState.LoopSe != this.LoopSe)
			{
				StopJingle();
			}
		}

		public void Start()
		{
		}

		public void FixedUpdate()
		{
		}

		public void OnDrawGizmos()
		{
		}

		public void StopJingle()
		{
			// Checks that the sound manager still exists and that this rank's loop is the jingle
			// playing before stopping it.
			if (SoundManager.IsValid() && !string.IsNullOrEmpty(this.LoopSe) && SoundManager.I.IsPlayingJingle(this.LoopSe))
			{
				SoundManager.I.StopJingle();
			}
		}
	}
}
