/*
 * Fills one reward row: it sets the message label and creates a present icon under the placeholder
 * at 1.7 times scale on the WCAT_UI layer. It then passes the icon info and count from the
 * ListItemData to the icon.
 */
using UnityEngine;

public class UI_ResultGuildRankingListItem : MonoBehaviour
{
    [SerializeField]
    private UILabel m_LabelMessage;
    [SerializeField]
    private GameObject m_PlacePresentIcon;
    private UI_PresentIcon m_PresentIcon;
    
    public void SetItem(UI_ResultGuildRanking.ListItemData data)
    {
        m_LabelMessage.text = data.message;

        var IconObj = Instantiate(Resources.Load("UI/Prefabs/UI_PresentIcon")) as GameObject;
        Util.SetLayerInChildren(IconObj.transform, "WCAT_UI");
        IconObj.transform.parent = m_PlacePresentIcon.transform;
        IconObj.transform.localPosition = Vector3.zero;
        IconObj.transform.localScale = Vector3.one * 1.7f;
        m_PresentIcon = IconObj.GetComponent<UI_PresentIcon>();
        m_PresentIcon.SetPresent(data.iconInfo, data.num);
    }
}
