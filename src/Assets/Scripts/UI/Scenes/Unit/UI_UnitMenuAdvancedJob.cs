/*
 * Shows the advanced-job (class change) panel for one unit. It lists the player's normal
 * advanced-job item count and cap, and shows either the usable or the disabled confirm button. On
 * the first open it plays a tutorial action and then points a finger at whichever button is shown.
 * The usable button opens a confirm window whose callback sends the request. On success a
 * coroutine fades out, hides the owner menu, plays the class-change presentation, stores the
 * returned card, item info and status, notifies the owner, then fades back in with a success
 * dialog.
 */
using UnityEngine;
using System.Collections;
using App;

public class UI_UnitMenuAdvancedJob : UI_UnitMenuBase
{
	[SerializeField]
	private UILabel				m_LabelNum				= null;					// いまもっているメダルの数
	[SerializeField]
	private UILabel				m_LabelTotal			= null;					// 最大で持てるメダル数

	[SerializeField]
	private UISprite				m_IconWeapon = null;

	[SerializeField]
	private ButtonInfo			m_ButtonOK				= null;					// 昇華ボタン
	[SerializeField]
	private ButtonInfo			m_ButtonDisable			= null;					// 昇華ボタン ( 押せないボタン)

	private AdvancedJobItemModel.Item	m_Item;
	private UI_AdvancedJobConfirm		m_Confirm;
	/// <summary>
	/// Created lazily inside the tutorial callback, so it stays null unless the tutorial has played
	/// while this panel was open.
	/// </summary>
	private UI_Finger					m_Finger;								// 昇華チュートリアル用指差し

	[System.Serializable]
	public class ButtonInfo
	{
		public UIButton button;						// 押すボタン
		public UISprite weaponIcon;					// 武器アイコン
		public UISprite message;					// メッセージ
	}

	private readonly string ACTION_FILE_NAME		= "act_01000044";		// 昇華チュートリアルで使用するファイル名

	/// <summary>
	/// 開く
	/// </summary>
	public override void Open( UI_UnitMenu owner, UnitModel.Param unit)
	{
		base.Open(owner, unit);

		m_Item								= Singleton<GlobalDataManager>.I.m_Player.advancedJobItemInfo.GetData( AdvancedJobItemModel.ID.Normal );
		m_LabelNum.text						= m_Item.num.ToString();
		m_LabelTotal.text					= m_Item.maxNum.ToString();

		// Usable when evolveStep is at least 2 or level is exactly 100. For example, evolveStep 1
		// at level 99 shows only the disabled button. The next line reads this state back, so
		// exactly one of the two buttons is active.
		m_ButtonOK.button.gameObject.SetActive( (int)unit.Card.evolveStep >= 2 || unit.Card.level == 100 );
		m_ButtonDisable.button.gameObject.SetActive( ! m_ButtonOK.button.gameObject.activeSelf );

		// The icon shows the weapon for the next advanced-job level (current level plus one), and
		// both buttons share that sprite.
		m_ButtonOK.weaponIcon.spriteName		= WeaponModel.Param.GetAdvancedJobWeaponIconSpriteName( unit.Card.WeaponType, unit.Card.advancedJobInfo.level + 1 );
		m_ButtonDisable.weaponIcon.spriteName	= m_ButtonOK.weaponIcon.spriteName;

		// Hides a finger left over from an earlier open of this panel. On the first open the
		// finger is still null and nothing happens.
		SetFingerEnable( false );
		
		// The flag is cleared before the action starts, so the tutorial runs only once even if the
		// panel is reopened before the action finishes.
		if( Singleton<GlobalDataManager>.I.TutorialAdvancedJobOpen )
		{
			// 1回のみ
			Singleton<GlobalDataManager>.I.SetTutorialAdvancedJobOpen();
			Singleton<OutGameManager>.I.PlayAction( ACTION_FILE_NAME, () =>
			{
				if( m_Finger == null )
				{
					m_Finger = UI_Finger.Create();
				}

				// The finger goes to whichever button is active when the action completes.
				// SetParent with false keeps the finger's local transform relative to that button.
				Transform button = m_ButtonOK.button.gameObject.activeSelf ? m_ButtonOK.button.transform : m_ButtonDisable.button.transform;
				m_Finger.transform.SetParent( button, false );

				SetFingerEnable( true );
			} );
		}
	}

