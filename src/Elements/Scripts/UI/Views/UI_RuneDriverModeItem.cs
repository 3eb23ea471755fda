/*
 * Fills one difficulty row with its localized mode title, background color, enemy level range and
 * progress percentage.
 */
using UnityEngine;

public class UI_RuneDriverModeItem : MonoBehaviour
{
    [SerializeField]
    private UISprite m_SpriteModeBg;
    [SerializeField]
    private UILabel m_LabelModeTitle;
    [SerializeField]
    private UILabel m_LabelProgress;
    [SerializeField]
    private UILabel m_LabelMinLv;
    [SerializeField]
    private UILabel m_LabelMaxLv;
    [SerializeField]
    Color[] bgColors = {new Color(1,1,1,1), new Color(1,1,1,1), new Color(1,1,1,1)};

    public void Open(AreaModel.Param.AreaModeParam param)
    {
        switch (param.mode)
        {
            case (int)AreaModel.Param.Difficulty.Normal:
                m_LabelModeTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_TYPE_NORMAL);
                m_SpriteModeBg.color = bgColors[0];
                break;
            case (int)AreaModel.Param.Difficulty.Hard:
                m_LabelModeTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_TYPE_HARD);
                m_SpriteModeBg.color = bgColors[1];
                break;
            case (int)AreaModel.Param.Difficulty.Nightmare:
                m_LabelModeTitle.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_TYPE_NIGHTMARE);
                m_SpriteModeBg.color = bgColors[2];
                break;
            // An unknown mode leaves the title and background as they were, but the levels and
            // progress are still filled.
            default:
                break;
        }
        
        m_LabelMinLv.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + param.enemyMinLevel.ToString();
        m_LabelMaxLv.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + param.enemyMaxLevel.ToString();
        // The percentage message is used as a format string, with param.percent as its argument.
        m_LabelProgress.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_PERCENTAGE), param.percent);
    }
}
