/*
 * Tracks the player's place in the first-run tutorial as one integer step and derives from it
 * which features are open and which tutorial scene should run. CurrentStep reads step but reports
 * NotTutorial whenever the current area id is above 1, so the step-based checks treat the player
 * as done outside the first areas. Most Is... checks first require IsTutorial and then compare the
 * step with Step values. Several also read flags from the common save data (a character met, a
 * talk seen, a tutorial key) to split one step into a before part and an after part.
 * IsGoToWorldTutorial also sends a tracking event as a side effect.
 */
using UnityEngine;
using Galtavex;

[System.Serializable]
public class Tutorual
{
	/// <summary>
	/// Many names share a value and so name one stage. QuestSelect, HelperSelect, Quest2nd and
	/// NeedSave all equal LocationSelect (30). The comparisons below work on these numbers, so a
	/// new stage must be placed by value, not by its position in this list.
	/// </summary>
	public enum Step
	{
		CreateUser	    = 0,

		QuestDream      = 10,
		Quest1st	    = 10,

		UpdateUserName	= 20,

		LocationSelect  = 30,
		QuestSelect     = 30,
		HelperSelect    = 30,
		Quest2nd        = 30,
		NeedSave        = 30,

		UnitEnhance     = 80,
		Quest3rd	    = 100,

		Quest4th	    = 120,
		GachaWeapon     = 120,

		WeaponEquip	    = 130,
		WeaponEnhance	= 140,

		Quest5th        = 150,

		GachaChara      = 155,
		DeckEdit        = 160,

		Portal          = 165,
		DeckSelect      = 165,
		
		AirisFirstMeet  = 170,
		Quest6th        = 170,

		Town            = 190,

		TownBuildStart  = 200,

		TownBuildWait   = 210,

		World           = 220,

		Complete        = 230,

		/// <summary>
		/// This is also the value a new instance's step field starts with, and what CurrentStep
		/// returns outside the tutorial areas.
		/// </summary>
		NotTutorial     = -1,
	}
	
	// 各機能の開放ランク
	public const int TOWN_ENABLE_RANK  = 1;
	public const int GUILD_ENABLE_RANK = 1;
	public const int COOP_ENABLE_RANK  = 1;

	/// <summary>
	/// Marker values. From 512 up, each one is a single power-of-two bit.
	/// </summary>
	const int TUTORIAL_WEAPON_COMPO_START	= 258;
	const int TUTORIAL_CHANGE_DECK_START	= 260;
	const int TUTORIAL_TOWN_END				= 512;
	const int TUTORIAL_BOOST_END			= 32768;
	
	const int TUTORIAL_GUILD_END			= 8192;
	const int TUTORIAL_GUILD_ENABLE			= 16384;
	const int TUTORIAL_GUILD_QUEST_END		= 65536;

	const int TUTORIAL_LEARN_SKILL_END		= 1024;

	const int TUTORIAL_WEAPON_COMPO_END		= 2048;
	const int TUTORIAL_CHANGE_DECK_END		= 4096;
	
	public int GUILD_TUTO_QUEST_ID = 7;

	/// <summary>
	/// Raw stage number, serialized with the class. -1 means no tutorial, and any value of 230 or
	/// more counts as finished in IsTutorial.
	/// </summary>
	public int step = -1;

	public Step CurrentStep
	{
		get 
		{
			// Above area 1 the stored step is ignored, so every tutorial check reads as finished
			// there.
			if( Singleton<GlobalDataManager>.I.m_CurrentArea.areaId > 1 )
				return Step.NotTutorial;
			return (Step)step;
		}
	}

	public bool IsEnableQuest()
	{
		return true;
	}

	public bool IsEnableTown()
	{
		// At the Town step itself, the town opens only after the save data reports IsLeaveKyle.
		// Earlier steps keep it closed.
		return (!IsTutorial() ||
				CurrentStep > Step.Town ||
				CurrentStep == Step.Town && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLeaveKyle());
	}

	public bool IsEnableInn()
	{
		// Opens after UnitEnhance, or during it once the save data records meeting Rune.
		// IsEnableInnUnitEnhance uses the same rule.
		return (!IsTutorial() ||
				CurrentStep > Step.UnitEnhance ||
				CurrentStep == Step.UnitEnhance && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune());
	}

