/*
 * Shows a paged list of monster book missions, switching between current missions and an achieved
 * log, and lets the player claim rewards one at a time or for a whole page. Setup resets to
 * current mode and calls SetupMissionList, which lays out that mode and asks RequestMissionList
 * for page 0. Every server reply, whether from a page load or a claim, stores the mission list and
 * page counts in shared fields and then calls UpdateView to rebuild the rows and page buttons.
 * Button clicks arrive through OnButton, keyed by the clicked object's name.
 */
using System;
using System.Collections.Generic;
using static MonsterBook;
using UnityEngine;
using MonsterBookExtension;

public class UI_MonsterBookMission : MonoBehaviour
{
	/// <summary>
	/// Groups the objects of one list mode so the current list and the log list can be toggled as a
	/// unit.
	/// </summary>
	[Serializable]
	public class cTownMissionList
	{
		public GameObject Root;

		public UIPanel MissionList;

		public UIGrid Grid;
	}

	[SerializeField]
	private UI_MonsterBookMission.cTownMissionList m_MissionListNow;

	[SerializeField]
	private UI_MonsterBookMission.cTownMissionList m_MissionListLog;

	[SerializeField]
	private GameObject m_ObjectFooter;

	[SerializeField]
	private UILabel m_TitleLabel;

	[SerializeField]
	private UILabel m_CountLabel;

	[SerializeField]
	private UILabel m_LabelConnecting;

	[SerializeField]
	private UILabel m_LabelNotFound;

	[SerializeField]
	private UILabel m_LabelPage;

	[SerializeField]
	private UILabel m_LabelPageTotal;

	[SerializeField]
	private UILabel m_LabelLogWorn;

	[SerializeField]
	private UIButton m_LogButton;

	[SerializeField]
	private UIButton m_ButtonPageP;

	[SerializeField]
	private UIButton m_ButtonPageM;

	[SerializeField]
	private UIButton m_ButtonNow;

	[SerializeField]
	private UIButton m_ButtonLog;

	[SerializeField]
	private UIButton m_ButtonGetAll;

	/// <summary>
	/// Invoked through Util.SafeInvoke by Close, after the panel has been hidden.
	/// </summary>
	private Action m_CloseHandler;

	private UI_MonsterBookJumpDialog m_MonsterBookJumpDialog;

	/// <summary>
	/// Missions of the shown page as last returned by the server; each reply replaces the whole
	/// list rather than appending to it.
	/// </summary>
	private List<MonsterBook.MissionModel.Mission> m_Missions = new List<MonsterBook.MissionModel.Mission>();

	private List<UI_MonsterBookMissionListItem> m_MissionListItems = new List<UI_MonsterBookMissionListItem>();

	/// <summary>
	/// True for the achieved log and false for current missions; it decides which list root,
	/// buttons and layout heights are active.
	/// </summary>
	private bool m_isAchievedLog;

	/// <summary>
	/// Zero-based page index; the page label shows it plus one.
	/// </summary>
	private int m_PageNow;

	/// <summary>
	/// Page count from the last reply; it stays 0 until the first reply arrives.
	/// </summary>
	private int m_PageMax;

	public void Setup()
	{
		base.gameObject.SetActive(true);
		// Each Setup starts in current-missions mode, whatever mode was shown before the panel
		// closed.
		this.m_isAchievedLog = false;
		this.m_MonsterBookJumpDialog = MonsterBookHelper.UI.Create<UI_MonsterBookJumpDialog>(base.transform);
		this.SetupMissionList();
	}

	public void SetCloseHandler(Action closeHandler)
	{
		this.m_CloseHandler = closeHandler;
	}

	public void Close()
	{
		base.gameObject.SetActive(false);
		Util.SafeInvoke(this.m_CloseHandler);
	}

	private void Awake()
	{
		// Starts hidden, so the panel only appears once Setup is called.
		base.gameObject.SetActive(false);
	}

	private void SetupMissionList()
	{
		MonsterBookExtension.Methods.DestroyAndClear(this.m_MissionListItems);
		this.m_MissionListNow.Root.SetActive(!this.m_isAchievedLog);
		this.m_MissionListLog.Root.SetActive(this.m_isAchievedLog);
		this.m_LabelConnecting.gameObject.SetActive(false);
		this.m_LabelNotFound.gameObject.SetActive(false);
		// The log view hides the Log and Get All buttons and shows the Now button to return, and
		// the current view does the reverse.
		this.m_ButtonNow.gameObject.SetActive(this.m_isAchievedLog);
		this.m_ButtonLog.gameObject.SetActive(!this.m_isAchievedLog);
		this.m_ButtonGetAll.gameObject.SetActive(!this.m_isAchievedLog);
		// Footer and empty-list label sit higher in log mode: footer at -1030 instead of -1150,
		// label at -560 instead of -610.
		this.m_ObjectFooter.transform.SetLocalPositionY((float)((!this.m_isAchievedLog) ? -1150 : -1030));
		this.m_LabelNotFound.transform.SetLocalPositionY((float)((!this.m_isAchievedLog) ? -610 : -560));
		// The connecting label copies the not-found label's height, so both messages appear in the
		// same spot.
		this.m_LabelConnecting.transform.SetLocalPositionY(this.m_LabelNotFound.transform.localPosition.y);
		// Any mode switch restarts from the first page.
		this.RequestMissionList(0);
	}

