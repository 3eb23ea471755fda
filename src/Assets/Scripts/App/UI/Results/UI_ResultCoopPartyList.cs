/*
 * Builds the list of party members. CreateFriendList skips followed entries and instantiates one
 * row for each remaining member. It wires each row's follow and unfollow buttons to network
 * requests and turns off the scroll view when there are three rows or fewer. ExecFollow and
 * ExecUnfollow turn on the FrontalCollider, send the request, and on success switch the row's
 * buttons. Limit errors and the unfollow DB error show an OK dialog; any other error offers a
 * retry or moves to the fatal scene.
 */
using UnityEngine;
using System.Collections.Generic;
using App.Network;

public class UI_ResultCoopPartyList : MonoBehaviour
{
	[SerializeField]
	private GameObject						m_ItemPrefab;

	// フレンド情報
	public	List<QuestCompleteModel.PartyInfo>	m_FriendInfoLists = new List< QuestCompleteModel.PartyInfo >();
	// フレンドリストの項目
	public	List<UI_ResultCoopPartyListItem>	m_ItemList = new List<UI_ResultCoopPartyListItem>();

	[SerializeField]
	private	Vector3			m_ItemPosOffset = Vector3.zero;
	
	/// <summary>
	/// Rows step 160 units down: row 2 sits at m_ItemPosOffset + (0, -320, 0).
	/// </summary>
	private	Vector3			m_ItemPosMargin = Vector3.down * 160f;

	public void OnDestroy()
	{
		// Rows already destroyed compare equal to null in Unity and are skipped.
		m_ItemList.ForEach( x => { if( x != null ) GameObject.Destroy( x.gameObject ); } );
		m_ItemList.Clear();
	}

	/** フレンド情報からリスト作成 */
	public void CreateFriendList( List< QuestCompleteModel.PartyInfo > partyInfos )
	{
		if( partyInfos.Count > 0 )
		{
			// i counts only added rows, so skipped members leave no gap in the layout.
			int i = 0;

			foreach( var ret in partyInfos )
			{
				if( ret.following )
				{
					//フォローしているユーザーはスキップ
					continue;
				}

				// Entries are appended and never cleared, so a second call adds to the earlier
				// ones.
				this.m_FriendInfoLists.Add( ret );

				var uiObj		= Instantiate( this.m_ItemPrefab ) as GameObject;
				var uiScr		= uiObj.GetComponent<UI_ResultCoopPartyListItem>();
				uiScr.gameObject.transform.parent		= this.transform;
				uiScr.gameObject.transform.localPosition= this.m_ItemPosOffset + ( this.m_ItemPosMargin * i );
				uiScr.gameObject.transform.localScale	= Vector3.one;

				//フォローボタン押した時の処理
				uiScr.OnButtonCallbackFollow = ExecFollow;
				
				//フォロー解除ボタン押した時の処理
				uiScr.OnButtonCallbackUnfollow = ExecUnfollow;
				
				uiScr.CreateItem( ret );
				
				this.m_ItemList.Add( uiScr );
				
				i++;
			}
		}

		//ループしないなら自動スクロールをOFF
		if( m_ItemList.Count <= 3 )
		{
			UIScrollView scrollview = gameObject.GetComponent<UIScrollView>();
			if( scrollview != null )
			{
				scrollview.enabled = false;
			}
		}
	}

	/** フォローを押したとき */
	private void ExecFollow( UI_ResultCoopPartyListItem item )
	{
		// The FrontalCollider stays on while the request runs and is cleared on success or when an
		// OK dialog closes.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		var param			= new FriendFollowSendParam();
		param.friendUserId	= item.UserId;

		Singleton<NetworkManager>.I.Request< FriendFollowSendParam, FriendFollowModel >(
			FriendFollowModel.URL, param,
			( ret ) =>
			{
				switch( ret.Error )
				{
				//上限チェック
				case Error.ERR_FRIEND_FOLLOW_MAX:
				case Error.ERR_FRIEND_FOLLOWER_MAX:
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						ret.Error,
						( Dialog.Result res ) =>
						{
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						}
					);
					break;

				case Error.None:
					// No dialog opens on success, so the collider is cleared here directly.
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false; // API直だからダイアログ開いてないけど光速タップ対策
					item.SwitchFollowProc( true );
					break;

				default:
					// Yes resends through ExecFollow, which turns the collider on again; No moves
					// to the fatal scene.
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.YesNo,
						ret.Error,
						( Dialog.Result sel ) =>
						{
							if( sel == Dialog.Result.Yes )
							{
								//再度送信
								this.ExecFollow( item );
							}
							else
							{
								//失敗させたので、フルリロード。
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						}
					);
					break;
				}
			},
			string.Empty
		);
	}

	/** フォロー解除を押したとき */
	public void ExecUnfollow( UI_ResultCoopPartyListItem item )
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		var sendObj				= new FriendUnfollowSendParam();
		sendObj.friendUserId	= item.UserId;

		Singleton<NetworkManager>.I.Request< FriendUnfollowSendParam, FriendUnfollowModel >(
			FriendUnfollowModel.URL, sendObj,
			ret =>
			{
				switch(ret.Error)
				{
				case Error.None:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false; // API直だからダイアログ開いてないけど光速タップ対策
					item.SwitchFollowProc( false );
					break;

				//エラーはあるけど続行するパターン
				case Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR:
					// The row is not switched on this error; the collider is cleared only when the
					// dialog is closed.
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, ret.Error, ( Dialog.Result res ) => { Singleton<UIManager>.I.CommonUI.FrontalCollider = false; } );
					break;

				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.YesNo,
							ret.Error,
							( Dialog.Result sel ) =>
							{
								if( sel == Dialog.Result.Yes )
								{
									//再度送信
									this.ExecUnfollow( item );
								}
								else
								{
									//失敗させたので、フルリロード。
									SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
								}
							}
						);
					break;
				}
			}, string.Empty
		);
	}
}