	public bool IsEnablePortal()
	{
		return (!IsTutorial() ||
				CurrentStep >= Step.Portal );
	}

	public bool IsEnableGacha()
	{
		// Quest4th and GachaWeapon share 120. Gacha therefore opens at 120 once Baron has been
		// met, and at any later step without conditions.
		return (!IsTutorial() ||
				CurrentStep > Step.GachaWeapon ||
				CurrentStep == Step.Quest4th && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetBaron());
	}

	public bool IsEnableShop()
	{
		return true;
	}

	public bool IsEnableWorld()
	{
		return (!IsTutorial() ||
				CurrentStep >= Step.World );
	}

	public bool IsEnableQuestGenerate()
	{
		// Outside the tutorial quest generation is on. Inside it, generation is blocked during the
		// deck-edit step, the town build wait, either gacha scene and the soul board intro.
		return ( !IsTutorial() ||
				 (!IsDeckEditTutorial() &&
				 !IsTownBuildWaitTutorial() &&
				 !IsGachaTutorial() &&
				 !IsSoulBoardTutorial()
				  )
			    );
	}

	public bool IsEnableInnDeckEdit()
	{
		return (!IsTutorial() ||
				CurrentStep >= Step.DeckEdit);
	}

	public bool IsEnableInnLeaderChange()
	{
		return (!IsTutorial() || CurrentStep > Step.WeaponEnhance );
	}

	public bool IsEnableInnUnitEnhance()
	{
		return (!IsTutorial() ||
				CurrentStep > Step.UnitEnhance ||
				CurrentStep == Step.UnitEnhance && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune());
	}

	public bool IsEnableInnCardTrade()
	{
		// The tutorial gate and the player's card-trade flag must both allow trading, so this can
		// be false after the tutorial too.
		return(!IsTutorial() || CurrentStep >= Step.Portal ) && Singleton<GlobalDataManager>.I.m_Player.IsEnableCardTrade;
	}

	public bool IsEnableSellRune()
	{
		return (!IsTutorial() || CurrentStep > Step.UnitEnhance );
	}

	public bool IsEnableSellWeapon()
	{
		return (!IsTutorial() || CurrentStep > Step.WeaponEnhance );
	}

	public bool IsEnableInnWeaponChange()
	{
		return (!IsTutorial() || CurrentStep >= Step.WeaponEquip );
	}

	public bool IsEnableInnWeaponShop()
	{
		return (!IsTutorial() || CurrentStep >= Step.WeaponEnhance );
	}

	public bool IsEnableInnWeaponEnhance()
	{
		return (!IsTutorial() || CurrentStep >= Step.WeaponEnhance );
	}

	public bool IsEnableInnWeaponEvolve()
	{
		return (!IsTutorial() || CurrentStep > Step.WeaponEnhance );
	}

	public bool IsEnableInnWeaponSell()
	{
		return true;
	}

	public bool IsEnableInnWeaponTrade()
	{
		return (!IsTutorial() || CurrentStep > Step.WeaponEnhance ) && Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponTrade;
	}

	public bool IsEnableInnWeaponCustom()
	{
		// Unlike the other checks, this one needs the tutorial to be over, not just a late enough
		// step.
		return (!IsTutorial() && Singleton<GlobalDataManager>.I.isWeaponCombineOpen );
	}

	public bool IsEnableGachaChara()
	{
		return (!IsTutorial() ||
				CurrentStep >= Step.GachaChara );
	}

	public bool IsEnableGachaWeapon()
	{
		return (!IsTutorial() ||
				CurrentStep >= Step.GachaWeapon );
	}

	public bool IsEnableTownBuild()
	{
		return (!IsTutorial() || CurrentStep >= Step.Town );
	}

	public bool IsEnableTownWalk()
	{
		return (!IsTutorial() || CurrentStep > Step.TownBuildWait );
	}

	public bool IsTutorial()
	{
		// True only for steps 0 to 229. Values below -1 and from 230 (Complete) up count as
		// outside the tutorial. Example: step 165 in area 1 gives true, while the same step in
		// area 2 gives false because CurrentStep turns it into -1.
		return (CurrentStep > Step.NotTutorial && CurrentStep < Tutorual.Step.Complete );
	}

	public bool IsTownTutorial()
	{
		return(IsTutorial() && (IsTownAppear() || IsTownBuildStartTutorial() || IsTownBuildWaitTutorial() ));
	}

