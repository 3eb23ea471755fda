/*
 * Holds the deck, helper monster data, sprite atlas and three hide flags that
 * UI_DeckListItemHelperMonster.Open reads after casting the IDeckListItemInfo it receives. The
 * constructor only copies its arguments into the public fields.
 */
using UnityEngine;

public class DeckListHelperMonsterItemInfo : IDeckListItemInfo
{
    public DeckModel.Param deck;
    public HelperMonsterInfo helperMonsterInfo;
    /// <summary>
    /// Atlas later assigned to both the helper monster badge sprite and the friend skill title
    /// sprite.
    /// </summary>
    public UIAtlas atlas;
    public bool isHideWeaponIcon;
    public bool isHideRarityStars;
    public bool isHideCharaDetail;

    public DeckListHelperMonsterItemInfo(
        DeckModel.Param _deck,
        HelperMonsterInfo _helperMonsterInfo,
        UIAtlas _atlas,
        bool _isHideWeaponIcon,
        bool _isHideRarityStars,
        bool _isHideCharaDetail )
    {
        deck = _deck;
        helperMonsterInfo = _helperMonsterInfo;
        atlas = _atlas;
        isHideWeaponIcon = _isHideWeaponIcon;
        isHideRarityStars = _isHideRarityStars;
        isHideCharaDetail = _isHideCharaDetail;
    }
}
