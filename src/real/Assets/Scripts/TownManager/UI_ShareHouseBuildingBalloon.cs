/*
 * Shows a building progress bar and remaining-time label over the share house while build time
 * remains. Start hides both, and when the status has a building with both time strings set, shows
 * them if time remains and starts UpdateProgress on the current group. UpdateProgress refreshes
 * every half second and hides both once time is up or the status or building is gone.
 */
using System.Collections;
using UnityEngine;

public class UI_ShareHouseBuildingBalloon : UI_AreaBalloon
{
    [SerializeField]
    protected UISlider m_progress;
    [SerializeField]
    protected UILabel m_lavel;

    /// <summary>
    /// Start this instance.
    /// </summary>
    public void Start()
    {
        m_progress.gameObject.SetActive(false);
        m_lavel.gameObject.SetActive(false);
        ShareHouseStatusModel.Param param = Singleton<GlobalDataManager>.I.ShareHouseStatus;
        if (param == null)
        {
            return;
        }

        ShareHouseStatusModel.EventBuilding val = param.building;
        if (val == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(val.buildingRestTime) == true || string.IsNullOrEmpty(val.buildingTime) == true)
        {
            return;
        }

        if (val.GetRemainingTime().TotalSeconds > 0)
        {
            m_progress.gameObject.SetActive(true);
            m_lavel.gameObject.SetActive(true);
        }
        // Started even when no time remains; the first pass then hides the widgets and ends.
        Singleton<OutGameManager>.I.CurrentGroup.StartCoroutine(UpdateProgress());
    }

    public IEnumerator UpdateProgress()
    {
        while (true)
        {
            ShareHouseStatusModel.Param param = Singleton<GlobalDataManager>.I.ShareHouseStatus;
            if (param == null || param.building == null)
            {
                break;
            }
            var r = param.building.GetRemainingTime();
            if (r.TotalSeconds <= 0)
            {
                break;
            }

            // Fraction done: 30 minutes left of a 2-hour build gives 1 - 1800 / 7200 = 0.75.
            m_progress.value = 1f - (float)(r.TotalSeconds / param.building.BuildingTime.TotalSeconds);
            m_lavel.text = TownManager.GetRemainingTimeString(r);

            yield return new WaitForSeconds(0.5f);
        }
        m_progress.gameObject.SetActive(false);
        m_lavel.gameObject.SetActive(false);
    }
}