	public bool IsSoulBoardTutorial()
	{
		return( IsTutorial() && (IsUnitEnahnaceTutorial() && !IsUnitEnahnaceTutorialIntroEnd() ) );
	}

	public bool IsGachaTutorial()
	{
		return ( IsTutorial() && (IsGachaCharaExecTutorial() || IsGachaWeaponTutorial() ) );
	}

	public bool IsQuestTutorial()
	{
		if( !IsTutorial() ) return false;
		
		bool ret = false;
		
		// Each case label covers every alias with its value. LocationSelect also covers
		// QuestSelect, HelperSelect, Quest2nd and NeedSave, Portal covers DeckSelect, and
		// AirisFirstMeet covers Quest6th. Unlisted steps leave ret false.
		switch( CurrentStep )
		{
			case Step.UpdateUserName:	// プレイヤー名入力
			case Step.LocationSelect:	// 場所選択
			case Step.Quest3rd:			// クエスト３回め
			case Step.Quest5th:			// クエスト５回め
			case Step.Portal:			// 町へ戻る
			case Step.AirisFirstMeet:	// アイリス関連
				ret = true;
				break;
			case Step.UnitEnhance:		// ユニット強化
				// UnitEnhance stays a quest stage until Rune has been met. After that,
				// IsInnTutorial claims the same step.
				if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune())
				{
					ret = true;
				}

				break;
			case Step.Quest4th:			// クエスト４回め
	
				// Quest4th (120, also GachaWeapon) stays a quest stage until Baron is met. From
				// then on IsGachaWeaponTutorial applies.
				if( !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetBaron() )
				{
					ret = true;
				}

				break;

			case Step.Town:	// 町クリア
		
				// Town stays a quest stage until the talk keyed talk_area_01_clear has been seen.
				if( !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear") )
				{
					ret = true;
				}

				break;
		}
		
		return ret;
	}

