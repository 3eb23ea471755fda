/*
 * Renders one recovery option in the action-point window and edits the id list it shares with its
 * parent. Open picks a setup handler by requirementType, and that handler sets the icon, the stock
 * label and m_maxConsumption. Refresh derives the plus and minus button states from how many times
 * this item's id appears in the shared list. Button presses add or remove one id and then call the
 * parent's callback, which refreshes every row.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Message;

public class UI_ActionPointItem : MonoBehaviour
{
	const int _texture_default_width	= 100;
	const int _texture_default_height	= 100;

	[SerializeField] private UITexture	m_texture				= null;
	[SerializeField] private UILabel	m_labelCost				= null;
	[SerializeField] private UILabel	m_labelStock			= null;
	[SerializeField] private UILabel	m_labelConsumption		= null;
	[SerializeField] private UILabel	m_labelExpireAt			= null;
	[SerializeField] private TweenColor	m_tweenStock			= null;
	[SerializeField] private UIButton	m_buttonPlus			= null;
	[SerializeField] private UIButton	m_buttonMinus			= null;

	/// <summary>
	/// How many times this option can be used with the player's current stock; it stays 0 when no
	/// handler sets it.
	/// </summary>
	private int							m_maxConsumption		= 0;
	/// <summary>
	/// Set only once the async texture load finishes, so Close unloads nothing if the load had not
	/// completed.
	/// </summary>
	private string						m_assetPath				= null;
	private System.Action				m_onButton				= null;
	private ActionPoint.RecoveryItemModel	m_item				= null;
	private LocationModel.ActionPointParam	m_apParam			= null;
	private List<int>					m_itemIds				= null;

	/// <summary>
	/// Declared before the table so that its static initializer has already run when the table is
	/// built; moving it below the table would fill the table with nulls.
	/// </summary>
	static System.Action<UI_ActionPointItem,ActionPoint.RecoveryItemModel> _dummy_handler = ( UI_ActionPointItem _,ActionPoint.RecoveryItemModel __ ) => {};
	static System.Action<UI_ActionPointItem,ActionPoint.RecoveryItemModel>[] _open_handers =
	{
		_dummy_handler,																						// 01:アクション			0
		_dummy_handler,																						// 02:雑談					1
		_dummy_handler,																						// 03:交渉					2
		_dummy_handler,																						// 04:強請					3
		_dummy_handler,																						// 05:調査					4
		_dummy_handler,																						// 06:スポット				5
		_dummy_handler,																						// 07:デートスポット		6
		( UI_ActionPointItem self, ActionPoint.RecoveryItemModel item ) => { _item_handler( self, item ); },	// 08:アイテム使用			7
		( UI_ActionPointItem self, ActionPoint.RecoveryItemModel item ) => { _soul_handler( self, item ); },	// 09:ソウル使用			8
		_dummy_handler,																						// 10:きずな強化			9
		_dummy_handler,																						// 11:プレゼントアクション	10
		_dummy_handler,																						// 12:イベントスポット		11
		_dummy_handler,																						// 13:攻城戦				12
		_dummy_handler,																						// 14:ストーリーイベント	13
		_dummy_handler,																						// 15:称号					14
		_dummy_handler,																						// 16:プロフィールシェア	15
		_dummy_handler																						// 17:						16
	};

	public void Open( LocationModel.ActionPointParam apParam, ActionPoint.RecoveryItemModel item, List<int> itemIds, System.Action onButton)
	{
		m_item			= item;
		m_itemIds		= itemIds;
		m_apParam		= apParam;
		m_onButton		= onButton;
		m_texture.gameObject.SetActive( false );
		// requirementType is 1-based. A value outside 1 to 17 skips the handler, which leaves the
		// icon hidden and the maximum use at 0.
		int type = item.requirementType - 1;
		if( _open_handers.Within( type ) )
		{
			_open_handers[ type ]( this, item );
		}
		m_labelCost.text = Singleton<MessageManager>.I.GetMessage( Common_msg.INN_EXCEED_RUNE_REQ_NUM, item.requirementNum );
		// The stock tween plays only for options that cannot be used at all.
		m_tweenStock.enabled = m_maxConsumption == 0;
	}

	public void Close()
	{
		if( Singleton<ResourceManager>.IsValid() && m_assetPath != null )
		{
			Singleton<ResourceManager>.I.Unload( m_assetPath, this );
		}
		UnityEngine.Object.Destroy( this.gameObject );
	}

	public void Refresh()
	{
		int count = m_itemIds.FindAll( ( int itemId ) => { return itemId == m_item.id; } ).Size();
		// rest is the room left after the other rows' choices. Example: with maximum 10, current 7
		// and three ids queued, one of them this item's, count is 1 and rest = 10 - (7 + 2) = 1,
		// so plus is disabled because count is not below rest.
		int rest = m_apParam.maxActionPoint - ( m_apParam.actionPoint + ( m_itemIds.Size() - count ) );
		m_buttonPlus.isEnabled = count < m_maxConsumption && count < rest;
		m_buttonMinus.isEnabled = 0 < count;
		m_labelConsumption.text = count.ToString();
	}

	void OnButton( GameObject sender )
	{
		switch( sender.name )
		{
			case "ButtonPlus":	m_itemIds.Add   ( m_item.id );	break;
			// Remove drops only the first matching id, which undoes a single press.
			case "ButtonMinus":	m_itemIds.Remove( m_item.id );	break;
		}
		m_onButton.SafeInvoke();
	}

	// 回復アイテム
	private static void _item_handler( UI_ActionPointItem self, ActionPoint.RecoveryItemModel item )
	{
		ItemModel.Param itemParam = Singleton<GlobalDataManager>.I.m_Player.stockItems.Find(
			( ItemModel.Param i ) => { return item.requirementId == i.iId; }
		) ?? new ItemModel.Param(); // ストックしてない場合のダミー
		_set_texture(
			self,
			ItemModel.GetImagePath( item.requirementId ),
			_texture_default_width, _texture_default_height
		);
		self.m_labelStock.text = Singleton<MessageManager>.I.GetMessage( Common_msg.INN_EXCEED_RUNE_HOLD_NUM, itemParam.num );
		// Integer division gives the number of whole uses: 7 in stock at 3 per use allows 2.
		self.m_maxConsumption = Mathf.Min( itemParam.num / item.requirementNum );
	}

	// ソウル
	private static void _soul_handler( UI_ActionPointItem self, ActionPoint.RecoveryItemModel item )
	{
		int soul = Singleton<GlobalDataManager>.I.m_Player.status.soul;
		_set_texture(
			self,
			ItemModel.GetImagePath( "soul" ),
			_texture_default_width, _texture_default_height
		);
		self.m_labelStock.text = Singleton<MessageManager>.I.GetMessage( Common_msg.INN_EXCEED_RUNE_HOLD_NUM, soul );
		self.m_maxConsumption = Mathf.Min( soul / item.requirementNum );
	}

	// テクスチャセット
	private static void _set_texture( UI_ActionPointItem self, string asset_path, int width, int height )
	{
		Singleton<ResourceManager>.I.LoadAsyncRequest(
			asset_path, self, ( AssetModel asset ) => {
				self.m_texture.mainTexture = asset.asset as Texture2D;
				self.m_texture.gameObject.SetActive( true );
				self.m_texture.width  = width;
				self.m_texture.height = height;
				self.m_assetPath = asset_path;
			}
		);
	}
}
