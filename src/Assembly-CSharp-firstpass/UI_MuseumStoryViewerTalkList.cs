/*
 * Builds the scrollable talk list for one museum location and category. Open makes this object the
 * museum's current menu, destroying the previous one, and starts Open_Imp. Open_Imp requests the
 * quest list, optionally loads a location image and resizes the list, creates the rows, opens a
 * reward popup when rewards exist, and slides in the return button. Each row's click disables
 * every row button while a talk, purchase popup or lock message is showing and re-enables them
 * afterwards. A purchase rebuilds the rows from the returned data and replaces the player status.
 * The return button swaps this menu for the event list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_MuseumStoryViewerTalkList : MonoBehaviour
{
	public GameObject m_ObjMenu;
	public UIPanel m_PanelMenuList;
	public BoxCollider m_BoxColliderMenu;
	public UILabel m_LabelNotFound;

	public GameObject m_ButtonReturn;

	public GameObject m_LocationImageObj;
	public UITexture m_LocationImageTexture;
	public UISprite m_LocationNameBG;
	public UILabel m_LocationNameText;

	/// <summary>
	/// Vertical spacing between rows: 125 by default, 135 when a location image is shown.
	/// </summary>
	private float menu_offset_y = 125.0f;
	/// <summary>
	/// Local y of the first row; Open_Imp recalculates it from the panel's clip region.
	/// </summary>
	private float menu_pos_y = 340.0f;

	private UI_Museum museum;
	private MuseumStoryViewerTalkListModel.Param resultParam;
	/// <summary>
	/// Kept for retries, for the category checks in CreateListItem and for the return button's
	/// event-list request.
	/// </summary>
	private MuseumStoryViewerTalkListModel.SendParam sendParam = new MuseumStoryViewerTalkListModel.SendParam();

	/// <summary>
	/// Rows in display order; Count also serves as the next row's index for position and slide-in
	/// delay.
	/// </summary>
	private List<GameObject> itemList = new List<GameObject>();
	public List<GameObject> ItemList { get { return this.itemList; } }

	public void Open(UI_Museum in_museum, MuseumStoryViewerTalkListModel.SendParam in_sendParam)
	{
		// Set here and cleared at the end of Open_Imp, only after the list has been built.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;


		this.m_LabelNotFound.gameObject.SetActive(false);
		this.m_LocationImageObj.SetActive(false);
		this.m_LocationNameBG.gameObject.SetActive(false);
		// Moves the return button 800 units left; Open_Imp tweens its x back to 0 once the list is
		// ready.
		this.m_ButtonReturn.transform.localPosition = this.m_ButtonReturn.transform.localPosition + Vector3.left * 800.0f;
		this.museum = in_museum;

		if (this.museum != null)
		{
			GameObject tmpObj = museum.CurrentMenu;
			museum.CurrentMenu = this.gameObject;
			if (tmpObj != null)
			{
				GameObject.Destroy(tmpObj);
			}
		}
		else
		{
			// Without a museum, this object is destroyed instead of becoming the current menu.
			GameObject.Destroy(this.gameObject);
		}

		this.sendParam = in_sendParam;
		StartCoroutine(Open_Imp());
	}

	private IEnumerator Open_Imp()
	{
		this.transform.parent = museum.transform;
		this.transform.localPosition = Vector3.zero;
		this.transform.localRotation = Quaternion.identity;
		this.transform.localScale = Vector3.one;

		// Stays false when the request fails, so the layout below is skipped; Yes retries by
		// starting a new Open_Imp and No leaves for the fatal scene.
		bool isGetRequest = false;
		// 再送なし型(PlayModeのレスポンスキャッシュ利用してはいけないので "" )
		yield return StartCoroutine(
			Singleton<NetworkManager>.I.RequestCoroutine<MuseumStoryViewerTalkListModel.SendParam, MuseumStoryViewerTalkListModel>("ajax/theater/questlist", this.sendParam, (MuseumStoryViewerTalkListModel ret) => {
				if(ret.Error != global::App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
						if (sel == Dialog.Result.Yes)
						{
							StartCoroutine(Open_Imp());
						}
						else{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					return;
				}

				this.resultParam = ret.result;
				isGetRequest = true;
				}, ""
			)
		);

		if(isGetRequest == false)
		{
			yield break;
		}

		// With a background image the list moves 150 down, clips to 750x500 and its collider is
		// 500 tall; the image and location name appear when the load finishes, if the texture
		// still exists.
		if(string.IsNullOrEmpty(resultParam.bgImg) == false)
		{
			this.menu_offset_y = 135.0f;
			this.m_ObjMenu.gameObject.transform.localPosition = Vector3.down * 150.0f;
			this.m_PanelMenuList.baseClipRegion = new Vector4(0, 0, 750, 500);
			this.m_BoxColliderMenu.size = new Vector3(this.m_BoxColliderMenu.size.x, 500, 0);
			Singleton<ResourceManager>.I.LoadAsyncRequest(resultParam.GetImgPath(), this, (AssetModel asset) => {
				if(this.m_LocationImageTexture != null)
				{
					this.m_LocationImageTexture.mainTexture = asset.asset as Texture2D;
					this.m_LocationImageTexture.gameObject.SetActive(true);
					this.m_LocationImageObj.SetActive(true);
					this.m_LocationNameText.text = resultParam.name;
					this.m_LocationNameBG.gameObject.SetActive(true);
				}
			}, true, false, true);
		}

		Vector4 menu_clip_size = this.m_PanelMenuList.baseClipRegion;
		// E.g. a clip height (w) of 500 and y softness of 10 give 500*0.5-49-10 = 191 as the first
		// row's y.
		this.menu_pos_y = menu_clip_size.w * 0.5f - 49.0f - this.m_PanelMenuList.clipSoftness.y;

		this.CreateListItem();
		this.GenerateReward();
		iTween.MoveTo(this.m_ButtonReturn.gameObject, iTween.Hash(
			"x", 0.0f,
			"islocal", true,
			"time", 0.5f));

		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
	}

	public void Close()
	{
		this.DestroyListItem();
	}

	void OnDestroy()
	{
		Singleton<ResourceManager>.I.Unload(this);
		this.Close();
	}

	/// <summary>
	/// Selects which server items become rows, sorts them and builds the rows. Statuses 2 and 3 are
	/// always shown, only the first status-1 item is shown, and status-0 items and later status-1
	/// items are left out, except in category 3, where every item is shown in server order. E.g.
	/// statuses [2,1,1,0] yield rows for the 2 and the first 1.
	/// </summary>
	private void CreateListItem()
	{
		// 配信済みのが切れない対策
		bool is_delivered_limit = false;
		int buyable_count = 1;
		bool is_locked = true;
		bool is_Sort = true;

		List<MuseumStoryViewerTalkListModel.Item> questList = new List<MuseumStoryViewerTalkListModel.Item>();

		if (this.sendParam.category == 3)
		{
			is_delivered_limit = true;
			is_Sort = false;
		}

		foreach (MuseumStoryViewerTalkListModel.Item item_param in this.resultParam.questListDatas)
		{
			// Reset for each item; true means the item is added to the list.
			is_locked = false;
			if (item_param.status == 2 || item_param.status == 3)
			{
				is_locked = true;
			}
			else if (item_param.status == 1 && buyable_count != 0)
			{
				buyable_count--;
				is_locked = true;
			}
			if (is_delivered_limit == true)
			{
				is_locked = true;
			}

			if (is_locked == true)
			{
				questList.Add(item_param);
			}

		}

		if (is_Sort == true)
		{
			// Descending questId, then descending talkType for equal questIds.
			questList.Sort((a, b) => {
				if (a.questId < b.questId) return 1;
				if (a.questId > b.questId) return -1;
				if (a.talkType < b.talkType) return 1;
				if (a.talkType > b.talkType) return -1;
				return 0;
			});

		}

		foreach (MuseumStoryViewerTalkListModel.Item item_param in questList)
		{
			this.GenerateMenuItem(item_param);
		}

		// Shown when no item passed the filter.
		if (this.itemList.Count <= 0)
		{
			this.m_LabelNotFound.gameObject.SetActive(true);
		}

		// Resets the list's scroll position to the origin.
		Util.ClearPanelScroll(this.m_PanelMenuList.GetComponent<UIPanel>(), Vector3.zero);
	}

	/// <summary>
	/// Statuses 2 and 3 make playable rows, 1 makes a buy row and 0 a locked row; any other value
	/// makes no row. Outside category 3, status 0 never reaches here.
	/// </summary>
	private void GenerateMenuItem(MuseumStoryViewerTalkListModel.Item item_param)
	{
		switch(item_param.status)
		{
		case 2:
		case 3:
			this.GenerateMenuItemNormal(item_param);
			break;
		case 1:
			this.GenerateMenuItemBuy(item_param);
			break;
		case 0:
			this.GenerateMenuItemDisable(item_param);
			break;
		}
	}

	private void GenerateMenuItemNormal(MuseumStoryViewerTalkListModel.Item item_param)
	{
		GameObject tmpObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/Museum/UI_MuseumStoryViewerTalkListItem")) as GameObject;
		tmpObj.transform.parent = this.m_PanelMenuList.transform;
		// y = menu_pos_y - menu_offset_y * index, e.g. the third row (index 2) with 191 and 125
		// sits at -59.
		tmpObj.transform.localPosition = Vector3.zero + Vector3.up * this.menu_pos_y + Vector3.down * this.menu_offset_y * (float)this.itemList.Count;
		tmpObj.transform.localScale = Vector3.one;
		UI_MuseumStoryViewerTalkListItem cs = tmpObj.GetComponent<UI_MuseumStoryViewerTalkListItem>();
		// Every row's button collider is disabled while the talk plays; the talk's end re-enables
		// them and restores the town BGM.
		cs.Open(item_param, ()=> {
			foreach (GameObject i_tmpObj in this.itemList)
			{
				UIButton tmpButton = i_tmpObj.GetComponentInChildren<UIButton>();
				if(tmpButton)
				{
					tmpButton.collider.enabled = false;
				}
			}

			Singleton<UIManager>.I.CommonUI.OpenTalk(item_param.talkEventName, this.gameObject, (bool hasSkiped) => {
				foreach (GameObject i_tmpObj in this.itemList)
				{
					UIButton tmpButton = i_tmpObj.GetComponentInChildren<UIButton>();
					if(tmpButton)
					{
						tmpButton.collider.enabled = true;
					}
				}
				Singleton<TownManager>.I.SetBGM();
			});
		});
		// Starts 800 units right and slides to x 0 after index*0.125 s, so index 2 waits 0.25 s.
		tmpObj.transform.localPosition = tmpObj.transform.localPosition + Vector3.right * 800.0f;
		iTween.MoveTo(tmpObj.gameObject, iTween.Hash(
			"x", 0.0f,
			"islocal", true,
			"delay", this.itemList.Count * (0.125f),
			"time", 0.5f));
		this.itemList.Add(tmpObj);
	}

	private void GenerateMenuItemBuy(MuseumStoryViewerTalkListModel.Item item_param)
	{
		GameObject tmpObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/Museum/UI_MuseumStoryViewerTalkListItem")) as GameObject;
		tmpObj.transform.parent = this.m_PanelMenuList.transform;
		tmpObj.transform.localPosition = Vector3.zero + Vector3.up * this.menu_pos_y + Vector3.down * this.menu_offset_y * (float)this.itemList.Count;
		tmpObj.transform.localScale = Vector3.one;
		UI_MuseumStoryViewerTalkListItem cs = tmpObj.GetComponent<UI_MuseumStoryViewerTalkListItem>();
		cs.Open(item_param, ()=> {
			foreach (GameObject i_tmpObj in this.itemList)
			{
				UIButton tmpButton = i_tmpObj.GetComponentInChildren<UIButton>();
				if(tmpButton)
				{
					tmpButton.collider.enabled = false;
				}
			}

			// The purchase popup is parented to the out-game menu, not to the list.
			GameObject btnObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/Museum/UI_MuseumStoryViewerTalkBuy")) as GameObject;
			btnObj.transform.parent = Singleton<OutGameManager>.I.Menu.gameObject.transform;
			btnObj.transform.localPosition = Vector3.zero;
			btnObj.transform.localScale = Vector3.one;
			UI_MuseumStoryViewerTalkBuy cs_btn = btnObj.GetComponent<UI_MuseumStoryViewerTalkBuy>();
			cs_btn.Open(this.resultParam, item_param, (bool is_buy, MuseumStoryViewerTalkBuyStoryModel.Param retResult)=>{
				// A purchase replaces the rows instead of re-enabling buttons; rerunning the
				// filter can reveal the next status-1 item.
				if(is_buy && retResult != null)
				{
					// 再抽選
					this.DestroyListItem();
					this.resultParam.questListDatas = retResult.questListDatas;
					this.CreateListItem();

					// o	ストーリー購入するとプレゼントやお金が使った後の情報に変わる。
					Singleton<GlobalDataManager>.I.m_Player.status = retResult.userStatus;
					if(Singleton<OutGameManager>.IsValid())
					{
						Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
					}
				}
				else{
					foreach (GameObject i_tmpObj in this.itemList)
					{
						UIButton tmpButton = i_tmpObj.GetComponentInChildren<UIButton>();
						if(tmpButton)
						{
							tmpButton.collider.enabled = true;
						}
					}
				}
				// Runs for both outcomes, so the popup is removed whether or not a purchase
				// happened.
				GameObject.Destroy(btnObj);
			});
		});

		tmpObj.transform.localPosition = tmpObj.transform.localPosition + Vector3.right * 800.0f;
		iTween.MoveTo(tmpObj.gameObject, iTween.Hash(
			"x", 0.0f,
			"islocal", true,
			"delay", this.itemList.Count * (0.125f),
			"time", 0.5f));
		this.itemList.Add(tmpObj);
	}

	private void GenerateMenuItemDisable(MuseumStoryViewerTalkListModel.Item item_param)
	{
		GameObject tmpObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/Museum/UI_MuseumStoryViewerTalkListItem")) as GameObject;
		tmpObj.transform.parent = this.m_PanelMenuList.transform;
		tmpObj.transform.localPosition = Vector3.zero + Vector3.up * this.menu_pos_y + Vector3.down * this.menu_offset_y * (float)this.itemList.Count;
		tmpObj.transform.localScale = Vector3.one;
		UI_MuseumStoryViewerTalkListItem cs = tmpObj.GetComponent<UI_MuseumStoryViewerTalkListItem>();
		cs.Open(item_param, ()=> {

			foreach (GameObject i_tmpObj in this.itemList)
			{
				UIButton tmpButton = i_tmpObj.GetComponentInChildren<UIButton>();
				if(tmpButton)
				{
					tmpButton.collider.enabled = false;
				}
			}

			//この話は配信期間を終了しています。
			string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MUSEUM_STORY_LOCK_MSG);
			// The row buttons become usable again only after the lock message's OK.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) =>
			{
				foreach (GameObject i_tmpObj in this.itemList)
				{
					UIButton tmpButton = i_tmpObj.GetComponentInChildren<UIButton>();
					if(tmpButton)
					{
						tmpButton.collider.enabled = true;
					}
				}
			}, false);
		});
		tmpObj.transform.localPosition = tmpObj.transform.localPosition + Vector3.right * 800.0f;
		iTween.MoveTo(tmpObj.gameObject, iTween.Hash(
			"x", 0.0f,
			"islocal", true,
			"delay", this.itemList.Count * (0.125f),
			"time", 0.5f));
		this.itemList.Add(tmpObj);
	}

	/// <summary>
	/// Opens nothing when there are no rewards; the popup destroys itself through its close
	/// callback.
	/// </summary>
	private void GenerateReward()
	{
		if(this.resultParam.retRewards.Count <= 0)
		{
			return;
		}

		GameObject tmpObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/Museum/UI_MuseumStoryViewerTalkReward")) as GameObject;
		tmpObj.transform.parent = Singleton<OutGameManager>.I.Menu.gameObject.transform;
		tmpObj.transform.localPosition = Vector3.zero;
		tmpObj.transform.localScale = Vector3.one;

		UI_MuseumStoryViewerTalkReward cs_cont = tmpObj.GetComponent<UI_MuseumStoryViewerTalkReward>();
		cs_cont.Open(
			this.resultParam,
			() =>
			{
				GameObject.Destroy(tmpObj);
			});
	}

	private void DestroyListItem()
	{
		foreach (GameObject tmpObj in this.itemList)
		{
			// Stops any running slide-in tween on the row before destroying it.
			iTween.Stop(tmpObj);
			GameObject.Destroy(tmpObj);
		}
		this.itemList.Clear();
	}

	public void OnButton(GameObject buttonObj)
	{
		// Button names are matched as strings; only "Button Return" is handled.
		switch (buttonObj.name)
		{
		case "Button Return":
		{
			// Destroys this menu only if it is still the museum's current one, then opens the
			// event list with the same category and the museum's saved page offset.
			if (this.museum != null && this.museum.CurrentMenu == this.gameObject)
			{
				museum.CurrentMenu = null;
				GameObject.Destroy(this.gameObject);
			}

			GameObject tmp_listObj = (GameObject) GameObject.Instantiate(Resources.Load("UI/Prefabs/Museum/UI_MuseumStoryViewerEventList"));
			UI_MuseumStoryViewerEventList cs_list = tmp_listObj.GetComponent<UI_MuseumStoryViewerEventList>();
			MuseumStoryViewerEventListModel.SendParam sParam = new MuseumStoryViewerEventListModel.SendParam();
			sParam.category = sendParam.category;
			sParam.page = museum.museumStoryViewerEventListOffset;
			cs_list.Open(museum, sParam);

			break;
		}
		}
	}

	private void InputUserName(UI_Talk talk)
	{
		// Advances the talk only when the name is already modified; otherwise it returns without
		// advancing.
		if(Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName == true)
		{
			talk.Next();
			return;
		}
	}

	private void OpenRewardChara(UI_Talk.OpenRewardCharaRequest request)
	{
		UI_Talk talk = request.talk;
		if(talk != null)
		{
			talk.Next();
		}
	}

	/// <summary>
	/// Hides the town camera and sets the BGM, then hides the talk and UI cameras, plays the
	/// looping SE and the cutscene, and turns off the sleep timeout. When the cutscene completes,
	/// the cameras come back, the loop stops, a 30-second sleep timeout is set, the resource is
	/// unloaded, and the talk is shown again and advanced. With a null talk, it returns after the
	/// camera and BGM changes, before any cutscene is loaded.
	/// </summary>
	private void OpenCutScene(UI_Talk.OpenCutSceneRequest request)
	{
		Singleton<TownManager>.I.MainCamera.gameObject.SetActive(false);

		if(request.bgmIndex == SoundManager.BGM.None)
		{
			Singleton<SoundManager>.I.StopBGM(0.0f);
		}
		else
		{
			Singleton<SoundManager>.I.Play(request.bgmIndex, true);
		}

		string path = request.pathCutScene;
		UI_Talk m_Talk = request.talk;
		if(m_Talk == null)
		{
			return;
		}

		m_Talk.gameObject.SetActive(false);
		Singleton<UIManager>.I.UICamera.gameObject.SetActive(false);
		Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(false);
		if(request.isSpitSE)
		{
			Singleton<SoundManager>.I.PlaySplitSE(request.seName, true);
		}
		else
		{
			Singleton<SoundManager>.I.PlaySE(request.seName, true);
		}

		UnityEngine.Object resObj = Singleton<ResourceManager>.I.Load(path);
		GameObject cutsceneObj = GameObject.Instantiate(resObj) as GameObject;
		Singleton<CutSceneManager>.I.Play(cutsceneObj, null, true);
		if(string.IsNullOrEmpty(request.actionFile) == false)
		{
			Singleton<CutSceneManager>.I.SetActionObjectTable(request.actionFile);
		}

		cutsceneObj.transform.localPosition = Vector3.down * 2000.0f;	// OnDestroyが呼ばれるのが1フレーム遅いので

		Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(false, 0.0f);

		// Assigning replaces any completion handler already set on the cutscene manager.
		Singleton<CutSceneManager>.I.onComplete = () => {
			Singleton<TownManager>.I.MainCamera.gameObject.SetActive(true);
			Singleton<SoundManager>.I.StopSELoop();
			Singleton<UIManager>.I.UICamera.gameObject.SetActive(true);
			Singleton<UIManager>.I.SystemGUICamera.gameObject.SetActive(true);
			Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 30.0f);

			Singleton<ResourceManager>.I.Unload(path, this);

			m_Talk.gameObject.SetActive(true);
			m_Talk.Next();
		};
	}
}
