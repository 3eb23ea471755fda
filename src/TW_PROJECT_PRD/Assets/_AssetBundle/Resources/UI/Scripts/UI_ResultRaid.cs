/*
 * Holds one row of a result score list: SetText fills its title, recode and score labels, and each
 * setter skips a label that was not assigned, so a row prefab may leave any of them out. GetHeight
 * always returns the fixed 60 so that callers can stack rows.
 */
using UnityEngine;

public class UI_ResultRaidScoreItem : MonoBehaviour
{
    [SerializeField]
    private UILabel m_LabelTitle = null;

    [SerializeField]
    private UILabel m_LabelRecode = null;

    [SerializeField]
    private UILabel m_LabelScore = null;

    private int height = 60;

    public void SetText(string title, string recode, string score)
    {
        this.SetTitleLabel(title);
        this.SetRecodeLabel(recode);
        this.SetScoreLabel(score);
    }

    public void SetTitleLabel(string title)
    {
        if (this.m_LabelTitle != null)
        {
            this.m_LabelTitle.text = title;
        }
    }

    public void SetRecodeLabel(string recode)
    {
        if (this.m_LabelRecode != null)
        {
            this.m_LabelRecode.text = recode;
        }
    }

    public void SetScoreLabel(string score)
    {
        if (this.m_LabelScore != null)
        {
            this.m_LabelScore.text = score;
        }
    }

    public int GetHeight()
    {
        return this.height;
    }
}
