/*
 * Shows one event card in a scrollable carousel: it downloads the event banner and an optional
 * campaign icon prefab when they are missing, darkens and fades them as the owning list asks, and
 * reports taps through a callback. Open must run first, because it stores the event data that
 * LateUpdate, the button and the unload path read, and it links dragging to the parent scroll
 * view. Each frame LateUpdate requests any missing assets, and isLoading blocks a second request
 * until OnCompleteDownloadRequest clears it. Disabling or destroying the card drops the texture
 * and icon and asks the resource manager to unload what it loaded for this card, so a card that
 * becomes active again downloads its assets again.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_JetTravelEventListItem : MonoBehaviour
{
	//=========================================================================
	//	パブリック変数
	//=========================================================================

	//=========================================================================
	//	プライベート変数
	//=========================================================================
	[SerializeField]
	private UITexture m_EventTexture;
	[SerializeField]
	private UISprite m_SpriteBG;
	[SerializeField]
	private UIPanel m_Panel;
	[SerializeField]
	private UIDragScrollView m_DragScrollView;
	[SerializeField]
	private UITexture m_FadeTexture;

	/// <summary>
	/// Widgets of the current campaign icon, cached so tinting does not search the hierarchy; it is
	/// reset to an empty array rather than null, so the tint loops run zero times when there is no
	/// icon.
	/// </summary>
	private UIWidget[] m_CampaignIconWidgetList = new UIWidget[0];

	private UI_NewIcon m_NewUI = null;

	private JetTravelTopModel.JetTravelEventInfo eventInfo = null;
	private System.Action<JetTravelTopModel.JetTravelEventInfo> OnEventButton = null;

	private GameObject m_CampaignIcon;

	private bool isLoading = false;

	/// <summary>
	/// Darkening amount in 0..1 set by SetFadeAlpha; the colour channels of the icon widgets are 1
	/// minus this value.
	/// </summary>
	private float m_HazyRate = 1f;

	//=========================================================================
	//	関数
	//=========================================================================
	public void Open(
		JetTravelTopModel.JetTravelEventInfo data,
		UIScrollView parent, 
		System.Action<JetTravelTopModel.JetTravelEventInfo> onbutton)
	{
		eventInfo = data;

		OnEventButton = onbutton;

		m_DragScrollView.scrollView = parent;

		SetupNewIcon();
	}

	public void LateUpdate()
	{
		if( eventInfo == null )
		{
			return;
		}

		if( string.IsNullOrEmpty( eventInfo.bannerImg ) )
		{
			return;
		}

		if( IsNeedDownloadAsset() )
		{
			DownloadRequest();
		}
	}

	/// <summary>
	/// Assets are needed only while the card is active and no request is running, and only while
	/// the banner texture or the campaign icon instance is absent.
	/// </summary>
	private bool IsNeedDownloadAsset()
	{
		if( gameObject.activeSelf == false )
		{
			return false;
		}

		if( isLoading == true )
		{
			return false;
		}

		if( m_EventTexture.mainTexture == null )
		{
			return true;
		}

		if( m_CampaignIcon == null )
		{
			return true;
		}

		return false;
	}

	private void DownloadRequest()
	{
		var loadPathList = new List<string>();
		loadPathList.Add( AssetModel.JetTravel.GetImageEventBannerPath( eventInfo.bannerImg ));
		if( string.IsNullOrEmpty( eventInfo.stampAsset ) == false )
		{
			loadPathList.Add( AssetModel.JetTravel.GetTopCampaignIconPath( eventInfo.stampAsset ));
		}

		// Set before the request so LateUpdate in later frames does not start another one; the
		// completion callback clears it.
		isLoading = true;
		Singleton<ResourceManager>.I.LoadAsyncRequest( 
			loadPathList,
			this,
			OnCompleteDownloadRequest,
			true,
			false,
			true );
	}

	private void OnCompleteDownloadRequest( AssetsModel asset )
	{
		isLoading = false;

		// Unity's overloaded equality makes a destroyed component compare equal to null, so a
		// callback that arrives after the card was destroyed stops here.
		if( this == null )
		{
			return;
		}
		if( asset == null || asset.results == null )
		{
			return;
		}

		// イベントバナー
		var eventTex = AssetModel.JetTravel.GetImageEventBannerPath( eventInfo.bannerImg );
		if( asset.results.ContainsKey( eventTex ) == true )
		{
			m_EventTexture.mainTexture = (Texture2D)asset.results[ eventTex ].asset;
		}

		// キャンペーンアイコン
		var campaignIcon = AssetModel.JetTravel.GetTopCampaignIconPath( eventInfo.stampAsset );
		if( asset.results.ContainsKey( campaignIcon ) == true )
		{
			CreateCampaignIcon( asset.results[ campaignIcon ].asset );
		}
	}

	private void CreateCampaignIcon( UnityEngine.Object prefab )
	{
		DestroyCampaignIcon();

		m_CampaignIcon = (GameObject)Instantiate( prefab );
		// Passing false keeps the prefab's local position, rotation and scale relative to the
		// panel instead of keeping its world placement.
		m_CampaignIcon.transform.SetParent( m_Panel.transform, false );
		m_CampaignIconWidgetList = m_CampaignIcon.GetComponentsInChildren<UIWidget>();
	}

	private void DestroyCampaignIcon()
	{
		if( m_CampaignIcon != null )
		{
			DestroyImmediate( m_CampaignIcon );
			m_CampaignIcon = null;
			m_CampaignIconWidgetList = new UIWidget[0];
		}
	}


	private void SetCampaignIconAlpha( float alpha )
	{
		// Example: with m_HazyRate 0.25, every icon widget becomes grey 0.75 with the requested
		// alpha.
		var val = 1f - m_HazyRate;
		for( int i=0; i<m_CampaignIconWidgetList.Length; i++ )
		{
			var widget = m_CampaignIconWidgetList[i];
			widget.color = new Color( val, val, val, alpha );
		}
	}

	private void SetHazyCampaignIcon()
	{
		var val = 1f - m_HazyRate;
		for( int i=0; i<m_CampaignIconWidgetList.Length; i++ )
		{
			var widget = m_CampaignIconWidgetList[i];
			// Keeps each widget's current alpha, so darkening does not undo a fade set through
			// SetAlpha.
			widget.color = new Color( val, val, val, widget.color.a );
		}
	}

	/// <summary>
	/// Alpha変更
	/// </summary>
	public void SetAlpha(float alpha)
	{
		m_SpriteBG.color  = new Color(1f, 1f, 1f, alpha);
		SetCampaignIconAlpha( alpha );
	}

	public void OnDisable()
	{
		if( eventInfo == null )
		{
			return;
		}

		// Only an opened card holds assets; freeing them here lets a hidden card release memory,
		// and LateUpdate fetches them again once it is active.
		UnloadAssets();
	}

	public string GetEventName()
	{
		return eventInfo.name;
	}

	public void OnDestroy()
	{
		UnloadAssets();
	}

	private void UnloadAssets()
	{
		m_EventTexture.mainTexture = null;
		DestroyCampaignIcon();

		if( Singleton<ResourceManager>.IsValid() == true )
		{
			Singleton<ResourceManager>.I.Unload( this );
		}
	}

	public void SetPanelDepth( int val )
	{
		m_Panel.depth = val;
	}

	/// <summary>
	/// 暗くする
	/// </summary>
	/// <param name="alpha"></param>
	public void SetFadeAlpha( float alpha )
	{
		// Clamped because the list passes a raw distance from center, which can exceed 1; for
		// example, 1.4 becomes 1, which gives a fully black overlay and black icon widgets.
		m_HazyRate = Mathf.Clamp01( alpha );

		m_FadeTexture.color = new Color( 0f, 0f, 0f, m_HazyRate );

		SetHazyCampaignIcon();
	}

	private void SetupNewIcon()
	{
		bool bFind = false;
		// The card counts as new if any of its events has no read flag stored under "travel_new_"
		// plus the event id, and the first unread event ends the search.
		foreach( var i in eventInfo.eventData )
		{
			// 未読判定
			string tourID = "travel_new_" + i.id.ToString();
			// 一度選択してるかどうか
			if( Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial( tourID ) == false )
			{
				// 未読
				bFind = true;
				break;
			}
		}

		// 未読がある場合は、演出カードを追加する
		if( bFind == true )
		{
			var root_ = new GameObject( "new root" );
			root_.transform.SetParent( m_Panel.transform );
			// The badge root sits at a fixed local offset (-247, 270) under the card's panel and
			// is scaled up by 1.2 on x and y.
			root_.transform.localScale = new Vector3( 1.2f, 1.2f, 1f );
			root_.transform.localPosition = new Vector3( -247f, 270f, 0f );

			GameObject newOb = (GameObject)Instantiate( Resources.Load( "UI/Prefabs/Common/UI_NewIcon" ) );
			newOb.transform.SetParent( root_.transform );
			newOb.transform.localScale = Vector3.one;
			newOb.transform.localPosition = Vector3.zero;

			UISprite[] spr = newOb.GetComponentsInChildren<UISprite>( true );
			foreach( UISprite val in spr )
			{
				if( val.name == "UI_NewIcon" )
				{
					// The sprite named UI_NewIcon is drawn beneath the prefab's other sprites,
					// which all get the higher depth.
					val.depth = 13;
				}
				else
				{
					val.depth = 14;
				}
			}

			// スクリプト再生 
			m_NewUI = newOb.GetComponent<UI_NewIcon>();
			m_NewUI.PlayAnimation();
		}
	}

	public void OnButton()
	{
		if( OnEventButton != null )
		{
			// Passes the event stored by Open to the callback given there; with no callback, a tap
			// does nothing.
			OnEventButton( eventInfo );
		}
	}
}
