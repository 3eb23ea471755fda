/*
 * Plays a scripted chat-message sequence. ParseAsset reads a text asset line by line, builds one
 * command object per line by reflection, and keeps the message items those commands create under
 * the list root. Setup parses the asset, then starts _OpenImpl. That coroutine waits for layout,
 * fast-forwards the commands already read, enters the next command, and after one second lets
 * Update run. Update advances the current command each frame, lets a mouse click skip it, and
 * calls the completion callback after the last one. Parsing appends to both lists, so Reset must
 * run before Setup is reused.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_ShareHouseMissionMsgList : MonoBehaviour
{
	public static string RecvSeName = "dl_se_house_recv";

	[SerializeField] private UIGridCustom m_Grid;
	[SerializeField] private GameObject m_OriginLeftItem;
	[SerializeField] private GameObject m_OriginRightItem;
	[SerializeField] private GameObject m_OriginReadedMarker;
	[SerializeField] private Transform m_ListRoot;
	[SerializeField] private UIScrollView m_ScrollView;
	[SerializeField] private UIPanel m_ScrollPanel;
	[SerializeField] private UIAnchor m_ScrollAnchor;
	[SerializeField] private UIDragScrollView m_DragScroll;

	/// <summary>
	/// Items are stored in parse order. A command's Instantiate can return null, so this list can
	/// be shorter than m_CommandList, and its index moves separately.
	/// </summary>
	private List<UI_ShareHouseMissionMsgItem> m_ItemList = new List<UI_ShareHouseMissionMsgItem>();
	private List<UI_ShareHouseMissionMsgCommand.CommandBase> m_CommandList = new List<UI_ShareHouseMissionMsgCommand.CommandBase>();
	/// <summary>
	/// Index into m_ItemList. Only NextItem advances it; EnableView, EnableDuringInput and
	/// EbableRead act on the item it points to.
	/// </summary>
	private int m_CurrentItemIndex = 0;
	private int m_CurrentCommandIndex = 0;
	/// <summary>
	/// Update does nothing until _OpenImpl sets this.
	/// </summary>
	private bool m_IsInitialized = false;

	private Coroutine m_AutoScrollCoroutine = null;
	private Coroutine m_OpenCoroutine = null;

	private Action m_OnComplete = null;

	private GameObject m_NonReadMarker = null;

	/// <summary>
	/// True only while SkipCommandInitialize runs. It makes EnableView skip the pop animation and
	/// makes AdjustScrollView jump instead of animating.
	/// </summary>
	private bool m_InitializeSkip = false;

	public GameObject OriginLeftItem { get { return m_OriginLeftItem; } }
	public GameObject OriginRightItem { get { return m_OriginRightItem; } }

	/// <summary>
	/// Destroys every item and the read marker, disables the anchor, and clears the commands and
	/// both indices, so a later Setup starts from an empty list.
	/// </summary>
	public void Reset()
	{
		ClearItemList();
		m_ScrollAnchor.runOnlyOnce = false;
		m_ScrollAnchor.enabled = false;
		m_CommandList.Clear();
		m_CurrentCommandIndex = 0;
		m_CurrentItemIndex = 0;
		m_IsInitialized = false;
	}

	public void Setup(AssetModel asset, bool isCleared, bool isBeforeRead, bool isAfterRead, Action onComplete)
	{
		m_ScrollAnchor.enabled = true;
		m_OnComplete = onComplete;
		ParseAsset(asset, isCleared, isBeforeRead, isAfterRead);
		StopOpen();
		// StopOpen comes first so a repeated Setup never leaves two open coroutines running.
		m_OpenCoroutine = StartCoroutine(_OpenImpl(isBeforeRead, isAfterRead));
	}

	private void StopOpen()
	{
		if (m_OpenCoroutine != null)
		{
			StopCoroutine( m_OpenCoroutine );
			m_OpenCoroutine = null;
		}
	}

	private IEnumerator _OpenImpl(bool isBeforeRead, bool isAfterRead)
	{
		// OnEnableだとBoundsが消えて去っているので、null待ちをタイミングをずらす
		yield return null;
		ResetScrollView();
		// With runOnlyOnce set, the anchor positions the scroll area a single time rather than
		// every frame.
		m_ScrollAnchor.runOnlyOnce = true;
		m_Grid.Reposition();

		yield return null;
		// Runs a frame after Reposition, so any scrolling done by the skipped commands sees the
		// repositioned grid.
		SkipCommandInitialize( isBeforeRead, isAfterRead );
		if ( m_CommandList.Count > m_CurrentCommandIndex )
		{
			m_CommandList[ m_CurrentCommandIndex ].Enter( this );
		}
		// Update stays idle for this second, so clicks cannot skip the entered command yet.
		yield return new WaitForSeconds( 1 );
		m_IsInitialized = true;
		m_OpenCoroutine = null;
	}

	private void ClearItemList()
	{
		for (int i = 0; i < m_ItemList.Count; ++i)
		{
			// DestroyImmediate removes the items at once, so the grid never counts them again.
			DestroyImmediate(m_ItemList[i].gameObject);
		}
		m_ItemList.Clear();

		if (m_NonReadMarker != null)
		{
			DestroyImmediate(m_NonReadMarker);
		}
	}

	private void ResetScrollView()
	{
		Util.ClearPanelScroll(m_ScrollPanel, Vector3.zero);

		m_ScrollView.RestrictWithinBounds(true);
		m_ScrollView.ResetPosition();
	}

	/// <summary>
	/// Each non-blank line has the form "Name,p1,p2". For example, "Foo,a,b" creates the nested
	/// type UI_ShareHouseMissionMsgCommand+Foo, and its ParseParam receives the whole array,
	/// including "Foo". Any exception, such as an unknown name giving a null type, stops parsing
	/// silently. The commands added before it are kept.
	/// </summary>
	private void ParseAsset(AssetModel assetModel, bool isCleared, bool isBeforeRead, bool isAfterRead)
	{
		// With no asset both lists stay empty. Update then always returns at its count check, and
		// onComplete is never invoked.
		if( assetModel == null )
			return;

		TextAsset asset = assetModel.asset as TextAsset;
		string text = asset.text.Clone() as string;
		bool first = false;
		try
		{
			string[] lines = text.Split('\n');
			for (int i = 0; i < lines.Length; ++i)
			{
				string line = lines[i].Trim();
				if (line.Length <= 0)
					continue;

				string[] split = line.Split(',');
				string command = split[0];
				Type type = Type.GetType("UI_ShareHouseMissionMsgCommand+" + command);
				UI_ShareHouseMissionMsgCommand.CommandBase com = Activator.CreateInstance(type) as UI_ShareHouseMissionMsgCommand.CommandBase;
				com.ParseParam(split);

				if (false == first)
				{
					// Holds only when the mission is cleared, the Before part was read and the
					// After part was not. The marker is created at the first After command, and
					// the latch stops further checks. The marker is parented before that command's
					// item, so it precedes the item among the root's children.
					first = isCleared && (isBeforeRead != false && false == isAfterRead) && (com.type == UI_ShareHouseMissionMsgCommand.Type.After);
					if (first)
					{
						m_NonReadMarker = GameObject.Instantiate(m_OriginReadedMarker) as GameObject;
						m_NonReadMarker.transform.SetParent(m_ListRoot, false);
						m_NonReadMarker.SetActive(true);
					}
				}

				// For an uncleared mission, After commands are dropped entirely, so neither an
				// item nor a command is kept.
				bool skip = (false == isCleared) && (com.type == UI_ShareHouseMissionMsgCommand.Type.After);
				if (skip == false)
				{
					UI_ShareHouseMissionMsgItem item = com.Instantiate(this);
					if (item != null)
					{
						InitializeItem(item);
						m_ItemList.Add(item);
					}
					m_CommandList.Add(com);
				}
			}
		}
		catch (System.Exception)
		{
		}
	}

	private void InitializeItem(UI_ShareHouseMissionMsgItem item)
	{
		item.transform.SetParent(m_ListRoot, false);
	}

	/// <summary>
	/// Fast-forwards the leading commands whose type was already read, calling Enter, Skip and
	/// Exit. It stops at the first command that does not qualify. Example: with isBeforeRead true,
	/// isAfterRead false and commands Before, Before, After, idx ends at 2, so the After command is
	/// entered normally.
	/// </summary>
	private void SkipCommandInitialize(bool isBeforeRead, bool isAfterRead)
	{
		m_InitializeSkip = true;
		int idx;
		for( idx = 0 ; idx < m_CommandList.Count ; )
		{
			UI_ShareHouseMissionMsgCommand.CommandBase command = m_CommandList[ idx ];
			bool isEnd = true;
			bool isSkip = false;

			isSkip |= isBeforeRead == true && command.type == UI_ShareHouseMissionMsgCommand.Type.Before;
			isSkip |= isAfterRead  == true && command.type == UI_ShareHouseMissionMsgCommand.Type.After;

			if( isSkip == true )
			{
				command.Enter( this );
				command.Skip();
				isEnd = command.IsEnd();
				if( isEnd == true )
				{
					command.Exit();
				}
			}
			else
			{
				break;
			}
			
			if( isEnd == true )
			{
				// 続きへ
				++idx;
			}
		}
		// Points the update loop at the first command that was not fast-forwarded.
		m_CurrentCommandIndex = idx;
		m_InitializeSkip = false;
	}

	private void Update()
	{
		if( m_IsInitialized == false )
		{
			return;
		}
		if( m_CurrentCommandIndex >= m_CommandList.Count )
		{
			return;
		}

		UI_ShareHouseMissionMsgCommand.CommandBase command = m_CommandList[ m_CurrentCommandIndex ];
		// The && means Skip is called only on a click frame. A successful skip exits the command
		// without updating it that frame.
		bool isSkipping = Input.GetMouseButtonDown(0) && command.Skip();
		if( isSkipping == false )
		{
			command.Update( Time.deltaTime );
			if( command.IsEnd() == false )
			{
				// 継続
				return;
			}
		}

		// Exit runs before the index moves, so each command is exited before the next is entered.
		command.Exit();
		++m_CurrentCommandIndex;

		// 次のが無い場合終了
		if( m_CurrentCommandIndex >= m_CommandList.Count )
		{
			Complete();
			return;
		}

		UI_ShareHouseMissionMsgCommand.CommandBase nextCommand = m_CommandList[ m_CurrentCommandIndex ];
		nextCommand.Enter( this );
	}

	private void Complete()
	{
		if (m_OnComplete != null)
		{
			m_OnComplete();
		}
	}

	// メッセージ表示コマンドによる演出がすべて終了していることは保証しない
	public void EnableView()
	{
		if( m_CurrentItemIndex >= m_ItemList.Count )
		{
			return;
		}

		UI_ShareHouseMissionMsgItem item = m_ItemList[m_CurrentItemIndex];

		// 自動スクロールが必要かどうかと返してくる
		bool isNeedAuto = AdjustScrollView(item.transform);
		// The pop animation is suppressed while old messages are fast-forwarded. It is delayed
		// when a scroll was started.
		item.EnableView(!m_InitializeSkip, isNeedAuto);
	}

	// 画面外に出ているかどうか調べる
	private bool AdjustScrollView(Transform item)
	{
		// 縦スクロール想定なのでy値しか調べない（長すぎるメッセージは考慮しない）
		Bounds itemBounds = NGUIMath.CalculateRelativeWidgetBounds(item, item, true);
		Vector3 itemScale = Vector3.Scale(item.lossyScale, itemBounds.size);

		// ローカル->ワールドするときにピボットずれるので、ずらしておく
		Vector3 itemPosition = item.transform.position + new Vector3( itemScale.x * 0.5f, - itemScale.y * 0.5f );
		itemBounds = new Bounds(itemPosition, itemScale);

		// 表示枠になるclipのbounds用に計算
		Vector4 clipRange = m_ScrollPanel.baseClipRegion;
		Vector3 clipSize = new Vector3(clipRange.z, m_ScrollPanel.baseClipRegion.w);
		clipSize = Vector3.Scale(m_ScrollView.transform.lossyScale, clipSize);
		// The clip window is centred on the scroll view's parent, using the panel's clip size
		// scaled to world units.
		Bounds parentBounds = new Bounds( m_ScrollView.transform.parent.position , clipSize);

		// 中に入っているか調べる
		bool isInside = true;
		isInside &= parentBounds.Contains(itemBounds.min);
		isInside &= parentBounds.Contains(itemBounds.max);
		if( isInside == true )
		{
			return false;
		}

		// 合わせるのに必要な差を調べる
		Vector3 delta = Vector3.zero;
		{
			// 完全に外だと、最終値がピボットのちょうど真上に揃えられる　（≠ヘッダーが真上に来る)
			Vector3 itemTop = itemBounds.center + new Vector3( - itemBounds.extents.x, - itemBounds.extents.y );
			Vector3 clipCenter = parentBounds.center + new Vector3( - parentBounds.extents.x, - parentBounds.extents.y );

			Vector3 itemOffset = m_ScrollView.transform.InverseTransformPoint(itemTop);
			Vector3 clipOffset = m_ScrollView.transform.InverseTransformPoint(clipCenter);

			delta = clipOffset - itemOffset;
			// Only vertical movement is applied, matching the y-only check above.
			delta.x = 0;
			delta.z = 0;
		}

		// 移動
		if( m_InitializeSkip == true )
		{
			// During the initial skip the scroll jumps at once. Otherwise it slides over 0.2
			// seconds, the same delay EnableView gives the animation.
			SetScrollPosition(m_ScrollView.transform.localPosition + delta);
		}
		else
		{
			StopAutoScroll();
			m_AutoScrollCoroutine = StartCoroutine( _AutoScroll( delta, 0.2f ) );
		}

		return true;
	}

	/// <summary>
	/// Dragging is re-enabled here because an interrupted _AutoScroll never reaches its own
	/// restore.
	/// </summary>
	private void StopAutoScroll()
	{
		if( m_AutoScrollCoroutine != null )
		{
			StopCoroutine( m_AutoScrollCoroutine );
			m_AutoScrollCoroutine = null;
			m_DragScroll.enabled = true;
		}
	}

	/// <summary>
	/// Lerps linearly from the current panel position over the given time, with dragging disabled.
	/// The final frame snaps exactly to the end, because the loop stops at a fraction below 1.
	/// </summary>
	private IEnumerator _AutoScroll(Vector3 delta, float time)
	{
		// 自動動作中は触れないようにしておく
		m_ScrollView.DisableSpring();
		m_DragScroll.enabled = false;

		float timer = 0f;
		Vector3 start = m_ScrollPanel.transform.localPosition;
		Vector3 end   = start + delta;

		while(timer < time)
		{
			float rate = timer / time;
			Vector3 pos = Vector3.Lerp(start, end, rate );
			SetScrollPosition(pos);

			timer += Time.deltaTime;
			yield return null;
		}
		yield return null;
		SetScrollPosition(end);

		m_AutoScrollCoroutine = null;
		m_DragScroll.enabled = true;
	}

	private void SetScrollPosition(Vector3 position)
	{
		m_ScrollPanel.transform.localPosition = position;

		// clipOffsetは更新しておかないと表示が追いつかないっぽいので手動
		m_ScrollPanel.clipOffset = new Vector2(0, -m_ScrollView.transform.localPosition.y);
	}

	// 演出中も割り込めるようにする
	public void EnableDuringInput()
	{
		if( m_CurrentItemIndex >= m_ItemList.Count )
		{
			return;
		}

		UI_ShareHouseMissionMsgItem item = m_ItemList[m_CurrentItemIndex];

		// 演出中スルーなのでそのスクロール位置を合わせておくのは必要
		AdjustScrollView(item.transform);

		item.EnableDuringInput();
	}

	public void EbableRead()
	{
		if( m_CurrentItemIndex >= m_ItemList.Count )
		{
			return;
		}

		UI_ShareHouseMissionMsgItem item = m_ItemList[m_CurrentItemIndex];

		item.SetActiveReaded( true );
	}

	/// <summary>
	/// Not bounds-checked; the methods that read m_CurrentItemIndex guard it themselves.
	/// </summary>
	public void NextItem()
	{
		++m_CurrentItemIndex;
	}

	/// <summary>
	/// Stopping the coroutines also restores dragging if an auto-scroll was in progress.
	/// </summary>
	private void OnDisable()
	{
		StopOpen();
		StopAutoScroll();
	}

	private void OnDestroy()
	{
		ClearItemList();
		StopOpen();
		StopAutoScroll();
	}
}
