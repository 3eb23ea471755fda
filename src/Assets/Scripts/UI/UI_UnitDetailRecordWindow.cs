/*
 * Record panel showing a unit's masked name and nickname, a record text supplied by the caller,
 * and a voice-actor line. The window's local position is captured in Awake and restored on each
 * OnEnable, so any move made while it was shown is undone when it is enabled again.
 */
using UnityEngine;

public class UI_UnitDetailRecordWindow : MonoBehaviour
{
    [SerializeField]
    private UILabel m_LabelNameDescription;
    [SerializeField]
    private UILabel m_LabelNickNameDescription;
    [SerializeField]
    private UILabel m_LabelRecord;
    [SerializeField]
    private UILabel m_LabelCV;
    // 初期表示位置
    private Vector3 m_DefaultLocalPosition = Vector3.zero;

    public void Awake()
    {
        var lp = this.transform.localPosition;
        // Copies the starting position once, before any enable.
        m_DefaultLocalPosition = new Vector3(lp.x, lp.y, lp.z );
    }

    public void OnEnable()
    {
        // For an object that starts active, Awake runs before OnEnable, so the stored value is
        // set.
        this.transform.localPosition = m_DefaultLocalPosition;
    }

    public void Setup(UnitModel.Param unit, string record)
    {
        // Name
        m_LabelNameDescription.text = UserInfoModel.GetMaskedName(unit.Name);
        m_LabelNickNameDescription.text = UserInfoModel.GetMaskedName(unit.Card.nickName);

        // The record string is shown exactly as passed.
        m_LabelRecord.text = record;
        m_LabelCV.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CV) + ":" + unit.Card.cvName;
    }
}
