/*
 * Handles touch input in the town view and the building work that follows from it. OnTouchDown
 * picks a tap target building, first by raycasting the StageObject layer and then by matching a
 * Stage ground hit to a building footprint, and runs instant actions such as collecting
 * production. OnTouchUp selects that building only if the release lands on the same building, and
 * also routes taps on walking characters. The current selection lives in
 * BuildingMenu.targetBuilding. Multi-storage mode instead collects buildings in
 * m_checkedBuildingList, up to m_multipleKeepLimit, and sends them to the server in one request
 * before removing them locally.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using App;

public partial class TownManager : Singleton<TownManager>
{
	/// <summary>
	/// Runs on press. Every guard must pass before the tap target is recomputed: UI not regulated,
	/// MyHome mode, no UI hover or hit, a single touch, not walking, exploring or in screenshot
	/// mode, and a current state whose ID is 1.
	/// </summary>
	private void OnTouchDown(Vector2 screen_pos)
	{
		if (this.IsRegulateUI)
		{
			return;
		}
		if (this.NowPlayingMode != TownManager.PlayingMode.MyHome)
		{
			return;
		}
		if (null != UICamera.hoveredObject)
		{
			return;
		}
		if (null != UICamera.lastHit.collider)
		{
			return;
		}
		if (Input.touchCount > 1)
		{
			return;
		}
		if (this.isWalkingMode)
		{
			return;
		}
		if (this.isExploreTransition)
		{
			return;
		}
		if (this.isScreenShotMode)
		{
			return;
		}
		IState currentState = this.state.CurrentState;
		if (currentState == null)
		{
			return;
		}
		if (currentState.GetID() != 1)
		{
			return;
		}
		// Clearing first means a press that hits nothing leaves tapTarget null. Control then goes
		// to the deselect branch below, and OnTouchUp selects nothing.
		this.ClearTapTargetBuilding();
		RaycastHit hit;
		if (Singleton<CameraManager>.I.GetHitInfoAtRayCastfromScreen(screen_pos, out hit, 1 << LayerMask.NameToLayer("StageObject")))
		{
			this.tapTarget = hit.collider.GetComponentInParent<Building>();
		}
		// This fallback runs when the ray hits no building collider. The Stage ground hit becomes
		// a 1x1 rect at its x/z, and GetInsideBuilding matches it against building footprints.
		if (null == this.tapTarget)
		{
			Vector3 hitPosition = Vector3.zero;
			if (Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(screen_pos, ref hitPosition, 1 << LayerMask.NameToLayer("Stage")))
			{
				this.tapTarget = this.GetInsideBuilding(new Rect(hitPosition.x, hitPosition.z, 1f, 1f));
			}
		}
		if (null != this.tapTarget)
		{
			// Instant actions fire on press, and clearing tapTarget after them stops OnTouchUp
			// from also selecting the building. A building that is not cleared here, such as a
			// mission board in multi-storage mode, stays as tapTarget so the release can select
			// it.
			if (this.tapTarget.IsAccumulateProduction())
			{
				this.tapTarget.PickingProductionValue();
				this.ClearTapTargetBuilding();
			}
			else if (this.tapTarget.IsTownMissionBoard())
			{
				if (this.isMultiStorageMode)
				{
					return;
				}
				// The mission board opens only when nothing is selected or the selected building
				// is not being moved. The callback passed to OpenTownMission cancels the
				// selection.
				Building targetBuilding = this.GetTargetBuilding();
				bool canOpenMission = false;
				if (null == targetBuilding)
				{
					canOpenMission = true;
				}
				else if (targetBuilding.MoveStateMode == Building.MoveMode.None)
				{
					canOpenMission = true;
				}
				if (canOpenMission)
				{
					Singleton<OutGameManager>.I.Menu.OpenTownMission(delegate()
					{
						Singleton<TownManager>.I.CancelSelectBuilding(null, true);
					});
					this.ClearTapTargetBuilding();
				}
			}
			else if (this.tapTarget.IsMuseum() && !Singleton<GlobalDataManager>.I.museumOpen)
			{
				this.ClearTapTargetBuilding();
			}
			else if (this.tapTarget.IsJewelGenerator())
			{
				JewelGenerator jewelGenerator = this.tapTarget as JewelGenerator;
				if (jewelGenerator != null && jewelGenerator.TrySpecialActionTapped())
				{
					this.ClearTapTargetBuilding();
				}
			}
		}
		else
		{
			// Handles a press on empty ground. It deselects the current building unless that
			// building is being moved, and then closes the slider menu if it is open and not
			// animating.
			Building targetBuilding = this.GetTargetBuilding();
			if (null != targetBuilding)
			{
				if (targetBuilding.MoveStateMode != Building.MoveMode.None)
				{
					return;
				}
				this.SelectBuilding(null);
				targetBuilding.OnUnselect();
			}
			if (MainMenu.SliderMenu.IsOpen && !MainMenu.SliderMenu.IsMoving)
			{
				MainMenu.SliderMenu.Close(true);
			}
		}
	}

	/// <summary>
	/// Completes a tap. The MyHome check comes after the character check, so characters on the
	/// Friend layer can be tapped in other modes too; multi-storage mode ignores them.
	/// </summary>
	private void OnTouchUp(Vector2 screen_pos)
	{
		if (this.IsRegulateUI)
		{
			return;
		}
		if (null != UICamera.hoveredObject)
		{
			return;
		}
		if (null != UICamera.lastHit.collider)
		{
			return;
		}
		if (Input.touchCount > 1)
		{
			return;
		}
		if (this.isScreenShotMode)
		{
			return;
		}
		IState currentState = this.state.CurrentState;
		if (currentState == null)
		{
			return;
		}
		if (currentState.GetID() != 1)
		{
			return;
		}
		RaycastHit hit;
		if (Singleton<CameraManager>.I.GetHitInfoAtRayCastfromScreen(screen_pos, out hit, 1 << LayerMask.NameToLayer("Friend")))
		{
			if (this.isMultiStorageMode)
			{
				return;
			}
			// Only characters listed in walkCharas count. A Friend-layer hit without a listed
			// TownCharacter falls through to building handling.
			TownCharacter townCharacter = this.walkCharas.Find((TownCharacter o) => o == hit.collider.gameObject.GetComponent<TownCharacter>());
			if (null != townCharacter)
			{
				townCharacter.InvokeOnSelect();
				return;
			}
		}
		if (this.NowPlayingMode != TownManager.PlayingMode.MyHome)
		{
			return;
		}
		// The press target is saved before clearing it so a drag from one building to another
		// selects nothing. For example, pressing on A and releasing on B sets tappedBuilding to
		// null, and SelectBuilding(null) then deselects.
		Building building = this.tapTarget;
		this.ClearTapTargetBuilding();
		Building tappedBuilding = null;
		if (Singleton<CameraManager>.I.GetHitInfoAtRayCastfromScreen(screen_pos, out hit, 1 << LayerMask.NameToLayer("StageObject")))
		{
			tappedBuilding = hit.collider.GetComponentInParent<Building>();
		}
		if (null == tappedBuilding)
		{
			Vector3 hitPosition = Vector3.zero;
			if (Singleton<CameraManager>.I.Get3DHitPositionAtRayCastfromScreen(screen_pos, ref hitPosition, 1 << LayerMask.NameToLayer("Stage")))
			{
				tappedBuilding = this.GetInsideBuilding(new Rect(hitPosition.x, hitPosition.z, 1f, 1f));
			}
		}
		// A release that lands on no building returns here and keeps the current selection.
		if (null == tappedBuilding)
		{
			return;
		}
		if (building != tappedBuilding)
		{
			tappedBuilding = null;
		}
		Building targetBuilding = this.GetTargetBuilding();
		if (null != targetBuilding && targetBuilding.MoveStateMode != Building.MoveMode.None)
		{
			return;
		}
		this.SelectBuilding(tappedBuilding);
		// SelectBuilding has already switched the menu, so the old target only needs OnUnselect
		// when it differs from the tapped building.
		if (null != targetBuilding && tappedBuilding != targetBuilding)
		{
			targetBuilding.OnUnselect();
		}
	}

	/// <summary>
	/// Returns null if the ray misses the Friend layer, hits an object without a TownCharacter, or
	/// hits a character not in walkCharas.
	/// </summary>
	public TownCharacter RaycastCharacter(Vector2 screenPos)
	{
		RaycastHit raycastHit;
		if (!Singleton<CameraManager>.I.GetHitInfoAtRayCastfromScreen(screenPos, out raycastHit, 1 << LayerMask.NameToLayer("Friend")))
		{
			return null;
		}
		TownCharacter townCharacter = raycastHit.collider.gameObject.GetComponent<TownCharacter>();
		if (townCharacter == null)
		{
			return null;
		}
		if (!this.walkCharas.Contains(townCharacter))
		{
			return null;
		}
		return townCharacter;
	}

	/// <summary>
	/// Outside MyHome the character only greets. In MyHome nothing happens while a selected
	/// building is being moved. Otherwise a memory event comes before evolution, and evolution
	/// comes before the normal select. When a spoiler confirmation is needed, the talk event runs
	/// only on Yes.
	/// </summary>
	private void SelectPlayer(TownCharacter target)
	{
		if (this.NowPlayingMode != TownManager.PlayingMode.MyHome)
		{
			target.Greet();
			return;
		}
		Building targetBuilding = this.GetTargetBuilding();
		if (null != targetBuilding && targetBuilding.MoveStateMode != Building.MoveMode.None)
		{
			return;
		}
		if (target.ShouldOpenMemoryEvent())
		{
			if (target.ShouldConfirmSpoiler())
			{
				target.ConfirmSpoiler(delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						target.TalkEvent(false, null);
					}
				});
			}
			else
			{
				target.TalkEvent(false, null);
			}
		}
		else if (target.ShouldEvolve())
		{
			this.AwakeEvent(target, null);
		}
		else
		{
			target.OnSelectPlayer(false, null);
		}
	}

	/// <summary>
	/// Acts only in screenshot mode, and only once enough time has passed since screenOutBeginTime,
	/// so taps during the transition are ignored. Full-screen waits the whole
	/// timeForScreenShotMode; otherwise half of it is enough. With a value of 1s, a tap 0.6s after
	/// screen-out triggers ScreenOutTopStatus but would not trigger ScreenInForScreenShot.
	/// </summary>
	public void OnShortTap(Vector2 screen_pos)
	{
		if (this.isScreenShotMode)
		{
			if (this.isFullScreenMode)
			{
				float elapsedTime = Time.time - this.screenOutBeginTime;
				if (elapsedTime > this.timeForScreenShotMode)
				{
					this.ScreenInForScreenShot(this.timeForScreenShotMode);
				}
			}
			else
			{
				float elapsedTime = Time.time - this.screenOutBeginTime;
				if (elapsedTime > this.timeForScreenShotMode / 2f)
				{
					this.ScreenOutTopStatus(this.timeForScreenShotMode);
				}
			}
		}
	}

	/// <summary>
	/// The previous construction building is destroyed before the new one is stored, so only one is
	/// held at a time.
	/// </summary>
	public void SetConstructBuilding(Building building)
	{
		this.DestroyConstructBuilding();
		this.constructBuilding = building;
	}

	/// <summary>
	/// Drops the reference without destroying the object, unlike DestroyConstructBuilding.
	/// </summary>
	public void ClearConstructBuilding()
	{
		this.constructBuilding = null;
	}

	public void DestroyConstructBuilding()
	{
		this.DestroyBuilding(this.constructBuilding);
		this.constructBuilding = null;
	}

	/// <summary>
	/// Ignored during async setup, and in multi-storage mode it toggles the building's check
	/// instead. Selecting the current building again only calls OnSelect. A different building
	/// cancels the old selection, opens the building menu, screens out the main menu over 0.5s, and
	/// plays the select sound if isPlaySelectSE is set. Passing null clears any selection.
	/// </summary>
	public void SelectBuilding(Building building)
	{
		if (this.IsSetupASync)
		{
			return;
		}
		if (this.isMultiStorageMode)
		{
			this.SelectBuildingMultiStorage(building);
		}
		else if (this.GetTargetBuilding() == building)
		{
			if (null != building)
			{
				building.OnSelect();
			}
		}
		else
		{
			this.CancelSelectBuilding(null, true);
			if (null == building)
			{
				return;
			}
			this.BuildingMenu.Show(building);
			MainMenu.ScreenOut(0.5f);
			building.OnSelect();
			if (building.isPlaySelectSE)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.build, false, 0f);
			}
		}
	}

	/// <summary>
	/// Rejects buildings whose keep is 0 or that are not in built status. Some listed bIds, and
	/// buildings whose storageDialog is 0, are rejected silently; the rest get a dialog. A checked
	/// building is unchecked, and an unchecked one is checked.
	/// </summary>
	public void SelectBuildingMultiStorage(Building building)
	{
		if (building == null)
		{
			return;
		}
		if (building.Data.keep == 0 || !BuiltBuildingModel.IsBuilt((BuiltBuildingModel.Status)building.Info.status, Singleton<GlobalDataManager>.I.m_Player.town.roomMaxNo))
		{
			if (building.Data.bId == 42 || building.Data.bId == 46 || building.Data.bId == 47 || building.Data.bId == 48 || building.Data.bId == 113 || building.Data.bId == 114 || building.Data.storageDialog == 0)
			{
				return;
			}
			Singleton<SoundManager>.I.Play(SoundManager.SE.cancel_a, false, 0f);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_NOT_STORAGABLE), null, false);
		}
		else if (this.m_checkedBuildingList.Contains(building))
		{
			if (null != building)
			{
				building.OffSelectMultiStorage(true);
				this.SetCheckedUbidList(building, false);
			}
		}
		else
		{
			if (null == building)
			{
				return;
			}
			// The highlight is applied before the add so OffSelectMultiStorage(false) can undo it
			// when the limit is reached. The limit is shown in the dialog through string.Format.
			building.OnSelectMultiStorage();
			if (!this.SetCheckedUbidList(building, true))
			{
				building.OffSelectMultiStorage(false);
				string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_STORAGE_MULTI_LIMIT);
				message = string.Format(message, this.m_multipleKeepLimit);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null, false);
			}
		}
	}

	/// <summary>
	/// Returns false only when adding a new building would exceed m_multipleKeepLimit. Adding a
	/// building already in the list, and every removal, returns true. With a limit of 3 and 3
	/// checked, Count+1 = 4 is over 3, so the list is left unchanged and false comes back.
	/// </summary>
	public bool SetCheckedUbidList(Building build, bool isAdd)
	{
		bool result = true;
		if (isAdd)
		{
			if (!this.m_checkedBuildingList.Contains(build))
			{
				if (this.m_multipleKeepLimit < this.m_checkedBuildingList.Count + 1)
				{
					result = false;
				}
				else
				{
					this.m_checkedBuildingList.Add(build);
				}
			}
		}
		else if (this.m_checkedBuildingList.Contains(build))
		{
			this.m_checkedBuildingList.Remove(build);
		}
		return result;
	}

	/// <summary>
	/// An empty list shows a notice. Otherwise a Yes/No dialog sends the storage request only on
	/// Yes.
	/// </summary>
	public void OnClickStorageExec()
	{
		if (this.m_checkedBuildingList.Count == 0)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_STORAGE_NO_SELECTED), null, false);
		}
		else
		{
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_STORAGE_MULTI_CONFIRM);
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, message, delegate(Dialog.Result r)
			{
				if (r == Dialog.Result.Yes)
				{
					this.RequestMultipleStorage();
				}
			}, false);
		}
	}

	/// <summary>
	/// Groups stored buildings by bId and bLevel. A matching group has num incremented and sortId
	/// raised to the larger ubId. A new group starts at num 1, and then the list is sorted by
	/// sortId descending; existing groups with sortIds 9 and 5 plus a new ubId 7 end up ordered 9,
	/// 7, 5. Sorting happens only when a group is added.
	/// </summary>
	public void AddKeepInfoList(int bId, int bLevel, int ubId)
	{
		TownModel.KeepInfo keepInfo = Singleton<GlobalDataManager>.I.m_Player.town.keepList.Find((TownModel.KeepInfo o) => bId == o.bId && bLevel == o.bLevel);
		if (keepInfo != null)
		{
			keepInfo.num++;
			keepInfo.sortId = Mathf.Max(ubId, keepInfo.sortId);
		}
		else
		{
			keepInfo = new TownModel.KeepInfo();
			keepInfo.bId = bId;
			keepInfo.bLevel = bLevel;
			keepInfo.num = 1;
			keepInfo.sortId = ubId;
			Singleton<GlobalDataManager>.I.m_Player.town.keepList.Add(keepInfo);
			Singleton<GlobalDataManager>.I.m_Player.town.keepList.Sort(delegate(TownModel.KeepInfo l, TownModel.KeepInfo r)
			{
				if (l.sortId < r.sortId)
				{
					return 1;
				}
				if (l.sortId > r.sortId)
				{
					return -1;
				}
				return 0;
			});
		}
	}

	/// <summary>
	/// For each building it records the building in keepList, then removes its info from
	/// userCityBuildingArr and its Building from buildings, both matched by ubId. Entries that are
	/// not found are skipped. Finally it destroys the GameObject. The passed list itself is not
	/// changed here.
	/// </summary>
	public void PostMultipleStorage(List<Building> storageBuildingList)
	{
		foreach (Building building in storageBuildingList)
		{
			TownModel.BuiltBuildingInfo builtInfo = building.Info;
			this.AddKeepInfoList(builtInfo.bId, builtInfo.bLevel, builtInfo.ubId);
			int userBuildingIndex = Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.FindIndex((TownModel.BuiltBuildingInfo o) => o.ubId == builtInfo.ubId);
			if (userBuildingIndex != -1)
			{
				Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.RemoveAt(userBuildingIndex);
			}
			int buildingIndex = this.buildings.FindIndex((Building o) => o.Info.ubId == builtInfo.ubId);
			if (buildingIndex != -1)
			{
				this.buildings.RemoveAt(buildingIndex);
			}
			UnityEngine.Object.Destroy(building.gameObject);
		}
	}

	/// <summary>
	/// FrontalCollider blocks input while the request is in flight, and the request carries every
	/// checked building's ubId. On an error, Yes retries by calling this method again with the
	/// checked list still intact, and No moves to the Fatal scene. On success the player status and
	/// parameters are replaced from the response, the town is refreshed, cards are synced and the
	/// buildings are removed locally.
	/// </summary>
	public void RequestMultipleStorage()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		List<int> list = new List<int>();
		foreach (Building building in this.m_checkedBuildingList)
		{
			list.Add(building.Info.ubId);
		}
		TownStorageModel.RequestMultipleStorageBuilding requestMultipleStorageBuilding = new TownStorageModel.RequestMultipleStorageBuilding();
		requestMultipleStorageBuilding.ubId = list;
		Singleton<NetworkManager>.I.Request<TownStorageModel.RequestMultipleStorageBuilding, TownStorageModel>(TownStorageModel.RequestMultipleStorageBuilding.path, requestMultipleStorageBuilding, delegate(TownStorageModel result)
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			App.Network.Error error = result.Error;
			if (error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error, delegate(Dialog.Result sel)
				{
					if (sel == Dialog.Result.Yes)
					{
						this.RequestMultipleStorage();
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else
			{
				Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
				Singleton<GlobalDataManager>.I.m_Player.addParameter = result.result.addParameter;
				Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
				Singleton<TownManager>.I.RefreshTownInfo();
				foreach (CardModel.Param param in result.result.cards)
				{
					this.SyncCardInfo(param);
				}
				// This has to run before the Clear below because it reads m_checkedBuildingList.
				this.PostMultipleStorage(this.m_checkedBuildingList);
				Singleton<SoundManager>.I.Play(SoundManager.SE.storage, false, 0f);
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_STORAGE_MULTI_COMPLETED), null, false);
				if (Singleton<TownManager>.IsValid())
				{
					foreach (CardModel.Param param2 in result.result.cards)
					{
						Singleton<TownManager>.I.SyncCardInfo(param2);
					}
				}
				this.m_checkedBuildingList.Clear();
			}
		}, string.Empty);
	}

	/// <summary>
	/// With a building argument, it cancels only if that building is the current target; null
	/// cancels whatever is selected. When something was selected, it closes the menu, optionally
	/// screens the main menu back in, and re-enables camera pan and zoom. The target is cleared
	/// whenever the first check passes.
	/// </summary>
	public void CancelSelectBuilding(Building building = null, bool MainmenuScreenIn = true)
	{
		Building targetBuilding = this.GetTargetBuilding();
		if (null != building && building != targetBuilding)
		{
			return;
		}
		if (null != targetBuilding)
		{
			this.BuildingMenu.Close();
			if (MainmenuScreenIn)
			{
				MainMenu.ScreenIn(0.5f);
			}
			TownCamera rootTownCamera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
			rootTownCamera.IsEnableMove = true;
			rootTownCamera.IsEnableZoom = true;
		}
		this.BuildingMenu.targetBuilding = null;
	}

	public Building GetTargetBuilding()
	{
		return this.BuildingMenu.targetBuilding;
	}

	/// <summary>
	/// Parents the four move arrows to the building at height 0.1 and turns them by a further
	/// 0/90/180/270 degrees. Rotate adds to the current rotation, so ResetArrows must zero
	/// eulerAngles between uses. With halfGridX 2 and halfGridZ 3, the arrows land at (2,-2),
	/// (-2,3), (2,8) and (6,3).
	/// </summary>
	public void SetArrows(Transform parent, float halfGridX, float halfGridZ)
	{
		this.buildingMoveArrows[0].transform.parent = parent;
		this.buildingMoveArrows[0].transform.Rotate(new Vector3(0f, 0f, 0f));
		this.buildingMoveArrows[0].transform.localPosition = new Vector3(halfGridX, 0.1f, halfGridZ - halfGridZ - 2f);
		this.buildingMoveArrows[1].transform.parent = parent;
		this.buildingMoveArrows[1].transform.Rotate(new Vector3(0f, 90f, 0f));
		this.buildingMoveArrows[1].transform.localPosition = new Vector3(halfGridX - halfGridX - 2f, 0.1f, halfGridZ);
		this.buildingMoveArrows[2].transform.parent = parent;
		this.buildingMoveArrows[2].transform.Rotate(new Vector3(0f, 180f, 0f));
		this.buildingMoveArrows[2].transform.localPosition = new Vector3(halfGridX, 0.1f, halfGridZ + halfGridZ + 2f);
		this.buildingMoveArrows[3].transform.parent = parent;
		this.buildingMoveArrows[3].transform.Rotate(new Vector3(0f, 270f, 0f));
		this.buildingMoveArrows[3].transform.localPosition = new Vector3(halfGridX + halfGridX + 2f, 0.1f, halfGridZ);
	}

	/// <summary>
	/// Moves the arrows back under the manager and clears their rotation so SetArrows starts from
	/// zero.
	/// </summary>
	public void ResetArrows()
	{
		for (int i = 0; i < this.buildingMoveArrows.Length; i++)
		{
			this.buildingMoveArrows[i].transform.parent = base.gameObject.transform;
			this.buildingMoveArrows[i].transform.eulerAngles = Vector3.zero;
		}
	}

	public void SetArrowsEnable(bool enable)
	{
		for (int i = 0; i < this.buildingMoveArrows.Length; i++)
		{
			this.buildingMoveArrows[i].SetActive(enable);
		}
	}

	/// <summary>
	/// Which bId counts as the base depends on town.basement, values 0 to 3. Any other basement
	/// value returns false.
	/// </summary>
	private bool IsBase(int bid)
	{
		switch (Singleton<GlobalDataManager>.I.m_Player.town.basement)
		{
		case 0:
			if (bid == 0)
			{
				return true;
			}
			break;
		case 1:
			if (bid == 46)
			{
				return true;
			}
			break;
		case 2:
			if (bid == 98)
			{
				return true;
			}
			break;
		case 3:
			if (bid == 113)
			{
				return true;
			}
			break;
		}
		return false;
	}

	private bool IsJewelGenerator(int bid)
	{
		return 158 == bid;
	}

	/// <summary>
	/// Keeps only infos whose bId is in buildingMaster, and skips high-priority targets unless
	/// _isHighPriorityBuildingMode is set. Levels of 0 or below are forced to 1 in the caller's
	/// objects. A level missing from the master moves to the Fatal scene before anything is
	/// created. The filtered set is built in one CreateBuildings pass.
	/// </summary>
	public IEnumerator BulkBuild(List<TownModel.BuiltBuildingInfo> builtInfos, bool _isHighPriorityBuildingMode, Action<List<Building>> onComplete = null)
	{
		Dictionary<TownModel.BuiltBuildingInfo, BuildingModel.Param> buildParams = new Dictionary<TownModel.BuiltBuildingInfo, BuildingModel.Param>();
		foreach (TownModel.BuiltBuildingInfo builtInfo in builtInfos)
		{
			if (Singleton<GlobalDataManager>.I.buildingMaster.ContainsKey(builtInfo.bId))
			{
				if (_isHighPriorityBuildingMode || !this.IsHighPriorityBuildTarget(builtInfo.bId))
				{
					BuildingModel.Param param = Singleton<GlobalDataManager>.I.buildingMaster[builtInfo.bId];
					if (0 >= builtInfo.bLevel)
					{
						builtInfo.bLevel = 1;
					}
					BuildingModel.BuildingInfo info = param.cityBuildlingLevelMasterArr.Find((BuildingModel.BuildingInfo o) => o.bLevel == builtInfo.bLevel);
					if (info == null)
					{
						Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal, true);
						yield break;
					}
					buildParams.Add(builtInfo, param);
				}
			}
		}
		Dictionary<int, Building> buildings = null;
		// CreateBuildings calls this callback just before it finishes, so buildings is set once
		// the yield returns.
		yield return base.StartCoroutine(this.CreateBuildings(buildParams, delegate(Dictionary<int, Building> ret)
		{
			buildings = ret;
		}));
		foreach (KeyValuePair<int, Building> p in buildings)
		{
			int ubid = p.Key;
			Building building = p.Value;
			TownModel.BuiltBuildingInfo builtInfo = builtInfos.Find((TownModel.BuiltBuildingInfo o) => o.ubId == ubid);
			// A building that matches the base bId becomes CityBases.
			if (this.IsBase(builtInfo.bId))
			{
				this.CityBases = building;
			}
			this.SetInfoToBuilding(building, builtInfo);
		}
		if (onComplete != null)
		{
			onComplete(new List<Building>(buildings.Values));
		}
		yield break;
	}

	/// <summary>
	/// Works in two phases. First it instantiates each building and waits on each balloon texture
	/// load in turn, caching it once per path. It picks the model id from the current change model
	/// when currentModelNo is non-zero, or else from the level master. After updating action info
	/// it loads all prefabs in one batch and only then creates the model objects. Results are keyed
	/// by ubId.
	/// </summary>
	private IEnumerator CreateBuildings(Dictionary<TownModel.BuiltBuildingInfo, BuildingModel.Param> buildParams, Action<Dictionary<int, Building>> onComplete = null)
	{
		Dictionary<int, Building> retBuildings = new Dictionary<int, Building>();
		List<string> prefabPaths = new List<string>();
		Dictionary<int, string> modelIds = new Dictionary<int, string>();
		foreach (KeyValuePair<TownModel.BuiltBuildingInfo, BuildingModel.Param> p in buildParams)
		{
			TownModel.BuiltBuildingInfo info = p.Key;
			BuildingModel.Param param = p.Value;
			Building building = this.InstantiateBuilding(info, param);
			if (param.balloonImg != string.Empty)
			{
				building.balloonTexturePath = param.GetBalloonPath(param.balloonImg);
				if (!this.m_TextureResources.ContainsKey(building.balloonTexturePath))
				{
					this.AddSetupAsyncDownloadRequestHashList(building.balloonTexturePath);
					yield return base.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(building.balloonTexturePath, this, delegate(AssetModel asset)
					{
						Texture2D value = asset.asset as Texture2D;
						this.m_TextureResources.Add(building.balloonTexturePath, value);
					}, true, false, true, false));
				}
			}
			this.Buildings.Add(building);
			retBuildings.Add(info.ubId, building);
			string modelId;
			if (info.currentModelNo != 0)
			{
				TownModel.ChangeModel cm = info.models.Find((TownModel.ChangeModel a) => a.modelChangeNo == info.currentModelNo);
				modelId = BuildingModel.BuildingInfo.GetModelId(cm.modelId, cm.themeTimeIds, Singleton<TownManager>.I.Data.shipThemeOrder);
			}
			else
			{
				BuildingModel.BuildingInfo buildingInfo = param.cityBuildlingLevelMasterArr.Find((BuildingModel.BuildingInfo o) => o.bLevel == info.bLevel);
				modelId = buildingInfo.GetModelId(this.Data.shipThemeOrder);
			}
			prefabPaths.Add(GetPrefabPath(modelId));
			modelIds.Add(info.ubId, modelId);
			building.OnMultipleCreated();
		}
		yield return base.StartCoroutine(Building.UpdateBuildingActionInfo(this, new List<Building>(retBuildings.Values)));
		this.AddSetupAsyncDownloadRequestHashList(prefabPaths);
		yield return base.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(prefabPaths, this, null, true, false, true, false));
		foreach (KeyValuePair<int, string> p2 in modelIds)
		{
			int ubId = p2.Key;
			string modelId = p2.Value;
			retBuildings[ubId].CreateModelObject(modelId, true);
		}
		if (onComplete != null)
		{
			onComplete(retBuildings);
		}
		yield break;
	}

	/// <summary>
	/// The single-building form of BulkBuild. It has no master or priority filter, so the
	/// dictionary indexer throws for an unknown bId. Position and rotation come from the saved
	/// info.
	/// </summary>
	public IEnumerator Build(TownModel.BuiltBuildingInfo built_data, Action<Building> onComplete = null)
	{
		BuildingModel.Param data = Singleton<GlobalDataManager>.I.buildingMaster[built_data.bId];
		if (0 >= built_data.bLevel)
		{
			built_data.bLevel = 1;
		}
		BuildingModel.BuildingInfo info = data.cityBuildlingLevelMasterArr.Find((BuildingModel.BuildingInfo o) => o.bLevel == built_data.bLevel);
		if (info == null)
		{
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal, true);
			yield break;
		}
		int direction = built_data.rotation;
		Building building = null;
		yield return base.StartCoroutine(this.Build(built_data.bLevel, data, built_data.posX, built_data.posZ, direction, delegate(Building ret)
		{
			building = ret;
		}));
		if (this.IsBase(data.bId))
		{
			this.CityBases = building;
		}
		this.SetInfoToBuilding(building, built_data);
		if (onComplete != null)
		{
			onComplete(building);
		}
		yield break;
	}

	/// <summary>
	/// Starts the production clock at now. Remaining build time is buildRestTime minus the time
	/// since updatedTime. With "01:00:00" and an update 40 minutes ago, 20 minutes remain and
	/// OnConstruction runs. With an update 70 minutes ago the result is -10 minutes, so
	/// OnConstructionComplete runs. Status 3 also takes this path.
	/// </summary>
	private void SetInfoToBuilding(Building building, TownModel.BuiltBuildingInfo info)
	{
		building.Info = info;
		building.ProductionStartTime = GetNowDateTime();
		building.ConstructStartTime = info.updatedTime;
		building.useCarpenterNum = info.useCarpenterNum;
		if (BuiltBuildingModel.IsConstruct((BuiltBuildingModel.Status)info.status, Singleton<GlobalDataManager>.I.m_Player.town.roomMaxNo) || info.status == 3)
		{
			TimeSpan timeSpan = TimeSpan.Parse(info.buildRestTime) - new TimeSpan(building.ProductionStartTime.Ticks - building.ConstructStartTime.Ticks);
			if (timeSpan.Ticks <= 0L)
			{
				building.OnConstructionComplete(false);
			}
			else
			{
				building.OnConstruction(true);
			}
		}
	}

	/// <summary>
	/// Creates the component by scriptName under buildingRoot at the origin. It copies level,
	/// master data, grid size and direction, and rotates the model to match. It attaches union and
	/// trade-shop master data and creates the balloon. Only then does it place the building at
	/// posX/posZ, leaving it untargetable.
	/// </summary>
	private Building InstantiateBuilding(TownModel.BuiltBuildingInfo info, BuildingModel.Param param)
	{
		GameObject buildingObject = null;
		Building building;
		this.InstantiateBuildingByScriptName(param.scriptName, out buildingObject, out building);
		buildingObject.transform.parent = this.buildingRoot.transform;
		buildingObject.transform.position = Vector3.zero;
		buildingObject.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
		building.Level = info.bLevel;
		building.Data = param;
		building.GridX = param.gridX;
		building.GridZ = param.gridZ;
		building.IsTargetable = false;
		building.DirectionType = (Refer.TownDirectionType)info.rotation;
		building.RotateModelObject();
		TownMasterModel.UnionInfo unionData = Singleton<GlobalDataManager>.I.townMaster.GetUnionData(param.bId);
		building.UnionInfo = unionData;
		TownMasterModel.TradeShopInfo trade_shop_info = Singleton<GlobalDataManager>.I.townMaster.cityTradeShopBuildingMasterArr.Find((TownMasterModel.TradeShopInfo o) => o.bId == param.bId);
		building.trade_shop_info = trade_shop_info;
		building.CreateNotificationBalloon();
		building.SetPosition(info.posX, info.posZ, false);
		building.UpdatePosition(1f, true);
		return building;
	}
}
