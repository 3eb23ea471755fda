/*
 * Draws one square of a bingo sheet: the mission name and reward icon, or a clear stamp once the
 * mission is achieved. Taps on the square are forwarded to the handler set by the sheet.
 * PlayClearMission animates a newly cleared square. It shows the stamp with alpha and scale tweens
 * and plays a sound once the stamp sprite is drawn. It reports completion when the scale tween
 * stops, then plays a particle effect and hides the name and icon.
 */
using UnityEngine;
using System;
using System.Collections;

public class UI_BingoMissionSheetItem : MonoBehaviour
{
    public static readonly int BINGO_EFFECT_ID = 13138;

    public static string BINGO_CLEAR_SE = "dl_campaign_logbo_20171215_00";

	[SerializeField]
	private UIButton m_button;

	[SerializeField]
	private BoxCollider m_buttonCollider;

	[SerializeField]
	private UILabel m_missionName;

	[SerializeField]
	private Transform m_iconRoot;

	[SerializeField]
	private GameObject m_ClearObj;

    [SerializeField]
    private UISprite m_ClearIcon;

    [SerializeField]
    private TweenAlpha m_TweenAlpha;

	[SerializeField]
	private TweenScale m_TweenScale;

	public void SetClickEvent(Action<TownMissionModel.Param> onClick)
	{
		m_onClickItem = onClick;
	}

	public void SetButtonEnabled(bool enabled)
	{
		m_button.enabled = enabled;
		m_buttonCollider.enabled = enabled;
	}

	public void Apply(TownMissionModel.Param mission)
	{
		// The same mission reference means nothing changed, so the icon and stamp are left as they
		// are.
		if (m_mission == mission)
		{
			return;
		}
		m_mission = mission;

		if (m_icon != null)
		{
			// The icon is hidden first so the null and achieved paths leave no stale icon showing.
			m_icon.gameObject.TrySetActive(false);
		}

		if (m_mission == null)
		{
			m_missionName.text = string.Empty;
			return;
		}
		if (m_mission.IsAchieved)
		{
			// Achieved squares keep their previous name text; only the stamp is turned on.
			m_ClearObj.TrySetActive(true);
			return;
		}
		else
		{
			m_ClearObj.TrySetActive(false);
		}

		m_missionName.text = m_mission.name;
		if (m_icon == null)
		{
			m_icon = UI_Util.CreateUI<UI_PresentIcon>(m_iconRoot);
		}
		else
		{
			m_icon.gameObject.TrySetActive(true);
		}

		m_icon.SetPresent(UI_TownMissionIcon.ToIconInfo(mission));
	}

	private UI_PresentIcon m_icon;

	private TownMissionModel.Param m_mission;

	private Action<TownMissionModel.Param> m_onClickItem;

	void OnButtonItem()
	{
		Util.SafeInvoke(m_onClickItem, m_mission);
	}

	public void OnButton(GameObject button)
	{
		switch (button.gameObject.name)
		{
			case "ButtonItem":
				OnButtonItem();
				break;
		}
	}

    public void PlayClearMission(float delay, Action onComplete)
    {
        StartCoroutine(PlayClearMissionImpl(delay, onComplete));
    }

    IEnumerator PlayClearMissionImpl(float delay, Action onComplete)
    {
        yield return new WaitForSeconds(delay);
        m_ClearObj.TrySetActive(true);
        m_TweenAlpha.PlayForward();
        m_TweenScale.PlayForward();
        // Waits until the stamp sprite has a draw call, so the sound plays when the stamp first
        // renders.
        while (m_ClearIcon.drawCall == null)
        {
            yield return null;
        }
        SoundManager.I.PlaySplitSE(BINGO_CLEAR_SE);
        while (m_TweenScale.enabled)
        {
            yield return null;
        }

        // The callback runs before the effect, so the sheet can start the next stamp while this
        // square's effect plays.
        Util.SafeInvoke(onComplete);

        var effect = CreateEffect();

        m_missionName.text = string.Empty;
        if (m_icon != null)
        {
            m_icon.gameObject.TrySetActive(false);
        }

        while (effect != null && effect.gameObject.activeSelf)
        {
            yield return null;
        }

        EffectManager.I.Destroy(effect);
    }

    EffectController CreateEffect()
    {
        var effect = EffectManager.I.Create(BINGO_EFFECT_ID);
        effect.Parent = transform;
        effect.Position = transform.position;
        effect.LocalScale = new Vector3(2f, 2f, 2f);
        var queue = Util.GetFrontRendererQueue(m_ClearIcon);
        // The effect is drawn 50 queue slots above the clear icon's frontmost queue, which places
        // it in front of the stamp.
        Util.SetEffectRendererQueue(effect.transform, queue + 50);
        effect.PlayDefault();
        return effect;
    }
}
