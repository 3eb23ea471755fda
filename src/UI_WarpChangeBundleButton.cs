/*
 * Lets the player cycle through a list of warp points with one button, marks the selection with
 * circles and frames found by name under this object, and changes the out-game scene to the chosen
 * warp. With two warps a press switches at once. With three or more, each press restarts a short
 * countdown in Update so that several presses can pick a warp before the switch.
 * CancelChangeOutGame stops the countdown and restores the current area's warp.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;




public class UI_WarpChangeBundleButton : MonoBehaviour
{
	private List<UISprite> circles = new List<UISprite>();
	private List<UISprite> frames = new List<UISprite>();
	private List<int> m_warpIdList = new List<int>();

	private const int INVALID_WARP_ID = 0;
	private int m_nowAreaWarpId = 0;
	private const float Interval = 0.85f;
	private float time = 0f;

	private int selectWarpIdListNum = 0;

	/// <summary>
	/// Collects Circles/Circle1, Circle2 and so on, stopping at the first missing child or sprite,
	/// so the numbering must have no gaps.
	/// </summary>
	private List<UISprite> FindCircles()
	{
		int circleIndex = 1;
		List<UISprite> sprites = new List<UISprite>();
		while(true)
		{
			Transform circleObj = this.transform.FindChild("Circles/Circle" + circleIndex);
			if(circleObj == null)
			{
				break;
			}
			UISprite circle = circleObj.GetComponent<UISprite>();
			if(circle == null)
			{
				break;
			}
			sprites.Add(circle);
			circleIndex++;
		}
		return sprites;
	}
	
	private List<UISprite> FindFrames()
	{
		int circleIndex = 1;
		List<UISprite> sprites = new List<UISprite>();
		while(true)
		{
			Transform circleObj = this.transform.FindChild("BG/Frame" + circleIndex);
			if(circleObj == null)
			{
				break;
			}
			UISprite circle = circleObj.GetComponent<UISprite>();
			if(circle == null)
			{
				break;
			}
			sprites.Add(circle);
			circleIndex++;
		}
		return sprites;
	}



	public void Setup(int warpId, List<int> warpIdList )
	{
		this.m_warpIdList = warpIdList;
		circles = FindCircles();
		frames = FindFrames();

		// 丸(ワープポイントの数)
		if(m_warpIdList.Count > 1)
		{
			for (var i = 0; i < circles.Count; ++i)
			{
				circles[i].gameObject.SetActive(i < m_warpIdList.Count);
			}
		}

		// 選択されるワープIDのインデックスを取得
		var index = warpIdList.IndexOf(warpId);
		// indexが取得出来なかった場合
		if(index == -1)
		{
			// 先頭に設定しておく
			index = 0;
		}
		selectWarpIdListNum = index;
		
		// The warp at the chosen index is taken as the current area's warp, which Update and
		// CancelChangeOutGame compare against.
		m_nowAreaWarpId = m_warpIdList[index];

		// フレーム
		SetParam(index);
	}

	protected void Start()
	{
		time = 0f;
	}

	protected void Update()
	{
		if(0f < time)
		{
			time -= Singleton<TimeManager>.I.DeltaTimeUI;
			if(time <= 0f)
			{
				// The scene changes only if the selection differs from the current area's warp.
				// Cycling back round to it lets the countdown end with no change.
				if(this.m_nowAreaWarpId != this.m_warpIdList[selectWarpIdListNum])
				{
					Singleton<GlobalDataManager>.I.isEventWarpIdChange = true;
					Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWarpId = this.m_warpIdList[selectWarpIdListNum];
					SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
				}
				// 時間をリセット
				time = 0f;
			}
		}
	}

	// シーンを変更をキャンセルする
	public void CancelChangeOutGame()
	{
		time = 0f;
		if(m_nowAreaWarpId != INVALID_WARP_ID)
		{
			// 同じAreaに戻ってきた場合もある仕様とのことなので、
			// isEventWarpIdChangeは強制的にはリセットはしないでおく
			// warpIdをもとに戻す
			int index = m_warpIdList.IndexOf(m_nowAreaWarpId);
			// IndexOf gives -1 if the current warp is not in the list, and SetParam then returns
			// without changing the display.
			selectWarpIdListNum = index;
			SetParam(index);
		}
	}

	public void OnButton(GameObject btn)
	{
		selectWarpIdListNum++;
		if(selectWarpIdListNum == m_warpIdList.Count)
		{
			selectWarpIdListNum = 0;
		}
		
		SetParam(selectWarpIdListNum);

		// With three or more warps each press restarts the 0.85 s countdown, so the switch comes
		// 0.85 s after the last press. With one warp a press only redraws the display.
		if (m_warpIdList.Count >= 3)
		{
			time = Interval; // TIME RESET
		}
		// ワープポイントが2つの場合
		else if(m_warpIdList.Count == 2)
		{
			Singleton<GlobalDataManager>.I.isEventWarpIdChange = true;
			Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWarpId = m_warpIdList[selectWarpIdListNum];
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
		}
	}

	private void SetParam(int index)
	{
		if(index < 0)
		{
			return;
		}
		// 丸
		if(m_warpIdList.Count > 1)
		{
			for (var i = 0; i < circles.Count; i++)
			{
				circles[i].color = (i == index) ? Color.white : Color.gray;
			}
		}

		// フレーム
		for (var i = 0; i < frames.Count; ++i)
		{
			frames[i].gameObject.SetActive(i == index);
		}
	}
}
