/*
 * Deck list row for decks shown without a helper: Open fills only the hand unit icons and the hand
 * leader's skill text, skipping the helper icon and helper skill steps that UI_DeckListItem.Open
 * performs.
 */
using System;
using UnityEngine;

public class UI_DeckListItemNonHelper : UI_DeckListItem
{
    public override void Open(IDeckListItemInfo _info)
    {
        DeckListItemInfo _item = _info as DeckListItemInfo;

        System.Action<UI_UnitListItem> OnOpenUnitDetail = (item) => {
            Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null, 0);
        };

        // ハンドユニット
        this.SetupHandUnitsUI(_item.deck, _item.isHideWeaponIcon, _item.isHideRarityStars, _item.isHideCharaDetail, OnOpenUnitDetail);

        // ハンドユニットリーダースキル
        UnitModel.Param leader = _item.deck.HandLeaderUnit;
        if (leader != null)
        {
            this.SetupHandUnitLeaderSkillUI(leader);
        }
    }
}
