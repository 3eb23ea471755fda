/*
 * Runs the tournament result sequence as a state. It fetches ranking data from the server, sets up
 * the result UI, builds and plays a cut scene from the ranked cards, then waits for a click to
 * show the ranking list and fade out. Each step starts the next one from its completion callback,
 * so m_RankingParam must be filled by the request before the cut scene data, logo and assets are
 * built from it. The stage light direction is overridden on entry and restored in OnExit. Update
 * returns m_NextState once the fade-out and resource unload have finished.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TournamentStateResult : StateBaseWithoutOwner
{
	private UI_InGameTournament m_UI;
	private IState m_NextState;

	/// <summary>
	/// Light direction in effect before entry, written back in OnExit so the override set on entry
	/// does not outlive this state.
	/// </summary>
	private Vector3 m_CachedLightDir = Vector3.zero;

	private QuestRankingModel.Param m_RankingParam;
	private ActionCutScene m_CutScene;

	private GameObject m_LogoObj;

	/// <summary>
	/// Set only when the cut scene fade-in finishes, so a click before that is ignored by Update.
	/// </summary>
	private bool m_IsCanSkiped = false;
	private bool m_IsRetry = false;

	private bool m_IsPlayComplete = false;

	public TournamentStateResult(UI_InGameTournament ui)
	{
		m_UI = ui;
	}

	public override int GetID()
	{
		return (int)TournamentEventObserver.StateId.Result;
	}

	public override void OnEnter(IState prev_state)
	{
		base.OnEnter(prev_state);
		m_CachedLightDir = Singleton<StageManager>.I.m_LightDirection;
		Singleton<StageManager>.I.m_LightDirection = new Vector3(1,1,-1f);
		Request(() =>
		{
			// リザルト表示
			m_UI.SetupResultUI(m_RankingParam, OnCompleteSetupUI);
		});
    }

	private void OnCompleteSetupUI()
	{
        // The cut scene gets its own GameObject, and OnCompleteFadeOut destroys that whole object.
        GameObject csObj = new GameObject("CutScene");
        m_CutScene = csObj.AddComponent<ActionCutScene>();

        ActionCutScene.Data data = CreateCutSceneData();
        m_CutScene.Initialize(data);

        m_CutScene.AddListener(OnCompleteLoad, OnCompletePlay);
        m_CutScene.StartLoad();
	}
	// リクエスト通信
	private void Request(System.Action onComplete)
	{
		QuestRankingModel.SendParam sendParam = new QuestRankingModel.SendParam();
		sendParam.qt = Singleton<InGameManager>.I.generate.qt;
		sendParam.stageClearTimes = Singleton<InGameManager>.I.tornamentInfo.GetResultRapTime();

		RequestRankingInfo(sendParam, onComplete );
	}

    private void RequestRankingInfo(QuestRankingModel.SendParam sendParam, System.Action onComplete )
    {
        // On an error the player can retry with the same sendParam. If they decline, a
        // confirmation dialog follows, where Yes leaves to the out-game Fatal scene and No
        // retries, so onComplete runs only after a successful response.
        Singleton<NetworkManager>.I.Request<QuestRankingModel.SendParam, QuestRankingModel>
            (QuestRankingModel.addres, sendParam, 
                delegate(QuestRankingModel ret)
                {
                    if (ret.Error != App.Network.Error.None)
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                            delegate(Dialog.Result sel)
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestRankingInfo(sendParam, onComplete);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_CONFIRMATION), (Dialog.Result s) =>
                                    {
                                        if (s == Dialog.Result.Yes)
                                        {
                                            //ゲームをやめる
                                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                        }
                                        else
                                        {
                                            RequestRankingInfo(sendParam, onComplete);
                                        }
                                    }, false);
                                }
                            });
                    }
                    else
                    {
                        // Stored before onComplete because SetupResultUI and every later step read
                        // it.
                        m_RankingParam = ret.result;
                        Util.SafeInvoke(onComplete);
                    }

                }, string.Empty);
    }

	// カットシーンデータ作成
	private ActionCutScene.Data CreateCutSceneData()
	{
        ActionCutScene.Data data = new ActionCutScene.Data();

        // A ranking entry with a cards array adds one unit per card. Otherwise it adds one unit
        // for its single card if that card has an action name, and nothing if it does not. For
        // example, entries with two cards, with no cards and a named card, and with no cards and
        // an unnamed card give three units.
        for (int i = 0; i < m_RankingParam.ranking.Length; i++)
        {
            QuestRankingModel.RankingInfo info = m_RankingParam.ranking[i];
            if (info.cards != null && info.cards.Length > 0)
            {
                for (int j = 0; j < info.cards.Length; j++)
                {
                    ActionCutScene.Data.Unit u = new ActionCutScene.Data.Unit();

                    u.unit = new UnitModel.Param();
                    u.unit.Card = info.cards[j];
                    u.actionName = info.cards[j].actionName;

                    data.units.Add(u);
                }
            }
            else if (string.IsNullOrEmpty(info.card.actionName) == false)
            {
                ActionCutScene.Data.Unit u = new ActionCutScene.Data.Unit(); ;

                u.unit = new UnitModel.Param();
                u.unit.Card = info.card;
                u.actionName = info.card.actionName;

                data.units.Add(u);
            }
        }

        data.cameraAnimPath = m_RankingParam.camAsset;
        data.backgroundPathList.AddRange(m_RankingParam.bgAssetList);


        return data;
	}

	// カットシーンロード完了
	private void OnCompleteLoad()
	{
		// 他リソースロード
		LoadOtherResource();
	}

	// その他リソースを読み込む
	private void LoadOtherResource()
	{
		List<string> assetList = new List<string>();

		// Always loaded, because OnCompleteLoadOtherResource instantiates it; the title asset is
		// added only when GetListTitleAsset returns one.
		assetList.Add(m_RankingParam.logoAsset);

		string titleAsset = m_RankingParam.GetListTitleAsset();
		if( titleAsset != null )
		{
			assetList.Add(titleAsset);
		}

		assetList.AddRange(EffectManager.EffectIdsToBundles(new int[]
		{
			TournamentEventObserver.ResultTitleEffectId,
		}));

		assetList.AddRange(EffectManager.EffectIdsToBundles(new int[]
		{
			TournamentEventObserver.ResultLogoEffectId
		}));

		Singleton<ResourceManager>.I.LoadAsyncRequest(assetList, Singleton<StageManager>.I, OnCompleteLoadOtherResource);
	}

	private void OnCompleteLoadOtherResource(AssetsModel asset)
	{
		m_CutScene.Setup();
        // Skipping is enabled only after the 0.3 second fade-in from black; Play starts at once
        // without waiting for the fade.
        Singleton<TransitionManager>.I.ColorIn(Color.black, 0.0f, 0.3f, null, 
            () =>
            {
                m_IsCanSkiped = true;
            });
                m_CutScene.Play();

		// Loaded from the assets just requested and placed under the UI root, keeping its local
		// transform; the logo effect sits at its origin with isDependRotation cleared.
		m_LogoObj = Object.Instantiate(Singleton<ResourceManager>.I.Load(m_RankingParam.logoAsset)) as GameObject;
		m_LogoObj.transform.SetParent(Singleton<UIManager>.I.UIParent.transform, false);

        EffectController logoFx = Singleton<EffectManager>.I.Create(TournamentEventObserver.ResultLogoEffectId, m_LogoObj.transform );
        logoFx.Parent = m_LogoObj.transform;
        logoFx.LocalPosition = Vector3.zero;
        logoFx.LocalScale = Vector3.one;
        logoFx.isDependRotation = false;
    }

	private void OnCompletePlay()
	{
		List<Transform> objList = new List<Transform>();

		// Collects every transform under each background object, inactive ones included, to search
		// for location markers.
		for (int i = 0; i < m_CutScene.m_BackgroundObjList.Count; ++i)
		{
			GameObject obj = m_CutScene.m_BackgroundObjList[i];
			objList.AddRange(obj.GetComponentsInChildren<Transform>(true));
		}

		List<Vector3> v3List = new List<Vector3>();

		// positionを収集する
		for (int i = 0; i < objList.Count; ++i)
		{
			string locationName = "location" + (v3List.Count + 1);

			Transform t = objList[i];
			if (t.name.IndexOf(locationName) == 0)
			{
				v3List.Add(t.position);
			}

			if (v3List.Count >= 4)
			{
				break;
			}
		}

		// Each world position is mapped to the 3D camera's viewport and back into the 2D root's
		// world space with z cleared, so the result UI lines up with the cut scene markers.
		v3List = v3List.Select(posWorld =>
		{
			Vector3 pos = Singleton<CameraManager>.I.root3D.camera.WorldToViewportPoint(posWorld);

			pos = Singleton<CameraManager>.I.root2D.ViewportToWorldPoint(pos);

			pos.z = 0;

			return pos;
		}).ToList();

		m_UI.PlayResultUI(0.3f, v3List.ToArray(), OnCompletePlayUI);
	}

	private void OnCompletePlayUI()
	{
		m_IsPlayComplete = true;
	}

	private void FadeOut()
	{
        Singleton<TransitionManager>.I.ColorOut(Color.black, 0f, 0.5f, null, OnCompleteFadeOut);
	}

	private void OnCompleteFadeOut()
	{
		if (m_CutScene != null)
		{
			Object.Destroy(m_CutScene.gameObject);
			m_CutScene = null;
		}
		Singleton<StageManager>.I.UnloadResourcesForPreResult(Complete);
	}

	private void PlayRankingList()
	{
		if (m_LogoObj != null)
		{
			Object.Destroy(m_LogoObj);
			m_LogoObj = null;
		}

		m_UI.PlayRankingList(0.3f, 0f, OnCompletePlayRankingList);
	}

	private void OnCompletePlayRankingList()
	{
		m_UI.IsSyncActiveInGameUI = true;
		FadeOut();
	}

	/// <summary>
	/// Returns this state until Complete sets m_NextState. A click in the skippable window clears
	/// the flag first, so PlayRankingList runs only once.
	/// </summary>
	public override IState Update()
	{
		if (m_NextState != null)
		{
			return m_NextState;
		}

		if ( m_IsCanSkiped && Input.GetMouseButtonDown(0))
		{
			m_IsCanSkiped = false;
			PlayRankingList();
			return this;
		}

		return this;
	}

	/// <summary>
	/// Passed to UnloadResourcesForPreResult. When m_IsRetry is set, it goes to
	/// TournamentStateResultRetry, which re-enters this state; otherwise it goes to idle.
	/// </summary>
	private void Complete()
	{
		if (m_IsRetry)
		{
			m_NextState = new TournamentStateResultRetry(m_UI);
		}
		else
		{
			m_NextState = new TournamentStateIdle();
		}
	}

	public override void OnExit(IState next_state)
	{
		base.OnExit(next_state);
		Singleton<StageManager>.I.m_LightDirection = m_CachedLightDir;
	}
}
