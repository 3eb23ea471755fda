/*
 * Sets up and controls what is on screen in the town scene, both for the player's own town and for
 * a visited friend's town. SetMode starts Setup, which loads masters and town info, points Data at
 * the player's or the friend's town, builds base models, field, path grid and UI, then picks the
 * first state for the state machine. SetupASync creates buildings and citizens, and Setup either
 * waits for it or leaves it running in the background. The ScreenIn/ScreenOut methods switch
 * menus, the field panel and walkers' event icons for normal, screenshot and multi-storage modes,
 * sharing the isScreenShotMode, isFullScreenMode and isMultiStorageMode flags. SyncCardInfo pushes
 * an updated card into stock, decks and walking characters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public partial class TownManager: Singleton<TownManager>
{
	// 友達の町を取得
	private void RequestFriendTownInfo( int id, Action onComplete )
	{
		// Asks the server for the town of the user with this id. On an error a Yes/No dialog
		// opens: Yes calls this method again with the same id and callback, and any other answer
		// moves to the fatal out-game scene. onComplete runs only after an attempt succeeds. A
		// successful result is stored in GlobalDataManager.m_FriendCity, which Setup reads as Data
		// in modes other than MyHome.
		TownModel.RequestFriendTownInfo param = new TownModel.RequestFriendTownInfo( );
		param.friendUserId = id;
		
		Singleton<NetworkManager>.I.Request<TownModel.RequestFriendTownInfo, TownModel>( TownModel.RequestFriendTownInfo.path, param, ( TownModel ret ) => {
			if( ret.Error != App.Network.Error.None ) {
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (sel)=>{
					if(sel == Dialog.Result.Yes) {
						RequestFriendTownInfo( id, onComplete );
					}
					else {
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
					}
				} );
				return;
			}
			
			Singleton<GlobalDataManager>.I.m_FriendCity = ret.result;
			if(onComplete != null) {
				onComplete( );
			}
		});
	}
	
	public void SetMode( PlayingMode playingMode )
	{
		// The caller is not told when Setup finishes; callers that must wait can yield on the
		// public Setup coroutine directly.
		StartCoroutine( Setup( playingMode ) );
	}

	public void UpdateTownInfo()
	{
		StartCoroutine( UpdateTownInfoImp() );
	}

	public IEnumerator UpdateTownInfoImp()
	{
		// Town info is reloaded first. In MyHome mode Data is then replaced by the player's fresh
		// town before the main menu display is updated, while in other modes Data is left as it
		// was.
		yield return StartCoroutine( LoadTownInfo() );

		if( NowPlayingMode == PlayingMode.MyHome )
		{
			Data = Singleton<GlobalDataManager>.I.m_Player.town;
		}

		MainMenu.UpdateDisplay();
	}
	
	/// <summary>
	/// Each flag controls one part of the UI. The main, carpenter and gallery menus appear only in
	/// MyHome, and the gallery help only while the current basement is Gallery, so in other modes
	/// only the common top and bottom menus can show. SetupASync calls this with only
	/// isNeedMainMenu set.
	/// </summary>
	public void ScreenInUI( float time = 1.0f, bool isNeedCommon = true, bool isNeedMainMenu = true, bool isNeedCarpenterMenu = true, bool isNeedGallaryMenu = true )
	{
		// 共通部分の再表示
		if( isNeedCommon ) {
			Singleton<OutGameManager>.I.Menu.ScreenInTopMenu( time );
			Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu( time );
		}

		if( NowPlayingMode == PlayingMode.MyHome ) {
			if( isNeedMainMenu ) MainMenu.ScreenIn( time );
			if( isNeedCarpenterMenu ) carpenterMenu.ScreenIn( time );
			if( isNeedGallaryMenu && Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Gallery ) {
				galleryHelpItem.ScreenIn( time );
			}
		}
	}
	
	/// <summary>
	/// Works like ScreenInUI but without per-menu flags: in MyHome it always hides the main and
	/// carpenter menus, plus the gallery help in the Gallery basement. Setup and SetupData call it
	/// with time 0 to hide everything at once.
	/// </summary>
	public void ScreenOutUI( float time = 1.0f, bool screenOutCommonUI = true )
	{
		if( screenOutCommonUI ) { 
			Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu( time );
			Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu( time );
		}

		if( NowPlayingMode == PlayingMode.MyHome ) {
			MainMenu.ScreenOut( time );
			carpenterMenu.ScreenOut( time );
			if( Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Gallery ) {
				galleryHelpItem.ScreenOut( time );
			}
		}
	}

	// スクリーンショット用に、 UI を隠す
	// グローバルメニューも隠す（要注意）
	public void ScreenOutForScreenShot( float time = 1.0f )
	{
		// 拡張カメラ使用中の被写体登録はシーンが遷移するので、被写体登録を抜ける
		if( OutGameManager.IsValid() && Singleton<OutGameManager>.I.IsChangingScene() ) {
			// A scene change in progress leaves every flag and all UI untouched.
			return;
		}
		// Uses ScreenOutItemAndMenu in place of ScreenOutTopMenu. The way back in
		// ScreenInForScreenShot calls ScreenInTopMenu.
		Singleton<OutGameManager>.I.Menu.ScreenOutItemAndMenu( time );
		Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu( time );
		if( NowPlayingMode == PlayingMode.MyHome ) {
			MainMenu.ScreenOut( time );
			carpenterMenu.ScreenOut( time );
			if( Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Gallery ) {
				galleryHelpItem.ScreenOut( time );
			}
		}

		// なせか右下に加算表示される事があるので
		foreach( UI_TownAddValue aValue in fieldPanel.GetComponentsInChildren<UI_TownAddValue>() ) {
			aValue.Hide();
		}
		// The whole field panel is switched off here, and ScreenInForScreenShot and
		// RequestMultipleEnd switch it back on.
		fieldPanel.SetActive( false );

		isScreenShotMode = true;

		// The start time and duration of the hide are stored next to the screenshot flag, for code
		// that runs while this mode is active.
		screenOutBeginTime = Time.time;
		timeForScreenShotMode = time;

		// Event icons are hidden for every walker, but the way back shows them only for walkers
		// whose HasActiveEvent is true.
		foreach( TownCharacter character in walkCharas ) {
			character.ShowEventIcon( false );
		}
	}
	
	public void ScreenInForScreenShot( float time = 1.0f )
	{
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu( time );
		Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu( time );

		if( NowPlayingMode == PlayingMode.MyHome ) {
			MainMenu.ScreenIn( time );
			carpenterMenu.ScreenIn( time );
			if( Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Gallery ) {
				galleryHelpItem.ScreenIn( time );
			}
		}
		fieldPanel.SetActive( true );

		// Leaving screenshot mode also clears the full-screen mode set by ScreenOutTopStatus and
		// plays the cancel sound.
		isScreenShotMode = false;

		isFullScreenMode = false;
		Singleton<SoundManager>.I.Play( SoundManager.SE.cancel );

		foreach( TownCharacter character in walkCharas ) {
			if( character.HasActiveEvent() ) {
				character.ShowEventIcon( true );
			}
		}
	}
	
	/// <summary>
	/// Hiding applies to all walkers, but showing applies only to those with an active event, so a
	/// walker without an event never gets an icon from here.
	/// </summary>
	public void ShowWalkCharasEventIcon( bool view ) {
		if( view ) {
			foreach( TownCharacter character in walkCharas ) {
				if( character.HasActiveEvent() ) {
					character.ShowEventIcon( true );
				}
			}
		}
		else {
			foreach( TownCharacter character in walkCharas ) {
				character.ShowEventIcon( false );
			}
		}
	}

	public void ScreenOutTopStatus( float time = 1.0f )
	{
		Singleton<OutGameManager>.I.Menu.ScreenOutTopStatus( time );

		// Marks full-screen mode, which ScreenInForScreenShot or RequestMultipleEnd clear again.
		isFullScreenMode = true;
		// 決定
		Singleton<SoundManager>.I.Play( SoundManager.SE.decide );
	}

	public void ScreenOutForStorage( float time = 1.0f )
	{
		// Multi-storage selection exists only in the player's own town. While a scene change is in
		// progress it is skipped as well, and isMultiStorageMode stays false.
		if( NowPlayingMode != PlayingMode.MyHome ) {
			return;
		}
		// 拡張カメラ使用中の被写体登録はシーンが遷移するので、被写体登録を抜ける
		if( OutGameManager.IsValid() && Singleton<OutGameManager>.I.IsChangingScene() ) {
			return;
		}
		if( NowPlayingMode == PlayingMode.MyHome ) {
			MainMenu.ScreenOut( time );
			carpenterMenu.ScreenOut( time );
			if( Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Gallery ) {
				galleryHelpItem.ScreenOut( time );
			}
		}
		Singleton<OutGameManager>.I.Menu.ScreenOutItemAndMenu( time );
		Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu( time );

		// なせか右下に加算表示される事があるので
		foreach( UI_TownAddValue aValue in fieldPanel.GetComponentsInChildren<UI_TownAddValue>() ) {
			aValue.Hide();
		}

		// Unlike the screenshot path, this one leaves the field panel active. RequestMultipleEnd
		// ends this mode.
		isMultiStorageMode = true;

		ShowWalkCharasEventIcon( false );
		MainMenu.ShowStorageButton();
	}

	public void RequestMultipleEnd( float time = 1.0f )
	{
		// Restores the same UI as ScreenInForScreenShot and also clears the screenshot and
		// full-screen flags, whichever mode was active.
		isMultiStorageMode = false;

		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu( time );
		Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu( time );

		if( NowPlayingMode == PlayingMode.MyHome ) {
			MainMenu.ScreenIn( time );
			carpenterMenu.ScreenIn( time );
			if( Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Gallery ) {
				galleryHelpItem.ScreenIn( time );
			}
		}
		fieldPanel.SetActive( true );

		isScreenShotMode = false;

		isFullScreenMode = false;
		Singleton<SoundManager>.I.Play( SoundManager.SE.cancel );
		foreach( TownCharacter character in walkCharas ) {
			if( character.HasActiveEvent() ) {
				character.ShowEventIcon( true );
			}
		}

		MainMenu.HideStorageButton();

		// 再表示
		foreach( Building building in m_checkedBuildingList ) {
			building.OffSelectMultiStorage( false );
		}
		m_checkedBuildingList.Clear();
	}
	
	public IEnumerator Setup( PlayingMode playingMode )
	{
		// Runs the town build in a fixed order: masters, town info, Data, base models, building
		// masters, field, path grid, UI, and last the first state. Later steps read Data and the
		// current basement type, so they cannot move above the point where those are set.
		isExploreTransition = false;

		// 一瞬鯖表示させない
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		// Both menus stay open for exactly one frame before being closed, and SetupData opens them
		// again later.
		yield return new WaitForEndOfFrame();
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

		Singleton<CameraManager>.I.root3D = MainCamera.camera;

		// Hides all UI at once while the town is rebuilt.
		ScreenOutUI( 0.0f );
		TownPanel.gameObject.SetActive( true );

		NowPlayingMode = playingMode;
		DestroyAllCarpenter();

		yield return StartCoroutine( LoadTownMaster() );
		yield return StartCoroutine( Singleton<GlobalDataManager>.I.LoadTribeMaster( this ) );
		
		// In Odekake mode the visited user's town is loaded into m_FriendCity and the carpenter
		// menu is closed.
		if( NowPlayingMode == PlayingMode.Odekake ) {
			// 他プレイヤー編成情報
			yield return StartCoroutine( LoadFriendTownInfo( OdekakeFriendInfo.userInfo.id ) );

			carpenterMenu.Close();
		}
		else {
			// 進化中 or 絆レベル演出中は再読み込みしない
			if( !IsEvolu && !IsSecondEvolu && !IsCharaMemoryEvent ) {
				// While an evolution or memory event runs, the current town data is kept as it is
				// and building rotations are not updated.
				yield return StartCoroutine( LoadTownInfo() );
				yield return StartCoroutine( UpdateBuildingRotate() );
			}

			carpenterMenu.Open();

			if( Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Gallery ) {
				galleryHelpItem.Open();
			}
		}

		yield return StartCoroutine( LoadCommonBuildingModels() );

		if( NowPlayingMode == PlayingMode.MyHome ) {
			Data = Singleton<GlobalDataManager>.I.m_Player.town;

			if( Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Unknown ) {
				// An Unknown basement type means none has been chosen yet, so the type stored in
				// the town data is used.
				Singleton<GlobalDataManager>.I.m_CurrentBasementType = ( TownModel.BasementType )Data.basement;
			}

			if( Singleton<GlobalDataManager>.I.m_CurrentBasementType != TownModel.BasementType.MuseumPortal 
			&&  Singleton<GlobalDataManager>.I.m_CurrentBasementType != TownModel.BasementType.Gallery ) {
				// The remembered basement position is kept only for MuseumPortal and Gallery; any
				// other type resets it to the origin.
				Singleton<GlobalDataManager>.I.m_LastBasementPosition = Vector3.zero;
			}


			// 資材倉庫、博物館は片付け出来ないので、強制的に片付け得っぱなし
			if( Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.MuseumPortal ||
				Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Gallery ) {
				Data.shipThemeOrder = 0;
			}
		}
		else {
			// Every mode other than MyHome uses the friend's town fetched earlier.
			Data = Singleton<GlobalDataManager>.I.m_FriendCity;
		}

		var themeColor = GetThemeColor();
		// Only entries 0 and 4 of the theme colour array are kept here, for buildings and
		// characters. ChangeColor later receives a newly fetched full array.
		buildingColor = themeColor[0];
		characterColor = themeColor[4];

		yield return StartCoroutine( SetupTownBase() );

		// A positive townCarpenterModelId means the motion names for that model are built here
		// rather than loaded.
		if( 0 < Singleton<GlobalDataManager>.I.m_Player.town.townCarpenterModelId ) {
			int modelId = Singleton<GlobalDataManager>.I.m_Player.town.townCarpenterModelId;
			Func<int, string> anmNameFromModelId = (id) => {
				// The name is 10000000 + (modelId / 10) * 1000 + motion id, padded to eight
				// digits, and the integer division drops the last digit of modelId. Example:
				// modelId 1234 and motion 5 give 10000000 + 123000 + 5 = "10123005".
				return (10000000 + modelId / 10 * 1000 + id).ToString("00000000");
			};

			var motionIds = new List<int>() {
				0, // idle
				1, // walk
				5, // happy
				8, // p_idle
				100, // bored
			};

			var motionAnmNames = new List<string>();
			foreach (var motionId in motionIds) {
				motionAnmNames.Add(anmNameFromModelId(motionId));
			}

			// The motion table is emptied so that it holds only this model's five names.
			Singleton<GlobalDataManager>.I.monsterMotions.Clear();
			Singleton<GlobalDataManager>.I.monsterMotions.Add(modelId, motionAnmNames);
		}
		else {
			yield return StartCoroutine( Singleton<GlobalDataManager>.I.LoadMonsterMotions( new List<int>(){ 80 } ) );
		}

		yield return StartCoroutine( Singleton<CharacterManager>.I.LoadCarpenter() );

		// Building masters are loaded for every building in the town data and for all union
		// buildings of the town master before any building is created.
		yield return StartCoroutine( LoadBuildingMaster( Data.userCityBuildingArr.Select( b => b.bId ).ToList(), this ) );
		yield return StartCoroutine( LoadBuildingMaster( Singleton<GlobalDataManager>.I.townMaster.cityBuildingUnionMasterArr.Select( b => b.bId ).ToList(), this ) );
		
		// 街情報を再セット
		yield return StartCoroutine( SetupData() );
		yield return StartCoroutine( SetupFieldModel( Data.regionId ) );
		SetupPathFinding();

		SetupEditMode();

		// UI制御
		SetupUiView();

		// 色の変更
		ChangeColor( GetThemeColor() );

		SetRegulateCamera( false );
		ClearRegulateUI();

		UIPanel panel = fieldPanel.GetComponent<UIPanel>();
		if( panel != null ) {
			panel.Refresh();
		}

		// 拡張カメラの状態復元戻しで必要
		bool cannotASync = false;

		// The first state is chosen by priority: the town-appear tutorial, then the first
		// basement-appear event, then entering the museum, and otherwise the normal
		// TownStateSetup. Any cut-scene resources a state needs are preloaded before that state is
		// created.
		IState nextState = null;
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear() || Singleton<GlobalDataManager>.I.m_Tutorial.IsResetUserTownAppear() ) {
			// 初めてタウンに帰ってくる前のイベント
			nextState = new TownStateAppearEvent( this );
		} 
		else if( TownStateBasementAppear2.IsCanOpen() ) { 
			// 初めて地下に行く前のイベント
			List<string> paths = new List<string>();
			paths.Add( TownStateBasementAppear2.GetCutScenePath() );
			yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( paths, this ) );
			
			nextState = new TownStateBasementAppear2( this );
		}
		else if( Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.MuseumPortal ) {
			// 博物館に入る
			if( Singleton<GlobalDataManager>.I.tutorialMuseumBasementIn ) {
				// 演出カットシーンのリソースを読み込む
				List<string> paths = new List<string>();
				paths.Add( TownStateMuseumSetup.PRE_LOAD_PATH_CUT_SCENE );
				yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( paths, this ) );
			} 

			nextState = new TownStateMuseumSetup( this );
			// Entering the museum always forces the synchronous build.
			cannotASync = true;
		} 
		else {
			nextState = new TownStateSetup( this );
		}

		IsInitialSuppressDsableCharaEventIcon = true;

		// 拡張カメラの状態復元戻しで必要
		cannotASync |= Singleton<TownManager>.I.IsEvolu;
		// Any of the evolution or memory event flags also forces the synchronous path.
		cannotASync |= Singleton<TownManager>.I.IsSecondEvolu;
		cannotASync |= Singleton<TownManager>.I.IsCharaMemoryEvent;

		// Fast load starts SetupASync without waiting and keeps its handle for StopSetupASync, so
		// the first state begins while buildings and citizens are still being created. Otherwise
		// Setup waits for the whole build first.
		if( Singleton<GlobalDataManager>.I.m_Config.isTownFastLoad && !cannotASync ) {
			m_SetupAsyncCoroutine = StartCoroutine( SetupASync( true ) );
		}
		else {
			m_SetupAsyncCoroutine = null;
			m_SetupASyncState = SetupASyncState.None;

			yield return StartCoroutine( SetupASync( false ) );
		}

		// The state is set only after the branch above, so with fast load it runs alongside
		// SetupASync.
		state.SetState( nextState );
	}

	private IEnumerator SetupASync( bool isAsync ) {

		// This list holds the download requests that StopSetupASync cancels, and it is emptied at
		// the start and end of each run.
		m_SetupAsyncDownloadRequestHashList.Clear();
		m_SetupASyncState = SetupASyncState.LoadBuilding;
		yield return StartCoroutine( SetupBuilding() );

		// OUTで建物の表示を許しているので
		if( isAsync && !( state.CurrentState is TownStateSetup ) ) { 
			// On the background path the main menu is shown once the buildings exist, unless
			// TownStateSetup is the current state.
			ScreenInUI( 1.0f, false, true, false, false );
		}
		
		m_SetupASyncState = SetupASyncState.LoadCharacter;
		yield return StartCoroutine( LoadAndCreateCitizenASync() );

		m_SetupAsyncDownloadRequestHashList.Clear();
		m_SetupAsyncCoroutine = null;
		m_SetupASyncState = SetupASyncState.None;

		// The regulate UI is released at the end, except when the appear event state is current.
		if( !IsCurrentStateExitOutRegulateUI() ) {
			OutRegulateUI();
		}
	}

	private bool IsCurrentStateExitOutRegulateUI() {
		IState currentState = state.CurrentState;
		if( currentState == null ) {
			return false;
		}

		// Only AppearEvent returns true; every other state, and having no state, return false.
		StateID stateID = (StateID)currentState.GetID();
		switch( stateID ) {
		case StateID.AppearEvent:
			return true;
		}
		return false;
	}

	private void StopSetupASync() {
		if( m_SetupAsyncCoroutine != null ) {
			// StopAllCoroutines stops every coroutine on this component, not just the setup one,
			// and it is reached only when a background setup is recorded.
			StopAllCoroutines();
			m_SetupAsyncCoroutine = null;
			if( Singleton<ResourceManager>.I.m_IsExec ) {
				// Pending downloads of this setup are cancelled only while the resource manager is
				// executing.
				Singleton<ResourceManager>.I.CancelExec( m_SetupAsyncDownloadRequestHashList );
			}
			m_SetupAsyncDownloadRequestHashList.Clear();
		}
	}

	private IEnumerator SetupBuilding() {

		// 建物情報を入れる
		List<TownModel.BuiltBuildingInfo> buildingList = Data.GetBuiltBuilding( Data.basement );
		// With a positive buildNum, the buildings of the current basement are built in batches of
		// that size. Example: 7 buildings and buildNum 3 give batches starting at 0, 3 and 6, with
		// sizes 3, 3 and 1; the check below shortens the last one.
		if( 0 < Singleton<GlobalDataManager>.I.m_Player.town.buildNum ) {
			for( int i = 0, buildingCount = Singleton<GlobalDataManager>.I.m_Player.town.buildNum; i < buildingList.Count; i += buildingCount ) {
				if( i + buildingCount > buildingList.Count ) {
					buildingCount = buildingList.Count - i;
				}

				yield return StartCoroutine( BulkBuild( buildingList.GetRange( i, buildingCount ), false ) );
			}
		}
		else {
			// Otherwise each entry of userCityBuildingArr is built one at a time, skipping entries
			// whose status is 2.
			foreach( var building in Data.userCityBuildingArr ) {
				if( building.status == 2 ) {
					continue;
				}

				yield return StartCoroutine( Build( building ) );
			}
		}
	}

	private IEnumerator LoadAndCreateCitizenASync() {
		// Existing citizens are removed before new ones are created.
		DestroyAllCitizen();

		//パーティーキャラをロード
		foreach ( var deck in Singleton<GlobalDataManager>.I.m_Player.decks ) {
			// Only the first deck that contains a unit with heroFlag 1 has that unit's model
			// loaded, and the loop stops there.
			var unit = deck.units.Find( (UnitModel.Param o) => { return 1 == o.Card.heroFlag; } );
			if( unit != null ) {
				yield return StartCoroutine( Singleton<CharacterManager>.I.LoadTownCardModel( unit.Card ) );
				break;
			}
		}
		
		List<TownModel.WalkCardInfo> walkCharas = GetWalkCharacters();
		for( int i = 0; i < walkCharas.Count; i++ ) {
			var info = walkCharas[i];
			// Each walker's model finishes loading before its citizen is set up.
			yield return StartCoroutine( Singleton<CharacterManager>.I.LoadTownCardModel( info.card ) );
			SetupCitizen( info );
		}
	}

	private List<TownModel.WalkCardInfo> GetWalkCharacters() {
		var walkCharas = new List<TownModel.WalkCardInfo>();

		// At home, each walk entry is linked to the player's stock card with the same UcId, and
		// that card is written into the entry; entries with no matching card are skipped. Friend
		// towns keep only the entries that already carry a card.
		if( NowPlayingMode == PlayingMode.MyHome ) {
			for( int i = 0; i < Data.walkCardArr.Count; i++ ) {
				var info = Data.walkCardArr[ i ];
				var card = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find( (CardModel.Param o) => { return o.UcId == info.UcId; } );
				if( card != null ) {
					info.card = card;
					walkCharas.Add( info );
				}
			}
		}
		else {
			foreach (var info in Data.walkCardArr) {
				if (info.card != null) {
					walkCharas.Add(info);
				}
			}
		}
		return walkCharas;
	}

	public void SetupUiView() {
		// Types not listed here leave the menus unchanged. Gallery also activates the help item,
		// and MuseumPortal hides the carpenter menu.
		switch( Singleton<GlobalDataManager>.I.m_CurrentBasementType ) {
			case TownModel.BasementType.Floor:
			case TownModel.BasementType.Basement:

				carpenterMenu.gameObject.SetActive( true );
				break;

			case TownModel.BasementType.Gallery:
				carpenterMenu.gameObject.SetActive( true );
				galleryHelpItem.gameObject.SetActive( true );
				break;
			
			case TownModel.BasementType.MuseumPortal:

				carpenterMenu.gameObject.SetActive( false );
				break;
		}
	}

	public IEnumerator SetupTownBase()
	{
		// Missing names in the town data are filled with defaults before any path is built. Region
		// models get all eight defaults, but only when the list is empty.
		if( Data.NeedShipModel() && string.IsNullOrEmpty( Data.shipModel ) )
			Data.shipModel = defaultShipModel;
		
		if( Data.NeedSkyModel() && string.IsNullOrEmpty( Data.skyModel ) )
			Data.skyModel = defaultSkyModel;
		
		if( 0 >= Data.regionModels.Count )
		{
			Data.regionModels.Add( defaultField1Model );
			Data.regionModels.Add( defaultField2Model );
			Data.regionModels.Add( defaultField3Model );
			Data.regionModels.Add( defaultField4Model );
			Data.regionModels.Add( defaultField5Model );
			Data.regionModels.Add( defaultField6Model );
			Data.regionModels.Add( defaultField7Model );
			Data.regionModels.Add( defaultField8Model );
		}
		
		if( string.IsNullOrEmpty( Data.bgmName ) )
			Data.bgmName = defaultBgm;
		
		// The previous sky and ship models and the environment effects are destroyed, so a
		// repeated call does not pile up copies.
		if( null != skyModel )
			Destroy( skyModel );
		skyModel = null;
		
		if( null != shipModel )
			Destroy( shipModel );
		shipModel = null;

		DestroyEnvironmentEffects();

		List<string> paths = new List<string>();

		string skyModelPath = "Town/Prefabs/" + Data.skyModel + ".prefab";
		string shipModelPath = "Town/Prefabs/" + Data.shipModel + ".prefab";

		// 船モデル。地下などには船がない
		if( Data.NeedShipModel() ) {
			paths.Add( shipModelPath );
		}
		if( Data.NeedSkyModel() ) {
			paths.Add( skyModelPath );
		}
		// During the town-appear or go-to-world tutorial, the cut scene is preloaded together with
		// the models.
		if( Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear() || Singleton<GlobalDataManager>.I.m_Tutorial.IsResetUserGoToWorldTutorial() ) {
			// 演出カットシーンのリソースを読み込む
			paths.Add( pathCutScene );
		}

		foreach( TownEnvironmentEffect eff in m_extendData.effects ) {
			paths.Add( AssetModel.Effect.GetAssetPath( eff.effectId ) );
		}

		AssetsModel assets = null;
		// All paths are loaded in one request, and the callback hands back results that are looked
		// up below by the same path strings.
		yield return StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( paths, this, delegate( AssetsModel a ) {
			assets = a;
		} ) );
		
		if( Data.NeedSkyModel() ) {
			// Models are parented to this manager and get a MaterialDisposer, and the ship is also
			// moved to the Stage layer.
			skyModel = (GameObject)Instantiate( assets.results[ skyModelPath ].asset );
			skyModel.transform.parent = transform;
			skyModel.AddComponent<MaterialDisposer>();
		}
		if( Data.NeedShipModel() ) {
			shipModel = (GameObject)Instantiate( assets.results[ shipModelPath ].asset );
			shipModel.transform.parent = transform;
			shipModel.AddComponent<MaterialDisposer>();
			shipModel.layer = LayerMask.NameToLayer( "Stage" );
		}

		Camera uiCamera = Singleton<UIManager>.I.UICamera.camera;
		foreach( TownEnvironmentEffect eff in m_extendData.effects ) {
			EffectController effObj = Singleton<EffectManager>.I.Create( eff.effectId );
			effObj.isManaged = false;

			// Screen effects are parented to the UI camera and placed by treating eff.position as
			// a viewport point. Other effects sit under buildingRoot with eff.position as a local
			// offset. In both cases the angles and scale are local.
			if( eff.screenEffect ) {
				effObj.transform.SetParent( uiCamera.transform, false);
				effObj.transform.position = uiCamera.ViewportToWorldPoint(eff.position);
			} else {
				effObj.transform.SetParent(buildingRoot.transform, false);
				effObj.transform.localPosition = eff.position;
			}
			effObj.transform.localEulerAngles = eff.angles;
			effObj.transform.localScale = eff.scale;

			m_environmentEffects.Add( effObj );
		}
	}

	public IEnumerator SetupData()
	{
		Singleton<CharacterManager>.I.Init();

		// The four move arrows are created once, inactive, under this transform, and reused on
		// later calls.
		if ( null == buildingMoveArrows ) {
			buildingMoveArrows = new GameObject[4];
			for ( int i = 0; i < buildingMoveArrows.Length; ++i ) {
				buildingMoveArrows[i] = Instantiate( arrowPrefab ) as GameObject;
				buildingMoveArrows[i].transform.parent = this.transform;
				buildingMoveArrows[i].transform.position = Vector3.zero;
				buildingMoveArrows[i].SetActive( false );
			}
		}
		ResetArrows();

		// 必須建物。金籠泉とベースは先に作る
		yield return StartCoroutine( BuildHighPriorityBuilding() );
		
		// The menus are opened and then hidden at once, which leaves them open for later
		// ScreenInUI calls to bring back.
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		ScreenOutUI( 0.0f );

		MainCamera.SetDefault();

		// Only a basement value of 3 sets the in-building flag for the camera's edit mode.
		bool editInBuilding = Data.basement == 3;
		MainCamera.SetupEditMode( Vector3.zero, editInBuilding );

		// At home the main menu opens hidden and the visit menu closes. Elsewhere the visit menu
		// opens for the visited user and the main menu closes.
		if( NowPlayingMode == PlayingMode.MyHome ) {

			odekakeMenu.Close();

			MainMenu.Open();
			MainMenu.ScreenOut( 0.0f );
		}
		else {
			odekakeMenu.Open( OdekakeFriendInfo );

			MainMenu.Close();
		}

		// UIに値が入らず、隠れることがあるので初期表示時に更新を掛ける
		RefreshTownInfo();

		// Collisions between the Friend and StageObject layers are turned off and stay off until
		// something turns them back on.
		Physics.IgnoreLayerCollision( LayerMask.NameToLayer( "Friend" ), LayerMask.NameToLayer( "StageObject" ), true );
	}

	private IEnumerator BuildHighPriorityBuilding() {
		// Only base and jewel generator buildings of the current basement are picked; if there are
		// none, nothing is built.
		List<TownModel.BuiltBuildingInfo> buildingList = Data.GetBuiltBuilding( Data.basement );

		var highPriorityBuildingList = new List<TownModel.BuiltBuildingInfo>();
		for( int i = 0; i < buildingList.Count; i++ ) {
			if( IsHighPriorityBuildTarget( buildingList[ i ].bId ) ) {
				highPriorityBuildingList.Add( buildingList[ i ] );
			}
		}

		if( highPriorityBuildingList.Count < 1 ) {
			yield break;
		}

		// These are built as one batch with the flag set to true, ahead of the other buildings
		// that SetupBuilding creates later.
		yield return StartCoroutine( BulkBuild( highPriorityBuildingList, true ) );
	}

	private bool IsHighPriorityBuildTarget( int bid ) {
		return IsBase( bid ) || IsJewelGenerator( bid );
	}

	public void SetupPathFinding()
	{
		// ゲームのみ
		Singleton<PathFindingManager>.I.SetupGridGraph( 2, Singleton<GlobalDataManager>.I.townMaster.fieldXMax, Singleton<GlobalDataManager>.I.townMaster.fieldZMax, false, null );
		// Scan runs right after the grid is configured from the town master's field limits, and
		// Setup calls this after the field model is set up.
		Singleton<PathFindingManager>.I.Scan();
	}

	// HOMEに帰った時に、最新の情報を取ってくる
	public void RefreshTownInfo()
	{
		Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

		carpenterMenu.Refresh();
	}
	
	public void SyncCardInfo( CardModel.Param card )
	{
		// 持ってるカード
		int idx = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex( ( CardModel.Param o ) => { return o.UcId == card.UcId; } );
		// The stock card with the same UcId is replaced; an unknown card leaves the stock
		// unchanged.
		if( idx != -1 ) {
			Singleton<GlobalDataManager>.I.m_Player.stockCards[ idx ] = card;
		}

		// デッキに入ってるカード
		foreach( var deck in Singleton<GlobalDataManager>.I.m_Player.decks ) {
			// FindIndex takes only the first matching unit in each deck.
			idx = deck.units.FindIndex( ( UnitModel.Param o ) => { return o.Card.UcId == card.UcId; } );
			if( idx != -1 ) {
				// レベル≒あにメMAX≒主人公の場合の、拡張情報をリプレイバトルから引継ぐ
				if (CheckExtedData(deck.units[idx].Card, card))
				{
					// When CheckExtedData returns true, the old card's extendData is saved and
					// moved onto the new card after the swap.
					CardModel.Param.ExtendData extendData = deck.units[idx].Card.extendData;
					deck.units[idx].Card = card;
	
					deck.units[idx].Card.extendData = extendData;
				}
				else
				{
					deck.units[idx].Card = card;
				}
			}
		}

		// 散歩しているカード
		foreach( var walkChara in walkCharas ) {
			// Walking characters follow the same replacement rule as deck units.
			if( walkChara.Card.UcId == card.UcId ) {

				// レベル≒あにメMAX≒主人公の場合の、拡張情報をリプレイバトルから引継ぐ
				if (CheckExtedData(walkChara.Card, card))
				{
					CardModel.Param.ExtendData extendData = walkChara.Card.extendData;
					walkChara.Card = card;
	
					walkChara.Card.extendData = extendData;
				}
				else
				{
					walkChara.Card = card;
				}
			}
		}
	}
}
