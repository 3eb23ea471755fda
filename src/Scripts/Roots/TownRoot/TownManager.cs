/*
 * Runs the town scene's actions: the building-compose server request and its on-screen follow-up,
 * tutorial talk overlays, cut scenes, suspending and resuming the town, construction alarms,
 * tap-driven jukebox music, theme tinting, citizens gathering at a building, and gallery room
 * cycling. Most flows start a coroutine on this MonoBehaviour and report back through callbacks.
 * Helper objects such as the simple talk, the finger and the target balloon are held in fields,
 * and each Create call destroys any earlier instance first. Suspend must be followed by Resume,
 * which restarts Setup in MyHome mode.
 */
using App.Network;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public partial class TownManager : Singleton<TownManager>
{
	// Construct
	protected IEnumerator ComposeBuildingRequest(Building target, System.Action oncomplete)
	{
		// Builds the compose request from the target's built-building id and building id, the
		// material and keep selections read from BuildingComposeMenu, and the current basement.
		BuildingComposeModel.RequestBuildingCompose requestData = new BuildingComposeModel.RequestBuildingCompose();
		requestData.baseId = target.Info.ubId;
		requestData.buildingId = target.UnionInfo.bId;
		requestData.useKeepBuildingIds = BuildingComposeMenu.GetMaterialKeepBuildingList();
		requestData.materialIds = BuildingComposeMenu.GetMaterialBuildingUidList();
		requestData.basement = Data.basement;

		yield return StartCoroutine(WaitForRequest());

		// The waiting flag is raised only after WaitForRequest returns. The response callback
		// clears it on both paths: after the dialog choice on error, or before the result is
		// applied on success.
		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<BuildingComposeModel.RequestBuildingCompose, BuildingComposeModel>(BuildingComposeModel.path, requestData,
			(ret) =>
			{
				if (ret.Error != Error.None)
				{
					// On error the player picks Yes to call ComposeBuilding again with the same
					// target and callback, or No to go to the Fatal out-game scene. oncomplete is
					// not called on this path.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
						(sel) =>
						{
							SetWaitRequest(false);
							if (sel == Dialog.Result.Yes)
							{
								ComposeBuilding(target, oncomplete);
							}
							else
							{
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						}
					);
				}
				else
				{
					SetWaitRequest(false);
					// StartBuildingComposeActing only starts a coroutine, so oncomplete runs
					// before the compose presentation has finished.
					StartBuildingComposeActing(ret);
					if (oncomplete != null)
					{
						oncomplete();
					}
				}
			},
			string.Empty
		);
	}

	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// Keeps at most one simple talk. Setting transform.parent keeps the world transform, so
		// the local scale is reset to one afterwards.
		DestroySimpleTalk();
		GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		go.transform.parent = parent.transform;
		go.transform.localScale = Vector3.one;
		m_SimpleTalk = go.GetComponent<UI_SimpleTalk>();
		return m_SimpleTalk;
	}
	private void DestroySimpleTalk()
	{
		if (m_SimpleTalk != null)
		{
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}

	private UI_Finger CreateFinger(GameObject parent)
	{
		// Same pattern as CreateSimpleTalk, and localPosition is also zeroed so the finger sits at
		// the parent's origin.
		DestroyFinger();
		GameObject go = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		go.transform.parent = parent.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		m_Finger = go.GetComponent<UI_Finger>();
		return m_Finger;
	}

	private void DestroyFinger()
	{
		if (m_Finger != null)
		{
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}

	private void TutorialProc()
	{
		System.Action<System.Action> TalkRuneDriver = (oncomplete) =>
		{
			// ルーンドライバが召喚
			string talkEventName = "talk_runedriver";
			Singleton<UIManager>.I.CommonUI.OpenTalk(talkEventName, gameObject, Singleton<TownManager>.I.Data.bgmName,
				() =>
				{
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(talkEventName);
					oncomplete();
				}
			);
		};
		// Runs only while the go-to-world tutorial is active and the "town_build_complete" flag is
		// unset. The three pages then show, and on close the flag is set, the rune driver talk
		// plays, and the bottom menu opens.
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial())
		{
			if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_complete"))
			{
				// 街の構築完了時はヘレーナが説明
				m_SimpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);

				// One OpenInfo holds three PageInfo pages, each with a message body and the same
				// NPC, shown in the order they are added.
				UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
				UI_SimpleTalk.PageInfo page = new UI_SimpleTalk.PageInfo();
				page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_END_0);
				page.SetCharacter(CardModel.Param.NPCIndex.Helena);
				info.m_PageInfos.Add(page);
				page = new UI_SimpleTalk.PageInfo();
				page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_END_1);
				page.SetCharacter(CardModel.Param.NPCIndex.Helena);
				info.m_PageInfos.Add(page);
				page = new UI_SimpleTalk.PageInfo();
				page.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_END_2);
				page.SetCharacter(CardModel.Param.NPCIndex.Helena);
				info.m_PageInfos.Add(page);

				m_SimpleTalk.Open(info, () =>
				{
					// チュートリアルフラグを立てる
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("town_build_complete");
					Destroy(m_SimpleTalk.gameObject);
					m_SimpleTalk = null;
					// ルーンドライバが召喚
					TalkRuneDriver(() =>
					{
						Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
					});
				});
			}
		}
	}

	private void OpenCutScene(UI_Talk talk)
	{
		// Plays the Title BGM, hides the talk while the cut scene loaded from pathCutScene plays
		// 1500 units below the origin, and turns off the sleep timeout. The completion handler
		// reverses these steps and advances the talk. CutSceneManager.onComplete is a single
		// assignable field, so a later cut scene replaces this handler.
		Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, true);
		m_Talk = talk;
		m_Talk.gameObject.SetActive(false);
		Object obj = Singleton<ResourceManager>.I.Load(pathCutScene);
		GameObject go = GameObject.Instantiate(obj) as GameObject;
		Singleton<CutSceneManager>.I.Play(go);
		go.transform.localPosition = Vector3.down * 1500f;
		Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false, 0f);
		Singleton<CutSceneManager>.I.onComplete = () =>
		{
			m_Talk.gameObject.SetActive(true);
			m_Talk.Next();
			Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 30f);
			Singleton<ResourceManager>.I.Unload(pathCutScene, this);
		};
	}
	private void OpenCutScene(UI_Talk.OpenCutSceneRequest request)
	{
		// バックグラウンド再生
		if (request.bgmIndex == SoundManager.BGM.None)
		{
			Singleton<SoundManager>.I.StopBGM();
		}
		else
		{
			Singleton<SoundManager>.I.Play(request.bgmIndex, true);
		}

		string pathCutScene = request.pathCutScene;
		// This local is captured by the completion lambda, which shows and advances the talk once
		// the cut scene ends.
		UI_Talk m_Talk = request.talk;
		if (m_Talk == null) return;
		m_Talk.gameObject.SetActive(false);
		// The UI, system GUI and main cameras are switched off during the scene and switched back
		// on in onComplete. The looping SE started below is stopped there too.
		Singleton<UIManager>.I.UICamera.gameObject.SetActive(false);
		Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(false);
		MainCamera.gameObject.SetActive(false);
		// SE再生
		if (request.isSpitSE)
		{
			Singleton<SoundManager>.I.PlaySplitSE(request.seName, true);
		}
		else
		{
			Singleton<SoundManager>.I.PlaySE(request.seName, true);
		}
		Object obj = Singleton<ResourceManager>.I.Load(pathCutScene);
		GameObject go = GameObject.Instantiate(obj) as GameObject;
		Singleton<CutSceneManager>.I.PlaySimple(go);
		go.transform.localPosition = Vector3.down * 2000f;
		Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false, 0f);
		Singleton<CutSceneManager>.I.onComplete = () =>
		{
			Singleton<SoundManager>.I.StopSELoop();
			Singleton<UIManager>.I.UICamera.gameObject.SetActive(true);
			Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(true);
			MainCamera.gameObject.SetActive(true);
			Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 30f);
			Singleton<ResourceManager>.I.Unload(pathCutScene, this);
			m_Talk.gameObject.SetActive(true);
			m_Talk.Next();
		};
	}

	IEnumerator CheckAnimator(Animator anim, System.Action onComplete)
	{
		// Polls at the end of each frame until the animator's object has no legacy Animation
		// component or it has stopped playing, then calls onComplete, which must not be null.
		while (anim.animation != null && anim.animation.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		onComplete();
	}
	IEnumerator PlayAnimation(Animation anim, System.Action onComplete)
	{
		// Same polling as CheckAnimator, but on an Animation component passed in directly.
		while (anim.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}
		onComplete();
	}
	public TownManager Suspend(System.Action onComplete)
	{
		// IsSuspend is set at once and this instance is returned for chaining, while the actual
		// teardown runs over later frames in SuspendImp.
		IsSuspend = true;
		StartCoroutine(SuspendImp(onComplete));
		return this;
	}

	IEnumerator SuspendImp(System.Action onComplete)
	{
		// Queued gold-value requests are flushed first, then each building whose direction changed
		// sends its rotation to the server, one request at a time.
		if (0 < queueRequestGetGoldValue.Count)
		{
			yield return StartCoroutine(CoroutineRequestQueueGetGoldValue());
		}

		foreach (var building in buildings)
		{
			if (!building.IsUpdateDirectionType)
			{
				continue;
			}
			yield return StartCoroutine(CoroutineRequestServerRotateBuilding(building, (int)building.DirectionType));
		}

		// The construction alarm is registered before Cleanup runs, while the buildings are still
		// in place to be read.
		RegisterTownLocalNotification();

		Cleanup();

		CloseUIAll();

		ScreenInUI(0.0f);

		//街の装飾UIも閉じる
		ClearRegulateUI();

		if (null != completeLogo)
		{
			Destroy(completeLogo);
			completeLogo = null;
		}
		if (null != rankUpLogo)
		{
			Destroy(rankUpLogo);
			rankUpLogo = null;
		}

		Singleton<GraphicsManager>.I.SetupLightMapTexture(null, null);  //お城のライトマップを解放する

		// onComplete runs before resources are unloaded and the object is deactivated.
		// Deactivation stops this object's coroutines, so it must stay the last step.
		if (onComplete != null)
		{
			onComplete();
		}

		Singleton<ResourceManager>.I.Unload(this);
		gameObject.SetActive(false);
	}

	public void Resume()
	{
		// Reverses Suspend: removes the construction alarm, reactivates the object and the town
		// panel, and rebuilds the town through Setup in MyHome mode.
		IsSuspend = false;
		ClearTownLocalNotification();
		gameObject.SetActive(true);
		TownPanel.SetActive(true);
		ClearRegulateUI();
		StartCoroutine(Setup(PlayingMode.MyHome));
	}


	public void RegisterTownLocalNotification()
	{
		if (NowPlayingMode != PlayingMode.MyHome)
		{
			return;
		}
		// Schedules a single alarm for the construction that will finish last. Example:
		// buildRestTime "01:00:00" started 20 minutes ago gives 40 minutes, or 2400 s. If that is
		// the largest value, the alarm is set for now plus 2400 s. If nothing is under
		// construction, resume stays 0 and no alarm is set.
		int resume = 0;
		foreach (var building in Buildings)
		{
			if (null == building.Info)
			{
				continue;
			}
			if (!BuiltBuildingModel.IsConstruct((BuiltBuildingModel.Status)building.Info.status, Singleton<GlobalDataManager>.I.m_Player.town.roomMaxNo))
			{
				continue;
			}
			// TimeSpan.Parse throws on a malformed string, so buildRestTime must be in TimeSpan
			// format.
			System.TimeSpan span = System.TimeSpan.Parse(building.Info.buildRestTime);
			System.TimeSpan diff = span - new System.TimeSpan(System.DateTime.Now.Ticks - building.ConstructStartTime.Ticks);
			if (resume < diff.TotalSeconds)
			{
				// Truncated to whole seconds. Only remaining times above the current maximum
				// replace it.
				resume = (int)(diff.TotalSeconds);
			}
		}
		if (0 < resume)
		{
			System.DateTime alarm = System.DateTime.Now;
			alarm = alarm.AddSeconds(resume);
			Singleton<GlobalDataManager>.I.SetTownConstructLocalNotification(alarm);
		}
	}

	public void ClearTownLocalNotification()
	{
		Singleton<GlobalDataManager>.I.SetTownConstructLocalNotification();
	}

	//オフラインタッチの街建物処理
	private void WalkingBuildingAction(Vector2 screen_pos)
	{
		// First tries a physics hit on the StageObject layer and takes the Building above the
		// collider. If that fails, it hits the Stage ground and finds the building covering a 1x1
		// rect at the hit's x and z.
		Building building = null;

		RaycastHit hit;
		//カメラからのraycastを当てて建物取れたらそれ
		if (Singleton<CameraManager>.I.GetHitInfoAtRayCastfromScreen(screen_pos, out hit, 1 << LayerMask.NameToLayer("StageObject")))
		{
			building = hit.collider.GetComponentInParent<Building>();
		}

		//建物取れなかったら座標から位置特定
		if (null == building)
		{
			Vector3 hit_pos = Vector3.zero;
			//地面とraycastぶつかってるか
			if (Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(screen_pos, ref hit_pos, 1 << LayerMask.NameToLayer("Stage")))
			{
				building = GetInsideBuilding(new Rect(hit_pos.x, hit_pos.z, 1.0f, 1.0f));
			}
		}

		if (null != building)
		{
			switch (building.Data.category)
			{
				// Every category starts the same routine. It is started by name in string form.
				case 0: StartCoroutine("JukeBoxRoutine"); break;
				case 1: StartCoroutine("JukeBoxRoutine"); break;
				default:
					StartCoroutine("JukeBoxRoutine");
					break;
			}
		}
	}
	IEnumerator JukeBoxRoutine()
	{
		// isRunningJukeBox prevents overlapping runs. The player cheers, the current BGM fades
		// over 1 s, and the next track starts after 0.5 s.
		if (isRunningJukeBox)
		{
			yield break;
		}
		isRunningJukeBox = true;
		TownUserController controller = Singleton<CharacterManager>.I.myChara.controller as TownUserController;
		Player p = controller.owner as Player;
		p.PlayEmotion(Refer.EmotionType.Banzai, true);

		// 次のBGMを取得
		SoundManager.BGM bgm = GetNextBGM();
		if (bgm == SoundManager.BGM.None)
		{
			yield break;
		}

		// フェードアウト
		Singleton<SoundManager>.I.StopBGM(1.0f);
		yield return new WaitForSeconds(0.5f);
		// 再生
		Singleton<SoundManager>.I.Play(bgm, true);

		isRunningJukeBox = false;
	}

	// BGMの取得
	private SoundManager.BGM GetNextBGM()
	{
		// Cycles through bgmList. Example: with 3 entries and index 2, the index becomes 3 and
		// wraps to 0. An empty list returns None and leaves the index unchanged.
		if (bgmList.Count == 0)
		{
			return SoundManager.BGM.None;
		}
		currentBGMIndex++;
		if (currentBGMIndex >= bgmList.Count)
		{
			currentBGMIndex = 0;
		}
		return bgmList[currentBGMIndex];
	}


	private void ChangeColor(TownThemeColor colors)
	{
		// Basement 0 sets only the sky multiplier, and basement 1 also sets the water horizon
		// color. Any other value sets no global colors.
		switch (Singleton<GlobalDataManager>.I.m_Player.town.basement)
		{
			case 0:
				Shader.SetGlobalColor("_BackGroundMulColor", colors[(int)TownThemeColor.ColorIndex.Sky]);
				break;
			case 1:
				Shader.SetGlobalColor("_BackGroundMulColor", colors[(int)TownThemeColor.ColorIndex.Sky]);
				Shader.SetGlobalColor("_HorizontalColor", colors[(int)TownThemeColor.ColorIndex.WaterHrzn]);
				break;
		}
		if (Data.NeedShipModel())
		{
			foreach (Renderer renderer in shipModel.GetComponentsInChildren<Renderer>(true))
			{
				for (int i = 0; i < renderer.materials.Length; ++i)
				{
					// Each material is matched against known shader names, and the first match
					// wins. It is switched to the matching Custom/Town shader and tinted with the
					// Building color. Unmatched materials are left as they are.
					if (renderer.materials[i].shader.name.Contains("Mobile/Unlit (Supports Lightmap)"))
					{
						renderer.materials[i].shader = Shader.Find("Custom/Town/Unlit (Supports Lightmap)");
						renderer.materials[i].SetColor("_Color", colors[(int)TownThemeColor.ColorIndex.Building]);
					}
					else if (renderer.materials[i].shader.name.Contains("Unlit/Transparent"))
					{
						renderer.materials[i].shader = Shader.Find("Custom/Town/Transparent Color");
						renderer.materials[i].SetColor("_Color", colors[(int)TownThemeColor.ColorIndex.Building]);
					}
					else if (renderer.materials[i].shader.name.Contains("Custom/Stage/Object/Cut"))
					{
						renderer.materials[i].shader = Shader.Find("Custom/Town/Object/Cut");
						renderer.materials[i].SetColor("_Color", colors[(int)TownThemeColor.ColorIndex.Building]);
					}
				}
			}
		}

		foreach (Renderer renderer in fieldMode.GetComponentsInChildren<Renderer>(true))
		{
			foreach (Material mat in renderer.materials)
			{
				// Field materials get the Field color. Materials whose shader did not match and
				// whose name contains "_wat" are collected once into waterMaterials instead of
				// being tinted.
				if (mat.shader.name.Contains("Mobile/Unlit (Supports Lightmap)"))
				{
					mat.shader = Shader.Find("Custom/Town/Unlit (Supports Lightmap)");
					mat.SetColor("_Color", colors[(int)TownThemeColor.ColorIndex.Field]);
				}
				else if (mat.shader.name.Contains("Unlit/Transparent"))
				{
					mat.shader = Shader.Find("Custom/Town/Transparent Color");
					mat.SetColor("_Color", colors[(int)TownThemeColor.ColorIndex.Field]);
				}
				else if (mat.name.Contains("_wat"))
				{
					if (!waterMaterials.Contains(mat))
						waterMaterials.Add(mat);
				}
			}
		}

		if (skyModel != null)
		{
			foreach (Renderer renderer in skyModel.GetComponentsInChildren<Renderer>(true))
			{
				for (int i = 0; i < renderer.materials.Length; ++i)
				{
					// Sky materials, when a sky model exists, get the Sky color. The particle
					// shader is handled here too.
					if (renderer.materials[i].shader.name.Contains("Mobile/Unlit (Supports Lightmap)"))
					{
						renderer.materials[i].shader = Shader.Find("Custom/Town/Unlit (Supports Lightmap)");
						renderer.materials[i].SetColor("_Color", colors[(int)TownThemeColor.ColorIndex.Sky]);
					}
					else if (renderer.materials[i].shader.name.Contains("Mobile/Particles/Alpha Blended"))
					{
						renderer.materials[i].shader = Shader.Find("Custom/Town/Alpha Blended");
						renderer.materials[i].SetColor("_Color", colors[(int)TownThemeColor.ColorIndex.Sky]);
					}
				}
			}
		}
	}

	//依頼建設物完了時の建物データ反映などの演出
	public void StartBuildingComposeActing(BuildingComposeModel info)
	{
		StartCoroutine(CoroutineBuildingCompose(info));
	}

	IEnumerator CoroutineBuildingCompose(BuildingComposeModel ret)
	{
		// Waits until the construct-complete and rank-up presentations have finished before
		// starting this one.
		while (IsConstructComplete || IsConstructRankup)
		{
			yield return new WaitForEndOfFrame();
		}

		// 建物選択を解除
		CancelSelectBuilding();

		// UI消去
		ScreenOutUI(1.0f);

		// 演出用カメラの初期化
		TownCamera camera = CameraManager.I.root3D.GetComponent<TownCamera>();
		// The camera's rotation and distance are reset to their defaults before moving to the
		// regulate camera.
		camera.SetRotateH(TownCamera.defaultRotationH);
		camera.SetDistance(TownCamera.defaultDistance, false);

		// 拡張建築物カメラへ移動
		SetRegulateCamera(true);

		// ここで街の装飾モードに入る
		InRegulateUI();

		// bActing is cleared by the menu callback, so the loop below holds the coroutine until the
		// open animation reports done. The same pattern is used again when the menu closes.
		var bActing = true;
		regionUpgradeMenu.Open(
			() =>
			{
				bActing = false;
			}
		);
		while (bActing)
		{
			yield return new WaitForEndOfFrame();
		}

		// playerデータを変える
		Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;

		// Each consumed building leaves userCityBuildingArr and adds one to materialList under its
		// bId. Example: two consumed buildings with the same bId and no existing entry create an
		// entry with num 1, which is then raised to 2. The scene object is destroyed even when no
		// data entry was found.
		List<int> ubIdList = ret.result.materialIds;
		foreach (int ubId in ubIdList)
		{
			List<TownModel.BuiltBuildingInfo> builtList = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr;
			TownModel.BuiltBuildingInfo builtInfo = builtList.Find(o => o.ubId == ubId);
			if (builtInfo != null)
			{
				// 消えるやつ
				Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Remove(builtInfo);

				// 素材として使われた場合はmaterialListに追加
				TownModel.MaterialInfo info = Singleton<GlobalDataManager>.I.m_Player.town.materialList.Find(o => o.bId == builtInfo.bId);
				if (info != null)
				{	// 同じ建物が素材一覧にあった場合
					info.num++;
				}
				else
				{	// 素材一覧に無かった場合
					TownModel.MaterialInfo tempInfo = new TownModel.MaterialInfo();
					tempInfo.bId = builtInfo.bId;
					tempInfo.num = 1;
					Singleton<GlobalDataManager>.I.m_Player.town.materialList.Add(tempInfo);
				}
			}
			//消えるもの取り除く
			Building destroy = buildings.Find(o => o.Info.ubId == ubId);
			if (destroy != null)
			{
				DestroyBuilding(destroy);
			}
		}

		// For each kept material, only the first keep entry with the same bId at the master's last
		// level is reduced. Example: a keep of 5 minus 2 leaves 3, while 5 minus 7 leaves -2 and
		// the entry is removed. The amount is then added to materialList either way.
		List<TownModel.MaterialInfo> matlist = ret.result.subKeepBuildings;
		foreach (TownModel.MaterialInfo matInfo in matlist)
		{
			for (int i = 0; i < Singleton<GlobalDataManager>.I.m_Player.town.keepList.Count; ++i)
			{
				TownModel.KeepInfo keepInfo = Singleton<GlobalDataManager>.I.m_Player.town.keepList[i];

				if (matInfo.bId != keepInfo.bId)
				{
					continue;
				}

				BuildingModel.Param param = Singleton<GlobalDataManager>.I.buildingMaster[matInfo.bId];
				if (param == null)
				{
					continue;
				}

				if (keepInfo.bLevel != param.GetLastBuildingInfo().bLevel)
				{
					continue;
				}
				// サーバーからのデータに合わせて格納の減算
				keepInfo.num -= matInfo.num;
				if (keepInfo.num <= 0)
				{
					Singleton<GlobalDataManager>.I.m_Player.town.keepList.Remove(keepInfo);
				}

				break;
			}

			// 素材リストには加算しておく
			TownModel.MaterialInfo info = Singleton<GlobalDataManager>.I.m_Player.town.materialList.Find(o => o.bId == matInfo.bId);
			if (info != null)
			{	// 同じ建物が素材一覧にあった場合
				info.num += matInfo.num;
			}
			else
			{	// 素材一覧に無かった場合
				Singleton<GlobalDataManager>.I.m_Player.town.materialList.Add(matInfo);
			}
		}

		// The server's item counts overwrite local ones, and items not yet in stock are appended.
		if (ret.result.afterItems != null)
		{
			List<ItemModel.Param> items = ret.result.afterItems;
			foreach (ItemModel.Param item in items)
			{
				ItemModel.Param tempItem = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(o => o.iId == item.iId);
				if (tempItem == null)
				{
					Singleton<GlobalDataManager>.I.m_Player.stockItems.Add(item);
				}
				else
				{
					tempItem.num = item.num;
				}
			}
		}

		// 追加される建物
		List<TownModel.BuiltBuildingInfo> addBuilding = ret.result.addUserCityBuilding;
		// Each Build coroutine is started without waiting. The data entry is appended only in its
		// callback, which can come after the refresh and path scan below.
		foreach (TownModel.BuiltBuildingInfo info in addBuilding)
		{
			StartCoroutine(
				Build(info,
					(Building building) =>
					{
						Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Add(info);
					}
				)
			);
		}

		// Data is pointed back at the player's town before the tutorial, info refresh and
		// path-finding rescan.
		Data = Singleton<GlobalDataManager>.I.m_Player.town;
		Singleton<TownManager>.I.MainMenu.TutorialProc();
		Singleton<TownManager>.I.RefreshTownInfo();
		Singleton<PathFindingManager>.I.Scan();

		// UI復帰
		bActing = true;
		regionUpgradeMenu.CloseNotInformation(
			() =>
			{
				bActing = false;
			}
		);
		while (bActing)
		{
			yield return new WaitForEndOfFrame();
		}

		// The UI is restored only after the menu's close animation reports done, and then the
		// camera and regulate mode are exited.
		ScreenInUI(1.0f);
		SetRegulateCamera(false);
		OutRegulateUI();
	}

	// 探索所との行き来出来るものだったら移動する
	public void ExploreEntrance(Building target)
	{
		// 状態遷移(探索移動へ
		if (target.IsExploreEntrance())
		{
			// Acts only on explore entrances. It marks the transition, closes the menu, plays the
			// decide SE and hands the tapped building to the explore-move state.
			isExploreTransition = true;
			BuildingMenu.Close();
			Singleton<SoundManager>.I.PlaySE(SoundManager.SE.decide.ToString());

			TownStateExploreMove nextState = null;
			nextState = new TownStateExploreMove(this);
			nextState.tapBuilding = target;
			state.SetState(nextState);

			ScreenOutUI(1.0f);
			ClearTapTargetBuilding();
		}
	}
	// 街の建物に注目してもらうイベント
	public void BuildingLook(Building target, System.Action onComplete = null)
	{
		// Each walker gets a hate entry with infinite accumulation and no volatilization toward
		// the target, then moves to it. Random.Range with ints excludes the max, so the interval
		// is 2, 3 or 4.
		bool perfect = true;
		bool dont_cancel = false;
		float interval_max = 3.0f;
		float accumulation = Mathf.Infinity;
		foreach (var walker in walkCharas)
		{
			interval_max = Random.Range(2, 5);
			walker.HateMap.Add(new Character.HateWrapper(target, new Hate() { Accumulation = accumulation, Volatilization = 0.0f }));
			walker.SetTargetObject(target);
			walker.MoveToTarget(perfect, dont_cancel, interval_max);
		}
		// The look state receives the target and onComplete, and is set after all walkers have
		// been sent.
		TownStateBuildingLook nextState = null;
		nextState = new TownStateBuildingLook(this);
		nextState.targetBuilding = target;
		nextState.m_onComplete = onComplete;
		state.SetState(nextState);
	}
	// 街の建物に注目してもらうイベントを中止する(元に戻す)
	public void BuildingLookClose()
	{
		// Returns to idle at once. Citizens are reset 0.7 s later by ResetCitizen.
		TownStateIdle nextState = null;
		nextState = new TownStateIdle(this);
		state.SetState(nextState);
		StartCoroutine(ResetCitizen());
	}
	public IEnumerator ResetCitizen()
	{
		yield return new WaitForSeconds(0.7f);
		foreach (var walker in walkCharas)
		{
			// Idle状態にする(Idleを揃えておくため,見た目が綺麗
			TownCitizenController tcc = walker.gameObject.GetComponent<TownCitizenController>();
			tcc.ResetIdling();

			walker.HateMap.Clear();
			walker.Idle();
		}
	}
	private bool CheckExtedData(CardModel.Param nowCard, CardModel.Param updateCard)
	{
		// True only when both cards exist, share a UcId, and the current card has extendData while
		// the update lacks it.
		if (nowCard != null && nowCard.extendData != null && updateCard != null && updateCard.extendData == null && nowCard.UcId == updateCard.UcId) return true;
		return false;
	}
	//地下が開いたかどうかを返す
	public bool IsOpenBasement()
	{
		// False when there is no town data. Otherwise it is true if any built building has bId 46.
		if (Data == null || Data.userCityBuildingArr == null) return false;
		return Data.userCityBuildingArr.Any((TownModel.BuiltBuildingInfo b) => { return b.bId == 46; });
	}
	//大工のメニューを開いていたら在庫数を常に反映するようにする
	public void RefreshCarpenterNum()
	{
		// Refreshes the carpenter stock only when the basement is open and the menu exists.
		if (IsOpenBasement() && carpenterMenu != null)
		{
			carpenterMenu.Refresh();
		}
	}
	// 美術館のチュートリアルが終了した時
	public void MuseumTutorilEnd()
	{
		// Both tutorial flags are set before the start notice, and city bases then become
		// targetable.
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(GlobalDataManager.MUSEUM_THEATER_APPEAR);	// 劇場チュートリアル
		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(GlobalDataManager.MUSEUM_TUTORIAL_END);	// 美術館チュートリアル終了
		Singleton<GlobalDataManager>.I.SetEndMuseumTutorialStart();

		CityBases.IsTargetable = true;
	}

	public void InstantiateTargetBalloon(Building build)
	{
		// Only one balloon exists at a time. It is placed under the FieldPanel child of UIParent,
		// with scale reset after reparenting.
		DeleteTargetBalloon();
		targetBalloonObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownTargetBalloon")) as GameObject;
		targetBalloonObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
		targetBalloonObject.transform.localScale = Vector3.one;
		targetBalloon = targetBalloonObject.GetComponent<TownTargetBalloon>();
		targetBalloon.Show(true, build);
		targetBalloonObject.SetActive(true);
	}

	public void DeleteTargetBalloon()
	{
		if (targetBalloonObject != null)
		{
			Destroy(targetBalloonObject);
		}
		// The component reference is cleared even when no balloon object existed.
		targetBalloon = null;
	}

	#region BGM
	public void SetBGM()
	{
		Singleton<SoundManager>.I.Play(GetCurrentBGM(), true);
	}

	public string GetDefaultBGM()
	{
		// The extend data's BGM wins when it is non-empty. Otherwise the town's bgmName is used.
		if (m_extendData != null && !System.String.IsNullOrEmpty(m_extendData.bgm))
		{
			return m_extendData.bgm;
		}

		return Data.bgmName;
	}

	/// <summary>
	/// 現在の場所のBGM。ジュークボックスの設定を反映
	/// </summary>
	/// <returns>The current BGM.</returns>
	private string GetCurrentBGM()
	{
		var musicID = Singleton<GlobalDataManager>.I.m_CommonSaveData.jukeBox.MusicId;
		// The jukebox choice is used only in MyHome mode on basement 0 or 1, as the enum's name
		// string. Otherwise the default BGM is used.
		if (musicID != SoundManager.BGM.None && NowPlayingMode == PlayingMode.MyHome)
		{
			if (Data.basement == 1 || Data.basement == 0)
			{
				return musicID.ToString();
			}
		}

		return GetDefaultBGM();
	}
	#endregion
	private void MoveGalleryRoom(bool isMoveNext)
	{
		Singleton<TownManager>.I.ShowWalkCharasEventIcon(false);
		Singleton<TownManager>.I.DeleteTargetBalloon();
		int nowRoom = Singleton<GlobalDataManager>.I.m_Player.town.roomNo;
		int maxRoom = Singleton<GlobalDataManager>.I.m_Player.town.roomMaxNo;
		// Cycles roomNo through 0..roomMaxNo inclusive. Example: with a max of 2, next from 2
		// gives 0 and previous from 0 gives 2. The town scene then reloads in Gallery basement
		// mode.
		if (isMoveNext)
		{
			nowRoom++;
			if (nowRoom > maxRoom)
			{
				nowRoom = 0;
			}
		}
		else
		{
			nowRoom--;
			if (nowRoom < 0)
			{
				nowRoom = maxRoom;
			}
		}
		Singleton<GlobalDataManager>.I.m_Player.town.roomNo = nowRoom;

		Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Gallery;

		SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
	}
}
