/*
 * Fills a quest list row for the permanent tower quest: name, clear condition, new and clear
 * badges, up to three first-clear rewards, a target monster icon, up to three floor labels, up to
 * four weapon icons and a tribe text. Open does all of it in one pass and drives row tinting
 * through SetLockedQuest and the appearance animation. OpenQuestInfo reuses Open for a read-only
 * view and then hides the status badges and rewards. The stored quest is later handed to the
 * monster info list by OpenMonsterInfo.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// 常設クエストの挑戦リスト
/// </summary>
public class UI_EventTowerListItem : UI_QuestListItem {
	[SerializeField] protected UILabel[] m_LabelFloors;
	[SerializeField] protected UIToggle m_ToggleFloors;
	
	[SerializeField] protected UILabel[] m_LabelTribes;
	[SerializeField] protected UISprite[] m_SpriteWeaponIcons;
	
	[SerializeField] protected GameObject m_RewardInfo;
	[SerializeField] protected UI_PresentIcon[] m_RewardIcons;
	[SerializeField] protected UILabel[] m_LabelNums;
	[SerializeField] protected GameObject[] m_RewardBases;
	
	[SerializeField] protected UI_MonsterIcon m_MonsterIcon;
	
	public override void Open(QuestModel.Param quest, string questCode, System.Action<UI_QuestListItem> onButton = null)
	{
		m_Quest = quest;
		m_QuestCode = questCode;
		m_OnButton = onButton;
		UIButton boxCollider = m_ButtonBG;
		// Without a callback the row's button and its collider are disabled, so the row cannot be
		// tapped.
		bool isEnabled = m_OnButton != null;
		boxCollider.collider.enabled = isEnabled;
		boxCollider.isEnabled = isEnabled;
		
		m_LabelQuestCodeHeader.text = quest.name;
		m_LabelName.text = quest.name;
		
		string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_CLEAR_CONDITION);
		m_LabelMainMission.text = string.Format(message, quest.clearRequirement);
		m_LabelCampaign.text = quest.campaignDesc;
		
		// ロック状態
		SetLockedQuest(false);

		// NEW表記
		m_IsNew = quest.QuestStatus == QuestModel.Param.Status.New;
		// Showing a new quest records it in the common save data as already displayed, so this
		// runs on every Open of a new quest, including through OpenQuestInfo.
		if (m_IsNew) { Singleton<GlobalDataManager>.I.m_CommonSaveData.AddUserDidDispNewQuestList(quest); }
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);

		// クリア表記
		m_SpriteClearBG.gameObject.SetActive(quest.IsClearedComplete);
		m_SpriteClearQuestionBG.gameObject.SetActive(quest.IsClearedHalfway);
		
		// 扉
		m_SpriteGateway.gameObject.SetActive(false);

		// 出現演出
		NewAnimation();

		// 初回クリア報酬
		// 報酬は対象の報酬を表示し、常設の階層情報は踏破をしていたら表示しない
		bool isFirstRewardShow = quest.firstRewards != null && !quest.IsCleared;
		m_RewardInfo.SetActive(isFirstRewardShow);
		if (isFirstRewardShow) {
			// Three fixed slots: for example, two rewards fill slots 0 and 1 with icons and leave
			// slot 2 showing its empty base object.
			for( int x = 0; x < 3; ++x ) {
				bool isEnable = false;
				if( quest.firstRewards.Within( x ) ) {
					UI_PresentIcon icon = m_RewardIcons[x];
					PresentModel.Param p = quest.firstRewards[x];
					int num = 0;
					UI_PresentIcon.IconInfo iconInfo = null;
					switch( p.PresentType ) {
					case PresentModel.Param.TypeIndex.Card:
						iconInfo = new UI_PresentIcon.IconInfo();
						iconInfo.type = UI_PresentIcon.IconInfo.Type.Card;
						iconInfo.id = p.cId;
                        iconInfo.weaponClass = p.WeaponClass;
						break;
					case PresentModel.Param.TypeIndex.Weapon:
						iconInfo = new UI_PresentIcon.IconInfo();
						iconInfo.type = UI_PresentIcon.IconInfo.Type.Weapon;
						iconInfo.id = p.wId;
						break;
					case PresentModel.Param.TypeIndex.Gold:
					case PresentModel.Param.TypeIndex.Building:
					case PresentModel.Param.TypeIndex.Soul:
					case PresentModel.Param.TypeIndex.Accessory:
					case PresentModel.Param.TypeIndex.Stamp :
					case PresentModel.Param.TypeIndex.Emblem:
						iconInfo = UI_PresentIcon.ToIconInfo(p);
						break;
					default:
						// Only types outside the listed cases get a count label; a Num of 5 shows
						// "x5", while cards, weapons, gold and the other listed types get an empty
						// label.
						num = p.Num;
						iconInfo = UI_PresentIcon.ToIconInfo(p);
						break;
					}

					icon.IsThumbNail = true;
					icon.SetPresent(iconInfo);
					m_LabelNums[x].text = num != 0 ? "x" + num : string.Empty;
					isEnable = true;
				}
				m_RewardBases[x].SetActive(!isEnable);
				m_RewardIcons[x].transform.parent.gameObject.SetActive(isEnable);
			}
		}

		// 対象MOB
		int monsterId = quest.monsterIconImg.Atoi(-1);
		// The monster icon is set up only when monsterIconImg converts to a value above -1;
		// otherwise the icon is left as it was.
		if (monsterId > -1) {
			var monsterInfo = quest.monsterData.Find(m => m.id == monsterId);
			m_MonsterIcon.SetMonsterInfo(monsterInfo).Setup();
		}
		
		// 階数情報
		for( int x = 0; x < 3; ++x ) {
			bool isActive = false;
			if( quest.hcTexts.Within( x ) ) {
				m_LabelFloors[x].text = quest.hcTexts[x];
				isActive = true;
			}
			m_LabelFloors[x].gameObject.SetActive( isActive );
		}
		
		// 武器属性情報と種族情報
		QuestRestrict restriction = quest.restrict;
		List<int> weaponTypes = new List<int>( 4 );
		List<int> tribeTypes = new List<int>( 4 );
		{
			List<int> restrictType = null;
			// 武器属性制限 : 武器・種族なら表示対象
			if( restriction != null && restriction.MainType == QuestRestrict.RestrictMainType.WEAPON_TRIBE_NOR ) {
				// Tokens are read in order: "weapon" or "tribe" switches the target list and each
				// numeric token is added to the current one, so "weapon,1,3,tribe,2" yields
				// weapons 1 and 3 and tribe 2.
				foreach( string token in restriction.subType.Split( ',' ) ) {
					int num = token.Atoi( -1 );
					if( num != -1 ) {
						restrictType.Add( num );
					} else if( token == "weapon" ) {
						restrictType = weaponTypes;
					} else if( token == "tribe" ) {
						restrictType = tribeTypes;
					}
				}
			}
		}
		// 武器アイコン表示
		{
			// Only the first four weapon types get an icon; unused slots are hidden.
			for( int x = 0; x < 4; ++x ) {
				bool isWeaponVisible = false;
				UISprite weaponSprite = m_SpriteWeaponIcons[x];
				if( weaponTypes.Within( x ) ) {
					weaponSprite.spriteName = WeaponModel.Param.GetSpriteElmName( ( Refer.WeaponType )weaponTypes[x] );
					isWeaponVisible = true;
				}
				weaponSprite.gameObject.SetActive( isWeaponVisible );
			}
		}
		// カンマ付文字列
		{
			StringBuilder builder = new StringBuilder();
			MessageManager msgMgr = Singleton<MessageManager>.I;
			for( int x = 0, size = tribeTypes.Size(); x < size; x++ ) {
				// Tribe ids are offset from TRIBE_HERO, so tribe 1 maps to TRIBE_HERO and tribe 2
				// to the message after it; each name is wrapped by CMN_BRACKET1 and appended
				// without a separator.
				string param = msgMgr.GetMessage( Message.Common_msg.TRIBE_HERO - 1 + tribeTypes[x] );
				builder.Append( msgMgr.GetMessage( Message.Common_msg.CMN_BRACKET1, param ) );
			}
			// 種族情報
			m_LabelTribes[0].text = builder.ToString();
			m_LabelTribes[1].text = m_LabelTribes[0].text;
			// ゲート情報は階数情報があれば 表示
			m_ToggleFloors.value = !quest.hcTexts.Empty();
		}
	}

	public void OpenQuestInfo(QuestModel.Param quest, string questCode)
	{
		Open(quest, questCode, null);

		// 処理前に表示してしまった表示を消して報酬だけを表示したいため個別に非表示処理
		m_SpriteNewBG.gameObject.SetActive(false);
		m_SpriteClearBG.gameObject.SetActive(false);
		m_SpriteClearQuestionBG.gameObject.SetActive(false);
		m_RewardInfo.SetActive(false);
	}

	public override void SetLockedQuest(bool isLocked)
	{
		Color lockedColor = isLocked ? LOCKED_QUEST_COLOR : Color.white;
		m_ButtonBG.pressed = lockedColor;
		foreach (UIWidget widget in base.gameObject.GetComponentsInChildren<UIWidget>(true)) {
			if (widget != m_SpriteNewBG && widget != m_SpriteClearBG && widget != m_SpriteClearQuestionBG) {
				// With isLocked false the multiplier is white, leaving each colour as it is; the
				// new and clear badges are never tinted.
				widget.color *= lockedColor;
			}
		}
		base.SetLockedQuest(isLocked);
	}

	public override void ChangeViewMode(ViewMode mode)
	{
	}
	
	public virtual void OpenMonsterInfo()
	{
		OutGameManager outGameMgr = Singleton<OutGameManager>.I;
		outGameMgr.Menu.OpenMonsterInfoList(m_Quest, outGameMgr.CurrentGroup.transform, null, UI_MonsterInfoList.PageType.Monster);
		Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false);
	}
}
