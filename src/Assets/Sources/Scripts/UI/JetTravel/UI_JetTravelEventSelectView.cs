/*
 * Builds and drives the event selection carousel: on open it creates one card per event group,
 * ordered so the event already selected by the owner comes first, then fades the cards in. Each
 * frame it shrinks and darkens the cards by their horizontal distance from world x = 0. It treats
 * the nearest card as the current event and draws that card and its two ring neighbours above the
 * others. The counter label maps the carousel slot back to the original group order through
 * indexOffset. Closing fades everything out before control passes to the base view.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_JetTravelEventSelectView : UI_JetTravelViewBase
{
	//=========================================================================
	//	パブリック変数
	//=========================================================================

	//=========================================================================
	//	プライベート変数
	//=========================================================================
	[SerializeField]
	private UIScrollView	m_ScrollView;		// Scrollview
	[SerializeField]
	private Transform		m_ItemRoot;			// アイテムの親
	[SerializeField]
	private UILabel			m_EventNameLabel;	// 名前
	[SerializeField]
	private UILabel			m_EventMaxNumLabel;	// イベント数
	[SerializeField]
	private UILabel			m_EventCurrentNumLabel;// 現在何番目か
	[SerializeField]
	private UIWrapContent	m_WrapContents;

	[SerializeField]
	private UISprite		m_TitleBG;			//	タイトルBG
	[SerializeField]
	private UISprite		m_EventNumBG;		//	イベント数表示BG	

	[SerializeField]
	private Transform		m_NothingRoot;

	/// <summary>
	/// Position in groupData of the event shown first; itemList[i] holds groupData[(indexOffset +
	/// i) % count].
	/// </summary>
	private int indexOffset = 0;

	//アイテムリスト
	List<UI_JetTravelEventListItem> itemList = new List<UI_JetTravelEventListItem>( 0 );

	//=========================================================================
	//	関数
	//=========================================================================
	//-------------------------------------------------------------------------
	//	初期化
	//-------------------------------------------------------------------------
	public override void Open( UI_JetTravel owner, JetTravelTopModel.Param data )
	{
		base.Open( owner, data );

		OpenImple();
	}

	//-------------------------------------------------------------------------
	//	Close
	//-------------------------------------------------------------------------
	public override void Close( System.Action oncomplete )
	{
		System.Action<float> onvalue = 
			delegate( float val )
			{
				SetEventListItemAlpha( val );
			};
		System.Action oncompletefade = delegate
			{
				// The base close runs only when the 0.1 second fade-out has finished, so the cards
				// stay visible while they fade.
				base.Close( oncomplete );
			};

		//	フェード
		iTween.ValueTo( gameObject,
						iTween.Hash( 
						"from", 1f,
						"to", 0f,
						"time", 0.1f,
						"onupdate", onvalue,
						"oncomplete", oncompletefade) );
	}

	//-------------------------------------------------------------------------
	//	リストアイテム生成
	//-------------------------------------------------------------------------
	public void OpenImple()
	{
		// With no groups, the title and counter backgrounds are hidden, a placeholder is shown,
		// and no cards are created.
		if( m_TopData.groupData.Count > 0 )
		{
			m_EventNumBG.gameObject.SetActive( true );
			m_TitleBG.gameObject.SetActive( true );
			m_NothingRoot.gameObject.SetActive( false );
		}
		else
		{
			m_EventNumBG.gameObject.SetActive( false );
			m_TitleBG.gameObject.SetActive( false );
			m_NothingRoot.gameObject.SetActive( true );
			//nothing
			return;
		}

		// Reset so the order falls back to the data order when no event is selected or none
		// matches by name.
		indexOffset = 0;

		//表示するイベントを取得
		for( int i=0; i<m_TopData.groupData.Count; i++ )
		{
			var info = m_TopData.groupData[i];
			//選択中のイベントの場合
			if (  m_Owner.SelectedEvent != null && 
				  info.name == m_Owner.SelectedEvent.name )
			{
				//一番最初にくるアイテムを選択アイテムの位置に挿入
				indexOffset = i;
				break;
			}
		}

		for(int i = 0; i < m_TopData.groupData.Count; i++)
		{
			int index = indexOffset + i;
			if( index >= m_TopData.groupData.Count) 
			{
				// Wraps around: with 5 groups and indexOffset 3, cards are created for indices 3,
				// 4, 0, 1, 2.
				index -= m_TopData.groupData.Count;
			}

			var data = m_TopData.groupData[index];

			//イベントアイテムリスト
			UI_JetTravelEventListItem scriptEventListItem
					= CreateEventListItem( data );

			scriptEventListItem.gameObject.transform.parent = m_ItemRoot;
			scriptEventListItem.gameObject.transform.localScale = Vector3.one;

			itemList.Add( scriptEventListItem );

			// Taps on a card go straight to the owner's selection handler with that card's event.
			scriptEventListItem.Open(data, m_ScrollView, m_Owner.OnButtonEventSelect);
		}

		//アイテム数を更新
		m_EventMaxNumLabel.text = m_TopData.groupData.Count.ToString();

		//アルファをあげて表示
		SetEventListItemAlpha( 0f );
		System.Action<float> onvalue = 
			delegate( float val )
			{
				SetEventListItemAlpha( val );
			};
		System.Action oncomplete = delegate
			{
				// The completion sets exactly 1 after the 0.1 second tween that starts from the
				// zero alpha set above.
				SetEventListItemAlpha( 1f );
			};
		iTween.ValueTo( 
			gameObject, iTween.Hash( "from", 0f, "to", 1f, "time", 0.1f,
									 "onupdate", onvalue, "oncomplete", oncomplete) );
	}

	//アイテムのアルファをすべて変更する
	private void SetEventListItemAlpha( float alpha )
	{
		for( int i = 0; i < itemList.Count; i++ )
		{
			itemList[i].SetAlpha( alpha );
		}

		// The title and counter backgrounds fade together with the cards.
		m_TitleBG.color = new Color(1f, 1f, 1f, alpha);
		m_EventNumBG.color = new Color(1f, 1f, 1f, alpha);
	}

	//アイテムリスト作成
	private UI_JetTravelEventListItem CreateEventListItem(JetTravelTopModel.JetTravelEventInfo data)
	{
		GameObject goItem = (GameObject)GameObject.Instantiate(
			Resources.Load("UI/Prefabs/JetTravel/UI_JetTravelEventLIstItem"));

		UI_JetTravelEventListItem scriptItem =
			goItem.GetComponent<UI_JetTravelEventListItem>();

		return scriptItem;
	}

	//-------------------------------------------------------------------------
	//	毎フレーム更新
	//-------------------------------------------------------------------------
	public void LateUpdate()
	{
		if( itemList == null || itemList.Count <= 0 )
		{
			return;
		}

		// Only cards nearer than 100 units can become the center. The smallest distance wins, and
		// on a tie the earlier card keeps the center because the test is strict.
		float posmin = 100f;

		int centerIndex = -1;	//センター指定中

		//拡大
		for( int i=0; i<itemList.Count; i++ )
		{
			var item = itemList[i];

			if( item.gameObject.activeSelf == false )
			{
				continue;
			}

			// Distance is the absolute world x, so the carousel's center is at world x = 0.
			float pos = Mathf.Abs(item.gameObject.transform.position.x);

			Vector3 scale;
			if( pos > 0 )
			{
				// Scale falls linearly with distance: at 0.6 a card is drawn at 0.8 size, and at 3
				// units its size reaches zero.
				scale = new Vector3( 1f - 1f*pos/3f, 1f - 1f*pos/3f, 1f );
			}
			else
			{
				scale = Vector3.one;
			}
			item.gameObject.transform.localScale = scale;
			// Every active card gets the base depth 10 here; the center card and its neighbours
			// are raised after the loop.
			item.SetPanelDepth( 10 );

			if( pos < posmin )
			{
				centerIndex = i;
				posmin = pos;
			}

			if( pos == 0 )
			{
				item.SetFadeAlpha( 0f );
			}
			else
			{
				// The raw distance is passed as the darkening amount and the card clamps it to
				// 0..1, so cards one unit or more away are fully dark.
				item.SetFadeAlpha( pos );
			}
		}

		itemList[centerIndex].SetPanelDepth( 12 );
			m_EventNameLabel.text =itemList[centerIndex].GetEventName();
			// Converts the slot back to the data position: with 5 groups, indexOffset 3 and
			// centerIndex 3, the 6 wraps to 1, and the label shows 2.
			int number =  centerIndex + indexOffset;
			if( number >= m_TopData.groupData.Count ) {
				number -= m_TopData.groupData.Count;
			}
			m_EventCurrentNumLabel.text = (number + 1).ToString();

		//奥を見えなくする
		int backIndex = centerIndex + 1;
		// Neighbours wrap at the list ends, so when the last card is centered, the first card is
		// raised as its neighbour on this side.
		if( backIndex >= itemList.Count )
		{
			backIndex = 0;
		}
		itemList[backIndex].SetPanelDepth( 11 );

		//奥を見えなくする
		int frontIndex = centerIndex - 1;
		// When the first card is centered, the last card is its other neighbour, so both sides sit
		// at depth 11, between the center (12) and the rest (10).
		if( frontIndex < 0 )
		{
			frontIndex = itemList.Count-1;
		}
		itemList[frontIndex].SetPanelDepth( 11 );
	}


	//-------------------------------------------------------------------------
	//	ボタンを押したとき
	//-------------------------------------------------------------------------
	public void OnButton(GameObject button)
	{
		switch( button.name )
		{
		case "Help Button":
			// Opens the help page, whose address is the application host followed by the model's
			// help path.
			Singleton<NotificationManager>.I.Open( NetworkManager.APP_HOST + m_TopData.helpLink, null );
			break;
		}
	}

}
