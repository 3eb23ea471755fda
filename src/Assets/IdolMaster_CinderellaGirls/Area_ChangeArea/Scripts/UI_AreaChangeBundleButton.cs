/*
 * Cycles a selection through the areas reachable on the current route and then switches the scene
 * to the chosen area. Setup finds the indicator circles, frame sprites and label by child path,
 * builds the route, and highlights the current area. Each OnButton press advances the selection
 * cyclically. With two areas the change happens at once; with three or more, Update counts down
 * Interval seconds, and each new press restarts the countdown. CancelChangeOutGame moves the
 * selection back to the current area, which stops a pending countdown from firing.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 実装方法は、UI_AreaLocationButtonと似ている
/// </summary>
public class UI_AreaChangeBundleButton : MonoBehaviour
{
	/// <summary>
	/// Seconds to wait after the last press before changing area; used only when the route has
	/// three or more areas.
	/// </summary>
	private const float Interval = 0.85f;

	/// <summary>
	/// なみ
	/// </summary>
	private List<UISprite> circles = new List<UISprite>();
	/// <summary>
	/// エリア画像
	/// </summary>
	private List<UISprite> frames = new List<UISprite>();
	private UILabel label;
	/// <summary>
	/// エリアルートにしたがってプレイ可能なエリア。
	/// </summary>
	private List<AreaModel.Param> areaParams = new List<AreaModel.Param>();

	/// <summary>
	/// Remaining countdown seconds; 0 means no change is pending.
	/// </summary>
	private float time;
	private int nowAreaId;
	private int nowAreaIndex;


	public void CleanUp()
	{
		this.areaParams.Clear();
	}



	/// <summary>
	/// Starts at the first area, follows the area whose Appear equals the current areaId, and stops
	/// after the first area without its clear flag, which is still included. For example, with A
	/// and B cleared and C not, the result is [A, B, C].
	/// </summary>
	private List<AreaModel.Param> FindByAppear(AreaModel.Param area)
	{
		area = area.GetFirstArea();

		var _areaList = new List<AreaModel.Param>();

		while (area != null)
		{
			_areaList.Add(area);

			if (!area.hasAreaCleard)
			{
				// エリアクリアフラグが立つまで進む
				break;
			}

			area = Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Find(a => a.Appear == area.areaId);
		}

		return _areaList;
	}

	private List<UISprite> FindCircles()
	{
		// Collects Circle1, Circle2 and onward until a child or its UISprite is missing, so
		// numbering must be contiguous from 1; FindFrames does the same for frames.
		var cnt = 1;
		var temps = new List<UISprite>();

		while (true)
		{
			var temp = transform.FindChild("Circles/Circle" + cnt);
			if (temp == null) { break; }

			var circle = temp.GetComponent<UISprite>();
			if (circle == null) { break; }

			temps.Add(circle);

			cnt++;
		}

		return temps;
	}

	private List<UISprite> FindFrames()
	{
		var cnt = 1;
		var temps = new List<UISprite>();

		while (true)
		{
			var temp = transform.FindChild("BG/Frame" + cnt);
			if (temp == null) { break; }

			var frame = temp.GetComponent<UISprite>();
			if (frame == null) { break; }

			temps.Add(frame);

			cnt++;
		}

		return temps;
	}

	private UILabel FindLabel()
	{
		var label = transform.FindChild("BG/Label");

		if (label != null)
		{
			return label.GetComponent<UILabel>();
		}

		return null;
	}



	public void Setup()
	{
		this.circles = FindCircles();
		this.frames = FindFrames();
		this.label = FindLabel();
		this.areaParams = FindByAppear(Singleton<GlobalDataManager>.I.m_CurrentArea);

		// With fewer than two areas the prefab's circles and frames are left as they are and
		// nothing is selected.
		if (this.areaParams.Count < 2) { return; }

		for (var i = 0; i < this.circles.Count; i++)
		{
			// Shows only as many circles as there are route areas.
			this.circles[i].gameObject.SetActive(i < this.areaParams.Count);
		}

		// IndexOf returns -1 if the current area is not in the route; SetParam ignores negative
		// indexes.
		nowAreaIndex = this.areaParams.IndexOf(Singleton<GlobalDataManager>.I.m_CurrentArea);
		SetParam(nowAreaIndex);
	}


	protected void Start()
	{
		this.time = 0f;
	}

	protected void Update()
	{
		// Counts down with UI delta time only while a change is pending and the selection differs
		// from the current area.
		if (0f < time && nowAreaId != Singleton<GlobalDataManager>.I.m_CurrentArea.areaId)
		{
			time -= Singleton<TimeManager>.I.DeltaTimeUI;

			if (time <= 0f)
			{
				Singleton<GlobalDataManager>.I.m_ChangeAreaId = nowAreaId;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
				// Setting time to zero makes the change fire only once.
				time = 0f;
			}
		}
	}

	/// <summary>
	/// このウィジェットが出現している最中にエリア変更がキャンセルされたとき
	/// </summary>
	public void CancelChangeOutGame()
	{
		nowAreaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
		nowAreaIndex = this.areaParams.IndexOf(Singleton<GlobalDataManager>.I.m_CurrentArea);
		SetParam(nowAreaIndex);
	}


	public void OnButton(GameObject btn)
	{
		// Wraps at the end. For example, with 3 areas, index 2 becomes 3, which equals the count,
		// so it resets to 0.
		this.nowAreaIndex++;
		if (this.areaParams.Count == this.nowAreaIndex)
		{
			this.nowAreaIndex = 0;
		}

		SetParam(nowAreaIndex);

		if (3 <= this.areaParams.Count)
		{
			this.time = UI_AreaChangeBundleButton.Interval;
        }
        else if (2 == this.areaParams.Count)
        {
            Singleton<GlobalDataManager>.I.m_ChangeAreaId = nowAreaId;
            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
        }
    }


	private void SetParam(int index)
	{
		if (index < 0) { return; }

		for (var i = 0; i < circles.Count; i++)
		{
			// The selected circle is white and the others gray; only the frame at the selected
			// index is shown.
			circles[i].color = i != index ? Color.gray : Color.white;
		}

		for (var i = 0; i < frames.Count; i++)
		{
			frames[i].gameObject.SetActive(i == index);
		}

		var _ = this.areaParams[index];

		if (label != null)
		{
			label.text = _.name;
		}

		// The selected areaId is what Update and OnButton pass as m_ChangeAreaId.
		this.nowAreaId = _.areaId;
	}


}
