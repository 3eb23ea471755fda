/*
 * Picks the newest reachable location for the area's new-location guidance, runs the free-walk
 * player in town-type areas, plays first-appearance animations for event buttons, and routes the
 * deck, coop and event-list actions. Location choice reads the current area's quest list from
 * GlobalDataManager and filters it with the map's OpenNewLocationParam. IsChangeNewLocation
 * combines these checks into one answer. SetupAreaWalkPlayerImpl creates the walk player,
 * TownAreaPlayerWarpImpl moves it and CleanupAreaWalkPlayer tears it down, and all three share
 * m_TownAreaPlayer, m_uiViewButton and the TownAreaWalkMode flag. Several flows block input with
 * the common frontal collider until a coroutine or a server callback finishes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Network;

public partial class UI_Area : UIController
{
	/// <summary>
	/// Returns the location with the highest locationId that passes every filter: it must be
	/// unlocked and must not be an event-list, dialog, untouchable, warp or area-change location.
	/// It must also lie in the configured group when one resolves, and be open according to
	/// IsOpenLocation. Returns null when the param is disabled or nothing qualifies. Example: open
	/// candidates 3, 7 and 5 in list order keep 3, then 7, and 5 is skipped because 7 is already
	/// larger.
	/// </summary>
	private LocationModel.Param SearchNewLocationModel()
	{
		AreaExtendData.BasicParam.OpenNewLocationParam param = m_MapInfo.GetOpenNewLocationParam;
		if (!param.enable)
		{
			return null;
		}

		QuestListModel.LocationGroupInfo endLocGroupInfo = null;
		// endLocGroupInfo stays null when groupId is 0 or less or when the lookup returns null,
		// and then no group restriction applies below.
		if (param.groupId > 0)
		{
			endLocGroupInfo = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.GetLocationGroupInfoFromGroupId(param.groupId);
		}

		List<LocationModel.Param> locationList = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.locations;
		LocationModel.Param retLocation = null;

		foreach (LocationModel.Param loc in locationList)
		{
			if (loc.isLock)
			{
				continue;
			}
			else if (loc.eventListId > 0)
			{
				continue;
			}
			else if (loc.IsLocationDialog())
			{
				continue;
			}
			else if (loc.IsNotTouchable())
			{
				continue;
			}
			else if (loc.warpId > 0)
			{
				continue;
			}
			else if (loc.IsAreaChange)
			{
				continue;
			}
			else if (retLocation == null || retLocation.locationId < loc.locationId)
			{
				if (endLocGroupInfo != null)
				{
					// A location outside the configured group is skipped even if its id is higher.
					int idx = endLocGroupInfo.locations.FindIndex(o => (o.locationId == loc.locationId));
					if (idx == -1)
					{
						continue;
					}
				}

				if (!IsOpenLocation(loc.locationId))
				{
					continue;
				}
				retLocation = loc;
			}
		}

		return retLocation;
	}

	/// <summary>
	/// A location is open when it has at least one quest and either some quest is not New, or at
	/// least one New quest's appear quest is complete or missing from the area list. A location
	/// with no quests is closed. Example: two New quests whose appear quests both exist and are
	/// incomplete give false.
	/// </summary>
	public static bool IsOpenLocation(int locationId)
	{
		AreaModel.Param area = Singleton<GlobalDataManager>.I.m_CurrentArea;
		List<QuestModel.Param> questList = area.questList.quests.FindAll(q => (q.locationId == locationId));
		if (questList.Count <= 0)
		{
			return false;
		}

		List<QuestModel.Param> newOfQuests = questList.FindAll(q => q.QuestStatus == QuestModel.Param.Status.New);
		// 表示されているロケーションが全て未挑戦のクエストであり、出現条件も満たさないなら開いていない
		if (newOfQuests.Count > 0 && newOfQuests.Count == questList.Count)
		{
			// FirstOrDefault yields null when no quest has the appear id, and Any treats that null
			// as satisfied, so a New quest without a matching appear quest opens the location.
			bool isComplete = newOfQuests.Select(q => area.questList.quests.FirstOrDefault(aq => (aq.questId == q.appear))).Any(p => p == null || p.IsComplete);
			if (!isComplete)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True only outside event mode, when the last quest was not an event, when the location is in
	/// the configured group, and when SearchNewLocationModel finds a location other than the given
	/// one.
	/// </summary>
	private bool IsChangeNewLocation(int locationId)
	{
		if (m_IsEventMode)
		{
			return false;
		}
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastQuestEvent)
		{
			return false;
		}

		if (!IsOpenNewLocationGroup(locationId))
		{
			return false;
		}

		LocationModel.Param loc = SearchNewLocationModel();
		if (loc == null || loc.locationId == locationId)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Applies the same group lookup as SearchNewLocationModel to one id. A disabled param gives
	/// false, an unresolved group (groupId &lt;= 0 or a null lookup) gives true, and otherwise
	/// group membership decides.
	/// </summary>
	private bool IsOpenNewLocationGroup(int locationId)
	{
		AreaExtendData.BasicParam.OpenNewLocationParam param = m_MapInfo.GetOpenNewLocationParam;
		if (!param.enable)
		{
			return false;
		}

		QuestListModel.LocationGroupInfo endLocGroupInfo = null;
		if (param.groupId > 0)
		{
			endLocGroupInfo = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.GetLocationGroupInfoFromGroupId(param.groupId);
		}

		if (endLocGroupInfo != null)
		{
			int idx = endLocGroupInfo.locations.FindIndex(o => (o.locationId == locationId));
			if (idx == -1)
			{
				return false;
			}
		}

		return true;
	}

	void SetupAreaWalkPlayer()
	{
		// Starts walk mode only from the location place and only when walk mode is off. The impl
		// sets TownAreaWalkMode before its first yield, so a second call during loading is
		// ignored.
		if (m_CurrentPlace == Place.Location && !TownAreaWalkMode)
		{
			StartCoroutine(SetupAreaWalkPlayerImpl());
		}
	}

	/// <summary>
	/// Builds or reuses the walk character, then wires up the camera, joystick and view button. It
	/// returns at once, leaving state untouched, when the 3D camera has no AreaTownTypeCamera.
	/// </summary>
	IEnumerator SetupAreaWalkPlayerImpl()
	{
		AreaTownTypeCamera camera = m_MapInfo.m_3DCamera.GetComponent<AreaTownTypeCamera>();
		if (camera == null)
		{
			yield break;
		}
		// Blocks touches while the character loads and is configured; the last lines release the
		// block after the view button is shown.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

		TownAreaWalkMode = true;

		HidePlaceMapUI();


		var param = m_MapInfo.GetTownAreaParam;
		UnitModel.Param hero_param = Singleton<GlobalDataManager>.I.m_Player.GetHeroUnit(1);
		Vector3 start_pos = Vector3.zero;
		// PlayerPos needs at least three values for x, y and z; otherwise the start position stays
		// Vector3.zero.
		if (param.PlayerPos != null &&
			param.PlayerPos.Length > 2)
		{
			start_pos.x = param.PlayerPos[0];
			start_pos.y = param.PlayerPos[1];
			start_pos.z = param.PlayerPos[2];
		}
		float startRotateY = param.PlayerRotY;

		// When townAreaPlayerUpdate is set, the existing character is destroyed and rebuilt. Its
		// local position and yaw carry over to the new one, and the flag is cleared so the rebuild
		// happens once.
		if (m_TownAreaPlayer != null &&
			townAreaPlayerUpdate)
		{
			start_pos = m_TownAreaPlayer.transform.localPosition;
			startRotateY = m_TownAreaPlayer.transform.rotation.eulerAngles.y;
			UnityEngine.Object.Destroy(m_TownAreaPlayer.gameObject);
			m_TownAreaPlayer = null;
			townAreaPlayerUpdate = false;
		}

		// A kept character skips loading, and only its scale, camera and input wiring below are
		// reapplied.
		if (m_TownAreaPlayer == null)
		{
			yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForArea(hero_param, true, param.HeroReplaceModelId));
			m_TownAreaPlayer = Singleton<CharacterManager>.I.PopTowAreaWalkCharacter(
				hero_param, 
				start_pos, 
				Quaternion.Euler(0, startRotateY, 0),
				LayerMask.NameToLayer("Player"),
				m_MapInfo.m_NpcCharacterRoot.transform,
				param.HeroReplaceModelId,
				param.HeroReplaceShader);


			m_TownAreaPlayer.gameObject.AddComponent<AreaWalkUserController>();
		}
		m_TownAreaPlayer.transform.localScale = Vector3.one * param.PlayerScale;

		// Waits until the end of the frame before configuring shadow, speed and camera on the
		// character.
		yield return new WaitForEndOfFrame();

		m_TownAreaPlayer.SetShadowRootVisible(false, true);

		m_TownAreaPlayer.MoveSpeedCoefficient = param.PlayerWalkSpeedRate;
		m_TownAreaPlayer.characterController.enabled = true;

		camera.SetupWalkMode(m_TownAreaPlayer);

		m_TownAreaPlayer.MainCamera = camera;

		// The cast expects the character's controller to be an AreaWalkUserController, such as the
		// one added when the character is created.
		AreaWalkUserController user = (AreaWalkUserController)m_TownAreaPlayer.controller;
		user.enabled = true;
		// A new joystick is loaded and parented to this UI on each setup; CleanupAreaWalkPlayer
		// destroys it through user.virtualStick.
		GameObject virtualStick = (GameObject)Instantiate(Resources.Load("Common/Prefabs/VirtualJoyStick"));
		virtualStick.transform.parent = transform;
		virtualStick.transform.localScale = Vector3.one;
		virtualStick.transform.localPosition = Vector3.zero;
		virtualStick.transform.localRotation = Quaternion.identity;
		user.virtualStick = virtualStick.GetComponent<VirtualStick>();
		user.virtualStick.SetVirtualStickDisp(false);
		user.mainCamera = camera.GetComponent<Camera>();

		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
		Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().obliqueness = new Vector2(0f, -0.2f);

		// The view button is created only once and only when the area param names an icon asset;
		// later setups reuse the existing one.
		if (m_uiViewButton == null &&
			!string.IsNullOrEmpty(param.BtnAssetName))
		{
			AdditionalEventButtonInfo btnParam = new AdditionalEventButtonInfo();
			btnParam.iconAssetName = param.BtnAssetName;
			btnParam.offSetX = param.BtnPosX;
			btnParam.offSetY = param.BtnPosY;
			btnParam.eventType = (int)AdditionalEventButtonType.ViewMode;
			btnParam.firstAppearEffect = 0;
			m_uiViewButton = UI_AreaEventUIButton.Create(m_MapInfo.m_Buttons.gameObject, btnParam, null, OnCallbackEventAreaButton);
		}

		// The button is activated and input is released only after this 0.3 second wait.
		yield return new WaitForSeconds(0.3f);

		if (m_uiViewButton != null)
		{
			m_uiViewButton.gameObject.SetActive(true);
		}
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
	}

	/// <summary>
	/// Ignored unless a walk character exists with an enabled controller. The impl disables that
	/// controller for the whole warp, so a second warp started mid-warp is ignored.
	/// </summary>
	public void TownAreaPlayerWarp(Vector3 pos, float rotateY)
	{
		if (m_TownAreaPlayer != null &&
			m_TownAreaPlayer.controller != null &&
			m_TownAreaPlayer.controller.enabled)
		{
			StartCoroutine(TownAreaPlayerWarpImpl(pos, rotateY));
		}
	}

	/// <summary>
	/// Hides the character and the view button, then tweens the character to pos over WarpTime
	/// seconds. It then shows the character facing rotateY, walks it forward at MoveSpeedWarpEnd
	/// for WaitWarpEndTime seconds, and hands control back at zero speed.
	/// </summary>
	IEnumerator TownAreaPlayerWarpImpl(Vector3 pos, float rotateY)
	{
		if (m_uiViewButton != null)
		{
			m_uiViewButton.gameObject.SetActive(false);
		}

		var param = m_MapInfo.GetTownAreaParam;
		float warpTime = param.WarpTime;

		m_TownAreaPlayer.Idle();
		m_TownAreaPlayer.controller.enabled = false;
		// Gravity is off during the tween so only iTween moves the character.
		m_TownAreaPlayer.IsGravity = false;
		m_TownAreaPlayer.SetVisible(false);
		iTween.MoveTo(m_TownAreaPlayer.gameObject, iTween.Hash("position", pos, "islocal", true, "time", warpTime));
		yield return new WaitForSeconds(warpTime);

		// TargetRotate is set together with the transform, and MoveDirection takes the new forward
		// vector, so the exit walk heads along rotateY.
		m_TownAreaPlayer.myTransform.localRotation = m_TownAreaPlayer.TargetRotate = Quaternion.Euler(0f, rotateY, 0f);
		m_TownAreaPlayer.MoveDirection = m_TownAreaPlayer.myTransform.forward;
		m_TownAreaPlayer.IsGravity = true;
		m_TownAreaPlayer.SetVisible(true);
		m_TownAreaPlayer.SetShadowRootVisible(false, true);
		m_TownAreaPlayer.MoveSpeed = param.MoveSpeedWarpEnd;
		m_TownAreaPlayer.Move();
		yield return new WaitForSeconds(param.WaitWarpEndTime);
		m_TownAreaPlayer.controller.enabled = true;

		m_TownAreaPlayer.MoveSpeed = 0f;
		m_TownAreaPlayer.Idle();

		if (m_uiViewButton != null)
		{
			m_uiViewButton.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Reverses walk mode. It puts the camera in view mode at the player's world position, or
	/// Vector3.zero when there is no player. It also disables input, destroys the joystick, zeroes
	/// field camera obliqueness and hides the view button. When isPlayerClear is false the
	/// character stays so a later setup can reuse it.
	/// </summary>
	void CleanupAreaWalkPlayer(bool isPlayerClear)
	{
		if (!TownAreaWalkMode)
		{
			return;
		}

		AreaTownTypeCamera camera = m_MapInfo.m_3DCamera.GetComponent<AreaTownTypeCamera>();
		if (camera != null)
		{
			Vector3 playerPos = Vector3.zero;
			if (m_TownAreaPlayer != null)
			{
				playerPos = m_TownAreaPlayer.transform.position;
			}
			camera.SetupViewMode(playerPos);
		}
		if (m_TownAreaPlayer != null)
		{
			AreaWalkUserController user = (AreaWalkUserController)m_TownAreaPlayer.controller;
			user.enabled = false;
			if (user.virtualStick != null)
			{
				Destroy(user.virtualStick.gameObject);
			}

			if (null != m_TownAreaPlayer.TargetObject)
			{
				m_TownAreaPlayer.SetupDefaultShader();
			}
			m_TownAreaPlayer.Idle();

			if (isPlayerClear)
			{
				Destroy(m_TownAreaPlayer.gameObject);
				m_TownAreaPlayer = null;
			}
		}

		// CameraManager may no longer be valid during teardown, so its validity and root3D are
		// checked before the field camera is reset.
		if (Singleton<CameraManager>.IsValid() && Singleton<CameraManager>.I.root3D != null)
		{
			FieldCamera field_camera = Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>();
			if (field_camera != null)
			{
				field_camera.isVerticalAvoidance = false;
				field_camera.obliqueness = new Vector2(0f, 0f);
			}
		}

		if (m_uiViewButton != null)
		{
			m_uiViewButton.gameObject.SetActive(false);
		}

		TownAreaWalkMode = false;
	}

	/// <summary>
	/// Refreshes the event quest list first. The callback then sets the current location to the
	/// event with this locationId and enables last-event resume, or shows a warning dialog if no
	/// event matches. TryResumeEventQuestList runs in both cases.
	/// </summary>
	public void OpenEventList(int locationId)
	{
		RequestEventQuestList(() =>
		{
			LocationEventModel.Param eventlocation = Singleton<GlobalDataManager>.I.m_CurrentEvent.events.Find(eventloc => eventloc.locationId == locationId);
			if (eventlocation == null)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_NOT_OPENED_EVENT), null);
			}
			else
			{
				Singleton<GlobalDataManager>.I.m_CurrentLocation = eventlocation;
				Singleton<GlobalDataManager>.I.m_CommonSaveData.enableLastEventResume = true;
			}

			TryResumeEventQuestList();

		});
	}

	/// <summary>
	/// onComplete runs once on every path. With the first-view effect it runs only after the
	/// animation ends, and the UI stays locked until then.
	/// </summary>
	private void OpenSeriesEventMenuEntryButton(Action onComplete)
	{
		if (m_MapInfo.m_SeriesEventButton == null)
		{
			onComplete();
			return;
		}

		if (!m_MapInfo.m_SeriesEventButton.needFirstViewEffect)
		{
			m_MapInfo.m_SeriesEventButton.gameObject.SetActive(true);
			onComplete();
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.SetFrontalColliderInvisibleEnable(true);
			ChangeUIEnable(false);
			// The button leaves the m_Buttons container during the animation and returns to it
			// afterwards, and scale is reset after each SetParent.
			m_MapInfo.m_SeriesEventButton.transform.SetParent(m_MapInfo.m_Buttons.transform.parent);
			m_MapInfo.m_SeriesEventButton.transform.localScale = Vector3.one;
			m_MapInfo.m_SeriesEventButton.gameObject.SetActive(true);
			m_MapInfo.m_SeriesEventButton.PlayFirstAnimation(() =>
			{
				ChangeUIEnable(true);
				m_MapInfo.m_SeriesEventButton.transform.SetParent(m_MapInfo.m_Buttons.transform);
				m_MapInfo.m_SeriesEventButton.transform.localScale = Vector3.one;
				Singleton<UIManager>.I.CommonUI.SetFrontalColliderInvisibleEnable(false);
				onComplete();
			});
		}
	}

	/// <summary>
	/// Collects only the buttons flagged for a first-appearance effect and hands them to the
	/// coroutine; with no event UI list, onComplete runs at once.
	/// </summary>
	private void OpenAreaEventUIButton(Action onComplete)
	{
		if(m_AreaEventUIList == null)
		{
			onComplete();
			return;
		}

		List<UI_AreaEventUIButton> btnList = m_AreaEventUIList.ButtonList;

		List<UI_AreaEventUIButton> firstAppearBtn = new List<UI_AreaEventUIButton>();

		for (int i = 0; i < btnList.Count; i++)
		{
			var btn = btnList[i];
			if(btn.FirstAppearEffect)
			{
				firstAppearBtn.Add(btn);
			}
		}

		StartCoroutine(DoOpenAreaEventUIButton(firstAppearBtn, onComplete));
	}

	/// <summary>
	/// Fades in a translucent black overlay and plays every button's first animation in parallel,
	/// waiting until the last one reports back. It then enables the buttons, fades the overlay out,
	/// removes the dummy buttons and slides the menus back in. An empty list calls onComplete at
	/// once.
	/// </summary>
	IEnumerator DoOpenAreaEventUIButton(List<UI_AreaEventUIButton> firstAppearButtons, Action onComplete)
	{
		int buttonCount = firstAppearButtons.Count;

		if (buttonCount == 0)
		{
			onComplete();
			yield break;
		}

		bool isDone = false;

		var transition = Singleton<TransitionManager>.I;
		Color fadeColor = new Color(0f,0f,0f,0.7f);
		transition.SetFadePlaneColor(new Color(0, 0, 0, 0));
		transition.ColorOut(fadeColor, 1f, 1f, null, ()=> { isDone = true; }, true);

		while(!isDone)
		{
			yield return null;
		}

		// isDone is reused for each wait, so it is reset before every phase that sets it again.
		isDone = false;
		for (int i = 0; i < firstAppearButtons.Count; i++)
		{
			var button = firstAppearButtons[i];
			// Each callback decrements the shared buttonCount, and only the last one sets isDone.
			// Example: three buttons count 3, 2, 1, 0, and the third callback ends the wait.
			Action OnCompleteCallback = () =>
			{
				buttonCount--;

				if (buttonCount <= 0)
				{
					isDone = true;
				}
			};

			button.PlayFirstAnimation(OnCompleteCallback);
		}

		while (!isDone)
		{
			yield return null;
		}

		for (int i = 0; i < firstAppearButtons.Count; i++)
		{
			firstAppearButtons[i].SetEnabled(true);
		}
		isDone = false;
		transition.ColorIn(fadeColor, 0f, 0.5f, null, () => { isDone = true;});

		while (!isDone)
		{
			yield return null;
		}

		for (int i = 0; i < firstAppearButtons.Count; i++)
		{
			firstAppearButtons[i].DestroyDummyButton();
		}
		// These calls undo the instant screen-out done in ChceckFirstAppearEffect.
		Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0.3f);
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(0.3f);
		onComplete();
	}

	/// <summary>
	/// If any button has a first-appear effect, the top and bottom menus are hidden instantly so
	/// they stay out of view until DoOpenAreaEventUIButton brings them back.
	/// </summary>
	private void ChceckFirstAppearEffect()
	{
		if (m_AreaEventUIList == null)
		{
			return;
		}

		List<UI_AreaEventUIButton> btnList = m_AreaEventUIList.ButtonList;

		for (int i = 0; i < btnList.Count; i++)
		{
			var btn = btnList[i];
			if (btn.FirstAppearEffect)
			{
				Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(0f);
				Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(0f);
				break;
			}
		}
	}

	private void OpenBingoMission(int bingoId)
	{
		UI_EventBingoMission ui = Singleton<OutGameManager>.I.Menu.OpenUI<UI_EventBingoMission>();
		ui.Open(bingoId, () => 
			{
				Singleton<OutGameManager>.I.Menu.CloseUI();
			});
	}

	private void OpenShareHouseSns(UI_ShareHouseSnsFooterButton.Type type = UI_ShareHouseSnsFooterButton.Type.Mission)
	{
		string prefabPath = m_MapInfo.GetShareHouseSnsPrefab();

		UI_ShareHouseSns menu = Singleton<OutGameManager>.I.Menu.OpenUI<UI_ShareHouseSns>(prefabPath);
		menu.Open(() => 
			{
				Singleton<OutGameManager>.I.Menu.CloseUI();
			}, type);
	}

	/// <summary>
	/// 全画面モードの切り替え
	/// </summary>
	private void StartFullScreenMode()
	{
		StartScreenMode(255);
	}

	private void StartHideEventButtonMode()
	{
		StartScreenMode(8);
	}

	/// <summary>
	/// Does nothing when a view mode object already exists or the map is under camera control, so
	/// at most one viewMode object is created.
	/// </summary>
	private void StartScreenMode(int modeMask)
	{
		if (m_AreaViewMode != null ||
			m_MapInfo.IsCameraControl())
		{
			return;
		}

		GameObject obj = new GameObject("viewMode");
		obj.transform.parent = transform;
		m_AreaViewMode = obj.AddComponent<UI_AreaViewMode>();

		m_AreaViewMode.SetViewMode(modeMask);
	}

	/// <summary>
	/// 表示セットをロケーション仕様に変更
	/// </summary>
	public void ShowLocationView()
	{
		m_PlaceLocation.SetActive(true);
	}
	public void HideLocationView()
	{
		m_PlaceLocation.SetActive(false);
	}

	/// <summary>
	/// Applies one enable flag to every event-related element through the setters below.
	/// </summary>
	public void ChangeEventButtonEnable(bool enable)
	{
		ChangeNewsButtonEnable(enable);
		ChangeScoreAttackProgressEnable(enable);
		ChangeShowTradeButtonEnable(enable);
		ChangeMissionButtonEnable(enable);
		ChangeAdditionalEventButtonsEnable(enable);
		ChangeEventMessageButtonEnable(enable);
	}
	public void ChangeNewsButtonEnable(bool enable)
	{
		UI_CommonBG commonBG = m_LocationInfo.CommonBG.GetComponent<UI_CommonBG>();
		if(commonBG != null)
			commonBG.SetNewsButtonEnable(enable);
	}
	public void ChangeScoreAttackProgressEnable(bool enable)
	{
		if (m_scoreAttackProgress) 
		{
			m_scoreAttackProgress.SetActive(enable);
		}
	}
	public void ChangeShowTradeButtonEnable(bool enable)
	{
		if (tradeShopButtonObject != null) 
		{
			tradeShopButtonObject.SetActive(enable);
		}
	}
	/// <summary>
	/// Outside event mode this call can only hide the mission button, never show it.
	/// </summary>
	public void ChangeMissionButtonEnable(bool enable)
	{
		if (m_IsEventMode || !enable)
			m_LocationInfo.m_BtnMission.SetActive(enable);
	}
	public void ChangeAdditionalEventButtonsEnable(bool enable)
	{
		// m_additionalEventButtons must not be null here, because the loop has no null check.
		foreach( UI_AreaEventUIButton btn in m_additionalEventButtons )
			btn.gameObject.SetActive(enable);

	}
	public void ChangeEventMessageButtonEnable(bool enable)
	{
		if( eventMessageObject != null )
			eventMessageObject.SetActive(enable);
	}

	public void ChangePlaceLocationToDeck()
	{
		Singleton<GlobalDataManager>.I.ResetHelperInfo();

		ChangePlace(Place.Deck);
	}

	/// <summary>
	/// From the deck place the deck number is sent to the server first, and the place changes only
	/// on success; from any other place it changes at once.
	/// </summary>
	public void ChangePlaceSearchNum()
	{
		if (m_CurrentPlace == Place.Deck) {
			m_PlaceDeck.SetActive (false);
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			RequestDeckNoUpdate ((success) => {
				if (success) {
					m_PlaceDeck.SetActive (false);
					ChangePlace (Place.SearchNum);
				}
			});
		} else {
			ChangePlace (Place.SearchNum);
		}
	}

	public void ChangePlaceLocationToCoopDeck()
	{
		// Flags that the deck screen was opened for coop before switching places.
		m_isCreateDeckCoopButton = true;
		Singleton<GlobalDataManager>.I.ResetHelperInfo();
		
		ChangePlace(Place.Deck);
	}

	public void CreateCoopRoomWithDeckUpdate()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		RequestDeckNoUpdate ((success) => {
			if (success)
				CreateCoopRoom();
		});
	}

	/// <summary>
	/// On success coop mode is set and the place becomes Coop; on failure a create-party error
	/// dialog is shown.
	/// </summary>
	private void CreateCoopRoom(bool _isPublished = false)
	{
		m_CoopInfo.CreateRoom(_isPublished , (ret) => 
		{
			if (ret)
			{
				Singleton<CoopManager>.I.IsCoop = true;
				ChangePlace(Place.Coop);
			}
			else
			{
				// ロビー作成に失敗
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.OK,
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_CREATE_PARTY),
					null
					);
			}
		});
	}

	/// <summary>
	/// Only a successful join sets coop mode, the coop location and tips, then switches place; a
	/// failed join does nothing here.
	/// </summary>
	public void JoinRoomRandomDifficulty()
	{
		m_CoopInfo.JoinRoomRandomDifficulty( (ret)=>
		{
			if (ret)
			{
				Singleton<CoopManager>.I.IsCoop = true;
				SetCoopLocation(Singleton<GlobalDataManager>.I.m_CurrentLocation );
				Singleton<GlobalDataManager>.I.SetQuestSpTipsGroups();
				ChangePlace(Place.Coop);
			}
		});
	}

	/// <summary>
	/// Saves the deck first, then searches for a random quest room.
	/// ERR_COOP_SEARCH_NOT_FOUND_LOBBY_TRY_CREATE makes it create a published room instead, and any
	/// other error does nothing here.
	/// </summary>
	public void JoinRoomRandomQuest()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		RequestDeckNoUpdate ((success) => {
			if (success) {
				m_CoopInfo.JoinRoomRandomQuest(m_IsEventMode,(ret)=>
				{
					if (ret == Error.None)
					{
						Singleton<CoopManager>.I.IsCoop = true;
						SetCoopLocation(Singleton<GlobalDataManager>.I.m_CurrentLocation );
						Singleton<GlobalDataManager>.I.SetQuestSpTipsGroups();
						ChangePlace(Place.Coop);
					}
					else if( ret == Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY_TRY_CREATE )
					{
						CreateCoopRoom(true);
					}
				});
			}
		});
	}

	/// <summary>
	/// Makes the deck being edited current for the edit screen. If that deck is within cost,
	/// prevDeckNo becomes -1 and nothing is restored. Otherwise, on close, the old number is
	/// restored when the current deck differs and is still over cost. Example: prev 1 and editing
	/// over-cost 2 still over cost on close returns deckNo to 1.
	/// </summary>
	private void OpenUnitEditList()
	{
		int prevDeckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
		Singleton<GlobalDataManager>.I.m_Player.status.deckNo = m_DeckInfo.m_CurrentDeckNo;

		if( !Singleton<GlobalDataManager>.I.m_Player.IsCurrentCostOver() )
		{
			prevDeckNo = -1;
		}
		if (m_LocationInfo.m_Character != null)
		{
			m_LocationInfo.m_Character.gameObject.SetActive(false);
		}
		OpenUnitEditList(false, true, ()=>
			{
				if (prevDeckNo >= 0 &&
					Singleton<GlobalDataManager>.I.m_Player.status.deckNo != prevDeckNo &&
					Singleton<GlobalDataManager>.I.m_Player.IsCurrentCostOver())
				{
					Singleton<GlobalDataManager>.I.m_Player.status.deckNo = prevDeckNo;
				}
				UpdateDeckItems();
				CreateLocationPlayer();
			});
	}

	/// <summary>
	/// Handles the request only in the deck place and ignores both arguments; returning false
	/// leaves the request unhandled.
	/// </summary>
	public override bool OpenUnitEditList(UIController.PortalUnitEditState unitEditState, System.Action onCloseUnitEditList)
	{
		if (m_CurrentPlace == Place.Deck)
		{
			OpenUnitEditList();
			return true;
		}
		return false;
	}


    private void OpenLocationTalk(QuestEventListModel.RouteTalkData routeData)
    {
        // m_IsPlayingLocationTalk prevents a second talk coroutine from starting while one is
        // marked as playing.
        if (m_IsPlayingLocationTalk == true)
        {
            return;
        }
        m_IsPlayingLocationTalk = true;
        StartCoroutine(OpenLocationTalk_Impl(routeData));
    }
}
