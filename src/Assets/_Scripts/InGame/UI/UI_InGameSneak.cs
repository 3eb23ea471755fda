/*
 * Runs a sneak-mission risk meter. While any enemy targets a user-team character, risk rises each
 * frame by the sum of those enemies' rates; with none, it falls at the configured rate per second,
 * never below zero. Each frame the risk drives the gauge, a chain of rank states built from the
 * quest's risk data, and a pulsing caution frame. Rank states swap gauge sprites, blink the rank
 * label, play sounds and set enemy sensor values. Setup must run first, because it caches the
 * sneak info and builds the states. Risk at or above 100 fails the mission.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_InGameSneak : QuestTypeEventListener, ISneakRiskCounter
{
	private const float MAX_DEGREE_OF_RISK = 100f;
	/// <summary>
	/// The reciprocal of MAX_DEGREE_OF_RISK, so a risk of 50 maps to a rate of 0.5.
	/// </summary>
	private const float MAX_DEGREE_OF_RISK_INVERSE = 0.01f;
	/// <summary>
	/// Vertical offset from the panel's top edge at which the risk background is pinned every
	/// frame.
	/// </summary>
	private const float FRAME_POSITION_OFFSET_Y = -90f;

	[SerializeField]
	private GameObject m_Root;
	[SerializeField]
	private UISprite m_SpriteWaveTop;
	[SerializeField]
	private UISprite m_SpriteWaveLeft;
	[SerializeField]
	private UISprite m_SpriteWaveRight;
	[SerializeField]
	private UISprite m_SpriteWaveBottom;
	[SerializeField]
	private UISprite m_SpriteRiskBG;
	[SerializeField]
	private UISlider m_SliderRisk;
	[SerializeField]
	private UISprite m_SpriteRiskSliderBack;
	[SerializeField]
	private UISprite m_SpriteRiskLevelText;
	[SerializeField]
	private UILabel m_LabelRisk;
	/// <summary>
	/// Blink period of the rank label, given to every rank except the first.
	/// </summary>
	[SerializeField]
	private float m_CautionBlinkInterval;
	/// <summary>
	/// The wave min/max pairs are interpolated by risk rate to set the frame's pulse period and
	/// peak alpha.
	/// </summary>
	[SerializeField]
	private float m_WaveIntervalOnMin;
	[SerializeField]
	private float m_WaveIntervalOnMax;
	[SerializeField]
	private float m_WaveAlphaOnMin;
	[SerializeField]
	private float m_WaveAlphaOnMax;

	private QuestGenerateModel.SneakInfo m_SneakInfoCache;
	/// <summary>
	/// Risk is floored at 0 but has no upper clamp; the mission fails once it reaches 100.
	/// </summary>
	private float m_DegreeOfRisk;
	/// <summary>
	/// Phase of the frame pulse within the current interval, reset when the first enemy is added.
	/// </summary>
	private float m_FrameColorTime;
	/// <summary>
	/// Enemies currently raising risk; AddEnemy keeps it free of duplicates.
	/// </summary>
	private List<Character> m_EnemyList = new List<Character>();
	private IStateContext m_StateContext = new StateContext<UI_InGameSneak>();
	private CautionFrameController m_CautionFrameController = new CautionFrameController();

	/// <summary>
	/// These explicit interface members let the nested rank states read risk and reach the gauge
	/// sprites.
	/// </summary>
	float ISneakRiskCounter.GetDegreeOfRisk()
	{
		return m_DegreeOfRisk;
	}

	UISprite ISneakRiskCounter.GetSpriteRiskBG()
	{
		return m_SpriteRiskBG;
	}

	UISprite ISneakRiskCounter.GetSpriteRiskSliderBack()
	{
		return m_SpriteRiskSliderBack;
	}

	UISprite ISneakRiskCounter.GetSpriteRiskLevelText()
	{
		return m_SpriteRiskLevelText;
	}

	/// <summary>
	/// Reads sneak info from InGameManager; the generate argument is unused. Each rank is linked to
	/// the one before it through the same threshold: the lower rank goes up when risk reaches it,
	/// and the higher rank goes down when risk drops below it. With thresholds 0, 30 and 70, a risk
	/// of 45 settles on rank 1. The risk list must have at least one entry.
	/// </summary>
	public override void Setup(QuestGenerateModel.Param generate)
	{
		m_SneakInfoCache = Singleton<InGameManager>.I.generate.sneakInfo;
		List<QuestGenerateModel.SneakInfo.RiskData> riskDataList = m_SneakInfoCache.riskDataList;
		List<StateInGameSneakRiskRank> states = new List<StateInGameSneakRiskRank>(riskDataList.Count);
		for (int i = 0; i < riskDataList.Count; i++)
		{
			StateInGameSneakRiskRank state = new StateInGameSneakRiskRank(i, riskDataList[i], this);
			if (i > 0)
			{
				states[i - 1].SetStateChangeConditionHigh(riskDataList[i], state);
				state.SetStateChangeConditionLow(riskDataList[i], states[i - 1]);
				// Danger ranks blink the label from white to transparent; other ranks blink white
				// to white, which shows no change. Rank 0 gets no blink data, so its interval
				// stays 0.
				bool isDanger = (StateInGameSneakRiskRank.RiskLevelForSprite)riskDataList[i].level == StateInGameSneakRiskRank.RiskLevelForSprite.danger;
				state.SetBlinkData(m_CautionBlinkInterval, Color.white, isDanger ? new Color(1f, 1f, 1f, 0f) : Color.white);
			}
			states.Add(state);
		}
		m_StateContext.SetState(states[0], true);

		m_CautionFrameController.SetBaseColor(new Color(1f, 0f, 0f, 1f));
		m_CautionFrameController.SetFrameSprites(m_SpriteWaveTop, m_SpriteWaveBottom, m_SpriteWaveLeft, m_SpriteWaveRight);
		// Starts the frame at zero alpha and hidden until the first enemy is added.
		m_CautionFrameController.UpdateFrameSprites(Singleton<InGameManager>.I.InGameUI.panelWidth, Singleton<InGameManager>.I.InGameUI.panelHeight, 0f, 0f);
		m_CautionFrameController.SetVisible(false);
	}

	public override void OnEnemyTargetChanged(Character enemy, StageObject target)
	{
		// An enemy counts only when its target is a user-team player or enemy and its rate is
		// positive; otherwise it is dropped.
		if (IsRiskTarget(enemy.TargetObject) && CalcDegreeOfRiscOf(enemy.stageEnemyData.param) > 0f)
		{
			AddEnemy(enemy);
		}
		else
		{
			RemoveEnemy(enemy);
		}
	}

	public override void OnAddStatus(Character character, CharacterStatus status)
	{
		if (!IsValidEnemy(character))
		{
			return;
		}
		RemoveEnemy(character);
	}

	public override void OnRemoveStatus(Character character, Refer.Status statusId)
	{
		if (!IsValidEnemy(character))
		{
			return;
		}
		AddEnemy(character);
	}

	public override void OnCharacterDeath(Character character)
	{
		RemoveEnemy(character);
	}

	public override void OnStageChange(QuestGenerateModel.Stage stage)
	{
		// Goes through RemoveEnemy so icons are reset and the frame hides. The loop uses while
		// because each removal shrinks the list.
		while (m_EnemyList.Count > 0)
		{
			RemoveEnemy(m_EnemyList[0]);
		}
	}

	/// <summary>
	/// Risk is updated before the gauge and the state update so both see this frame's value. For
	/// example, two enemies with rates 1 and 3 over 0.5 s add 2.
	/// </summary>
	public override void OnUpdateTime()
	{
		float deltaTime = Time.deltaTime;
		float delta;
		if (m_EnemyList.Count > 0)
		{
			delta = CalcDegreeOfRiscIncrement(deltaTime);
		}
		else
		{
			delta = CalcDegreeOfRiscDecrement(deltaTime);
		}
		m_DegreeOfRisk = Mathf.Max(0f, m_DegreeOfRisk + delta);

		float riskRate = m_DegreeOfRisk * MAX_DEGREE_OF_RISK_INVERSE;
		DrawGauge(riskRate);
		m_StateContext.Update();

		if (m_CautionFrameController.IsVisible)
		{
			float interval = Mathf.Lerp(m_WaveIntervalOnMin, m_WaveIntervalOnMax, riskRate);
			// The modulo wraps the phase, and the sine over 0..π rises from 0 to 1 and back to 0
			// once per interval, so higher risk changes both pulse speed and peak alpha.
			m_FrameColorTime = (m_FrameColorTime + Time.deltaTime) % interval;
			m_CautionFrameController.UpdateFrameSprites(
				Singleton<InGameManager>.I.InGameUI.panelWidth,
				Singleton<InGameManager>.I.InGameUI.panelHeight,
				Mathf.Lerp(m_WaveAlphaOnMin, m_WaveAlphaOnMax, riskRate),
				Mathf.Sin(m_FrameColorTime / interval * Mathf.PI));
		}

		Vector3 position = m_SpriteRiskBG.transform.localPosition;
		position.y = Singleton<InGameManager>.I.InGameUI.panelHeight * 0.5f + FRAME_POSITION_OFFSET_Y;
		m_SpriteRiskBG.transform.localPosition = position;

		// Risk is not clamped, so this check keeps passing on later frames while risk stays at or
		// above 100.
		if (MAX_DEGREE_OF_RISK <= m_DegreeOfRisk)
		{
			Singleton<StageManager>.I.FailMission();
		}
	}

	/// <summary>
	/// A newly spawned enemy gets the current rank's sensor value; enemies already present are
	/// updated when a rank is entered.
	/// </summary>
	public override void OnPopedEnemy(Character enemy)
	{
		StateInGameSneakRiskRank state = m_StateContext.CurrentState as StateInGameSneakRiskRank;
		if (state != null)
		{
			enemy.SensorUpValueForSneak = state.SensorUpValue;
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
	/// Uses the cached sneak info, so it relies on Setup having run. The shared sound path is
	/// appended inside the loop, once per risk entry.
	/// </summary>
	public override List<string> GetPreloadPaths()
	{
		List<string> paths = new List<string>();
		for (int i = 0; i < m_SneakInfoCache.riskDataList.Count; i++)
		{
			if (!string.IsNullOrEmpty(m_SneakInfoCache.riskDataList[i].loopSe))
			{
				paths.Add(AssetModel.Sound.GetAssetPath(m_SneakInfoCache.riskDataList[i].loopSe));
			}
			if (!string.IsNullOrEmpty(m_SneakInfoCache.riskDataList[i].oneShotSe))
			{
				paths.Add(AssetModel.Sound.GetAssetPath(m_SneakInfoCache.riskDataList[i].oneShotSe));
			}
			if (!string.IsNullOrEmpty(m_SneakInfoCache.sound))
			{
				paths.Add(AssetModel.Sound.GetAssetPath(m_SneakInfoCache.sound));
			}
		}
		return paths;
	}

	private void OnDisable()
	{
		StopJingle();
	}

	/// <summary>
	/// Needs the same target and rate checks as OnEnemyTargetChanged. It also needs the character
	/// to be an enemy and not bound.
	/// </summary>
	private bool IsValidEnemy(Character enemy)
	{
		if (!IsRiskTarget(enemy.TargetObject) || CalcDegreeOfRiscOf(enemy.stageEnemyData.param) <= 0f)
		{
			return false;
		}
		if (!enemy.IsEnemy() || enemy.IsBindStatus())
		{
			return false;
		}
		return true;
	}

	private float CalcDegreeOfRiscIncrement(float deltaTime)
	{
		float increment = 0f;
		for (int i = 0; i < m_EnemyList.Count; i++)
		{
			increment += deltaTime * CalcDegreeOfRiscOf(m_EnemyList[i].stageEnemyData.param);
		}
		return increment;
	}

	/// <summary>
	/// When scoreKey1 is 11, the enemy's risk per second is scoreVal1 taken as an integer;
	/// otherwise it defaults to 1. A zero or negative result keeps the enemy out of the list.
	/// </summary>
	private float CalcDegreeOfRiscOf(QuestGenerateModel.Stage.EnemyParam param)
	{
		if (param == null || (int)param.scoreKey1 != 11)
		{
			return 1f;
		}
		return (int)param.scoreVal1;
	}

	private float CalcDegreeOfRiscDecrement(float deltaTime)
	{
		return deltaTime * -m_SneakInfoCache.decreaseRiskPerSec;
	}

	/// <summary>
	/// The slider takes the raw rate. The label floors it to a percentage and clamps it to 0..99,
	/// so 99.6 shows as 99 and 100 is never shown.
	/// </summary>
	private void DrawGauge(float riskRate)
	{
		m_SliderRisk.value = riskRate;
		int percentage = Mathf.Clamp(Mathf.FloorToInt(riskRate * MAX_DEGREE_OF_RISK), 0, 99);
		m_LabelRisk.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_PERCENTAGE), percentage);
	}

	private void StopJingle()
	{
		StateInGameSneakRiskRank state = m_StateContext.CurrentState as StateInGameSneakRiskRank;
		if (state != null)
		{
			state.StopJingle();
		}
	}

	private bool IsRiskTarget(StageObject target)
	{
		if (target == null)
		{
			return false;
		}
		switch (target.stageObjectType)
		{
		case StageObject.StageObjectType.Player:
		case StageObject.StageObjectType.Enemy:
			return InGameDefines.IsUserTeam(target.TeamID);
		default:
			return false;
		}
	}

	/// <summary>
	/// The first enemy added resets the pulse, shows the frame and starts the sneak sound unless it
	/// is already playing. Every added enemy gets a warning icon.
	/// </summary>
	private void AddEnemy(Character enemy)
	{
		if (m_EnemyList.Contains(enemy))
		{
			return;
		}
		if (m_EnemyList.Count == 0)
		{
			m_FrameColorTime = 0f;
			m_CautionFrameController.SetVisible(true);
			if (!string.IsNullOrEmpty(m_SneakInfoCache.sound) && !Singleton<SoundManager>.I.IsPlayingJingle(m_SneakInfoCache.sound))
			{
				Singleton<SoundManager>.I.PlaySplitSE(m_SneakInfoCache.sound, false, 0f, false, true, -1f);
			}
		}
		enemy.SetupIcon(UI_Life.IconType.Warning);
		m_EnemyList.Add(enemy);
	}

	/// <summary>
	/// The frame hides when the last enemy leaves; the sound is not stopped here.
	/// </summary>
	private void RemoveEnemy(Character enemy)
	{
		if (!m_EnemyList.Contains(enemy))
		{
			return;
		}
		enemy.SetupIcon(UI_Life.IconType.None);
		m_EnemyList.Remove(enemy);
		if (m_EnemyList.Count == 0)
		{
			m_CautionFrameController.SetVisible(false);
		}
	}

	/// <summary>
	/// One risk rank. Update blinks the label and returns a neighboring rank when risk crosses a
	/// threshold. Because it moves only one step per call, a large jump in risk takes several
	/// frames to settle.
	/// </summary>
	private class StateInGameSneakRiskRank : IState
	{
		/// <summary>
		/// Filled with the enum name of the rank's level, for example "txt_empire_danger".
		/// </summary>
		private const string SPRITE_NAME_FORMAT_RISK_LEVEL_TEXT = "txt_empire_{0}";
		private const string SPRITE_NAME_FORMAT_RISK_BG = "empire_foundation_{0}";
		private const string SPRITE_NAME_FORMAT_RISK_SLIDER_BACK = "empire_frame_{0}";

		private int m_Rank;
		private ISneakRiskCounter m_RiskCounter;
		private QuestGenerateModel.SneakInfo.RiskData m_RiskData;
		private float m_BlinkTime;
		private float m_BlinkInterval;
		private Color m_ColorFrom;
		private Color m_ColorTo;
		private UISprite m_CachedSpriteRiskLevelText;
		private StateChangeCondition m_StateChangeConditionLow;
		private StateChangeCondition m_StateChangeConditionHigh;

		public StateInGameSneakRiskRank(int rank, QuestGenerateModel.SneakInfo.RiskData riskData, ISneakRiskCounter riskCounter)
		{
			m_Rank = rank;
			m_RiskData = riskData;
			m_RiskCounter = riskCounter;
		}

		public string OneShotSE
		{
			get { return m_RiskData != null ? m_RiskData.oneShotSe : string.Empty; }
		}

		public string LoopSe
		{
			get { return m_RiskData != null ? m_RiskData.loopSe : string.Empty; }
		}

		public float SensorUpValue
		{
			get { return m_RiskData != null ? m_RiskData.sensorUp : 0f; }
		}

		public void SetBlinkData(float interval, Color colorFrom, Color colorTo)
		{
			m_BlinkInterval = interval;
			m_ColorFrom = colorFrom;
			m_ColorTo = colorTo;
		}

		public void SetStateChangeConditionLow(QuestGenerateModel.SneakInfo.RiskData riskData, IState nextState)
		{
			m_StateChangeConditionLow = new StateChangeCondition
			{
				riskData_ = riskData,
				next_ = nextState
			};
		}

		public void SetStateChangeConditionHigh(QuestGenerateModel.SneakInfo.RiskData riskData, IState nextState)
		{
			m_StateChangeConditionHigh = new StateChangeCondition
			{
				riskData_ = riskData,
				next_ = nextState
			};
		}

		public int GetID()
		{
			return m_Rank;
		}

		/// <summary>
		/// The low check runs before the high check. The blink uses the label cached in OnEnter, so
		/// OnEnter must run before Update. For danger ranks, alpha goes 1, then 0, then 1 over each
		/// interval.
		/// </summary>
		public IState Update()
		{
			if (m_BlinkInterval > 0f)
			{
				m_BlinkTime = (m_BlinkTime + Time.deltaTime) % m_BlinkInterval;
				float rate = Mathf.Sin(m_BlinkTime / m_BlinkInterval * Mathf.PI);
				m_CachedSpriteRiskLevelText.color = m_ColorFrom * (1f - rate) + m_ColorTo * rate;
			}

			float degreeOfRisk = m_RiskCounter.GetDegreeOfRisk();
			if (m_StateChangeConditionLow != null && degreeOfRisk < m_StateChangeConditionLow.riskData_.threshold)
			{
				return m_StateChangeConditionLow.next_;
			}
			if (m_StateChangeConditionHigh != null && m_StateChangeConditionHigh.riskData_.threshold <= degreeOfRisk)
			{
				return m_StateChangeConditionHigh.next_;
			}
			return this;
		}

		public void OnEnter(IState prev_state)
		{
			// The one-shot sound plays only when the previous state is the rank below, which means
			// risk is rising. The loop sound starts only if it is not already playing, so a loop
			// shared by neighboring ranks continues without restarting.
			if (m_StateChangeConditionLow != null && m_StateChangeConditionLow.next_.GetID() == prev_state.GetID() && !string.IsNullOrEmpty(OneShotSE))
			{
				Singleton<SoundManager>.I.PlaySplitSE(OneShotSE, false, 0f, false, false, -1f);
			}
			UpdateEnemiesSensorUpValue();
			if (!string.IsNullOrEmpty(LoopSe) && !Singleton<SoundManager>.I.IsPlayingJingle(LoopSe))
			{
				Singleton<SoundManager>.I.PlaySplitSE(LoopSe, true, 0f, false, true, -1f);
			}

			RiskLevelForSprite level = (RiskLevelForSprite)m_RiskData.level;
			m_RiskCounter.GetSpriteRiskBG().spriteName = string.Format(SPRITE_NAME_FORMAT_RISK_BG, level);
			m_RiskCounter.GetSpriteRiskSliderBack().spriteName = string.Format(SPRITE_NAME_FORMAT_RISK_SLIDER_BACK, level);
			m_BlinkTime = 0f;
			m_CachedSpriteRiskLevelText = m_RiskCounter.GetSpriteRiskLevelText();
			m_CachedSpriteRiskLevelText.spriteName = string.Format(SPRITE_NAME_FORMAT_RISK_LEVEL_TEXT, level);
			m_CachedSpriteRiskLevelText.MakePixelPerfect();
		}

		public void OnExit(IState next_state)
		{
			StateInGameSneakRiskRank nextState = next_state as StateInGameSneakRiskRank;
			// The loop is stopped only when the next rank uses a different loop sound.
			if (nextState != null && nextState.LoopSe != LoopSe)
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

		private void UpdateEnemiesSensorUpValue()
		{
			foreach (Character enemy in Singleton<CharacterManager>.I.GetEnemies(false))
			{
				if (enemy == null || enemy.IsDeadComplete())
				{
					continue;
				}
				enemy.SensorUpValueForSneak = SensorUpValue;
			}
		}

		/// <summary>
		/// SoundManager.StopJingle takes no name, so this first checks that this rank's loop is the
		/// one playing.
		/// </summary>
		public void StopJingle()
		{
			if (Singleton<SoundManager>.IsValid() && !string.IsNullOrEmpty(LoopSe) && Singleton<SoundManager>.I.IsPlayingJingle(LoopSe))
			{
				Singleton<SoundManager>.I.StopJingle();
			}
		}

		private class StateChangeCondition
		{
			public QuestGenerateModel.SneakInfo.RiskData riskData_;
			public IState next_;
		}

		/// <summary>
		/// Cast from RiskData.level; each name also forms part of the sprite names.
		/// </summary>
		public enum RiskLevelForSprite
		{
			safety = 0,
			caution = 1,
			danger = 2,
		}
	}
}
