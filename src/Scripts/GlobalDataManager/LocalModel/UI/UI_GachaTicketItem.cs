/*
 * Fills one ticket row with a lazily created present icon, the name with its count, and the
 * description. When the item has an expire date, the row also shows the first date entry and the
 * time left. Both date labels switch to the warn color when expiration is near.
 */
using UnityEngine;

public class UI_GachaTicketItem : MonoBehaviour
{
    [SerializeField]
    private Transform m_iconLocator;
    private UI_PresentIcon m_icon;

    [SerializeField]
    private UILabel m_labelName;
    [SerializeField]
    private UILabel m_labelDesc;

    [SerializeField]
    private GameObject m_expireDateRoot;

    [SerializeField]
    private UILabel m_labelExpireDate;
    [SerializeField]
    private UILabel m_labelResttime;

    [SerializeField]
    private Color m_dateColorNormal = new Color32(90, 71, 42, 255);
    [SerializeField]
    private Color m_dateColorWarn = Color.red;

    /// <summary>
    /// Loads and instantiates the icon prefab once per row; later Open calls reuse the same icon.
    /// </summary>
    private void AcquireIcon()
    {
        if (m_icon == null)
        {
            var iconObj = Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject;
            iconObj.transform.SetParent(m_iconLocator, false);
            m_icon = iconObj.GetComponent<UI_PresentIcon>();
        }
    }

    public void Open(ItemModel.Param item)
    {
        // Must run before SetPresent, because m_icon is null on the first call.
        AcquireIcon();

        m_icon.SetPresent(UI_PresentIcon.ToIconInfo(item), 0);

        m_labelName.text = item.name + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.OTHERITEM_CROSS) + item.num;
        m_labelDesc.text = item.desc;

        if (item.HasExpireDate())
        {
            m_expireDateRoot.SetActive(true);

            // Only the first entry of dateInfoList is shown, even when the item has more than one.
            var info = item.dateInfoList[0];

            m_labelExpireDate.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_USE_DEADLINE) + ":" + info.date;
            m_labelResttime.text = GetResttimeString(info);

            // 期限切れ近いか
            bool warn = info.HasImpendingExpiration();

            // Both labels are recolored on every Open, so a reused row never keeps the warn color
            // from an earlier item.
            m_labelExpireDate.color = warn ? m_dateColorWarn : m_dateColorNormal;
            m_labelResttime.color = warn ? m_dateColorWarn : m_dateColorNormal;
        }
        else
        {
            // Hiding the root keeps a reused row from showing the previous item's dates.
            m_expireDateRoot.SetActive(false);
        }
    }

    private string GetResttimeString(ItemModel.Param.ExpireDateInfo date)
    {
        // Time left is the entry's timestamp as a DateTime minus the server time; a past timestamp
        // gives a negative span and the expired message.
        System.TimeSpan restTime = Util.DateAtomToDateTime(date.timestamp) - Singleton<GlobalDataManager>.I.GetServerTime();
        if (restTime < System.TimeSpan.Zero)
        {
            return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_USE_EXPIRED);
        }

        return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ANOTHER) + UI_Util.GetResttimeString(restTime);
    }
}
