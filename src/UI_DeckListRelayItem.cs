/*
 * Deck list row variant that adds a floor number texture per hand slot. Open hides every floor
 * number, then fills the hand units and the hand leader's skill without any helper steps. The
 * SetupHandUnitsUI override runs the base setup and then shows one floor number per hand unit when
 * the current quest's game type is TowerTimeAttack.
 */
using System;
using UnityEngine;

public class UI_DeckListRelayItem : UI_DeckListItem
{
	[SerializeField] UITexture[] m_FloorNumberList = new UITexture[0];

	public override void Open(IDeckListItemInfo _info)
	{
		DeckListItemInfo _item = _info as DeckListItemInfo;

		System.Action<UI_UnitListItem> OnOpenUnitDetail = (item) => {
			Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null, 0);
		};

		// Hiding every number first clears those shown by a previous Open, since the override only
		// ever turns numbers on.
		if (m_FloorNumberList != null)
		{
			for (var i = 0; i < m_FloorNumberList.Length; i++)
			{
				m_FloorNumberList[i].gameObject.SetActive(false);
			}
		}

		// ハンドユニット
		this.SetupHandUnitsUI(_item.deck, _item.isHideWeaponIcon, _item.isHideRarityStars, _item.isHideCharaDetail, OnOpenUnitDetail);

		// ハンドユニットリーダースキル
		UnitModel.Param leader = _item.deck.HandLeaderUnit;
		if (leader != null)
		{
			this.SetupHandUnitLeaderSkillUI(leader);
		}
	}

	protected override void SetupHandUnitsUI(DeckModel.Param deck, bool isHideWeaponIcon, bool isHideRarityStars, bool isHideCharaDetail, System.Action<UI_UnitListItem> onOpenUnitDetail)
	{
		base.SetupHandUnitsUI(deck, isHideWeaponIcon, isHideRarityStars, isHideCharaDetail, onOpenUnitDetail);

		// For TowerTimeAttack quests m_FloorNumberList needs at least as many entries as there are
		// hand units, because each hand index is used directly.
		for (int i = 0; i < deck.HandUnits.Count; i++)
		{
			if (Singleton<GlobalDataManager>.I.m_CurrentQuest.GetQuestGameType == Refer.QuestGameType.TowerTimeAttack)
			{
				m_FloorNumberList[i].gameObject.SetActive(true);
			}
		}

		// ユニットが固定数以下になるケース（dragon commonなど）はfor文で進めるのは違う
		// しかしfor文で消すと、ループ回数を基準にしているのでindexoutofrangeエラーになるし、そもそもChildは複数あるので汚い消し方になる
		// listの値よりも表示数が多いケースだけ消すことにして何もしないようにしている

		if (m_HandUnitListItems.Count > deck.HandUnits.Count)
		{
			int _memberNum = deck.HandUnits.Count;
			int _memberListNum = m_HandUnitListItems.Count;

			// 多い分を向こうから消す
			for (int i = _memberNum; i < _memberListNum; i++)
			{
				Destroy(m_HandUnitListItems[i].gameObject);
				m_HandUnitSpriteRestrictIcons[i].color = m_RestrictIconColor;
				m_HandUnitSpriteRestrictIcons[i].gameObject.SetActive(false);
			}

			// 多い分を消したうえで以降のMemberをリストから削除
			m_HandUnitListItems.RemoveRange(_memberNum, _memberListNum - _memberNum);
		}
	}
}
