/*
 * Alert that lists item groups, with one name block per group and its icons below. Open sets the
 * texts, attaches the alert under the out-game menu, loads the name and icon prefabs and builds
 * the list. Icon textures arrive later through async loads. The close button invokes the caller's
 * onClosed callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class UI_LimitItemAlert : MonoBehaviour
{
	public const string PrefabPath = "UI/Prefabs/UI_LimitItemAlert";

	[SerializeField] private UILabel m_title;
	[SerializeField] private UILabel m_attention;
	[SerializeField] private GameObject m_itemList;

	private const int IconRowNum = 5;
	private const string ITEM_NAME_PREFAB_PATH = "UI/Prefabs/UI_LimitItemAlert_ItemName";
	private const string ITEM_ICON_PREFAB_PATH = "UI/Prefabs/UI_LimitItemAlert_ItemTexture";
	private const float LabelMarginY  = 225;
	private const float IconMarginY = 125;

	private GameObject	m_itemNameObj;

	private GameObject	m_itemNamePrefabCache;
	private GameObject	m_itemIconPrefabCache;

	private System.Action	m_OnClosed;

	public void Open( List<DailyBonusModel.LimitItemGroup> limitItemGroups, System.Action onClosed )
	{
		m_OnClosed = onClosed;

		this.gameObject.SetActive( true );
		m_title.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ITEM_ALEAT_TITLE2 );
		m_attention.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ITEM_ALEAT_CAUTION );

		// The local transform is reset after reparenting so the alert sits at the menu's origin.
		transform.parent			= OutGameManager.I.Menu.transform;
		transform.localPosition		= Vector3.zero;
		transform.localScale		= Vector3.one;
		transform.localRotation		= Quaternion.identity;

		m_itemNamePrefabCache = Resources.Load( ITEM_NAME_PREFAB_PATH ) as GameObject;
		m_itemIconPrefabCache = Resources.Load( ITEM_ICON_PREFAB_PATH ) as GameObject;

		ShowLimitItems( limitItemGroups );
	}

	private void ShowLimitItems( List<DailyBonusModel.LimitItemGroup> limitItemGroups )
	{
		int	nameIconCntY	= 0;
		int	numNameArea		= 0;
		int	numIconArea		= 0;
		float	bgAdjustY = m_itemList.gameObject.GetComponent<UIPanel>().clipSoftness.y;
		Transform listArea = m_itemList.transform;

		for( int i = 0, count = limitItemGroups.Count; i < count; i++ ){
			m_itemNameObj	= Instantiate( m_itemNamePrefabCache ) as GameObject;

			// Each block is pushed down 225 per earlier group, 125 per extra icon row already
			// added, and by the panel's clip softness. After one group with seven icons (one extra
			// row), the second block starts at -350 minus the softness.
			m_itemNameObj.transform.Translate( 0, ( -LabelMarginY * numNameArea ) + ( -IconMarginY * numIconArea ) + ( -bgAdjustY ), 0 );

			UI_LimitItemAlertList nameObject = m_itemNameObj.GetComponent<UI_LimitItemAlertList>();

			// A prefab without UI_LimitItemAlertList is skipped and does not advance numNameArea.
			if( nameObject == null ) continue;

			nameObject.SetItemList( this.gameObject, limitItemGroups[ i ] );
			m_itemNameObj.transform.SetParent( listArea, false );

			numNameArea++;

			nameIconCntY = 0;

			UI_LimitItemAlertList iconObject = m_itemNameObj.GetComponent<UI_LimitItemAlertList>();
			for( int j = 0, jCount = limitItemGroups[ i ].items.Count; j < jCount; j++ ){
				GameObject _itemIconObj = Instantiate( m_itemIconPrefabCache ) as GameObject;

				// The texture is filled in whenever the load finishes, which may be after the icon
				// has already been laid out.
				Singleton<ResourceManager>.I.LoadAsyncRequest( ResourcesUrlGetter( limitItemGroups[ i ].type, limitItemGroups[ i ].items[ j ].id ), this, (asset) => {
					UITexture uiTexterObj = _itemIconObj.GetComponent<UITexture>();

					if( uiTexterObj == null ) return;

					uiTexterObj.mainTexture = asset.asset as Texture2D;
				}, true, false, true );

				if( iconObject == null ){
					Destroy( _itemIconObj );
					_itemIconObj = null;
					continue;
				}

				iconObject.AddNameObjChild( _itemIconObj );
				nameIconCntY++;

				// True at the 6th, 11th and later icons that start a new row of five. The first
				// row never extends the background.
				if( nameIconCntY % IconRowNum == 1 && nameIconCntY > IconRowNum ){
					numIconArea++;
					iconObject.ExtendBg();
				}
			}
		}
	}

	private string ResourcesUrlGetter( int itemType, int itemId )
	{
		string		url = string.Empty;

		// Type 8 uses item images and type 6 uses weapon images. Other types leave url at its
		// initial value.
		switch( itemType ){
			case 8:
				url = ItemModel.GetImagePath( itemId );
				break;
			case 6:
				url = WeaponModel.GetImagePath( itemId );
				break;
			default:
				break;
		}

		return url;
	}

	private void Close()
	{
		Util.SafeInvoke( m_OnClosed );
		// Cleared so that a repeated close does not run the callback again.
		m_OnClosed = null;
	}

	public void OnCloseButton()
	{
		Close();
	}
}
