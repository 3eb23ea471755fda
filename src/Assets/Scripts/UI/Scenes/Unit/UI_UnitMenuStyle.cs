/*
 * Shows a unit's current style and lets the player step through the styles with left and right
 * buttons. Each step sends a change request and, on success, updates the stored card and the
 * refresh flags. A separate button resets the class change after two yes/no dialogs. Its response
 * runs a coroutine that fades out, hides the owner menu, stores the returned card, deck-unit
 * equipment and status, notifies the owner, and fades back in with a completion dialog. Each
 * failed request offers a retry with the same argument or a move to the fatal scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using App;

public class UI_UnitMenuStyle : UI_UnitMenuBase
{
    [SerializeField]
	UISprite[]	m_StyleNames		= null;				// スタイル名
	[SerializeField]
	GameObject	m_resetClassChangeButton	= null;

	/// <summary>
	/// Holds the realtimeSinceStartup of the last accepted style request, which is used for a 0.7
	/// second cooldown. It starts at 0, so a press within 0.7 s of app start is ignored.
	/// </summary>
	float		m_LastRequestedAt;

	/// <summary>
	/// 開く
	/// </summary>
	public override void Open( UI_UnitMenu owner, UnitModel.Param unit)
	{
		base.Open(owner, unit);
		
		SetStyleName(unit.Card.advancedJobInfo.styleLevel);
		m_resetClassChangeButton.SetActive(true);
	}

	void OnButtonTutorial()
	{
		Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_AdvancedJobHelp, null);
	}

	void OnButtonLeft()
	{
		// This may pass -1 or maxLevel plus 1; RequestChangeStyle wraps both values around.
		RequestChangeStyle( m_Unit.Card.advancedJobInfo.styleLevel - 1 );
	}

	void OnButtonRight()
	{
		RequestChangeStyle( m_Unit.Card.advancedJobInfo.styleLevel + 1 );
	}

	void OnButtonResetClassChange()
	{
		ConfirmToResetAdvancedJob();
	}

	/// <summary>
	/// Hides every style sprite, then shows the one at styleLevel if that is a valid index. An
	/// out-of-range level leaves all of them hidden.
	/// </summary>
	void SetStyleName( int styleLevel )
	{
		for( int i = 0, count = Util.Size( m_StyleNames ); i < count; ++i )
		{
			m_StyleNames[i].gameObject.SetActive( false );
		}
		
		if( Util.Within( m_StyleNames, styleLevel ) )
		{
			m_StyleNames[styleLevel].gameObject.SetActive( true );
		}
	}

	// スタイルチェンジリクエストを送信
	void RequestChangeStyle( int styleLevel )
	{
		// 上下限
		if( styleLevel < 0 )
		{
			// The level wraps around. With maxLevel 2, pressing left at style 0 gives -1, which
			// becomes 2. Pressing right at style 2 gives 3, which becomes 0.
			styleLevel	= m_Unit.Card.advancedJobInfo.maxLevel;
		}
		if( styleLevel > m_Unit.Card.advancedJobInfo.maxLevel )
		{
			styleLevel	= 0;
		}
		
		// 現在のスタイルと同じ場合は何もしない
		if( styleLevel == m_Unit.Card.advancedJobInfo.styleLevel )
		{
			// This also catches a wrap that lands on the current style. For example, with maxLevel
			// 0 both buttons wrap back to 0 and nothing is sent.
			return;
		}

		// クールタイムチェック
		if( Time.realtimeSinceStartup < m_LastRequestedAt + 0.7f )
		{
			// Presses within 0.7 s of the last accepted request are dropped with no feedback. The
			// time is recorded before sending, so a request that fails still starts the cooldown.
			return;
		}
		m_LastRequestedAt	= Time.realtimeSinceStartup;
		
		// Input stays blocked until the response arrives.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		ChangeStyleModel.SendParam param	= new ChangeStyleModel.SendParam();
		param.ucId							= m_Unit.ucId;
		param.styleLevel					= styleLevel;
		
		Singleton<NetworkManager>.I.Request<ChangeStyleModel.SendParam, ChangeStyleModel>( ChangeStyleModel.URL, param, ( ret ) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			
			if( ret.Error != App.Network.Error.Success )
			{
				// Yes resends the already wrapped level, and that retry passes through the
				// same-level and cooldown checks again.
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( Dialog.Result sel ) =>
					{
						if (sel == Dialog.Result.Yes) 
						{
							// リトライ処理
							RequestChangeStyle( styleLevel );
						} 
						else	// (sel == Dialog.Result.No )
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					} );
				
				return;
			}
			
			// データ更新
			if( ret.result.card.ucId == m_Unit.ucId )
			{
				ret.result.card.favorite = m_Unit.Card.favorite;
			}
			
			Singleton<GlobalDataManager>.I.m_Player.UpdateCard( ret.result.card );
			
			// 入替
			List<UnitModel.Param> hand = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			// Flags are set only when an OutGameManager exists. In the inn scene, both flags are
			// set only if this unit is in the current deck's hand. In any other scene, only the
			// deck-edit flag is set.
			if (Singleton<OutGameManager>.IsValid())
			{
				OutGameManager.Scene scene = Singleton<OutGameManager>.I.GetCurrentScene();
				switch (scene)
				{
				case OutGameManager.Scene.Inn:
					{
						if (hand != null)
						{
							for (int i = 0; i < hand.Count; i++) 
							{
								if( hand[i] != null && hand[i].UcId == m_Unit.UcId )
								{
									Singleton<GlobalDataManager>.I.IsInnCharaForceUpdate	= true;		// 宿屋更新
									Singleton<GlobalDataManager>.I.IsDeckEditFormChanged	= true;		// デッキ編成更新
									break;
								}
							}
						}
					}
					break;
				default:
					Singleton<GlobalDataManager>.I.IsDeckEditFormChanged					= true;		// デッキ編成更新
					break;
				}
			}
			
			// The shown sprite follows the level that was sent, not a value read back from the
			// response.
			SetStyleName(styleLevel);
		}, string.Empty );
	}


	/// <summary>
	/// クラスチェンジリセットを行う前に確認メッセージを送信
	/// </summary>
	void ConfirmToResetAdvancedJob()
	{
		// Two yes/no dialogs must both be answered Yes before the reset is sent; No at either step
		// ends the flow.
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESET_CLASS_CHANGE_CONFIRM_FIRST), (sel) =>
		                                           {
			if (sel == Dialog.Result.No)
				return;

			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESET_CLASS_CHANGE_CONFIRM_SECOND), (ans) =>
			                                           {
				if (ans == Dialog.Result.No)
					return;

				RequestToResetAdvancedJob(m_Unit.ucId);
			});
		});
	}
	

	/// <summary>
	/// クラスチェンジのリセットリクエストを送信
	/// </summary>
	void RequestToResetAdvancedJob(string _ucid)
	{
		var param		= new ResetAdvancedJobSendParam();
		param.ucId			= _ucid;

		Singleton<UIManager>.I.CommonUI.FrontalCollider	= true;

		// The endpoint path is a literal here. On success the result goes to a coroutine; on
		// failure the user can retry with the same ucId.
		Singleton<NetworkManager>.I.Request<ResetAdvancedJobSendParam, ResetAdvancedJobModel>( "ajax/deck/reset-advanced-job", param, (ret) =>
		                                               {
			Singleton<UIManager>.I.CommonUI.FrontalCollider	= false;

			if (ret.Error != App.Network.Error.Success) 
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, ( sel ) =>
				                                           {
					if (sel == Dialog.Result.Yes) 
					{
						// リトライ
						RequestToResetAdvancedJob(_ucid);
					} 
					else	// (sel == Dialog.Result.No )
					{
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
			}
			else 
			{
				// Running the coroutine on GlobalDataManager means it does not depend on this
				// component staying active while the owner menu is hidden.
				Singleton<GlobalDataManager>.I.StartCoroutine( StartResetAdvancedJob( ret.result ) );
			}
		}, string.Empty );
	}


	IEnumerator StartResetAdvancedJob( ResetAdvancedJobModel.Param result )
	{
		// フェードで隠す
		bool isBusy			=	false;
		var fade			= new TransitionManager.TransitionInfo();
		// onComplete only clears isBusy; the while loops below poll that flag once per frame to
		// wait for each fade.
		fade.onComplete		= () =>
		{
			isBusy			= false;
		};
		fade.time			= Singleton<OutGameManager>.I.FadeTimeSec;
		
		fade.isShowHint		= true;
		Singleton<TransitionManager>.I.ColorOut( fade );
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider	= true;
		
		isBusy				= true;
		while( isBusy )
		{
			yield return null;
		}
		// The owner menu is hidden only after the fade-out has covered the screen.
		m_Owner.gameObject.SetActive( false );
		

		// データ更新
		if (result.card.ucId == m_Unit.ucId)
		{
			// Keeps the client's favorite flag on the card that is about to be stored.
			result.card.favorite					= m_Unit.Card.favorite;
		}
		Singleton<GlobalDataManager>.I.m_Player.UpdateCard(result.card);
		
		// Looks up the reset unit by ucId in the first returned deck only. If no unit matches,
		// Find returns null, and that null is what gets passed on.
		UnitModel.Param targetUnit					= result.decks[0].units.Find(u => u.ucId == result.card.ucId);
		Singleton<GlobalDataManager>.I.m_Player.UpdateDeckUnitEquipmentInfo(targetUnit);	// ユニットが持っているスキルに強化情報を補完
		
		
		// 入替
		Singleton<GlobalDataManager>.I.IsDeckEditFormChanged = true;
		Singleton<GlobalDataManager>.I.IsInnCharaForceUpdate = true;	// 宿屋更新
		
		if( result.userStatus != null )
		{
			// The returned status takes the local deckNo, so the selected deck number is kept.
			result.userStatus.deckNo				= Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
			Singleton<GlobalDataManager>.I.m_Player.status = result.userStatus;
		}
	
		m_Owner.OnCompleteClassChange();
		
		// フェードで現像
		fade.isShowHint	= false;
		// Input has been blocked since the fade-out and stays blocked until this fade-in
		// completes.
		Singleton<TransitionManager>.I.ColorIn( fade );
		
		isBusy			= true;
		while( isBusy )
		{
			yield return null;
		}
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		// The message is used as a format string with the unit's name as its single argument.
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, string.Format( Singleton<MessageManager>.I.GetMessage( Message.Common_msg.RESET_CLASS_CHANGE_COMPLETE ), m_Unit.Card.name ), null );
	}
}
