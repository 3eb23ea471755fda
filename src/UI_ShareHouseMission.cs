/*
 * Parent screen for the share-house missions. Open saves the last mission id and runs _OpenImpl,
 * which fetches the mission list, waits for it, parks the message window off screen and fills the
 * list window. Selecting a mission slides the window root left by one screen width to show the
 * message window, and closing it slides the root back. Receiving rewards posts a completion
 * request, then reloads decks and rebuilds the list. m_IsRequested is set during each request and
 * blocks selecting, closing and CanClose until the response arrives.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Message;

/// <summary>
/// シェアハウスミッションスクリーン（親窓）
/// </summary>
public class UI_ShareHouseMission : UI_ShareHouseSnsViewBase
{
	#region - CONST -

	/// <summary>
	/// Seconds each window slide in _Move takes.
	/// </summary>
	private const float MoveTime = 0.2f;

	#endregion

	#region - INSPECTOR -

	[SerializeField]
	private UITexture m_BG;

	[SerializeField]
	private GameObject m_WindowRoot;

	[SerializeField]
	UI_ShareHouseMissionList m_ListWindow;

	[SerializeField]
	UI_ShareHouseMissionMsg m_MsgWinbow;

	[SerializeField]
	private UILabel m_WarningMsg;

	#endregion

	#region - PRIVATE -

	/// <summary>
	/// Callbacks supplied by Open: m_OnClose runs on close, m_NorifyNewCount receives the unread
	/// count, and m_MoveWindowRoot receives each interpolated position during a slide.
	/// </summary>
	private Action m_OnClose;
	private Action<int> m_NorifyNewCount;
	private Action<Vector3> m_MoveWindowRoot;

	/// <summary>
	/// The running slide. StopMove cancels it before each new slide starts, so two slides never
	/// move the window root at once.
	/// </summary>
	private Coroutine m_MoveCoroutine;

	/// <summary>
	/// True from sending any request until its response callback runs. It guards OnSelectMission,
	/// OnClose and CanClose.
	/// </summary>
	bool m_IsRequested;

	/// <summary>安否登録リスト</summary>
	private List<TownMissionModel.Param> m_MissionDataList;

	#endregion

	#region - MB -

	/// <summary>
	/// When true, Start leaves the active state of the list and message windows as it is set in the
	/// scene.
	/// </summary>
	public bool m_IsDebug = false;

	void Start()
	{
		// Stretches the background to the full screen size.
		var size = UI_Util.GetScreenSize();
		m_BG.width = (int)size.x;
		m_BG.height = (int)size.y;

		if (m_IsDebug == false)
		{
			m_ListWindow.gameObject.SetActive(true);
			m_MsgWinbow.gameObject.SetActive(false);
		}
	}

	#endregion

	#region - PUBLIC -

	public void Open(Action onOpenComp, Action<Vector3> onMoveWindow, Action<int> onNewCount, Action onClose)
	{
		m_OnClose = onClose;
		m_MoveWindowRoot = onMoveWindow;
		m_NorifyNewCount = onNewCount;
		// 最終確認情報
		if( Singleton<GlobalDataManager>.IsValid())
		{
			// Copies the status's lastMissionId into the common save data when the screen opens.
			Singleton<GlobalDataManager>.I.m_CommonSaveData.m_ShareHouseMissionLastId = Singleton<GlobalDataManager>.I.ShareHouseStatus.lastMissionId;
		}
		StartCoroutine( _OpenImpl( onOpenComp));
	}

	#endregion

	#region - PRIVATE -

	IEnumerator _OpenImpl( Action onOpenComp)
	{
		bool isFinished = false;

		m_WarningMsg.text = string.Empty;

		// The callback sets isFinished, so the loop below polls each frame until the list response
		// has been applied.
		RequestTownMissionList(ret =>
		{
			m_WarningMsg.text = ret.notification;
			this.UpdateMissionDataList(ret.userTownMissions);
			this.UpdateNewCount();
			this.UpdateCompleteCount();
			isFinished = true;
		});

		while (isFinished == false)
		{
			yield return null;
		}

		// Both windows are active for one frame. The message window is then moved one screen width
		// right and hidden, so the later slide of the root by minus that width brings it to the
		// centre (+w plus -w gives 0).
		m_ListWindow.gameObject.SetActive(true);
		m_MsgWinbow.gameObject.SetActive(true);
		yield return null;

		var size = UI_Util.GetScreenSize();
		m_MsgWinbow.transform.localPosition += new Vector3(size.x, 0, 0);
		m_MsgWinbow.gameObject.SetActive(false);

		m_ListWindow.Setup(m_MissionDataList, OnClose, OnSelectMission);

		// onOpenComp fires one second after the list is set up.
		yield return new WaitForSeconds(1);

		Util.SafeInvoke(onOpenComp);
	}

	void UpdateMissionDataList(List<TownMissionModel.Param> list)
	{
		this.m_MissionDataList = list;
		this.UpdateGlobalMissionDataList();
	}

	void UpdateGlobalMissionDataList()
	{
		// Writes the current list into the global share-house status as an array, keeping it in
		// step with this screen.
		Singleton<GlobalDataManager>.I.UpdateSharehouseStatus(status => status.mission = this.m_MissionDataList.ToArray());
	}

	void RequestTownMissionList(Action<TownMissionListModel.Param> onCompleted)
	{
		TownMissionListSendParam param = new TownMissionListSendParam();
		param.page = 0;				// 今回はページング処理を必要としない
		param.isLog = false;        // 全件取得
		param.category = 2;
		param.questChallengeId = 0;
		param.areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;

		m_IsRequested = true;

		// On success, ret.result goes to onCompleted. On any error a Yes/No dialog opens: Yes
		// repeats the same request and No changes to the fatal out-game scene.
		Singleton<NetworkManager>.I.Request<TownMissionListSendParam, TownMissionListModel>(TownMissionListModel.URL,
			param,
			(TownMissionListModel ret) =>
			{
				m_IsRequested = false;
				switch (ret.Error)
				{
				case App.Network.Error.None:{
						if( onCompleted != null)
						{
							onCompleted(ret.result);
						}
					}break;
				
				default:{
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (sel) =>
						                                           {
							if(sel == Dialog.Result.Yes) {
								RequestTownMissionList( onCompleted);
							}
							else {
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal);
							}
						});
					}break;
				}
			},
			string.Empty);
	}


	/// <summary>
	/// Wraps a single mission in a list so single and bulk receipt share one request path.
	/// </summary>
	void RequestGetTownMission(TownMissionModel.Param townMission)
	{
		List<TownMissionModel.Param> param = new List<TownMissionModel.Param>();
		param.Add(townMission);
		this.RequestGetTownMission(param);
	}

	void RequestGetTownMission(List<TownMissionModel.Param> townMissions)
	{
		TownMissionCompleteSendParam param = new TownMissionCompleteSendParam();
		// Collects the id of every given mission into the request.
		foreach (var p in townMissions.Select((v, i) => new { v, i }))
		{
			param.ids.Add(p.v.id);
		}

		param.page = 0;
		param.category = 2;
		param.questChallengeId = 0;
		param.areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;

		m_IsRequested = true;

		// FrontalCollider is switched on for the request and switched off at the end of the
		// response callback, whatever the error.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<TownMissionCompleteSendParam, TownMissionCompleteModel>(TownMissionCompleteModel.URL,
				                                                    param,
				                                                    (TownMissionCompleteModel ret) =>
				{
					m_IsRequested = false;

					// On success this updates the player status, clears and re-saves the mission
					// token and refreshes the top menu. It then picks the message by
					// completeTownMissionNum: 0 or less gives the no-receive warning, and 1 or
					// more gives the received message.
					Action complete = () =>
					{
						Singleton<GlobalDataManager>.I.m_Player.status = ret.result.userStatus;
						Singleton<GlobalDataManager>.I.ClearTownMissionSave();
						Singleton<GlobalDataManager>.I.SaveTownMissionAccessToken();
						Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
						string message = string.Empty;
						int townMissionNum = ret.result.completeTownMissionNum;
						if( townMissionNum <= 0)
						{
							message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_PRESENT_WARN_NORECEIVE);
						} 
						else if( townMissionNum >= 1)
						{
							message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TOWN_MISSION_RESULT_RECEIVE);
						}

						Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);

						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, 
						                                    (s) =>
					                                        {
								// After the OK dialog closes, decks are reloaded before the list
								// is rebuilt from the missions in this response.
								RequestDeckAllList(() =>
								                                   {
									UpdateMissionDataList( ret.result.userTownMissions);
									UpdateNewCount();
									UpdateCompleteCount();
									m_ListWindow.Setup(m_MissionDataList, OnClose, OnSelectMission);
								});
						},false);
					};

					// On a general error, Yes resends the same missions and No goes to the fatal
					// scene.
					Action error = () =>
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (sel) =>
						                                           {
							if(sel == Dialog.Result.Yes) {
								RequestGetTownMission(townMissions);
							}
							else {
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal);
							}
						});
					};

					// ERR_TOWN_MISSION_COMPLETE_RECEIVED shows an OK-only dialog whose close sends
					// the game to the fatal scene.
					Action received = () =>
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
						                                   ret.Error,
						                                   (sel) =>
						                                   {
							// ゲーム情報をリロードする
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						});
					};

					switch (ret.Error)
					{
					case App.Network.Error.None:
						{
							complete();
						}break;
					
					case App.Network.Error.ERR_TOWN_MISSION_COMPLETE_RECEIVED:
						{
							received();
						}break;
					
					default:
						{
							error();
						}break;
					}

					// Runs right after the dialogs open, without waiting for the player, so in
					// every outcome the message window slides back to the list at once.
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					OnCloseMessage();
				},
				string.Empty);
	}

	/// <summary>
	/// デッキ一覧を取得
	/// </summary>
	protected void RequestDeckAllList(Action onComplete)
	{		
		// Reloads cards, equipment, items, fragments and decks into the player. onComplete runs
		// only on success; an error offers a retry or the fatal scene, as the other requests do.
		m_IsRequested = true;

		Singleton<NetworkManager>.I.Request<DeckAllListModel>(DeckAllListModel.URL
		    , ( DeckAllListModel ret) =>
		{
			m_IsRequested = false;
			if( ret.Error == App.Network.Error.None)
			{				
				Singleton<GlobalDataManager>.I.m_Player.SetStockCards( ret.result.cards);
				Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
				Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
				Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
				Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem( ret.result.advancedJobItemInfo);
				Singleton<GlobalDataManager>.I.m_Player.stockFragments = ret.result.fragments;
				Singleton<GlobalDataManager>.I.m_Player.SetDecks( ret.result.decks);
				Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
				
				onComplete();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (sel) =>
				{
					if(sel == Dialog.Result.Yes) {
						RequestDeckAllList(onComplete);
					}
					else {
						SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal);
					}
				});
			}
		}
		                                                      , string.Empty);
	}

	void OnSelectMission(TownMissionModel.Param data)
	{
		// Ignored while a request is pending.
		if (m_IsRequested)
		{
			return;
		}

		// Cancels any slide in progress, so the new one starts from the root's current position.
		StopMove();

		m_MsgWinbow.Reset();
		m_MsgWinbow.gameObject.SetActive(true);

		var size = UI_Util.GetScreenSize();
		var targetPos = new Vector3(-size.x, 0, 0);
		// Slides the root to minus one screen width. m_MsgWinbow.Setup runs only after the slide
		// ends and wires the close, receive and item-update callbacks.
		m_MoveCoroutine = StartCoroutine(_Move(m_WindowRoot.transform, targetPos,
				MoveTime, () =>
				{
					m_MsgWinbow.Setup(data, OnCloseMessage, RequestGetTownMission, OnUpdateListItem);
				}));
	}

	void OnCloseMessage()
	{
		StopMove();

		// Slides the root back to the origin, then hides the message window and repositions the
		// list grid.
		m_MoveCoroutine = StartCoroutine(_Move(m_WindowRoot.transform, Vector3.zero,
		                                       MoveTime, 
		                                       () =>
		                                       {
			m_MsgWinbow.gameObject.SetActive(false);
			m_ListWindow.Reposition();
		}));
	}

	/// <summary>
	/// Called from the message window after a mission changes. It refreshes that row, pushes the
	/// list to the global status and recomputes both counts.
	/// </summary>
	void OnUpdateListItem(string missionId)
	{
		m_ListWindow.UpdateListItem(missionId);
		this.UpdateGlobalMissionDataList();
		this.UpdateNewCount();
		this.UpdateCompleteCount();
	}

	private void UpdateNewCount()
	{
		// The unread count comes from ShareHouseStatusModel.CalculateUnreadCount over the whole
		// list.
		Util.SafeInvoke(this.m_NorifyNewCount, ShareHouseStatusModel.CalculateUnreadCount(this.m_MissionDataList));
	}

	private void UpdateCompleteCount()
	{
		// Counts missions with IsCleared true and IsAchieved false; for example, 5 cleared
		// missions of which 2 are achieved give 3.
		var completeMission = this.m_MissionDataList.Where(o => o.IsCleared && !o.IsAchieved).ToArray();
		Singleton<GlobalDataManager>.I.ShareHouseStatus.clearMissionNum = completeMission.Length;
	}


	void OnClose()
	{
		if (m_IsRequested)
		{
			return;
		}

		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	void StopMove()
	{
		if ( m_MoveCoroutine!= null)
		{
			StopCoroutine(m_MoveCoroutine);
			m_MoveCoroutine = null;
		}
	}

	/// <summary>
	/// The screen may close only when no request is pending.
	/// </summary>
	public override bool CanClose()
	{
		return m_IsRequested == false;
	}

	IEnumerator _Move(Transform target, Vector3 end, float time, Action onCompleted)
	{
		Vector3 start = target.localPosition;
		float timer = 0f;

		// Interpolates linearly by elapsed time: with time 0.2 and 0.05 seconds elapsed, t is 0.25
		// and the root sits a quarter of the way along. Each step also reports the position
		// through m_MoveWindowRoot.
		while (timer <= time)
		{
			float t = timer / time;
			Vector3 pos = Vector3.Lerp(start, end, t);
			target.localPosition = pos;
			Util.SafeInvoke<Vector3>(m_MoveWindowRoot, pos);

			timer += Time.deltaTime;
			yield return null;
		}

		// The loop can stop short of t = 1, so the exact end position is set after it.
		target.localPosition = end;
		Util.SafeInvoke<Vector3>(m_MoveWindowRoot, end);

		// One more frame passes before onCompleted runs.
		yield return null;

		if (onCompleted != null)
		{
			onCompleted();
		}

		// Clears the handle so a later StopMove does not try to stop a finished coroutine.
		m_MoveCoroutine = null;
	}

	#endregion
}