	public bool IsInnTutorial()
	{
		if( !IsTutorial() ) return false;
		
		bool ret = false;
		
		switch( CurrentStep )
		{
		case Step.WeaponEquip:			// 武器装備
		case Step.WeaponEnhance:			// 武器強化
		case Step.DeckEdit:			// デッキ編成
			ret = true;
			break;
		case Step.UnitEnhance:			// ユニット強化
			// This mirrors the UnitEnhance case in IsQuestTutorial: once Rune is met, the same
			// step belongs to the inn.
			if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune() )
			{
				ret = true;
			}
			break;
		}
		return ret;
	}

	public bool IsPortalTutorial()
	{
		if( !IsTutorial() ) return false;
		
		// No step leads to true here, so the result is false in every case.
		bool ret = false;
		return ret;
	}

	public bool IsNameInputEnd()
	{
		// Compares the stored player name with one fixed string. Any other name counts as entered.
		return (Singleton<GlobalDataManager>.I.m_Player.info.name != "/brarovik_wcat");
	}

	public bool IsSoulBoradEnd()
	{
		if( !IsTutorial() || CurrentStep > Step.UnitEnhance )
			return true;
		
		return false;
	}
	
	public bool IsLocationSelectTutorial()
	{
		return( IsTutorial() && CurrentStep == Step.LocationSelect && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetKyle() );
	}
	
	public bool IsGachaCharaExecTutorial()
	{
		return( IsTutorial() && CurrentStep == Step.GachaChara );
	}
	
	public bool IsDeckEditTutorial()
	{
		// Among the named steps, only DeckEdit (160) lies in 156..160, so GachaChara itself is
		// excluded.
		return( IsTutorial() && CurrentStep > Step.GachaChara && CurrentStep <= Step.DeckEdit );
	}

	public bool IsGoToPortalTutorial()
	{
		return( IsTutorial() && CurrentStep == Step.Portal );
	}

	public bool IsQuestSelectTutorial()
	{
		// QuestSelect and LocationSelect both equal 30, so this is a plain test for step 30.
		return( IsTutorial() && (CurrentStep == Step.QuestSelect || CurrentStep == Step.LocationSelect));
	}
	
	public bool IsFriendSelectTutorial()
	{
		// HelperSelect is also 30, so this check and IsHelperSelectTutorial are true at exactly
		// the steps where IsQuestSelectTutorial is.
		return( IsTutorial() && CurrentStep == Step.HelperSelect );
	}
	
	public bool IsHelperSelectTutorial()
	{
		return( IsTutorial() && CurrentStep == Step.HelperSelect );
	}
	
	public bool IsDeckSelectTutorial()
	{
		// Covers DeckEdit (160) and Portal/DeckSelect (165), ending before AirisFirstMeet (170).
		return( IsTutorial() && CurrentStep >= Step.DeckEdit && CurrentStep < Step.AirisFirstMeet );
	}
	
	public bool IsUnitEnahnaceTutorial()
	{
		return( IsTutorial() && CurrentStep == Step.UnitEnhance && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetRune() );
	}
	
	public bool IsUnitEnahnaceTutorialIntroEnd()

	{
		// The intro counts as done once the save data reports the tutorial key soul_board_intro.
		// IsSoulBoardTutorial uses the negation to keep the board intro running.
		return( IsTutorial() && CurrentStep == Step.UnitEnhance && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( "soul_board_intro" ) );
	}
	
	public bool IsUnitEnahnaceTutorialEnd()
	{
		return( IsTutorial() && CurrentStep == Step.Quest3rd );
	}

	public bool IsGachaWeaponTutorial()
	{
		return( IsTutorial() && CurrentStep == Step.Quest4th && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetBaron() );
	}

	public bool IsWeaponEquipTutorial()
	{
		return( IsTutorial() && CurrentStep == Step.WeaponEquip );
	}

	public bool IsWeaponEnhanceTutorial()
	{
		return( IsTutorial() && CurrentStep == Step.WeaponEnhance);
	}
	
	public bool IsWeaponEnhanceTutorialEnd()
	{
		return(IsTutorial() && CurrentStep > Step.WeaponEnhance );
	}
	
	public bool IsAirisFirstMeet()
	{
		return( IsTutorial() && CurrentStep == Step.AirisFirstMeet && Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsMetAiris());
	}
	
	public bool IsTownAppear()
	{
		// Covers both Town and TownBuildStart, but only until the talk_area_01_clear talk has been
		// seen.
		return( IsTutorial() && (CurrentStep == Step.Town || CurrentStep == Step.TownBuildStart) && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear"));
	}
	
	public bool IsTownBuildStartTutorial()
	{
		return( IsTutorial() && CurrentStep == Step.TownBuildStart );
	}

	public bool IsTownBuildWaitTutorial()
	{
		return( IsTutorial() && CurrentStep == Step.TownBuildWait );
	}

	public bool IsGoToWorldTutorial()
	{
		// The event is sent on every call made while at World, before the tutorial check runs.
		if( CurrentStep == Step.World )
		{
			FoxEvent foxEvent = new FoxEvent( "Tutorial", 9693 );
			foxEvent.buid = "Tutorial";
			Fox.trackEvent( foxEvent );
		}

		return( IsTutorial() && CurrentStep == Step.World );
	}

	public bool IsQuestDream()
	{
		// Steps 0 and 10 (CreateUser, QuestDream/Quest1st) qualify. A missing or empty account
		// token also gives true, even outside the tutorial.
		return( (IsTutorial() && CurrentStep <= Step.QuestDream) || string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token) );
	}
	
	public bool IsNotCompleted()
	{
		// Through IsQuestDream, an account without a token is reported as not completed.
		return( IsTutorial() || IsQuestDream() );
	}
	
	public bool IsCreateUser()
	{
		return( IsTutorial() && CurrentStep == Step.CreateUser );
	}
	
	public bool IsInGameFirstQuestTutorial()
	{
		return( IsTutorial() && CurrentStep == Step.QuestDream );
	}
	
	public bool IsInGameCharaChangeTutorial()
	{
		return( IsTutorial() && CurrentStep == Step.Portal );
	}
	
	public bool IsQuest1stCleared()
	{
		// Example: step 10 gives false and step 20 gives true. After the tutorial the result is
		// always true.
		return !IsTutorial() || CurrentStep > Step.Quest1st;
	}
	
	public bool IsResetUserGoToWorldTutorial()
	{
		// The && short-circuit means the tracking event from IsGoToWorldTutorial can fire only for
		// a reset user.
		return( Singleton<GlobalDataManager>.I.m_IsResetUser && IsGoToWorldTutorial() );
	}
	
	public bool IsResetUserTownAppear()
	{
		return( IsResetUserGoToWorldTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_01_clear"));
	}
}
