/*
 * Counts a score up digit by digit on sprite digits, then types out a message, then shows an end
 * mark and plays a jingle. Open writes each digit's sprite name and starts OpenImp. OpenImp runs
 * two iTween value tweens in turn, polling a local flag at the end of each frame until that
 * tween's oncomplete sets it. Close skips ahead while the sequence is running and invokes the
 * stored callback only once it has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UI_SimpleHitScoreResult : MonoBehaviour
{

    /// <summary>
    /// Digit sprites, least significant digit first; their count caps how many digits can be shown.
    /// </summary>
    [SerializeField]
    private List<UISprite> m_SpriteNumbers = new List<UISprite>();

    [SerializeField]
    private UILabel m_LabelText;

    [SerializeField]
    private UISprite m_spriteEndMark;

    /// <summary>
    /// Prefix for digit sprite names; the digit value 0-9 is appended to it.
    /// </summary>
    [SerializeField]
    private string strNumberName = string.Empty;
    /// <summary>
    /// "default" plays the count SE for each digit; a name starting with "dl_" is loaded first and
    /// played as a split SE; any other value plays nothing during the digit stage.
    /// </summary>
    [SerializeField]
    private string strSeName = "default";

    [SerializeField]
    private float numberOffsetX;

    /// <summary>
    /// Seconds between digits appearing.
    /// </summary>
    [SerializeField]
    private float numberShowPitch = 0.1f;

    private string m_strMessage = string.Empty;


    private System.Action m_OnClose;
    private bool m_IsEnd;

    /// <summary>
    /// Index of the highest digit slot that still holds a non-zero remainder; it sets how many
    /// digits the tween reveals.
    /// </summary>
    private int m_maxIndex;

    /// <summary>
    /// 表示
    /// </summary>
    /// <param name="score"></param>
    /// <param name="text"></param>
    public void Open(int score,string text, System.Action onClose)
    {
        m_OnClose = onClose;
        m_strMessage = text;

        m_LabelText.bitmapFont = Singleton<UIManager>.I.UIMainFont;
        m_LabelText.text = string.Empty;
        m_LabelText.gameObject.SetActive(true);

        var numCount = m_SpriteNumbers.Count;

        var wkScore = score;

        // Walks the score from the lowest digit. For 305 with four sprites, the slots get 5, 0, 3
        // and 0, and m_maxIndex ends at 2 because the remainder is 0 at slot 3. Every sprite is
        // hidden until the tween reveals it.
        for(int i = 0; i < numCount; i++)
        {
            m_SpriteNumbers[i].gameObject.SetActive(false);
            m_SpriteNumbers[i].spriteName = strNumberName + (wkScore % 10);
            if(wkScore > 0)
            {
                m_maxIndex = i;
            }
            wkScore /= 10;
        }

        StartCoroutine(OpenImp());
    }

    IEnumerator OpenImp()
    {

        if(!string.IsNullOrEmpty(strSeName) && strSeName.StartsWith("dl_"))
        {
            yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(
                                            AssetModel.Sound.GetAssetPath(strSeName),
                                            this
                                            ));
        }
        bool end = false;


        // Last digit index revealed, so each digit is shown and sounded once even though onupdate
        // runs every frame.
        int t_int = -1;
        // Tweens from 0 to m_maxIndex over m_maxIndex * numberShowPitch seconds, never less than
        // 0.01; for three digits and a pitch of 0.1 that is 0.2 seconds. Both tweens here share
        // the name "iTweenAction", and Close relies on that.
        iTween.ValueTo(gameObject, iTween.Hash(
            "name", "iTweenAction",
            "from", 0,
            "to", (float)m_maxIndex,
            "time", Mathf.Max((float)m_maxIndex * numberShowPitch,0.01f),
            "onupdate", (System.Action<float>)((t) =>
            {
                var t_num = t.Ftoi();
                // Each new integer step reveals digit t_num and shifts the first sprite to t_num *
                // numberOffsetX.
                if(t_num > t_int && t_num < m_SpriteNumbers.Count && m_maxIndex >= t_num)
                {
                    t_int = t_num;

                    var pos = m_SpriteNumbers[0].transform.localPosition;
                    m_SpriteNumbers[0].transform.localPosition = new Vector3((t_num) * numberOffsetX, pos.y, pos.z);
                    m_SpriteNumbers[t_num].gameObject.SetActive(true);

                    if(this.strSeName == "default")
                    {
                        Singleton<SoundManager>.I.Play(SoundManager.SE.count);
                    }else if(!string.IsNullOrEmpty(strSeName) && strSeName.StartsWith("dl_"))
                    {
                        Singleton<SoundManager>.I.PlaySplitSE(strSeName);
                    }
                }
            }),
            "oncomplete", (System.Action)(() =>
            {
                // Shows every digit up to m_maxIndex and sets the final offset, so the number is
                // whole even when frames skipped steps or Close completed the tween early.
                for (int i = 0; i <= m_maxIndex; i++)
                {
                    m_SpriteNumbers[i].gameObject.SetActive(true);
                }

                var pos = m_SpriteNumbers[0].transform.localPosition;
                m_SpriteNumbers[0].transform.localPosition = new Vector3((m_maxIndex) * numberOffsetX, pos.y, pos.z);
                end = true;
            })
            ));

        while(end == false)
        {
            yield return new WaitForEndOfFrame();
        }

        end = false;

        // Same once-per-step guard as t_int, applied to characters.
        int t_strLength = -1;

        // Types the message at 0.2 seconds per character, so 10 characters take 2 seconds.
        iTween.ValueTo(gameObject,
            iTween.Hash("name", "iTweenAction",
            "from", 0, "to", (float)m_strMessage.Length, "time", Mathf.Max((float)m_strMessage.Length * 0.2f, 0.01f),
            "onupdate", (System.Action<float>)((num) =>
            {
                var numLength = num.Ftoi();

                if (numLength < m_strMessage.Length && numLength > t_strLength)
                {
                    t_strLength = numLength;


                    Singleton<SoundManager>.I.Play(SoundManager.SE.count);
                    // Shows the characters before index numLength; the full text is set only in
                    // oncomplete.
                    m_LabelText.text = m_strMessage.Substring(0, numLength);

                }

            }),

            "oncomplete", (System.Action)(() =>
            {
                end = true;
                m_LabelText.text = m_strMessage;
            })
            ));

        while(end == false)
        {
            yield return new WaitForEndOfFrame();
        }


        if (m_spriteEndMark != null)
        {
            m_spriteEndMark.gameObject.SetActive(true);
        }

        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);

        // Marks the sequence as finished, so the next Close invokes m_OnClose.
        m_IsEnd = true;
    }

    public void Close()
    {
        // While running, completing the tween named "iTweenAction" ends the current stage; since
        // both stages use that name, a second press during the text stage ends that stage too.
        if(m_IsEnd == false)
        {
            iTween.StopAndCompleteByName(gameObject, "iTweenAction");
        }
        else if (m_OnClose != null)
        {
            m_OnClose();
        }
    }

    void OnButton(GameObject buttonObj)
    {
        // Only the button named "Button Own" closes.
        switch (buttonObj.name)
        {
            case "Button Own":
                {
                    this.Close();
                }
                break;
        }
    }
}
