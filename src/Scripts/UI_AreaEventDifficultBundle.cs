/*
 * Same difficulty selector as its base, but tints icons through UIWidget arrays instead of
 * UISprite arrays, so the base sprite lists can stay empty. Setup and Set repeat the base logic on
 * these arrays; ChangeDifficulty and clicks handled in the base reach this Set through the virtual
 * call.
 */
using UnityEngine;

public class UI_AreaEventDifficultBundle : UI_AreaEventDifficult
{
	/// <summary>
	/// Both arrays start as three-slot UISprite arrays; each needs an entry for every button index
	/// Setup and Set touch.
	/// </summary>
	[SerializeField]
	private UIWidget[] m_IconWidgetList = new UISprite[3];

	[SerializeField]
	private UIWidget[] m_IconFrameWidgetList = new UISprite[3];

	public override void Setup(Difficulty currentDifficulty, bool[] isLockList)
	{
		this.m_CurrentDifficulty = currentDifficulty;

		int currentDifficultyIndex = (int)currentDifficulty;

		for (int i = 0; i < this.m_ButtonList.Length; i++)
		{
			if (i >= m_IconList.Length)
			{
				this.m_ButtonList[i].SetActive(false);
				this.m_IconList[i].SetActive(false);
				this.m_IconWidgetList[i].color = Color.gray;
				this.m_IconFrameWidgetList[i].color = Color.gray;
				SetWidgetColor(i, Color.gray);
			}
			else if (i == currentDifficultyIndex)
			{
				this.m_ButtonList[currentDifficultyIndex].SetActive(true);
				this.m_IconWidgetList[currentDifficultyIndex].color = Color.white;
				this.m_IconFrameWidgetList[currentDifficultyIndex].color = Color.white;
				SetWidgetColor(currentDifficultyIndex, Color.white);

			}
			else
			{
				this.m_ButtonList[i].SetActive(false);
				this.m_IconList[i].SetActive(false);
				this.m_IconWidgetList[i].color = Color.gray;
				this.m_IconFrameWidgetList[i].color = Color.gray;
				SetWidgetColor(i, Color.gray);
			}
		}

		// Same lock counting as the base: each entry missing from isLockList, and each true entry,
		// removes one level from the click cycle.
		m_LockCount = 3 - isLockList.Length;
		for (int i = 0; i < isLockList.Length; i++)
		{
			this.m_IconList[i].SetActive(true);
			if (isLockList[i])
			{
				m_LockCount++;
				this.m_LockIconList[i].SetActive(true);
			}
			else
			{
				this.m_LockIconList[i].SetActive(false);
			}
		}
	}

	protected override void Set(Difficulty difficulty)
	{
		for (int i = 0; i < m_ButtonList.Length; i++)
		{
			m_ButtonList[i].SetActive(false);
		}

		for (int i = 0; i < m_IconWidgetList.Length; i++)
		{
			m_IconWidgetList[i].color = Color.gray;
		}

		for (int i = 0; i < m_IconFrameWidgetList.Length; i++)
		{
			m_IconFrameWidgetList[i].color = Color.gray;
		}

		int difficultyIndex = (int)difficulty;
		m_ButtonList[difficultyIndex].SetActive(true);
		m_IconWidgetList[difficultyIndex].color = Color.white;
		m_IconFrameWidgetList[difficultyIndex].color = Color.white;

		// Widget groups built in Awake are retinted so child widgets follow the selected icon's
		// white and the others' gray.
		for (int index = 0; index < m_ColorWidgetList.Count; index++)
		{
			Color color = index == difficultyIndex ? Color.white : Color.gray;
			SetWidgetColor(index, color);
		}
	}
}
