/*
 * Deck list item for the tower event that moves its anchor to local y -30 after the base Open.
 */
using UnityEngine;

public class UI_EventTowerDeckListItem : UI_DeckListItemNonHelper
{
    [SerializeField]
    Transform m_anchor;

    public override void Open(IDeckListItemInfo _info)
    {
        base.Open(_info);
        m_anchor.SetLocalPositionY(-30);
    }
}