	void OnButtonTutorial() 
	{
		Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_AdvancedJobHelp, null);
	}

	/// <summary>
	/// 昇華（クラスチェンジ）ボタン
	/// </summary>
	void OnButtonOK()
	{
		// 押したら指差し行動を止める
		SetFingerEnable( false );
		OpenAdvancedJobConfirm();
	}

	/// <summary>
	/// できないボタン
	/// </summary>
	void OnButtonDisable()
	{
		SetFingerEnable( false );
		// Only a message dialog is shown; no request is sent from this button.
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ADVANCED_JOB_ERR_LV100 ), null );
	}

	/// <summary>
	/// 昇華（クラスチェンジ）確認ウィンドウ
	/// </summary>
	void OpenAdvancedJobConfirm()
	{
		// The confirm window is built once under the system GUI camera and reused on later
		// presses.
		if( m_Confirm == null )
		{
			m_Confirm	= UI_Util.CreateUI<UI_AdvancedJobConfirm>(Singleton<UIManager>.I.SystemGUICamera.transform);
		}
		// RequestAdvancedJob is passed as the callback, so the request is sent only from inside
		// the confirm window.
		m_Confirm.Open(m_Unit, RequestAdvancedJob);
	}

	// 昇華（クラスチェンジ）リクエスト送信
	void RequestAdvancedJob()
	{
		// Input is blocked while the request is in flight, and the response callback unblocks it
		// before handling either outcome.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		AdvancedJobModel.SendParam param	= new AdvancedJobModel.SendParam();
		param.ucId							= m_Unit.ucId;
		
		Singleton<NetworkManager>.I.Request<AdvancedJobModel.SendParam, AdvancedJobModel>( AdvancedJobModel.URL, param, (ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			
			if( ret.Error != App.Network.Error.Success )
			{
				// Yes calls this method again for the same unit; No moves to the fatal out-game
				// scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, ( Dialog.Result sel ) =>
					{
						if (sel == Dialog.Result.Yes) 
						{
							// リトライ処理
							RequestAdvancedJob();
						} 
						else	// (sel == Dialog.Result.No )
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					} );
				
				return;
			}
			
			// UIを閉じてからクラス変更
			Singleton<ResourceManager>.I.StartCoroutine( StartCharaAdvancedJob( ret ) );
		}, string.Empty );
	}

	/// <summary>
	/// Each fade's onComplete clears isBusy, and the while loops yield one frame at a time until
	/// that happens. isBusy is set to true only after the fade has been started. The coroutine is
	/// run on ResourceManager, so it does not depend on this panel staying active after the owner
	/// menu is hidden.
	/// </summary>
	IEnumerator StartCharaAdvancedJob( AdvancedJobModel ret )
	{
		// フェードで隠す
		bool isBusy =	false;
		var fade	= new TransitionManager.TransitionInfo();
		fade.onComplete	= () => 
		{
			isBusy		= false;		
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
		// The owner menu is hidden only after the fade-out has fully covered the screen.
		m_Owner.gameObject.SetActive( false );
		
		System.GC.Collect();


		// 演出
		yield return Singleton<ResourceManager>.I.StartCoroutine( UI_CharaAdvancedJob.StartCharaAdvancedJobCoroutine( m_Unit ) );
		
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider	= false;
		
		// データ更新
		if( ret.result.card.ucId == m_Unit.ucId )
		{
			// Copies the client's favorite flag onto the returned card before it is stored, so the
			// stored card keeps that value.
			ret.result.card.favorite = m_Unit.Card.favorite;
		}
		Singleton<GlobalDataManager>.I.m_Player.UpdateCard( ret.result.card );
		Singleton<GlobalDataManager>.I.m_Player.SetAdvancedJobItem(ret.result.advancedJobItemInfo);
		
		// 入替
		Singleton<GlobalDataManager>.I.IsDeckEditFormChanged = true;
		Singleton<GlobalDataManager>.I.IsInnCharaForceUpdate = true;	// 宿屋更新
		
		if( ret.result.userStatus != null )
		{
			// The returned status takes the local deckNo, which keeps the currently selected deck
			// number.
			ret.result.userStatus.deckNo	= Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
			Singleton<GlobalDataManager>.I.m_Player.status	= ret.result.userStatus;
		}
		
		m_Owner.OnCompleteClassChange();
		
		// フェードで現像
		fade.isShowHint	= false;
		// Input stays blocked through the fade-in and is released only after its onComplete fires.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;			// フェードアウト終了から再度点灯するまで行動させない
		Singleton<TransitionManager>.I.ColorIn( fade );
		
		isBusy				= true;
		while( isBusy )
		{
			yield return null;
		}
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, m_Unit.Card.name + Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ADVANCED_JOB_SUCCESS ), null );
	}


	// 昇華チュートリアル用指差しのON/OFF
	void SetFingerEnable( bool enable )
	{
		if( m_Finger != null )
		{
			m_Finger.gameObject.SetActive( enable );
		}
	}
}
