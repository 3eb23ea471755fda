/*
 * Drives one character slot on the result screen: a love slider, a count label and heart icons.
 * SetupCard draws the before state. Open then animates love from before to after in one iTween
 * segment per level gained. Each segment, named "love", reports frames to OnUpdateLoveEffect and
 * ends in OnCompleteLoveEffect, which starts the next segment or finishes by setting m_IsComplete.
 * Open_Impl polls that flag before calling its callback. Exclusive cards hide the slider and label
 * and call back after one frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_ResultLoveListItem : MonoBehaviour
{
	/// <summary>
	/// Levels at or above this show "MAX" and a full slider without reading loveInfos.
	/// </summary>
	private const int LEVEL_MAX = 5;

	[SerializeField]
	private UISprite m_SpriteBG;

	[SerializeField]
	public UITexture m_TextureCara;

	[SerializeField]
	private UILabel m_LabelLove;

	[SerializeField]
	private UISlider m_SliderLove;

	[SerializeField]
	private List<UISprite> m_SpriteHeartIcons;

	[SerializeField]
	private GameObject m_HeartIconsObject;

	private bool m_IsComplete;

	private bool m_IsExclusive;

	private bool m_hasLevelUp;

	public UnitModel.Param m_Unit;

	public CardModel.Param m_Card;

	public QuestCompleteModel.UserCard m_UserCard;

	private float m_NowLove;

	private int m_NowLoveLevel;

	private int m_CountSE;

	/// <summary>
	/// An empty slot: clearing m_Card and m_UserCard makes IsSetCard false, and only the background
	/// stays visible.
	/// </summary>
	public void SetupNobody()
	{
		m_Card = null;
		m_UserCard = null;
		m_SpriteBG.spriteName = "bg_chara";
		m_SliderLove.gameObject.SetActive(false);
		m_LabelLove.gameObject.SetActive(false);
		m_TextureCara.gameObject.SetActive(false);
		m_HeartIconsObject.gameObject.SetActive(false);
	}

	public void SetupCard(CardModel.Param card, QuestCompleteModel.UserCard uc, Texture2D tex)
	{
		m_Card = card;
		m_UserCard = uc;
		m_TextureCara.mainTexture = tex;
		m_TextureCara.color = Color.white;
		CheckExclusive(card);
		// uc must be non-null, since the before values are read from it here. Love is truncated to
		// int for the label.
		WriteLove((int)m_UserCard.before.love, m_UserCard.before.loveLevel);
		SetSpriteBG();
		SetLevelIcon(m_UserCard.before.loveLevel, false);
		m_SliderLove.value = GetSliderValue(m_UserCard.before.loveLevel, m_UserCard.before.love);
	}

	public bool IsSetCard()
	{
		return m_Card != null && m_UserCard != null;
	}

	public void Open(System.Action onComplete)
	{
		StartCoroutine(Open_Impl(onComplete));
	}

	private IEnumerator Open_Impl(System.Action onComplete)
	{
		if (!m_IsExclusive)
		{
			m_IsComplete = false;
			m_NowLoveLevel = m_UserCard.before.loveLevel;
			m_NowLove = m_UserCard.before.love;
			// The first segment stops at the lower of after.love and the current level's loveNext,
			// so a level-up is played as separate segments.
			StartLoveEffect(m_NowLove, Mathf.Min(m_UserCard.after.love, GetLoveMax(m_NowLoveLevel)));
			while (!m_IsComplete)
				yield return new WaitForEndOfFrame();
			onComplete();
		}
		else
		{
			yield return new WaitForEndOfFrame();
			onComplete();
		}
	}

	private void CheckExclusive(CardModel.Param card)
	{
		m_IsExclusive = (card.excludeFlag == 1);
		if (m_IsExclusive)
		{
			m_SliderLove.gameObject.SetActive(false);
			m_LabelLove.gameObject.SetActive(false);
		}
		else
		{
			m_SliderLove.gameObject.SetActive(true);
			m_LabelLove.gameObject.SetActive(true);
		}
	}

	private int GetLoveMax(int level)
	{
		// Takes the first loveInfos entry for the level. With none, it returns int.MaxValue, so a
		// segment's end falls back to after.love.
		var ie = m_UserCard.loveInfos.Where(i => i.loveLevel == level);
		if (ie.Count() <= 0)
			return int.MaxValue;
		return ie.FirstOrDefault().loveNext;
	}

	private int GetLoveMin(int level)
	{
		// With no entry for the level, the lower bound is 0.
		var ie = m_UserCard.loveInfos.Where(i => i.loveLevel == level);
		if (ie.Count() <= 0)
			return 0;
		return ie.FirstOrDefault().lovePrev;
	}

	private float GetSliderValue(int level, float love)
	{
		if (level >= LEVEL_MAX)
			return 1.0f;

		int max = GetLoveMax(level);
		int min = GetLoveMin(level);
		// Progress within the level's band. For example, lovePrev 100, loveNext 200 and love 150
		// give 0.5.
		return (love - min) / (max - min);
	}

	private void WriteLove(int currentLove, int minLove, int maxLove)
	{
		// Shows progress inside the band. For example, love 150 with bounds 100 and 200 reads
		// "50/100".
		m_LabelLove.text = string.Format("{0}/{1}", currentLove - minLove, maxLove - minLove);
	}

	private void WriteLove(int currentLove, int level)
	{
		if (level >= LEVEL_MAX)
		{
			m_LabelLove.text = "MAX";
		}
		else
		{
			WriteLove(currentLove, GetLoveMin(level), GetLoveMax(level));
		}
	}

	private void SetSpriteBG()
	{
		string spriteBGName = m_Card.GetResultBGSpriteName();
		if (string.IsNullOrEmpty(spriteBGName))
			spriteBGName = "bg_chara";
		m_SpriteBG.spriteName = spriteBGName;
	}

	private void SetLevelIcon(int level, bool animFlag = false)
	{
		int i = 0;
		// Hearts below level are lit and the rest hidden. With animFlag, only hearts that were
		// hidden get the punch on their parent, so already lit hearts do not bounce again.
		for (; i < level && i < m_SpriteHeartIcons.Count; i++)
		{
			if (animFlag && !m_SpriteHeartIcons[i].gameObject.activeInHierarchy)
			{
				m_SpriteHeartIcons[i].gameObject.SetActive(true);
				iTween.PunchScale(m_SpriteHeartIcons[i].transform.parent.gameObject, iTween.Hash("amount", Vector3.one * 1.5f, "time", 0.75f, "easetype", iTween.EaseType.easeInSine));
			}
			else
			{
				m_SpriteHeartIcons[i].gameObject.SetActive(true);
			}
		}
		for (; i < m_SpriteHeartIcons.Count; i++)
		{
			m_SpriteHeartIcons[i].gameObject.SetActive(false);
		}
	}

	public void Skip()
	{
		iTween.StopAndCompleteByName(gameObject, "love");
	}

	private void StartLoveEffect(float start, float end)
	{
		var gap = end - start;
		var gap2 = m_UserCard.after.love - m_UserCard.before.love;
		// The segment time is 0.5 s times this segment's share of the total gain. For example,
		// before 100 and after 300 with a 100-to-200 segment gives 0.5*100/200 = 0.25 s. With no
		// gain it is 0, then clamped to 0.01 s.
		var speed = gap2 > 0 ? (0.5f * gap / gap2) : 0f;

		System.Action<float> onUpdateLoveEffect = OnUpdateLoveEffect;
		System.Action onCompleteLoveEffect = OnCompleteLoveEffect;

		iTween.ValueTo(gameObject, iTween.Hash(
						   "name", "love",
						   "from", start,
						   "to", end,
						   "time", Mathf.Max(speed, 0.01f),
						   "onupdate", onUpdateLoveEffect,
						   "oncomplete", onCompleteLoveEffect));
	}

	private void OnUpdateLoveEffect(float val)
	{
		m_NowLove = val;
		m_SliderLove.value = GetSliderValue(m_NowLoveLevel, m_NowLove);
		WriteLove((int)m_NowLove, m_NowLoveLevel);

		// A count sound plays on every fourth update.
		++m_CountSE;
		if ((m_CountSE % 4) == 0)
			Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);
	}

	private void OnCompleteLoveEffect()
	{
		// While below after.loveLevel, this raises the level, lights the new heart and starts the
		// next segment from the current love. Reaching the final level also plays the sound and
		// spawns the Love effect under this transform. Each segment's completion returns here.
		if (m_NowLoveLevel < m_UserCard.after.loveLevel)
		{
			m_NowLoveLevel += 1;
			SetLevelIcon(m_NowLoveLevel, true);
			StartLoveEffect(m_NowLove, Mathf.Min(m_UserCard.after.love, GetLoveMax(m_NowLoveLevel)));

			if (m_NowLoveLevel == m_UserCard.after.loveLevel)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.count, false);

				Transform parent = this.transform;
				EffectController ec = Singleton<EffectManager>.I.Create(EffectManager.Effect.Love, parent);
				if (ec != null)
				{
					ec.Parent = parent;
					ec.LocalPosition = Vector3.zero;
					ec.LocalScale = Vector3.one;
				}
			}
		}
		else
		{
			// Final values are written directly, so the label and slider end exact after Skip or
			// float steps.
			WriteLove((int)m_UserCard.after.love, m_UserCard.after.loveLevel);
			m_SliderLove.value = GetSliderValue(m_NowLoveLevel, Mathf.Min(m_UserCard.after.love, GetLoveMax(m_NowLoveLevel)));
			float time = 0f;

			// The label punches only when love rose. Otherwise time stays 0, and the ValueTo
			// serves only to set m_IsComplete from its oncomplete.
			if (m_UserCard.before.love < m_UserCard.after.love)
			{
				time = 0.75f;
				iTween.PunchScale(m_LabelLove.gameObject, iTween.Hash("amount", Vector3.one * 1.5f, "time", 0.75f, "easetype", iTween.EaseType.easeInSine));
			}
			iTween.ValueTo(gameObject, iTween.Hash(
							   "from", 0f,
							   "to", 1f,
							   "time", time,
							   "onupdate", string.Empty,
							   "oncomplete", (System.Action)(() =>
			{
				m_IsComplete = true;
			})
						   ));

		}
	}

	public void SetLabelBoostColor(Color fontColor, Color effectColor)
	{
		m_LabelLove.color = fontColor;
		m_LabelLove.effectColor = effectColor;
		m_LabelLove.effectDistance = Vector2.one * 2f;
	}
}
