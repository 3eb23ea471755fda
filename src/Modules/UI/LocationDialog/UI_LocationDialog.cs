/*
 * Fills a dialog with an optional base-info section and an optional reward section, and reports
 * closing through a stored callback. Open hands each present section to its component's Setup. An
 * absent section is hidden, and its configured height is taken off the background sprite. Any
 * button click routed to OnButton closes the dialog; the link button first changes scene using the
 * base info's link type and values.
 */
using System;
using UnityEngine;

/// <summary>
/// ダイアログ表示
/// </summary> 
public class UI_LocationDialog : MonoBehaviour
{
	[SerializeField] private GameObject		m_ObjBaseInfo;		// 基本情報
	[SerializeField] private GameObject		m_ObjAddInfo;		// 報酬情報
	[SerializeField] private UISprite		m_SpriteBG;			// 背景
	[SerializeField] private int			m_baseInActiveHeight;
	[SerializeField] private int			m_addInActiveHeight;
	
	private Action m_OnComplete;
	private LocationDialogParam.LocationDialog m_dialogParam = null;

	/// <summary>
	/// ロード時
	/// </summary>
	void Awake()
	{
		// All child labels, inactive ones included, are switched to the main font only when the UI
		// manager exists.
		if( Singleton<UIManager>.IsValid())
		{
			// 何かしらの方法で処理の切替を行う。
			// 今回はシーン毎に定義のほうが適切と判断
			foreach (UILabel label in gameObject.GetComponentsInChildren<UILabel>(true))
			{
				label.bitmapFont = Singleton<UIManager>.I.UIMainFont;
			}
		}
	}

	/// <summary>
	/// コールバック
	/// </summary>
	private void Close()
	{
		// The handle is dropped after the call, so one Open yields at most one callback.
		if (m_OnComplete != null)
		{
			m_OnComplete();
			m_OnComplete = null;
		}
	}

	/// <summary>
	/// 開く
	/// </summary>
	/// <param name="param"></param>
	/// <param name="onComplete"></param>
	public void Open( LocationDialogParam.LocationDialog param, Action onComplete )
	{
		m_OnComplete = onComplete;
		m_dialogParam = param;

		//ベース情報の初期化
		if( m_ObjBaseInfo != null )
		{
			if( param.baseInfo != null )
			{
				UI_LocationDialogBaseInfo dialogBaseInfo
					= m_ObjBaseInfo.GetComponent<UI_LocationDialogBaseInfo>();

				if( dialogBaseInfo != null )
				{
					dialogBaseInfo.Setup( param.baseInfo );
				}
		
			}
			else
			{
				m_SpriteBG.height -= m_baseInActiveHeight;
				m_ObjBaseInfo.gameObject.SetActive(false);
			}
		}

		//報酬情報の初期化
		if( m_ObjAddInfo != null )
		{
			if( param.additionalInfo != null )
			{
				UI_LocationDialogAddInfo dialogAddInfo
					 = m_ObjAddInfo.GetComponent<UI_LocationDialogAddInfo>();
				dialogAddInfo.Setup( param.additionalInfo );
			}
			else
			{
				m_SpriteBG.height -= m_addInActiveHeight;
				m_ObjAddInfo.gameObject.SetActive(false);
			}

		}
	}

	void OnButton( GameObject buttonObj )
	{
		switch ( buttonObj.name )
		{
		case "Button Link":

			//リンク移動先への実装
			if ( m_dialogParam.baseInfo != null )
			{
				TownMissionModel.ChangeSceneByMission( m_dialogParam.baseInfo.linkType, m_dialogParam.baseInfo.linkVals, 0 );
			}

			break;
		}

		Close();
	}
}