	private void UpdateView()
	{
		// Both panels' scroll is cleared to zero offset before the rows are rebuilt.
		Util.ClearPanelScroll(this.m_MissionListNow.MissionList, Vector3.zero);
		Util.ClearPanelScroll(this.m_MissionListLog.MissionList, Vector3.zero);
		this.m_MissionListNow.Root.SetActive(!this.m_isAchievedLog);
		this.m_MissionListLog.Root.SetActive(this.m_isAchievedLog);
		MonsterBookExtension.Methods.DestroyImmediateAndClear(this.m_MissionListItems);
		this.m_LabelConnecting.gameObject.SetActive(false);
		// The empty-list message shows only when the reply held no missions.
		this.m_LabelNotFound.gameObject.SetActive(this.m_Missions.Count <= 0);
		for (int i = 0; i < this.m_Missions.Count; i++)
		{
			MonsterBook.MissionModel.Mission mission = this.m_Missions[i];
			// Rows go under the grid of the active mode; both grids are repositioned afterwards.
			Transform parent = (!this.m_isAchievedLog) ? this.m_MissionListNow.Grid.transform : this.m_MissionListLog.Grid.transform;
			UI_MonsterBookMissionListItem item = MonsterBookHelper.UI.Create<UI_MonsterBookMissionListItem>(parent);
			item.SetAcceptHandler(new Action<UI_MonsterBookMissionListItem>(this.OnAccept));
			// SetMission must come before Setup, which builds the row from the stored mission.
			item.SetMission(mission);
			item.Setup();
			this.m_MissionListItems.Add(item);
		}
		this.m_MissionListNow.Grid.Reposition();
		this.m_MissionListLog.Grid.Reposition();
		this.m_LabelPage.text = MonsterBookExtension.Methods.GetMessage(Message.Common_msg.MONSTER_BOOK_PAGEING, new object[]
		{
			this.m_PageNow + 1,
			this.m_PageMax.Natural()
		});
		UIButton buttonPagePlus = this.m_ButtonPageP;
		// Example: m_PageNow 2 with m_PageMax 3 is the last page, so next is disabled and previous
		// enabled; on page 0 previous is disabled. Collider and isEnabled are switched together.
		bool canGoNext = this.m_PageNow < this.m_PageMax - 1;
		this.m_ButtonPageP.collider.enabled = canGoNext;
		buttonPagePlus.isEnabled = canGoNext;
		UIButton buttonPageMinus = this.m_ButtonPageM;
		bool canGoPrev = this.m_PageNow > 0;
		this.m_ButtonPageM.collider.enabled = canGoPrev;
		buttonPageMinus.isEnabled = canGoPrev;
	}

	private void RequestMissionList(int page)
	{
		// The requested page is clamped between 0 and the last page index known from the previous
		// reply.
		this.m_PageNow = Mathf.Clamp(page, 0, this.m_PageMax.Natural() - 1);
		MonsterBookHelper.Network.Mission(this.m_PageNow, this.m_isAchievedLog, delegate(MissionModel ret)
		{
			this.m_Missions = ret.result.missionList;
			this.m_PageMax = ret.result.maxPage;
			this.UpdateView();
		});
		// Shown while waiting; UpdateView hides it again when the reply is handled.
		this.m_LabelConnecting.gameObject.SetActive(true);
	}

	private void OnAccept(UI_MonsterBookMissionListItem item)
	{
		// The reply is applied only after the player closes the result dialog: the global reward
		// flag, present count, list and page are taken from it, and the top menu is then
		// refreshed.
		MonsterBookHelper.Network.Accept(item.GetMission(), delegate(AcceptModel ret)
		{
			// The item-get jingle plays only when at least one reward was received.
			if (ret.result.receivedNum > 0)
			{
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.result.text, delegate(Dialog.Result sel)
			{
				Singleton<GlobalDataManager>.I.monsterBookData.hasReward = ret.result.hasReward;
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum = ret.result.presentNum;
				this.m_Missions = ret.result.missionList;
				// The page is taken from the reply rather than kept, so the view follows whatever
				// page the server returns.
				this.m_PageNow = ret.result.page;
				this.m_PageMax = ret.result.maxPage;
				this.UpdateView();
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			}, false);
		});
	}

	private void OnAcceptAll()
	{
		// Claims for the current page number; the reply is applied the same way as in OnAccept.
		MonsterBookHelper.Network.AcceptAll(this.m_PageNow, delegate(AcceptModel ret)
		{
			if (ret.result.receivedNum > 0)
			{
				Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.result.text, delegate(Dialog.Result sel)
			{
				Singleton<GlobalDataManager>.I.monsterBookData.hasReward = ret.result.hasReward;
				Singleton<GlobalDataManager>.I.m_Player.status.presentNum = ret.result.presentNum;
				this.m_Missions = ret.result.missionList;
				this.m_PageNow = ret.result.page;
				this.m_PageMax = ret.result.maxPage;
				this.UpdateView();
				Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
			}, false);
		});
	}

	private void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "ButtonClose":
		// ButtonClose and any unrecognised button name both close the panel.
		default:
			this.Close();
			break;
		case "ButtonPagePlus":
			this.RequestMissionList(this.m_PageNow + 1);
			break;
		case "ButtonPageMinus":
			this.RequestMissionList(this.m_PageNow - 1);
			break;
		case "ButtonLog":
			// Switching mode goes through SetupMissionList, which lays out the view again and
			// reloads from page 0.
			this.m_isAchievedLog = true;
			this.SetupMissionList();
			break;
		case "ButtonNow":
			this.m_isAchievedLog = false;
			this.SetupMissionList();
			break;
		case "ButtonGetAll":
			this.OnAcceptAll();
			break;
		case "ButtonJump":
		{
			// The jump dialog gets the current page and page count and calls RequestMissionList
			// with the chosen page, which clamps it.
			this.m_MonsterBookJumpDialog.Setup(this.m_PageNow, this.m_PageMax, new Action<int>(this.RequestMissionList));
			break;
		}
		}
	}
}
