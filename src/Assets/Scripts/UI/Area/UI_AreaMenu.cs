/*
 * Slide-in area menu made of rows of buttons. Show and Hide move the whole panel between its
 * resting position and an offset to the right sized from the close view count, disabling the
 * buttons during the move. Open and Close expand or collapse the rows one at a time while the menu
 * label turns between 0 and 180 degrees. Each animation runs as a coroutine whose handle is
 * cleared when it ends, so a non-null handle means it is still running and can be stopped.
 * ResetMenu picks the visible buttons from global game state, and clicks are forwarded as
 * CallbackType values to the Setup callback.
 */
using System;
using System.Collections;
using UnityEngine;

public class UI_AreaMenu : MonoBehaviour
{
	public enum ViewState
	{
		Show,
		ShowMove,
		Hide,
		HideMove,
	}

	public class Context
	{
		public bool showUIOff;
	}

	public enum CallbackType
	{
		Event,
		Mission,
		MonsterBook,
		Offer,
		World,
		NormalArea,
		Coop,
		UIOff,
	}

	[SerializeField]
	GameObject m_MenuLabel = null;
	[SerializeField]
	private UI_AreaMenuRow[] m_RowList = new UI_AreaMenuRow[0];
	/// <summary>
	/// The hide offset is this count plus one button widths along X, so 2 gives 124 × 3 = 372; rows
	/// also receive the count.
	/// </summary>
	[SerializeField]
	private int m_CloseViewCount = 2;
	/// <summary>
	/// Duration in seconds of each row open or close and of the label rotation.
	/// </summary>
	[SerializeField]
	private float m_Speed = 0.5f;

	public UI_AreaMenuButtonEvent eventButton;
	public UI_AreaMenuButtonMission missionButton;
	public UI_AreaMenuButtonOffer offerButton;
	public UI_AreaMenuButtonMonsterBook bookButton;
	public UI_AreaMenuButton worldButton;
	public UI_AreaMenuButton coopButton;
	public UI_AreaMenuButton areaButton;
	public UI_AreaMenuButton uiOffButton;

	private Coroutine m_ShowHideCoroutine;
	private Coroutine m_MoveCoroutine;
	private Coroutine m_MenuRotateCoroutine;
	private Action<CallbackType> m_OnCallback = null;
	private ViewState m_ViewState = ViewState.Show;

	public event Action OnReset = null;

	public bool IsOpen
	{
		get
		{
			for (int index = 0; index < m_RowList.Length; ++index)
			{
				if (m_RowList[index].IsOpen)
				{
					return true;
				}
			}
			return false;
		}
	}

	public UI_AreaMenuRow FirstRow
	{
		get
		{
			if (m_RowList != null && m_RowList.Length > 0)
			{
				return m_RowList[0];
			}
			return null;
		}
	}

	public ViewState GetViewState
	{
		get { return m_ViewState; }
	}

	private Vector3 CalculateHideOffset()
	{
		Vector2 posScale = UI_AreaMenuButton.Size;
		return new Vector3(posScale.x * (m_CloseViewCount + 1), 0.0f, 0.0f);
	}

	private void Start()
	{
		// The panel always starts hidden at the hide offset, whatever the initial view state.
		HideImmidiate();
	}

	public void Setup(Action<CallbackType> onCallback)
	{
		m_OnCallback = onCallback;
		for (int index = 0; index < m_RowList.Length; ++index)
		{
			// Rows are numbered from 1.
			m_RowList[index].Setup(index + 1, m_CloseViewCount);
		}
	}

	public void ChangeCloseViewCount(int count)
	{
		m_CloseViewCount = count;
		for (int index = 0; index < m_RowList.Length; ++index)
		{
			m_RowList[index].ChangeCloseViewCount(m_CloseViewCount);
		}
		// The hidden position depends on the count, so a hidden panel is moved at once and a panel
		// mid-hide restarts its hide from where it is; shown panels end at zero and need nothing.
		switch (m_ViewState)
		{
			case ViewState.Hide:
				HideImmidiate();
				break;
			case ViewState.HideMove:
				Hide(0.5f);
				break;
		}
	}

	public void SetButtonEnable(bool isEnable)
	{
		for (int index = 0; index < m_RowList.Length; ++index)
		{
			m_RowList[index].SetButtonEnable(isEnable);
		}
	}

