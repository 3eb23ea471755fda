/*
 * Drives the town scene's one-off sequences: the construction-complete logo and dialogs, the
 * rank-up banner, the region-upgrade cutscene, the end of character evolution and memory events,
 * and the server requests that build or level up buildings. Most sequences follow the same
 * pattern. They raise a busy flag such as IsConstructComplete or IsConstructRankup and lock the
 * camera and UI with SetRegulateCamera(true)/InRegulateUI. They then clear the flag and release
 * the locks inside the callback that ends the sequence. Later sequences poll those flags, so the
 * rank-up waits for construction-complete, and the region upgrade waits for both. Network calls
 * are bracketed by WaitForRequest and SetWaitRequest, so one request finishes before the next
 * starts.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public partial class TownManager : Singleton<TownManager>
{
#region 建造

	#region 建造完了演出

	/// <summary>
	/// 建造完了演出コルーチン
	/// </summary>
	/// <returns>The process construct complete.</returns>
	private IEnumerator CoroutineProcessConstructCompleteActing(Building target)
	{
		// The flag stays true until the final dialog is dismissed, not just until the logo ends,
		// so CoroutineProcessRankupActing and CoroutineProcessRegionUpgrade keep waiting through
		// the whole dialog.
		IsConstructComplete = true;
		// Camera and UI locks set here are released after the logo and camera return, before the
		// dialog opens; the dialog itself runs with input unlocked.
		SetRegulateCamera(true);
		InRegulateUI();

		// BGM停止
		Singleton<SoundManager>.I.StopBGM(0f);

		// カメラ移動
		MainCamera.SetupCompleteMode(target);

		// ロゴ読み込み
		completeLogo = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Town/UI_CompleteLogo"));
		// The logo instance is kept in the completeLogo field as well as in this local, so code
		// elsewhere in the class can destroy it; the null check after the logo reflects that.
		var logo = completeLogo.GetComponent<CompleteLogo>();
		logo.transform.parent = TownPanel.transform;
		logo.transform.localPosition = Vector3.zero;
		logo.transform.localScale = Vector3.one;
		logo.transform.localRotation = Quaternion.identity;

		// ロゴ演出
		yield return StartCoroutine(logo.PlayLogo(target));
		
		// completeLogo may already have been destroyed and cleared while PlayLogo was running, so
		// it is checked before destroying.
		if (null != completeLogo)
		{
			GameObject.Destroy(completeLogo);
			completeLogo = null;
		}
		
		// カメラ戻す
		var editInBuilding = ( Data.basement == 3 );
		// Returns to edit mode looking at where the completion camera ended; the second argument
		// is true only when Data.basement equals 3.
		MainCamera.SetupEditMode(MainCamera.lookPositionEnd, editInBuilding);

		// BGM再開
		Singleton<SoundManager>.I.ResumeBGM();

		// Locks are released in the reverse order they were taken, before the OK dialog, so the
		// dialog is not blocked by the UI regulation.
		SetRegulateCamera(false);
		OutRegulateUI();
		
		// ダイアログ
		string msg = target.Data.name;
		
		// レベルのある建物の場合はレベルを表示する
		if (target.Data.Category != Refer.BuildingCategory.Decoration || target.HasMultiLevel() )
		{
			// Any non-decoration gets the level suffix, and a decoration gets it only if it has
			// more than one level. For example, a single-level decoration named "Fountain" shows
			// just "Fountain" followed by its description.
			msg += " " + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_LV) + target.Level;
		}
		
		// Two newlines put a blank line between the name/level header and the description body.
		msg += "\n\n";
		msg += target.Data.description;

		// The final false argument is passed through to OpenDialog unchanged; the callback runs
		// when the single OK button is pressed.
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, msg, (selected) =>
		{
			// Cleared first so that a rank-up waiting on this flag can proceed while the follow-up
			// talk event starts.
			IsConstructComplete = false;

			// 完了会話イベント
			var talkFileName = target.GetConstructionCompleteTalkFileName();
			// A trade-shop tutorial takes priority over the building's own completion talk. The
			// target is passed along so the talk coroutine can open the shop help page afterwards.
			// Only when neither talk applies does the tutorial step run directly.
			if( target.HasTradeShopTutorial() )
			{
				StartTalkEventAssetNameActing( target.trade_shop_info.assetName, target );
			}
			else if( !string.IsNullOrEmpty( talkFileName ) )
			{
				StartTalkEventAssetNameActing( talkFileName );
			}
			else
			{
				TutorialProc();
			}
		}, false);
	}

	/// <summary>
	/// Batch version for several buildings finishing at once. It shows one scrolling summary dialog
	/// instead of a logo per building. It returns whether any building has a follow-up talk, which
	/// the caller can use before the dialog is closed. The talks themselves are played later by
	/// PostProcessConstructCompleteAllActing.
	/// </summary>
	private bool ProcessConstructCompleteAllActing( Building[] targetList )
	{
		IsConstructComplete = true;
		SetRegulateCamera(true);
		InRegulateUI();

		// ダイアログ
		string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_COMPLETE_DIALOG_SUBTITLE) + System.Environment.NewLine;
		// OR-accumulated across all targets: true if at least one has a completion talk file or a
		// trade-shop tutorial; an empty array leaves it false and still opens a dialog with only
		// the subtitle.
		var talk = false;
		
		for( int i = 0;i < targetList.Length;++i )
		{
			var target = targetList[i];
			var talkFileName = target.GetConstructionCompleteTalkFileName();
			talk |= !string.IsNullOrEmpty( talkFileName );
			talk |= target.HasTradeShopTutorial();
			// Each building adds one line, "name  Lv.N", so three buildings give a subtitle line
			// plus three entries.
			msg += target.Data.name + "  Lv." + target.Level + System.Environment.NewLine;
		}

		// まとめて完成通知を開いている間はモーダルをかけない
		var dialogObj = Resources.Load( "UI/Prefabs/UI_ScrollDialog" );
		// Declared before the call so the callback closure can reference the instance returned by
		// OpenOtherDialog and destroy it when OK is pressed.
		UI_Dialog dialog = null;
		dialog = Singleton<UIManager>.I.CommonUI.OpenOtherDialog<UI_Dialog>(
			dialogObj, UI_Common.Layer.PriorityHigh, Dialog.Type.OK, msg,
			(selected) =>
			{
				SetRegulateCamera(false);
				OutRegulateUI();

				// The dialog object is destroyed before the follow-up coroutine starts, so the
				// talk events do not open underneath the summary.
				if( dialog != null )
				{
					// ダイアログは先に消しておく。
					GameObject.Destroy( dialog.gameObject );
					dialog = null;
				}
				IsConstructComplete = false;
				// Follow-up talks are chained only after OK, so they never overlap the summary
				// dialog.
				StartCoroutine( PostProcessConstructCompleteAllActing( targetList ) );
			}, false );
		return talk;
	}

	/// <summary>
	/// Same batch flow, but driven by server build records. Each record is matched to a placed
	/// Building by ubId. The level shown comes from the record's bLevel, not Building.Level, so it
	/// reflects the server's value. Records with no placed building still get a line from the
	/// building master, and they are skipped if the master has no entry.
	/// </summary>
	private bool ProcessConstructCompleteAllActing( IEnumerable<TownModel.BuiltBuildingInfo> buildingInfos, Building[] buildings )
	{
		IsConstructComplete = true;
		SetRegulateCamera(true);
		InRegulateUI();

		var talk = false;

		// ダイアログ
		string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_BUILD_COMPLETE_DIALOG_SUBTITLE) + System.Environment.NewLine;
		
		foreach( var win in buildingInfos )
		{
			var target = win;
			// FirstOrDefault yields null when no placed building has this ubId, which sends the
			// record to the master-data fallback below; only matched buildings contribute to the
			// talk flag.
			Building building = buildings.FirstOrDefault( b => ( b.Info.ubId == target.ubId ) );
			if( building != null )
			{
				var talkFileName = building.GetConstructionCompleteTalkFileName();
				talk |= !string.IsNullOrEmpty( talkFileName );
				talk |= building.HasTradeShopTutorial();
				msg += building.Data.name + "  Lv." + target.bLevel + System.Environment.NewLine;
			}
			else
			{
				// Lookup by bId in the global building master; an unmatched record contributes
				// only its name and level, never a talk.
				var mb = Singleton<GlobalDataManager>.I.buildingMaster[ target.bId ];
				if( mb != null )
				{
				    msg += mb.name + "  Lv." + target.bLevel + System.Environment.NewLine;
				}
			}
		}

		// まとめて完成通知を開いている間はモーダルをかけない
		var dialogObj = Resources.Load( "UI/Prefabs/UI_ScrollDialog" );
		UI_Dialog dialog = null;
		dialog = Singleton<UIManager>.I.CommonUI.OpenOtherDialog<UI_Dialog>(
			dialogObj, UI_Common.Layer.PriorityHigh, Dialog.Type.OK, msg,
			(selected) =>
			{
				SetRegulateCamera(false);
				OutRegulateUI();

				if( dialog != null )
				{
					// ダイアログは先に消しておく。
					GameObject.Destroy( dialog.gameObject );
					dialog = null;
				}
				IsConstructComplete = false;
				// The follow-up receives the whole buildings array rather than only those matched
				// above, so talk events are looked up for every building in it.
				StartCoroutine( PostProcessConstructCompleteAllActing( buildings ) );
			}, false );
		return talk;

	}

	/// <summary>
	/// Plays follow-up talks one building at a time, in array order. Each yield waits for the talk
	/// coroutine, which finishes once its request is issued. The talk then runs from the network
	/// callback, so WaitForRequest in the next call is what keeps the requests from overlapping.
	/// TutorialProc runs once after the loop, even if no building had a talk.
	/// </summary>
	private IEnumerator PostProcessConstructCompleteAllActing( Building[] targetList )
	{
		for( int i = 0;i < targetList.Length;++i )
		{
			Building target = targetList[i];
			var talkFileName = target.GetConstructionCompleteTalkFileName();
			if( target.HasTradeShopTutorial() )
			{
				yield return StartTalkEventAssetNameActing( target.trade_shop_info.assetName, target );
			}
			else if( !string.IsNullOrEmpty( talkFileName ) )
			{
				yield return StartTalkEventAssetNameActing( talkFileName );
			}
		}
		
		TutorialProc();
	}

	/// <summary>
	/// Returned Coroutine lets callers yield on it, as PostProcessConstructCompleteAllActing does.
	/// </summary>
	public Coroutine StartTalkEventAssetNameActing( string talkFileName )
	{
		return StartCoroutine( CoroutineProcessTalkEventAssetName( talkFileName ) );
	}

	/// <summary>
	/// The overload with a target lets the completion talk open the trade-shop help page afterwards
	/// for a level-1 shop.
	/// </summary>
	public Coroutine StartTalkEventAssetNameActing( string talkFileName, Building target)
	{
		return StartCoroutine( CoroutineProcessTalkEventAssetName( talkFileName, target ) );
	}

	/// <summary>
	/// The server decides whether the named talk is enabled and which asset to play. The UI is
	/// locked from the start until the response arrives. Success with enable == 1 plays the
	/// returned asset under a fresh camera/UI lock. Any other success goes straight to
	/// TutorialProc. An error offers a retry, or else the fatal scene.
	/// </summary>
	private IEnumerator CoroutineProcessTalkEventAssetName( string talkFileName, Building target = null )
	{
		// Locks the UI before waiting, so nothing else can be tapped while an earlier request
		// drains.
		Singleton<TownManager>.I.InRegulateUI();
		yield return StartCoroutine(WaitForRequest());

		var request = new TownTalkAssetNameModel.Request();
		request.assetName = talkFileName;

		// Marks a request as in flight; it is cleared on success before the talk opens, or inside
		// the error dialog callback.
		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<TownTalkAssetNameModel.Request, TownTalkAssetNameModel> (TownTalkAssetNameModel.Request.path, 
		
		                                                                                      request,
		                                                                                      (result) =>
		{
		   // The first UI lock is released as soon as any response arrives, whether success or
		   // error.
		   Singleton<TownManager>.I.OutRegulateUI();
		   App.Network.Error error = result.Error;
		   switch (error)
		   {
		   case App.Network.Error.None:
		   {
			   SetWaitRequest(false);

			   // Only enable == 1 plays the talk; any other value skips straight to the tutorial
			   // step.
			   if( result.result.enable == 1 )
			   {
				   Singleton<TownManager>.I.SetRegulateCamera(true);
				   Singleton<TownManager>.I.InRegulateUI();
				   
				   // The talk plays with the current town BGM name; its close callback undoes the
				   // locks taken on the two lines above.
				   Singleton<UIManager>.I.CommonUI.OpenTalk(result.result.assetName, gameObject, Singleton<TownManager>.I.Data.bgmName, () => 
				   {
					   Singleton<TownManager>.I.OutRegulateUI();
					   Singleton<TownManager>.I.SetRegulateCamera(false);

					   // 商店で完成したら同時に完了通知に説明を表示
					   if( target != null && target.trade_shop_info != null && target.Level == 1 && target.trade_shop_info.EnableOpenTrade( GetNowDateTime() ) && !string.IsNullOrEmpty( target.trade_shop_info.helpWebView ) )
					   {
						   Singleton<NotificationManager>.I.Open( target.trade_shop_info.GetHelpWebViewUrl(), null );
					   }
					   
					   TutorialProc();
					   return;
				   } );
			   }
			   else
			   {
				   TutorialProc();
			   }
			   break;
		   }
		   default:
			   // On Yes the retry uses the one-argument overload, so the target is not carried
			   // over and the shop help check sees a null target.
			   Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error, (sel) => 
			   {
				   // The wait flag is cleared before retrying, so the retried call's
				   // WaitForRequest does not block on this failed request.
				   SetWaitRequest(false);
				   if (sel == Dialog.Result.Yes)
				   {
					   StartTalkEventAssetNameActing(talkFileName);
				   }
				   else
				   {
					   SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				   }
				   return;
			   });
			   break;
		   }
		}, string.Empty);
		
	}

	#endregion
	
	#region ランクアップ演出

	/// <summary>
	/// ランクアップ演出
	/// </summary>
	private IEnumerator CoroutineProcessRankupActing(string message, List<BuildingCompleteModel.OpenBuilding> buildingList)
	{
		// Stays true until the banner's m_OnComplete fires; CoroutineProcessRegionUpgrade waits on
		// it.
		IsConstructRankup = true;
		
		// 建造物完成中は待機
		while (IsConstructComplete)
		{
			// Polls once per frame until the construction-complete dialog has been dismissed, so
			// the two presentations never overlap.
			yield return new WaitForEndOfFrame();
		}

		// BGM停止
		Singleton<SoundManager>.I.StopBGM(0f);

		// ランクアップ表示
		rankUpLogo = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_RankUp")) as GameObject;
		// The instance is kept in the rankUpLogo field as well, for the same reason as
		// completeLogo above.
		var rankup = rankUpLogo.GetComponent<UI_RankUp>();
		rankup.transform.parent = TownPanel.transform;
		rankup.transform.localPosition = Vector3.zero;
		rankup.transform.localScale = Vector3.one;
		rankup.transform.localRotation = Quaternion.identity;
		rankup.Open(message, buildingList);
		// The coroutine ends right after registering this handler; BGM resumes and the flag clears
		// only when the banner reports completion.
		rankup.m_OnComplete += () =>
		{
			// BGM再開
			Singleton<SoundManager>.I.ResumeBGM();

			// Guarded because rankUpLogo may already have been cleared by the time the banner
			// completes.
			if (null != rankUpLogo)
			{
				GameObject.Destroy(rankUpLogo);
				rankUpLogo = null;
			}
			IsConstructRankup = false;
		};
	}

	#endregion

	/// <summary>
	/// Public entry point; the coroutine waits for any running construct-complete or rank-up
	/// sequence before starting.
	/// </summary>
	public void StartRegionUpgradeActing()
	{
		StartCoroutine(CoroutineProcessRegionUpgrade());
	}

	/// <summary>
	/// Region-upgrade cutscene, which runs in order: fade out the UI, spawn carpenters that walk to
	/// positions from region master data, follow the first carpenter with the camera, and wait
	/// until every carpenter reaches the Working step or 30 seconds pass. It then opens the upgrade
	/// menu, waits for it, removes the carpenters, rebuilds the field model for the player's
	/// region, recolors, closes the menu, and restores the camera, UI and BGM.
	/// </summary>
	private IEnumerator CoroutineProcessRegionUpgrade()
	{
		while (IsConstructComplete || IsConstructRankup)
		{
			yield return new WaitForEndOfFrame();
		}

		// Deselects any building first so selection UI does not stay open during the cutscene.
		CancelSelectBuilding(null, true);
		ScreenOutUI(1.0f, true);

		// マスター
		var data = Singleton<GlobalDataManager>.I.townMaster.GetRegionInfo(Singleton<GlobalDataManager>.I.m_Player.town.regionId, (TownModel.BasementType)Data.basement);

		// カメラ
		var cam = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();

		SetRegulateCamera(true);
		InRegulateUI();

		// Every carpenter spawns at the city base's x/z position on the ground plane (y = 0),
		// facing the base's rotation.
		Vector3 pos = CityBases.ModelObject.transform.position;
		Quaternion rot = CityBases.ModelObject.transform.rotation;
		List<Character> regionCarpenter = new List<Character>();
		for (int i = 0; i < data.carpenterNum; i++)
		{
			int posX, posZ;
			data.GetCarpenterPos(i, out posX, out posZ);

			// 大工を生成
			var chara = Singleton<CharacterManager>.I.PopTownCarpenter(new Vector3(pos.x, 0, pos.z), rot);
			// Speeds scale from each character's own coefficient. For example, a coefficient of 1
			// gives run 8 and walk 3.
			chara.RunSpeed = chara.MoveSpeedCoefficient * 8f;
			chara.WalkSpeed = chara.MoveSpeedCoefficient * 3f;
			// CharactorScale and characterColor are shared fields of this class, so every
			// carpenter gets the same look.
			chara.transform.localScale = CharactorScale;
			chara.StatusColor = characterColor; //とりあえず色はそれっぽく。
			chara.gameObject.layer = LayerMask.NameToLayer("StageObject");
			var ret = chara.gameObject.AddComponent<TownRegionCarpenterController>();
			ret.TargetPosition = Building.GetFieldPosition(posX, posZ);

			// Collisions with the field's wall colliders and all building colliders are ignored,
			// so carpenters can walk straight through to their target cells.
			Transform collisionWall = fieldMode.transform.FindChild("WallCollider");
			if (null != collisionWall)
			{
				BoxCollider[] boxColliders = collisionWall.GetComponentsInChildren<BoxCollider>();
				foreach (var wallCollider in boxColliders)
				{
					Physics.IgnoreCollision(wallCollider, chara.transform.collider);
				}
			}

			if (null != buildingRoot)
			{
				BoxCollider[] boxColliders = buildingRoot.GetComponentsInChildren<BoxCollider>();
				foreach (var wallCollider in boxColliders)
				{
					Physics.IgnoreCollision(wallCollider, chara.transform.collider);
				}
				CapsuleCollider[] capsuleColliders = buildingRoot.GetComponentsInChildren<CapsuleCollider>();
				foreach (var wallCollider in capsuleColliders)
				{
					Physics.IgnoreCollision(wallCollider, chara.transform.collider);
				}
			}

			regionCarpenter.Add(chara);
			// The camera follows only the first carpenter; with carpenterNum of 0 no target is set
			// and the wait loop below ends on its first pass.
			if (i == 0)
			{
				cam.TargetCharacter = chara;
			}
		}

		cam.SetRotateH(TownCamera.defaultRotationH);
		cam.SetDistance(TownCamera.defaultDistance, false);

		bool bMoveEnd = false;
		// A time limit in UI delta time: the loop stops after 30 seconds even if some carpenter
		// never reaches Working, and at 60 fps that is about 1800 frames.
		float fMoveLimitTime = 30f;
		while (!bMoveEnd)
		{
			// Assumed finished until any carpenter is found not yet in the Working step; one
			// laggard keeps the loop running.
			bMoveEnd = true;
			foreach (Character chara in regionCarpenter)
			{
				TownRegionCarpenterController controller = chara.GetComponent<TownRegionCarpenterController>();
				if (controller.Step != TownRegionCarpenterController.StepID.Working)
				{
					bMoveEnd = false;
					break;
				}
			}

			fMoveLimitTime -= Singleton<TimeManager>.I.DeltaTimeUI;
			if (fMoveLimitTime <= 0.0f)
			{
				// 移動時間制限
				break;
			}

			yield return new WaitForEndOfFrame();
		}

		// Stops following and switches to a slow zoom to half the maximum distance for the menu
		// view.
		cam.TargetCharacter = null;
		cam.zoomLerpTime = 0.02f;
		cam.SetRotateH(TownCamera.maxRotationH);
		cam.SetDistance(TownCamera.kMaxDistance / 2, false);

		bool bActing = true;
		// bActing is captured by the callback; the loop below polls it each frame until the menu
		// reports it has opened.
		regionUpgradeMenu.Open(() =>
		{
			bActing = false;
		});
		while (bActing)
		{
			yield return new WaitForEndOfFrame();
		}

		cam.TargetCharacter = null;
		foreach (Character chara in regionCarpenter)
		{
			Singleton<CharacterManager>.I.DePopCharacter(chara, true);
		}

		// The field model is rebuilt for the player's current region, then recolored with the
		// theme color, before the menu closes.
		yield return StartCoroutine(Singleton<TownManager>.I.SetupFieldModel(Singleton<GlobalDataManager>.I.m_Player.town.regionId));
		ChangeColor(GetThemeColor());
		
		bActing = true;
		regionUpgradeMenu.Close(() =>
		{
			bActing = false;
		});
		while (bActing)
		{
			yield return new WaitForEndOfFrame();
		}

		// Restores the default zoom speed that was lowered to 0.02 for the menu view.
		cam.zoomLerpTime = FieldCamera.defaultZoomLerpTime;
		cam.SetRotateH(TownCamera.defaultRotationH);
		cam.SetDistance(TownCamera.defaultDistance, false);

		ScreenInUI(1.0f, true, true, true, true);

		// 新しい背景でBGMかけ直し
		Singleton<SoundManager>.I.StopBGM(0f);
		Singleton<SoundManager>.I.ResumeBGM();

		SetRegulateCamera(false);
		OutRegulateUI();
	}

#endregion
	
#region キャラ進化/二段階進化

	/// <summary>
	/// Stores the evolving card's id and rarity in shared properties before switching scenes;
	/// StartCharaEvoluEnd reads EvoluCardId afterwards.
	/// </summary>
	public void StartCharaEvolu(int cid, int rarity)
	{
		IsEvolu = true;
		EvoluCardId = cid;
		EvoluRarity = rarity;
		
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.CharaEvolu, true);
	}

	public void StartCharaSecondEvolu( CardModel.Param card )
	{
		IsSecondEvolu = true;
		EvolutionCardBefore = card;
		// The after-card is looked up by unique card id (ucId) in the player's current stock, so
		// it holds the post-evolution data.
		EvolutionCardAfter = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => (o.ucId == card.ucId) );
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.CharaSecondEvolu, true);
	}
	
	public CardModel.Param EvolutionCardBefore{ get; protected set; }
	public CardModel.Param EvolutionCardAfter{ get; protected set; }
	
	public bool IsSecondEvolu { get; protected set; }

#endregion

#region キャラの思い出発現イベント
	public bool IsCharaMemoryEvent{ get; protected set; }
	/// <summary>
	/// The optional action detail is kept in CharaEventActionDetail; CharaMemoryEventEnd shows its
	/// description if one was given.
	/// </summary>
	public void StartCharaMemoryEvent( CardModel.Param param, TownCitizenGreetModel.ActionDetail actionDetail = null  )
	{
		IsCharaMemoryEvent = true;
		MemoryEventCardParam = param;
		CharaEventActionDetail = actionDetail;
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.CharaMemoryEvent, true);
	}
#endregion

	/// <summary>
	/// Called when the evolution scene ends. When eventStepActionType is 1 it shows only
	/// CharaEventActionDetail's description. Otherwise it plays the card's talkEventName5 talk,
	/// then a "got evolution" dialog. Both paths end in StartCharaEvoluEnd_Impl.
	/// </summary>
	public void StartCharaEvoluEnd()
	{
		// The card is found by card id (cId), not by unique card id.
		var card = Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => (o.cId == EvoluCardId));
		if( card.eventStepActionType == 1 )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, CharaEventActionDetail.description,
																result =>	{
																				StartCharaEvoluEnd_Impl();
																			}, false );
		}
		else
		{		
			Singleton<UIManager>.I.CommonUI.OpenTalk( card.talkEventName5, gameObject, Singleton<TownManager>.I.Data.bgmName, () =>
			{
				var message = string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_EVOLU_GET), card.name );
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message,
															result =>	{
																			StartCharaEvoluEnd_Impl();
																		}, false
				);
			});
		}
	}
	
	/// <summary>
	/// Clears the evolution state; if the evolution menu was flagged for reopening, the flag is
	/// reset first so the menu opens only once.
	/// </summary>
	private void StartCharaEvoluEnd_Impl()
	{
		IsEvolu = false;
		EvoluCardId = 0;

		CharaEventActionDetail = null;
		
		if( IsTownEvolMenuReopen )
		{
			IsTownEvolMenuReopen = false;
			OpenTownEvolMenu();
		}
	}
	
	/// <summary>
	/// The talk event is skipped when evolveStep is 3 or more, when eventStepActionType is 1, or
	/// when talkEventName7Status is 0. Only otherwise does talkEventName7 play before the closing
	/// dialog.
	/// </summary>
	public void StartCharaSecondEvoluEnd()
	{
		var c = EvolutionCardAfter;
		if( (Int32)c.evolveStep >= 3 )
		{
			PostCharaSecondEvoluEnd();
		}
		else if( c.eventStepActionType == 1 )
		{
			PostCharaSecondEvoluEnd();
		}
		else if( c.talkEventName7Status == 0 )
		{
			PostCharaSecondEvoluEnd();
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenTalk( c.talkEventName7,
													 gameObject, Singleton<TownManager>.I.Data.bgmName, () =>
			                                        {
														PostCharaSecondEvoluEnd();
			                                        } );
		}
	}

	private void PostCharaSecondEvoluEnd()
	{
		// A pending action detail's description replaces the standard "second evolution obtained"
		// message formatted with the card name.
		var message = CharaEventActionDetail != null ? CharaEventActionDetail.description 
			: string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_EVO2_GET), EvolutionCardAfter.name );
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, result => 
		{
			// All second-evolution state is cleared only after OK, so the before/after cards stay
			// available while the dialog is shown.
			IsSecondEvolu = false;
			EvolutionCardAfter = null;
			EvolutionCardBefore = null;
			CharaEventActionDetail = null;
			
			if( IsTownEvolMenuReopen )
			{
				IsTownEvolMenuReopen = false;
				OpenTownEvolMenu();
			}
		},false);
	}
	
	/// <summary>
	/// With an action detail the description dialog is shown first; without one the event completes
	/// immediately.
	/// </summary>
	public void CharaMemoryEventEnd()
	{
		if( CharaEventActionDetail != null )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, CharaEventActionDetail.description,
															   result =>
			                                                   {
																	OnCompleteCharaMemoryEvent();
			                                                   }, false );
		}
		else
		{
			OnCompleteCharaMemoryEvent();
		}
	}
	
	private void OnCompleteCharaMemoryEvent()
	{
		IsCharaMemoryEvent = false;
		CharaEventActionDetail = null;
		
		if( IsTownEvolMenuReopen )
		{
			IsTownEvolMenuReopen = false;
			OpenTownEvolMenu();
		}
	}
	
#region 建造

	/// <summary>
	/// カーペンターを指定して建物/装飾品を建造する
	/// </summary>
	/// <param name="target"></param>
	public void RequestServerConstructBuilding(Building target)
	{
		// The carpenter count is read from the confirm menu now, before the coroutine runs, and
		// stored on the building so a retry reads it again.
		target.useCarpenterNum = BuildingConfirmMenu.GetUseCarpenterNum();
		StartCoroutine(CoroutineRequestServerConstructBuilding(target));
	}

	/// <summary>
	/// Puts the building into its construction state locally before the server call. On success it
	/// copies the server's record into the building and the player's global data. On error a Yes
	/// retries the whole request, and a No goes to the fatal scene.
	/// </summary>
	private IEnumerator CoroutineRequestServerConstructBuilding( Building target )
	{
		InRegulateUI();

		// The local construction state is entered before waiting for any earlier request, so the
		// building shows as under construction right away.
		target.OnConstruction(false);
		yield return StartCoroutine(WaitForRequest());

		var requestData = new BuiltBuildingModel.RequestBuiltBuilding();
		requestData.bId = target.Data.bId;
		requestData.posX = target.PosX;
		requestData.posZ = target.PosZ;
		requestData.basement = Data.basement;
		requestData.useCarpenterNum = target.useCarpenterNum;
		// Basement and room number come from the town's current Data, so the building is
		// registered to the area currently shown.
		requestData.roomNo = Data.roomNo;

		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<BuiltBuildingModel.RequestBuiltBuilding, BuiltBuildingModel>(
            BuiltBuildingModel.RequestBuiltBuilding.path, requestData, (result) =>
             {
                // Balances the InRegulateUI at the start of the coroutine, for both success and
                // error.
                OutRegulateUI();

                 App.Network.Error error = result.Error;
                 switch (error)
                 {
                     case App.Network.Error.None:
                     {

                         // Construction time comes from the server's updatedTime, while production
                         // restarts from the local current time with an empty counter.
                         target.ConstructStartTime = result.result.updatedTime;
                         target.ProductionStartTime = GetNowDateTime();
                         target.ProductionValue = 0;

                         target.Info = result.result;
                         Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
                         Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
                         Singleton<GlobalDataManager>.I.m_Player.stockItems = result.result.items;
                         Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(result.result.advancedJobItemInfo);
                         // The new record is appended to the player's building list before
                         // counting, so haveNum includes this building.
                         Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Add(target.Info);
                         var haveNum = Singleton<TownManager>.I.GetBuildingCount(target.Info.bId);
                         Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(target.Info.bId, haveNum);
                         Singleton<TownManager>.I.MainMenu.TutorialProc();
                         Singleton<TownManager>.I.RefreshTownInfo();

                         // Pathfinding is rescanned because the new building changes walkable
                         // space.
                         Singleton<PathFindingManager>.I.Scan();
                         
                         NetworkNative.unlockAchievements( result.result.achievements );
                         
                         SetWaitRequest(false);
                         break;
                     }
                     default:
                     {
                         Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error, (sel) =>
                         {
                             SetWaitRequest(false);
                             if (sel == Dialog.Result.Yes)
                             {
                                 // Retry re-enters through the public method, which re-reads the
                                 // carpenter count and starts a fresh coroutine with its own UI
                                 // lock.
                                 this.RequestServerConstructBuilding(target);

                             }
                             else
                             {
                                 SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                             }
                             return;
                         });
                         break;
                     }
                 }
             }, string.Empty);
	}

#endregion

#region レベルアップ

	public void RequestServerLevelupBuilding(TownModel.BuiltBuildingInfo target, ItemModel.Param _ticketParam)
	{
		StartCoroutine(CoroutineRequestServerLevelupBuilding(target, _ticketParam));
	}

	/// <summary>
	/// Chooses one of three level-up paths using the master data for the next level (bLevel + 1). A
	/// crystal cost completes the level-up at once. A build time of 0 uses the immediate
	/// level-and-complete request. Anything else uses the normal timed level-up request.
	/// </summary>
	private IEnumerator CoroutineRequestServerLevelupBuilding( TownModel.BuiltBuildingInfo target, ItemModel.Param _ticketParam )
	{
		InRegulateUI();

		yield return WaitForRequest();
		var building = buildings.Find(b => (b.Info.ubId == target.ubId));
		if (building != null)
		{
			// The placed building, if any, is marked not started up and its action info is
			// refreshed before the request.
			building.isStartup = false;
			building.UpdateBuildingActionInfo();
		}

		// 次のレベルの建造物情報が必要なので、リクエスト送る前に取得しておく。
		var info = Singleton<GlobalDataManager>.I.buildingMaster[target.bId].cityBuildlingLevelMasterArr.Find(i => i.bLevel == target.bLevel + 1);
		
		// クリスタル消費で即完了
		if( info.crystal > 0 )
		{
			var requestData = new BuiltBUildingCrystalModel.RequestLevelupComplete();
			requestData.ubId = target.ubId;
			requestData.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

			SetWaitRequest(true);
			Singleton<NetworkManager>.I.Request<BuiltBUildingCrystalModel.RequestLevelupComplete, BuiltBUildingCrystalModel>(
				BuiltBUildingCrystalModel.RequestLevelupComplete.path,
				requestData,
				(result) =>
				{
					OutRegulateUI();

					App.Network.Error error = result.Error;
					switch (error)
					{
						case App.Network.Error.None:
						// ERR_CRYSTAL_USED_ERR is handled exactly like success: the level is
						// incremented and the model is reloaded.
						case App.Network.Error.ERR_CRYSTAL_USED_ERR:
						
							if (building != null)
							{
								building.Level++;

								// The completion effect and OnCompleteCristalConstruct run only
								// after the new level's model has finished loading asynchronously.
								building.CreateModelObjectAsync(building.GetModelId(), true, retObj =>
								{
									building.OnIdle();
				                    building.PlayCompleteEffect();
									Singleton<TownManager>.I.OnCompleteCristalConstruct(building, result.result);
								});
							}

							Singleton<PathFindingManager>.I.Scan();
						
							SetWaitRequest(false);
							break;

						default:
							// Any other error allows only OK and always ends in the fatal scene;
							// there is no retry on this path.
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, result.Error, (sel) =>
							{
								SetWaitRequest(false);
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							});
							break;
					}
				}, string.Empty);
		}
		// 建造時間0秒なら即完了
		else if( info.time == 0 )
		{
			if( target != null )
			{
				LevelUpAndCompleteImmidiately( target, _ticketParam );
			}
		}
		// 建造時間あり
		else if( target != null )
		{
			NormalLevelUpAPI( target, info, _ticketParam );
		}
	}

	/// <summary>
	/// Sends a single request that both levels up and completes the building. The visible level-up
	/// runs from okCallback, after the request-end effect and any optional character-level dialog.
	/// A boost-campaign-ended error clears the local campaign flag and offers a retry without a
	/// ticket. Other errors go to the fatal scene.
	/// </summary>
	private void LevelUpAndCompleteImmidiately( TownModel.BuiltBuildingInfo target, ItemModel.Param _ticketParam )
	{
		var requestData = new BuildingLevelUpAndCompleteModel.RequestLevelupAndCompleteBuilding();
		requestData.ubId = target.ubId;
		requestData.basement = Data.basement;
		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<BuildingLevelUpAndCompleteModel.RequestLevelupAndCompleteBuilding, BuildingLevelUpAndCompleteModel>(
			BuildingLevelUpAndCompleteModel.RequestLevelupAndCompleteBuilding.path,
			requestData,
			(result) =>
			{
				OutRegulateUI();
				
				Debug.Log( "リクエストです" );
				
				var source = result.result;
				
				// The mission access token is saved before the error check, so it runs for every
				// response.
				Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
				
				var building = buildings.Find(b => (b.Info.ubId == target.ubId));
				
				switch (result.Error)
				{
					case App.Network.Error.None:
						if (building != null)
						{
							building.isStartup = true;
							building.pressedLevelupButton = false;

							Singleton<GlobalDataManager>.I.m_Player.stockItems = source.items;
							Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(source.advancedJobItemInfo);
							
							// Shared by every success path below. It bumps the level, applies the
							// server data with eventID zeroed, reloads the model, then checks
							// campaigns once the load finishes, and clears the wait flag.
							var okCallback = new Action(() =>
							{
								if (building != null)
								{
									// レベルアップ演出
									building.appealBalloon.PlayOff(null, true);
									building.Level++;
									source.eventID = 0;
									building.UpdateData(source);
									// キャンペーンチェック
									building.CreateModelObjectAsync(building.GetModelId(), true, (go) =>
									{
										building.OnCheckCampaign();
									});
									building.PlayLevelupEffect();
								}
								Singleton<PathFindingManager>.I.Scan();
								SetWaitRequest(false);

								// For bId 43, one barrier effect plays per entry in evolvedLvList,
								// at the building's position.
								if (target.bId == 43)
								{
									if (source.evolvedLvList != null && source.evolvedLvList.Length > 0)
									{        
										foreach (int nextLv in source.evolvedLvList)
										{
											EquipAllEffectManager.Instance.PlayEvolvePlatinumBarrier(building.transform.position, nextLv);
										}
									}
								}

							});

							if (!String.IsNullOrEmpty(source.upgradeCharaName))
							{
								// キャラクターメッセージ[～のレベルが上がります]
								var messageID = Message.Common_msg.TOWN_UPGRADE_MEDAL;
								// The message defaults to the medal variant and switches to the
								// jewel variant only for the CHALLENGE item category.
								switch ((ItemCategory)source.rewardPoint.useItemCategory)
								{
									case ItemCategory.CHALLENGE:
										messageID = Message.Common_msg.TOWN_UPGRADE_JEWEL;
										break;
								}
								
								var message = String.Format(Singleton<MessageManager>.I.GetMessage(messageID), source.upgradeCharaName);
								// The wait flag is cleared before the dialog, so the request gate
								// is open while the player chooses; okCallback clears it again
								// later.
								SetWaitRequest(false);

								Singleton<EffectManager>.I.PlayRequestEnd(() =>
								{
									Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, (sel) =>
									{
										switch (sel)
										{
											case Dialog.Result.Yes:
												// キャラクターレベル演出
												// キャラ画像
												var charaImageObj = Resources.Load("UI/Common/CharacterDialog");
												var obj = charaImageObj as GameObject;
												var charaImage = (UI_CharaName)((GameObject)GameObject.Instantiate(obj)).GetComponentInChildren(typeof(UI_CharaName));
												charaImage.transform.parent = building.transform;
												charaImage.transform.localPosition = building.LoveSupportBalloonPosition + new Vector3(0, 0.3f, 0);
												charaImage.transform.localScale = new Vector3(2.0f, 2.0f, 0f);
												charaImage.UpdateData(source.upgradeCharaId);
												foreach (UI_Widget item in charaImage.GetComponents<UI_Widget>())
												{
													// The widget's default finish handler is swapped for
													// one that destroys the parent dialog object and
													// then awards the character-levelup points to the
													// building.
													item.callbackAnimeFinished -= charaImage.OnCallbackAnimeFinished;
													// 演出終了後にぶら下げている自分(親)も削除するイベントを登録
													item.callbackAnimeFinished += (widget)=> 
													{ 
														if (item.transform.parent != null)
															DestroyImmediate(item.transform.parent.gameObject);
														building.GetPointOnCharaLevelup(); 
													};
												}
												// Both Yes and No continue to the same level-up
												// presentation; Yes only adds the character image on
												// top.
												okCallback();
												break;
											case Dialog.Result.No:
												okCallback();
												break;
										}
										return;
									}, false);
								}, building);
							}
							else
							{
								Singleton<EffectManager>.I.PlayRequestEnd(() =>
								{
									okCallback();
								}, building);
							}
						}
						break;
					case App.Network.Error.ERR_TOWN_BOOST_CAMPAIGN_END:
						Singleton<GlobalDataManager>.I.m_Player.town.boostCampaignFlag = false;
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_TOWN_BOOST_CAMPAIGN_END), (sel) =>
						{
							SetWaitRequest(false);
							if (sel == Dialog.Result.Yes)
							{
								// Retry passes a null ticket, so the retried level-up goes through
								// without a speed ticket.
								this.RequestServerLevelupBuilding(target, null);
							}
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
						}, false);
						break;

					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, result.Error, (sel) =>
						{
							SetWaitRequest(false);
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						});
						break;
				}
			},
			string.Empty);
	}

	/// <summary>
	/// Timed level-up request that sends the carpenter count, boost-campaign flag and ticket id.
	/// Whatever the error, the callback first marks both the placed building and the record as
	/// under construction with zero remaining time, then branches on the result.
	/// </summary>
	private void NormalLevelUpAPI(TownModel.BuiltBuildingInfo target, BuildingModel.BuildingInfo info, ItemModel.Param _ticketParam)
	{
		var requestData = new BuiltBuildingModel.RequestLevelupBuilding();
		requestData.ubId = target.ubId;
		requestData.useCarpenterNum = BuildingConfirmMenu.GetUseCarpenterNum();
		requestData.boostCampaignFlag = Singleton<GlobalDataManager>.I.m_Player.town.IsCampaignBoost();
		// The ticket id is 0 when no ticket item was chosen.
		requestData.stId = _ticketParam != null ? _ticketParam.iId : 0;
		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<BuiltBuildingModel.RequestLevelupBuilding, BuiltBuildingModel>(
			BuiltBuildingModel.RequestLevelupBuilding.path,
			requestData,
			(result) =>
			{
				OutRegulateUI();

				var building = buildings.Find(b => (b.Info.ubId == target.ubId));
				if (building != null)
				{
					building.isStartup = true;

					// The placed building's status is rebuilt with the current Data basement and
					// room number.
					building.Info.buildRestTime = TimeSpan.Zero.ToString();
					building.Info.status = BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Construct, Data.basement, Data.roomNo);
				}

				target.buildRestTime = TimeSpan.Zero.ToString();
				// The record's status keeps its own basement and room number, decoded from its
				// existing status value, and only the state changes to Construct.
				target.status = BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Construct, Data.GetBasement(target.status), Data.GetRoomNo(target.status));

				App.Network.Error error = result.Error;
				switch (error)
				{
					case App.Network.Error.None:
						// Success hands the placed building, the record and the server result to
						// OnCallbackLevelUpSuccessively before the wait flag is cleared.
						OnCallbackLevelUpSuccessively(building, target, result.result);
						SetWaitRequest(false);
						break;
					case App.Network.Error.ERR_TOWN_BOOST_CAMPAIGN_END:
						Singleton<GlobalDataManager>.I.m_Player.town.boostCampaignFlag = false;
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_TOWN_BOOST_CAMPAIGN_END), (sel) =>
						{
							SetWaitRequest(false);
							if (sel == Dialog.Result.Yes)
								RequestServerLevelupBuilding(target, _ticketParam);
							else
								SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
						}, false);
						break;
					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, result.Error, (sel) =>
						{
							SetWaitRequest(false);
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						});
						break;
				}
			},
			string.Empty);
	}
#endregion
}
