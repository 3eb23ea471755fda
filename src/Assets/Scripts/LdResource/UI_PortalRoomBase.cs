/*
 * Shared base for the lobby and room waiting screens. StartRefreshRoomInfo starts CoopManager's
 * periodic room refresh. Each success calls the virtual RefreshRoomInfo, and three error codes
 * show a warning dialog that ends in the virtual LeaveRoomMenu. bShowRefreshRoomCallbackDialog is
 * shared by all three error branches, so repeated errors raise only one dialog until it is
 * handled. Other error codes are ignored.
 */
using UnityEngine;
using App;
using Error = App.Network.Error;



/// <summary>
///  ロビー・部屋待機画面 基底クラス
/// </summary>
public class UI_PortalRoomBase : MonoBehaviour
{
	/// <summary>
	/// 閉じた旨のコールバックのダイアログを表示したかどうかのフラグ
	/// </summary>
	protected bool bShowRefreshRoomCallbackDialog = false;

	/// <summary>
	/// リレー接続をはじめる
	/// </summary>
	protected void StartRefreshRoomInfo()
	{
		Singleton<CoopManager>.I.StartRefreshRoomInfo( ( Error error ) =>
		{
			switch ( error )
			{
				case Error.None:
				{
					// 更新処理
					this.RefreshRoomInfo();
				} break;
				
				// When the room has been dissolved, OK first leaves the room. The flag is cleared
				// and LeaveRoomMenu called only inside LeaveRoom's callback, so errors during
				// leaving raise no second dialog.
				case Error.ERR_COOP_CANCEL_ALREADY:
				{
					// 部屋閉じた時
					if ( this.bShowRefreshRoomCallbackDialog == false )
					{
						this.bShowRefreshRoomCallbackDialog = true;
			            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISSOLUTION),
						                                           ( Dialog.Result ret ) =>
						{
				                Singleton<CoopManager>.I.LeaveRoom( ()=>
				                {
									this.bShowRefreshRoomCallbackDialog = false;
				                    LeaveRoomMenu();
				                });
						}, false);
					}
				}break;
				
				
				// This case and the lobby-not-found case skip LeaveRoom and go straight to
				// LeaveRoomMenu after the disconnect warning.
				case Error.ERR_COOP_CHECK_NOT_APPLIED:	// サーバ側不整合時
				{
					if ( this.bShowRefreshRoomCallbackDialog == false )
					{
						this.bShowRefreshRoomCallbackDialog = true;
			            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISCONNECT),
						                                           ( Dialog.Result ret ) =>
						{
							this.bShowRefreshRoomCallbackDialog = false;
							LeaveRoomMenu();
						}, false);
					}
				}break;
				
				case Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:	// ロビーが見つからなかった
				{
					if ( this.bShowRefreshRoomCallbackDialog == false )
					{
						this.bShowRefreshRoomCallbackDialog = true;
			            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISCONNECT),
						                                           ( Dialog.Result ret ) =>
						{
							this.bShowRefreshRoomCallbackDialog = false;
							LeaveRoomMenu();
						}, false);
					}
				}break;
			}
		}, 0 );			
	}

	/// <summary>
	/// リレー接続を切る
	/// </summary>
	protected void StopRefreshRoomInfo()
	{
		// Ends the periodic refresh started by StartRefreshRoomInfo, so no further callbacks reach
		// this screen.
		Singleton<CoopManager>.I.StopRefreshRoomInfo();
	}


	/// <summary>
	/// Lobby.StartRefreshRoomで開始した定期接続時に
	/// サーバから更新情報を受け取ってきた時
	/// </summary>
	protected virtual void RefreshRoomInfo()
	{
	}


	/// <summary>
	/// 部屋待機画面を閉じる際に、呼ばれるメソッド
	/// </summary>
	protected virtual void LeaveRoomMenu()
	{
	}

}
