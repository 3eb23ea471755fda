/*
 * A placed quest object that shows a notify icon on its HP bar and keeps that bar's visibility in
 * step with the object's own active state.
 */
using UnityEngine;

public class NotifyTarget : PlacementObject
{

    private bool m_LastActiveState;

    public override void SetupQuestData(InGameManager.PlacementObject data)
    {
        base.SetupQuestData(data);

        if (data == null || data.generateData == null)
        {
            return;
        }

        if (hpBar == null)
        {
            SetupHpBar();
        }
        float circleRadius = 2.0f;
        // The radius is def scaled by 0.1 when def is positive, e.g. def 30 gives 3.0; zero or
        // negative keeps 2.0.
        if (data.generateData.def > 0) { circleRadius = data.generateData.def * 0.1f; }
        hpBar.SetupNotifyIcon(data.generateData.atk, circleRadius);

        m_LastActiveState = true;
    }

    void OnEnable()
    {
        OnChangeEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        OnChangeEnable();
    }

    void OnChangeEnable()
    {
        // Toggles the bar only when the state differs from the last recorded value, which
        // SetupQuestData initializes to true.
        if (hpBar != null && m_LastActiveState != gameObject.activeInHierarchy)
        {
            m_LastActiveState = gameObject.activeInHierarchy;
            hpBar.gameObject.SetActive(m_LastActiveState);
        }
    }

    protected override void OnDestroy()
    {
        if (hpBar != null) { hpBar.SetupIcon(UI_Life.IconType.None); }
        base.OnDestroy();
    }
}