	public void ResetMenu(Context context)
	{
		bool hasTutorial = Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial();

		//イベントボタン
		if (hasTutorial)
		{
			eventButton.SetActive(false);
		}
		else
		{
			eventButton.SetActive(true);
		}
		// SetActive only notifies when the active state changes, so the change callback is fired
		// here explicitly to report the event button's state every time.
		eventButton.OnChangeActive(eventButton.gameObject.activeSelf);

		//コープボタン
		var isCoopOpen = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.IsEnableCoop;
		coopButton.SetActive(isCoopOpen);

		//オッファーボタン
		var isOfferOpen = Singleton<GlobalDataManager>.I.isExploreOpen;
		offerButton.SetActive(!hasTutorial); // オッファー機能解放の有無に関わらず表示
		offerButton.SetLock(!isOfferOpen);                                 // 有効性のみ管理

		//冒険者のショートカットボタン
		var isShortCutOpen = Singleton<GlobalDataManager>.I.isShowTownMissionShortCut && !Singleton<GlobalDataManager>.I.m_Tutorial.IsTutorial();
		missionButton.SetActive(isShortCutOpen);

		//UIOffボタン
		uiOffButton.gameObject.SetActive(context.showUIOff);

		//モンスター図鑑ボタン
		var isBookOpen = !hasTutorial;
		bookButton.SetActive(isBookOpen);

        var uiManager = Singleton<UIManager>.I;
        uiManager.CommonUI.IsOpenDialog();

        //UIの状志によっては表示を元に戻す
		if (!IsAnyButtonEnable())
		{
			// Only event, offer and coop buttons count here; with none of them active the panel
			// stops any slide and snaps hidden.
			CancelMenuMove();
			HideImmidiate();
		}
	}

	private bool IsAnyButtonEnable()
	{
		if (eventButton.gameObject.activeSelf) return true;
		if (offerButton.gameObject.activeSelf) return true;
		if (coopButton.gameObject.activeSelf) return true;
		return false;
	}

	public void Show(float time = 0.5f, float delay = 0f, System.Action onComplete = null)
	{
		CancelMenuMove();
		// The first row swaps entries 3 and 2 only when the offer badge is active and the monster
		// book has no update.
		if (true == offerButton.IsBadgeActive && false == Singleton<GlobalDataManager>.I.monsterBookData.HasUpdateInfo)
		{
			this.FirstRow.Swap(3, 2);
		}
		//ここに表示するボタン数でCloseViewCountを設定する
		//１行２列で８つ以上のボタンを配置する場合は注意
		ChangeCloseViewCount(2 + (offerButton.IsBadgeActive ? 1 : 0) + (Singleton<GlobalDataManager>.I.monsterBookData.HasUpdateInfo ? 1 : 0));

		// The count set above is 2 plus one each for the offer badge and the monster book update,
		// so both give 4. The slide starts from the current position, so a show that interrupts a
		// hide continues from there.
		Vector3 current = this.transform.localPosition;
		Vector3 end = Vector3.zero;

		SetViewState(ViewState.ShowMove);
		m_ShowHideCoroutine = StartCoroutine(_MenuMove(current, end, time, delay, () =>
		{
			SetViewState(ViewState.Show);
			if(onComplete != null) {
				onComplete ();
			}
		}));
	}

	public void Hide(float time = 0.5f, System.Action onComplete = null)
	{
		CancelMenuMove();

		Vector3 current = this.transform.localPosition;
		Vector3 end = CalculateHideOffset();
		// The hide offset is read from the current count, and open rows are collapsed before
		// sliding out.
		if (IsOpen) Close();

		SetViewState(ViewState.HideMove);
		m_ShowHideCoroutine = StartCoroutine(_MenuMove(current, end, time, 0, () =>
		{
			SetViewState(ViewState.Hide);
			if (onComplete != null) {
				onComplete ();
			}
		}));
	}

	private void CancelMenuMove()
	{
		if (m_ShowHideCoroutine != null)
		{
			// The stopped coroutine never reaches its own re-enable step, so buttons are turned
			// back on here.
			StopCoroutine(m_ShowHideCoroutine);
			m_ShowHideCoroutine = null;

			//途中で止まった場合に備えて戻しておく
			SetButtonEnable(true);
		}
	}

	private IEnumerator _MenuMove(Vector3 start, Vector3 end, float time, float delay, Action onComplete)
	{
		//モーション中はボタンを押せないように制御
		SetButtonEnable(false);

		// 遅延
		yield return new WaitForSeconds(delay);
		
		// 移動
		float t = 0;
		// The loop runs while elapsed time is below time, so a time of 0 or less skips it and the
		// panel snaps to end.
		while (t < time)
		{
			float f = t / time;
			this.transform.localPosition = Vector3.Lerp(start, end, f);
			t += Time.deltaTime; yield return null;
		}
		this.transform.localPosition = end;

		//モーションが終わったら再び押せるように戻す
		SetButtonEnable(true);

		// The handle is cleared before onComplete so the callback can start another move.
		m_ShowHideCoroutine = null;

		if (onComplete != null)
			onComplete();
	}

	[ContextMenu("Open")]
	public void Open(Action onComplete = null)
	{
		if (m_RowList.Length <= 0)
			return;

		// Only the row animation is stopped; an ongoing panel slide keeps running.
		CancelMove();
		m_MoveCoroutine = StartCoroutine(_Open(onComplete));
		StartMenuRotate(true);
	}

	private IEnumerator _Open(Action onComplete)
	{
		// Rows open one after another, each waiting for the previous row's completion callback;
		// rows with no active menu are skipped.
		for (int i = 0; i < m_RowList.Length; ++i)
		{
			if (m_RowList[i].GetActiveMenuCount() <= 0)
				continue;
			bool isFinished = false;
			m_RowList[i].Open(m_Speed, 0, () => { isFinished = true; });
			while (!isFinished) { yield return null; }
		}

		m_MoveCoroutine = null;

		if (onComplete != null)
			onComplete();
	}

