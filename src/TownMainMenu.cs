/*
 * Runs the town screen's main menu panel: it opens and closes the panel, slides its parts in and
 * out with named iTween tweens, sends button clicks on to the town manager, scene changes and
 * popup lists, and keeps a shop badge count and the town tutorial talks up to date. Open calls
 * Close first, so any popup, talk or finger left from earlier is destroyed before the panel is
 * shown again. ScreenIn and ScreenOut animate the same two objects, and each stops and completes
 * the other's named tween before starting its own. Most click handlers first pass IsValidClick.
 * Popups created here are held in fields and destroyed by their own close callbacks or by Close.
 */
using System.Collections;
using UnityEngine;

public class TownMainMenu : MonoBehaviour
{
	//-- 子要素
	[SerializeField] GameObject brigadeObject;
	[SerializeField] GameObject shopObject;
	[SerializeField] GameObject shopBatchObject;
	[SerializeField] UILabel shopBatchNumLabel;
	[SerializeField] GameObject walkObject;
	[SerializeField] GameObject walkItemObject;
	[SerializeField] GameObject museumItemObject;
	[SerializeField] GameObject viewItemObject;
	[SerializeField] ShopMenu shopMenu = null;
	[SerializeField] GameObject StorageBtn = null;

	/// <summary>
	/// Popups created on demand from Resources prefabs; each is null while not open, and Close
	/// destroys whichever exist.
	/// </summary>
	UI_BrigadeStatus m_BrigadeStatus = null;
	TravelListMenu travelListMenu = null;
	UI_GalleryRoomList m_galleryRoomList = null;

	[SerializeField] UI_SliderMenu sliderMenu = null;
	[SerializeField] GameObject galleryHelpButton = null;

	/// <summary>
	/// Assigned in Awake from the child named "Button Top Back"; SetBackKeyEnabled toggles it.
	/// </summary>
	UIKeyBinding backKeyBinding = null;
	UI_SimpleTalk m_SimpleTalk;
	UI_Finger m_Finger;

	/// <summary>
	/// Cleared when the back button starts leaving for the Area scene and set again by Open; read
	/// through EnableAction.
	/// </summary>
	private bool m_EnableAction = true;

	//-----------------------------------------------
	// プロパティ
	//-----------------------------------------------
	public ShopMenu ShopMenu
	{
		get { return shopMenu; }
	}

	public UI_SliderMenu SliderMenu
	{
		get { return sliderMenu; }
	}

	public void SetBackKeyEnabled(bool enabled)
	{
		// Does nothing while the binding is null, for example before Awake has run or when the
		// child has no UIKeyBinding.
		if (backKeyBinding != null) backKeyBinding.enabled = enabled;
	}

	//---------------------------------------
	public void Awake()
	{
		// The lookup is by exact child name; if no such child exists, GetComponent is called on
		// null and throws.
		backKeyBinding = transform.FindChild("Button Top Back").GetComponent<UIKeyBinding>();
	}

	//---------------------------------------
	public void Open()
	{
		// Closing first deactivates the panel and destroys leftover popups, talk and finger, so
		// opening twice never stacks duplicates.
		Close();
		gameObject.SetActive(true);

		// パーツパネル表示
		ShowShopButton(true);
		// With bShow false the walk object is hidden; for Floor, Basement and Gallery this also
		// starts EnableBrigadeObject, which works only because the panel was just activated.
		ShowWalkButton(false, true);

		// The slider's end X is -250 when the basement is unlocked or the current type is Gallery,
		// otherwise -125.
		if (Singleton<TownManager>.I.IsOpenBasement() ||
			Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Gallery)
		{
			sliderMenu.SetEndX(-250);
		}
		else
		{
			sliderMenu.SetEndX(-125);
		}

		//ギャラリー用ボタンの表示切替
		sliderMenu.ChangeSliderMenuMode(Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Gallery);

		// Re-enables actions that the back button may have blocked during an earlier exit.
		m_EnableAction = true;
	}

