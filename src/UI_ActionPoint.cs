/*
 * Shows the action-point recovery window, lets the player queue recovery items or soul, and
 * submits the choice to the server. Open builds the window only when the current location carries
 * action-point info. Setup then creates one UI_ActionPointItem row per recovery entry and gives
 * each the same m_itemIds list, with Refresh as its button callback. Rows add or remove ids in
 * that shared list, and Refresh redraws the total and every row from it. OK sends the list; on
 * success the global player and location state are replaced, and the caller's callback receives
 * the new action-point info.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Message;

public class UI_ActionPoint : MonoBehaviour
{
	[SerializeField] private UIGrid					m_grid				= null;
	[SerializeField] private UILabel				m_labelName			= null;
	[SerializeField] private UILabel				m_labelDesc			= null;
	[SerializeField] private UILabel				m_labelNum			= null;
	[SerializeField] private UIButton				m_buttonOK			= null;
	[SerializeField] private UIButton				m_buttonCancel		= null;
	[SerializeField] private UISprite[]				m_spriteAPs			= null;

	private System.Action<LocationModel.ActionPointParam>	m_onComplete	= null;
	private LocationModel.ActionPointParam					m_apParam		= null;
	private List<UI_ActionPointItem>	m_items						= new List<UI_ActionPointItem>( 2 );
	/// <summary>
	/// Holds one entry per unit to consume, so an id appears as many times as that item is queued.
	/// </summary>
	private List<int>					m_itemIds					= new List<int>();

	public static void Open( System.Action<LocationModel.ActionPointParam> onComplete )
	{
		if( Singleton<GlobalDataManager>.I.m_CurrentLocation == null ||
			Singleton<GlobalDataManager>.I.m_CurrentLocation.userActionPointInfo == null )
		{ return; }

		UI_ActionPoint instance = UI_Util.CreateUI<UI_ActionPoint>( Singleton<UIManager>.I.SystemGUIParent.transform );
		instance.Setup(
			Singleton<GlobalDataManager>.I.m_CurrentLocation.userActionPointInfo,
			onComplete
		);
	}

	public void Close()
	{
		// Rows are closed first so each can release its loaded texture before the window object is
		// destroyed.
		for( int i = 0, max = Util.Size( m_items ); i < max; ++i )
		{
			m_items[ i ].Close();
		}
		UnityEngine.Object.Destroy( this.gameObject );
	}

	void Setup( LocationModel.ActionPointParam apParam, System.Action<LocationModel.ActionPointParam> onComplete )
	{
		m_apParam = apParam;
		m_onComplete = onComplete;
		for( int i = 0, max = Util.Size( m_apParam.recoveryItemList ); i < max; ++i )
		{
			UI_ActionPointItem item = UI_Util.CreateUI<UI_ActionPointItem>( m_grid.transform );
			item.Open( m_apParam, m_apParam.recoveryItemList[ i ], m_itemIds, Refresh );
			m_items.Add( item );
		}
		m_grid.Reposition();

		m_labelName.text = apParam.title;
		m_labelDesc.text = apParam.description;
		Refresh();
	}

	// 使用
	void Request()
	{
		ActionPoint.RecoveryModel.SendParam sendParam = new ActionPoint.RecoveryModel.SendParam();
		sendParam.locationId = Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId;
		sendParam.useItemIdList = m_itemIds;
		// Switched on before the request and off again at the top of the response handler, before
		// any outcome is handled.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<ActionPoint.RecoveryModel.SendParam, ActionPoint.RecoveryModel>(
			"ajax/quest/use-action-point-recovery-item",
			sendParam,
			( ActionPoint.RecoveryModel result ) => {
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				switch( ( App.Network.Error )result.error )
				{
					case App.Network.Error.None:
					{
						Singleton<GlobalDataManager>.I.m_Player.status = result.result.userStatus;
						Singleton<GlobalDataManager>.I.m_Player.stockItems = result.result.items;
						Singleton<GlobalDataManager>.I.m_CurrentLocation.userActionPointInfo.Reset( result.result.userActionPointInfo );
						Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
						Singleton<GlobalDataManager>.I.SetActionPointNotificationTime( result.result.userActionPointInfo );
						m_onComplete.SafeInvoke( result.result.userActionPointInfo );
						Close();
					}
					break;

					// A refused recovery closes the window without changing local state, after
					// showing the server message when one was sent.
					case App.Network.Error.ERR_QUEST_ACTION_POINT_MAX_RECOVERY:
					{
						if( !string.IsNullOrEmpty( result.errorMsg ) )
						{
							Singleton<UIManager>.I.CommonUI.OpenDialog(
								Dialog.Type.OK,
								result.errorMsg,
								( Dialog.Result r ) => {
									Close();
								}
							);
						}
						else
						{
							Close();
						}
					}
					break;

					// Any other error is treated as fatal: once the dialog is dismissed, the game
					// moves to the fatal out-game scene.
					default:
					{
						Singleton<UIManager>.I.CommonUI.OpenDialog(
							Dialog.Type.OK,
							( App.Network.Error )result.error,
							( Dialog.Result r ) => {
								SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
							}
						);
					}
					break;
				}
			},
			string.Empty // アイテムキャッシュファイル更新チェックをスキップ
		);
	}

	void Refresh()
	{
		// Each queued entry counts as one point. With actionPoint 2 and two ids queued, ap is 4,
		// the label reads 4, then the slash text, then the maximum, and the first four sprites are
		// shown.
		int ap = m_apParam.actionPoint + Util.Size( m_itemIds );
		m_labelNum.text = string.Format(
			"{0}{1}{2}",
			ap, Singleton<MessageManager>.I.GetMessage( Common_msg.COMMON_SLASH ),	m_apParam.maxActionPoint
		);
		// AP表示更新
		for( int i = 0, max = Util.Size( m_spriteAPs ); i < max; ++i )
		{ m_spriteAPs[ i ].gameObject.SetActive( false ); }
		for( int i = 0, max = Util.Size( m_spriteAPs ); i < max && i < ap; ++i )
		{ m_spriteAPs[ i ].gameObject.SetActive( true ); }
		// アイテム消費数更新
		for( int i = 0, max = Util.Size( m_items ); i < max; ++i )
		{
			m_items[ i ].Refresh();
		}
		// OKボタン更新
		m_buttonOK.isEnabled = !Util.Empty( m_itemIds );
	}

	void OnButton( GameObject sender )
	{
		switch( sender.name )
		{
			case "ButtonCancel":	Close();	break;
			case "ButtonOK":		Request();	break;
		}
	}
}