	[ContextMenu("Close")]
	public void Close()
	{
		if (m_RowList.Length <= 0)
			return;

		CancelMove();
		m_MoveCoroutine = StartCoroutine(_Close());
		StartMenuRotate(false);
	}

	private IEnumerator _Close()
	{
		// Closing walks the rows in reverse order, last row first.
		for (int i = m_RowList.Length-1; i >= 0; --i)
		{
			if (m_RowList[i].GetActiveMenuCount() <= 0)
				continue;
			bool isFinished = false;
			m_RowList[i].Close(m_Speed, 0, () => { isFinished = true; });
			while (!isFinished) { yield return null; }
		}

		m_MoveCoroutine = null;
	}

	private void CancelMove()
	{
		if (m_MoveCoroutine != null)
		{
			StopCoroutine(m_MoveCoroutine);
			m_MoveCoroutine = null;
		}
	}

	private void StartMenuRotate(bool isOpen)
	{
		StopMenuRotate();
		if (isOpen)
		{
			// Open turns the label to 180 degrees and Close back to 0, both over m_Speed seconds.
			m_MenuRotateCoroutine = StartCoroutine(_MenuRotate(180.0f, m_Speed));
		}
		else
		{
			m_MenuRotateCoroutine = StartCoroutine(_MenuRotate(0.0f, m_Speed));
		}
	}

	private void StopMenuRotate()
	{
		if (m_MenuRotateCoroutine != null)
		{
			StopCoroutine(m_MenuRotateCoroutine);
			m_MenuRotateCoroutine = null;
		}
	}

	private IEnumerator _MenuRotate(float rotateZ, float time)
	{
		// The start angle comes from eulerAngles, in 0 to 360, and is lerped linearly to the
		// target.
		float start = m_MenuLabel.transform.localRotation.eulerAngles.z;
		float end = rotateZ;
		float timer = 0f;

		while (timer < time)
		{
			float t = timer / time;
			m_MenuLabel.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Lerp(start, end, t)));
			timer += Time.deltaTime;
			yield return null;
		}

		m_MenuLabel.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, end));

		m_MenuRotateCoroutine = null;
	}

	private void OnClickMenuButton(GameObject button)
	{
		if (IsOpen) Close();
		else Open();

		Singleton<SoundManager>.I.Play(SoundManager.SE.off);
	}

	private void OnClickEvent(GameObject button)
	{
		// The event list referer is logged with the current area id before the callback runs.
		Singleton<OutGameManager>.I.userActionLog.eventList.SetReferer(EventListActionLogModel.eRefererType.Normal, Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);
		if (m_OnCallback != null)
			m_OnCallback (CallbackType.Event);
	}

	private void OnClickMission(GameObject button)
	{
		if (m_OnCallback != null)
			m_OnCallback (CallbackType.Mission);
	}

	private void OnClickCoop(GameObject button)
	{
		if (m_OnCallback != null)
			m_OnCallback (CallbackType.Coop);
	}

	private void OnClickOffer(GameObject button)
	{
		if (m_OnCallback != null)
			m_OnCallback (CallbackType.Offer);
	}

	private void OnClickWorld(GameObject button)
	{
		if (m_OnCallback != null)
			m_OnCallback (CallbackType.World);
	}

	private void OnClickNormalArea(GameObject button)
	{
		if (m_OnCallback != null)
			m_OnCallback (CallbackType.NormalArea);
	}

	private void OnClickUIOff(GameObject button)
	{
		if (m_OnCallback != null)
			m_OnCallback (CallbackType.UIOff);
	}

	private void OnClickMonsterBook(GameObject button)
	{
		if (m_OnCallback != null)
			m_OnCallback(CallbackType.MonsterBook);
	}

	private void OnDisable()
	{
		CancelMove();
		CancelMenuMove();

		// A disabled menu snaps to the end of its current phase: Hide or HideMove ends hidden,
		// Show or ShowMove ends shown.
		switch (m_ViewState)
		{
			case ViewState.Hide:
				HideImmidiate();
				break;
			case ViewState.HideMove:
				HideImmidiate();
				break;
			default:
				ShowImmidiate();
				break;
		}

		for (int i = 0; i < m_RowList.Length; ++i)
		{
			// Each row is then disabled and OnReset listeners are notified.
			m_RowList[i].Disable();
		}

		Util.SafeInvoke(OnReset);
	}

	private void HideImmidiate()
	{
		this.transform.localPosition = CalculateHideOffset();
		SetViewState(ViewState.Hide);
	}

	private void ShowImmidiate()
	{
		this.transform.localPosition = Vector3.zero;
		SetViewState(ViewState.Show);
	}

	private void SetViewState(ViewState state)
	{
		m_ViewState = state;
		// Every view state change is passed on to each row.
		for (int i = 0; i < m_RowList.Length; ++i)
		{
			m_RowList[i].ChangeMenuViewState(state);
		}
	}

    private void OnDestroy()
    {
        m_OnCallback = null;
        OnReset = null;
    }
}