	//---------------------------------------
	public void Close()
	{
		// Deactivating first hides the panel at once; Unity's Object.Destroy removes the popups
		// only at the end of the frame, which is why the fields are nulled by hand.
		gameObject.SetActive(false);

		if (null != travelListMenu)
		{
			Destroy(travelListMenu.gameObject);
		}
		travelListMenu = null;

		if(m_BrigadeStatus != null) 
		{
			Destroy(m_BrigadeStatus.gameObject);
			m_BrigadeStatus = null;
		}

		if(m_galleryRoomList != null) 
		{
			Destroy(m_galleryRoomList.gameObject);
			m_galleryRoomList = null;
		}

		DestroySimpleTalk();
		DestroyFinger();
	}

	//---------------------------------------
	public void Destroy()
	{
		// 閉じる
		Close();

		// 子要素
		shopMenu.Destroy();
	}

	//---------------------------------------
	public void ScreenIn(float time = 1f)
	{
		// The badge is refreshed before every slide-in, so its count reflects the latest building
		// counts.
		UpdateShopBatch();

		// A time of exactly 0 snaps straight to the shown state: brigade object at local origin,
		// walk object at full scale.
		if (time == 0f)
		{
			brigadeObject.transform.localPosition = Vector3.zero;

			walkObject.transform.localScale = Vector3.one;

			sliderMenu.ScreenIn(0);
		}
		else
		{
			// Any running slide-out tween is forced to its end first, so it cannot keep moving the
			// objects while the slide-in starts.
			iTween.StopAndCompleteByName(brigadeObject.gameObject, "positionOutbrigadeObject");
			iTween.StopAndCompleteByName(walkObject.gameObject, "scaleOutWalkObject");

			// Start pose for the slide-in: brigade object 200 units to the right and walk object
			// scaled to zero, which the coroutine then tweens back.
			brigadeObject.transform.localPosition = new Vector3(200f, 0);

			walkObject.transform.localScale = Vector3.zero;

			StartCoroutine(ScreenIniTween(time));
		}

		// Runs on every ScreenIn, so tutorial talks and the finger are checked each time the menu
		// slides in.
		TutorialProc();
	}
	/// <summary>
	/// The tweens start one frame late; their names let ScreenOut stop and complete them by name.
	/// </summary>
	IEnumerator ScreenIniTween(float time)
	{
		// 待つ（移動状態でSetActive(true)すると、稀に画面外の場所で見えてしまうことがあるので）
		yield return new WaitForEndOfFrame();

		iTween.MoveTo(brigadeObject.gameObject, iTween.Hash(
					"name", "positionInbrigadeObject",
					"position", Vector3.zero,
					"islocal", true,
					"time", time,
					"easetype", iTween.EaseType.easeOutExpo
					));

		iTween.ScaleTo(walkObject.gameObject, iTween.Hash(
					"name", "scaleInWalkObject",
					"scale", Vector3.one,
					"islocal", true,
					"time", time,
					"easetype", iTween.EaseType.easeOutExpo
					));

		sliderMenu.ScreenIn(time);
	}

	//---------------------------------------
	public void ScreenOut(float time = 1f)
	{
		UpdateShopBatch();

		// Mirrors ScreenIn: a time of 0 snaps to the hidden pose, otherwise the in tweens are
		// completed, the shown pose is set, and the slide-out starts a frame later.
		if(time == 0f) 
		{
			brigadeObject.transform.localPosition = new Vector3(200f, 0);

			walkObject.transform.localScale = Vector3.zero;

			sliderMenu.ScreenOut(0f);
		} 
		else 
		{
			iTween.StopAndCompleteByName(brigadeObject.gameObject, "positionInbrigadeObject");
			iTween.StopAndCompleteByName(walkObject.gameObject, "scaleInWalkObject");

			brigadeObject.transform.localPosition = Vector3.zero;

			walkObject.transform.localScale = Vector3.one;

			// The slider's out animation is stopped before the coroutine starts it again with the
			// new time.
			sliderMenu.StopScreenOut();

			StartCoroutine(ScreenOutiTween(time));
		}
	}

