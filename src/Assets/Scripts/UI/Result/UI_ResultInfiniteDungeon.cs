/*
 * Builds the infinite-dungeon result screen. GetOriginalAssetPath parses colon-separated result
 * fields into a completion asset, a sound, and mark and stamp icons, and returns their load paths.
 * Init then fills one unit slot per hand unit, deciding how much stamina pie each unit keeps.
 * AfterStampActionEffect shrinks away the pies that Setup marked for tweening. Init must set each
 * slot's Stamina before calling that slot's Setup, because Setup reads it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_ResultInfiniteDungeon : UI_ResultDungeonTypeBase
{
	/// <summary>
	/// resultAct has the form "asset:sound". For example, "clearA:se01" sets m_allCompleteAsset to
	/// clearA and m_allCompleteSE to se01, while "clearA" alone leaves m_allCompleteSE unchanged.
	/// Nothing is collected unless InGameManager is valid, so the list can come back empty.
	/// </summary>
	protected override List<string> GetOriginalAssetPath(QuestCompleteModel.Param result)
	{
		List<string> list = new List<string>();

		if (Singleton<InGameManager>.IsValid())
		{
			var resultNames = result.resultAct.Split(':');
			if (resultNames.Length > 0)
				m_allCompleteAsset = resultNames[0];
			if (resultNames.Length > 1)
				m_allCompleteSE = resultNames[1];

			list.Add(GetCompleteAssetPath(m_allCompleteAsset));
			// The sound path is added only when a sound name is present. A missing second part
			// therefore adds no entry.
			if (!string.IsNullOrEmpty(m_allCompleteSE))
				list.Add(AssetModel.Sound.GetAssetPath(m_allCompleteSE));

			// resultIcon uses the same "mark:stamp" form. A part equal to "no" leaves its field
			// unchanged, and mark or stamp paths that are null or empty are not added.
			var resultIcons = result.resultIcon.Split(':');
			if (resultIcons.Length > 0 && resultIcons[0] != "no")
				m_resultMarkIcon = resultIcons[0];
			if (resultIcons.Length > 1 && resultIcons[1] != "no")
				m_resultStampIcon = resultIcons[1];

			var markTexturePath = GetMarkTexturePath(m_resultMarkIcon);
			if (!string.IsNullOrEmpty(markTexturePath))
				list.Add(markTexturePath);
			var stampTexturePath = GetMarkTexturePath(m_resultStampIcon);
			if (!string.IsNullOrEmpty(stampTexturePath))
				list.Add(stampTexturePath);
		}

		return list;
	}

	public override void Init(QuestCompleteModel.Param in_result)
	{
		base.Init(in_result);

		// Slots are matched to hand units by index, so m_UnitItems needs at least as many entries
		// as HandUnits.
		DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck;
		for (int i = 0; i < deck.HandUnits.Count; i++)
		{
			// Every unit starts at Stamina.Two. The first matching staminaLessUcIds entry lowers
			// it to One when staminaLess is 50 or less, and to Zero otherwise. For example, 30
			// gives One and 80 gives Zero.
			m_UnitItems[i].Stamina = (int)Stamina.Two;
			for (int j = 0; j < m_Result.staminaLessUcIds.Count; j++)
			{
				if (m_Result.staminaLessUcIds[j].ucId == deck.HandUnits[i].ucId)
				{
					if (m_Result.staminaLessUcIds[j].staminaLess <= 50)
						m_UnitItems[i].Stamina = (int)Stamina.One;
					else
						m_UnitItems[i].Stamina = (int)Stamina.Zero;
					break;
				}
			}
			// Membership in bestConditionList is passed as isChallenge. Setup treats it like
			// stamina-free, so that slot gets no shrink tween.
			m_UnitItems[i].Setup(deck.HandUnits[i], m_Result.bestConditionList.Contains(deck.HandUnits[i].ucId), Singleton<GlobalDataManager>.I.m_IsInfiniteStaminaFree);
		}
	}

	protected override IEnumerator AfterStampActionEffect()
	{
		// Counting first means the sound and the waits happen only when at least one slot has a
		// tween target and an active icon.
		int tweenCount = 0;
		foreach (InfiniteUnitItem unitItem in m_UnitItems)
		{
			if (unitItem.IsTween())
			{
				tweenCount++;
			}
		}
		if (tweenCount > 0)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.dungeon_pie_reduce, false, 0f);
			foreach (InfiniteUnitItem unitItem in m_UnitItems)
			{
				unitItem.StartTween();
				// Slots start 0.2 s apart, including slots whose StartTween returns at once. The
				// final 1.1 s covers the last pie's 0.25 s grow, 0.1 s delay and 0.25 s shrink.
				yield return new WaitForSeconds(0.2f);
			}
			yield return new WaitForSeconds(1.1f);
		}
	}

	[SerializeField]
	private InfiniteUnitItem[] m_UnitItems;

	[System.Serializable]
	private class InfiniteUnitItem
	{
		public int Stamina
		{
			set
			{
				m_StaminaVal = value;
			}
		}

		public UI_UnitListItem m_UnitIcon;

		public UISprite[] m_PieSprite = new UISprite[2];
		public GameObject m_ObjPieRoot;

		private int m_StaminaVal;

		private UISprite m_TweenTarget;

		public void Setup(UnitModel.Param unit, bool isChallenge, bool isStaminaFree)
		{
			// With challenge or stamina-free, pies up to index m_StaminaVal-1 show and nothing
			// tweens. Otherwise the pie at m_StaminaVal also shows and becomes the target that
			// later shrinks. For example, a value of 1 shows pies 0 and 1 and later shrinks pie 1,
			// but shows only pie 0 for a challenge unit.
			int lastPieIndex = 1;
			if (isChallenge || isStaminaFree)
			{
				m_TweenTarget = null;
				lastPieIndex = m_StaminaVal - 1;
			}
			else
			{
				m_TweenTarget = m_PieSprite[m_StaminaVal];
				lastPieIndex = m_StaminaVal;
			}
			// When stamina-free and a pie root is assigned, the whole pie group is hidden instead
			// of toggling single sprites.
			if (m_ObjPieRoot != null && isStaminaFree == true)
			{
				m_ObjPieRoot.gameObject.SetActive(false);
			}
			else
			{
				for (int i = 0; i < m_PieSprite.Length; i++)
				{
					m_PieSprite[i].gameObject.SetActive(i <= lastPieIndex);
				}
			}
			m_UnitIcon.gameObject.SetActive(true);
			m_UnitIcon.Open(unit, UI_UnitListItem.ParamShowType.None, false, false, false, false, false, false, null, QuestModel.Param.TrialNpcIconType.NORMAL);
			m_UnitIcon.SetRareDiable();
		}

		public bool IsTween()
		{
			if (!(m_TweenTarget == null) && m_UnitIcon.gameObject.activeSelf)
			{
				return true;
			}
			return false;
		}

		public void StartTween()
		{
			if (m_TweenTarget == null || !m_UnitIcon.gameObject.activeSelf)
			{
				return;
			}
			// Raising depth by 10 draws the growing pie above its neighbours.
			m_TweenTarget.depth += 10;
			// Grows the pie to 2x in 0.25 s. Its oncomplete then scales it to zero after a 0.1 s
			// delay, leaving it invisible.
			iTween.ScaleTo(m_TweenTarget.gameObject, iTween.Hash(new object[]
			{
				"scale",
				Vector3.one * 2f,
				"time",
				0.25f,
				"islocal",
				true,
				"easetype",
				iTween.EaseType.easeInCirc,
				"oncomplete",
				new System.Action<Vector3>(delegate(Vector3 v)
				{
					iTween.ScaleTo(m_TweenTarget.gameObject, iTween.Hash(new object[]
					{
						"scale",
						Vector3.zero,
						"time",
						0.25f,
						"delay",
						0.1f,
						"islocal",
						true,
						"easetype",
						iTween.EaseType.easeInOutBounce
					}));
				})
			}));
		}

		public bool IsFinishTween()
		{
			// A slot counts as finished when its icon is inactive, it has no target, or the target
			// carries no TweenScale component.
			if (!m_UnitIcon.gameObject.activeSelf)
			{
				return true;
			}
			if (m_TweenTarget == null)
			{
				return true;
			}
			return !(m_TweenTarget.gameObject.GetComponent<global::TweenScale>() != null);
		}
	}
}
