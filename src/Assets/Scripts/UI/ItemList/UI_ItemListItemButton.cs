/*
 * Shows one item as a tappable button with an icon taken from a shared texture dictionary, a count
 * label and, for items that expire, the date of their first expiry entry. Create builds the button
 * from a prefab. SetItem must run before RefreshItem or a tap, because both read the bound item. A
 * tap on the object named "Button Item" passes the bound item to OnPushItem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UI_ItemListItemButton : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelNum;
	[SerializeField]
	private UITexture m_ItemTexture;

	[SerializeField]
	private UILabel m_LabelExpireDate;

	private ItemModel.Param m_Item;
	/// <summary>
	/// Kept so that RefreshItem can call SetItem again with the same textures.
	/// </summary>
	private Dictionary<string, Texture2D> m_Textures;
	public Action<ItemModel.Param> OnPushItem;


	/// <summary>
	/// アイテム購入用特殊ボタン作成
	/// </summary>
	/// <returns>The create.</returns>
	/// <param name="parent">Parent.</param>
	public static UI_ItemListItemButton Create( Transform parent )
	{
		GameObject go = Instantiate( Resources.Load( "UI/Prefabs/UI_ItemListItemButton" ) ) as GameObject;
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;

		return go.GetComponent<UI_ItemListItemButton>();
	}

	public void SetItem( ItemModel.Param item, System.Collections.Generic.Dictionary<string, Texture2D> textures ) {
		m_Textures = textures;
		m_Item = item;

		// If the image path is missing from the dictionary, the texture object is left as it was.
		if( textures.ContainsKey( m_Item.GetImagePath() ) )
		{
			m_ItemTexture.gameObject.SetActive( true );
			m_ItemTexture.mainTexture = textures[ m_Item.GetImagePath() ];
		}

		m_LabelNum.text = string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_NUM_X ), m_Item.num );

		if( HasExpireDateInfo() ) {
			m_LabelExpireDate.gameObject.SetActive( true );
			// Only the first date entry is shown.
			m_LabelExpireDate.text = item.dateInfoList[0].date;
		}

		else {
			m_LabelExpireDate.gameObject.SetActive( false );
		}
	}


	/// <summary>
	/// 紐付けされてるitem情報取得関数
	/// </summary>
	/// <returns>アイテム情報</returns>
	public ItemModel.Param GetItem()
	{
		return m_Item;
	}

	/// <summary>
	/// 表示のみ更新する関数
	/// </summary>
	public void RefreshItem( ItemModel.Param item ) {
		// An expiring item stays tied to the id of its own first date entry. Its count is set to
		// 0, then copied from the entry with the same id in the new item. For example, with own id
		// 5 and new entries (id 3, num 2) and (id 5, num 7), the count becomes 7, and if no id
		// matches it stays 0. Other items are simply replaced by the new item.
		if( HasExpireDateInfo() ) {
			// 自分が保持している数を一度クリアして、新しい数で計算する
			int exDateInfoId = GetExpireDateId();
			m_Item.num = 0;
			for( int index = 0; index < item.dateInfoList.Count; ++index ) {
				if( exDateInfoId == item.dateInfoList[index].id ) {
					m_Item.num = item.dateInfoList[index].num;
					break;
				}
			}
			SetItem( m_Item, m_Textures );
		} else {
			SetItem( item, m_Textures );
		}
	}

//================================================
// 小関数
//================================================
	private bool HasExpireDateInfo()
	{
		return m_Item.HasExpireDate();
	}

	private string GetExpireDate()
	{
		return m_Item.dateInfoList[0].date;
	}

	private int GetExpireDateId()
	{
		return m_Item.dateInfoList[0].id;
	}


//================================================
// コールバック
//================================================

	private void OnButton( GameObject buttonObj ) {
		switch( buttonObj.name ) {

		case "Button Item":

			// Taps are ignored when no item is bound or no listener is set.
			if( m_Item != null && OnPushItem != null ) {
				OnPushItem( m_Item );
			}

			break;
		}
	}
}