	/// <summary>
	/// Named tweens, so ScreenIn can stop and complete them before sliding back in.
	/// </summary>
	IEnumerator ScreenOutiTween(float time)
	{
		// 待つ（移動状態でSetActive(true)すると、稀に画面外の場所で見えてしまうことがあるので）
		yield return new WaitForEndOfFrame();

		iTween.MoveTo(brigadeObject.gameObject, iTween.Hash(
					"name", "positionOutbrigadeObject",
					"position", new Vector3(200f, 0),
					"islocal", true,
					"time", time,
					"easetype", iTween.EaseType.easeOutExpo
					));

		iTween.ScaleTo(walkObject.gameObject, iTween.Hash(
					"name", "scaleOutWalkObject",
					"scale", Vector3.zero,
					"islocal", true,
					"time", time,
					"easetype", iTween.EaseType.easeOutExpo
					));
		
		sliderMenu.ScreenOut(time);
	}

	//---------------------------------------
	public void UpdateDisplay()
	{
		// お店「確認」のバッジ
		UpdateShopBatch();

		// 子要素
		shopMenu.UpdateDisplay();
	}

	//---------------------------------------
	private void OnBackScene(GameObject buttonObj)
	{
		// 現在はタウンマップ画面なので、戻るとロビー戻る
		Singleton<TownManager>.I.ChangeScene(TownManager.NextScene.OutGame);
	}

