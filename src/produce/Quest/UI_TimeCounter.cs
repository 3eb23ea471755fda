/*
 * Shows the quest's remaining time, which is kept in InGameManager.QuestGameRestTime rather than
 * here. Init creates the RemainingTime helper and builds the digit and alert-wave sprites. After
 * that, the owning quest UI calls TickTimer every frame to count the shared time down and refresh
 * the display.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_TimeCounter : MonoBehaviour
{
    [SerializeField]
    private UISprite timerColonSprite;
    [SerializeField]
    private UISprite timerPeriodSprite;

    [SerializeField]
    private UISprite timerTopAlertSprite;
    [SerializeField]
    private UISprite timerBottomAlertSprite;
    [SerializeField]
    private UISprite timerRightAlertSprite;
    [SerializeField]
    private UISprite timerLeftAlertSprite;

    [SerializeField]
    private GameObject timerRoot;

    [SerializeField]
    List<GameObject> timeNums;

    [SerializeField]
    protected string timeNumResourceName = "UI_InGameScoreAttackNum";

    RemainingTime remainingTime;

    public void Init()
    {
        remainingTime = new RemainingTime();
        CreateFont();
    }

    /// <summary>
    /// Does nothing unless the stage is playing. The countdown continues only while the rest time
    /// is still zero or above, so once the time has gone below zero it stays where it is.
    /// </summary>
    public void TickTimer(System.Action onTimeUp = null)
    {
        if (!Singleton<StageManager>.I.IsPlaying()) return;

        if (Singleton<InGameManager>.I.QuestGameRestTime >= 0f)
        {
            // The shared value is lowered in place, so anything else reading QuestGameRestTime
            // sees the same countdown.
            Singleton<InGameManager>.I.QuestGameRestTime -=
                Singleton<TimeManager>.I.DeltaTime3D;

            Mathf.Max(Singleton<InGameManager>.I.QuestGameRestTime, 0f);

            remainingTime.SetTime(Singleton<InGameManager>.I.QuestGameRestTime);
            remainingTime.Update();

            // The callback is optional and runs on a tick where the rest time has reached zero or
            // below.
            if (Singleton<InGameManager>.I.QuestGameRestTime <= 0f
                && onTimeUp != null)
            {
                onTimeUp();
            }
        }
    }

    private void CreateFont()
    {
        // Creates the helper when it has not been made yet, so building the sprites does not
        // depend on Init having run first.
        if (remainingTime == null)
        {
            remainingTime = new RemainingTime();
        }

        remainingTime.CreateTimeNums(
            timerRoot,
            timeNums,
            timerColonSprite,
            timerPeriodSprite,
            timeNumResourceName
            );

        remainingTime.CreateAlertWave(
            timerTopAlertSprite,
            timerLeftAlertSprite,
            timerRightAlertSprite,
            timerBottomAlertSprite
            );
    }
}
