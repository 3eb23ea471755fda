/*
 * Drives the world map screen. Open fetches the world list, then that world's areas, then the
 * background and frame assets, each step started from the previous one's callback, and only then
 * builds the screen. Every server or load failure shows a Yes/No dialog: Yes repeats the same
 * request with the same continuation, and No moves to the fatal scene. Once the screen is built,
 * ChangeView places one view prefab at a time under the view root, and the views call back into
 * the public methods here to open area info, story lists, other areas or neighbouring worlds.
 * State shared with them lives in GlobalDataManager and in the area data kept from the area list
 * response.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using App.Network;
using System.Linq;

public class UI_RuneDriver : UIController
{
	/// <summary>
	/// Selects which prefab ChangeView loads; StoryList is the only value that also hides the frame
	/// texture.
	/// </summary>
	public enum ViewType
	{
		SelectArea = 0,

		AreaInfo = 1,
		
		StoryList = 2
	}

	[SerializeField]
	private Transform m_DialogRoot;

	[SerializeField]
	private Transform m_ViewRoot;

	[SerializeField]
	private Transform m_ScaleRoot;

	[SerializeField]
	private UITexture m_TextureFrame;

	[SerializeField]
	private UITexture m_TextureBG;

	/// <summary>
	/// Both paths are requested together in RequestImages and read back by SetupView as keys into
	/// m_Assets, so each string must match in both places.
	/// </summary>
	private static readonly string ASSET_BG_PATH = "World/bg_driver_map.prefab";
	private static readonly string ASSET_FRAME_PATH = "World/frame_world.png";
	/// <summary>
	/// Filled by RequestImages with the loaded assets keyed by path; SetupView indexes it directly,
	/// so it must hold both entries before that runs.
	/// </summary>
	private Dictionary<string, AssetModel> m_Assets = new Dictionary<string, AssetModel>();

	/// <summary>
	/// Path of the story background loaded for the story list view; DestroyView unloads it and
	/// resets it to empty, so at most one such asset is held at a time.
	/// </summary>
	private string m_locationPath = string.Empty;

	/// <summary>
	/// Set in Open from the tutorial state and cleared by the first ChangeView that shows the
	/// tutorial talk, so the talk appears at most once per Open.
	/// </summary>
	private bool m_IsTutorialMsg;

	/// <summary>
	/// 現在表示されているViewオブジェクト
	/// </summary>
	private UI_RuneDriverViewBase m_currentViewObject = null;


	/// <summary>
	/// 現在表示されている背景のゲームオブジェクト
	/// </summary>
	private GameObject m_bgObject = null;

	/// <summary>
	/// 明るさの調整に使うゲームオブジェクト
	/// </summary>
	private GameObject m_sunLightObject = null;

	/// <summary>
	/// ルーンドライバー情報
	/// </summary>
	private RuneDriverModel.Param m_runeDriverData = new RuneDriverModel.Param();

	/// <summary>
	/// エリアマスター一覧
	/// </summary>
	public List<AreaModel.Param> AreaList
	{
		get
		{
			return m_runeDriverData.areas;
		}
	}

	/// <summary>
	/// 前のワールドのID
	/// </summary>
	public int PrevWorldId
	{
		get
		{
			return m_runeDriverData.prevWorldId;
		}
	}

	/// <summary>
	/// 次のワールドのID
	/// </summary>
	public int NextWorldId
	{
		get
		{
			return m_runeDriverData.nextWorldId;
		}
	}

	/// <summary>
	/// 選択したエリアのストーリー
	/// </summary>
	private AreaTalkModel.Param m_currentAreaTalkData = null;

	/// <summary>
	/// エリアごとのストーリーのデータ
	/// </summary>
	public AreaTalkModel.Param AreaTalk
	{
		get
		{
			return m_currentAreaTalkData;
		}
	}

	/// <summary>
	/// Talk window for the tutorial message; CreateSimpleTalk and DestroySimpleTalk keep at most
	/// one alive.
	/// </summary>
	private UI_SimpleTalk m_SimpleTalk;

	/// <summary>
	/// Tears down everything this screen created: the current view, the talk window, the background
	/// clone, the sunlight clone, and finally every resource loaded with this object as owner.
	/// </summary>
	private void OnDestroy()
	{
		// ビューを削除
		DestroyView();
		DestroySimpleTalk();

		// 背景画像を削除する
		if( m_bgObject != null )
		{
			GameObject.Destroy(m_bgObject.gameObject);
			m_bgObject = null;
		}

		// バトルシーンの影を明るくするゲームオブジェクトを削除する
		if (m_sunLightObject != null)
		{
			GameObject.Destroy(m_sunLightObject.gameObject);
			m_sunLightObject = null;
		}

		// Unload runs only while the manager singleton reports itself valid.
		if (Singleton<ResourceManager>.IsValid() == true)
        {   // リソースの開放.
			Singleton<ResourceManager>.I.Unload(this);
		}
	}

	/// <summary>
	/// The requests are nested because each needs the one before it: RequestAreaList reads the
	/// world chosen by RequestWorldList, and RequestImages stores the area response before loading
	/// assets. onComplete is called only after SetupView, only with true, and never if a No is
	/// chosen in an error dialog.
	/// </summary>
	public override void Open(System.Action<bool> onComplete)
	{
		Util.GCCollect();
		// チュートリアル関連
		m_IsTutorialMsg = Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial();

		RequestWorldList( (world) => {
			RequestAreaList( (runeDriver) => {
				RequestImages( runeDriver.result, () => {
					SetupView();
					if (onComplete != null) { onComplete(true); }
				});
			});
		});
	}

	/// <summary>
	/// ワールド一覧を取得する
	/// </summary>
	/// <param name="onComplete"></param>
	private void RequestWorldList( Action<WorldListModel> onComplete )
	{
		// サーバへルーンドライバ情報を要求
		Singleton<NetworkManager>.I.Request<WorldListModel>(WorldListModel.URL,
			(ret) =>
			{
				if (ret.Error == Error.None)
				{
					List<WorldModel.Param> worldList = ret.result.worlds;
						
					// Picks the world saved as last played, falls back to the first world when
					// none matches, then writes the chosen id back. Example: saved id 7 with
					// worlds 3 and 7 gives world 7; saved id 9 gives world 3, and the saved id
					// becomes 3.
					var worlds = worldList.Where(w => w.id == Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId);
					WorldModel.Param lastPlayWorld = worlds.Count() <= 0 ? worldList[0] : worlds.FirstOrDefault();

					Singleton<GlobalDataManager>.I.m_CurrentWorld = lastPlayWorld;
					Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId = lastPlayWorld.id;

					onComplete(ret);
				}
				else
				{
					// ダイアログ表示
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						sel =>
						{
							if (sel == Dialog.Result.Yes)
							{
								// The retry reuses the same callback, so the chain in Open
								// continues as if the first attempt had succeeded.
								RequestWorldList(onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
				}
			}
		);
	}


	/// <summary>
	/// エリア一覧を取得する
	/// </summary>
	/// <param name="onComplete"></param>
	private void RequestAreaList( Action<RuneDriverModel> onComplete )
	{
		// リクエストパラメータを作成
		AreaListSendParam param = new AreaListSendParam();
		// Reads the world that RequestWorldList stored, so this must run after it.
		param.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;

		// サーバへルーンドライバ情報を要求
		Singleton<NetworkManager>.I.Request<AreaListSendParam, RuneDriverModel>(RuneDriverModel.URL, param,
			(ret) =>
			{
				if (ret.Error == Error.None)
				{
					// ワールド情報を作成
					Singleton<GlobalDataManager>.I.m_CurrentWorld.areas = ret.result.areas;
					onComplete(ret);
				}
				else
				{
					// ダイアログ表示
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						sel =>
						{
							if (sel == Dialog.Result.Yes)
							{
								RequestAreaList(onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
				}
			}
		);
	}

	// 画像リクエスト
	private void RequestImages(RuneDriverModel.Param param, System.Action onComplete)
	{
		// Stored before the load starts, so AreaList and the neighbouring world ids are available
		// while the assets are still loading; a retry stores the same param again.
		m_runeDriverData = param;
		// アセットリスト
		List<string> assetPath = new List<string>();
		assetPath.Add(ASSET_BG_PATH);
		assetPath.Add(ASSET_FRAME_PATH);

		Singleton<ResourceManager>.I.LoadAsyncRequest(assetPath, this,
			(assets) =>
			{
				if (assets.Error == Error.None)
				{
					m_Assets = assets.results;
					onComplete();
				}
				else
				{
					// ダイアログ表示
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error,
						sel =>
						{
							if (sel == Dialog.Result.Yes)
							{
								RequestImages(param, onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
				}
			});	
	}

	/// <summary>
	/// ルーンドライバー画面の参入時のビュー部分の処理
	/// </summary>
	private void SetupView()
	{
		/// ルーンドライバーの背景画像を表示。
		UnityEngine.Object bgObject = m_Assets[ASSET_BG_PATH].asset;
		// The background clone is not parented here; OnDestroy removes it explicitly.
		m_bgObject = GameObject.Instantiate(bgObject) as GameObject;

		m_TextureFrame.mainTexture = m_Assets[ASSET_FRAME_PATH].asset as Texture;

		/// 敵、ギミックと同じ明るさにする
		m_sunLightObject = GameObject.Instantiate(Resources.Load("Common/Prefabs/EnvironmentScreenEffect/Sunlight")) as GameObject;
		// 親名義を設定
		m_sunLightObject.transform.parent = Singleton<UIManager>.I.UIEnvironmentScreenEffect.transform;
		// ローカル座標は固定
		m_sunLightObject.transform.localPosition = new Vector3(52f, -128f, 1f);
		// Scale値も固定
		m_sunLightObject.transform.localScale = new Vector3(1.28f, 1.28f, 1f);

		// The top menu is always closed. The bottom menu opens here only when no new-area effect
		// runs; otherwise it waits for CompleteNewAreaOpenEffect.
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		if (Singleton<GlobalDataManager>.I.IsNeedNewStoryAreaOpenTutorial)
		{
			StartNewAreaOpenEffect();
			return;
		}
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		// 次のノーマルエリアへのオープンムービー再生フラグがある場合はムービー再生
		if (Singleton<GlobalDataManager>.I.nextNormalAreaId > 0)
		{
			// data stays null when no area in the current world has that id. The area info view is
			// used only when there is a match; otherwise area selection opens with data, which may
			// be null.
			AreaModel.Param data = Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Find(o => o.areaId == Singleton<GlobalDataManager>.I.nextNormalAreaId);
			// ドライバー選択後は区情報画面を表示する
			if (Singleton<GlobalDataManager>.I.IsRuneDriverStartAreaInfoView && data != null)
			{
				ChangeView(ViewType.AreaInfo, data);
			}
			else
			{
				ChangeView(ViewType.SelectArea, data);
			}
			
			// Both one-shot flags are reset, so a later return to this screen falls back to plain
			// area selection.
			Singleton<GlobalDataManager>.I.nextNormalAreaId = -1;
			Singleton<GlobalDataManager>.I.IsRuneDriverStartAreaInfoView = false;
		}
		else
		{
			// 通常動作
			ChangeView(ViewType.SelectArea, null);
		}
	}

	/// <summary>
	/// ビューを変更
	/// </summary>
	public void ChangeView(ViewType type, AreaModel.Param areaInfo)
	{
		//ビューを破棄
		DestroyView();

		// Re-enabled on every change because the StoryList case hides it.
		m_TextureFrame.gameObject.SetActive(true);

		Singleton<SoundManager>.I.Play(SoundManager.BGM.Area);
		string objName = string.Empty;

		//エリア選択
		if (type == ViewType.SelectArea)
		{
			objName = "UI/Prefabs/UI_RuneDriverAreaSelectView";
		}
		//エリア情報
		else if (type == ViewType.AreaInfo)
		{
			objName = "UI/Prefabs/UI_RuneDriverAreaInfoView";
		}
		//エリア別立ち絵一覧
		else if (type == ViewType.StoryList)
		{	
			objName = "UI/Prefabs/UI_RuneDriverStoryListView";
			// 立ち絵一覧画面のみフレームを表示しない
			m_TextureFrame.gameObject.SetActive(false);
		}

		//ビュー生成
		GameObject viewObject = GameObject.Instantiate(Resources.Load(objName)) as GameObject;
		viewObject.transform.SetParent(m_ViewRoot);
		viewObject.transform.localPosition = Vector3.zero;
		viewObject.transform.localScale = Vector3.one;
		m_currentViewObject = viewObject.GetComponent<UI_RuneDriverViewBase>();
		if (m_currentViewObject != null)
		{
			m_currentViewObject.Open(this, areaInfo);
		}
		// Clearing the flag first keeps later view changes from repeating the talk. The talk has
		// two pages and destroys itself through its close callback.
		if(m_IsTutorialMsg)
		{
			m_IsTutorialMsg = false;
			m_SimpleTalk = CreateSimpleTalk(this.gameObject);
			UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
			UI_SimpleTalk.PageInfo pageInfo = null;
			pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body	= Singleton< MessageManager >.I.GetMessage( Message.Common_msg.TUTO_TALK_HARDMODE1 );
			pageInfo.SetCharacter( CardModel.Param.NPCIndex.Helena );
			openInfo.m_PageInfos.Add( pageInfo );
			pageInfo = new UI_SimpleTalk.PageInfo();
			pageInfo.m_Body	= Singleton< MessageManager >.I.GetMessage( Message.Common_msg.TUTO_TALK_HARDMODE2 );
			pageInfo.SetCharacter( CardModel.Param.NPCIndex.Helena );
			openInfo.m_PageInfos.Add( pageInfo );
			m_SimpleTalk.Open( openInfo, ()=>{ DestroySimpleTalk(); } );
		}
	}
	/// <summary>
	/// Destroys any earlier talk window before creating a new one, so only the newest instance is
	/// referenced.
	/// </summary>
	private UI_SimpleTalk CreateSimpleTalk( GameObject parent )
	{
		DestroySimpleTalk();

		var handle = GameObject.Instantiate( Resources.Load( "UI/Prefabs/UI_SimpleTalk") ) as GameObject;
		handle.transform.parent = parent.transform;
		handle.transform.localScale = Vector3.one;
		return handle.GetComponent< UI_SimpleTalk >();
	}
	private void DestroySimpleTalk()
	{
		if( m_SimpleTalk != null )
		{
			GameObject.Destroy( m_SimpleTalk.gameObject );
			m_SimpleTalk = null;
		}
	}

	/// <summary>
	/// ビューの破棄
	/// </summary>
	private void DestroyView()
	{
		// ビューを削除
		if (m_currentViewObject != null)
		{
			GameObject.Destroy(m_currentViewObject.gameObject);
			m_currentViewObject = null;
		}

		// 立ち絵のリソースを解放
		if (!string.IsNullOrEmpty(m_locationPath))
		{
			Singleton<ResourceManager>.I.Unload(m_locationPath, this);
			m_locationPath = string.Empty;
		}
	}

	/// <summary>
	/// Closed areas show an information dialog. Areas needing an update offer to open the app's
	/// market page on Yes. Every other status opens the area info view.
	/// </summary>
	public void OnSelectArea(AreaModel.Param areaInfo)
	{
		if(areaInfo.AreaStatus == AreaModel.Param.Status.Closed)
		{
			OnClickAreaUnknown();
		}
		else if(areaInfo.AreaStatus == AreaModel.Param.Status.UpdateRequired)
		{
			OnClickAreaUpdateRequired();
		}
		else
		{
			ChangeView(ViewType.AreaInfo, areaInfo);
		}
	}

	/// <summary>
	/// 未開放のエリア選択ダイアログを表示
	/// </summary>
	private void OnClickAreaUnknown()
	{
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.Yes, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_UNKNOWN_AREA), sel => { });
	}

	/// <summary>
	/// アップデートが必要なエリアのダイアログ
	/// </summary>
	private void OnClickAreaUpdateRequired()
	{
		UI_Common commonUI = Singleton<UIManager>.I.CommonUI;
		commonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_UPDATE_REQUIRED_AREA),
			sel =>
			{
				if (sel == Dialog.Result.Yes)
					Native.launchMyselfMarket();
			});
	}

	/// <summary>
	/// 区間を移動
	/// </summary>
	/// <param name="param"></param>
	public void ChangeArea(AreaModel.Param param)
	{
		if (param == null)
        {
            return;
        }

		// Sets the area to enter and switches scene. It runs directly, or only after the player
		// answers Yes to the warning below.
		Action oncomplete = () =>
		{
			Singleton<GlobalDataManager>.I.m_CurrentArea = param;
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area);
		};

		// The previous area is the one whose id is one lower; for example, area 5 checks area 4.
		// The warning depends on the status enum order: it shows when the previous area is below
		// Cleared and this one is at or below Normal.
		AreaModel.Param prevAreaData = AreaList.Find(o => o.areaId == param.areaId - 1);
		//情報画面のエリアに1つ前のエリアがある且つ 1つ前のエリアが全クリしてない かつ 情報画面のエリアが開封済み
		if (prevAreaData != null && prevAreaData.AreaStatus < AreaModel.Param.Status.Cleared && param.AreaStatus <= AreaModel.Param.Status.Normal)
		{
			// Passes the previous area's name and then this area's name to the format string.
			string message = System.String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WORLD_AREA_NOT_CLEAR), prevAreaData.name, param.name);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, r =>
			{
				if (r == Dialog.Result.Yes)
				{
					oncomplete();
				}
			}, false);
		}
		else
		{
			oncomplete();
		}
	}

	/// <summary>
	/// 区情報画面の立ち絵ボタンが押された時の処理
	/// </summary>
	/// <param name="areaInfo"></param>
	public void ChangeAreaStoryView(AreaModel.Param areaInfo)
	{
		// Raised while the request is pending and lowered when it returns; LoadLocationImage
		// raises it again until the image load finishes.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		//区別立ち絵一覧を取得
		RequestAreaStoryList(areaInfo, (param) =>
		{
			// Stored before the image load because LoadLocationImage reads the background name
			// through AreaTalk.
			m_currentAreaTalkData = param;

			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			// 立ち絵の背景画像をロードする。
			LoadLocationImage( areaInfo );
		});
	}

	/// <summary>
	/// 立ち絵を表示するために必要な画像のロードする
	/// </summary>
	private void LoadLocationImage( AreaModel.Param areaInfo )
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		// 背景パスを取得。
		string bgImgPath = AreaTalk.bgImg;
		if( string.IsNullOrEmpty( bgImgPath ) )
		{	// 背景パスが設定されていない場合は、ソースコード側に入っている "bar" をデフォルトの要素名として使用する。
			bgImgPath = "BG_bar";
		}

		// 判別処理でし。
		if( bgImgPath.Contains("a_bg_eq") )
		{	// 動画の場合は
			string locationPath = LocationModel.Param.GetLocationImageAssetPath( bgImgPath );

			Singleton<ResourceManager>.I.LoadAsyncRequest( locationPath, this,
			( asset ) =>
			{
				// 画像読み込み失敗はあり得ない。失敗が起こるのはEditorでビルドして画像を入れ忘れているか、画像のパスを修正せずにコードを修正したか。
				if( asset != null )
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					// ビュー変更は画像の読み込みが成功したら行う。
					ChangeView(ViewType.StoryList, areaInfo);
					// Recorded after ChangeView so that the DestroyView inside it unloads only the
					// earlier background, not this one.
					m_locationPath = locationPath;

					UI_RuneDriverStoryListView storyListView = m_currentViewObject as UI_RuneDriverStoryListView;
					if( storyListView != null )
					{	// ビューに反映。
						storyListView.SetLocationImage( asset, true );
					}
				}
			});
		}
		else
		{
			string locationPath = LocationModel.Param.GetLocationPrefabAssetPath( bgImgPath );

			Singleton<ResourceManager>.I.LoadAsyncRequest( locationPath, this,
			( asset ) =>
			{
				// 画像読み込み失敗はあり得ない。失敗が起こるのはEditorでビルドして画像を入れ忘れているか、画像のパスを修正せずにコードを修正したか。
				if( asset != null )
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

					// ビュー変更は画像の読み込みが成功したら行う。
					ChangeView(ViewType.StoryList, areaInfo);
					m_locationPath = locationPath;

					UI_RuneDriverStoryListView storyListView = m_currentViewObject as UI_RuneDriverStoryListView;
					if( storyListView != null )
					{	// ビューに反映。
						// Same steps as the other branch, but with false as the flag.
						storyListView.SetLocationImage( asset, false );
					}
				}
			});
		}
	}


	/// <summary>
	/// 区別立ち絵一覧を取得する
	/// </summary>
	/// <param name="onComplete"></param>
	private void RequestAreaStoryList(AreaModel.Param areaInfo, Action<AreaTalkModel.Param> onComplete)
	{
		// リクエストパラメータを作成
		AreaTalkListSendParam param = new AreaTalkListSendParam();
		param.aid = areaInfo.areaId;

		Singleton<NetworkManager>.I.Request<AreaTalkListSendParam, AreaTalkModel>(AreaTalkModel.URL, param,
			(ret) =>
			{
				if (ret.Error == Error.None)
				{
					onComplete(ret.result);
				}
				else
				{
					// ダイアログ表示
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						sel =>
						{
							if (sel == Dialog.Result.Yes)
							{
								// The retry keeps the same area and callback, so the story view
								// still opens once a request succeeds.
								RequestAreaStoryList(areaInfo, onComplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
				}
			}
		);
	}

	/// <summary>
	/// 前のワールド
	/// </summary>
	public void ChangePrevWorld()
	{
		// A negative id means there is no neighbouring world. Saving the id and reloading this
		// scene makes RequestWorldList select that world on the next Open.
		if (PrevWorldId < 0)
        {
            return;
        }

		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId = PrevWorldId;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.RuneDriver);
	}

	/// <summary>
	/// 次のワールド
	/// </summary>
	public void ChangeNextWorld()
	{
		// Mirror of ChangePrevWorld for the following world.
		if (NextWorldId < 0)
        {
            return;
        }

		Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId = NextWorldId;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.RuneDriver);
	}

	/// <summary>
	/// Finds the non-event, non-closed area with the highest id above 1 and opens area selection on
	/// it. Example: ids 1 and 2 open and 3 closed gives area 2. If only area 1 is open, the default
	/// new Param is passed instead.
	/// </summary>
	private void StartNewAreaOpenEffect()
	{
		// Stays on until CompleteNewAreaOpenEffect turns it off.
		Singleton<UIManager>.I.CommonUI.SetFrontalColliderInvisibleEnable(true);

		AreaModel.Param lastOpenedArea = new AreaModel.Param();
		int max = 1;

		for (int i = 0; i < Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Count; ++i)
		{
			AreaModel.Param data = Singleton<GlobalDataManager>.I.m_CurrentWorld.areas[i];
			if (!data.IsEvent && data.AreaStatus != AreaModel.Param.Status.Closed)
			{
				if (data.areaId > max)
				{
					lastOpenedArea = data;
					max = data.areaId;
				}
			}
		}

		ChangeView(ViewType.SelectArea, lastOpenedArea);
	}

	/// <summary>
	/// Ends the state begun by StartNewAreaOpenEffect and opens the bottom menu that SetupView
	/// skipped.
	/// </summary>
	public void CompleteNewAreaOpenEffect()
	{
		Singleton<UIManager>.I.CommonUI.SetFrontalColliderInvisibleEnable(false);
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
	}
}