	//---------------------------------------
	private void OnClickShop(GameObject buttonObj)
	{
		// Ignored in screenshot mode or while the slider menu is moving.
		if (!IsValidClick())
		{
			return;
		}

		// The menu slides out while the shop opens; the shop's callback slides it back in when it
		// reports closed.
		ScreenOut();

		// The tutorial flag is handed to the shop before Open so the shop can start in its
		// tutorial form.
		shopMenu.SetTutorial(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial());
		shopMenu.Open(ShopMenuTab.Type.Build, (isOpen) =>
		{
			// The callback receives isOpen: false means the shop closed, true means it opened.
			if (!isOpen)
			{
				ScreenIn();
			}
			else
			{
				//チュートリアル制御
				if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_position")) {
					m_SimpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
					
					UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
					
					UI_SimpleTalk.PageInfo page1 = new UI_SimpleTalk.PageInfo();
					page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_BUILD_4);
					page1.SetCharacter(CardModel.Param.NPCIndex.Helena);
					info.m_PageInfos.Add(page1);
					
					m_SimpleTalk.Open(info, () => {
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("town_build_position");
						Destroy(m_SimpleTalk.gameObject);
						m_SimpleTalk = null;
						
					});
					
				}
			}
		});
	}

	//---------------------------------------
	public void ShowShopButton(bool bShow)
	{
		UpdateShopBatch();
	}

	//---------------------------------------
	void UpdateShopBatch()
	{
		// Computes the shop badge number. With no built buildings the badge stays at 0. On the
		// first access after the save flag is set, current counts for every built and kept
		// building id are written to save data and the flag is cleared, leaving the badge at 0. On
		// later calls only keep-list entries count: e.g. GetBuildingCount 5, outside-storage count
		// 2, saved count 4 gives 3 against 2, adding 1; a current count at or below the saved one
		// adds nothing.
		int num = 0;

		if (Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr.Count > 0)
		{
			if (Singleton<GlobalDataManager>.I.m_CommonSaveData.IsTownBuildingHaveNumAccessFirst())
			{
				//全建物数の更新
				foreach (TownModel.BuiltBuildingInfo buildingInfo in Singleton<GlobalDataManager>.I.m_Player.town.userCityBuildingArr)
				{
					// Ids missing from the building master are skipped, so unknown buildings never
					// enter the saved counts.
					if (!Singleton<GlobalDataManager>.I.buildingMaster.ContainsKey(buildingInfo.bId))
					{
						continue;
					}

					int buildingNum = Singleton<TownManager>.I.GetBuildingCount(buildingInfo.bId);
					Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(buildingInfo.bId, buildingNum);
				}

				foreach (TownModel.KeepInfo keepInfo in Singleton<GlobalDataManager>.I.m_Player.town.keepList)
				{
					if (!Singleton<GlobalDataManager>.I.buildingMaster.ContainsKey(keepInfo.bId))
					{
						continue;
					}

					BuildingModel.Param buildingData = Singleton<GlobalDataManager>.I.buildingMaster[keepInfo.bId];
					if (buildingData == null)
					{
						continue;
					}

					int buildingNum = Singleton<TownManager>.I.GetBuildingCount(keepInfo.bId);
					Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNum(keepInfo.bId, buildingNum);
				}

				// Marks the first access as done, so later calls take the comparing branch instead
				// of resyncing.
				Singleton<GlobalDataManager>.I.m_CommonSaveData.SetTownBuildingHaveNumAccessed();
			}
			else
			{
				//check(storageのみ)
				foreach (TownModel.KeepInfo keepInfo in Singleton<GlobalDataManager>.I.m_Player.town.keepList)
				{
					if (!Singleton<GlobalDataManager>.I.buildingMaster.ContainsKey(keepInfo.bId))
					{
						continue;
					}

					BuildingModel.Param buildingData = Singleton<GlobalDataManager>.I.buildingMaster[keepInfo.bId];
					if (buildingData == null)
					{
						continue;
					}

					int storageNum = Singleton<TownManager>.I.GetBuildingCountOutsideStorage(buildingData.bId);
					// Both the current and the saved counts have the outside-storage count taken
					// off and are clamped at 0 before comparing.
					int buildingNum = Singleton<TownManager>.I.GetBuildingCount(buildingData.bId) - storageNum;
					if (buildingNum < 0)
					{
						buildingNum = 0;
					}

					int oldBuildingNum = Singleton<GlobalDataManager>.I.m_CommonSaveData.GetTownBuildingHaveNum(buildingData.bId) - storageNum;
					if (oldBuildingNum < 0)
					{
						oldBuildingNum = 0;
					}

					if (buildingNum > oldBuildingNum)
					{
						num = num + (buildingNum - oldBuildingNum);
					}
				}
			}
		}

		// 有効にする
		shopBatchObject.SetActive((0 < num));
		shopBatchNumLabel.text = num.ToString();
	}

	//---------------------------------------
	public void ShowWalkButton(bool bShow, bool bWalk)
	{
		// Floor, Basement and Gallery share the same handling: bShow shows or hides the walk
		// object, and bWalk picks the walk item over the view item. MuseumPortal shows only the
		// museum item and hides the brigade object; any other type changes nothing.
		switch (Singleton<GlobalDataManager>.I.m_CurrentBasementType)
		{
			case TownModel.BasementType.Floor:
			case TownModel.BasementType.Basement:
				if (bShow)
				{
					walkObject.SetActive(true);

					walkItemObject.SetActive(bWalk);
					viewItemObject.SetActive(!bWalk);
				}
				else
				{
					walkObject.SetActive(false);
				}
				museumItemObject.SetActive(false);

				// パーツパネル表示
				if (gameObject.activeSelf)
				{
					StartCoroutine(EnableBrigadeObject());
				}

				break;
			case TownModel.BasementType.MuseumPortal:
				museumItemObject.SetActive(true);

				walkObject.SetActive(false);
				walkItemObject.SetActive(false);
				viewItemObject.SetActive(false);

				brigadeObject.SetActive(false);
				break;
			case TownModel.BasementType.Gallery:
				if (bShow)
				{
					walkObject.SetActive(true);

					walkItemObject.SetActive(bWalk);
					viewItemObject.SetActive(!bWalk);
				}
				else
				{
					walkObject.SetActive(false);
				}
				museumItemObject.SetActive(false);

				// パーツパネル表示
				if (gameObject.activeSelf)
				{
					StartCoroutine(EnableBrigadeObject());
				}

				break;
			default:
				break;
		}
	}

	//---------------------------------------
	public IEnumerator EnableBrigadeObject()
	{
		// Waits for the end of the frame; if an iTween is still attached to the brigade object it
		// is stopped and one more frame passes before the object is activated.
		yield return new WaitForEndOfFrame();

		if (brigadeObject.GetComponent<iTween>())
		{
			iTween.Stop(brigadeObject);

			yield return new WaitForEndOfFrame();
		}
		brigadeObject.SetActive(true);
	}

	//---------------------------------------
	public void ShowSliderMenu(bool bShow)
	{
		sliderMenu.gameObject.SetActive(bShow);
	}

	//---------------------------------------
	private void OnClickMuseumExit(GameObject buttonObj)
	{
		// Leaves the museum: walking characters' event icons and the target balloon are cleared,
		// the basement type is set to Basement, and the Town scene is loaded again.
		Singleton<TownManager>.I.ShowWalkCharasEventIcon(false);

		Singleton<TownManager>.I.DeleteTargetBalloon();

		// 戻る
		Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Basement;
		SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
	}

	//---------------------------------------
	private void OnClickGalleryExit(GameObject buttonObj)
	{
		// Uses the same exit steps as the museum: the basement type becomes Basement and the Town
		// scene reloads.
		Singleton<TownManager>.I.ShowWalkCharasEventIcon(false);

		Singleton<TownManager>.I.DeleteTargetBalloon();

		// 戻る
		Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Basement;
		SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
	}

	//---------------------------------------
	private void OnClickWalk(GameObject buttonObj)
	{
		if (!IsValidClick())
		{
			return;
		}
		// Toggles on whether a player character exists: with none, walking mode is set up;
		// otherwise it is cleaned up.
		if (Singleton<CharacterManager>.I.myChara == null)
		{
			Singleton<TownManager>.I.SetupWalkingMode();
			ShowShopButton(false);
		}
		else
		{
			Singleton<TownManager>.I.CleanupWalkingMode();
			ShowShopButton(true);
		}
	}

	//---------------------------------------
	private void OnClickOdekake(GameObject buttonObj)
	{
		if (!IsValidClick())
		{
			return;
		}

		// The building menu is hidden before the travel list opens under the town panel with an
		// identity local transform.
		Singleton<TownManager>.I.BuildingMenu.gameObject.SetActive(false);

		travelListMenu = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/Town/UI_TravelList"))).GetComponent<TravelListMenu>();
		travelListMenu.transform.parent = Singleton<TownManager>.I.TownPanel.transform;
		travelListMenu.transform.localPosition = Vector3.zero;
		travelListMenu.transform.localRotation = Quaternion.identity;
		travelListMenu.transform.localScale = Vector3.one;
		// A true result stores the chosen friend info and switches to the Odekake scene; in either
		// case the list is destroyed and its field cleared.
		travelListMenu.Open((result, info) =>{
			if (result)
			{
				Singleton<TownManager>.I.OdekakeFriendInfo = info;
				Singleton<TownManager>.I.ChangeScene(TownManager.NextScene.Odekake);
			}

			Destroy(travelListMenu.gameObject);
			travelListMenu = null;
		});
	}

	//---------------------------------------
	private void OnClickShowGalleryRooms(GameObject buttonObj)
	{
		if (!IsValidClick())
		{
			return;
		}

		Singleton<TownManager>.I.BuildingMenu.gameObject.SetActive(false);

		m_galleryRoomList = ((GameObject)Instantiate(Resources.Load("UI/Prefabs/Town/UI_GalleryRoomList"))).GetComponent<UI_GalleryRoomList>();
		m_galleryRoomList.transform.parent = Singleton<TownManager>.I.TownPanel.transform;
		m_galleryRoomList.transform.localPosition = Vector3.zero;
		m_galleryRoomList.transform.localRotation = Quaternion.identity;
		m_galleryRoomList.transform.localScale = Vector3.one;
		// The chosen room number is saved, the basement type becomes Gallery and the Town scene
		// reloads; the current room number is passed as Open's second argument.
		m_galleryRoomList.Open((chosenRoomNo) => {
			Singleton<GlobalDataManager>.I.m_Player.town.roomNo = chosenRoomNo;
			Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Gallery;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Town);

			Destroy(m_galleryRoomList.gameObject);
			m_galleryRoomList = null;

		}, Singleton<GlobalDataManager>.I.m_Player.town.roomNo);		
	}

	//---------------------------------------
	private void OnClickExitGallery(GameObject buttonObj)
	{
		if (!IsValidClick())
		{
			return;
		}

		// Restores the basement type remembered before entering the gallery, then resets the
		// remembered value to Floor.
		Singleton<GlobalDataManager>.I.m_CurrentBasementType = Singleton<TownManager>.I.lastBasementTypeBeforeGallery;
		Singleton<TownManager>.I.lastBasementTypeBeforeGallery = TownModel.BasementType.Floor;

		SceneManager.ChangeOutGame(OutGameManager.Scene.Town);

	}

	//---------------------------------------
	private void OnButtonBrigade()
	{
		// Blocked in screenshot mode only; the slider-moving check of IsValidClick does not apply
		// here.
		if (Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.isScreenShotMode)
		{
			return;
		}

		// Any open status panel is replaced, so at most one exists; the new one is parented to
		// this menu's parent.
		if (null != m_BrigadeStatus)
		{
			Destroy(m_BrigadeStatus.gameObject);
			m_BrigadeStatus = null;
		}
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_BrigadeStatus")) as GameObject;
		obj.transform.parent = transform.parent;
		obj.transform.localPosition = Vector3.zero;
		obj.transform.localScale = Vector3.one;
		m_BrigadeStatus = obj.GetComponent<UI_BrigadeStatus>();
		m_BrigadeStatus.Open(Singleton<GlobalDataManager>.I.m_Player, () =>{
				Destroy(m_BrigadeStatus.gameObject);
				m_BrigadeStatus = null;
			});
	}

	//---------------------------------------
	private void OnClickChangeBasement()
	{
		if (!IsValidClick())
		{
			return;
		}
		// 開放条件が整っていない場合
		if (!Singleton<TownManager>.I.IsOpenBasement())
		{
			return;
		}
		// パートを変更
		if (Singleton<GlobalDataManager>.I.m_CurrentBasementType == TownModel.BasementType.Basement)
		{
			Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Floor;
		}
		else
		{
			Singleton<GlobalDataManager>.I.m_CurrentBasementType = TownModel.BasementType.Basement;
		}
		SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
	}

	//---------------------------------------
	private void OnClickUIOff()
	{
		if (!IsValidClick())
		{
			return;
		}

		// Ignored while the building menu is active and enabled.
		if (Singleton<TownManager>.I.BuildingMenu.isActiveAndEnabled)
		{
			return;
		}

		Singleton<TownManager>.I.ScreenOutForScreenShot(0.5f);
	}

	//---------------------------------------
	private void OnClickUIStorage()
	{
		if (!IsValidClick())
		{
			return;
		}

		// Same guards as the screenshot button, then the town manager's storage slide-out runs
		// with a 0.5 second time.
		if (Singleton<TownManager>.I.BuildingMenu.isActiveAndEnabled)
		{
			return;
		}

		Singleton<TownManager>.I.ScreenOutForStorage(0.5f);
	}

	//---------------------------------------
	public void ShowStorageButton()
	{
		StorageBtn.SetActive(true);
	}

	//---------------------------------------
	public void HideStorageButton()
	{
		StorageBtn.SetActive(false);
	}

	//---------------------------------------
	/// <summary>
	/// 保管所数取得
	/// </summary>
	private void OnClickStorageRequest()
	{
		Singleton<TownManager>.I.OnClickStorageExec();
	}

	//---------------------------------------
	/// <summary>
	/// 完了
	/// </summary>
	private void OnClickStorageEnd()
	{
		Singleton<TownManager>.I.RequestMultipleEnd(0.5f);

		// After the storage request ends, the shop opens on its storage tab, and closing it slides
		// this menu back in.
		shopMenu.Open(ShopMenuTab.Type.Strage, (isOpen) =>
		{
			if (!isOpen)
			{
				ScreenIn();
			}
		});
	}

	//---------------------------------------
	private void OnClickSave(GameObject buttonObj)
	{
		Singleton<TownManager>.I.Save();
	}

	//---------------------------------------
	private void OnClickAllPickingProductionValue(GameObject buttonObj)
	{
		Singleton<TownManager>.I.OnAllPickingProductionValue();
	}

	//---------------------------------------
	private void OnClickLoad(GameObject buttonObj)
	{
		Singleton<TownManager>.I.ChangeScene(TownManager.NextScene.ResetSaveData);
	}

	//---------------------------------------
	protected void OnClickAllBuild(GameObject buttonObj)
	{
		// 建設中の建物がない場合
		System.Collections.Generic.IEnumerable<TownModel.BuiltBuildingInfo> dataArr = Singleton<TownManager>.I.Data.GetAllConstructCompletedBuilding();
		// A null result means no completed buildings and nothing is sent; a non-null result is
		// sent to the server, and the callback ignores its hasTutorial value.
		if (dataArr == null)
		{
			// なにもしない
			return;
		}
		// 通信は各タウンの方で実行する
		Singleton<TownManager>.I.RequestServerConstructCompleteAllBuilding(dataArr, (hasTutorial) => { });
	}

	//---------------------------------------
	public bool EnableAction
	{
		get { return m_EnableAction; }
	}

	//---------------------------------------
	/// ボタンコールバック.
	//---------------------------------------
	public void OnButton(GameObject buttonObj)
	{
		// Only "Button Top Back" is handled; any other button name is ignored.
		string thisObjectName = buttonObj.name;

		switch (thisObjectName)
		{
			case "Button Top Back":
				// When a town manager exists, leaving is allowed only from the Walking or
				// NormalSpList state; with no valid town manager the exit goes ahead.
				if (Singleton<TownManager>.IsValid())
				{
					switch (Singleton<TownManager>.I.State.CurrentState.GetID())
					{
						case (int)TownManager.StateID.Walking:
						case (int)TownManager.StateID.NormalSpList:
							break;
						default:
							return;
					}
				}
				// キャラ移動中にバックキーを使用するとExceptionが発生するので、抑制。
				m_EnableAction = false;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
				break;
		}
	}

	// シンプルトーク生成.
	private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
	{
		// Any previous talk is destroyed first, so only one is ever tracked; the field is set here
		// as well as returned.
		DestroySimpleTalk();

		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();

		return m_SimpleTalk;
	}

	// シンプルトーク削除.
	private void DestroySimpleTalk()
	{
		if (m_SimpleTalk != null)
		{
			Destroy(m_SimpleTalk.gameObject);
			m_SimpleTalk = null;
		}
	}

	// 指生成.
	private UI_Finger CreateFinger(GameObject parent)
	{
		// Any previous finger is destroyed first; the new one sits at the parent's local origin.
		DestroyFinger();

		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		obj.transform.parent = parent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		m_Finger = obj.GetComponent<UI_Finger>();
		return m_Finger;
	}

	// 指削除.
	private void DestroyFinger()
	{
		if (m_Finger != null)
		{
			Destroy(m_Finger.gameObject);
			m_Finger = null;
		}
	}

	public void TutorialProc()
	{		
		// In the build tutorial, the tanuki talk plays first if its key is unseen, then
		// SimpleTalkProc runs: the three-page talk if "town_build_start" is unseen, whose third
		// page places the finger under the shop object, or just the finger once that key is
		// recorded.
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsTownBuildStartTutorial()) {
			//チュートリアル制御
			System.Action SimpleTalkProc = () => {
				// シンプルトーク＆手
				if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_start")) {
					m_SimpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
					
					UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
					
					UI_SimpleTalk.PageInfo page1 = new UI_SimpleTalk.PageInfo();
					page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_BUILD_0);
					page1.SetCharacter(CardModel.Param.NPCIndex.Helena);
					info.m_PageInfos.Add(page1);
					
					UI_SimpleTalk.PageInfo page2 = new UI_SimpleTalk.PageInfo();
					page2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_BUILD_1);
					page2.SetCharacter(CardModel.Param.NPCIndex.Helena);
					info.m_PageInfos.Add(page2);
					
					UI_SimpleTalk.PageInfo page3 = new UI_SimpleTalk.PageInfo();
					page3.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_TOWN_BUILD_2);
					page3.SetCharacter(CardModel.Param.NPCIndex.Helena);
					page3.m_OnStart = () => {
						CreateFinger(shopObject);
					};
					info.m_PageInfos.Add(page3);
					
					m_SimpleTalk.Open(info, () => {
						Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("town_build_start");
						Destroy(m_SimpleTalk.gameObject);
						m_SimpleTalk = null;
					});
				}
				else {
					CreateFinger(shopObject);
				}
			};
			
			//タヌキの会話終了後に任意の処理を行う
			if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("talk_machitsuku_tanuki")) {
				Singleton<UIManager>.I.CommonUI.OpenTalk("talk_machitsuku_tanuki", this.gameObject, Singleton<TownManager>.I.Data.bgmName, () => {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("talk_machitsuku_tanuki");
					SimpleTalkProc();
				});
			}
			else {
				SimpleTalkProc();
			}
		}
		else if(Singleton<GlobalDataManager>.I.m_Tutorial.IsResetUserGoToWorldTutorial()){
			System.Action<System.Action> TalkRuneDriver = (System.Action oncomplete) => {
				string talkEventName = "talk_runedriver";
				Singleton<UIManager>.I.CommonUI.OpenTalk(talkEventName, this.gameObject, Singleton<TownManager>.I.Data.bgmName, () => {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationTalk(talkEventName);
					oncomplete();
				});
			};
			
			//タヌキの会話終了後に任意の処理を行う
			if(!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("talk_machitsuku_tanuki")) {
				Singleton<UIManager>.I.CommonUI.OpenTalk("talk_machitsuku_tanuki", this.gameObject, Singleton<TownManager>.I.Data.bgmName, () => {
					Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial("talk_machitsuku_tanuki");
					TalkRuneDriver(() => {Singleton<OutGameManager>.I.Menu.OpenBottomMenu();});
				});
			}
		}
		else {
			// Outside both tutorials any leftover finger is removed.
			DestroyFinger();
		}
	}

	/// <summary>
	/// Clicks are refused while the town manager is in screenshot mode or while the slider menu is
	/// moving; a missing slider menu does not block clicks.
	/// </summary>
	private bool IsValidClick()
	{
		// スクリーンショットモード中はボタンをおせないようにする.
		if (Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.isScreenShotMode)
		{
			return false;
		}

		if (sliderMenu != null)
		{
			if (sliderMenu.IsMoving)
			{
				return false;
			}
		}

		return true;
	}

	public void SetMuseumItemObject(bool active)
	{
		museumItemObject.SetActive(active);
	}
}
