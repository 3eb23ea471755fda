/*
 * Lets the player cycle through a chain of linked areas and jump to the chosen one. Setup builds
 * the chain with FindByAppear, lights one circle per entry and selects the current area. Each
 * OnButton tap advances the selection cyclically through SetParam, which recolours the circles and
 * sets the label and nowAreaId. With two entries the tap changes scene at once. With three or
 * more, Update changes scene 0.85 seconds after the last tap, and CancelChangeOutGame snaps the
 * selection back to the current area.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エリア切り替え用ボタン
/// </summary>
public class UI_AreaChangeButton : MonoBehaviour
{
	private const float Interval = 0.85f;

	[SerializeField]
	private List<UISprite> circles = new List<UISprite>();

	[SerializeField]
	private UILabel label;

	private float time;

	[SerializeField]	//開発用
	private List<AreaModel.Param> areaParams;
	private int nowAreaId;
	private int nowAreaIndex;
	

	/// <summary>
	/// 後始末
	/// </summary>
	public void CleanUp()
	{
		areaParams.Clear();
	}

	//出現元のエリアをたどる
	private List<AreaModel.Param> FindByAppear(AreaModel.Param area)
	{
		//エッジのエリアを探す
		area = area.GetFirstArea();

		//出現するエリアを列挙
		var areaParam = new List<AreaModel.Param>();
		// Walks forward through areas whose Appear matches the previous areaId. The first
		// uncleared area is included but ends the walk; for example, a cleared A followed by an
		// uncleared B gives [A, B].
		while (area != null)
		{
			areaParam.Add(area);

			//出現先がないか、出現先のエリアが未クリアの時点で終了
			if (!area.hasAreaCleard)
			{
				break;
			}

			//次のエリアを検索
			area = Singleton<GlobalDataManager>.I.m_CurrentWorld.areas.Find(a => a.Appear == area.areaId);
		}
		return areaParam;
	}

	/// <summary>
	/// セットアップ
	/// </summary>
	public void Setup()
	{
		//同じエリアでの移動候補を探す
		areaParams = FindByAppear(Singleton<GlobalDataManager>.I.m_CurrentArea);

		if (areaParams.Count < 2)
		{
			//切り替えの必要がないので処理を終了
			return;
		}

		//サークルを生成
		for (var i = 0;i < circles.Count;i++)
		{
			circles[i].gameObject.SetActive(i < areaParams.Count);
		}

		//現在のエリアを参照
		nowAreaIndex = areaParams.IndexOf(Singleton<GlobalDataManager>.I.m_CurrentArea);
		// IndexOf gives -1 when the current area is not in the chain, and SetParam then returns
		// without changing anything.
		SetParam(nowAreaIndex);
	}

	/// <summary>
	/// 最初の更新処理の直前に呼ばれるメソッド
	/// </summary>
	private void Start()
	{
		time = 0f;
	}

	private void Update()
	{
		// Each tap resets time to Interval. If the selection is cycled back to the current area,
		// the countdown pauses until another tap.
		if (time > 0f && nowAreaId != Singleton<GlobalDataManager>.I.m_CurrentArea.areaId)
		{
			//時間経過処理
			time -= Singleton<TimeManager>.I.DeltaTimeUI;
			if (time <= 0f)
			{
				//一定時間を超えたのでシーン遷移
				Singleton<GlobalDataManager>.I.m_ChangeAreaId = nowAreaId;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
				time = 0f;
			}
		}
	}

	/// <summary>
	/// 遷移キャンセル
	/// </summary>
	public void CancelChangeOutGame()
	{
		nowAreaId = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
		nowAreaIndex = areaParams.IndexOf(Singleton<GlobalDataManager>.I.m_CurrentArea);

		SetParam(nowAreaIndex);
	}

	private void OnButton(GameObject btn)
	{
		//次のパラメーターを取得
		nowAreaIndex++;
		if (nowAreaIndex == areaParams.Count)
		{
			nowAreaIndex = 0;
		}
		SetParam(nowAreaIndex);

		if (areaParams.Count >= 3)
		{
			//切り替えることが多いので他の遷移とは特殊処理 
			time = Interval;
		}
		else if (areaParams.Count == 2)
		{
			//他の遷移はタップ後に遷移処理
			Singleton<GlobalDataManager>.I.m_ChangeAreaId = nowAreaId;
			SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
		}
	}

	/// <summary>
	/// 次のエリアをセットする
	/// </summary>
	private void SetParam(int index)
	{
		if (index < 0)
		{
			return;
		}

		//サークルの色を変更する
		for (var i = 0;i < circles.Count;i++)
		{
			circles[i].color = i != index ? Color.gray : Color.white;
		}

		//ラベルを更新する
		var param = areaParams[index];
		label.text = param.name;

		//Id
		nowAreaId = param.areaId;
	}
}
