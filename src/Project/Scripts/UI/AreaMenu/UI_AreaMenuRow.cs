/*
 * Manages one row of area-menu buttons that slides open and closed. Setup assigns column indices,
 * lays out the active buttons from right to left, and resets to the closed layout. In that layout,
 * row 1 stays visible but shifted right so that only CloseViewCount buttons show, and the other
 * rows are hidden. Opening slides row 1 left to x 0; the other rows rise from the previous row's
 * height, and when closed they sink back and deactivate. Every view-state change is pushed to each
 * button, and each move runs as a coroutine that is stopped before the next one starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 個々のボタン行を担当するクラス
/// </summary>
public class UI_AreaMenuRow : MonoBehaviour
{
	/// <summary>
	/// Raised only by row 1: OnMove when its slide starts, OnMoved when the slide finishes.
	/// </summary>
	public event Action OnMove = null;
	public event Action OnMoved = null;

	public enum ViewState
	{
		Open,
		OpenMove,
		Close,
		CloseMove,
	}

	[SerializeField]
	private UI_AreaMenuButton[] m_ButtonList = new UI_AreaMenuButton[0];

	public ViewState CurrentViewState { get; private set; }
	public int Row { get; private set; }
	public int CloseViewCount { get; private set; }
	/// <summary>
	/// A row moving toward open already counts as open.
	/// </summary>
	public bool IsOpen { get { return CurrentViewState == ViewState.Open || CurrentViewState == ViewState.OpenMove; } }

	private UnityEngine.Coroutine m_UpdatePosition;
	/// <summary>
	/// The host that started the coroutine, kept because StopCoroutine must be called on that same
	/// MonoBehaviour.
	/// </summary>
	private MonoBehaviour m_UpdatePositionOwner;

	/// <summary>
	/// Horizontal offset from the Reset position, updated every animation frame and at the end of a
	/// slide.
	/// </summary>
	public float slidePosX;
	private float defaultPosX;

	public int GetActiveMenuCount()
	{
		return m_ButtonList.Where(o => o.gameObject.activeSelf).ToArray().Length;
	}

	public void Setup(int row, int closeViewCount)
	{
		Row = row;

		for (int i =0; i < m_ButtonList.Length; i++)
		{
			// The callback re-lays-out and resets the row whenever a button's active state
			// changes.
			m_ButtonList[i].Setup(OnChangeButtonActive);
			m_ButtonList[i].ColumnIndex = i;
		}

		Reposition();
		Reset();
	}

	public void ChangeCloseViewCount(int count)
	{
		// Only stored and forwarded; the row does not move until the next Close or Reset.
		CloseViewCount = count;
		for (int i = 0; i < m_ButtonList.Length; i++)
		{
				m_ButtonList[i].ChangeCloseViewCount(CloseViewCount);
		}

	}

	public void SetButtonEnable(bool isEnable)
	{
		for (int i = 0; i < m_ButtonList.Length; i++)
		{
			m_ButtonList[i].SetButtonEnable(isEnable);
		}
	}

	public void ChangeMenuViewState(UI_AreaMenu.ViewState viewState)
	{
		for (int i = 0; i < m_ButtonList.Length; i++)
		{
			m_ButtonList[i].SetMenuViewState(viewState);
		}
	}

	public void Open(float time, float delay, System.Action onComplete)
	{
		if (Row == 1)
		{
			Vector3 endPos = transform.localPosition;
			// Keeps the y position and only slides x to 0, undoing the close offset.
			endPos.x = 0f;

			SetViewState(ViewState.OpenMove);
			StartUpdatePosition(transform.localPosition, endPos, time, delay, () =>
			{
				SetViewState(ViewState.Open);
				if (onComplete != null) { onComplete(); }

				Util.SafeInvoke(OnMoved);
			}, true);

			Util.SafeInvoke(OnMove);
		}
		else
		{
			gameObject.SetActive(true);
			// Example: row 3 starts at y = 1 × Size.y and ends at 2 × Size.y; x is forced to 0.
			transform.localPosition = CalculateRowPosition(Row - 1);
			Vector3 endPos = CalculateRowPosition(Row);

			SetViewState(ViewState.OpenMove);
			StartUpdatePosition(transform.localPosition, endPos, time, delay, () =>
			{
				SetViewState(ViewState.Open);
				if (onComplete != null) { onComplete(); }
			}, false);
		}
	}

	public void Close(float time, float delay, System.Action onComplete)
	{
		if (Row == 1)
		{
			// Example: 5 active buttons with CloseViewCount 2 give an end x of 3 × Size.x and a y
			// of 0.
			Vector3 endPos = CalculateCloseOffset(CloseViewCount);
			SetViewState(ViewState.CloseMove);
			StartUpdatePosition(transform.localPosition, endPos, time, delay, () =>
			{
				SetViewState(ViewState.Close);
				if (onComplete != null) { onComplete(); }
				Util.SafeInvoke(OnMoved);
			}, true);
			Util.SafeInvoke(OnMove);
		}
		else
		{
			Vector3 endPos = CalculateRowPosition(Row - 1);
			SetViewState(ViewState.CloseMove);
			StartUpdatePosition(transform.localPosition, endPos, time, delay, () =>
			{
				SetViewState(ViewState.Close);
				// The row is hidden only after it has reached the lower row's height.
				gameObject.SetActive(false);
				if (onComplete != null) { onComplete(); }
			}, false);
		}
	}

	/// <summary>
	/// ボタンのアクティブ状態の変更を受け取る
	/// </summary>
	private void OnChangeButtonActive(UI_AreaMenuButton button, bool isActive)
	{
		Reposition();
		Reset();
	}

	/// <summary>
	/// 初期位置にリセットする
	/// </summary>
	private void Reset()
	{
		//位置
		Vector3 closeOffset = CalculateCloseOffset(CloseViewCount);
		Vector3 rowPos = CalculateRowPosition(Row);
		// Example: row 1 with 4 active buttons and CloseViewCount 1 sits at x = 3 × Size.x, y = 0.
		transform.localPosition = closeOffset + rowPos;
		defaultPosX = transform.localPosition.x;


		//表示
		gameObject.SetActive(Row == 1);
		SetViewState(ViewState.Close);
	}

	/// <summary>
	/// ボタン配置の再計算
	/// </summary>
	[ContextMenu("Reposition")]
	private void Reposition()
	{
		Vector3 pos = Vector3.zero;
		// The last active button sits at x 0 and each earlier active one sits Size.x further left;
		// inactive buttons are skipped so no gaps remain.
		var spacingVec = new Vector3(-UI_AreaMenuButton.Size.x, 0f, 0f);

		for (int i = m_ButtonList.Length - 1; i >= 0; --i)
		{
			if (m_ButtonList[i].gameObject.activeSelf == false)
			{
				continue;
			}

			m_ButtonList[i].transform.localPosition = pos;
			pos += spacingVec;
		}
	}

	private Vector3 CalculateRowPosition(int row)
	{
		// Rows 0 and 1 both map to y 0; row 2 maps to Size.y.
		int rowEnd = Mathf.Max(row - 1, 0);
		float height = UI_AreaMenuButton.Size.y * rowEnd;
		return new Vector3(0f, height, 0f);
	}

	/// <summary>
	/// 閉じた状態の表示位置を計算する
	/// </summary>
	/// <param name="closeViewCount">マイナスのものは表示しない</param>
	/// <returns></returns>
	private Vector3 CalculateCloseOffset(int closeViewCount)
	{
		// A count at or above the active total gives no offset. A negative count pushes the row
		// further right than all the active buttons together, for example 4 active buttons and -1
		// give 5 × Size.x.
		int closeViewEnd = Mathf.Max(GetActiveButtonCount() - closeViewCount, 0);
		float width = UI_AreaMenuButton.Size.x * closeViewEnd;
		return new Vector3(width, 0f, 0f);
	}

	/// <summary>
	/// 表示しているメニューの数を取得する
	/// </summary>
	private int GetActiveButtonCount()
	{
		int count = 0;
		for (int i = 0; i < m_ButtonList.Length; ++i)
		{
			if (m_ButtonList[i].gameObject.activeSelf == false)
			{
				continue;
			}

			count++;
		}
		return count;
	}

	private void StartUpdatePosition(Vector3 start, Vector3 end, float time, float delay, System.Action onComplete = null, bool isEaseCirc = true)
	{
		StopUpdatePosition();
		if (Singleton<OutGameManager>.IsValid())
		{
			// AreaMenuはOutGameManagerがあると消えてしまうため、いつも消えないように指定しています
			// nullチェックしないのはAreaMenuを自分で管理しなおすため
			m_UpdatePositionOwner = Singleton<OutGameManager>.I;
			m_UpdatePosition = m_UpdatePositionOwner.StartCoroutine(_UpdatePosition(start, end, time, delay, onComplete, isEaseCirc));
		}
		else
		{
			m_UpdatePositionOwner = this;
			m_UpdatePosition = StartCoroutine(_UpdatePosition(start, end, time, delay, onComplete, isEaseCirc));
		}
	}

	private void StopUpdatePosition()
	{
		if (m_UpdatePosition != null)
		{
			if (m_UpdatePositionOwner != null) { m_UpdatePositionOwner.StopCoroutine(m_UpdatePosition); }
			m_UpdatePosition = null;
		}
	}

	private IEnumerator _UpdatePosition(Vector3 start, Vector3 end, float time, float delay, System.Action onComplete, bool isEaseInCirc)
	{
		// Unity's overloaded == reports a destroyed row as null; this matters when OutGameManager
		// hosts the coroutine and outlives the row.
		if (this == null) { yield break; }

		float timer = 0f;

		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}

		if (this == null) { yield break; }

		while (timer <= time)
		{
			float t = timer / time;
			if (isEaseInCirc)
			{
				t = LWTween.EaseType.easeInCirc(0f, 1f, t);
			}
			transform.localPosition = Vector3.Lerp(start, end, t);
			slidePosX = transform.localPosition.x - defaultPosX;

			timer += Time.deltaTime;
			yield return null;
			if (this == null) { yield break; }
		}

		// Snaps to the end because the last frame inside the loop can stop short of t = 1.
		transform.localPosition = end;
		slidePosX = end.x - defaultPosX;

		// Cleared before onComplete. A callback that starts a new move then does not have
		// StopUpdatePosition stop this coroutine while it is still running.
		m_UpdatePosition = null;
		if (onComplete != null) { onComplete(); }
	}

	private void SetViewState(ViewState state)
	{
		CurrentViewState = state;
		for (int i = 0; i < m_ButtonList.Length; i++)
		{
			m_ButtonList[i].SetRowViewState(state);
		}
	}

	public void Disable()
	{
		StopUpdatePosition();
		// Stops any slide, then returns to the closed position and state.
		Reset();
	}

	/// <summary>
	/// src と dst を入れ替える
	/// </summary>
	public void Swap(int src, int dst)
	{
		// Only indices and array slots change; positions stay as they are until Reposition runs
		// again.
		m_ButtonList[src].ColumnIndex = dst;
		m_ButtonList[dst].ColumnIndex = src;

		UI_AreaMenuButton temp = m_ButtonList[src];
		m_ButtonList[src] = m_ButtonList[dst];
		m_ButtonList[dst] = temp;
	}
}
