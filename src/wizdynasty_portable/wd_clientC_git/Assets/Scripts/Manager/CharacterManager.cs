/*
 * Loads character assets for different screens. Each loader first runs the card and weapon data
 * coroutines for its unit or card, then gathers asset paths (model, weapon model, motions, voices,
 * icons, effects) into one list, and passes that list to a single ResourceManager.LoadAsync call
 * whose owner is this manager or a supplied owner. Nested steps are chained with yield return
 * StartCoroutine, so each step waits for the one before it, and paths are built from the card only
 * after its data coroutines have finished. The scene value passed to GetModelPath (Portal, Area,
 * InGame, Evolu, Town, Gacha) picks the model variant for each screen. The Request methods start
 * gacha coroutines without handing them back, and results reach the caller only through the
 * onComplete callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class CharacterManager : Singleton<CharacterManager>
{
	//　四神スキルUnit用ロード
	public IEnumerator LoadUnitForFourStarMenu(UnitModel.Param unit)
	{
		// The default-data coroutine must finish before ExtendDataId is read below, because the
		// extend-data load is chosen from the card as it stands after that step.
		yield return StartCoroutine(LoadCardDefaultData(unit.Card));

		if(0 < unit.Card.ExtendDataId)
		{
			yield return StartCoroutine(LoadCardExtendData(unit.Card));
		}

		// A styleId of zero or less skips the weapon extend data; only positive ids load it.
		if(0 < unit.Weapon.styleId)
		{
			yield return StartCoroutine(LoadWeaponExtendData(unit.Weapon));
		}

		// Everything collected here goes into one LoadAsync batch at the end, instead of one
		// request per asset.
		var paths = new List<string>();
		paths.Add(CardModel.Param.GetModelPath(unit.Card.GetModelId(), CardModel.Param.JobStyleScene.Portal));
		paths.Add(WeaponModel.GetModelPath(unit.Weapon.appearanceId));
		// A double-sword card needs a second weapon model, requested through the extra true
		// argument, so such a unit adds two weapon paths instead of one.
		if(unit.Card.WeaponType == Refer.WeaponType.DoubleSword){
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.appearanceId, true));
		}

		// Voice assets are requested only when the config flag is on; otherwise the batch holds
		// only model and motion paths.
		if(Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad)
		{
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet1));//ポータル用voice（挨拶）

			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.SelfIntro));//四神報告画面です

			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.EventVoice));//四神になった時のボイス
		}


		// Portal-lobby motions are used here, the same set as the lobby loader below.
		paths.AddRange(unit.GetMotionPathsPortalLobby());

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	// ロビー用のUnitロード
	public IEnumerator LoadUnitForPortalLobby(UnitModel.Param unit)
	{
		// Same order as the four-star loader: card default data, then extend data, then weapon
		// extend data, each awaited in turn.
		yield return StartCoroutine(LoadCardDefaultData(unit.Card));

		if(0 < unit.Card.ExtendDataId){
			yield return StartCoroutine(LoadCardExtendData(unit.Card));
		}

		if(0 < unit.Weapon.styleId){
			yield return StartCoroutine(LoadWeaponExtendData(unit.Weapon));
		}
		var paths = new List<string>();

		paths.Add(CardModel.Param.GetModelPath(unit.Card.GetModelId(), CardModel.Param.JobStyleScene.Portal));

		paths.Add(WeaponModel.GetModelPath(unit.Weapon.appearanceId));
		if(unit.Card.WeaponType == Refer.WeaponType.DoubleSword){
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.appearanceId, true));
		}
		// The lobby asks for seven voice types (Greet1 to Greet5, Happy, Sad), where the four-star
		// loader asks for three.
		if(Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad)
		{
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet1));//ポータル用voice
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet2));//ポータル用voice
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet3));//ポータル用voice
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet4));//ポータル用voice
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet5));//ポータル用voice
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Happy));//ポータル用voice
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Sad));//ポータル用voice
		}

		paths.AddRange(unit.GetMotionPathsPortalLobby());

		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this));
	}

	/// <summary>
	/// Like the lobby loader, but it uses the Area model variant and room motions, and adds sound
	/// effects, weapon effects and an optional run effect. The caller can name the asset owner.
	/// </summary>
	public IEnumerator LoadUnitForPortalRoom(UnitModel.Param unit, UnityEngine.Object owner = null)
	{
		yield return StartCoroutine(LoadCardDefaultData(unit.Card));

		if(0 < unit.Card.ExtendDataId){
			yield return StartCoroutine(LoadCardExtendData(unit.Card));
		}

		if(0 < unit.Weapon.styleId){
			yield return StartCoroutine(LoadWeaponExtendData(unit.Weapon));
		}

		var paths = new List<string>();

		paths.Add(CardModel.Param.GetModelPath(unit.Card.GetModelId(), CardModel.Param.JobStyleScene.Area));
		paths.Add(WeaponModel.GetModelPath(unit.Weapon.appearanceId));
		if(unit.Card.WeaponType == Refer.WeaponType.DoubleSword){
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.appearanceId, true));
		}

		if(Singleton<GlobalDataManager>.I.m_Config.IsSEAssetLoad)
		{
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet1));//ポータル用voice
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet2));//ポータル用voice
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet3));//ポータル用voice
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet4));//ポータル用voice
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Greet5));//ポータル用voice
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Happy));//ポータル用voice
			paths.Add(SoundManager.GetAssetVoicePath(unit.Card.cardId, SoundManager.VoiceType.Sad));//ポータル用voice
		}

		// The paths below extend the lobby set: room motions, filtered sound effects and weapon
		// effect assets.
		paths.AddRange(unit.GetMotionPathsPortalRoom());

		paths.AddRange(GetSEListForPortalRoom(unit));
		paths.AddRange(GetEffectPaths(unit));

		// extendData is checked for null first, since it may be missing when ExtendDataId was zero
		// and no extend data was loaded; a runEffect of zero or less adds nothing.
		if(unit.Card.extendData != null && 0 < unit.Card.extendData.runEffect)
		{
			paths.Add(AssetModel.Effect.GetAssetPath(unit.Card.extendData.runEffect));
		}

		// When owner is null, this manager owns the loaded assets, so existing callers that pass
		// no owner behave like the other loaders.
		yield return StartCoroutine(ResourceManager.I.LoadAsync (paths, owner != null ? owner : this));
	}

	/// <summary>
	/// Returns asset paths for the unit's sound effects. The array is empty when SoundManager is
	/// not valid or when no entry matches the regex.
	/// </summary>
	private string[] GetSEListForPortalRoom(UnitModel.Param unit){
		var result = new List<string>();

		if(!SoundManager.IsValid()){ return result.ToArray(); }

		var list = new List<string>();

		// GetSePath fills the list passed in; the 0 argument is passed as it stands.
		unit.GetSePath(list, 0);

		for(int i=0; i<list.Count; ++i)
		{
			// An entry is converted to an asset path only when GetExclusionRegex matches it. For
			// example, from three SE names where one matches, the result holds one path.
			if(SoundManager.I.GetExclusionRegex.IsMatch(list[i]))
			{
				result.Add(AssetModel.Sound.GetAssetPath(list[i]));
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// Turns the weapon's effect ids into effect asset paths, in the same order. A null Weapon
	/// gives an empty list.
	/// </summary>
	private List<string> GetEffectPaths(UnitModel.Param unit)
	{
		var result = new List<string>();

		var idList = new List<int>();

		if(unit.Weapon != null){
			idList.AddRange(unit.Weapon.GetEffectIds());
		}

		for(int i=0; i<idList.Count; ++i)
		{
			result.Add(AssetModel.Effect.GetAssetPath(idList[i]));
		}

		return result;
	}

	// インゲームで使用するデッキのユニットとヘルパーのUnit情報、モデルを取ってくる
	public IEnumerator LoadAsyncUnit()
	{
		// All player units share one path list, so the whole deck loads in a single LoadAsync
		// after every unit's data is ready.
		var paths = new List<string>();

		foreach(var unit in InGameManager.I.GetPlayerUnits())
		{
			yield return StartCoroutine(LoadCardDefaultData(unit.Card));
			// Default data is loaded twice per card, the second time with weaponSubId as the extra
			// argument, so data for the sub-weapon form is present too.
			yield return StartCoroutine(LoadCardDefaultData(unit.Card, unit.Card.weaponSubId));
			paths.AddRange(CreatePaths(unit));
		}

		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this));
	}

	// インゲームで使用する四体分のUnit情報、モデルを取ってくる
	public IEnumerator LoadAsyncPortalUnit()
	{
		// Carrying style change data is loaded first, one id at a time, and only while
		// InGameManager exists; without it, the unit loads still run.
		if(InGameManager.IsValid())
		{
			for(int i=0; i<InGameManager.I.CarryingStyleChangeIds.Count; ++i)
			{
				var id = InGameManager.I.CarryingStyleChangeIds[i];

				yield return StartCoroutine( LoadCarryingStyleChangeDefaultData(id) );
			}
		}

		var paths = new List<string>();

		// ClientList may hold null slots, which are skipped, so a party with empty seats still
		// loads the clients that are present.
		foreach(var info in CoopManager.I.ClientList)
		{
			if(info == null)
			{
				continue;
			}

			var unit = info.UnitParam;
			var card = info.UnitParam.Card;

			if(InGameManager.IsValid())
			{
				// Party info is recorded per client by userId, with UcId cast to int, before that
				// client's assets are loaded.
				InGameManager.I.SetCoopPartyInfo(info.userId, (int)info.card.UcId);
			}
			yield return StartCoroutine(LoadCardDefaultData(card));
			yield return StartCoroutine(LoadCardDefaultData(card, card.weaponSubId));

			if(0 < card.ExtendDataId){
				yield return StartCoroutine(LoadCardExtendData(card));
			}

			if(0 < info.UnitParam.Weapon.styleId){
				yield return StartCoroutine(LoadWeaponExtendData(info.UnitParam.Weapon));
			}

			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));

			paths.Add(CardModel.Param.GetModelPath(card.GetModelId(), CardModel.Param.JobStyleScene.InGame));

			paths.Add(WeaponModel.GetModelPath(info.UnitParam.Weapon.appearanceId));
			// Here the double-sword check reads the equipped weapon's WeaponType, while the other
			// loaders read the card's WeaponType.
			if(info.UnitParam.Weapon.WeaponType == Refer.WeaponType.DoubleSword){
				paths.Add(WeaponModel.GetModelPath(info.UnitParam.Weapon.appearanceId, true));
			}

			// Motions for sub type 0 are always added; the sub-type motions below are added only
			// when the card has a valid weapon sub type.
			paths.AddRange(unit.GetMotionPathInGame(0));
			paths.AddRange(unit.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.InGame, 0));

			if(!card.IsInvalidWeaponSubType)
			{
				// キャリー変身後の武器モーション
				paths.AddRange(unit.GetMotionPathInGame(card.WeaponSubType));
				paths.AddRange(unit.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.InGame, card.WeaponSubType));
			}


			var weapon = info.UnitParam.Weapon;
			paths.AddRange(weapon.GetMotionPathInGame());

			// GetVoicePaths receives the shared list, so voice paths for every client end up in
			// the same batch.
			GetVoicePaths(paths, card, true);
		}

		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this));
	}

	/// <summary>
	/// Same flow as the portal loader, but each client carries several UnitParams, and every unit
	/// in that list is loaded.
	/// </summary>
	public IEnumerator LoadAsyncCoop2pUnit()
	{
		if(InGameManager.IsValid())
		{
			for(int i=0; i<InGameManager.I.CarryingStyleChangeIds.Count; ++i)
			{
				var id = InGameManager.I.CarryingStyleChangeIds[i];

				yield return StartCoroutine( LoadCarryingStyleChangeDefaultData(id) );
			}
		}

		var paths = new List<string>();

		foreach(var info in CoopManager.I.ClientList)
		{
			if(info == null)
			{
				continue;
			}

			if(InGameManager.IsValid())
			{	// 連携数をセットしておく
				// Party info takes the UcId of the first unit, so UnitParams must not be empty
				// here, or the index access throws.
				InGameManager.I.SetCoopPartyInfo(info.userId, (int)info.UnitParams[0].Card.UcId);
			}

			foreach(var unit in info.UnitParams)
			{
				var card = unit.Card;
				yield return StartCoroutine(LoadCardDefaultData(card));
				yield return StartCoroutine(LoadCardDefaultData(card, card.weaponSubId));

				if(0 < card.ExtendDataId){
					yield return StartCoroutine(LoadCardExtendData(card));
					// SetupCarryingStyleChangeExtendData runs only after extend data has loaded,
					// so cards with ExtendDataId of zero or less skip it.
					unit.Card.SetupCarryingStyleChangeExtendData();
				}

				if(0 < unit.Weapon.styleId){
					yield return StartCoroutine(LoadWeaponExtendData(unit.Weapon));
				}

				paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
				paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));

				paths.Add(CardModel.Param.GetModelPath(card.GetModelId(), CardModel.Param.JobStyleScene.InGame));

				paths.Add(WeaponModel.GetModelPath(unit.Weapon.appearanceId));
				if(unit.Card.WeaponType == Refer.WeaponType.DoubleSword){
					paths.Add(WeaponModel.GetModelPath(unit.Weapon.appearanceId, true));
				}

				paths.AddRange(unit.GetMotionPathInGame(0));
				paths.AddRange(unit.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.InGame, 0));

				if(!card.IsInvalidWeaponSubType)
				{
					// キャリー変身後の武器モーション
					paths.AddRange(unit.GetMotionPathInGame(card.WeaponSubType));
					paths.AddRange(unit.GetMotionEmotionPaths(CardModel.Param.JobStyleScene.InGame, card.WeaponSubType));
				}


				var weapon = unit.Weapon;
				paths.AddRange(weapon.GetMotionPathInGame());

				GetVoicePaths(paths, card, true);
			}
		}

		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this));
	}

	// Portal時　合流後にプレイヤーとゲストのデータを取ってくる

	public IEnumerator LoadJoinCardModels(List<CardModel.Param> cards, Action onComplete = null)
	{
		var paths = new List<string>();
		foreach(var card in cards)
		{
			yield return StartCoroutine(LoadCardDefaultData(card));

			if(0 < card.ExtendDataId){
				yield return StartCoroutine(LoadCardExtendData(card));
			}

			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));

			paths.Add(CardModel.Param.GetModelPath(card.GetModelId(), CardModel.Param.JobStyleScene.Portal));

			var defaultWeapon = WeaponModel.GetDefaultWeapon(card.WeaponType);
			paths.Add(WeaponModel.GetModelPath(defaultWeapon.appearanceId));
			if(defaultWeapon.WeaponType == Refer.WeaponType.DoubleSword){
				paths.Add(WeaponModel.GetModelPath(defaultWeapon.appearanceId, true));
			}

			paths.AddRange(card.GetMotionPathsJoin());
		}
		// The lambda ignores the LoadAsync result and only calls onComplete, which may be null.
		yield return StartCoroutine(ResourceManager.I.LoadAsync (paths, this, (r)=>{
			if(onComplete != null){ onComplete(); }
		} ));
	}

	// Portal時　転生後にプレイヤーのデータを取ってくる
	public IEnumerator LoadEvolCardModels(List<CardModel.Param> cards, Action onComplete = null)
	{
		var paths = new List<string>();
		foreach(var card in cards)
		{
			yield return StartCoroutine(LoadCardDefaultData(card));

			if(0 < card.ExtendDataId){
				yield return StartCoroutine(LoadCardExtendData(card));
			}

			paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
			paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));

			paths.Add(CardModel.Param.GetModelPath(card.GetModelId(), CardModel.Param.JobStyleScene.Evolu));

			var defaultWeapon = WeaponModel.GetDefaultWeapon(card.WeaponType);
			paths.Add(WeaponModel.GetModelPath(defaultWeapon.appearanceId));
			if(defaultWeapon.WeaponType == Refer.WeaponType.DoubleSword){
				paths.Add(WeaponModel.GetModelPath(defaultWeapon.appearanceId, true));
			}
			paths.AddRange(SoundManager.GetAssetVoicePaths(card.cardId));
		}
		yield return StartCoroutine(ResourceManager.I.LoadAsync (paths, this, (r)=>{
			if(onComplete != null){ onComplete(); }
		} ));
	}
	// 街で使うcardモデルの取ってくる
	public IEnumerator LoadTownCardModel(CardModel.Param card, System.Action onComplete = null, TownManager townManager = null)
	{
		// townManager is passed to both data coroutines, and 0 is the second argument to the
		// default-data load.
		var tm = townManager;
		yield return StartCoroutine(LoadCardDefaultData(card, 0, tm));

		if(0 < card.ExtendDataId)
		{
			yield return StartCoroutine(LoadCardExtendData(card, townManager));
		}

		List<string> paths = GetTownCardModelAssetPathList(card);

		// When a town manager is given, it is told about the paths before the load starts, so it
		// can track the same requests.
		if(townManager != null)
		{
			townManager.AddSetupAsyncDownloadRequestHashList(paths);
		}

		yield return StartCoroutine(ResourceManager.I.LoadAsync (paths, this, (r)=>{
			if(onComplete != null){ onComplete(); }
		} ));
	}

	/// <summary>
	/// Builds the town asset list: icon, icon mask, Town model, town motions, emotion motions and
	/// six voice types.
	/// </summary>
	private List<string> GetTownCardModelAssetPathList(CardModel.Param card)
	{
		var paths = new List<string>();

		paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, card.cardId));
		paths.Add(CardModel.Param.GetIconMaskPath(card.cardId));

		paths.Add(CardModel.Param.GetModelPath(card.GetModelId(), CardModel.Param.JobStyleScene.Town));

		var tmp = card.GetMotionPathsForTown();

		// Motion paths are added only if they are not already present. A path returned by both
		// motion calls therefore appears once.
		foreach(var p in tmp)
		{
			if(paths.Contains(p) == false)
			{
				paths.Add(p);
			}
		}

		tmp = card.GetMotionTownEmotionPaths(CardModel.Param.JobStyleScene.Town, 0);

		foreach(var p in tmp)
		{
			if(paths.Contains(p) == false)
			{
				paths.Add(p);
			}
		}

		// The voice paths are added without the duplicate check used for motions.
		paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet1));
		paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet2));
		paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet3));
		paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet4));
		paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Greet5));
		paths.Add(SoundManager.GetAssetVoicePath(card.cardId, SoundManager.VoiceType.Happy));
		return paths;
	}

	/// <summary>
	/// Only player gets its data loaded; evolution_card's motion paths are read as it stands.
	/// </summary>
	public IEnumerator LoadEvolutionMotion(CardModel.Param player, CardModel.Param evolution_card)
	{
		yield return StartCoroutine(LoadCardDefaultData(player));
		if(0 < player.ExtendDataId){
			yield return StartCoroutine(LoadCardExtendData(player));
		}

		var paths = new List<string>();
		paths.AddRange(player.GetMotionPathsForEvolutionPlayer());
		paths.AddRange(evolution_card.GetMotionPathsForEvolution());

		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this));
	}

	//　二次転生緊急ミッション
	public IEnumerator LoadSecondEvolvMotion(CardModel.Param evolCard)
	{
		yield return StartCoroutine(LoadCardDefaultData(evolCard));
		if(0 < evolCard.ExtendDataId){
			yield return StartCoroutine(LoadCardExtendData(evolCard));
		}

		var paths = new List<string>();
		paths.AddRange(evolCard.GetMotionPathsForSecondEvolution());

		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this));
	}

	//　JOBチェンジ
	public IEnumerator LoadAdvancedJobMotion(CardModel.Param evolCard)
	{
		// Only the start and loop motions at index 0 for the Evolu scene are requested, each
		// resolved through GetPlayerAnimationPath.
		var paths = new List<string>();
		yield return StartCoroutine(LoadCardDefaultData(evolCard));
		if(0 < evolCard.ExtendDataId){
			yield return StartCoroutine(LoadCardExtendData(evolCard));
		}
		paths.Add(GetPlayerAnimationPath( evolCard.GetAdvancedJobStartMotion(0, CardModel.Param.JobStyleScene.Evolu ) ));
		paths.Add(GetPlayerAnimationPath( evolCard.GetAdvancedJobLoopMotion(0, CardModel.Param.JobStyleScene.Evolu ) ));


		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this));
	}

	// ガチャで全キャラを表示するためのロード処理
	public void RequestLoadGachaAllChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		// The coroutine is started and not returned, so the caller learns of completion only
		// through onComplete.
		StartCoroutine(LoadGachaAllChara(gacha, onComplete));
	}

	/// <summary>
	/// Loads previews for every card advertised across all gacha masters. The bust image path is
	/// the duplicate key, so each card id gets its model, weapon, data and motions only once.
	/// </summary>
	public IEnumerator LoadGachaAllChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		var paths = new List<string>();

		foreach(var gm in gacha.gachaMasterList)
		{
			foreach(var c in gm.cardAds)
			{
				var p = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, c.cId);
				// For example, two ads with the same cId: the first adds bust, model, weapon and
				// motions and builds c.card; the second skips this block, keeps its own c.card,
				// and adds only its Appear voice.
				if(!paths.Contains(p))
				{
					paths.Add( p );

					paths.Add(CardModel.Param.GetModelPath(c.cId, CardModel.Param.JobStyleScene.Gacha));
					var defaultWeapon = WeaponModel.GetDefaultWeapon(c.WeaponType());
					paths.Add(WeaponModel.GetModelPath(defaultWeapon.appearanceId));
					if(defaultWeapon.WeaponType == Refer.WeaponType.DoubleSword){
						paths.Add(WeaponModel.GetModelPath(defaultWeapon.appearanceId, true));
					}

					// A fresh CardModel.Param is built from the ad's fields, because the data
					// coroutines and motion lookup work on a card, not on the ad.
					c.card = new CardModel.Param();
					c.card.cardId = c.cId;
					c.card.weaponClass = c.weaponClass;
					c.card.weaponSubId = c.weaponSubId;
					c.card.motionType = c.motionType;
					c.card.motionSubType = c.motionSubType;
					c.card.advancedJobInfo = c.advancedJobInfo;

					yield return StartCoroutine(LoadCardDefaultData(c.card));

					// Unlike the other loaders, any non-zero ExtendDataId triggers the extend-data
					// load here, not only a positive one.
					if(c.card.ExtendDataId != 0){
						yield return StartCoroutine(LoadCardExtendData(c.card));
					}

					paths.AddRange(c.card.GetMotionPathsGachaPreview());
				}

				// The Appear voice is added for every ad, repeats included, so the same voice path
				// can occur more than once in the batch.
				paths.Add(SoundManager.GetAssetVoicePath(c.cId, SoundManager.VoiceType.Appear));
			}
		}

		yield return StartCoroutine(ResourceManager.I.LoadAsync (paths, this, onComplete));
	}

	public void RequestLoadGachaFirstChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		StartCoroutine(LoadGachaFirstChara(gacha, onComplete));
	}

	/// <summary>
	/// Loads only the first advertised card of each gacha master; masters with no ads add nothing.
	/// </summary>
	public IEnumerator LoadGachaFirstChara(GachaInfoModel.Param gacha, System.Action<AssetsModel> onComplete)
	{
		var paths = new List<string>();

		foreach(var gm in gacha.gachaMasterList)
		{
			if(gm.cardAds.Count > 0)
			{
				var c = gm.cardAds[0];

				// c.card is rebuilt and its data loaded before the duplicate check, so the first
				// ad of every master gets a card even when its image path is already listed.
				c.card = new CardModel.Param();
				c.card.cardId = c.cId;
				c.card.weaponClass = c.weaponClass;
				c.card.weaponSubId = c.weaponSubId;
				c.card.motionType = c.motionType;
				c.card.motionSubType = c.motionSubType;
				c.card.advancedJobInfo = c.advancedJobInfo;

				yield return StartCoroutine(LoadCardDefaultData(c.card));

				if(0 < c.card.ExtendDataId){
					yield return StartCoroutine(LoadCardExtendData(c.card));
				}

				var p = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, c.cId);
				// Only bust image and Gacha model are deduplicated; unlike the all-character
				// loader, no weapon or motion paths are added.
				if(!paths.Contains(p))
				{
					paths.Add( p );
					paths.Add(CardModel.Param.GetModelPath(c.cId, CardModel.Param.JobStyleScene.Gacha));
				}

				paths.Add(SoundManager.GetAssetVoicePath(c.cId, SoundManager.VoiceType.Appear));
			}
		}

		yield return StartCoroutine(ResourceManager.I.LoadAsync (paths, this, onComplete));
	}

	// ガチャでのキャラ表示用ロード
	public void RequestLoadGachaChara(GachaMaster.CardAd card, System.Action<AssetsModel> onComplete)
	{
		StartCoroutine(LoadGachaChara(card, onComplete));
	}

	/// <summary>
	/// Builds c.card from the ad's fields, then loads its data and the bust image, Gacha model and
	/// Appear voice for that one ad.
	/// </summary>
	public IEnumerator LoadGachaChara(GachaMaster.CardAd c, System.Action<AssetsModel> onComplete)
	{
		c.card = new CardModel.Param();
		c.card.cardId = c.cId;
		c.card.weaponClass = c.weaponClass;
		c.card.weaponSubId = c.weaponSubId;
		c.card.motionType = c.motionType;
		c.card.motionSubType = c.motionSubType;
		c.card.advancedJobInfo = c.advancedJobInfo;

		yield return StartCoroutine(LoadCardDefaultData(c.card));

		if(0 < c.card.ExtendDataId){
			yield return StartCoroutine(LoadCardExtendData(c.card));
		}

		var paths = new List<string>();
		paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, c.cId) );
		paths.Add( CardModel.Param.GetModelPath(c.cId,CardModel.Param.JobStyleScene.Gacha) );

		paths.Add(SoundManager.GetAssetVoicePath(c.cId, SoundManager.VoiceType.Appear));


		yield return StartCoroutine(ResourceManager.I.LoadAsync (paths, this, onComplete));
	}

	// 投票でのキャラ表示用ロード
	public IEnumerator LoadVoteChara(CardModel.Param c, System.Action<AssetsModel> onComplete)
	{
		// The card is used directly, so its own fields feed the data loads; paths use c.cId.
		yield return StartCoroutine(LoadCardDefaultData(c));

		if(0 < c.ExtendDataId){
			yield return StartCoroutine(LoadCardExtendData(c));
		}

		var paths = new List<string>();
		paths.Add( CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, c.cId) );
		paths.Add( CardModel.Param.GetModelPath(c.cId,CardModel.Param.JobStyleScene.Gacha) );

		paths.Add(SoundManager.GetAssetVoicePath(c.cId, SoundManager.VoiceType.Appear));

		yield return StartCoroutine(ResourceManager.I.LoadAsync (paths, this, onComplete));
	}

	// 投票屋さんの1位使キャラ表示用ロード
	public IEnumerator LoadVoteTopChara(CardModel.Param c, System.Action<AssetsModel> onComplete)
	{
		// No bust image is loaded here, and the voice is Greet1 rather than Appear.
		yield return StartCoroutine(LoadCardDefaultData(c));

		if(0 < c.ExtendDataId){
			yield return StartCoroutine(LoadCardExtendData(c));
		}

		var paths = new List<string>();
		paths.Add( CardModel.Param.GetModelPath(c.cId, CardModel.Param.JobStyleScene.Gacha) );
		paths.Add(SoundManager.GetAssetVoicePath(c.cId, SoundManager.VoiceType.Greet1));

		yield return StartCoroutine(ResourceManager.I.LoadAsync (paths, this, onComplete));
	}

	public IEnumerator LoadCarpenter()
	{
		var paths = new List<string>();

		// 80 is the fallback model id, replaced only by a positive townCarpenterModelId from the
		// player's town data.
		int id = 80;

		if (0 < Singleton<GlobalDataManager>.I.m_Player.town.townCarpenterModelId)
		{
			id = Singleton<GlobalDataManager>.I.m_Player.town.townCarpenterModelId;
		}

		paths.Add(AssetModel.Monster.GetAssetPath(id));
		// The monster animations load through their own coroutine before the model path list is
		// loaded.
		yield return StartCoroutine(LoadAsyncMonsterAnimations(id));

		yield return StartCoroutine(ResourceManager.I.LoadAsync(paths, this));
	}
}
