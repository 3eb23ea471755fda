/*
 * Fills a unit's description panel from its card data: a masked name and nickname, the
 * description, a voice-actor line, optional credit lines, and either a love value or a special
 * text. Setup does all of it in one pass. Each non-empty credit string becomes one line of a
 * single multi-line label, and the count of those lines sets both that label's height and how far
 * the description parts move down. Love visibility is decided in several steps, and each later
 * step overrides the earlier ones.
 */
using System.Text;
using UnityEngine;

public class UI_UnitDetailDescriptionWindow : MonoBehaviour
{
    /// <summary>
    /// Per credit line, the description parts move down by this amount along y.
    /// </summary>
    private const float LABEL_OPTION_DIFF_HEIGHT = 11f;
	/// <summary>
	/// Height given to the credit label for each line it holds.
	/// </summary>
	private const int LABEL_OPTION_TEXT_HEIGHT = 25;

    //---------------------------------------
    // アタッチ情報
    //---------------------------------------
    [SerializeField]
    private UILabel m_LabelNameDescription;
    [SerializeField]
    private UILabel m_LabelNickNameDescription;
    [SerializeField]
    private UILabel m_LabelDescription;
    [SerializeField]
    private UILabel m_SpecialText;
    [SerializeField]
    private UILabel m_LabelLove;
    [SerializeField]
    private UILabel m_LabelCV;
    [SerializeField]
    private UILabel m_LabelOption;
    [SerializeField]
    private Transform m_RootDescriptionParts;

    public void InitParam()
    {
    }

    public void Setup( UnitModel.Param unit )
    {
        // Name
        m_LabelNameDescription.text = UserInfoModel.GetMaskedName( unit.Name );
        m_LabelNickNameDescription.text = UserInfoModel.GetMaskedName(unit.Card.nickName);

        m_LabelDescription.text = unit.Card.desc;
        m_LabelCV.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CV) + ":" + unit.Card.cvName;

        // option
        int nOptions = 0;
        // Each non-empty value of music, illustratorStand and illustratorAwake adds one line and
        // one count, so nOptions runs from 0 to 3 and always equals the number of lines in sb.
        StringBuilder sb = new StringBuilder();
        if (!string.IsNullOrEmpty(unit.Card.music))
        {
            nOptions++;
            sb.AppendLine(unit.Card.music);
        }
        if (!string.IsNullOrEmpty(unit.Card.illustratorStand))
        {
            nOptions++;
            sb.AppendLine(unit.Card.illustratorStand);
        }
        if (!string.IsNullOrEmpty(unit.Card.illustratorAwake))
        {
            nOptions++;
            sb.AppendLine(unit.Card.illustratorAwake);
        }

        // figure out the special text
        if (unit.Card.IsDetailSpecialCard())
        {
            // In this branch the love label's visibility is not set, so it keeps whatever state it
            // already had.
            m_SpecialText.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CARD_DETAIL_ALBUM_TEXT), unit.Card.name);
            m_SpecialText.gameObject.SetActive(true);
        }
        else if (unit.Card.excludeFlag == 0)
        {
            // Cards with excludeFlag 0 show the love value as the love caption, a colon, then the
            // number.
            m_SpecialText.gameObject.SetActive(false);
            // display love
            m_LabelLove.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LOVE) + ":" + unit.Card.love;
            m_LabelLove.gameObject.SetActive(true);
        }
        else
        {
            m_LabelLove.gameObject.SetActive(false);
            m_SpecialText.gameObject.SetActive(true);

            // Excluded cards get a fixed text chosen by card id. Any other id leaves the special
            // label visible but empty.
            switch (unit.Card.cId)
            {
                case 10100000:
                    {
                        m_SpecialText.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CARD_DETAIL_HERO_TEXT);
                    }
                    break;
                case 20600000:
                    {
                        m_SpecialText.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CARD_DETAIL_HEROINE_TEXT);
                    }
                    break;
                case 20603670:
                    {
                        m_SpecialText.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CARD_DETAIL_EVOLVE_HEROINE_TEXT);
                    }
                    break;
                default:
                    m_SpecialText.text = string.Empty;
                    break;
            }
        }

        //　情報がある場合は表示を開いておく
        if (nOptions > 0)
        {
            // The offset grows with the line count; for example, two credit lines move the parts
            // to y = -22.
            m_RootDescriptionParts.localPosition = new Vector3(0f, -LABEL_OPTION_DIFF_HEIGHT * nOptions, 0f);

            // 末尾の改行を除去
            sb.Length -= 1;
            // The label height is 25 per line, so three lines give 75. The line before this
            // removes one trailing character, left by the last AppendLine.
            m_LabelOption.height = LABEL_OPTION_TEXT_HEIGHT * nOptions;
            m_LabelOption.text = sb.ToString();
            m_LabelOption.gameObject.SetActive(true);
            // Credit lines take the love label's place, so it is hidden even if the branch above
            // just showed it.
            m_LabelLove.gameObject.SetActive(false);
        }
        else
        {
            // With no credits the parts go back to the origin, so a reused window does not keep an
            // earlier offset.
            m_RootDescriptionParts.localPosition = new Vector3(0f, 0f, 0f);
            m_LabelOption.gameObject.SetActive(false);
        }

        // Applied last, so this flag hides love whatever the earlier steps chose.
        if (unit.Card.IsInvalidLoveFlg)
        {
            m_LabelLove.gameObject.SetActive(false);
        }
    }
}
