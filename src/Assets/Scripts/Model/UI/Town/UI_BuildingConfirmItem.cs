/*
 * Lists the items that a construction or level-up uses up, showing each required count, the
 * player's stock and whether the stock is enough. Setup hides the panel when no items are
 * required. Otherwise it places itself, fills slots from itemObject in order through
 * LoadItemTexture, then lays out the shown slots and centres the title and slot row on their
 * combined width. Slots with too few items get grey icons and stock labels that pulse red.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_BuildingConfirmItem : MonoBehaviour
{
	[SerializeField]
	private GameObject	itemBase;
	[SerializeField]
	private List<ItemObject>	itemObject;
	[SerializeField]
	private	UISprite	titleSprite;

	/// <summary>
	/// One display slot prepared in advance; its fields are set in the Inspector.
	/// </summary>
	[Serializable]
	public class ItemObject
	{
		public	GameObject	BaseObject;
		public	UITexture	ItemTexture;
		public	UILabel		ItemValueLabel;
		public	UILabel		ProsessiondLabel;
		public	UILabel		ProsessiondValueLabel;
	}

	public bool IsValid( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		// Valid only if the required counts add up to more than zero; entries with num 0 alone do
		// not make it valid.
		int				itemSum	= 0;
		foreach( BuildingModel.ItemInfo itemInfo in info.itemInfo )
		{
			itemSum += itemInfo.num;
		}
		return	0 < itemSum;
	}

	public void Setup( ref float posY, BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		if( !IsValid( data, info ) )
		{
			gameObject.SetActive( false );
			return;
		}
		gameObject.SetActive( true );

		Vector3	pos	= transform.localPosition;
		pos.y	= posY;
		transform.localPosition	= pos;
		posY -= GetHeight( data, info );

		// Every slot is hidden first, so slots left over from an earlier Setup do not stay
		// visible.
		foreach( ItemObject item in itemObject )
		{
			item.BaseObject.gameObject.SetActive( false );
		}
		int	baseCount	= 0;
		int	itemMax		= Util.Size( itemObject );
		foreach( BuildingModel.ItemInfo itemInfo in info.itemInfo )
		{
			// Requirements beyond the number of slots are not shown.
			if( baseCount >= itemMax ) break;

			ItemModel.Param	param	= Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(
				( ItemModel.Param o ) => { return o.iId == itemInfo.iId; } );

			// The stock counts as enough only when an entry exists and its num meets the
			// requirement.
			LoadItemTexture( itemObject[baseCount], itemInfo, param != null ? param.num >= itemInfo.num : false );
			++baseCount;
		}
		int	activeCount	= 0;
		for( int i = 0; i < itemMax; ++i )
		{
			if( !NGUITools.GetActive( itemObject[i].BaseObject.gameObject ) )
				continue;
			++activeCount;
			// Active slots are placed 125 units apart by slot index.
			itemObject[i].BaseObject.transform.localPosition	= new Vector3( i * 125f, 0 );
		}
		// Width of the shown slots at 120 each with 5 between. For example, 3 slots give 360 + 10
		// = 370, so the title is centred at 185 and the row is shifted left by 185.
		float				titleCenter	= 120.0f * activeCount + 5.0f * ( activeCount - 1 );
		pos	= titleSprite.transform.localPosition;
		pos.x	= titleCenter * 0.5f - titleSprite.width * 0.5f;
		titleSprite.transform.localPosition	= pos;
		pos	= itemBase.gameObject.transform.localPosition;
		pos.x	= -(titleCenter * 0.5f);
		itemBase.gameObject.transform.localPosition	= pos;
	}

	void LoadItemTexture( ItemObject item, BuildingModel.ItemInfo itemInfo, bool isValid = false )
	{
		item.ItemTexture.mainTexture	= null;
		if( itemInfo == null )
		{
			item.BaseObject.gameObject.SetActive( false );
			return;
		}

		ItemModel.Param		param	= Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(
			( ItemModel.Param o ) => { return o.iId == itemInfo.iId; } );

		item.BaseObject.gameObject.SetActive( true );
		item.ItemValueLabel.text	= "x" + itemInfo.num.ToString();
		item.ProsessiondLabel.text	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_POCESSION );
		// The stock is shown with thousands separators, for example 12345 as 12,345, or as 0 when
		// none is held.
		item.ProsessiondValueLabel.text	= param != null ? string.Format( "{0:#,0}", param.num ) : 0.ToString();

		TweenColor	numColor	= item.ProsessiondValueLabel.gameObject.GetComponent<TweenColor>();
		TweenColor	txtColor	= item.ProsessiondLabel.gameObject.GetComponent<TweenColor>();
		Color		defaultColor	= new Color( 74f / 255, 55f / 255, 0f / 255, 1f );
		// With enough stock, any colour tweens from an earlier Setup are removed and the labels
		// get the fixed default colour. Otherwise tweens are reused or added to ping-pong between
		// that colour and red each second, and the icon is greyed.
		if( isValid == true )
		{
			if( numColor != null ) Destroy( numColor );
			item.ProsessiondValueLabel.color	= defaultColor;
			if( txtColor != null ) Destroy( txtColor );
			item.ProsessiondLabel.color	= defaultColor;
			item.ItemTexture.color	= Color.white;
		}
		else
		{
			if( numColor == null ) numColor	= item.ProsessiondValueLabel.gameObject.AddComponent<TweenColor>();
			numColor.from		= defaultColor;
			numColor.to			= Color.red;
			numColor.style		= UITweener.Style.PingPong;
			numColor.duration	= 1f;
			if( txtColor == null ) txtColor	= item.ProsessiondLabel.gameObject.AddComponent<TweenColor>();
			txtColor.from	= defaultColor;
			txtColor.to		= Color.red;
			txtColor.style	= UITweener.Style.PingPong;
			txtColor.duration	= 1f;
			item.ItemTexture.color	= Color.gray;
		}
		// The icon stays hidden until its texture loads, and a null asset leaves it hidden.
		item.ItemTexture.gameObject.SetActive( false );
		StartCoroutine( Singleton<ResourceManager>.I.LoadAsync( ItemModel.GetImagePath( itemInfo.iId ), this, ( AssetModel asset ) =>
		{
			if( asset == null ) return;
			if( item != null )
			{
				item.ItemTexture.mainTexture	= asset.asset as Texture2D;
				item.ItemTexture.gameObject.SetActive( true );
			}
		}, true, false, true, false ) );
	}

	public int GetHeight( BuildingModel.Param data, BuildingModel.BuildingInfo info )
	{
		// Zero height when the panel is hidden, otherwise a fixed 205.
		if( !IsValid( data, info ) ) return 0;

		return	205;
	}
}
