/*
 * Root window of the share-house album. Open stores the caller's callbacks and sizes the
 * background to the screen. _OpenImpl then requests album data from the server, copies the still
 * list into the global share-house status, and hands the data to the main list window. Selecting a
 * still slides m_WindowRoot left by one screen width to reveal the detail window, and closing the
 * detail slides it back. Both slides run through _Move, which reports each position to the caller;
 * StopMove ends any running slide first, so only one slide runs at a time. A network error offers
 * a retry or switches to the fatal scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// シェアハウスアルバムのルートウインドウ
/// </summary>
public class UI_ShareHouseAlbum : UI_ShareHouseSnsViewBase
{
	/// <summary>状態</summary>
	private enum State
	{
		/// <summary>なし</summary>
		None = 0,

		/// <summary>ウインドウ移動</summary>
		Splash,

		/// <summary>アルバムリスト表示</summary>
		Main,

		/// <summary>詳細ウインドウ表示</summary>
		Detail,
	}

	/// <summary>ウインドウ移動時間</summary>
	private const float MoveTime = 0.200f;

	[SerializeField]
	private UIPanel					m_SplashPanel;			// スプラッシュ

	[SerializeField]
	private UI_ShareHouseAlbumMain	m_MainWindow;			// メインウインドウ

	[SerializeField]
	private UI_ShareHouseAlbumDetail	m_DetailWindow;		// 詳細ウインドウ

	[SerializeField]
	private Transform				m_WindowRoot;			// ウインドウの親トランスフォーム

	[SerializeField]
	private UITexture				m_BG;					// BG

	/// <summary>アルバムデータ</summary>
	private ShareHouseAlbumModel.Param m_AlbumData;

	/// <summary>クローズ時のコールバック</summary>
	private System.Action m_OnClose;

	/// <summary>ウインドウが移動し続けるコールバック</summary>
	private Action<Vector3> m_OnMoveWindowRoot;

	/// <summary>NEW表示を更新する</summary>
	private Action<int> m_UpdateNewCount;

	/// <summary>移動コルーチン</summary>
	private Coroutine m_MoveCoroutine;

	/// <summary>
	/// ステートセット
	/// </summary>
	private void SetState(State next) { }

	/// <summary>
	/// UIを開く
	/// </summary>
	public void Open(bool isNeedSplash, int buildingId, Action<UIPanel> onResize, Action<Vector3> onMoveWindow, Action<int> onUpdateNewCount, Action onClose)
	{
		m_OnClose				= onClose;
		m_OnMoveWindowRoot		= onMoveWindow;
		m_UpdateNewCount		= onUpdateNewCount;

		// The detail window stays hidden until _OpenImpl has placed it off-screen.
		m_MainWindow.gameObject.SetActive(true);
		m_DetailWindow.gameObject.SetActive(false);

		Vector2 size = UI_Util.GetScreenSize();
		m_BG.width = (int)size.x;
		m_BG.height = (int)size.y;

		// The resize callback receives the main list panel before any album data arrives.
		Util.SafeInvoke(onResize, m_MainWindow.ListPanel);

		StartCoroutine(_OpenImpl(buildingId, isNeedSplash));
	}

	private IEnumerator _OpenImpl(int buildingId, bool isNeedSplash)
	{
		SetState(State.Splash);
		if (isNeedSplash)
		{
			m_SplashPanel.gameObject.SetActive(true);
			m_SplashPanel.alpha = 1.0f;
		}

		// Only the success path sets isFinished. On an error the loop keeps waiting while the
		// retry dialog is shown, and choosing No changes scene instead.
		bool isFinished = false;
		RequestShareHouseAlbum(buildingId, (ret) =>
			{
				isFinished = true;
				m_AlbumData = ret;
			});
		while (!isFinished)
		{
			yield return null;
		}
		// When the result is null, the global status is left untouched.
		if (m_AlbumData != null)
		{
			// The server's still list replaces the album array in the shared status, so other
			// readers of that status see the same stills.
			Singleton<GlobalDataManager>.I.UpdateSharehouseStatus( status => { status.album = m_AlbumData.stillList.ToArray(); } );
		}

		// ウインドウを両方アクティブにして画面外に配置する
		m_MainWindow.gameObject.SetActive(true);
		m_DetailWindow.gameObject.SetActive(true);

		// Listが配置されるのを待つ
		yield return null;

		// The detail window is shifted right by one screen width. When m_WindowRoot later slides
		// left by the same width, the detail window lands on-screen.
		Vector2 size = UI_Util.GetScreenSize();
		m_DetailWindow.transform.localPosition += new Vector3(size.x, 0, 0);
		m_DetailWindow.gameObject.SetActive(false);
	
		m_MainWindow.Setup(m_AlbumData, OnClickMainClose, OnSelectStill);

		// The splash is held at full opacity for one second after the list is set up, and only
		// then fades.
		yield return new WaitForSeconds(1.0f);
		if (isNeedSplash)
		{
			const float FadeTime = 0.5f;
			float timer = FadeTime;
			while (timer >= 0)
			{
				// t rises from 0 to 1 as timer counts down from 0.5. For example, timer 0.25 gives
				// t 0.5 and alpha 0.5. The loop ends once timer goes negative, and then the panel
				// is disabled.
				float t = 1f - timer / FadeTime;
				m_SplashPanel.alpha = Mathf.Lerp(1f, 0f, t);
				timer -= Time.deltaTime;
				yield return null;
			}

			m_SplashPanel.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// シェアアルバム情報リクエスト
	/// </summary>
	public static void RequestShareHouseAlbum(int buildingId, Action<ShareHouseAlbumModel.Param> onCompleted)
	{
		// A positive building id requests by building; zero or a negative id requests by the
		// current area id instead.
		if (buildingId > 0)
		{
			var sendParam = new ShareHouseAlbumModel.SendParamBuilding();
			sendParam.buildingId = buildingId;
			Singleton<NetworkManager>.I.Request<ShareHouseAlbumModel.SendParamBuilding, ShareHouseAlbumModel>
			(ShareHouseAlbumModel.URL, sendParam, ( ret ) => { _RequestShareHouseAlbumImpl( ret, buildingId, onCompleted ); } );
		}
		else
		{
			var sendParam = new ShareHouseAlbumModel.SendParamArea();
			sendParam.areaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
			Singleton<NetworkManager>.I.Request<ShareHouseAlbumModel.SendParamArea, ShareHouseAlbumModel>
			(ShareHouseAlbumModel.URL, sendParam, ( ret ) => { _RequestShareHouseAlbumImpl( ret, buildingId, onCompleted ); } );
		}
	}

	private static void _RequestShareHouseAlbumImpl(ShareHouseAlbumModel ret, int buildingId, Action<ShareHouseAlbumModel.Param> onCompleted)
	{
		// Yes in the dialog resends the same request with the same callback, so onCompleted fires
		// only after a successful response. No switches to the fatal scene.
		if (ret.Error != App.Network.Error.None)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestShareHouseAlbum( buildingId, onCompleted );
					}
					else
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
		}
		else {
			if( onCompleted != null ) {
				onCompleted( ret.result );
			}
		}
	}

	/// <summary>
	/// 未読数取得
	/// </summary>
	/// <returns>未読数</returns>
	public static int CalculateNewCount(List<ShareHouseAlbumModel.StillData> dataList)
	{
		return ShareHouseStatusModel.CalculateUnreadCount(dataList);
	}

	/// <summary>
	/// 未読数更新
	/// </summary>
	public void UpdateNewCount()
	{
		// m_AlbumData must already be loaded, because its still list is read directly here.
		Util.SafeInvoke(m_UpdateNewCount, CalculateNewCount(m_AlbumData.stillList));
	}

	private void Close()
	{
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}

	private void OnClickMainClose()
	{
		Close();
	}

	/// <summary>
	/// セルが選択された
	/// </summary>
	private void OnSelectStill(ShareHouseAlbumModel.StillData data)
	{
		// Any running slide is stopped first, so two coroutines never move m_WindowRoot at once.
		StopMove();
		m_DetailWindow.gameObject.SetActive(true);

		// The list is captured before the slide and holds only the unlocked stills of the current
		// page.
		List<ShareHouseAlbumModel.StillData> dataList
		= m_MainWindow.GetCurrentPageDataList().Where( o => !o.IsLock ).ToList();

		// The detail content is filled at once so it is visible during the slide; the full list
		// setup waits until the slide ends.
		m_DetailWindow.Initialize(data, OnCloseDetail);

		Vector2 size = UI_Util.GetScreenSize();
		var pos = new Vector3(-size.x, 0.0f, 0.0f);
		m_MoveCoroutine = StartCoroutine(_Move(m_WindowRoot, pos, MoveTime, () =>
			{
				// This finds the selected still's position in the unlocked list. With ids [4, 7,
				// 9] and data.id 7, i becomes 1. If the id is absent, i ends equal to the list
				// count.
				int i = 0;
				for (i = 0; i < dataList.Count; i++)
				{
					if (dataList[i].id == data.id) break;
				}
				m_DetailWindow.Setup(dataList, i, UpdateNewCount, OnCloseDetail);
			}));
	}

	/// <summary>
	/// 詳細を閉じた
	/// </summary>
	private void OnCloseDetail()
	{
		StopMove();
		// The root slides back to zero. Only after the slide finishes is the detail window hidden
		// and the main grid repositioned.
		m_MoveCoroutine = StartCoroutine(_Move(m_WindowRoot, Vector3.zero, MoveTime, () =>
			{
				m_DetailWindow.gameObject.SetActive(false);
				m_MainWindow.Grid.Reposition();
			}));
	}

	private void StopMove()
	{
		if (m_MoveCoroutine != null)
		{
			StopCoroutine(m_MoveCoroutine);
			m_MoveCoroutine = null;
		}
	}

	/// <summary>
	/// Transformを移動させるコルーチン
	/// </summary>
	private IEnumerator _Move(Transform target, Vector3 end, float time, System.Action onCompleted)
	{
		// The move is a linear interpolation with t = timer / time. With time 0.2 and 0.05-second
		// frames, it visits t = 0, 0.25, 0.5, 0.75 and 1, then snaps exactly to end. One more
		// frame passes before onCompleted runs and the coroutine handle is cleared.
		var start = target.localPosition;

		float timer = 0.0f;
		while (timer <= time)
		{
			float t = timer / time;
			var pos = Vector3.Lerp(start, end, t);
			target.localPosition = pos;
			Util.SafeInvoke(m_OnMoveWindowRoot, pos);
			timer += Time.deltaTime;
			yield return null;
		}

		target.localPosition = end;
		Util.SafeInvoke(m_OnMoveWindowRoot, end);

		yield return null;

		if (onCompleted != null)
		{
			onCompleted();
		}

		m_MoveCoroutine = null;
	}

	private void OnDestroy()
	{
		// The close callback is dropped so it cannot be invoked after destruction.
		m_OnClose = null;
	}
}
