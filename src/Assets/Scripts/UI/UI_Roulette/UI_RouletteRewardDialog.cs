/*
 * Shows a popup for a roulette section's reward: a title, the reward icon and name, a message,
 * and, when IS_VIEW_MISSION is on, a list of town mission rows built from a prefab inside a grid.
 * When rows are shown, the window background grows by the height of the list. Open builds the
 * contents and then starts OpenImp, which grows the root from zero to full size. OnButton runs the
 * stored close callback and then Close hides the dialog. Each Open destroys the rows made by the
 * previous Open before it builds new ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Message;

public class UI_RouletteRewardDialog : MonoBehaviour
{
    /// <summary>
    /// Row count above which the list gets a scroll view and a fixed height instead of growing.
    /// </summary>
    private const int VIEW_MISSION_MAX = 3;
    private const string MISSION_PREFAB_PATH = "UI/Prefabs/UI_TownMissionListItem";

    [SerializeField]
    private bool IS_VIEW_MISSION = false;

    [SerializeField]
    private GameObject m_Root = null;

    [SerializeField]
    private UILabel m_TitleLabel = null;

    [SerializeField]
    private UI_PresentIcon m_RewardIcon = null;

    [SerializeField]
    private UILabel m_RewardLabel = null;

    [SerializeField]
    private UILabel m_Message = null;

    [SerializeField]
    private GameObject m_TownMissionsRoot = null;

    [SerializeField]
    private UISprite m_WindowImage;

    [SerializeField]
    private UIScrollView m_ScrollView;

    [SerializeField]
    private BoxCollider m_ScrollCollider;
    
    [SerializeField]
    private UIPanel m_ScrollPanel;

    [SerializeField]
    private UIGrid m_Grid;

    /// <summary>
    /// Kept across Opens, so an Open that passes a null onCloseButton keeps the callback from an
    /// earlier Open.
    /// </summary>
    Action m_OnCloseButton;

    private List<UI_TownMissionListItem> m_MissionItems = new List<UI_TownMissionListItem>(VIEW_MISSION_MAX);

    /// <summary>
    /// A value of -1 means not yet captured. The sprite's height is stored once, so each later Open
    /// adds the list height to that base rather than to the height it set last time.
    /// </summary>
    private int m_WindowImageBaseHeight = -1;


	public void Open(string title, RouletteModel.Section section, List<TownMissionModel.Param> missions, Action<UI_TownMissionListItem> onButton, Action<UI_TownMissionListItem> onButtonChallenge, System.Action onCloseButton)
	{
		gameObject.SetActive(true);
		
		// Starts at zero scale so that OpenImp can pop the root into view.
		m_Root.transform.localScale = Vector3.zero;
		m_Root.SetActive(true);

		// Scrolling is off by default and is turned back on below only when there are more than
		// VIEW_MISSION_MAX missions.
		SetScrollValid(false);

		if (m_MissionItems != null)
		{
			foreach (UI_TownMissionListItem oldItem in m_MissionItems)
			{
				if (oldItem != null)
				{
					// Destroy only takes effect at the end of the frame, so detaching the old row
					// first keeps it out of m_Grid.Reposition later in this call.
					oldItem.transform.parent = null;
					Destroy(oldItem.gameObject);
				}
			}
			m_MissionItems.Clear();
		}
		if (onCloseButton != null)
		{
			m_OnCloseButton = onCloseButton;
		}

		if (m_TitleLabel != null)
		{
			m_TitleLabel.text = title;
		}
		// The all-clear text appears only when rows are enabled and the list is empty. Every other
		// case shows the challenge text.
		if(missions.Count <= 0 && IS_VIEW_MISSION)
		{
			m_Message.text = Singleton<MessageManager>.I.GetMessage(Common_msg.ROULETTE_MISSION_ALLCLEAR);
		}
		else
		{
			m_Message.text = Singleton<MessageManager>.I.GetMessage(Common_msg.TOWN_MISSION_DAILY_ROULLETE_CHARANGE);
		}
		if(m_RewardIcon != null)
		{
			m_RewardIcon.SetPresent(UI_PresentIcon.ToIconInfo(section.reward), 0);
			m_RewardIcon.transform.localScale = Vector3.one * 1.9f;
		}
		if(m_RewardLabel != null)
		{
			m_RewardLabel.text = section.reward.name;
		}

		if(IS_VIEW_MISSION)
		{
			if (missions != null && missions.Count > 0)
			{
				int i = 0;

				for (i = 0; i < missions.Count; i++)
				{
					GameObject obj = UnityEngine.Object.Instantiate(Resources.Load(MISSION_PREFAB_PATH)) as GameObject;

					if (obj != null)
					{
						UI_TownMissionListItem item = obj.GetComponent<UI_TownMissionListItem>();

						if (item != null)
						{
							item.gameObject.SetActive(true);
							item.Open(missions[i], onButton, onButtonChallenge);
							item.transform.SetParent (m_Grid.transform, false);
							item.transform.localScale = Vector3.one;
							m_MissionItems.Add (item);
						}
					}
				}

				// After the loop, i equals missions.Count, so scrolling turns on for four or more
				// missions even if some rows failed to instantiate.
				if (i > VIEW_MISSION_MAX)
				{
					SetScrollValid (true);
				}
			}

			// Each row adds 170 to the window, so two rows add 340. With more than three rows the
			// height is capped at 560 and the scroll view shows the rest.
			int missionsHeight = m_MissionItems.Count * 170;  //長さを指定
			if(m_MissionItems.Count > 3)
			{
				missionsHeight = 560;
			}
			m_Grid.Reposition();

			if(m_WindowImage != null)
			{
				if (m_WindowImageBaseHeight < 0)
				{
					m_WindowImageBaseHeight = m_WindowImage.height;
				}
				int windowImageHeight = m_WindowImageBaseHeight;
				windowImageHeight += missionsHeight;
				m_WindowImage.height = windowImageHeight;
			}
		}
        
		StartCoroutine(OpenImp());
	}

    /// <summary>
    /// ドカーンの出現(アニメーションがないので単純ポップのみ)
    /// </summary>
    private IEnumerator OpenImp()
    {
        Vector3 scale = Vector3.one;

        float t = 0.0f;
        // t rises by 0.1 each frame, so the scale goes 0.1, 0.2 and so on, and the pop-in takes
        // about ten frames.
        while(t < 1.0f)
        {
            t += 0.1f;

            m_Root.transform.localScale = scale * t;

            yield return null;
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

	private void SetScrollValid(bool enable)
	{
		// Both parts have to be assigned. If either one is missing, neither is toggled.
		if (m_ScrollCollider != null && m_ScrollView != null) 
		{
			m_ScrollCollider.enabled = enable;
			m_ScrollView.enabled = enable;
		}
	}

    // ボタンイベント
    public void OnButton()
    {
        // The callback runs before the dialog is deactivated.
        if(m_OnCloseButton != null)
        {
            m_OnCloseButton();
        }

        Close();
    }
}
