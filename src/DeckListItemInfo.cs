/*
 * Bundles a deck, an optional helper and display flags for UI_DeckListItem and its NonHelper and
 * Relay subclasses, which cast the IDeckListItemInfo to this type in Open; the constructor copies
 * its arguments unchanged.
 */
using UnityEngine;

public class DeckListItemInfo : IDeckListItemInfo
{
    public DeckModel.Param deck;
    public HelperInfo helperInfo;
    /// <summary>
    /// When no helper is shown, this picks the non-playable caution message and shows the helper
    /// slot's restriction marker.
    /// </summary>
    public bool isNothingFlag;
    public bool isHideWeaponIcon;
    public bool isHideRarityStars;
    public bool isHideCharaDetail;

    public DeckListItemInfo(
        DeckModel.Param _deck,
        HelperInfo _helperInfo,
        bool _isNothingFlag,
        bool _isHideWeaponIcon,
        bool _isHideRarityStars,
        bool _isHideCharaDetail )
    {
        deck = _deck;
        helperInfo = _helperInfo;
        isNothingFlag = _isNothingFlag;
        isHideWeaponIcon = _isHideWeaponIcon;
        isHideRarityStars = _isHideRarityStars;
        isHideCharaDetail = _isHideCharaDetail;
    }
}
