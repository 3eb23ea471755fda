/*
 * Sets up and plays the cut scene shown after an exploration ends. Setup stores the result and the
 * user's exploration data, then chooses the cut-scene prefab and background from the reward. It
 * loads every needed asset in one asynchronous request and calls the setup callback only when that
 * request returns. Play then starts the PlayCutScene coroutine, and SetUpCut01Players places one
 * hero under the cut-01 object for each call. GetCutScenePath, GetMotionPath and GetMotionName
 * share one branch order: quest first, then Rank.Success, then any other rank. That keeps the
 * preloaded prefab and motion matched to what is played.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class ExploreCutScene : MonoBehaviour
{
	/// <summary>
	/// Callback supplied by Setup and invoked by Close; it may stay null, which Close tolerates.
	/// </summary>
	protected Action						m_OnClose				= null;	// 閉じる

	// 戦闘開始カットシーンのキャラセット
	protected static string m_CutScene_Monster	= "OutGame/Explore/Explore_monster.prefab";	//冒険失敗時
	/// <summary>
	/// GetCutScenePath picks among these three: the monster scene whenever the reward has a quest,
	/// otherwise this one for Rank.Success and the failure scene for any other rank.
	/// </summary>
	protected static string m_CutScene_Success	= "OutGame/Explore/Explore_success.prefab";	//冒険成功時
	protected static string m_CutScene_Fail		= "OutGame/Explore/Explore_failure.prefab";	//成果なし

	// 冒険のイベントにより、出現BGを変える
	public enum EnvType
	{
		plain		= 1,	//平原
		mountain	= 2,	//山岳
		ruin		= 3,	//遺跡
		castle		= 4,	//城
		wain		= 5,	//荷車
		magicruin	= 6,	//魔術遺跡
		steampunk	= 7,	//蒸気遺跡
	}
	/// <summary>
	/// Background prefab per environment, read with the indexer in LoadAssetsCorutine, so an
	/// EnvType without an entry throws KeyNotFoundException during loading.
	/// </summary>
	protected static Dictionary<EnvType, string> envPathMap = new Dictionary<EnvType, string>(){
		{EnvType.plain, 	"OutGame/Explore/Explore_bg_Plain.prefab"},
		{EnvType.mountain, 	"OutGame/Explore/Explore_bg_Mountain.prefab"},
		{EnvType.ruin, 		"OutGame/Explore/Explore_bg_Ruin.prefab"},
		{EnvType.castle, 	"OutGame/Explore/Explore_bg_Castle.prefab"},
		{EnvType.wain,	 	"OutGame/Explore/Explore_bg_wain.prefab"},
		{EnvType.magicruin, "OutGame/Explore/Explore_bg_MagicRuin.prefab"},
		{EnvType.steampunk, "OutGame/Explore/Explore_bg_SteamPunk.prefab"},
	};
	/// <summary>
	/// BGM per environment, keyed the same way as envPathMap.
	/// </summary>
	protected static Dictionary<EnvType, SoundManager.BGM> envBGMMap = new Dictionary<EnvType, SoundManager.BGM>(){
		{EnvType.plain,		SoundManager.BGM.Stg_Grass_D},
		{EnvType.mountain,	SoundManager.BGM.Stg_Mountain_D},
		{EnvType.ruin,		SoundManager.BGM.Stg_Ruin_D},
		{EnvType.castle,	SoundManager.BGM.Stg_Castle_D},
		{EnvType.wain,		SoundManager.BGM.Stg_Japan_D},
		{EnvType.magicruin,	SoundManager.BGM.Music13},
		{EnvType.steampunk,	SoundManager.BGM.Stg_Factory_D},
	};

	protected ExploreCompleteModel.ExploreReward	m_RetReward			= new ExploreCompleteModel.ExploreReward();	// 冒険終了結果
	protected UserExploreModel.Param				m_userExplore		= new UserExploreModel.Param();	// 冒険の情報
	protected ExploreCompleteModel.Rank				m_Rank;					// 最後に進んだイベント種別
	/// <summary>
	/// Overwritten from the reward in Setup; plain is only the value before Setup runs.
	/// </summary>
	protected EnvType								m_EnvType			= EnvType.plain;		// 出現BG 固定
	protected AssetsModel							m_Assets			= null;	// キャラ読み込みで使用
	/// <summary>
	/// Each hero created by SetUpCut01Players is appended here, in call order.
	/// </summary>
	protected List<GameObject>						m_CutPlayerList		= new List<GameObject>();	// カット01で出現させるプレイヤーたち
	protected string								m_CutScenePath		= null;	// カットシーンで使用する吹き出しを含んだカットシーンのパス
	/// <summary>
	/// Incremented by OnButton for each press of the background button.
	/// </summary>
	protected int									m_CutSkipCount		= 0;	// カットのスキップ実施カウント
	protected GameObject							m_Cut01_Obj			= null;	// カット01
	protected GameObject							m_BgObj				= null;	// BG用

	/// <summary>
	/// Local positions under the cut-01 object, indexed by hero slot; SetUpCut01Players maps any
	/// index of 4 or more to slot 0.
	/// </summary>
	protected static UnityEngine.Vector3[] initialPosition = new UnityEngine.Vector3[4] {new UnityEngine.Vector3(0.0f, 0.0f, 0.0f),
																						 new UnityEngine.Vector3(-1.0f, 0.0f, -0.3f),
																						 new UnityEngine.Vector3(0.85f, 0.0f, -0.9f),
																						 new UnityEngine.Vector3(-0.35f, 0.0f, -1.7f)};

	// カットシーンのセットアップ
	public void Setup(ExploreCompleteModel.Param compModel, UserExploreModel.Param userExplore, Action onCompleteSetUp, Action onClose)
	{
		// Fields are stored in this order because GetCutScenePath reads m_RetReward and m_Rank,
		// and LoadAssetsCorutine later reads m_CutScenePath, m_EnvType and m_userExplore.
		m_OnClose = onClose;
		m_userExplore = userExplore;

		// 冒険成功情報のパース
		m_RetReward = compModel.retReward;
		// 冒険成功情報から、カットシーンの選択
		m_Rank = (ExploreCompleteModel.Rank)m_RetReward.rank;
		// 冒険成功情報から、出現する背景の選択
		m_EnvType = m_RetReward.QuestEnvType;
		// 冒険成功情報から、SEと、シーン名を取得.そのシーンの使用が確定！
		m_CutScenePath = GetCutScenePath();

		// ゲームリソース確保のためにGCする
		Util.GCCollect();

		// onCompleteSetUp runs only after the resource request returns and m_Assets is set, so
		// callers should wait for it before calling Play.
		LoadAssets(()=>{
			if(onCompleteSetUp != null) onCompleteSetUp();
		});
	}

	// カットシーンの再生開始
	public void Play()
	{
		// The coroutine runs on this component, so it stops if this GameObject is disabled or
		// destroyed.
		StartCoroutine(PlayCutScene());
	}

	/// 英雄配置処理
	protected void SetUpCut01Players(UnitModel.Param unit, int index)
	{
		// モデルIDを取得
		var modelId = unit.Card.GetModelId();
		// 英雄のメッシュをレンダリング
		var card = Singleton<CharacterManager>.I.LoadPlayerPrefab(modelId, CardModel.Param.JobStyleScene.InGame) as GameObject;
		// The loaded prefab is cloned at the origin; its real place comes from the parent and
		// localPosition set below.
		var targetObj = UnityEngine.Object.Instantiate(card, Vector3.zero, Quaternion.identity) as GameObject;
		// 英雄用プレハブではないため、アニメーションしない顔OptionをON
		var option = targetObj.transform.FindChild("OptionNode");
		// The OptionNode child is optional; without it the face animation is skipped.
		if(option != null){
			option.gameObject.SetActive(true);
			// 目パチと殺意アニメーション実行
			option.PlayTargetObjectAnimation(1);
		}

		m_CutPlayerList.Add(targetObj);
		// m_Cut01_Obj must be assigned before this call, or reading its transform throws
		// NullReferenceException.
		targetObj.transform.parent = m_Cut01_Obj.transform;
		// Example: index 2 gives (0.85, 0, -0.9); index 4 is past the four entries and falls back
		// to (0, 0, 0).
		targetObj.transform.localPosition = (initialPosition.Length <= index) ? initialPosition[0] : initialPosition[index];
		targetObj.transform.localScale = Vector3.one;
		// 英雄の制御処理
		var player = targetObj.AddComponent<Player>();
		player.SetupParameterFromUnitModel(unit);
		player.ShowWeapon();
		player.SetupShadow(0, false, false);
		player.ShadowRoot.SetActive(false);
		// The shadow root is hidden and the CharacterController disabled, since the hero is only
		// posed and animated in the cut.
		player.characterController.enabled = false;
		// モーション
		var motionName = GetMotionName(unit);
		var anim = targetObj.GetComponent<Animation>();
		// 【memo】Resources.LoadAssetが無圧縮のためか、読み込みが重くなるので、生成時にリソースロードすること！
		anim.Stop();
		// The clip is registered under motionName and played by the same name; its asset must be
		// the one GetMotionPath added to the preload list.
		anim.AddClip(Singleton<CharacterManager>.I.LoadCharacterAnimation(motionName), motionName);
		anim.cullingType = AnimationCullingType.AlwaysAnimate;
		anim.Play(motionName);
		targetObj.CheckShader();
	}
	
	/// <summary>
	/// カットに使用するシーンのパスを取得する
	/// </summary>
	/// <returns></returns>
	protected string GetCutScenePath()
	{
		// The quest check comes before the rank: with a quest the monster scene is used whatever
		// m_Rank is.
		if(m_RetReward.HasQuest){
			return m_CutScene_Monster;		// カットシーンパスの取得
		}
		else{
			if (m_Rank == ExploreCompleteModel.Rank.Success)
			{
				return m_CutScene_Success;
			}
			else
			{
				return m_CutScene_Fail;
			}
		}
	}

	/// <summary>
	/// 戦闘終了後カットのモーションパスを取得
	/// </summary>
	protected string GetMotionPath(UnitModel.Param unit)
	{
		// Same branch order as GetCutScenePath and GetMotionName (quest 0, success 1, otherwise
		// 2), so the preloaded motion matches the clip played.
		if(m_RetReward.HasQuest) return unit.GetMotionPathExplore(0);
		else{
			// 冒険成功情報から、カットシーンの選択
			if (m_Rank == ExploreCompleteModel.Rank.Success)
			{
				return unit.GetMotionPathExplore(1);
			}
			else
			{
				return unit.GetMotionPathExplore(2);
			}
		}
	}

	/// <summary>
	/// 戦闘終了後カットのモーション名を取得
	/// </summary>
	protected string GetMotionName(UnitModel.Param unit)
	{
		if(m_RetReward.HasQuest) return unit.GetPathExploreMotion(0, 0, CardModel.Param.JobStyleScene.None);
		else{
			if (m_Rank == ExploreCompleteModel.Rank.Success)
			{
				return unit.GetPathExploreMotion(1, 0, CardModel.Param.JobStyleScene.None);
			}
			else
			{
				return unit.GetPathExploreMotion(2, 0, CardModel.Param.JobStyleScene.None);
			}
		}
	}
	/// <summary>
	/// ゲーム中に使用する必要アセットを読み込み
	/// Unitについては、Playershaderとmodel。 武器shaderと武器model。
	/// ItemIconテクスチャ武器shaderと武器model
	/// </summary>
	protected void LoadAssets(Action onComplete)
	{
		StartCoroutine(LoadAssetsCorutine(onComplete));
	}

	/// <summary>
	/// Card data loads are awaited one unit after another; all asset paths are gathered first and
	/// requested in a single batch at the end.
	/// </summary>
	protected IEnumerator LoadAssetsCorutine(Action onComplete)
	{
		// 読み込むパスの一覧
		var paths = new List<string>();
		// カットシーンのパスを追加
		paths.Add(m_CutScenePath);
		// フィールドのパスを追加
		paths.Add(envPathMap[m_EnvType]);

		// Each hand unit adds its in-game model, weapon model and motion, plus a second weapon
		// model for DoubleSword; example: two units, one of them DoubleSword, give 2 + 3 + 4 = 9
		// paths.
		foreach (UnitModel.Param unit in m_userExplore.deck.HandUnits)
		{
			// 必要データ読み込み
			yield return StartCoroutine(Singleton<CharacterManager>.I.LoadCardDefaultData(unit.Card));
			
			// 必要ではあるが、特殊装備アニメーションはこの画面では再生しないので、目、殺意口アニメーションが再生できれば良いことにする。
			// MotionSubTypeが0:通常の装備は、そのため必要ない。
			if (0 < (int)(unit.Card.motionSubType))
			{
				yield return StartCoroutine(Singleton<CharacterManager>.I.LoadCardExtendData(unit.Card));
			}

			// インゲーム用のモデル
			paths.Add(CardModel.Param.GetModelPath(unit.Card.GetModelId(), CardModel.Param.JobStyleScene.InGame));
			// フィールドの武器
			paths.Add(WeaponModel.GetModelPath(unit.Weapon.appearanceId));
			if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword)
			{
				paths.Add(WeaponModel.GetModelPath(unit.Weapon.appearanceId, true));
			}

			paths.Add(GetMotionPath(unit));
		}
		
		// リソース読み込み
		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (retAssets) =>
		{
			// The callback receives the loaded AssetsModel; m_Assets stays null until then.
			m_Assets = retAssets;
			if(onComplete != null) onComplete();
		});
	}

	/// <summary>
	/// カットシーンのボタンが押された時の処理
	/// </summary>
	/// <param name="buttonObj"></param>
	public void OnButton(GameObject buttonObj)
	{
		// Dispatch is by GameObject name; any other button name is ignored.
		switch (buttonObj.name)
		{
			case "Button (BG)":		// スキップカウント更新
				m_CutSkipCount++;
				break;
		}
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	private void Close()
	{
		// Does nothing when Setup was given no close callback.
		if(m_OnClose != null) m_OnClose();
	}
}
