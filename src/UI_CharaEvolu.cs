/*
 * Shows the evolution effect for the card whose id TownManager holds, and returns to town on a
 * tap. Open starts a coroutine that requests that card's details from the server, polls each frame
 * until they arrive, then picks the legend, solo evol or normal path. Each path destroys any
 * previous effect, stops the BGM, and loads card models, prefabs, textures and its effect prefab.
 * It then loads motions, instantiates the effect and plays the jingle. On an error response no
 * effect is built, yet the tap is still hooked and onComplete still gets true; OnDestroy unhooks
 * the tap and destroys the effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UI_CharaEvolu : UIController
{
	private GameObject evolObj;

	public override void Open(Action<bool> onComplete)
	{
		// Returns at once; onComplete is called from the coroutine after the effect is set up.
		StartCoroutine(OpenImpl(onComplete));
	}


	private IEnumerator OpenImpl(Action<bool> onComplete)
	{
		//-----------------------------------------
		//進化元カード
		//-----------------------------------------
		var charaCard = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => { return o.cardId == Singleton<TownManager>.I.EvoluCardId; });


		//------------------
		//カード情報の取得
		//------------------
		DeckUserCardDetailModel detail = null;
		
		//リクエスト
		DeckUserCardDetailSendParam sendParam = new DeckUserCardDetailSendParam()
		{
			ucId = charaCard.ucId
		};
		
		// The request is keyed by the ucId of the stock card whose cardId equals EvoluCardId.
		Singleton<NetworkManager>.I.Request<DeckUserCardDetailSendParam, DeckUserCardDetailModel>(
			DeckUserCardDetailModel.URL, sendParam,
			
			(DeckUserCardDetailModel ret)=>{
			detail = ret;
		});
		
		// detail is set only by the response callback, so this waits one frame at a time until it
		// arrives.
		while (detail == null)
		{
			yield return 0;
		}
		
		//失敗＝進化・超進化のできないカードを指定されている
		if (App.Network.Error.None == detail.Error)
		{
			//レジェンド
			if (detail.result.cardDetail.isLegend == 1)
			{
				// A legend card takes this path even when its direction type is SoloEvol, since
				// isLegend is tested first.
				yield return StartCoroutine(OpenLegendImpl(detail.result.cardDetail));
			}
			//ソロエボルのみ進化provilegeを使って初回進化する場合
			else if (detail.result.cardDetail.FiendEvolveDirectionType == CardModel.FriendEvolDirectionType.SoloEvol){
				// Reached for a non-legend card whose FiendEvolveDirectionType is SoloEvol; all
				// other cards take the normal path.
				yield return StartCoroutine(OpenChronicleZeroImpl());
			}
			//通常
			else
			{
				yield return StartCoroutine(OpenNormalImp());
			}

		}

		//-----------------
		//進化演出のタップでシーン遷移
		//-----------------
		Gesture.onShortTapE += OnShortTap;
		
		
		//処理終了
		Util.SafeInvoke(onComplete, true);
	}

	private IEnumerator OpenLegendImpl(DeckUserCardDetailModel.CardDetail detail)
	{
		//面倒なので破棄して作り直し
		if (null != evolObj){
			// evolObj is a GameObject, so this destroys the previous effect itself; every path
			// does this before building a new one.
			Destroy(evolObj.gameObject);
		}
		evolObj = null;

		//-----------------------------
		//BGMの停止
		//-----------------------------
		Singleton<SoundManager>.I.StopBGM(0);

		//-----------------------------
		//キャラカードモデルのロード
		//-----------------------------
		var playerCard = Singleton<GlobalDataManager>.I.m_Player.GetHeroUnit(1).Card;
		// Hero unit 1 gives the player card and unit 2 the heroine; together with the evolving
		// card, all three models are loaded.
		var heroineCard = Singleton<GlobalDataManager>.I.m_Player.GetHeroUnit(2).Card;
		var charaCard = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => { return o.cardId == Singleton<TownManager>.I.EvoluCardId; });

		var charaCards = new List<CardModel.Param>(){ playerCard, heroineCard, charaCard};
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadEvolCardModels(charaCards));

		//-----------------------------
		//キャラのロード
		//-----------------------------
		string frameTexturePath = CardModel.Param.GetEvolFrameImagePath(Singleton<TownManager>.I.EvoluRarity);
		// A frameType from the server replaces the rarity-based frame; for example, frameType "2"
		// gives "Card/frame/evol2.png".
		if (!string.IsNullOrEmpty(detail.frameType))
		{
			frameTexturePath = string.Format("Card/frame/evol{0}.png", detail.frameType);
		}

		var playerPrefab = Singleton<CharacterManager>.I.LoadPlayerPrefab(playerCard.GetModelId(), CardModel.Param.JobStyleScene.Evolu) as GameObject;
		var heroinePrefab = Singleton<CharacterManager>.I.LoadPlayerPrefab(heroineCard.GetModelId(), CardModel.Param.JobStyleScene.Evolu) as GameObject;
		var charaPrefab = Singleton<CharacterManager>.I.LoadPlayerPrefab(charaCard.GetModelId(), CardModel.Param.JobStyleScene.Evolu) as GameObject;
		string charaTexturePath = charaCard.GetImagePath(CardModel.Param.ImageKind.Evol);
		
		//-----------------------------
		//本体部分のロード
		//-----------------------------
		string evolPath = "OutGame/CharaEvolu/CharaEvolu_Meisei.prefab";
		// The first three paths are later read back from the results by these same strings, so
		// they must stay the same variables. The fixed animation paths are only loaded here.
		var paths = new System.Collections.Generic.List<string>();
		paths.Add(charaTexturePath);
		paths.Add(frameTexturePath);
		paths.Add(evolPath);
		
		//----------
		//アニメーション
		//----------
		paths.Add("Character/Animations/Player/anm_01000010_s_hero.anim");
		paths.Add("Character/Animations/Player/anm_01000010_l_hero.anim");
		paths.Add("Character/Animations/Player/anm_02000010_s_iris.anim");
		paths.Add("Character/Animations/Player/anm_02000010_l_iris.anim");
		paths.Add("Character/Animations/Player/anm_01000010_s.anim");
		paths.Add("Character/Animations/Player/anm_01000010_l.anim");
		paths.Add("Character/Animations/Player/anm_02000010_s.anim");
		paths.Add("Character/Animations/Player/anm_02000010_l.anim");

		AssetsModel assets = null;
		// assets is set by the callback, and the yield waits for the load coroutine before any
		// result is read.
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (AssetsModel a) => {
			assets = a;
		}, true, false, true));
		
		//ここからの読み込みは確定でこの要素を使用する場合のみ
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadEvolutionMotion(playerCard, charaCard));
		
		//テクスチャ
		Texture charaTexture = assets.results[charaTexturePath].asset as Texture;
		Texture frameTexture = assets.results[frameTexturePath].asset as Texture;
		
		//演出
		evolObj = GameObject.Instantiate(assets.results[evolPath].asset as GameObject) as GameObject;
		// The legend prefab carries UI_CharaLegendEvoluActing, which takes both hero prefabs as
		// well as the evolving card.
		var evol = evolObj.GetComponent<UI_CharaLegendEvoluActing>();
		evol.Setup(playerCard, playerPrefab, heroinePrefab, charaCard, charaPrefab, charaTexture, frameTexture);
		
		//-------------------
		//進化演出SEの再生
		//---------------------
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Awake);
	}

	private IEnumerator OpenNormalImp()
	{
		//面倒なので破棄して作り直し
		if (null != evolObj){
			Destroy(evolObj.gameObject);
		}
		evolObj = null;
		
		//-----------------------------
		//BGMの停止
		//-----------------------------
		Singleton<SoundManager>.I.StopBGM(0);

		//--------------
		//モデルのロード
		//--------------
		var playerCard = Singleton<GlobalDataManager>.I.m_Player.GetHeroUnit(1).Card;
		var charaCard = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => { return o.cardId == Singleton<TownManager>.I.EvoluCardId; });

		// The normal path loads only the player and the evolving card, without the heroine.
		var charaCards = new List<CardModel.Param>(){ playerCard, charaCard};
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadEvolCardModels(charaCards));

		//-----------------------------
		//キャラのロード
		//-----------------------------
		var playerPrefab = Singleton<CharacterManager>.I.LoadPlayerPrefab(playerCard.GetModelId(), CardModel.Param.JobStyleScene.Evolu) as GameObject;
		var charaPrefab = Singleton<CharacterManager>.I.LoadPlayerPrefab(charaCard.GetModelId(), CardModel.Param.JobStyleScene.Evolu) as GameObject;
		string charaTexturePath = charaCard.GetImagePath(CardModel.Param.ImageKind.Evol);
		// Unlike the legend path, no server frameType overrides this frame.
		string frameTexturePath = CardModel.Param.GetEvolFrameImagePath(Singleton<TownManager>.I.EvoluRarity);
		
		//-----------------------------
		//本体部分のロード
		//-----------------------------
		string evolPath = "OutGame/CharaEvolu/CharaEvolu.prefab";
		var paths = new System.Collections.Generic.List<string>();
		paths.Add(charaTexturePath);
		paths.Add(frameTexturePath);
		paths.Add(evolPath);
		
		AssetsModel assets = null;
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (AssetsModel a) => {
			assets = a;
		}, true, false, true));
		
		//ここからの読み込みは確定でこの要素を使用する場合のみ
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadEvolutionMotion(playerCard, charaCard));
		
		//テクスチャ
		Texture charaTexture = assets.results[charaTexturePath].asset as Texture;
		Texture frameTexture = assets.results[frameTexturePath].asset as Texture;
		
		//演出
		evolObj = GameObject.Instantiate(assets.results[evolPath].asset as GameObject) as GameObject;
		// The normal prefab is set up through UI_CharaEvoluActing with the player and the card.
		var evol = evolObj.GetComponent<UI_CharaEvoluActing>();
		evol.Setup(playerCard, playerPrefab, charaCard, charaPrefab, charaTexture, frameTexture);
		
		//--------------
		//進化演出SEの再生
		//-----------
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Awake);
	}

	private IEnumerator OpenChronicleZeroImpl()
	{
		//面倒なので破棄して作り直し
		if (null != evolObj){
			Destroy(evolObj.gameObject);
		}
		evolObj = null;
		
		//-----------------------------
		//BGMの停止
		//-----------------------------
		Singleton<SoundManager>.I.StopBGM(0);
		
		//--------------
		//モデルのロード
		//--------------
		var charaCard = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => { return o.cardId == Singleton<TownManager>.I.EvoluCardId; });
		
		// Solo evol loads only the evolving card, and its motion comes from LoadSecondEvolvMotion
		// rather than LoadEvolutionMotion.
		var charaCards = new List<CardModel.Param>(){ charaCard};
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadEvolCardModels(charaCards));
		
		//-----------------------------
		//キャラのロード
		//-----------------------------
		var charaPrefab = Singleton<CharacterManager>.I.LoadPlayerPrefab(charaCard.GetModelId(), CardModel.Param.JobStyleScene.Evolu) as GameObject;
		string charaTexturePath = charaCard.GetImagePath(CardModel.Param.ImageKind.Evol);
		string frameTexturePath = CardModel.Param.GetEvolFrameImagePath(Singleton<TownManager>.I.EvoluRarity);
		
		//-----------------------------
		//本体部分のロード
		//-----------------------------
		string evolPath = "OutGame/CharaEvolu/CharaSoloEvol.prefab";
		var paths = new System.Collections.Generic.List<string>();
		paths.Add(charaTexturePath);
		paths.Add(frameTexturePath);
		paths.Add(evolPath);
		
		AssetsModel assets = null;
		yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (AssetsModel a) => {
			assets = a;
		}, true, false, true));
		
		//ここからの読み込みは確定でこの要素を使用する場合のみ
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadSecondEvolvMotion(charaCard));
		
		//テクスチャ
		Texture charaTexture = assets.results[charaTexturePath].asset as Texture;
		Texture frameTexture = assets.results[frameTexturePath].asset as Texture;
		
		//演出
		evolObj = GameObject.Instantiate(assets.results[evolPath].asset as GameObject) as GameObject;
		var evol = evolObj.GetComponent<UI_CharaSoloEvolActing>();
		evol.Setup( charaCard, charaPrefab, charaTexture, frameTexture);
		
		//-------------------
		//進化演出SEの再生
		//---------------------
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Awake);
	}

	/// <summary>
	/// Stays hooked after the first tap until OnDestroy unhooks it.
	/// </summary>
	private void OnShortTap(Vector2 screen_pos)
	{
		//-----------------------------
		//ホームに戻る
		//-----------------------------
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town);
	}

	protected void OnDestroy()
	{
		// onShortTapE is a static event, so without this it would keep a reference to this
		// destroyed controller.
		Gesture.onShortTapE -= OnShortTap;
		
		
		// The effect was instantiated without a parent, so it is not destroyed with this object
		// and must be removed here.
		if (null != evolObj){
			Destroy(evolObj.gameObject);
		}
		evolObj = null;
	}
}
