/*
 * Shows a before and after score and plays one animation with a sound. Open fills the labels,
 * resets the animation and starts OpenImpl. OpenImpl loads a "dl_" sound if needed, plays it and
 * then plays the animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_SimpleHitScoreResultSin2 : MonoBehaviour
{
    [SerializeField]
    protected UILabel m_beforeScore;
    [SerializeField]
    protected UILabel m_afterScore;

    [SerializeField]
    protected Animation m_anim;

    [SerializeField]
    protected string m_soundName = "dl_1805a_UI_SimpleHitScoreResult";

    protected Action m_onClose;

    public virtual void Open(QuestCompleteModel.ScoreAttackRewards score, System.Action onClose)
    {


        m_beforeScore.text = score.originalScore.ToString();
        m_afterScore.text = score.updateScore.ToString();
        m_onClose = onClose;

        // Samples the animation and then stops it, so it rests until OpenImpl plays it once the
        // sound is ready.
        m_anim.Sample();
        m_anim.Stop();

        StartCoroutine(OpenImpl());
    }

    protected IEnumerator OpenImpl()
    {
        if(!string.IsNullOrEmpty(m_soundName))
        {
            // Only "dl_" names are loaded before playing; any other non-empty name is played
            // directly.
            if(m_soundName.StartsWith("dl_"))
            {
                yield return StartCoroutine(
                    Singleton<ResourceManager>.I.LoadAsync(
                        AssetModel.Sound.GetAssetPath(m_soundName),
                        this
                        )
                    );
            }
            Singleton<SoundManager>.I.PlaySplitSE(m_soundName);
        }

        m_anim.Play();


    }

    public void Close()
    {
        // Presses during the animation are ignored; the callback runs only after the animation has
        // stopped.
        if (m_anim.isPlaying)
        {
            return;
        }

        m_onClose.SafeInvoke();
    }

    protected void OnButton(GameObject buttonObj)
    {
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
