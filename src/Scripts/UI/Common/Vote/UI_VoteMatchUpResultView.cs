/*
 * Plays the round-result presentation one page at a time. Setup builds a pool of four list items
 * and, for each section, picks the history entry for the requested round. Show and the Next button
 * call NextOnResultNormal, which moves through the current section's match-ups, then the following
 * sections, and calls End after the last. Each page fills the pooled items, and a coroutine waits
 * until every item has reported load completion before revealing them one by one. End, reached
 * after the last page or from Skip, stops the coroutines and fires the end callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 勝敗結果演出ビュー
/// </summary>
public class UI_VoteMatchUpResultView : UI_VoteMatchUpViewBase
{
	/// <summary>
	/// 表示状態
	/// </summary>
	enum State
	{
		ResultNormal = 0,
		ResultSpecific,
	}

	/// <summary>
	/// セクション毎に持つ演出表示状態管理
	/// </summary>
	private class ViewInfo
	{
		/// <summary>
		/// セクション名
		/// </summary>
		public string SectionName;

		/// <summary>
		/// セクションが持つトーナメント情報
		/// </summary>
		public VoteTournamentModel.TournamentInfo Tournament;
	}

	/// <summary>
	/// 対戦結果リストアイテムプレハブパス
	/// </summary>
	const string LIST_ITEM_PREFAB_PATH = "UI/Prefabs/Vote/UI_VoteMatchUpListItem";

	/// <summary>
	/// ページ単位で表示するアイテム数
	/// </summary>
	const int ITEM_NUM_PER_PAGE = 4;

	/// <summary>
	/// 投票結果リストが配置されるルートウィジェット
	/// </summary>
	[SerializeField]
	UIWidget	m_ListRootWidget;

	/// <summary>
	/// ラウンド名ラベル
	/// </summary>
	[SerializeField]
	UILabel		m_RoundLabel;


	/// <summary>
	/// 「一つ前の画面に戻る」ボタンタップイベントデリゲート
	/// </summary>
	Action		m_OnBackButton;

	/// <summary>
	/// 対戦リスト
	/// </summary>
	private List<ViewInfo> m_List;

	/// <summary>
	/// リスト表示アイテムが保持する対戦結果情報リスト
	/// </summary>
	private List<UI_VoteMatchUpListItem> m_MatchUpItemList = new List<UI_VoteMatchUpListItem>();


	/// <summary>
	/// 状態
	/// </summary>
	State m_State;

	/// <summary>
	/// ワークデータ
	/// </summary>
	VoteTournamentWork	m_Work;

	/// <summary>
	/// 終了デリゲート
	/// </summary>
	Action	m_OnEnd;

	/// <summary>
	/// 一つのアイテム毎に表示される間隔
	/// </summary>
	[SerializeField]
	float m_WaitTimePerItem = 0.1f;

	/// <summary>
	/// 表示対象リスト開始インデックス
	/// </summary>
	int m_StartIndex;

	/// <summary>
	/// 表示予定数
	/// </summary>
	int	m_VisibleCount;

	/// <summary>
	/// 現在表示セクションインデックス
	/// </summary>
	int m_SectionIndex;


	static readonly Vector3 VectorOne = Vector3.one;

	/// <summary>
	/// リストアイテム読み込み完了待機数
	/// </summary>
	int m_LoadWaitCount = 0;


	/// <summary>
	/// 各種コールバック設定
	/// </summary>
	/// <param name="onEnd"></param>
	/// <param name="onSkip"></param>
	public void SetDelegates(Action onEnd, Action onSkip)
	{
		// Only the end callback is stored.
		m_OnEnd = onEnd;
	}


	/// <summary>
	/// Reads m_Work.MasterData, so m_Work must be assigned first. Each call adds count new items to
	/// the pool, each one hidden under this transform.
	/// </summary>
	public void CreateListItems(int count)
	{
		for(int i = 0; i < count; ++i)
		{
			GameObject go = (GameObject)Instantiate(Resources.Load(LIST_ITEM_PREFAB_PATH));
			go.transform.SetParent(this.transform);

			UI_VoteMatchUpListItem item = go.GetComponent<UI_VoteMatchUpListItem>();

			m_MatchUpItemList.Add(item);
			item.Setup();

			if(m_Work.MasterData.IsAssetPathValid)
			{
				// The reveal animation clip is loaded for an item only when the master data
				// reports a valid asset path.
				item.SetRootInAnimation(Singleton<ResourceManager>.I.Load(m_Work.MasterData.ListAnimationAssetPath) as AnimationClip);
			}

			go.SetActive(false);
		}
	}

	private void CleanUpListItems()
	{
		for(int i = 0; i < m_MatchUpItemList.Count; ++i)
		{
			// Passing false keeps the local values while items move back from the list root to
			// this object, and each item is hidden until the next page reveals it.
			m_MatchUpItemList[i].transform.SetParent(this.transform, false);
			m_MatchUpItemList[i].gameObject.SetActive(false);
		}
	}

	private void DestroyListItems()
	{
		for(int i = 0; i < m_MatchUpItemList.Count; ++i)
		{
			Destroy(m_MatchUpItemList[i]);
		}
		m_MatchUpItemList.Clear();
	}



	#region Public Method

	/// <summary>
	/// ビュー再セットアップ
	/// </summary>
	/// <param name="work"></param>
	/// <param name="round"></param>
	public void Setup(VoteTournamentWork work, int round)
	{
		m_Work = work;

		// These reset the paging so the first Show starts with section 0. A visible count of 0
		// means the first advance adds nothing to the start index.
		m_SectionIndex = 0;
		m_StartIndex = 0;
		m_VisibleCount = 0;

		SetupResultNormal(round);
	}

	/// <summary>
	/// 表示開始
	/// </summary>
	public override void Show()
	{
		gameObject.SetActive(true);

		Next();
	}

	/// <summary>
	/// メニュー消去
	/// </summary>
	public override void Hide()
	{
		gameObject.SetActive(false);
	}

	#endregion Public Method



	/// <summary>
	/// 通常投票結果演出用のデータを構築
	/// </summary>
	void SetupResultNormal(int round)
	{
		// The pool is exactly one page, which SetupMatchUpList depends on because it indexes items
		// 0 to count-1.
		CreateListItems(ITEM_NUM_PER_PAGE);

		m_List = new List<ViewInfo>(m_Work.MasterData.sectionList.Count);

		for(int i = 0; i < m_Work.MasterData.sectionList.Count; ++i)
		{
			// Tournament is the section's history entry whose round equals the requested round;
			// the list keeps the same order as sectionList.
			m_List.Add(new ViewInfo()
			{
				SectionName = m_Work.MasterData.sectionList[i].sectionName,
				Tournament = m_Work.MasterData.sectionList[i].historyList.Find((h) => { return h.round == round; }),
			});
		}
	}

	/// <summary>
	/// 対戦カードリストセット
	/// </summary>
	/// <param name="sectionIndex"></param>
	/// <param name="startIndex"></param>
	/// <param name="count"></param>
	void SetupMatchUpList(int sectionIndex, int startIndex, int count)
	{
		// 隠して

		m_ListRootWidget.gameObject.SetActive(false);

		// 一旦片付け

		CleanUpListItems();

		// アンカー位置から上下それぞれmargin分だけ余白を空けて配置してみる


		Vector3 localPos = new Vector3(0f, m_ListRootWidget.height * 0.5f, 0f);

		// ロード完了で減算してくので事前に件数を保存しておく
		m_LoadWaitCount = count;


		// m_LoadWaitCount was set before any Refresh call, so an OnLoadEnd callback that arrives
		// during Refresh still decrements a correct count.
		for(int i = 0; i < count; ++i)
		{
			// リストアイテム作って、設定してから今保持してるリストの一番下に配置する方式で用意

			UI_VoteMatchUpListItem item = m_MatchUpItemList[i];

			int realIndex = i + startIndex;

			List<VoteTournamentModel.MatchUpCharaInfo> itemInfoList = m_List[sectionIndex].Tournament.matchUpInfoList[realIndex].matchUpCharaInfoList;
			List<UI_VoteMatchUpListItem.ViewData>  wrapUpVoteData = new List<UI_VoteMatchUpListItem.ViewData>(itemInfoList.Count);

			for(int j = 0; j < itemInfoList.Count; ++j)
			{
				wrapUpVoteData.Add(new UI_VoteMatchUpListItem.ViewData()
				{
					card = m_Work.MasterData.sectionList[sectionIndex].FindEntryChracter(itemInfoList[j].no),
					votes = itemInfoList[j].votes,
					isWin = itemInfoList[j].IsWin,
				});
			}

			// Refresh receives the converted card, vote and win data, plus OnLoadEnd as its
			// completion callback.
			item.Refresh(wrapUpVoteData, true, 0, OnLoadEnd);

			// マージンに対してオフセットを設定

			Vector2 margin = item.GetMargin();

			float up = margin.y, half = item.GetSize().y * 0.5f;

			// Items are stacked from the top edge of the root down. The cursor moves by the margin
			// plus half the item height, the item is centred there, and the cursor then moves by
			// the same amount again. With a root height of 400, an item height of 80 and a margin
			// of 10, the first centre is at 150 and the second at 50.
			localPos.y -= (up + half);

			GameObject inst = item.gameObject;
		
			inst.transform.SetParent(m_ListRootWidget.transform, false);
			// Subtracting the item's own centre offset makes its visual centre land on the cursor.
			inst.transform.localPosition = localPos - item.GetCenter();
			// SetParent with false keeps the local values, so the scale is set to one here.
			inst.transform.localScale = VectorOne;

			localPos.y -= (half + up);
		}

		m_SectionIndex = sectionIndex;

		// Only the root is shown again. The items stay inactive until the reveal coroutine turns
		// them on.
		m_ListRootWidget.gameObject.SetActive(true);
	}

	/// <summary>
	/// 次へ(通常投票結果演出)
	/// </summary>
	void NextOnResultNormal()
	{
		// Traced for a section with six match-ups: the first call shows items 0 to 3, and the
		// second starts at 4 and shows min(4, 2) = 2. The third call reaches 6 and moves to the
		// next section.
		m_StartIndex += m_VisibleCount;

		// 現在のセクションを表示し終えたら次のセクションへ

		if(m_StartIndex >= m_List[m_SectionIndex].Tournament.matchUpInfoList.Count)
		{
			++m_SectionIndex;

			m_StartIndex = 0;
			m_VisibleCount = 0;

			// 演出終了チェック

			if(m_SectionIndex >= m_List.Count)
			{
				// Past the last section the presentation ends without building a page.
				End();
				return;
			}
		}

		// 表示最大数と残りアイテム数を比較し、残りが最大表示数より小さい場合残りアイテムだけを表示
		m_VisibleCount = Mathf.Min(ITEM_NUM_PER_PAGE, m_List[m_SectionIndex].Tournament.matchUpInfoList.Count - m_StartIndex);

		// ラウンド名設定

		m_RoundLabel.text = string.Format("{0}{1}", m_List[m_SectionIndex].SectionName, m_List[m_SectionIndex].Tournament.roundName);

		SetupMatchUpList(m_SectionIndex, m_StartIndex, m_VisibleCount);

		// Next has already stopped any earlier reveal, so only this page's coroutine runs.
		StartCoroutine(ExecResultNormalStaging());
	}


	IEnumerator ExecResultNormalStaging()
	{
		// ロード完了を待つ
		while(m_LoadWaitCount > 0)
		{
			yield return null;
		}

		// ロード完了してからオープンアニメーションを再生する

		for(int i = 0; i < m_MatchUpItemList.Count && i < m_VisibleCount; ++i)
		{
			// The delay comes before every item, including the first, so four items at 0.1 seconds
			// finish 0.4 seconds after loading completes.
			yield return new WaitForSeconds(m_WaitTimePerItem);

			m_MatchUpItemList[i].gameObject.SetActive(true);
			m_MatchUpItemList[i].PlayRootInAnimation(null, true);
		}

	}


	void OnLoadEnd()
	{
		// Each list item calls this once when it finishes loading; ExecResultNormalStaging waits
		// for the count to reach zero.
		--m_LoadWaitCount;
	}


	#region GUI Event Method

	void OnButton(GameObject go)
	{
		// Buttons are matched by GameObject name; unknown names are ignored.
		switch(go.name)
		{
			// スキップ
			case "ButtonSkip":
				End();
				break;

			// 次へ
			case "ButtonNext":
				Next();
				break;
		}
	}

	#endregion GUI Event Method


	void Next()
	{
		// Stopping the earlier reveal first keeps it from turning on items that are about to be
		// cleaned up and refilled.
		StopAllCoroutines();

		NextOnResultNormal();
	}
	

	public void End()
	{
		// Stops any running reveal before handing control back through the end callback.
		StopAllCoroutines();

		Util.SafeInvoke(m_OnEnd);
	}

	private void OnDestroy()
	{
		// Clears the pooled item list when this view is destroyed.
		DestroyListItems();
	}
}
