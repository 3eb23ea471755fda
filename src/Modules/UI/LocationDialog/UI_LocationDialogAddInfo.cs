/*
 * Builds the reward section of a location dialog as a grid of cloned icons inside a scroll panel.
 * Setup sets the description and destroys icons from the previous call. For each non-null item it
 * clones a template, places the clone by index, toggles its achieved and cleared marks, writes the
 * level and attaches a reward icon loaded from resources. IconClear destroys everything created,
 * both on the next Setup and on destruction.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ロケーションダイアログの報酬情報
/// </summary>
public class UI_LocationDialogAddInfo : MonoBehaviour
{
	//リストパネル
	[SerializeField] private UIPanel m_ListPanel;

	// アイコン表示オフセット
	[SerializeField] private int m_offsetX;
	[SerializeField] private int m_offsetY;

	//一行の最大表示数
	[SerializeField] private int m_maxIconNum;

	[SerializeField] private Color m_iconTextColor;

	//インスタンス化する元
	[SerializeField] private GameObject	m_ObjIconOriginal;

	//説明文
	[SerializeField] private UILabel	m_LabelDesc;

	//プレゼントアイコンのスケール
	[SerializeField] private float m_presentScale = 1.2f;

	// 2行あったらスクロール式にする
	[SerializeField] private int m_maxLine = 2;

	//生成済みのアイコンのリスト
	private List< GameObject >			m_baseIconList		= new List< GameObject >();
	/// <summary>
	/// Holds the reward icons parented under the clones in m_baseIconList; IconClear destroys both
	/// lists.
	/// </summary>
	private List< UI_TownMissionIcon >	m_missionIconList	= new List< UI_TownMissionIcon >();

	private void OnDestroy()
	{
		IconClear();
	}

	public void Setup( LocationDialogParam.AdditionalInfo param )
	{
		//説明文
		if ( m_LabelDesc != null)
		{
			m_LabelDesc.text = param.description;
		}
	

		//古いアイコンの削除
		IconClear();

		//アイコンの生成
		if ( m_ObjIconOriginal != null )
		{
			Vector3 baseLocalPos = m_ObjIconOriginal.transform.localPosition;
			for(int iterIcon = 0; iterIcon < param.items.Count; iterIcon++)
			{
				LocationDialogParam.ItemInfo tempItem = param.items [iterIcon];
				if( tempItem == null)
				{
					continue;
				}

				//現在のリストの要素数から座標を決定する。
				int posNum = m_baseIconList.Count;

				//複製インスタンス化
				GameObject cloneObj = Instantiate( m_ObjIconOriginal ) as GameObject;
				cloneObj.SetActive( true );
				// The clone is placed under the panel rather than the template's parent, so it
				// sits in the scrolled area.
				cloneObj.transform.parent = m_ListPanel.cachedTransform;
				// Skipped null items take no slot, so positions stay packed, and m_maxIconNum must
				// be above zero for the modulo. With m_maxIconNum 4, the sixth icon (posNum 5)
				// lands one m_offsetX right of the template and one m_offsetY below it.
				float iconLocalPosX = baseLocalPos.x + posNum % m_maxIconNum * m_offsetX;
				float iconLocalPosY = baseLocalPos.y - posNum / m_maxIconNum * m_offsetY;

				cloneObj.transform.localPosition = new Vector3( iconLocalPosX, iconLocalPosY, 0 );
				cloneObj.transform.localScale = Vector3.one;

				//生成済みリストに追加
				m_baseIconList.Add( cloneObj );


				//解放済みチェック
				Transform spriteAchieve = cloneObj.transform.FindChild( "Sprite Achieve" );
				// Child names must match the template exactly; a missing child leaves that part
				// unchanged.
				if ( spriteAchieve != null )
				{
					spriteAchieve.gameObject.SetActive( tempItem.IsAchieved() );
				}

				//クリア済みチェック
				Transform spriteClear = cloneObj.transform.FindChild( "Sprite Clear" );
				if ( spriteClear != null )
				{
					spriteClear.gameObject.SetActive( tempItem.IsCleared() );
				}


				//レベル表記の処理
				Transform transLabel = cloneObj.transform.FindChild( "Label Level" );
				if ( transLabel != null )
				{
					UILabel labelMission = transLabel.GetComponent<UILabel>();
					if ( labelMission != null )
					{
						labelMission.text = tempItem.level;
					}
				}


				//プレゼントアイコンの生成
				GameObject presentIcon = Instantiate(Resources.Load("UI/Prefabs/UI_TownMissionIcon")) as GameObject;
				// The reward icon is parented under the clone so it moves and is destroyed with
				// it. Its scale of m_presentScale is relative to the clone.
				presentIcon.transform.parent = cloneObj.transform;
				presentIcon.transform.localPosition = Vector3.zero;
				presentIcon.transform.localScale = Vector3.one * m_presentScale;

				Util.SetLayerInChildren( presentIcon.transform, "SystemGUI" );
				
				UI_TownMissionIcon missionIcon = presentIcon.GetComponent<UI_TownMissionIcon>();
				missionIcon.SetTownMission( tempItem.reward );
				missionIcon.SetTextColor(m_iconTextColor);

				m_missionIconList.Add( missionIcon );


			}

			//Prefabのため、元のオブジェクトを非表示にする。
			m_ObjIconOriginal.gameObject.SetActive( false );


			//スクロールパネルの調整
			Util.ClearPanelScroll( m_ListPanel, Vector3.zero );

			var scrollView = m_ListPanel.GetComponent<UIScrollView>();
			if(scrollView != null)
			{
				// Scrolling turns on only when the icons exceed m_maxLine full rows. With 2 lines
				// of 4 icons, 9 icons enable it and 8 do not.
				scrollView.enabled = m_baseIconList.Count > m_maxLine * m_maxIconNum;
			}
		}
	}

	//アイコン表示の初期化
	private void IconClear()
	{
		// Entries already destroyed compare equal to null in Unity and are skipped.
		for( int iterIcon = 0; iterIcon < m_missionIconList.Count; iterIcon++)
		{
			UI_TownMissionIcon iconObj = m_missionIconList[iterIcon];
			if( iconObj != null )
			{
				Destroy( iconObj.gameObject );
			}
		}
		m_missionIconList.Clear();

		for( int iterIcon = 0; iterIcon < m_baseIconList.Count; iterIcon++)
		{
			GameObject iconObject = m_baseIconList[iterIcon];

			if( iconObject != null )
			{
				Destroy( iconObject );
			}
		}
		m_baseIconList.Clear();
	}
}
