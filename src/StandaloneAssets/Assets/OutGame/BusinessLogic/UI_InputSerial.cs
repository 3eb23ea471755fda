/*
 * Serial and invite code panel: Open shows it and starts SetupSerialList, which fetches the
 * available serial campaigns and builds one row for each. An invite code row comes first while the
 * player has not yet entered an invite code. Each row sends its input to OnSendSerial, which
 * routes invite codes and serial codes to different endpoints. Every request raises
 * FrontalCollider while pending. A successful send shows a result dialog, and dismissing it closes
 * the panel, which destroys the rows and fires the Open callback once. Network errors not listed
 * offer a retry or switch to the Fatal scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UI_InputSerial : MonoBehaviour
{
	/// <summary>
	/// Vertical gap between rows, added to each row's height when stepping down to the next row.
	/// </summary>
	private const int ItemOffset = 30;
	[SerializeField] private GameObject m_ListObject = null;
	[SerializeField] private UILabel m_LabelNotFound = null;
	private Action completeCallback = null;

	/// <summary>
	/// Rows now shown; DestroySerialList empties it, and its count decides whether the not-found
	/// label appears.
	/// </summary>
	private List<UI_SerialCodeListItem> listItems = new List<UI_SerialCodeListItem>();

	public void Open( Action onComplete )
	{
		this.gameObject.SetActive( true );
		m_LabelNotFound.gameObject.SetActive( false );
		// Kept until Close, which invokes it and then clears it.
		completeCallback = onComplete;

		StartCoroutine( SetupSerialList() );
	}

	public void Close()
	{
		DestroySerialList();
		this.gameObject.SetActive( false );

		if( completeCallback != null )
		{
			completeCallback();
			completeCallback = null;
		}
	}

	// シリアルリスト生成
	IEnumerator SetupSerialList()
	{
		// 初期化
		DestroySerialList();

		// シリアルリスト取得
		SerialListModel.Param serialList = null;
		// The callback fires only on success, so the loop below keeps waiting through any retries.
		RequestSerialList( (SerialListModel.Param ret) =>
		                {
			serialList = ret;
		});

		while( serialList == null )
		{
			yield return new WaitForEndOfFrame();
		}

		// シリアルリストアイテム生成
		UI_SerialCodeListItem item = null;
		Vector3 pos = Vector3.zero;

		if( Singleton<GlobalDataManager>.I.m_Player.info.inputInviteFlag == false )
		{
			item = CreateListItem( pos );
			// The invite row uses id 0 and has no end date.
			item.Setup( 0, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_SERIAL_INVITE ), string.Empty, UI_SerialCodeListItem.SerialType.Invite, OnSendSerial );
			// Rows stack downward from y 0: if a row were 100 high, the next would start at y -130
			// and the one after at -260.
			pos.y -= item.Height + ItemOffset;

			listItems.Add( item );
		}

		foreach( SerialListModel.Serial serial in serialList.serials )
		{
			item = CreateListItem( pos );
			item.Setup( serial.id, serial.name, serial.endDate.date, UI_SerialCodeListItem.SerialType.Serial, OnSendSerial );
			pos.y -= item.Height + ItemOffset;

			listItems.Add( item );
		}


		// Shown only when neither the invite row nor any serial row was added.
		m_LabelNotFound.gameObject.SetActive( listItems.Count <= 0 );

        yield break;
	}

	/// <summary>
	/// Each row is parented to m_ListObject with its local transform reset, so pos is relative to
	/// the list.
	/// </summary>
	UI_SerialCodeListItem CreateListItem( Vector3 pos )
	{
		GameObject obj = Instantiate( Resources.Load( "UI/Prefabs/UI_SerialCodeListItem" ) ) as GameObject;
		obj.transform.parent = m_ListObject.transform;
		obj.transform.localPosition = pos;
		obj.transform.localScale = Vector3.one;
		obj.transform.localRotation = Quaternion.identity;

		return obj.GetComponent<UI_SerialCodeListItem>();
	}

	/// <summary>
	/// Destroys every row's GameObject and empties the list so SetupSerialList can rebuild from
	/// nothing.
	/// </summary>
	void DestroySerialList()
	{
		foreach( var item in listItems )
		{
			Destroy( item.gameObject );
		}
		listItems.Clear();
	}


	/// <summary>
	/// Only the button named ButtonClose is handled.
	/// </summary>
	void OnButton( GameObject buttonObj )
	{
		switch( buttonObj.name )
		{
		case "ButtonClose":
			Close();
			break;
		}
	}

	// シリアルコード送信
	void OnSendSerial( int id, string serial, UI_SerialCodeListItem.SerialType type )
	{
		// Routing depends only on the row type; the id is used only for serial codes.
		if( type == UI_SerialCodeListItem.SerialType.Invite )
		{
			// 招待コードはInviteCodeへ　万が一 SerialInputの可能性を頭に置いていれば記述変更可能
			RequestInviteCode( serial );
		}
		else
		{
			// シリアルコードはSerialInput
			RequestSerialCode( id, serial );
		}
	}

	// シリアルリスト取得リクエスト
	void RequestSerialList( Action<SerialListModel.Param> onComplete )
	{
		// Lowered again as soon as any response arrives, before the result is handled.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request( SerialListModel.URL,
		                                    delegate( SerialListModel ret )
		                                    {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			App.Network.Error err = ret.Error;
			switch( err )
			{
			case App.Network.Error.NOT_ERROR:
				{
					if( onComplete != null )
					{
						onComplete( ret.result );
					}
				}
				break;

			default:
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					                                           {
						if( sel == Dialog.Result.Yes )
						{
							// A retry resends with the same callback, so the waiting coroutine
							// carries on if it succeeds.
							RequestSerialList( onComplete );
						}
						else
						{
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
				    });
				}
				break;
			}
		}, string.Empty );
	}

	// シリアルコード送信リクエスト
	void RequestSerialCode( int id, string serial )
	{
		SerialInputModel.Request sendParam = new SerialInputModel.Request();
		sendParam.id = id;
		sendParam.code = serial;

		// 送信開始
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request( SerialInputModel.Request.URL, sendParam,
		                                    delegate( SerialInputModel ret )
		                                    {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			App.Network.Error err = ret.Error;
			switch ( err )
			{

			// These listed input errors show an OK dialog and leave the panel open so the player
			// can enter another code.
			case App.Network.Error.ERR_USER_CODE_ALREADY_USED_CODE:		// 401	入力済
			case App.Network.Error.ERR_USER_CODE_IS_TOO_SHORT:				// 402	桁数不足
			case App.Network.Error.ERR_USER_CODE_IS_TOO_LONG:				// 403	桁数超過
			case App.Network.Error.ERR_USER_CODE_HAS_CANNOT_USE_CHARACTER:	// 404	文字列エラー
			case App.Network.Error.ERR_USER_CODE_NOT_FOUND:					// 405	コードなし(入力失敗)
			case App.Network.Error.ERR_USER_LOGINBONUS:						// 420	ログインボーナスエラー
			case App.Network.Error.ERR_USER_ALREADY_EXIST_INVITE_CODE:		// 430	招待コード入力済み

			case App.Network.Error.ERR_SERIAL_EMPTY_ID:						// 452	ID未入力
			case App.Network.Error.ERR_SERIAL_EMPTY_CODE:					// 453	シリアルコード未入力
			case App.Network.Error.ERR_SERIAL_NOT_INPUT_PERIOD:				// 454	シリアルコード入力可能期間外
			case App.Network.Error.ERR_SERIAL_INPUT_LOCK:					// 455	シリアルコード入力ロック(3分x3回のリトライを超えた場合に入力不可)
			case App.Network.Error.ERR_SERIAL_CODE_IS_INVALID:				// 456	シリアルコードが間違い(コードは存在している)
			case App.Network.Error.ERR_SERIAL_CODE_IS_ALREADY_USED:			// 457	シリアルコードがすでに使用されている
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, null );
				}
				break;
				
			// 以下にエラーを追加する場合は上記のどちらに当てはまるか確認し、変更を行う
			
			case App.Network.Error.NOT_ERROR:
				{
					// On success the server's message is shown, and dismissing it closes the
					// panel.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.result.message, (Dialog.Result sel) =>
					                                           {
						Close();
					}, false );
				}
				break;

			default:
				{
					// エラー
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					                                           {
						if ( sel == Dialog.Result.Yes )
						{
							// Yes resends the same id and code; No leaves for the Fatal scene.
							RequestSerialCode( id, serial );
						}
						else
						{
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					});
				}
				break;
			}
		}, string.Empty );
	}

	// 招待コードリクエスト
	void RequestInviteCode(string serial)
	{
		// 招待コードを送信する
		UserInfoModel.RequestInputInviteCode sendParam = new UserInfoModel.RequestInputInviteCode();
		// Invite codes go to the user-info endpoint with the code alone and no id.
		sendParam.inviteCode = serial;
		
		// 送信開始
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		Singleton<NetworkManager>.I.Request( UserInfoModel.RequestInputInviteCode.URL, sendParam,
		                                    delegate( UserInfoModel ret )
		                                    {
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			
			App.Network.Error err = ret.Error;
			switch ( err )
			{
				
			// Same input-error list as for serial codes, shown in an OK dialog without closing the
			// panel.
			case App.Network.Error.ERR_USER_CODE_ALREADY_USED_CODE:		// 401	入力済
			case App.Network.Error.ERR_USER_CODE_IS_TOO_SHORT:				// 402	桁数不足
			case App.Network.Error.ERR_USER_CODE_IS_TOO_LONG:				// 403	桁数超過
			case App.Network.Error.ERR_USER_CODE_HAS_CANNOT_USE_CHARACTER:	// 404	文字列エラー
			case App.Network.Error.ERR_USER_CODE_NOT_FOUND:					// 405	コードなし(入力失敗)
			case App.Network.Error.ERR_USER_LOGINBONUS:						// 420	ログインボーナスエラー
			case App.Network.Error.ERR_USER_ALREADY_EXIST_INVITE_CODE:		// 430	招待コード入力済み
				
			case App.Network.Error.ERR_SERIAL_EMPTY_ID:						// 452	ID未入力
			case App.Network.Error.ERR_SERIAL_EMPTY_CODE:					// 453	シリアルコード未入力
			case App.Network.Error.ERR_SERIAL_NOT_INPUT_PERIOD:				// 454	シリアルコード入力可能期間外
			case App.Network.Error.ERR_SERIAL_INPUT_LOCK:					// 455	シリアルコード入力ロック(3分x3回のリトライを超えた場合に入力不可)
			case App.Network.Error.ERR_SERIAL_CODE_IS_INVALID:				// 456	シリアルコードが間違い(コードは存在している)
			case App.Network.Error.ERR_SERIAL_CODE_IS_ALREADY_USED:			// 457	シリアルコードがすでに使用されている
			{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, null );
				}
				break;
				
				// 以下にエラーを追加する場合は上記のどちらに当てはまるか確認し、変更を行う
				
			case App.Network.Error.NOT_ERROR:
				{
					// On success the returned player info replaces the cached copy, and a fixed
					// completion message is shown before Close.
					Singleton<GlobalDataManager>.I.m_Player.info = ret.result;
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_SERIAL_COMPLETE ), (Dialog.Result sel) =>
					                                           {
						Close();
					}, false );
				}
				break;
				
			default:
				{
					// エラー
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					                                           {
						if ( sel == Dialog.Result.Yes )
						{
							// A retry resends the same invite code.
							RequestInviteCode( serial );
						}
						else
						{
							SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						}
					});
				}
				break;
			}
		}, string.Empty );
	}


}
