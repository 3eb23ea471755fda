/*
 * Sends each town building action to the server and applies the result to both the on-screen
 * Building and the player's saved town data in GlobalDataManager. The actions are level-up
 * completion, crystal and normal construction completion, bulk completion, removal, cancel,
 * storage, rotation, move and gold collection. Most public Request methods start a coroutine that
 * calls InRegulateUI, waits on WaitForRequest, sets SetWaitRequest(true) and sends through
 * NetworkManager. The callback then calls OutRegulateUI and updates the building, player status
 * and userCityBuildingArr before clearing the wait flag. On an error, a Yes/No dialog either
 * restarts the same Request method or switches to the Fatal out-game scene. Many steps end with
 * RefreshTownInfo and a PathFindingManager scan, so the town display and walkable area match the
 * new layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TimeSpan = System.TimeSpan;
using DateTime = System.DateTime;
using Random = UnityEngine.Random;
using Error = App.Network.Error;


/// <summary>
/// 町(ゲーム内)を管理する
/// </summary>
public partial class TownManager : Singleton<TownManager> {

	/// <summary>
	/// 建設Lvアップ完了処理
	/// </summary>
	private void OnCallbackLevelUpSuccessively(
		Building _target,
		TownModel.BuiltBuildingInfo info,
		BuiltBuildingModel.Param _result) {

		// The server's status and the player's roomMaxNo decide the branch: still under
		// construction, or already built. A status that fits neither branch changes nothing.
		GlobalDataManager globalData = Singleton<GlobalDataManager>.I;
		int roomMaxNo = globalData.m_Player.town.roomMaxNo;

		if(BuiltBuildingModel.IsConstruct((BuiltBuildingModel.Status)_result.status, roomMaxNo)) {
			if(_target != null) {
				// The level is raised locally, and then Info is replaced by the server result.
				_target.Level		  += 1;
				_target.OnConstruction(false);
				_target.ConstructStartTime = _result.updatedTime;
				_target.Info = _result;
				_target.ResetProductionTime();	// 作り始めから生産量が加算されてしまう問題対策
			}
			// Reassigning the parameter makes the FindIndex lambda below match on the server
			// result's ubId.
			info = _result;
			globalData.m_Player.status = _result.userStatus;
			globalData.m_Player.stockItems = _result.items;
			globalData.SaveTownMissionAccessToken();

			var townInfo = Singleton<TownManager>.I;
			townInfo.RefreshTownInfo();

			// 建造中データ更新
			int listIndex = globalData.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == info.ubId);
			// An entry with this ubId must already be in userCityBuildingArr; FindIndex returns -1
			// otherwise, and the indexer then throws.
			globalData.m_Player.town.userCityBuildingArr[listIndex].Copy(info);
		}
		else if(BuiltBuildingModel.IsBuilt((BuiltBuildingModel.Status)_result.status, roomMaxNo)) {
			if(_target != null) {
				_target.Level			 += 1;
				_target.Info.bLevel 	  = _target.Level;
				_target.ConstructStartTime = _result.updatedTime;
				_target.Info = _result;
				_target.isStartup		  = false;
				_target.ResetProductionTime();	// 作り始めから生産量が加算されてしまう問題対策
				// The model for the new level loads asynchronously. The callback runs only once it
				// exists: it goes idle, plays the effect, releases the carpenters, hides the
				// progress object and then finishes through Complete_Imp.
				_target.CreateModelObjectAsync(_target.GetModelId(), true, (GameObject retObj) => {
					_target.OnIdle();
					_target.PlayCompleteEffect();
					_target.ReleaseCarpenters();
					_target.SwitchProgressObjectActive(false);

					// When the shop menu is open and active, the completion acting coroutine is
					// skipped, but status and data sync still run.
					Complete_Imp(_target, new BuildingCompleteModel.Param(_result), ((MainMenu.ShopMenu != null) && MainMenu.ShopMenu.gameObject.activeSelf));
				});
			}
			info = _result;
			var player = globalData.m_Player;
			player.status = _result.userStatus;
			player.stockItems = _result.items;
			globalData.SaveTownMissionAccessToken();

			var townInfo = Singleton<TownManager>.I;
			townInfo.RefreshTownInfo();

			// 建造中データ更新
			int listIndex = player.town.userCityBuildingArr.FindIndex(o => o.ubId == info.ubId);
			player.town.userCityBuildingArr[listIndex].Copy(info);
		}
	}

	/// <summary>
	/// 建築物の建設完了要請
	/// </summary>
	public void RequestServerConstructCrystalBuilding(Building target) {
		StartCoroutine(CoroutineRequestServerConstructCrystalBuilding(target));
	}

	/// <summary>
	/// Completes a building bought with crystals. The request carries the building id, its grid
	/// position and the client's current crystal count.
	/// </summary>
	private IEnumerator CoroutineRequestServerConstructCrystalBuilding(Building target) {
		InRegulateUI();

		// The request is not built or sent until WaitForRequest has finished.
		yield return StartCoroutine(WaitForRequest());

		var requestData = new BuiltBUildingCrystalModel.RequestBuildComplete();
		requestData.bId = target.Data.bId;
		requestData.posX = target.PosX;
		requestData.posZ = target.PosZ;
		requestData.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

		// The flag is cleared on the success path and inside the error dialog callback, so every
		// reply clears it once.
		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<BuiltBUildingCrystalModel.RequestBuildComplete, BuiltBUildingCrystalModel>(
			BuiltBUildingCrystalModel.RequestBuildComplete.path, requestData,
			(BuiltBUildingCrystalModel ret) => {
				OutRegulateUI();

				switch (ret.Error)
				{
				case Error.None:
				// ERR_CRYSTAL_USED_ERR is handled exactly like success and applies ret.result.
				case Error.ERR_CRYSTAL_USED_ERR:
					OnCompleteCristalConstruct(target, ret.result);
					// The new building changes the walkable area, so the path graph is rescanned.
					Singleton<PathFindingManager>.I.Scan();
					SetWaitRequest(false);
					break;

				default:
					// The wait flag is cleared before the choice is acted on. Yes calls the public
					// Request method again, which starts a fresh coroutine with a new request; No
					// leaves for the Fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
						SetWaitRequest(false);
						if (sel == Dialog.Result.Yes) {
							RequestServerConstructCrystalBuilding(target);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			});
	}

	/// <summary>
	/// Adopts the server's building record and crystal total. The record is added to the player's
	/// list if its ubId is new, or copied into the existing entry otherwise, before the building is
	/// told construction is complete.
	/// </summary>
	public void OnCompleteCristalConstruct(Building target, BuiltBUildingCrystalModel.Param completeData) {
		target.Info = completeData.userCityBuilding;
		Singleton<GlobalDataManager>.I.m_Player.status.crystal = completeData.crystal;

		RefreshTownInfo();

		int listIndex = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == completeData.userCityBuilding.ubId);
		// With -1 the building is not yet in the list, so its Info object itself is added. The
		// saved per-type count is then recomputed.
		if (listIndex == -1) {
			Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Add(target.Info);
			var num = Singleton<TownManager>.I.GetBuildingCount(target.Info.bId);
			Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(target.Info.bId, num);
		} else {
			Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr[listIndex].Copy(target.Info);
		}

		target.OnConstructionComplete(false);
	}

	/// <summary>
	/// 建築物の建設完了要請
	/// </summary>
	public void RequestServerConstructCompleteBuilding(Building target, bool bUseCrystal) {
		StartCoroutine(CoroutineRequestServerConstructCompleteBuilding(target, bUseCrystal));
	}

	/// <summary>
	/// Asks the server to finish an in-progress construction. bUseCrystal is sent as 1 or 0,
	/// together with the current crystal count and the current floor's basement.
	/// </summary>
	private IEnumerator CoroutineRequestServerConstructCompleteBuilding(Building target, bool bUseCrystal) {
		InRegulateUI();

		yield return StartCoroutine(WaitForRequest());

		var requestData = new BuildingCompleteModel.RequestCompleteBuilding();
		requestData.ubId		= target.Info.ubId;
		requestData.bUseCrystal = bUseCrystal ? 1 : 0;
		requestData.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
		requestData.basement 	= Data.basement;

		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<BuildingCompleteModel.RequestCompleteBuilding, BuildingCompleteModel>(
			BuildingCompleteModel.RequestCompleteBuilding.path, requestData,
			(BuildingCompleteModel ret) => {
				OutRegulateUI();

				switch (ret.Error)
				{
				case Error.None:
				case Error.ERR_CRYSTAL_USED_ERR:
					// As in the crystal request, ERR_CRYSTAL_USED_ERR still applies the result.
					Complete_Imp(target, ret.result);
					SetWaitRequest(false);

					break;

				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
						SetWaitRequest(false);
						if (sel == Dialog.Result.Yes) {
							RequestServerConstructCompleteBuilding(target, bUseCrystal);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			});
	}

	/// <summary>
	/// Shared by this request and the built branch of level-up completion. A building in Destroy
	/// status keeps that status so it can be removed further down; any other building is set to
	/// Built for the current basement and room.
	/// </summary>
	private void Complete_Imp(Building target, BuildingCompleteModel.Param ret, bool isSkipCompleteActing = false) {
		if (target.Info.status == (int)BuiltBuildingModel.Status.Destroy) {
		} else {
			target.Info.status = BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Built, Data.basement, Data.roomNo);
			// The level-up path passes true while the shop menu is open, so the acting coroutine
			// does not start.
			if (!isSkipCompleteActing) {
				StartCoroutine(CoroutineProcessConstructCompleteActing(target));
			}

			var town = Singleton<GlobalDataManager>.I.m_Player.town;
			// Find returns null when no entry has this ubId, and the next assignment then throws,
			// so the entry must exist.
			var userCityBuilding = town.userCityBuildingArr.Find(o => o.ubId == target.Info.ubId);
			userCityBuilding.status = BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Built, Data.basement, Data.roomNo);
		}

		// 残り時間をリセット
		target.Info.buildRestTime = TimeSpan.Zero.ToString();
		// Production and ticket use restart from zero after completion.
		target.ProductionValue = 0;
		target.Info.ResetUseTicketCount();

		// 同期を取る
		var beforeLevel = Singleton<GlobalDataManager>.I.m_Player.status.level;
		// Level and region are read before the server values replace them, so the comparisons
		// below can detect a rank-up or a region upgrade.
		var beforeRegionId = Singleton<GlobalDataManager>.I.m_Player.town.regionId;

		Singleton<GlobalDataManager>.I.m_Player.status = ret.userStatus;
		Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
		Singleton<GlobalDataManager>.I.m_Player.addParameter = ret.addParameter;
		Singleton<GlobalDataManager>.I.m_Player.town.regionId = ret.regionId;

		var townInfo = Singleton<TownManager>.I;
		townInfo.RefreshTownInfo();

		// Every card in the result is synced, whatever the building's status.
		foreach (var card in ret.cards) {
			SyncCardInfo(card);
		}

		// For a building in Destroy status, completion means the removal work is done.
		// DestroyObstructBuilding drops its list entry and removes it after the effect.
		if (target.Info.status == (int)BuiltBuildingModel.Status.Destroy) {
			DestroyObstructBuilding(target);
		}

		if (Singleton<GlobalDataManager>.I.m_Player.status.level != beforeLevel) {
			// openBuildList from the result is passed to the rank-up acting.
			StartCoroutine(CoroutineProcessRankupActing(string.Empty, ret.openBuildList));
		}
		if (beforeRegionId != Singleton<GlobalDataManager>.I.m_Player.town.regionId) {
			StartRegionUpgradeActing();
		}
		// The count is taken after the status changes, and it updates the saved number held for
		// this building type.
		var num = Singleton<TownManager>.I.GetBuildingCount(target.Info.bId);
		Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(target.Info.bId, num);

		Singleton<PathFindingManager>.I.Scan();
	}


	/// <summary>
	/// 一括建築物の建設完了要請
	/// </summary>
	public void RequestServerConstructCompleteAllBuilding(IEnumerable<TownModel.BuiltBuildingInfo> buildingInfos, Action<bool> notifyTutorial) {
		StartCoroutine(CoroutineRequestServerConstructCompleteAllBuilding(buildingInfos, notifyTutorial));
	}

	/// <summary>
	/// Completes several constructions in one request. Every ubId is sent as a list, and
	/// notifyTutorial later receives whether a rank-up or region acting was started.
	/// </summary>
	IEnumerator CoroutineRequestServerConstructCompleteAllBuilding(IEnumerable<TownModel.BuiltBuildingInfo> buildingInfos, Action<bool> notifyTutorial) {
		InRegulateUI();

		yield return WaitForRequest();

		var requestData = new BuildingCompleteModel.RequestCompleteAllBuilding();
		requestData.ubId = buildingInfos.Select(b => b.ubId).ToList();

		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<BuildingCompleteModel.RequestCompleteAllBuilding, BuildingCompleteModel>(
			BuildingCompleteModel.RequestCompleteAllBuilding.path, requestData,
			(BuildingCompleteModel ret) => {
				OutRegulateUI();

				switch (ret.Error)
				{
				case Error.None:
				case Error.ERR_CRYSTAL_USED_ERR:
					// The wait flag is not cleared here on success. ConstructCompleteAllBuilding
					// clears it after the local updates.
					ConstructCompleteAllBuilding(ret.result, buildingInfos.ToArray(), notifyTutorial);
					break;

				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
						SetWaitRequest(false);
						if (sel == Dialog.Result.Yes) {
							RequestServerConstructCompleteAllBuilding(buildingInfos, notifyTutorial);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			});
	}

	/// <summary>
	/// 次表示用に変更する
	/// </summary>
	private void ConstructCompleteAllBuilding(BuildingCompleteModel.Param result, TownModel.BuiltBuildingInfo[] buildingInfos, Action<bool> notifyTutorial) {
		// For each info, the matching on-screen Building is looked up by ubId and updated when
		// found. The info record itself is always set to Built and gets a zeroed rest time, so
		// data for buildings not on screen is also completed.
		var buildingList = new List<Building>();
		foreach(var info in buildingInfos) {
			var target = info;
			var building = buildings.Find(b => b.Info.ubId == target.ubId);

			if(building != null) {
				buildingList.Add(building);

				building.ConstructionBundleComplete();
				building.ProductionValue = 0;

				building.Info.status = BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Built, Data.basement, Data.roomNo);

				building.Info.ResetUseTicketCount();
				target.ResetUseTicketCount();

				// The info's own status is checked before it is overwritten below; in the reverse
				// order, no removal would ever start.
				if(target.status == (int)BuiltBuildingModel.Status.Destroy) {
					DestroyObstructBuilding(building);
				}
			}

			// The basement and room are decoded from the info's own status rather than taken from
			// the current floor, so entries from another floor keep their location.
			target.status = BuiltBuildingModel.GetStatusInteger(
				BuiltBuildingModel.Status.Built
				, Data.GetBasement(target.status)
				, Data.GetRoomNo(target.status)
				);

			// 残り時間をリセット
			target.buildRestTime = TimeSpan.Zero.ToString();
			
			// The saved count is updated per info, so a type listed twice is recounted each time.
			var num = Singleton<TownManager>.I.GetBuildingCount(target.bId);
			Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(target.bId, num);
		}

		// The wait flag is cleared before the acting and sync steps, so later requests are not
		// held back by them.
		SetWaitRequest(false);

		// 一括の場合はアクティングを常に出す（1つ残ったとき用）
		bool isClickTutorial = ProcessConstructCompleteAllActing(buildingInfos, buildingList.ToArray());

		// 同期を取る
		foreach (var card in result.cards) {
			// Cards are synced before the status overwrite, while the level comparison uses the
			// values read just below.
			SyncCardInfo(card);
		}

		var beforeLevel = Singleton<GlobalDataManager>.I.m_Player.status.level;
		var beforeRegionId = Singleton<GlobalDataManager>.I.m_Player.town.regionId;

		Singleton<GlobalDataManager>.I.m_Player.status = result.userStatus;
		Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
		Singleton<GlobalDataManager>.I.m_Player.addParameter = result.addParameter;

		// regionIds holds one region per floor, indexed by basement: basement 0 takes regionIds[0]
		// and basement 1 takes regionIds[1]. Any other basement leaves regionId unchanged.
		switch (Data.basement) {
			case 0:
				Singleton<GlobalDataManager>.I.m_Player.town.regionId = result.regionIds[0];
			break;
			case 1:
				Singleton<GlobalDataManager>.I.m_Player.town.regionId = result.regionIds[1];
			break;
		}

		var townInfo = Singleton<TownManager>.I;
		townInfo.RefreshTownInfo();

		Singleton<PathFindingManager>.I.Scan();

		if (Singleton<GlobalDataManager>.I.m_Player.status.level != beforeLevel) {
			StartCoroutine(CoroutineProcessRankupActing(string.Empty, result.openBuildList));
			// A rank-up acting forces the tutorial flag to true, whatever the all-complete acting
			// returned.
			isClickTutorial = true;
		}
		if (beforeRegionId != Singleton<GlobalDataManager>.I.m_Player.town.regionId) {
			StartRegionUpgradeActing();
			isClickTutorial = true;
		}
		// The callback is optional and is only invoked when it is not null.
		if (notifyTutorial != null) {
			notifyTutorial(isClickTutorial);
		}
	}


	/// <summary>
	/// 建築物の撤去要請
	/// </summary>
	public void RequestServerDestroyBuilding(Building target) {
		StartCoroutine(CoroutineRequestServerDestroyBuilding(target));
	}

	/// <summary>
	/// Removal does not delete the building at once. On success it enters a timed construction
	/// state marked Destroy, its production clock restarts now, and then Info is replaced by the
	/// server record.
	/// </summary>
	private IEnumerator CoroutineRequestServerDestroyBuilding(Building target) {
		InRegulateUI();

		yield return StartCoroutine(WaitForRequest());

		var requestData = new BuiltBuildingModel.RequestDestroyBuilding();
		requestData.ubId = target.Info.ubId;

		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<BuiltBuildingModel.RequestDestroyBuilding, BuiltBuildingModel>(
			BuiltBuildingModel.RequestDestroyBuilding.path, requestData,
			(BuiltBuildingModel result) => {
				OutRegulateUI();

				switch (result.Error) {
					case Error.None:
						target.isStartup = true;
						target.Info.buildRestTime = string.Empty;
						target.Info.status = (int)BuiltBuildingModel.Status.Destroy;
						target.OnConstruction(false);
						target.ConstructStartTime = result.result.updatedTime;
						target.ProductionStartTime = GetNowDateTime();
						target.ProductionValue = 0;
						target.Info = result.result;
						Singleton<GlobalDataManager>.I.m_Player.status  = result.result.userStatus;
						Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

						var townInfo = Singleton<TownManager>.I;
						townInfo.RefreshTownInfo();
						SetWaitRequest(false);
						break;

					default:
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error, (sel) => {
							SetWaitRequest(false);
							if (sel == Dialog.Result.Yes) {
								RequestServerDestroyBuilding(target);
							} else {
								SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
							}
						});
						break;
				}
			});
	}

	/// <summary>
	/// 稼働を妨げる建物を削除する際のエフェクト演出
	/// </summary>
	/// <param name="target">最終的に削除される対象(但しこのオブジェクトを削除するわけでは無い)</param>
	public void DestroyObstructBuilding(Building target) {
		StartCoroutine(CoroutineDestroyObstructBuilding(target));
	}

	/// <summary>
	/// The player's list entry is removed right away. The effect is created on the building's
	/// model, and the building object is removed one second later.
	/// </summary>
	protected IEnumerator CoroutineDestroyObstructBuilding(Building target) {
		var index = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
		if (index != -1) {
			Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.RemoveAt(index);
		}

		var effect = Singleton<EffectManager>.I.Create(EffectManager.OutGameEffect.DestroyObstruct, target.transform);
		// Without an effect the wait and the removal still happen.
		if (effect != null) {
			effect.Parent = target.ModelObject.transform;
			effect.Position = target.ModelObject.transform.position;
			effect.PlayDefault();
		}

		// The one-second pause lets the effect play before DestroyBuilding removes the object it
		// is attached to.
		yield return new WaitForSeconds(1);

		DestroyBuilding(target);
	}

	/// <summary>
	/// 建築物の建設キャンセル要請
	/// </summary>
	public void RequestServerConstructCancelBuilding(Building target) {
		StartCoroutine(CoroutineRequestServerConstructCancelBuilding(target));
	}

	/// <summary>
	/// Cancelling has three outcomes. A cancelled removal returns to Built. Otherwise the level
	/// drops by one: if it is still at least 1, the level-up is rolled back; if it reaches 0, the
	/// new building is removed.
	/// </summary>
	private IEnumerator CoroutineRequestServerConstructCancelBuilding(Building target) {
		InRegulateUI();

		yield return StartCoroutine(WaitForRequest());

		var requestData = new TownCancelModel.RequestCancel();
		requestData.ubId = target.Info.ubId;

		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<TownCancelModel.RequestCancel, TownCancelModel>(
			TownCancelModel.RequestCancel.path, requestData,
			(TownCancelModel ret) => {
				OutRegulateUI();

				switch (ret.Error)
				{
				case Error.None:

					target.Info.buildRestTime = string.Empty;
					target.ProgressObject.SetActive(false);
					// Deselects the building and hides the progress object before the state is
					// rolled back.
					Singleton<TownManager>.I.CancelSelectBuilding(target, true);
					Singleton<GlobalDataManager>.I.m_Player.status  = ret.result.userStatus;
					Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();

					var townInfo = Singleton<TownManager>.I;
					townInfo.RefreshTownInfo();
					target.isStartup = false;
					target.OnIdle();

					// A building in Destroy status kept its level, so only its status is restored.
					if(target.Info.status == (int)BuiltBuildingModel.Status.Destroy) {
						target.Info.status = BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Built, Data.basement, Data.roomNo);
					} else {
						//レベルを一つ戻す
						target.Level -= 1;

						//レベルを一つ戻してまだLv1以上なら次へ
						if(0 < target.Level) {
							//建設中データはすでに作られている
							//建設中リストの参照番号を取得してレベル調整
							var mListId = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
							if(mListId != -1) { 	//あれば
								// The list entry's level is lowered separately, because it may be
								// a different object from target.Info.
								Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr[mListId].bLevel--;
							}
							
							target.Info.bLevel -= 1;
							target.Info.status = BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Built, Data.basement, Data.roomNo);
							target.Info.ResetUseTicketCount();
							//複数ついっかのために一括リストを考慮
							foreach(TownModel.BuiltBuildingInfo buildInfo in Data.GetAllConstructBuilding()) {
								if(buildInfo.ubId == target.Info.ubId) {
									// Each matching entry from the construct list gets the
									// rolled-back level and status, plus a zeroed rest time and
									// ticket count.
									buildInfo.buildRestTime = TimeSpan.Zero.ToString();
									buildInfo.bLevel		= target.Info.bLevel;
									buildInfo.status		= target.Info.status;
									buildInfo.ResetUseTicketCount();
								}
							}
							
							string _modelId = target.GetModelId();
							// The carpenters are sent back only after the previous level's model
							// has loaded.
							target.CreateModelObjectAsync(_modelId, true, (GameObject retObj) =>{
								for(int i=0; i<target.Characters.Count; i++) {
									TownCarpenterController carpenter = (TownCarpenterController) target.Characters[i].controller;
									carpenter.ReturnBackCityBase();
								}
								target.ClearCharacters();
							});

							target.UpdateBuildingActionInfo();
						}
						else {
							//建設中一覧から削除する
							var index = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
							if(index != -1) {
								// The saved count is recomputed only when an entry was actually
								// removed.
								Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.RemoveAt(index);

								var num = Singleton<TownManager>.I.GetBuildingCount(target.Info.bId);
								Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(target.Info.bId, num);
							}
							DestroyBuilding(target);

							for(int i=0; i<target.Characters.Count; i++) {
								TownCarpenterController carpenter = (TownCarpenterController) target.Characters[i].controller;
								carpenter.ReturnBackCityBase();
							}
							target.ClearCharacters();
						}
					}
					
					Singleton<PathFindingManager>.I.Scan();
					
					SetWaitRequest(false);
					
					break;

				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) => {
						SetWaitRequest(false);
						if (sel == Dialog.Result.Yes) {
							RequestServerConstructCancelBuilding(target);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			});
	}

	/// <summary>
	/// 建築物の収納要請
	/// </summary>
	/// <param name="target">BuildingDescription.</param>
	public void RequestServerStorageBuilding(Building target) {
		StartCoroutine(CoroutineRequestServerStorageBuilding(target));
	}

	/// <summary>
	/// Uses RequestCoroutine and waits for the reply inside this coroutine instead of handling it
	/// in a callback. IsStorageAction stays true until success or until the error dialog is
	/// answered.
	/// </summary>
	private IEnumerator CoroutineRequestServerStorageBuilding(Building target) {
		IsStorageAction = true;
		yield return WaitForRequest();
		TownMoveModel.RequestMoveBuilding requestData = new TownMoveModel.RequestMoveBuilding();
		requestData.posX 	= 0;
		requestData.posZ 	= 0;
		requestData.ubId 	= target.Info.ubId;
		requestData.bId 	= target.Info.bId;
		requestData.bLevel 	= target.Info.bLevel;
		SetWaitRequest(true);
		
		TownModel.KeepInfo mTargetBuilding = Singleton<GlobalDataManager>.I.m_Player.town.keepList.Find(o => o.bId == target.Info.bId && o.bLevel == target.Info.bLevel);
		if(mTargetBuilding != null) {
			requestData.num    	= mTargetBuilding.num;
		}

		// 収納をサーバーへ（city/keep）: 持ちリストに加え、町の建物から外す
		TownStorageModel stored = null;
		// Only ubId is sent to the storage endpoint, and stored is set by the reply callback.
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<TownStorageModel.RequestStorageBuilding, TownStorageModel>(
			TownStorageModel.RequestStorageBuilding.path, new TownStorageModel.RequestStorageBuilding { ubId = requestData.ubId }, (ret) => { stored = ret; }));
		// The result is read right after the yield, so the reply must have arrived by then.
		if (stored.Error != Error.None) {
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, stored.Error, (sel) => {
				SetWaitRequest(false);
				IsStorageAction = false;
				if (sel == Dialog.Result.Yes) {
					RequestServerStorageBuilding(target);
				} else {
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
			yield break;
		}
		Singleton<GlobalDataManager>.I.m_Player.status = stored.result.userStatus;
		// The building is added to the keep list, removed from every userCityBuildingArr entry
		// with its ubId and from buildings, and then its object is handed to TownObjectRecycle.
		AddKeepInfoList(target.Info.bId, target.Info.bLevel, target.Info.ubId);
		Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.RemoveAll(o => o.ubId == target.Info.ubId);
		buildings.Remove(target);
		RefreshTownInfo();
		
		target.ButtonObject.SetActive(false);
	
		if(target.ArrowObject != null) {
			target.ArrowObject.SetActive(false);
		}

		OutRegulateUI();

		Singleton<TownObjectRecycle>.I.RelayBuilding(target);
		Singleton<PathFindingManager>.I.Scan();
		
		SetWaitRequest(false);
		IsStorageAction = false;
	}

	/// <summary>
	/// 建築物の回転要請
	/// </summary>
	public void RequestServerRotateBuilding(Building target, int directionType) {
		StartCoroutine(CoroutineRequestServerRotateBuilding(target, directionType));
	}

	/// <summary>
	/// Sends one ubId and one rotation, as parallel lists. On success only the local rotation and
	/// the pending-direction flag change.
	/// </summary>
	private IEnumerator CoroutineRequestServerRotateBuilding(Building target, int directionType) {
		InRegulateUI();

		yield return StartCoroutine(WaitForRequest());

		SetWaitRequest(true);

		var requestData = new TownRotateModel.Request();
		requestData.ubId.Add(target.Info.ubId);
		requestData.rotation.Add(directionType);

		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<TownRotateModel.Request, TownRotateModel>(
			TownRotateModel.Request.path, requestData,
			(TownRotateModel result) => {
				OutRegulateUI();

				switch (result.Error)
				{
				case Error.None:
					target.Info.rotation = directionType;
					target.IsUpdateDirectionType = false;
					SetWaitRequest(false);
					break;

				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error, (sel) => {
						SetWaitRequest(false);
						if (sel == Dialog.Result.Yes) {
							RequestServerRotateBuilding(target, directionType);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			});
	}

	/// <summary>
	/// 建築物の移動要請
	/// </summary>
	/// <param name="target">Target.</param>
	/// <param name="isStorage">If set to <c>true</c> is storage.</param>
	public void RequestServerMoveBuilding(Building target, bool isStorage) {
		StartCoroutine(CoroutineRequestServerMoveBuilding(target, isStorage));
	}
	/// <summary>
	/// Places a building at its current grid position on the current floor. With isStorage it
	/// places a stored building, adding its id, level and the keep-list count for that id and
	/// level.
	/// </summary>
	private IEnumerator CoroutineRequestServerMoveBuilding(Building target, bool isStorage) {
		InRegulateUI();

		yield return StartCoroutine(WaitForRequest());

		var requestData = new TownMoveModel.RequestMoveBuilding();

		requestData.ubId 	= target.Info.ubId;
		requestData.posX 	= target.PosX;
		requestData.posZ 	= target.PosZ;
		requestData.basement	= Data.basement;
		requestData.roomNo	= Data.roomNo;
		
		if(isStorage) {
			requestData.bId 	= target.Info.bId;
			requestData.bLevel 	= target.Info.bLevel;
			var mTargetBuilding = Singleton<GlobalDataManager>.I.m_Player.town.keepList.Find(o => o.bId == target.Info.bId && o.bLevel == target.Info.bLevel);
			if(mTargetBuilding != null) {
				requestData.num    	= mTargetBuilding.num;
			}
		}

		SetWaitRequest(true);
		Singleton<NetworkManager>.I.Request<TownMoveModel.RequestMoveBuilding, TownMoveModel>(
			TownMoveModel.RequestMoveBuilding.path, requestData,
			(TownMoveModel result) => {
				OutRegulateUI();

				switch (result.Error)
				{
				case Error.None:
					// The placement sound plays first, and then status, parameters and cards are
					// synced from the result.
					Singleton<SoundManager>.I.Play(SoundManager.SE.buildset, false, 0.0f);

					Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
					Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
					Singleton<GlobalDataManager>.I.m_Player.addParameter = result.result.addParameter;

					// 同期を取る
					foreach (var card in result.result.cards) {
						SyncCardInfo(card);
					}
					
					var townInfo = Singleton<TownManager>.I;
					townInfo.RefreshTownInfo();
					
					// Placing from storage restarts production and resets the direction, then
					// adopts the server record.
					if(isStorage == true)
					{
						target.ProductionStartTime = GetNowDateTime();
						target.ProductionValue = 0;
						//建物に戻した
						target.DirectionType = Refer.TownDirectionType.Type0;
						target.Info.rotation = 0;
						
						target.Info = result.result.buildingInfo;
						//持ちリスト更新
						var mTargetBuilding = Singleton<GlobalDataManager>.I.m_Player.town.keepList.Find(o => o.bId == target.Info.bId && o.bLevel == target.Info.bLevel);
						if(mTargetBuilding != null) {
							// buildingRestNum is the remaining stored count: 2 sets the entry to
							// 2, while 0 or less removes the entry.
							if(result.result.buildingRestNum > 0) {
								mTargetBuilding.num = result.result.buildingRestNum;
							} else {
								Singleton<GlobalDataManager>.I.m_Player.town.keepList.Remove(mTargetBuilding);
							}
						}
						//すでにリストにあれば追加はしない
						if(Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == target.Info.ubId) == null) {
							Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Add(target.Info);
						}
					}

					target.Info.status 		= BuiltBuildingModel.GetStatusInteger(BuiltBuildingModel.Status.Built, Data.basement, Data.roomNo);

					// The entry must be present; for a stored building it was added just above.
					var mList_Id = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
					Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr[mList_Id].status = target.Info.status;

					Singleton<PathFindingManager>.I.Scan();

					SetWaitRequest(false);
					break;

				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error, (sel) => {
						SetWaitRequest(false);
						if (sel == Dialog.Result.Yes) {
							RequestServerMoveBuilding(target, isStorage);
						} else {
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			});
	}

	/// <summary>
	/// The spend time and production value are cleared locally before the collection request
	/// starts, and only the building's ubId is passed on.
	/// </summary>
	public void RequestGetGoldValue(Building target) {
		target.Info.spendTime = string.Empty;
		target.ProductionValue = 0;

		StartCoroutine(CoroutineAddRequestGetGoldValue(target.Info.ubId));
	}
}
