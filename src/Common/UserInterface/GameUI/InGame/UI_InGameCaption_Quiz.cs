/*
 * Shows a timed caption bar for a quiz. Open stores the text, duration and completion callback and
 * starts OpenImp, which ends by calling Close and so onComplete. If a dialog is open outside
 * co-op, or the mission has finished, the bar is hidden and the callback fires straight away.
 * Otherwise the bar is positioned and a time gauge drains and changes color over the given time.
 * The coroutine then waits for both intro tweens and for setShowWait(false), and fades the frame
 * and label out before it completes.
 */
using System.Collections;
using UnityEngine;

public class UI_InGameCaption_Quiz : MonoBehaviour
{
    public enum CaptionType
    {
        None = 0,
        QuizToF = 1,
    }

    [SerializeField]
    GameObject rootObj;
    [SerializeField]
    UILabel labelCaption;
    [SerializeField]
    exSpriteBorder spriteFrameBorder;
    [SerializeField]
    exSpriteBorder spriteTimeGauge;

	[HideInInspector]
	public System.Action onComplete;
    /// <summary>
    /// While true, OpenImp keeps the caption on screen after the intro tweens end; setShowWait sets
    /// it.
    /// </summary>
    bool isShowWait = false;

    string caption = string.Empty;
    /// <summary>
    /// Gauge duration in seconds; each Open overwrites it.
    /// </summary>
    float time = 1.0f;

    public void Close()
    {
        // Close only invokes the callback; it does not hide rootObj.
        if(onComplete != null)
            onComplete();
    }

    public void Open(int in_captionType, string in_caption, int in_val1, float in_time, System.Action inOnComplete)
    {
		onComplete = inOnComplete;
        caption = in_caption;
        time = in_time;
        // StartCoroutine runs OpenImp up to its first yield right away, so the caption and time
        // stored above are read at once.
        StartCoroutine(OpenImp());
    }

    IEnumerator OpenImp()
    {
        // CoopManager may not exist, so its validity is checked before IsCoop is read.
        bool is_coop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

        int iTweenWait = 0;
        // In co-op the caption still shows behind an open dialog; outside co-op it is skipped.
        if (Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable() && !is_coop)
        {
            rootObj.gameObject.SetActive(false);
        }
        else if (Singleton<InGameManager>.I.IsMissionFinished())
        {
            rootObj.gameObject.SetActive(false);
        }
        else
        {
            rootObj.gameObject.SetActive(true);
            //----------------------------
            // 初期化
            Vector3 posRoot = rootObj.gameObject.transform.localPosition;
            // Moves the root down by half the panel height and keeps its x and z.
            rootObj.gameObject.transform.localPosition = new Vector3(posRoot.x, -0.5f * Singleton<InGameManager>.I.InGameUI.panelHeight, posRoot.z);

            float width = Singleton<InGameManager>.I.InGameUI.panelWidth;
			// The frame spans twice the panel width. Its alpha of 0.65 is the base the exit fade
			// scales down from.
			spriteFrameBorder.width = (int)(width * 2);
            spriteFrameBorder.color = new Color(1, 1, 1, 0.65f);

            // An empty or null caption hides the label instead of showing blank text.
            if (string.IsNullOrEmpty(caption) == false)
            {
                labelCaption.gameObject.SetActive(true);
                labelCaption.text = caption;
            }
            else
            {
                labelCaption.text = string.Empty;
                labelCaption.gameObject.SetActive(false);
            }

            //----------------------------
            //表示
            iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", time, "easetype", iTween.EaseType.linear
                                                        , "onupdate", (iTween.OnUpdateDelegate)(value =>
                                                        {
                                                            {
                                                                // value runs linearly from 1 to 0 over time seconds,
                                                                // so the gauge's x scale empties at a steady rate.
                                                                var s = spriteTimeGauge.scale;
                                                                s.x = value;
                                                                spriteTimeGauge.scale = s;

                                                                Color c1 = new Color(0, 0.95f, 1);
                                                                Color c2 = new Color(1, 0.95f, 0);
                                                                Color c3 = new Color(1, 0, 0);
                                                                const float progressHalf = 0.5f;

                                                                // Above half, the color blends from c1 to c2; below
                                                                // half, from c2 to the red c3. For example, value
                                                                // 0.75 gives p 0.5, an even mix of c1 and c2, and
                                                                // value 0.25 gives p 0.5, an even mix of c2 and c3.
                                                                if (value >= progressHalf)
                                                                {
                                                                    float p = (value - progressHalf) / (1.0f - progressHalf);
                                                                    spriteTimeGauge.color = c1 * p + c2 * (1.0f - p);
                                                                }
                                                                else if (value > 0.0001f)
                                                                {
                                                                    float p = value / progressHalf;
                                                                    spriteTimeGauge.color = c2 * p + c3 * (1.0f - p);
                                                                }
                                                                else
                                                                {
                                                                    // Near zero the gauge is set to pure c3 instead of a
                                                                    // blend.
                                                                    spriteTimeGauge.color = c3;
                                                                }
                                                            }
                                                        })
                                                        , "oncomplete", (System.Action<Vector3>)((v) =>
                                                        {
                                                            iTweenWait--;
                                                        })));
            // Counts the two intro tweens; each oncomplete takes one away, and the loop below
            // waits until both have finished.
            iTweenWait += 2;

            // This tween has an empty update and lasts 1 s, so the intro lasts at least one second
            // even when time is shorter.
            iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 1f, "easetype", iTween.EaseType.easeInQuad,
                                          "onupdate", (iTween.OnUpdateDelegate)((value) =>
                                          {
                                          }),
                                          "oncomplete", (System.Action<Vector3>)((v) =>
                                          {
                                              iTweenWait--;
                                          })));
				
            while (iTweenWait > 0)
            {
                yield return new WaitForEndOfFrame();
            }

            // Holds the caption after the intro until setShowWait(false) is called.
            while (isShowWait)
            {
                yield return new WaitForEndOfFrame();
            }
            // 退場
            iTweenWait = 1;
            // The exit tween fades the frame alpha from 0.65 to 0, and the label and outline alpha
            // from 1 to 0, over 0.5 s.
            iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad,
                                          "onupdate", (iTween.OnUpdateDelegate)((value) =>
                                          {
                                              {
                                                  Color c = spriteFrameBorder.color;
                                                  c.a = value * 0.65f;
                                                  spriteFrameBorder.color = c;
                                              }
                                              {
                                                  Color c = labelCaption.color;
                                                  c.a = value;
                                                  labelCaption.color = c;
                                              }
                                              {
                                                  Color c = labelCaption.effectColor;
                                                  c.a = value;
                                                  labelCaption.effectColor = c;
                                              }
                                          }),
                                          "oncomplete", (System.Action<Vector3>)((v) =>
                                          {
                                              iTweenWait--;
                                          })));

            while (iTweenWait > 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        // The hidden branches reach this at once; the shown branch reaches it after the fade-out.
        Close();
    }

    public void setShowWait(bool enableWait)
    {
        isShowWait = enableWait;
    }
}
