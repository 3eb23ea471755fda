/*
 * Builds the list of locations for the event the owner has selected, then slides the rows in.
 * OpenImpl creates one row per eventData entry, stacks the rows in the scroll view, and opens each
 * with the owner's location-select handler. The coroutine then pushes the rows off to the right
 * and tweens them back in, one after another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UI_JetTravelLocationSelectView : UI_JetTravelViewBase
{
	// ロケーションアイテムのリスト
	private List<UI_JetTravelLocationListItem> itemList = new List<UI_JetTravelLocationListItem>();
	
	// Scroll
	[SerializeField]
	private UIScrollView m_ScrollView;
	
	// イベント名表示ラベル
	[SerializeField]
	private UILabel m_TitleLabel;
	
	// スケール用ルート
	[SerializeField]
	private Transform m_ScaleRoot;

	public override void Open(UI_JetTravel owner, JetTravelTopModel.Param data)
	{
		base.Open(owner, data);
		OpenImpl();
	}

	private void OpenImpl()
	{
		int i;
		for (i = 0; i < m_Owner.SelectedEvent.eventData.Count; i++)
		{
			// 順番に入れて参照しておく
			JetTravelTopModel.JetTravelLocationInfo loc = m_Owner.SelectedEvent.eventData[i];
			UI_JetTravelLocationListItem listItem = CreateLocationListItem(loc);
			listItem.gameObject.transform.parent = m_ScrollView.transform;
			listItem.gameObject.transform.localScale = Vector3.one;
			// Row i sits at y = -130 * i, giving 0, -130, -260 and so on.
			listItem.gameObject.transform.localPosition = new Vector3(0, -130 * i, 0);
			
			itemList.Add(listItem);
			
			listItem.Open(loc, m_ScrollView, m_Owner.OnButtoneLocationSelect);
		}
		m_ScrollView.ResetPosition();
		StartCoroutine(OpenLocationItems());
	}
	
	// スライドインでの開放演出
	private IEnumerator OpenLocationItems()
	{
		// 再生中の演出を停止
		for (int i = 0; i < itemList.Count; i++)
		{
			// Any running "open" tween is stopped first, then one frame passes before the rows
			// move.
			iTween.StopByName(itemList[i].gameObject, "open");
		}
		yield return null;
		
		// 画面外へ移動
		for (int i = 0; i < itemList.Count; i++)
		{
			// Each row shifts 960 units right, then after another frame is tweened back to local x
			// 0.
			itemList[i].transform.localPosition += Vector3.right * 960;
		}
		yield return null;
		
		// 開放
		for (int i = 0; i < itemList.Count; i++)
		{
			// Rows start 0.1 s apart and each slide lasts 0.2 s, so the third row starts at 0.2 s
			// and lands at 0.4 s.
			float delay = 0.1f * i;
			iTween.MoveTo(itemList[i].gameObject,
				iTween.Hash("name", "open",
					"x", 0,
					"islocal", true,
					"time", 0.2,
			        "delay", delay,
			        "easetype", iTween.EaseType.linear)
				);
		}
	}

	/// <summary>
	/// Locationのリストアイテム生成
	/// </summary>
	/// <param name="data">Data.</param>
	private UI_JetTravelLocationListItem CreateLocationListItem(JetTravelTopModel.JetTravelLocationInfo data)
	{
		// Only instantiates the prefab and returns its component. The caller parents, positions
		// and opens the row.
		GameObject player = (GameObject)Instantiate(Resources.Load("UI/Prefabs/JetTravel/UI_JetTravelLocationItem"));
		UI_JetTravelLocationListItem listItem = player.GetComponent<UI_JetTravelLocationListItem>();

		return listItem;
	}
}
