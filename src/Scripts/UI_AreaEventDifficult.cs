/*
 * Displays a three-level difficulty selector per location and cycles through the unlocked levels
 * on click. Setup marks the current level's button, tints its icon white and others gray, then
 * shows lock icons from isLockList and counts locked or missing levels. OnClickButton advances the
 * level; ChangeDifficulty records it, redraws through the virtual Set and reports the location id
 * and converted difficulty to the listener given to AddListenr. Awake collects each icon's child
 * widgets so SetWidgetColor can tint them together.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_AreaEventDifficult : MonoBehaviour
{
	/// <summary>
	/// Local mirror of the area difficulty; Max marks the count and has no matching area value.
	/// </summary>
	public enum Difficulty
	{
        Normal,
        Hard,
        Nightmare,
        Max,
	}

    static public Difficulty ConvertDifficulty(AreaModel.Param.Difficulty diff)
    {
		switch (diff)
		{
		case AreaModel.Param.Difficulty.Normal:
			return Difficulty.Normal;

		case AreaModel.Param.Difficulty.Hard:
			return Difficulty.Hard;

		case AreaModel.Param.Difficulty.Nightmare:
			return Difficulty.Nightmare;

		}
		// Values not handled above fall back to Normal.
		return Difficulty.Normal;
    }

	static public AreaModel.Param.Difficulty ConvertDifficulty(Difficulty diff)
	{
		switch (diff)
		{
		case Difficulty.Normal:
			return AreaModel.Param.Difficulty.Normal;

		case Difficulty.Hard:
			return AreaModel.Param.Difficulty.Hard;

		case Difficulty.Nightmare:
			return AreaModel.Param.Difficulty.Nightmare;
		}
		// Max and any other unlisted value fall back to Normal.
		return AreaModel.Param.Difficulty.Normal;
	}

    protected Action<int, AreaModel.Param.Difficulty> m_OnChangeDifficulty = null;

	[SerializeField]
	protected GameObject[] m_ButtonList = new GameObject[3];

	[SerializeField]
	protected GameObject[] m_IconList = new GameObject[3];

	[SerializeField]
	protected GameObject[] m_LockIconList = new GameObject[3];
	
	/// <summary>
	/// Only read by this class's own Setup and Set, which the bundle subclass overrides.
	/// </summary>
	[Header("[注意]UI_AreaEventDifficultBundleの場合設定不要")]
	[SerializeField]
	private UISprite[] m_IconSpriteList = new UISprite[0];

	[Header("[注意]UI_AreaEventDifficultBundleの場合設定不要")]
	[SerializeField]
	private UISprite[] m_IconFrameSpriteList = new UISprite[0];

    protected Difficulty m_CurrentDifficulty;

	/// <summary>
	/// Number of levels excluded from the click cycle: entries missing from isLockList plus locked
	/// ones.
	/// </summary>
	protected int m_LockCount = 0;

    protected int m_CurrentLocationId = 0;

	protected List<List<UIWidget>> m_ColorWidgetList;

	public void AddListenr(int locationId, Action<int, AreaModel.Param.Difficulty> onChangeDifficulty)
    {
        this.m_OnChangeDifficulty = onChangeDifficulty;
        this.m_CurrentLocationId = locationId;
    }

	public virtual void Setup(Difficulty currentDifficulty, bool[] isLockList)
	{
		this.m_CurrentDifficulty = currentDifficulty;

		int currentDifficultyIndex = (int)currentDifficulty;

		for (int i = 0; i < this.m_ButtonList.Length; i++)
		{
            if (i >= m_IconList.Length)
            {
                this.m_ButtonList[i].SetActive(false);
                this.m_IconList[i].SetActive(false);
                this.m_IconSpriteList[i].color = Color.gray;
				this.m_IconFrameSpriteList[i].color = Color.gray;
				SetWidgetColor(i, Color.gray);
            }
			else if (i == currentDifficultyIndex)
			{
				// The current level's icon is not deactivated here; the lock loop below also
				// re-enables the icon for every isLockList entry.
				this.m_ButtonList[currentDifficultyIndex].SetActive(true);
				this.m_IconSpriteList[currentDifficultyIndex].color = Color.white;
				this.m_IconFrameSpriteList[currentDifficultyIndex].color = Color.white;
				SetWidgetColor(currentDifficultyIndex, Color.white);

			}
			else
			{
				this.m_ButtonList[i].SetActive(false);
				this.m_IconList[i].SetActive(false);
				this.m_IconSpriteList[i].color = Color.gray;
				this.m_IconFrameSpriteList[i].color = Color.gray;
				SetWidgetColor(i, Color.gray);
			}
		}

		// Entries absent from isLockList count as locked, e.g. {false, true} gives 1 + 1 = 2,
		// leaving only Normal in the cycle.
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

    public void ChangeDifficulty(Difficulty nextDifficulty)
    {
		// Reselecting the current level skips both the redraw and the listener call.
		if (nextDifficulty == m_CurrentDifficulty)
			return;

        m_CurrentDifficulty = nextDifficulty;
		Set(m_CurrentDifficulty);

		if (m_OnChangeDifficulty != null)
        {
			m_OnChangeDifficulty(m_CurrentLocationId, ConvertDifficulty(m_CurrentDifficulty));
        }
    }

	protected virtual void Set(Difficulty difficulty)
	{
		for (int i = 0; i < m_ButtonList.Length; i++)
		{
			m_ButtonList[i].SetActive(false);
		}

		for (int i = 0; i < m_IconSpriteList.Length; i++)
		{
			m_IconSpriteList[i].color = Color.gray;
		}

		for (int i = 0; i < m_IconFrameSpriteList.Length; i++)
		{
			m_IconFrameSpriteList[i].color = Color.gray;
		}

		int difficultyIndex = (int)difficulty;
		m_ButtonList[difficultyIndex].SetActive(true);
		m_IconSpriteList[difficultyIndex].color = Color.white;
		m_IconFrameSpriteList[difficultyIndex].color = Color.white;

        for (int index = 0; index < m_ColorWidgetList.Count; index++)
        {
            Color color = index == difficultyIndex ? Color.white : Color.gray;
            SetWidgetColor(index, color);
        }
    }

	private void OnClickButton(GameObject obj)
	{
		// Cycles over the first 3 - m_LockCount levels regardless of which entries are locked,
		// e.g. Hard with one lock gives (1 + 1) % 2 = 0, Normal.
		int nextDifficulty = ((int)m_CurrentDifficulty + 1) % (3 - m_LockCount);
		ChangeDifficulty((Difficulty)nextDifficulty);
	}

	public void Awake()
	{
		m_ColorWidgetList = new List<List<UIWidget>>(m_IconList.Length);
		for (int index = 0; index < m_IconList.Length; index++)
        {
			m_ColorWidgetList.Add(new List<UIWidget>());
			// Includes inactive children; only the lock icon's own GameObject is excluded, so its
			// color stays untouched while widgets on its children are still tinted.
			var widgets = m_IconList[index].GetComponentsInChildren<UIWidget>(true);
			for (int i = 0; i < widgets.Length; i++)
			{
				if (widgets[i].gameObject != m_LockIconList[index])
				{
					m_ColorWidgetList[index].Add(widgets[i]);
				}
			}
		}

    }

    protected void SetWidgetColor(int index, Color col)
    {
        // Does nothing before Awake has built the list, or for an index without a widget group.
        if (m_ColorWidgetList == null || m_ColorWidgetList.Count <= index)
            return;

        var widgets = m_ColorWidgetList[index];
        for (int i = 0; i < widgets.Count; i++)
        {
            widgets[i].color = col;
        }
    }
}
