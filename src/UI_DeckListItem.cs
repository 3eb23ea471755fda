/*
 * Fills one deck list row: hand unit icons with quest restriction markers, a helper unit icon, and
 * the leader-skill texts for the hand leader and the helper. Open casts the info to
 * DeckListItemInfo and runs the setup steps in order; subclasses override Open or SetupHandUnitsUI
 * to drop or extend steps. Unit icon components are created lazily from a Resources prefab and
 * kept in m_HandUnitListItems and m_FriendUnitListItems, so reopening the row reuses them and only
 * creates, re-opens or destroys the difference. Clicking an icon opens the unit detail menu for
 * that icon's unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI_DeckListItem : MonoBehaviour {

	/// <summary>
	/// One parent slot per hand position; hand units beyond this count get no icon and are skipped.
	/// </summary>
	[SerializeField]
	protected List<GameObject>		m_HandUnitListItemParents;

	[SerializeField]
	protected GameObject			m_FriendUnitListItemParents;

	/// <summary>
	/// Indexed by hand position, so it needs an entry for every hand position that has a parent
	/// slot.
	/// </summary>
	[SerializeField]
	protected List<UISprite>		m_HandUnitSpriteRestrictIcons;

	[SerializeField]
	protected UISprite				m_FriendUnitSpriteRestrictIcon;

    [SerializeField]
	protected UISprite				m_FriendSkillTitle;

	[SerializeField]
	protected Color					m_RestrictIconColor;

	[SerializeField]
	protected UILabel				m_LeaderSkillName;

	[SerializeField]
	protected UILabel				m_LeaderSkillDescription;

	[SerializeField]
	protected UILabel				m_FriendSkillName;

	[SerializeField]
	protected UILabel				m_FriendSkillDescription;

	[SerializeField]
	protected UILabel				m_FriendSkillCaution;

	/// <summary>
	/// ヘルパーがいないときのデフォルトアイコン
	/// </summary>
	[SerializeField]
	protected GameObject			m_ObjIconNoHelper;

	/// <summary>
	/// Created on the first call that has a helper, then hidden rather than destroyed when a later
	/// call has none.
	/// </summary>
	protected UI_UnitListItem		m_FriendUnitListItems = null;
	/// <summary>
	/// Entry i belongs to hand position i; it grows up to m_HandUnitListItemParents.Count and is
	/// trimmed back to the deck's hand size.
	/// </summary>
	protected List<UI_UnitListItem> m_HandUnitListItems = new List<UI_UnitListItem>();

	public virtual void Open(IDeckListItemInfo _info)
	{
		DeckListItemInfo _item = _info as DeckListItemInfo;

		System.Action<UI_UnitListItem> OnOpenUnitDetail = (item) => {
			Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null, 0);
		};

        // ハンドユニット
		this.SetupHandUnitsUI(_item.deck, _item.isHideWeaponIcon, _item.isHideRarityStars, _item.isHideCharaDetail, OnOpenUnitDetail);

		// ヘルパーユニット
		this.SetupHelperUI(_item.helperInfo, OnOpenUnitDetail);

		// ハンドユニットリーダースキル
		UnitModel.Param leader = _item.deck.HandLeaderUnit;
		if (leader != null)
		{
			this.SetupHandUnitLeaderSkillUI(leader);
		}

		// ヘルパーユニット
		this.SetupHelperLeaderSkillUI(_item.helperInfo, _item.isNothingFlag);
	}

	protected virtual void SetupHandUnitsUI(DeckModel.Param deck, bool isHideWeaponIcon, bool isHideRarityStars, bool isHideCharaDetail, System.Action<UI_UnitListItem> onOpenUnitDetail)
	{
        for (int i = 0; i < deck.HandUnits.Count; i++)
        {
            UnitModel.Param unit = deck.HandUnits[i];
			UI_UnitListItem cachedCmp = null;
			GameObject go;

			// Positions beyond the cached list get a new icon under parent i; since i rises by one
			// and creation stops once parents run out, each new component lands at index i.
			if( i >= m_HandUnitListItems.Count )
			{
				if (i >= m_HandUnitListItemParents.Count) { //config数が足りない場合許容、生成しない
					continue;
				}
				else
				{
					go = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
	                go.transform.parent = m_HandUnitListItemParents[i].transform;
	                go.transform.localScale = Vector3.one;
	                go.transform.localPosition = Vector3.zero;
					cachedCmp = go.GetComponent<UI_UnitListItem>();
					m_HandUnitListItems.Add(cachedCmp);
				}
			}
			else
			{
				cachedCmp = m_HandUnitListItems[i];
			}
            
            if ( cachedCmp != null )
            {
                cachedCmp.Open(unit, UI_UnitListItem.ParamShowType.None, false, false, false, isHideWeaponIcon, isHideRarityStars, isHideCharaDetail, deck.HandUnits);
                cachedCmp.m_OnClick = onOpenUnitDetail;
            }

			// A unit is marked only when the current quest has a restriction with MainType above 0
			// that rejects this unit in this deck; the marker is then shown and the icon drawn
			// disabled, otherwise both are reset.
			QuestModel.Param curQuest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
			bool isFlag = false;
			if (curQuest.restrict != null &&
				curQuest.restrict.MainType > 0 &&
				curQuest.restrict.IsUnitRestricted(unit, deck))
			{
				isFlag = true;
			}
			m_HandUnitSpriteRestrictIcons[i].color = m_RestrictIconColor;
			m_HandUnitSpriteRestrictIcons[i].gameObject.SetActive(isFlag);
			cachedCmp.SetColorEnable(!isFlag);
		}
		// ユニットが固定数以下になるケース（dragon commonなど）はfor文で進めるのは違う
		// しかしfor文で消すと、ループ回数を基準にしているのでindexoutofrangeエラーになるし、そもそもChildは複数あるので汚い消し方になる
		// listの値よりも表示数が多いケースだけ消すことにして何もしないようにしている

		if (m_HandUnitListItems.Count > deck.HandUnits.Count)
		{
			// Example: 5 cached icons and a 3-unit hand destroy icons 3 and 4, hide their markers
			// and remove 2 entries starting at index 3, leaving the list aligned with the hand.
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

	private void SetupHelperUI(HelperInfo helperInfo, System.Action<UI_UnitListItem> onOpenUnitDetail)
	{
		if (helperInfo != null)
		{
			if (m_ObjIconNoHelper != null)
			{
				m_ObjIconNoHelper.SetActive(false);
			}

			// The helper icon is instantiated once and reused; a call after a no-helper call just
			// reactivates it.
			if (m_FriendUnitListItems == null)
			{
				GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
				go.transform.parent = m_FriendUnitListItemParents.transform;
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				m_FriendUnitListItems = go.GetComponent<UI_UnitListItem>();
			}
			else
			{
				m_FriendUnitListItems.gameObject.SetActive(true);
			}
			m_FriendUnitListItems.OpenAsHelper(helperInfo, helperInfo.isHelper, true);
			m_FriendUnitListItems.m_OnClick = onOpenUnitDetail;
		}
		else
		{
			if (m_ObjIconNoHelper != null)
			{
				m_ObjIconNoHelper.SetActive(true);
			}
			if (m_FriendUnitListItems != null)
			{
				m_FriendUnitListItems.gameObject.SetActive(false);
			}
		}
	}

	protected void SetupHandUnitLeaderSkillUI( UnitModel.Param leader )
	{
		m_LeaderSkillName.text = leader.Card.LeaderSkillName;
		m_LeaderSkillDescription.text = leader.Card.LeaderSkillDescription;
	}

	private void SetupHelperLeaderSkillUI(HelperInfo helperInfo, bool isNothingFlag)
	{
		// ForceLsOff is true only for a non-null helper with ForceLeaderSkill set, and it lets a
		// helper that is not followed still show its skill.
		bool ForceLsOff = helperInfo != null && helperInfo.ForceLeaderSkill;

		// Caution branch: no helper, or a helper neither followed nor forced. isNothingFlag
		// chooses the non-playable message and whether the helper slot's restriction marker shows.
		if (helperInfo == null || (!helperInfo.following && !ForceLsOff) )
		{
			m_FriendSkillName.gameObject.SetActive(false);
			m_FriendSkillCaution.gameObject.SetActive(true);

			Message.Common_msg msg_id = isNothingFlag ? Message.Common_msg.AREA_DECK_NO_HELPER_NON_PLAYABLE : Message.Common_msg.AREA_DECK_NO_HELPER;
			m_FriendSkillCaution.text = Singleton<MessageManager>.I.GetMessage(msg_id);
			m_FriendUnitSpriteRestrictIcon.color = m_RestrictIconColor;
			m_FriendUnitSpriteRestrictIcon.gameObject.SetActive(isNothingFlag);
		}
		else
		{
			// A non-playable helper shows a fixed label and the helper user's comment in place of
			// a leader skill.
			if (!helperInfo.isHelper) //non playable
			{
				m_FriendSkillName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AREA_DECK_HELPER_NON_PLAYABLE);
				m_FriendSkillDescription.text = helperInfo.userInfo.comment;
			}
			else
			{
				m_FriendSkillName.text = helperInfo.Unit.Card.LeaderSkillName;
				m_FriendSkillDescription.text = helperInfo.Unit.Card.LeaderSkillDescription;
			}

			m_FriendSkillName.gameObject.SetActive(true);
			m_FriendSkillCaution.gameObject.SetActive(false);
			m_FriendUnitSpriteRestrictIcon.gameObject.SetActive(false);
		}
	}
}
