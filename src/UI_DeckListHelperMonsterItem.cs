/*
 * Deck list row variant that shows a helper monster instead of a helper unit. Open casts the info
 * to DeckListHelperMonsterItemInfo, fills the hand unit icons and the hand leader's skill through
 * UI_DeckListItem, then sets up the monster thumbnail, badge and the monster's leader-skill
 * description. The thumbnail is loaded asynchronously, so the icon texture is assigned later by
 * the load callback.
 */
using System;
using UnityEngine;

public class UI_DeckListItemHelperMonster : UI_DeckListItem
{
    [SerializeField] private UITexture m_monsterIcon;
    [SerializeField] private UISprite m_monsterIconBadge;

    private static readonly string SPRITE_NAME_BADGE = "helper_monster_badge";

    public override void Open(IDeckListItemInfo _info)
    {
        // Callers must pass a DeckListHelperMonsterItemInfo; for any other type the as-cast yields
        // null and the member accesses below throw.
        DeckListHelperMonsterItemInfo _item = _info as DeckListHelperMonsterItemInfo;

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

        // ヘルパーモンスター
        SetupHelperUI(_item.helperMonsterInfo, _item.atlas);

        // ヘルパーモンスター
        SetupHelperSkillUI(_item.helperMonsterInfo);
    }

    private void SetupHelperUI(HelperMonsterInfo helperMonsterInfo, UIAtlas atlas)
    {
        string thumbnailAssetPath = AssetModel.Monster.GetThumbnailAssetPath(helperMonsterInfo.monster.id);

        Singleton<ResourceManager>.I.LoadAsyncRequest( thumbnailAssetPath, this,
        (AssetModel ret) => {
            // this != null uses Unity's overloaded comparison, so a row destroyed before the load
            // finishes is not written to.
            if (this != null && ret.asset != null)
            {
                m_monsterIcon.mainTexture = ret.asset as Texture;
            }
        });

        // ボーダー
        m_monsterIconBadge.atlas = atlas;
        m_monsterIconBadge.spriteName = SPRITE_NAME_BADGE;
        m_monsterIconBadge.MakePixelPerfect();

        // The inherited friend skill title sprite is switched to the same atlas as the badge; its
        // sprite name is left unchanged.
        m_FriendSkillTitle.atlas = atlas;
        m_FriendSkillTitle.MakePixelPerfect();
    }

    private void SetupHelperSkillUI( HelperMonsterInfo helperMonsterInfo )
    {
        m_FriendSkillDescription.text = helperMonsterInfo.leaderSkill.lsDesc;
    }
}
