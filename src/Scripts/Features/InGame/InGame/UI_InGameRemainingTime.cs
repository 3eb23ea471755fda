/*
 * Places the remaining time label under the given anchor, 170 units to the left or right depending
 * on the friend icon side setting. It fills a caller-supplied format string with minutes, seconds
 * and hundredths. SetPopTween restarts a short scale pop on the label.
 */
using UnityEngine;

public class UI_InGameRemainingTime : MonoBehaviour
{
    [SerializeField]
    UILabel remainingTimeLabel;

    [SerializeField]
    UISprite remainingTimeBg;

    public void UpdateRemainingTime(Transform ancher,float leastTime,string text,float posY)
    {
        this.transform.SetParent(ancher);
        if (Singleton<GlobalDataManager>.I.m_Config.IsFriendIconLeft)
        {
            this.transform.localPosition = new Vector3(-170f, posY, 0f);
        }
        else
        {
            this.transform.localPosition = new Vector3(170f, posY, 0f);
        }
        this.transform.localScale = Vector3.one;
        // Arguments {0}, {1} and {2} get minutes, seconds and hundredths, each with two digits.
        // For example, 125.5 with "{0}:{1}.{2}" gives 2, 5 and 50, shown as "02:05.50".
        remainingTimeLabel.text = string.Format(text, ((int)(leastTime / 60)).ToString("00"), ((int)leastTime % 60).ToString("00"), ((int)(leastTime * 100) % 100).ToString("00"));
    }

    public void SetPopTween()
    {
        // Stopping the named tween first lets repeated calls restart cleanly from 1.05 instead of
        // stacking scale tweens.
        iTween.StopByName(remainingTimeLabel.gameObject, "RemainingScale");
        remainingTimeLabel.transform.localScale = Vector3.one * 1.05f;
        iTween.ScaleTo(remainingTimeLabel.gameObject, iTween.Hash("name", "RemainingScale", "scale", Vector3.one, "time", 0.5f));
    }
}
