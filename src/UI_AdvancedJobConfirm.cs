/*
 * Shows the cost of advancing a unit's job, comparing the player's soul and generic advancement
 * items with the amounts the unit's card needs. Open fills the labels, records which resource
 * falls short, starts warning tweens for the short ones, and shows either the OK button or a
 * disabled button. OK hides the window and then runs the callback from Open; the disabled button
 * instead explains what is missing. The item panel and the hint dialog are created on the first
 * Open and reused afterwards.
 */
using UnityEngine;
using System;
using Message;

public class UI_AdvancedJobConfirm : MonoBehaviour {

	[Serializable]
	private class CostInfo
	{
		public UILabel		num;
		public UILabel		useNum;
		public UITweener[]	tweeners;
	}

	[SerializeField]
	private CostInfo m_SoulCostInfo;

	[SerializeField]
	private CostInfo m_AdvancedJobCostInfo;

	[SerializeField]
	private Transform m_PlaceAdvancedJobItemPanel;

	[SerializeField]
	private UIButton m_ButtonOK;

	[SerializeField]
	private UIButton m_ButtonDisable;
	
	private UI_TextureDialog m_Dialog;

	private AdvancedJobItemPanel m_AdvancedJobItemPanel; //【進化要素】画面表示用

	private System.Action m_OnComplete;

	private bool m_ItemNotEnough = false;
	private bool m_SoulNotEnough = false;
	
	public void Open( UnitModel.Param unit, System.Action onComplete )
	{
		m_OnComplete = onComplete;

		//現在の数量を取得
		int soul = Singleton<GlobalDataManager>.I.m_Player.status.soul;//ソウル
		AdvancedJobItemModel.Item item = Singleton<GlobalDataManager>.I.m_Player.advancedJobItemInfo.GetData(AdvancedJobItemModel.ID.Normal);//進化要素（汎用）

		//必要な量を取得
		CardModel.Param.AdvancedJobInfo.LevelUpItem levelupItem = unit.Card.advancedJobInfo.levelUpItems.Find(i => i.type == (int)CardModel.Param.AdvancedJobInfo.LevelUpItem.Type.Item);

		if( m_AdvancedJobItemPanel == null )
		{
			GameObject go = (GameObject)Instantiate( Resources.Load( "UI/Prefabs/AdvancedJobItem/AdvancedJobItemPanel" ) );
			go.transform.SetParentAndReset(m_PlaceAdvancedJobItemPanel);
			m_AdvancedJobItemPanel = go.GetComponent<AdvancedJobItemPanel>();
		}
		if( m_Dialog == null )
		{
			m_Dialog = UI_Util.CreateUI<UI_TextureDialog>( Singleton<UIManager>.I.SystemGUICamera.transform );
			// Created once under the system GUI camera and closed straight away, so it stays
			// hidden until a shortfall needs explaining.
			m_Dialog.Close();
		}

		m_AdvancedJobItemPanel.Initialize( item.num, LayerMask.NameToLayer("SystemGUI"), levelupItem.num );

		// This one format string from the message table is applied to all four counts through
		// int.ToString(format).
		string message = Singleton<MessageManager>.I.GetMessage( Common_msg.ADVANCED_JOB_COST_FMT );

		// 進化要素アイテムの消費数、持ち数をセット
		m_AdvancedJobCostInfo.useNum.text = levelupItem.num.ToString( message );
		m_AdvancedJobCostInfo.num.text    = item.num.ToString( message );

		CardModel.Param.AdvancedJobInfo.LevelUpItem soulItem = unit.Card.advancedJobInfo.levelUpItems.Find(i => i.type == (int)CardModel.Param.AdvancedJobInfo.LevelUpItem.Type.Soul);

		// ソウルの消費数、持ち数をセット
		m_SoulCostInfo.useNum.text = (soulItem.num.ToString( message ));
		m_SoulCostInfo.num.text = soul.ToString( message );

		// 足りているか
		m_ItemNotEnough = item.num < levelupItem.num;
		m_SoulNotEnough = soul     < soulItem.num;

		// アニメーション設定
		InitAnimation( m_AdvancedJobCostInfo, m_ItemNotEnough );
		InitAnimation( m_SoulCostInfo, m_SoulNotEnough );
		
		// ボタン
		m_ButtonDisable.gameObject.SetActive( m_ItemNotEnough || m_SoulNotEnough );
		// OK shows only when the disabled button is hidden, that is when neither resource falls
		// short.
		m_ButtonOK.gameObject.SetActive( !m_ButtonDisable.gameObject.activeSelf );

		//開いたのでUIを出す
		this.gameObject.SetActive(true);
	}

	/// <summary>
	/// アニメーション設定
	/// </summary>
	/// <param name="costInfo">Cost info.</param>
	/// <param name="notEnough">Not enough.</param>
	void InitAnimation( CostInfo costInfo, bool notEnough )
	{
		for( int i = 0, max = costInfo.tweeners.Length; i < max; ++i )
		{
			// 足りている場合アニメーションしなくていいので無効化
			costInfo.tweeners[ i ].enabled = notEnough;
			
			// Resetting the factor and sampling at 0 puts every tweener back at its start, so a
			// reopened window does not keep the last warning pose even when the tween is now
			// disabled.
			costInfo.tweeners[ i ].tweenFactor = 0;
			costInfo.tweeners[ i ].Sample( 0, false );
			
			// 足りていない場合だけアニメーションする
			if( notEnough )
			{
				costInfo.tweeners[ i ].PlayForward();
			}
		}
	}

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	void OnButtonCancel()
	{
		//キャンセルやったので閉じます
		HideMenu();
	}

	/// <summary>
	/// OKボタン
	/// </summary>
	void OnButtonOK()
	{
		//OKやったので閉じます
		HideMenu();
		
		if(m_OnComplete != null)
		{
			m_OnComplete();
		}
	}

	/// <summary>
	/// 表示停止
	/// </summary>
	void HideMenu()
	{
		//見えなくするだけ
		gameObject.SetActive( false );
	}

	void OnButtonDisable()
	{
		if( m_ItemNotEnough )
		{
			// An item shortfall takes priority: the hint texture is shown with a caption that also
			// names soul when both are short, while a soul-only shortfall gets a plain OK dialog.
			m_Dialog.Open(
				AssetModel.AdvancedJob.GetHintTextureAssetPath( 1 ),
				null,
				null
			);
			m_Dialog.SetCaption(
				!m_SoulNotEnough ? Singleton<MessageManager>.I.GetMessage(Common_msg.ADVANCED_JOB_ERR_ITEM)
								: Singleton<MessageManager>.I.GetMessage(Common_msg.ADVANCED_JOB_ERR_ITEM_AND_SOUL),
				UI_TextureDialog.CaptionBgType.None
			);
		}
		else
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Common_msg.ADVANCED_JOB_ERR_SOUL), null, true );
		}
	}
	
	/// <summary>
	/// ヘルプを開く
	/// </summary>
	private void OpenHelpSecondEvolv()
	{
		// Opens the advancement help page through the notification manager, using the URL held by
		// GlobalDataManager.
		string url = GlobalDataManager.NotificationUrl_AdvancedJobHelp;
		Singleton<NotificationManager>.I.Open(url, null);
	}
}
